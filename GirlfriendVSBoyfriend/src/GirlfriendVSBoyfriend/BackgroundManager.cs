/*
 * Builds and scrolls a layered side-scrolling backdrop made of a sky sprite, a row of buildings
 * with trees, two tiled ground strips, a row of animated background items and short-lived effect
 * sprites. Update moves each layer rightward at its own fraction of groundSpeed: buildings at a
 * third, the back ground and items at half, and the front ground at full speed. It removes sprites
 * once their left edge passes Game1.MaxViewX and adds new ones on the left. Item types are picked
 * from the category of the newest building, so LoadContent must run first to load the sheets and
 * build that lookup. Draw paints every layer except effects into an offscreen target and copies it
 * tinted by displayColor, while effects are drawn separately through DrawEffects.
 */
namespace GirlfriendVSBoyfriend
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SpriteSheetRuntime;

    public class BackgroundManager
    {
        /// <summary>
        /// Each name is also fetched as an animation name in the buildings sheet and used as a
        /// category key in itemLookup, so renaming a value needs matching content.
        /// </summary>
        public enum BuildingType { Cafe, Diner, Fruit, Sports, SportsHard, Fish };

        /// <summary>
        /// Names double as animation names in the tree sheet, and NewTree picks one uniformly
        /// through RandomEnum.
        /// </summary>
        public enum TreeType { Tree1, Tree2, Tree3 };

        /// <summary>
        /// LoadContent fetches one animation per value by this exact name and files the value under
        /// each category that animation lists.
        /// </summary>
        public enum BackgroundType { TableEmpty, TableGirls, TableBoys, TableMixed, Waiter
        , Waitress, BoyPlaying1, BoyPlaying2, BoyPlaying3
        , BoyGirlBike, FruitBasket, WatermelonGirl, BoyBanana
        , Fisherman, Crabnet
        };

        /// <summary>
        /// Passed through to EffectItem. In this class only Explosion is spawned, by the
        /// earthquake.
        /// </summary>
        public enum EffectType { Explosion, Smoke, Star, Heart, Light };

        /// <summary>
        /// Clear colour of the offscreen target, visible wherever no layer draws over it.
        /// </summary>
        public Color backgroundColor = Color.CornflowerBlue;
        /// <summary>
        /// Tint applied when the finished background is copied to the caller's target; white leaves
        /// it unchanged.
        /// </summary>
        public Color displayColor = Color.White;
        /// <summary>
        /// While true, UpdateColors leaves both colours alone. ChangeColors and ChangeDisplayColor
        /// set it, and only ResetColors clears it.
        /// </summary>
        public bool isColorSet = false;

        /// <summary>
        /// Left edge of the newest, leftmost building. It grows as the scene scrolls right and
        /// drops by each new building's width. Reset replaces this starting value.
        /// </summary>
        private float buildingStartX = 276;
        /// <summary>
        /// Left edge of the leftmost background-item slot; each slot is 100 pixels wide.
        /// </summary>
        private float itemStartX = Game1.MaxViewX;
        /// <summary>
        /// Fixed Y given to every background item.
        /// </summary>
        public const float BackgroundStartY = 138;
        /// <summary>
        /// Buildings and trees are placed so their sprite bottoms rest on this Y, and the back
        /// ground strip starts here.
        /// </summary>
        public const float BuildingBottomY = 154;
        private List<BackgroundItem> backgroundItems;
        private List<BuildingItem> buildings;
        private List<TreeItem> trees;
        private List<EffectItem> effectItems;
        /// <summary>
        /// Maps a category name to the background item types that list it. NewBackgroundItem
        /// indexes it by a building type name.
        /// </summary>
        private Dictionary<string, List<BackgroundType>> itemLookup;
        private RandomBuildingGenerator randomBuildingGenerator;
        private RandomBackgroundItemGenerator randomItemGenerator;
        /// <summary>
        /// Holds indexes of expired effects between the scan and removal passes in UpdateEffects.
        /// It is empty again when that method returns.
        /// </summary>
        private Stack<int> removeStack;
        private Random random;
        private Texture2D groundTexture1;
        private Vector2 groundPosition1;
        private Texture2D groundTexture2;
        private Vector2 groundPosition2;

        // 0 <= offset < 1.
        private float groundOffset1;
        /// <summary>
        /// Only this front-layer offset is exposed, through GroundOffset.
        /// </summary>
        private float groundOffset2;

        private SpriteSheet spriteSheet;
        private SpriteSheet spriteSheetBuildings;
        private SpriteSheet spriteSheetTrees;
        private SpriteSheet spriteSheetEffects;
        private SkyItem skyItem;
        /// <summary>
        /// Front ground speed in pixels per second; the other layers move at fractions of it.
        /// </summary>
        private float groundSpeed;
        private bool isEarthQuake = false;
        /// <summary>
        /// Seconds until the next earthquake burst. Starting at zero makes the first earthquake of
        /// a new instance fire a burst on its first frame.
        /// </summary>
        private float explosionStep = 0;
        /// <summary>
        /// Grows by 2 per second during an earthquake. Each burst spawns one explosion for every
        /// integer from zero up to below this value, so 3.4 gives four.
        /// </summary>
        private float explosionCount = 1;
        /// <summary>
        /// Offscreen target the layers are composed into before the tinted copy in Draw.
        /// </summary>
        private RenderTarget2D backgroundTarget;

        public BackgroundManager()
        {
            backgroundItems = new List<BackgroundItem>();
            buildings = new List<BuildingItem>();
            trees = new List<TreeItem>();
            removeStack = new Stack<int>();
            itemLookup = new Dictionary<string, List<BackgroundType>>();
            this.random = new Random();
            effectItems = new List<EffectItem>();

            // The back ground strip sits at the building baseline, and the front strip sits lower
            // at 168.
            groundPosition1 = new Vector2(0, BuildingBottomY);
            groundPosition2 = new Vector2(0, 168);

            this.groundSpeed = Game1.SlideSpeedPerSecond;

            // The constructor receives Cafe and Diner, and the calls below register further sets
            // of building types, each keyed by a BuildingSetType.
            this.randomBuildingGenerator = new RandomBuildingGenerator(BuildingType.Cafe, BuildingType.Diner);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.Diner
                , BuildingType.Cafe, BuildingType.Diner, BuildingType.Fruit);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.Cafe
                , BuildingType.Fruit, BuildingType.Sports);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.Sports
                , BuildingType.Diner, BuildingType.Fish);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.SportsHard
                , BuildingType.Cafe, BuildingType.SportsHard, BuildingType.Fish);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.Random
                , BuildingType.Diner, BuildingType.Sports, BuildingType.SportsHard
                , BuildingType.Fish, BuildingType.Cafe, BuildingType.Fruit);

            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.SportsOnly, BuildingType.Sports);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.FruitOnly, BuildingType.Fruit);
            this.randomBuildingGenerator.AddSet(RandomBuildingGenerator.BuildingSetType.FishOnly, BuildingType.Fish);

            this.randomItemGenerator = new RandomBackgroundItemGenerator();
        }

        public void LoadContent(Game game)
        {
            // Sized to the whole view so the composed background can be copied with a single Draw
            // call.
            this.backgroundTarget = new RenderTarget2D(game.GraphicsDevice,
                Game1.MaxViewX, Game1.MaxViewY, false,
                SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            this.spriteSheet = game.Content.Load<SpriteSheet>("BackgroundAnimationsSheet");
            this.spriteSheetBuildings = game.Content.Load<SpriteSheet>("BackgroundBuildingsSheet");
            this.spriteSheetTrees = game.Content.Load<SpriteSheet>("TreeSheet");
            this.spriteSheetEffects = game.Content.Load<SpriteSheet>("EffectSheet");

            this.groundTexture1 = game.Content.Load<Texture2D>("floorbackground1");            
            this.groundTexture2 = game.Content.Load<Texture2D>("floor3");            

            // Builds itemLookup. Every BackgroundType needs an animation of the same name, because
            // GetAnimation is called for each one. Each category listed on that animation gains
            // the type, so an animation listing two categories ends up in both lists.
            BackgroundType[] types = (BackgroundType[])Enum.GetValues(typeof(BackgroundType));
            foreach (BackgroundType type in types)
            {
                SpriteAnimation anim = this.spriteSheet.GetAnimation(type.ToString());
                foreach (string category in anim.categories)
                {
                    List<BackgroundType> typeList;
                    if (itemLookup.TryGetValue(category, out typeList))
                    {
                        typeList.Add(type);
                    }
                    else
                    {
                        typeList = new List<BackgroundType>(new BackgroundType[] { type });
                        itemLookup[category] = typeList;
                    }
                }
            }
            // Each category list is handed to RandomizeList once, after all types have been filed.
            foreach (KeyValuePair<string, List<BackgroundType>> pair in itemLookup)
            {
                this.randomItemGenerator.RandomizeList(pair.Value);
            }
            // Starts with the cloud sky. Setting its position to its own origin puts its top-left
            // corner at 0,0, treating position minus origin as the edge, as the edge checks
            // elsewhere do.
            this.skyItem = new SkyItem(new Vector2(), SkyItem.SkyType.Clouds, spriteSheetBuildings);
            this.skyItem.SetXY(this.skyItem.origin.X, this.skyItem.origin.Y);
        }

        public void ResetGroundSpeed()
        {
            this.groundSpeed = Game1.SlideSpeedPerSecond;
        }

        /// <summary>
        /// Clears the earthquake and colour overrides, restarts the building generator and rebuilds
        /// the scene. Buildings are created before items because NewBackgroundItem reads the newest
        /// building's type. Starting at MaxViewX + 20 and subtracting widths lays three buildings
        /// leftward from just past the right edge.
        /// </summary>
        public void Reset()
        {
            this.EarthquakeStop();
            this.ResetColors();
            this.randomBuildingGenerator.Reset();
            this.buildings.Clear();
            this.trees.Clear();
            this.buildingStartX = Game1.MaxViewX + 20;
            for (int i = 0; i < 3; ++i)
            {
                this.NewBuilding();
                this.NewTree();
            }

            this.backgroundItems.Clear();
            this.itemStartX = Game1.MaxViewX;
            for (int i = 0; i < 3; ++i)
            {
                this.NewBackgroundItem();
            }

            this.groundSpeed = Game1.SlideSpeedPerSecond;
        }

        /// <summary>
        /// Buildings are updated before items so that any item spawned this frame takes its
        /// category from a building that already exists, including one added this frame.
        /// </summary>
        public void Update(float dt)
        {
            if (this.skyItem != null)
            {
                this.skyItem.Update(dt);
            }
            if (this.isEarthQuake)
            {
                this.UpdateEarthQuake(dt);
            }
            this.UpdateBuildingsAndTrees(dt);
            this.UpdateGroundPositions(dt);
            this.UpdateBackgroundItems(dt);
            this.UpdateEffects(dt);
        }

        public float GroundSpeed
        {
            get
            {
                return this.groundSpeed;
            }
            set
            {
                this.groundSpeed = value;
            }
        }

        /// <summary>
        /// Fractional part of the front ground's X; for example, 37.25 gives 0.25.
        /// </summary>
        public float GroundOffset
        {
            get
            {
                return this.groundOffset2;
            }
        }

        /// <summary>
        /// Sinks each building by 0 to 9 and each tree by 0 to 19 pixels per second at random,
        /// clamping so its top edge stops at Y 200. Bursts come every 0.3 to about 0.63 seconds,
        /// since Next(100)/300 adds 0 to 0.33. Each explosion starts at a random point in the
        /// 256-pixel square and falls at 30 pixels per second for 2 seconds.
        /// </summary>
        private void UpdateEarthQuake(float dt)
        {
            foreach (BuildingItem building in this.buildings)
            {
                building.MoveY(this.random.Next(10) * dt);
                if (building.position.Y - building.origin.Y > 200)
                {
                    building.position.Y = 200 + building.origin.Y;
                }
            }
            foreach (TreeItem tree in this.trees)
            {
                tree.MoveY(this.random.Next(20) * dt);
                if (tree.position.Y - tree.origin.Y > 200)
                {
                    tree.position.Y = 200 + tree.origin.Y;
                }
            }
            this.explosionCount += 2 * dt;
            this.explosionStep -= dt;
            if (this.explosionStep <= 0)
            {
                this.explosionStep = this.random.Next(100) / 300f + 0.3f;
                for (int i = 0; i < this.explosionCount; ++i)
                {
                    this.AddEffect(new Vector2(this.random.Next(256), this.random.Next(256))
                        , new Vector2(0, 1) * 30, EffectType.Explosion, 2);
                }
            }
        }

        /// <summary>
        /// Lays buildings out from buildingStartX, walking both lists backwards from the newest,
        /// leftmost entry. Each tree takes the current x, each building is placed at x plus its
        /// floored origin, and x then advances by twice that origin. A sprite is removed once its
        /// left edge passes MaxViewX, and walking backwards keeps the remaining indexes valid after
        /// RemoveAt. When the leftmost edge comes within 10 pixels of the screen, one new building
        /// and one tree are added on the left.
        /// </summary>
        private void UpdateBuildingsAndTrees(float dt)
        {
            this.buildingStartX += dt * this.groundSpeed / 3;
            float x = this.buildingStartX;
            int buildingCount = this.buildings.Count;
            int treeCount = this.trees.Count;
            while (buildingCount + treeCount > 0)
            {
                if (treeCount > 0)
                {
                    --treeCount;
                    TreeItem tree = this.trees[treeCount];
                    tree.SetX(x);
                    if (tree.position.X - tree.origin.X > Game1.MaxViewX)
                    {
                        this.trees.RemoveAt(treeCount);
                    }
                }
                if (buildingCount > 0)
                {
                    --buildingCount;
                    BuildingItem building = this.buildings[buildingCount];
                    building.SetX((float)Math.Floor(building.origin.X) + x);
                    if (building.position.X - building.origin.X > Game1.MaxViewX)
                    {
                        this.buildings.RemoveAt(buildingCount);
                    }
                    else
                    {
                        x += (float)Math.Floor(building.origin.X * 2);
                    }
                }
            }
            if (this.buildingStartX > -10)
            {
                this.NewBuilding();
                this.NewTree();
            }
        }

        /// <summary>
        /// The back strip moves at half speed and the front strip at full speed. Each wraps back by
        /// its texture width once X exceeds that width, which keeps X near the 0 to width range the
        /// draw methods tile from; with width 256, X 255 plus 3 becomes 2.
        /// </summary>
        private void UpdateGroundPositions(float dt)
        {
            this.groundPosition1.X += dt * this.groundSpeed / 2;
            if (this.groundPosition1.X > this.groundTexture1.Width)
            {
                this.groundPosition1.X -= this.groundTexture1.Width;
            }
            this.groundOffset1 = this.groundPosition1.X - (float)Math.Truncate(this.groundPosition1.X);
            this.groundPosition2.X += dt * this.groundSpeed;
            if (this.groundPosition2.X > this.groundTexture2.Width)
            {
                this.groundPosition2.X -= this.groundTexture2.Width;
            }
            this.groundOffset2 = this.groundPosition2.X - (float)Math.Truncate(this.groundPosition2.X);
        }

        /// <summary>
        /// Items sit in 100-pixel slots starting at itemStartX and move at half speed. Each item is
        /// centred 50 pixels into its slot and is walked from the newest on the left toward the
        /// oldest on the right. An item is removed once its left edge passes MaxViewX. A new item
        /// is added when the list was empty at the start of the frame or when the leftmost slot
        /// edge rises above -10.
        /// </summary>
        private void UpdateBackgroundItems(float dt)
        {
            this.itemStartX += dt * this.groundSpeed / 2;
            float x = this.itemStartX;
            int count = this.backgroundItems.Count;
            for (int i = count - 1; i >= 0; --i)
            {
                BackgroundItem item = this.backgroundItems[i];
                item.Update(dt);
                item.SetX(x + 50);
                if (item.position.X - item.origin.X > Game1.MaxViewX)
                {
                    this.backgroundItems.RemoveAt(i);
                }
                else
                {
                    x += 100;
                }
            }
            if (count == 0 || this.itemStartX > -10)
            {
                this.NewBackgroundItem();
            }
        }

        /// <summary>
        /// Expired indexes are pushed in ascending order and popped in descending order, so each
        /// RemoveAt happens before any lower index is removed and no pending index shifts. For
        /// example, expired 1 and 4 are removed as 4 and then 1.
        /// </summary>
        private void UpdateEffects(float dt)
        {
            int count = this.effectItems.Count;
            for (int i = 0; i < count; ++i)
            {
                EffectItem effect = this.effectItems[i];
                effect.MoveXY(effect.moveSpeed.X * dt, effect.moveSpeed.Y * dt);
                effect.Update(dt);
                effect.life -= dt;
                if (effect.life <= 0)
                {
                    this.removeStack.Push(i);
                }
            }
            count = this.removeStack.Count;
            for (int i = 0; i < count; ++i)
            {
                this.effectItems.RemoveAt(this.removeStack.Pop());
            }
        }

        /// <summary>
        /// Moves buildingStartX left by the chosen sprite's first-frame width and centres the new
        /// building in that space, with its bottom on BuildingBottomY. For a 60-wide, 40-high frame
        /// with buildingStartX at 10, the start moves to -50, X becomes -20 and Y becomes 154 - 20
        /// = 134.
        /// </summary>
        private BuildingItem NewBuilding()
        {
            BuildingType nextType = this.randomBuildingGenerator.Next();
            Rectangle frameRect = this.spriteSheetBuildings.SourceRectangle(this.spriteSheetBuildings.GetAnimation(nextType.ToString()).frames[0]);
            this.buildingStartX -= frameRect.Width;
            float x = (float)Math.Floor(frameRect.Width / 2f) + this.buildingStartX;
            float y = (float)Math.Floor(BuildingBottomY - (frameRect.Height / 2));
            BuildingItem item = new BuildingItem(new Vector2(x, y), nextType, this.spriteSheetBuildings);
            this.buildings.Add(item); // Item should always be added last.
            return item;
        }

        /// <summary>
        /// The tree's X is the current buildingStartX, which is the new building's left edge
        /// because every call follows NewBuilding. Its bottom rests on BuildingBottomY.
        /// </summary>
        private TreeItem NewTree()
        {
            TreeType nextType = this.RandomEnum<TreeType>();
            Rectangle frameRect = this.spriteSheetTrees.SourceRectangle(this.spriteSheetTrees.GetAnimation(nextType.ToString()).frames[0]);
            float x = this.buildingStartX;
            float y = (float)Math.Floor(BuildingBottomY - (frameRect.Height / 2));
            TreeItem item = new TreeItem(new Vector2(x, y), nextType, this.spriteSheetTrees);
            this.trees.Add(item); // Item should always be added last.
            return item;
        }

        /// <summary>
        /// Uses the category named by the most recently added building's type. The buildings list
        /// must be non-empty and that name must be a key in itemLookup, otherwise the indexing
        /// throws. The new item gets the 100-pixel slot to the left of the current leftmost one.
        /// </summary>
        private BackgroundItem NewBackgroundItem()
        {
            // There should always be at least one item.
            BackgroundType type = this.randomItemGenerator.Next(this.itemLookup[this.buildings[this.buildings.Count - 1].type.ToString()]);
            this.itemStartX -= 100;
            float x = this.itemStartX + 50;
            BackgroundItem item = new BackgroundItem(new Vector2(x, BackgroundStartY), type, this.spriteSheet);
            this.backgroundItems.Add(item); // Item should always be added last.
            return item;
        }

        public void AddEffect(Vector2 pos, Vector2 speed, EffectType type, float life)
        {
            EffectItem item = new EffectItem(pos, speed, type, life, this.spriteSheetEffects);
            this.effectItems.Add(item);
        }

        /// <summary>
        /// Uniform pick over every declared value of T.
        /// </summary>
        private T RandomEnum<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            return (T)values.GetValue(this.random.Next(0, values.Length));
        }

        /// <summary>
        /// Composes the sky, buildings, trees, back ground, items and front ground in that
        /// back-to-front order into backgroundTarget, which is first cleared to backgroundColor;
        /// Deferred mode keeps that submission order. It then switches to the caller's target and
        /// copies the result once, tinted by displayColor, using nearest-neighbour point sampling.
        /// Effects are not included.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GraphicsDeviceManager graphics, RenderTarget2D target)
        {
            graphics.GraphicsDevice.SetRenderTarget(this.backgroundTarget);
            graphics.GraphicsDevice.Clear(this.backgroundColor);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
            if (this.skyItem != null)
            {
                this.skyItem.Draw(spriteBatch);
            }
            this.DrawBuildings(spriteBatch);
            this.DrawTrees(spriteBatch);
            this.DrawGround1(spriteBatch);
            foreach (BackgroundItem item in backgroundItems)
            {
                item.Draw(spriteBatch);
            }
            this.DrawGround2(spriteBatch);
            spriteBatch.End();
            graphics.GraphicsDevice.SetRenderTarget(target);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(this.backgroundTarget, new Vector2(), null, this.displayColor);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the strip at its floored X. It adds a copy one width to the left when X is
        /// positive, and one to the right while the strip ends short of MaxViewX, so both sides of
        /// the scrolled strip are filled.
        /// </summary>
        private void DrawGround1(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(this.groundTexture1, new Vector2((float)Math.Floor(this.groundPosition1.X), (float)Math.Floor(this.groundPosition1.Y)), Color.White);
            if (this.groundPosition1.X > 0)
            {
                spriteBatch.Draw(this.groundTexture1, new Vector2((float)Math.Floor(this.groundPosition1.X - this.groundTexture1.Width), (float)Math.Floor(this.groundPosition1.Y)), Color.White);
            }
            if (this.groundPosition1.X + this.groundTexture1.Width < Game1.MaxViewX)
            {
                spriteBatch.Draw(this.groundTexture1, new Vector2((float)Math.Floor(this.groundPosition1.X + this.groundTexture1.Width), (float)Math.Floor(this.groundPosition1.Y)), Color.White);
            }
        }

        /// <summary>
        /// Tiles the front strip the same way DrawGround1 tiles the back strip.
        /// </summary>
        private void DrawGround2(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(this.groundTexture2, new Vector2((float)Math.Floor(this.groundPosition2.X), (float)Math.Floor(this.groundPosition2.Y)), Color.White);
            if (this.groundPosition2.X > 0)
            {
                spriteBatch.Draw(this.groundTexture2, new Vector2((float)Math.Floor(this.groundPosition2.X - this.groundTexture2.Width), (float)Math.Floor(this.groundPosition2.Y)), Color.White);
            }
            if (this.groundPosition2.X + this.groundTexture2.Width < Game1.MaxViewX)
            {
                spriteBatch.Draw(this.groundTexture2, new Vector2((float)Math.Floor(this.groundPosition2.X + this.groundTexture2.Width), (float)Math.Floor(this.groundPosition2.Y)), Color.White);
            }
        }

        private void DrawBuildings(SpriteBatch spriteBatch)
        {
            foreach (BuildingItem item in this.buildings)
            {
                item.Draw(spriteBatch);
            }
        }

        private void DrawTrees(SpriteBatch spriteBatch)
        {
            foreach (TreeItem item in this.trees)
            {
                item.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Draws only the effect sprites, into whatever target and SpriteBatch Begin state the
        /// caller has set up.
        /// </summary>
        public void DrawEffects(SpriteBatch spriteBatch)
        {
            foreach (EffectItem item in this.effectItems)
            {
                item.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Type name of a randomly chosen current building. With no buildings, Next(0) returns 0
        /// and the index throws.
        /// </summary>
        public string currentCategory
        {
            get
            {
                return this.buildings[this.random.Next(this.buildings.Count)].type.ToString();
            }
        }

        public void SwitchBuildingSet(string setName)
        {
            this.randomBuildingGenerator.SwitchSet(setName);
        }

        /// <summary>
        /// Turns on the sinking and explosions in Update, swaps in the volcano sky and fixes both
        /// colours, which also stops UpdateColors until ResetColors runs.
        /// </summary>
        public void Earthquake()
        {
            this.isEarthQuake = true;
            this.skyItem = new SkyItem(new Vector2(), SkyItem.SkyType.Volcano, spriteSheetBuildings);
            this.skyItem.SetXY(this.skyItem.origin.X, this.skyItem.origin.Y);
            this.ChangeColors(Color.DarkOrange, Color.DarkSalmon);
        }

        /// <summary>
        /// Zeroing explosionCount restarts the burst size, so the next earthquake begins with
        /// single explosions.
        /// </summary>
        public void EarthquakeStop()
        {
            this.isEarthQuake = false;
            this.skyItem = new SkyItem(new Vector2(), SkyItem.SkyType.Clouds, spriteSheetBuildings);
            this.skyItem.SetXY(this.skyItem.origin.X, this.skyItem.origin.Y);
            this.ResetColors();
            this.explosionCount = 0;
        }

        /// <summary>
        /// Time-of-day tint driven by elapsed milliseconds from TimeManager. Over the first 142500
        /// ms the sky moves from SkyBlue to LightSalmon and the tint from White to Coral, so 71250
        /// ms is halfway; afterwards the sky moves on toward LightSlateGray. Nothing changes while
        /// a colour override is set.
        /// </summary>
        public void UpdateColors(int timeElapsed)
        {
            if (!this.isColorSet)
            {
                if (timeElapsed < 142500)
                {
                    this.backgroundColor = Color.Lerp(Color.SkyBlue, Color.LightSalmon, timeElapsed / 142500f);
                    this.displayColor = Color.Lerp(Color.White, Color.Coral, timeElapsed / 142500f);
                }
                else
                {
                    this.backgroundColor = Color.Lerp(Color.LightSalmon, Color.LightSlateGray, (timeElapsed - 142500f) / 142500f);
                    this.displayColor = Color.Lerp(Color.Coral, Color.DarkSlateBlue, (timeElapsed - 180500f) / 142500f);
                }
            }
        }

        /// <summary>
        /// Overwrites the tint channel by channel and locks it against UpdateColors.
        /// </summary>
        public void ChangeDisplayColor(byte R, byte G, byte B, byte A)
        {
            this.displayColor.R = R;
            this.displayColor.G = G;
            this.displayColor.B = B;
            this.displayColor.A = A;
            this.isColorSet = true;
        }

        public void ChangeColors(Color skyColor, Color overallColor)
        {
            this.backgroundColor = skyColor;
            this.displayColor = overallColor;
            this.isColorSet = true;
        }

        /// <summary>
        /// After any Reset the sky clears to SkyBlue here, not to the CornflowerBlue field
        /// initialiser.
        /// </summary>
        public void ResetColors()
        {
            this.backgroundColor = Color.SkyBlue;
            this.displayColor = Color.White;
            this.isColorSet = false;
        }
    }
}
