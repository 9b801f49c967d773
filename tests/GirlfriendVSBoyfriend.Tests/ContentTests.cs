/*
 * Loads built data assets through a ContentManager rooted at the Content folder beside the test
 * binaries and checks the runtime classes that use them: item lookup by name, the timed event
 * list's order and delays across resets, the random item generator's category filtering and forced
 * item, and the building generator's set switching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ItemLookupRuntime;
using TimedEventListRuntime;
using Xunit;

namespace GirlfriendVSBoyfriend.Tests
{
    /// <summary>
    /// The game data as the game loads it (no window needed), and the rules that rest on it.
    /// </summary>
    public class ContentTests
    {
        static T Load<T>(string asset)
        {
            // A new ContentManager per call, so nothing is cached between tests; its service
            // container is empty, and these tests load only data assets, never a texture.
            return new ContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content")).Load<T>(asset);
        }

        [Fact]
        public void ItemLookup_GivesAnEntryByName_AndKeyNotFoundForAnUnknownOne()
        {
            ItemLookup lookup = Load<ItemLookup>("ThrowingLookup");

            ItemEntry knife = lookup.GetEntry("Knife");
            Assert.Equal("Knife", knife.name);
            Assert.True(knife.attack > 0);
            // Watermelon's attack is negative, the sign that lets it heal the boy in the round
            // tests (100 to 120).
            Assert.True(lookup.GetEntry("Watermelon").attack < 0);
            // An unknown name surfaces the dictionary's KeyNotFoundException rather than returning
            // null.
            Assert.Throws<KeyNotFoundException>(() => lookup.GetEntry("Piano"));
        }

        [Fact]
        public void TimedEventList_GivesItsEntriesInOrderAtTheirDelays_AndAgainAfterReset()
        {
            TimedEventList list = Load<TimedEventList>("TimedEventList");
            TimeEventEntry entry;
            // The second round checks that Reset rewinds the list to its first entry.
            for (int round = 0; round < 2; round++)
            {
                list.Reset();
                // The first two entries are both due within 16 units of the start.
                Assert.True(list.TryGetNextEntry(16, out entry));
                Assert.Equal("ItemGeneratorLevel Start", entry.type + " " + entry.content);
                Assert.True(list.TryGetNextEntry(16, out entry));
                Assert.Equal("BackgroundBuilding Start", entry.type + " " + entry.content);

                // After 16 + 16 units, advancing 20000 - 33 = 19967 more reaches 19999 in total,
                // one short of the third entry, so nothing is returned; one more unit reaches
                // 20000 and it is.
                Assert.False(list.TryGetNextEntry(20000 - 16 - 16 - 1, out entry));
                // A false return also sets entry to null.
                Assert.Null(entry);
                Assert.True(list.TryGetNextEntry(1, out entry));
                Assert.Equal("ThrowingItem Present", entry.type + " " + entry.content);
            }
        }

        [Fact]
        public void RandomItemGenerator_GivesItemsOfTheBuildingsCategory_NeverAPresent_TheSetItemFirst_AndKeyNotFoundForAnUnknownCategory()
        {
            ItemLookup lookup = Load<ItemLookup>("ThrowingLookup");
            RandomItemGenerator generator = new RandomItemGenerator(lookup);

            // Every building type name is tried as a category, 50 random draws each.
            foreach (string category in Enum.GetNames(typeof(BackgroundManager.BuildingType)))
            {
                for (int i = 0; i < 50; i++)
                {
                    string item = generator.Next(category);
                    string[] categories = lookup.GetEntry(item).categories;
                    // An item with no categories is accepted for every building; otherwise it must
                    // list this one.
                    Assert.True(categories.Length == 0 || categories.Contains(category), category);
                    Assert.NotEqual("Present", item);
                }
            }
            // SetNext forces the next draw, even a Present, which random draws never give.
            generator.SetNext("Present");
            Assert.Equal("Present", generator.Next("Fish"));
            Assert.Throws<KeyNotFoundException>(() => generator.Next("Moon"));
        }

        [Fact]
        public void RandomBuildingGenerator_SwitchesSets_AndKeyNotFoundForAnUnknownSet()
        {
            RandomBuildingGenerator generator = new RandomBuildingGenerator(BackgroundManager.BuildingType.Cafe, BackgroundManager.BuildingType.Diner);
            generator.AddSet(RandomBuildingGenerator.BuildingSetType.FishOnly, BackgroundManager.BuildingType.Fish);
            // next(n) draws n buildings and keeps the distinct ones in first-seen order.
            Func<int, IEnumerable<BackgroundManager.BuildingType>> next = n => Enumerable.Range(0, n).Select(i => generator.Next()).Distinct();

            // Twenty draws must show both starting types and nothing else; sorting by enum value
            // makes the comparison order-free.
            Assert.Equal(new[] { BackgroundManager.BuildingType.Cafe, BackgroundManager.BuildingType.Diner }, next(20).OrderBy(t => t));
            generator.SwitchSet("FishOnly");
            Assert.Equal(new[] { BackgroundManager.BuildingType.Fish }, next(5));
            // Reset returns to the starting pair, so Fish no longer comes up.
            generator.Reset();
            Assert.DoesNotContain(BackgroundManager.BuildingType.Fish, next(20));
            Assert.Throws<KeyNotFoundException>(() => generator.SwitchSet("Moon"));
        }
    }
}
