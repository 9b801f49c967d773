using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;

namespace ItemLookupRuntime
{
    /// <summary>
    /// Item lookup class for use by the AI's item pickup/trashing.
    /// Only performs lookup, serialisation and the like is left to the client.
    /// </summary>
    public class ItemLookup
    {
        /// <summary>
        /// Get the entry for a specific item, if that item exists.
        /// </summary>
        /// <param name="itemName">Name of the item in the lookup.</param>
        /// <returns>The entry for said item if it exists, otherwise throws an Exception.</returns>
        public ItemEntry GetEntry(string itemName)
        {
            ItemEntry result;
            // A null itemName throws ArgumentNullException here instead.
            if (!items.TryGetValue(itemName, out result))
            {
                string format = "ItemLookup does not contain an entry named '{0}'.";
                throw new KeyNotFoundException(string.Format(format, itemName));
            }
            return result;
        }
        /// <summary>
        /// Set only by the content pipeline on load. Because it starts as null, an instance that
        /// was never loaded throws on any lookup.
        /// </summary>
        [ContentSerializer]
        private Dictionary<string, ItemEntry> items = null;
    }
}
