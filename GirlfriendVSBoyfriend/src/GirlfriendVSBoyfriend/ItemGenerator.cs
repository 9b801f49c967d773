/*
 * Spawns throwing items on a randomized timer. ItemGenerator counts down in Update and, when the
 * delay expires, asks RandomItemGenerator for the next item name in the current category. It then
 * builds a ThrowingItem from the ItemLookup entry and the boy/girl delegates cached in
 * LoadContent, and hands the item to WorldManager. RandomItemGenerator keeps one shuffled linked
 * list per category, threaded through shared nodes. After an item is drawn it is moved back down
 * its list, which spaces out repeats. LoadContent must run before Update, ChangeItem or Reset,
 * because it creates the lookup, the delegates and the random list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using SpriteSheetRuntime;
using ItemLookupRuntime;

namespace GirlfriendVSBoyfriend
{
    public class RandomItemGenerator
    {
        /// <summary>
        /// One node per ItemType, shared by all categories. The nodes array holds this node's next
        /// pointer for each category, indexed by the categoryIndex number. A node can therefore sit
        /// in several singly linked lists at once, and null marks a list's tail.
        /// </summary>
        class ItemNode
        {
            public int index;
            public ItemEntry entry;
            public ItemNode[] nodes;

            public ItemNode(int i, ItemEntry ie)
            {
                index = i;
                entry = ie;
            }
        }

        ItemLookup itemLookup;
        List<ItemNode> nodes;
        List<ItemNode> heads;
        /// <summary>
        /// Number of nodes in each category list. Next uses it to size how far the drawn item is
        /// pushed back.
        /// </summary>
        List<int> lengths;
        /// <summary>
        /// Maps each category name to its number. That number indexes heads, lengths and every
        /// node's nodes array.
        /// </summary>
        Dictionary<string, int> categoryIndex;
        Dictionary<string, List<ItemNode>> categoryDict;
        Random random;

        // default values
        bool isSetNext = false;
        /// <summary>
        /// One-shot override set by SetNext. Next returns this name once and then clears isSetNext.
        /// </summary>
        string setNext = "";

        public RandomItemGenerator(ItemLookup il)
        {
            itemLookup = il;

            nodes = new List<ItemNode>();
            heads = new List<ItemNode>();
            lengths = new List<int>();
            categoryIndex = new Dictionary<string, int>();
            categoryDict = new Dictionary<string, List<ItemNode>>();

            random = new Random();

            Reset();
        }

        /// <summary>
        /// Rebuilds every list from the ItemLookup entries: it collects categories, shuffles each
        /// category list, records heads and lengths, and links the nodes. Because it builds a new
        /// shuffle, calling it again discards the current order.
        /// </summary>
        public void Reset()
        {
            nodes.Clear();
            heads.Clear();
            lengths.Clear();
            categoryIndex.Clear();
            categoryDict.Clear();

            List<ItemNode> defaultList = new List<ItemNode>();

            // Each ItemType member is looked up by its name, so every member needs an entry. The
            // loop position i becomes the node's index.
            ItemType[] values = (ItemType[])Enum.GetValues(typeof(ItemType));
            int values_count = values.Count();

            for (int i=0; i<values_count; i++)
            {
                ItemEntry entry = itemLookup.GetEntry(values[i].ToString());
                ItemNode node = new ItemNode(i, entry);

                int n_categories = entry.categories.Count();

                // An item that names no category is held back here. It is later added to every
                // category found among the other items.
                if (n_categories > 0)
                {
                    for (int j=0; j<n_categories; j++)
                    {
                        AddToIndex(entry.categories[j]);
                        AddToCategory(entry.categories[j], node);
                    }
                }
                else
                    defaultList.Add(node);

                nodes.Add(node);
            }

            // If no entry names any category, categoryDict is empty. These items then join
            // nothing, and every call to Next throws.
            foreach (ItemNode node in defaultList)
            {
                foreach (KeyValuePair<string, List<ItemNode>> kvp in categoryDict)
                {
                    AddToCategory(kvp.Key, node);
                }
            }

            // insert randomly
            foreach (KeyValuePair<string, List<ItemNode>> kvp in categoryDict)
            {
                // Shuffles the list by repeatedly moving a random remaining node to the end of the
                // emptied list. Each list was created with at least one node, so Value[0] exists.
                List<ItemNode> clone = kvp.Value.ToList();
                kvp.Value.Clear();
                int c = clone.Count;
                for (int i = c-1; i>=0; i--)
                {
                    int r = random.Next(clone.Count);
                    kvp.Value.Add(clone[r]);
                    clone.RemoveAt(r);
                }
                // heads and lengths are positional, and Next reads them at the categoryIndex
                // number. Entry k here must therefore belong to the category numbered k.
                heads.Add(kvp.Value[0]);
                lengths.Add(c);
            }

            // Every node gets one link slot for each category, including categories it is not in.
            // Those slots stay null.
            for (int i=0; i<values_count; i++)
            {
                ItemNode node = nodes[i];
                node.nodes = new ItemNode[categoryIndex.Count];

                int n_categories = categoryIndex.Count;

                for (int j=0; j<n_categories; j++)
                {
                    node.nodes[j] = null;
                }
            }

            // Links each shuffled list front to back: node j-1 points to node j in this category's
            // slot. The last node keeps null as its link, marking the tail.
            foreach (KeyValuePair<string, List<ItemNode>> kvp in categoryDict)
            {
                List<ItemNode> c = kvp.Value.ToList();

                int i = categoryIndex[kvp.Key];

                int l = kvp.Value.Count;
                for (int j=l-1; j>0; j--)
                {
                    c[j-1].nodes[i] = c[j];
                }
            }
        }

        /// <summary>
        /// Numbers categories in the order they are first seen. The first new name gets 0 and the
        /// next gets 1, while a repeated name keeps its existing number.
        /// </summary>
        void AddToIndex(string category)
        {
            int index = 0;
            if (!categoryIndex.TryGetValue(category, out index))
                categoryIndex.Add(category, categoryIndex.Count);
        }
                
        void AddToCategory(string category, ItemNode node)
        {
            List<ItemNode> list = null;
            if (categoryDict.TryGetValue(category, out list))
                list.Add(node);
            else
            {
                list = new List<ItemNode>();
                list.Add(node);
                categoryDict.Add(category, list);
            }
        }

        /// <summary>
        /// Returns the current head of the category list, then re-links that node further down. Any
        /// queued SetNext name takes priority, and an unknown category throws KeyNotFoundException.
        /// </summary>
        public string Next(string category)
        {
            if (isSetNext)
            {
                isSetNext = false;
                return setNext;
            }

            int index = -1;
            if (!categoryIndex.TryGetValue(category, out index))
            {
                string message = "ItemRandomList does not contain a category named '{0}'.";
                throw new KeyNotFoundException(string.Format(message, category));
            }

            int length = lengths[index];
            // The jump ranges from ceil(length/3) to length-1+ceil(length/3). For example, with
            // length 6 it is 2 to 7.
            int r = random.Next(length) + (int)Math.Ceiling(length / 3f);

            ItemNode head = heads[index];
            ItemNode temp = head;

            // The second node becomes the new head before the old head moves. With a single node
            // the head stays put and is returned on every call.
            if (temp.nodes[index] != null)
                heads[index] = temp.nodes[index];

            // Walks at most r steps from the old head and stops early at the tail. With A B C D E
            // F and r=2, temp ends on C.
            while ((r = r - 1) >= 0 && temp.nodes[index] != null)
            {
                temp = temp.nodes[index];
            }

            // Splices the old head in after temp. Continuing the example, A B C D E F becomes B C
            // A D E F, so A lands at position min(r, length-1).
            ItemNode delta = temp.nodes[index];
            temp.nodes[index] = head;
            head.nodes[index] = delta;

            return head.entry.name;
        }

        /// <summary>
        /// The queued name skips the category lists and is not checked against any category. A
        /// second call before Next replaces the first.
        /// </summary>
        public void SetNext(string itemName)
        {
            isSetNext = true;
            setNext = itemName;
        }
    }

    public class ItemGenerator
    {
        /// <summary>
        /// Ground line y. New items are centred on it vertically, and ThrowingItem derives its
        /// bounce floor from it.
        /// </summary>
        public const float GroundY = 175;

        /// <summary>
        /// Both values are in milliseconds. Each delay is itemSpacing plus a random value in [0,
        /// itemMaxTime).
        /// </summary>
        public float itemSpacing = 1000f;
        public int itemMaxTime = 2000;

        WorldManager worldManager;
        BackgroundManager backgroundManager;

        float nextTime;
        Random random;

        SpriteSheet spriteSheet;
        ItemLookup itemLookup;

        RandomItemGenerator itemRandomList;

        bool isSetCategory = false;
        string setCategory = "";

        bool isRunning = false;

        /// <summary>
        /// Delegate lists in fixed order: index 0 is hit on the boy, 1 is block by the boy, 2 is
        /// throw by the girl.
        /// </summary>
        Dictionary<ItemType, List<ThrowingItem.ItemDelegate>> delegatesLookup;

        public ItemGenerator(WorldManager wm, BackgroundManager bm)
        {
            worldManager = wm;
            backgroundManager = bm;

            random = new Random();
            // The value is in seconds. With the start values this is 1000 + 0..1999 ms, giving 1.0
            // to 2.999 s.
            nextTime = (random.Next(itemMaxTime) + itemSpacing) / 1000.0f;

            delegatesLookup = new Dictionary<ItemType, List<ThrowingItem.ItemDelegate>>();
        }

        /// <summary>
        /// worldManager.boy and girl must exist before this runs, because their methods are bound
        /// into the delegate lists here. Calling it again rebuilds the lookup and creates a new
        /// random list.
        /// </summary>
        public void LoadContent(Game game)
        {
            spriteSheet = game.Content.Load<SpriteSheet>("ThrowingSheet");
            itemLookup = game.Content.Load<ItemLookup>("ThrowingLookup");

            ItemType[] values = (ItemType[])Enum.GetValues(typeof(ItemType));
            int values_count = values.Count();

            for (int i=0; i<values_count; i++)
            {
                ItemEntry entry = itemLookup.GetEntry(values[i].ToString());
                List<ThrowingItem.ItemDelegate> d = new List<ThrowingItem.ItemDelegate>(
                    new ThrowingItem.ItemDelegate[] {
                        GetHitDelegate(values[i], entry), 
                        GetBlockDelegate(values[i], entry), 
                        GetThrowDelegate(values[i], entry) });

                delegatesLookup[values[i]] = d;
            }

            itemRandomList = new RandomItemGenerator(itemLookup);
        }

        /// <summary>
        /// An attack above 0 selects the attack hit, and zero or negative selects the heal hit.
        /// Bicycle, Helmet and Present override this choice regardless of attack.
        /// </summary>
        public ThrowingItem.ItemDelegate GetHitDelegate(ItemType type, ItemEntry entry)
        {
            ThrowingItem.ItemDelegate d;

            if (entry.attack > 0)
                d = worldManager.boy.DefaultAttackHit;
            else
                d = worldManager.boy.DefaultHealHit;

            switch (type)
            {
                case ItemType.Bicycle:
                    d = worldManager.boy.BicycleHit;
                    break;

                case ItemType.Helmet:
                    d = worldManager.boy.HelmetHit;
                    break;

                case ItemType.Present:
                    d = worldManager.boy.PresentHit;
                    break;
            }

            return d;
        }

        /// <summary>
        /// Balls share one block handler. Dog, Cat, Crab and Octopus each have their own, and every
        /// other type uses DefaultBlock.
        /// </summary>
        public ThrowingItem.ItemDelegate GetBlockDelegate(ItemType type, ItemEntry entry)
        {
            ThrowingItem.ItemDelegate d = worldManager.boy.DefaultBlock;

            switch (type)
            {
                case ItemType.Soccerball: case ItemType.Basketball:
                    d = worldManager.boy.BallBlock;
                    break;

                case ItemType.Dog:
                    d = worldManager.boy.DogBlock;
                    break;

                case ItemType.Cat:
                    d = worldManager.boy.CatBlock;
                    break;

                case ItemType.Crab:
                    d = worldManager.boy.CrabBlock;
                    break;

                case ItemType.Octopus:
                    d = worldManager.boy.OctopusBlock;
                    break;
            }

            return d;
        }

        /// <summary>
        /// Every type not listed, including Baseball and Clam, uses the girl's DefaultThrow.
        /// </summary>
        public ThrowingItem.ItemDelegate GetThrowDelegate(ItemType type, ItemEntry entry)
        {
            ThrowingItem.ItemDelegate d = worldManager.girl.DefaultThrow;

            switch (type)
            {

                case ItemType.BaseballBat:
                    d = worldManager.girl.BaseballBatThrow;
                    break;

                case ItemType.Soccerball:
                    d = worldManager.girl.SoccerballThrow;
                    break;

                case ItemType.Basketball:
                    d = worldManager.girl.BasketballThrow;
                    break;

                case ItemType.Dog: case ItemType.Bicycle: case ItemType.Crab:
                    d = worldManager.girl.LowThrow;
                    break;

                case ItemType.Eel:
                    d = worldManager.girl.ReverseThrow;
                    break;


                // default throw
                case ItemType.Baseball:
                    break;

                case ItemType.Clam:
                    break;
            }

            return d;
        }

        /// <summary>
        /// dt is in seconds and counts down only while running. At most one item spawns per call,
        /// however far nextTime overshoots.
        /// </summary>
        public void Update(float dt)
        {
            if (isRunning)
            {
                nextTime -= dt;
                if (nextTime < 0)
                {
                    NewItem();
                    // Changes from SetLevel take effect here, starting with the next delay drawn.
                    nextTime = (random.Next(itemMaxTime) + itemSpacing) / 1000.0f;
                }
            }
        }

        void NewItem()
        {
            // A category set with SetCategory wins over the background's current category until
            // RemoveSetCategory is called.
            string category = isSetCategory ? setCategory : backgroundManager.currentCategory;
            string item = itemRandomList.Next(category);
            // Enum.Parse throws if the name is not an ItemType member. That includes a name queued
            // through SetNextItem.
            ItemType type = (ItemType)Enum.Parse(typeof(ItemType), item);
            ItemEntry entry = itemLookup.GetEntry(item);
            int attack = entry.attack;
            int score = entry.score;
            float r = entry.rotation;
            float s = ThrowingItem.speedThrownPerSecond * entry.speedFactor;
            float rotationS = ThrowingItem.rotationPerSecond * entry.speedRotationFactor;
            float a = entry.acceleration;
            // Starts the item one pickup-frame width to the left of the background's ground
            // offset. For example, width 32 and offset 0 give x = -32.
            float x = (float)Math.Floor((double)-spriteSheet.SourceRectangle(spriteSheet.GetAnimation(entry.typePickup).frames[0]).Width) + backgroundManager.GroundOffset;
            // Centres the pickup sprite on the ground line. For example, height 40 gives y = 175 -
            // 20 = 155.
            float y = GroundY - (int)Math.Floor(spriteSheet.SourceRectangle(spriteSheet.GetAnimation(entry.typePickup).frames[0]).Height / 2f);

            List<ThrowingItem.ItemDelegate> d = delegatesLookup[type];

            worldManager.ItemAdd(new ThrowingItem(new Vector2(x, y), 
                spriteSheet, type, entry.typePickup, entry.typeThrow, attack, score, s, a, r, rotationS, d[0], d[1], d[2]));
        }

        /// <summary>
        /// Swaps an existing item's stats and delegates for another type, leaving its position and
        /// bounce floor unchanged. initialSpeed is reset so that a later Throw uses the new speed.
        /// ChangeType then shows the animation named after the type itself, not typePickup.
        /// </summary>
        public void ChangeItem(ThrowingItem item, ItemType type)
        {
            ItemEntry entry = itemLookup.GetEntry(type.ToString());

            List<ThrowingItem.ItemDelegate> d = delegatesLookup[type];

            item.type = type;
            item.typePickup = entry.typePickup;
            item.typeThrow = entry.typeThrow;
            item.attack = entry.attack;
            item.score = entry.score;
            item.throwingSpeed = ThrowingItem.speedThrownPerSecond * entry.speedFactor;
            item.throwingSpeedRotation = ThrowingItem.rotationPerSecond * entry.speedRotationFactor;
            item.accel = entry.acceleration;
            item.throwingRotation = entry.rotation;
            item.initialSpeed = item.throwingSpeed;
            item.HitBoy = d[0];
            item.BlockBoy = d[1];
            item.ThrowGirl = d[2];

            item.ChangeType(type);            
        }

        public void SetNextItem(string itemName)
        {
            itemRandomList.SetNext(itemName);
        }

        public void SetCategory(string category)
        {
            isSetCategory = true;
            setCategory = category;
        }

        public void RemoveSetCategory()
        {
            isSetCategory = false;
            setCategory = "";
        }

        /// <summary>
        /// Shorter spacing and maximum mean faster spawning: Level5 gives 0.3 to 1.099 s between
        /// items. An unknown name leaves both values unchanged.
        /// </summary>
        public void SetLevel(string levelName)
        {
            switch (levelName)
            {
                case "Start":
                    itemSpacing = 1000f;
                    itemMaxTime = 2000;
                    break;

                case "Level1":
                    itemSpacing = 800f;
                    itemMaxTime = 3000;
                    break;

                case "Level2":
                    itemSpacing = 600f;
                    itemMaxTime = 2500;
                    break;

                case "Level3":
                    itemSpacing = 500f;
                    itemMaxTime = 1300;
                    break;

                case "Level4":
                    itemSpacing = 400f;
                    itemMaxTime = 1000;
                    break;

                case "Level5":
                    itemSpacing = 300f;
                    itemMaxTime = 800;
                    break;

                case "End":
                    itemSpacing = 100f;
                    itemMaxTime = 400;
                    break;
            }
        }

        /// <summary>
        /// Only pauses the countdown. nextTime is kept, so Start resumes it where it stopped.
        /// </summary>
        public void Stop()
        {
            isRunning = false;
        }

        public void Start()
        {
            isRunning = true;
        }

        /// <summary>
        /// Rebuilds the shuffled lists and restores the start pacing. It does not touch isRunning,
        /// the category override or the current countdown.
        /// </summary>
        public void Reset()
        {
            itemRandomList.Reset();
            SetLevel("Start");
        }
    }
}
