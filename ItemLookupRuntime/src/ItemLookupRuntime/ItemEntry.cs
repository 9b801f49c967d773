namespace ItemLookupRuntime
{
    /// <summary>
    /// Plain data record with no validation of its own. No field has an initialiser, so any value
    /// the source leaves out keeps its default: null for name, categories and both type strings,
    /// and zero for the numbers. Check categories for null before iterating.
    /// </summary>
    public class ItemEntry
    {
        /// <summary>
        /// Id this item. This is the name it features as in the lookup table.
        /// </summary>
        public string name;
        /// <summary>
        /// Categories this item falls into, should correspond with the table in eki.xlsx
        /// </summary>
        public string[] categories;
        /// <summary>
        /// AI recommendation of type to use for pickup weapons
        /// </summary>
        public string typePickup;
        /// <summary>
        /// AI recommendation of type to use for throw weapons
        /// </summary>
        public string typeThrow;
        /// <summary>
        /// Attack value assessed. Higher is more
        /// </summary>
        public int attack;
        /// <summary>
        /// Score value assessed. Higher is more
        /// </summary>
        public int score;
        /// <summary>
        /// Factor for adjusting speed
        /// </summary>
        public float speedFactor;
        /// <summary>
        /// Factor for rotation speed
        /// </summary>
        public float speedRotationFactor;
        /// <summary>
        /// Overall rotation value assessed. Higher is more
        /// </summary>
        public float rotation;
        /// <summary>
        /// Overall acceleration value. Higher is more
        /// </summary>
        public float acceleration;
        /// <summary>
        /// Amount of copies of the item that exist in the lookup table.
        /// </summary>
        public int count;
    }
}
