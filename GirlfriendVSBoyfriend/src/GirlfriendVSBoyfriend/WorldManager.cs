/*
 * Runs one round of play between a boy and a girl. Each frame it scales time by a speed factor,
 * then updates both characters, the items in flight or on the ground, and the boy's seed shots,
 * and resolves their collisions. It also advances a timed state machine through GET READY, START,
 * game over and the score screen. Thrown items and seed shots live in two lists, and both update
 * loops collect removal indices on one shared stack that they empty before returning. The
 * constructor, Initialize and LoadContent must all run before Update, because the state
 * transitions call the item generator and time manager that Initialize supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    public enum ItemType
    {
        Knife,
        Fork,
        Spoon,
        Plate,
        Tea,
        Hamburger,
        Cat,
        Dog,
        Orange,
        Apple,
        PizzaSlice,
        Sundae,
        Watermelon,
        Banana,
        Hotpepper,
        Chair,
        Table,
        Bicycle,
        Soccerball,
        Basketball,
        Baseball,
        BaseballBat,
        Helmet,
        Present,
        Skull,
        Fireball,
        Shrimp,
        Octopus,
        Crab,
        Clam,
        Eel,
        Fish
    }

    /// <summary>
    /// Each value here has a matching Present…Start/Stop pair of the same name in the Present
    /// Methods region below.
    /// </summary>
    public enum PresentType
    {
        SlowDown,
        SpeedUp,
        Skeleton,
        TRex,
        ArmSprain,
        StrongArm,
        RaccoonTail,
        Volcano,
    }

    public enum SpecialType
    {
        Cat,
        CatJump,
        Octopus,
        OctopusOff,
        WatermelonSeed,
        Present,
        PresentOpen,
        ClockSlow,
        ClockFast,
        Skull,
        DinoEgg,
        ArmSprain,
        StrongArm,
        RaccoonTail,
        Volcano,
    }

    public class WorldManager
    {
        /// <summary>
        /// Declaration order matters: Update compares states with &lt; and &gt;=, so Stop, Nothing,
        /// Ready and Start all count as before GameOver.
        /// </summary>
        enum GameState
        {
            Stop,
            Nothing,
            Ready,
            Start,
            GameOver,
            Scores
        }

        /// <summary>
        /// Horizontal speed of seed shots per second of scaled time, applied as a positive X move
        /// in HandleShooting.
        /// </summary>
        public const float ShootingSpeed = 80;


        /// <summary>
        /// Countdown in scaled seconds; when it drops below zero the current state advances once,
        /// and a value at or below zero stops the countdown until a state sets it again.
        /// </summary>
        float gameStep = 1;
        GameState gameState = GameState.Nothing;
        /// <summary>
        /// While true, Update stops re-framing the camera between the two characters, and ZoomTo is
        /// allowed to drive the viewer.
        /// </summary>
        bool isBoyFocus = false;

        public int score = Game1.ScoreStart;

        List<ThrowingItem> items;
        List<SpecialItem> repelItems;
        /// <summary>
        /// Shared by HandleItems and HandleShooting. Indices are pushed in increasing order, so
        /// popping removes the highest index first and the lower indices stay valid.
        /// </summary>
        Stack<int> removeStack;
        IntroManager introManager;
        TimeManager timeManager;
        Viewer viewer;
        BackgroundManager backgroundManager;
        StatusDisplay statusDisplay;
        PresentHandler presentHandler;
        public ItemGenerator itemGenerator;
        public Girl girl;
        public Boy boy;
        /// <summary>
        /// Multiplies dt for everything except the present handler: 1 normally, 0.5 or 1.8 while a
        /// present is active, and 10/23 (about 0.43) during the finish scene.
        /// </summary>
        float speedFactor = 1;
        public Color displayColor = Color.White;

        Random random;

        SpriteSheet specialSpriteSheet;


        /// <summary>
        /// Girl and boy receive this world so they can call back into it; the status display is
        /// seeded with the starting score and lives.
        /// </summary>
        public WorldManager(Vector2 girlPos, Vector2 boyPos, IntroManager im, Viewer v, BackgroundManager bm, StatusDisplay sd, PresentHandler ph) {
            items = new List<ThrowingItem>();
            repelItems = new List<SpecialItem>();
            removeStack = new Stack<int>();

            introManager = im;
            viewer = v;
            backgroundManager = bm;
            statusDisplay = sd;
            presentHandler = ph;

            girl = new Girl(girlPos, this, backgroundManager);
            boy = new Boy(boyPos, this, backgroundManager);

            sd.ScoreUpdate(score);
            sd.LivesUpdate(boy.lives);

            random = new Random();
        }
        /// <summary>
        /// Runs after construction because the time manager and item generator are created
        /// separately; the present handler and both characters are initialized here with this
        /// world.
        /// </summary>
        internal void Initialize(TimeManager tm, ItemGenerator ig) {
            timeManager = tm;
            itemGenerator = ig;
            presentHandler.Initialize(this);
            girl.Initialize();
            boy.Initialize();
        }
        public void LoadContent(Game game) {
            presentHandler.LoadContent(game);
            boy.LoadContent(game);
            girl.LoadContent(game);
            specialSpriteSheet = game.Content.Load<SpriteSheet>("SpecialSheet");
        }

        /// <summary>
        /// The present handler sees the item before it joins the list, and inserting at index 0
        /// keeps the newest item first.
        /// </summary>
        public void ItemAdd(ThrowingItem item) {
            presentHandler.PresentAddItem(item);
            items.Insert(0, item);
        }

        /// <summary>
        /// Returns the scaled dt so the caller can advance its own timers at the same speed as the
        /// world.
        /// </summary>
        public float Update(float dt) {
            // Receives the unscaled dt, so present timers run in real time even while the world is
            // slowed or sped up.
            presentHandler.Update(dt);
            
            dt *= speedFactor;
            boy.Update(dt);
            // During play the boy cannot go left of x 30; after game over the limit loosens to -50
            // so he can leave the scene.
            if (gameState < GameState.GameOver && boy.position.X < 30)
                boy.SetX(30);
            else if (gameState >= GameState.GameOver && boy.position.X < -50)
                boy.SetX(-50);
            girl.Update(dt);

            HandleShooting(dt);
            HandleItems(dt);
            UpdateStatus();

            // The subtraction happens inside the condition. For example, gameStep 1 with dt 0.4
            // gives 0.6, 0.2, then -0.2, and the switch runs on that frame only. States without a
            // case leave gameStep negative, so the countdown then stays idle.
            if (gameStep > 0 && (gameStep -= dt) < 0) {
                switch (gameState) {
                    case GameState.Nothing:
                        // Leftover items from a previous life are dropped just before GET READY.
                        items.Clear();
                        gameState = GameState.Ready;
                        gameStep = 1.5f;
                        BigText("state", "GET READY!!", gameStep, Color.White);
                        break;
                    case GameState.Ready:
                        gameState = GameState.Start;
                        gameStep = 1;
                        BigText("state", "START!!!", gameStep, Color.OrangeRed);
                        itemGenerator.Start();
                        break;
                    case GameState.GameOver:
                        gameState = GameState.Scores;
                        // Dims the world to alpha 60 while the score table shows for 10 seconds;
                        // ResetGame then restarts everything.
                        displayColor.A = 60;
                        statusDisplay.DisplayScores();
                        gameStep = 10;
                        break;
                    case GameState.Scores:
                        ResetGame();
                        break;
                }
            }

            // Positive while the girl is to the right of the boy; the finish triggers once that
            // gap shrinks below GirlFinishDistance.
            float distance = girl.position.X - boy.position.X;
            if (gameState == GameState.Start && distance < Game1.GirlFinishDistance && !boy.IsDead()) {
                presentHandler.Reset();
                girl.Finish(boy.position);
                // Slows the finish scene; the Stop state then waits for BoyDyingFinish or
                // GameFinishedScreen to move on.
                speedFactor = 10/23f;

                viewer.Reset();
                // The first focus point sits half the gap further left of the boy, so the camera
                // frames both characters with margin.
                viewer.focusPoint1 = boy.position - new Vector2(distance/2, 0);
                viewer.focusPoint2 = girl.position;

                gameState = GameState.Stop;
            }
            else if (gameState == GameState.Start && !isBoyFocus) {
                viewer.focusPoint1 = boy.position - new Vector2(distance / 2, 0);
                viewer.focusPoint2 = girl.position;
            }

            backgroundManager.Update(dt);
            viewer.Update(dt);

            return dt;
        }

        private void HandleItems(float dt) {
            // The "head" values are the horizontal centers of each character's rectangle and act
            // as dividing lines for collisions.
            Rectangle boyPositionRect = boy.GetPositionRect(-2);
            int boyHeadScreen = boyPositionRect.Left + boyPositionRect.Width / 2;
            Rectangle girlPositionRect = girl.GetPositionRect(-2);
            int girlHeadScreen = girlPositionRect.Left + girlPositionRect.Width / 2;

            int n = items.Count;
            for(int i=0; i<n; i++) {
                ThrowingItem item = items[i];

                item.Update(dt);

                if (item.isRemoved) {
                    removeStack.Push(i);
                }
                else if (item.isOnGround) {
                    item.MoveX(dt * (backgroundManager.GroundSpeed + item.aditionalGroundSpeed));
                    if (item.isBouncing)
                        item.UpdateBounce(dt);

                    Rectangle itemPositionRect = item.GetPositionRect(-2);
                    if (itemPositionRect.Left > 286)
                        item.isRemoved = true;
                    if (itemPositionRect.Right > girlHeadScreen-1 && girlPositionRect.Intersects(itemPositionRect))
                        ThrowItem(item);
                }
                else if (item.isBlocked) {
                    item.MoveXY(dt * 70, -dt * 70);
                    item.Rotate(dt * -360);
                }
                else if (item.isHit) {
                    item.MoveXY(dt * -70, dt * -70);
                }
                else {
                    item.UpdateThrow(dt);

                    if (item.isBouncing)
                        item.UpdateBounce(dt);

                    Rectangle itemPositionRect = item.GetPositionRect(-2);

                    if (itemPositionRect.Left > boyHeadScreen-1) {
                        if (boyPositionRect.Intersects(itemPositionRect))
                            boy.BlockItem(item);
                    }
                    else if (boyPositionRect.Intersects(itemPositionRect))
                        boy.HitItem(item);
                }

                // Only airborne items are culled by the screen test. Items flagged here or in the
                // ground branch are queued for removal on the next frame, when the isRemoved check
                // sees them.
                if (!item.isOnGround && !item.isRemoved && !IsOnScreen(item))
                    item.isRemoved = true;
            }

            //Remove
            n = removeStack.Count;
            // Popping removes indices from the highest down, so removing one never shifts an index
            // still waiting on the stack.
            for (int i = 0; i < n; i++)
                items.RemoveAt(removeStack.Pop());
        }

        /// <summary>
        /// Each seed moves right and tests a point 2 units ahead of itself against every airborne
        /// item that has not been hit. The first match is blocked and the seed is queued for
        /// removal.
        /// </summary>
        private void HandleShooting(float dt) {
            int n = repelItems.Count;
            for (int i = 0; i < n; i++) {
                SpecialItem item = repelItems[i];

                item.Update(dt);
                item.MoveX(dt * ShootingSpeed);

                bool blocked = false;
                int num = items.Count;
                for(int j=0; j<num; j++) {
                    ThrowingItem target = items[j];
                    if (target.isOnGround || target.isHit)
                        continue;
                    if (target.GetPositionRect(-2).Contains((int)Math.Floor(item.position.X + 2), (int)Math.Floor(item.position.Y))) {
                        BlockItem(target);
                        blocked = true;
                        break;
                    }
                }
                if (blocked)
                    removeStack.Push(i);
            }

            //Remove
            n = removeStack.Count;
            for (int i = 0; i < n; i++)
                repelItems.RemoveAt(removeStack.Pop());
        }

        void UpdateStatus() {
            statusDisplay.LivesUpdate(boy.lives);
            statusDisplay.ScoreUpdate(score);
            // Health at or above 130, or at or below 20, shows red; anything in between shows
            // pink. For example, 20 is red and 25 is pink.
            bool red = boy.health >= 130 || boy.health <= 20;
            statusDisplay.HealthUpdate(boy.health, red, red ? Color.Red : Color.Pink);
        }

        bool IsOnScreen(ThrowingItem item) {
            return IsOnScreen(item.GetPositionRect(-2));
        }
        bool IsOnScreen(Rectangle itemRect) {
            // Visible area is x in 0..286 and y in 0..MaxViewY; a rectangle only touching an edge
            // counts as off screen.
            return itemRect.Right > 0 && itemRect.Left < 286 && itemRect.Bottom > 0 && itemRect.Top < Game1.MaxViewY;
        }

        private Vector2 RandomVector() {
            return RandomVector(1,1);
        }

        /// <summary>
        /// Scales (X,Y) by a random 0..0.99 and adds the perpendicular (Y,-X) times a random
        /// -0.5..0.49, then returns a unit vector. For example, (0,-1) with draws 50 and 70 gives
        /// (0,-0.5)+(-0.2,0)=(-0.2,-0.5), which normalizes to about (-0.37,-0.93). Zero components
        /// are forced to 1 so Normalize never receives a zero vector.
        /// </summary>
        private Vector2 RandomVector(float X, float Y) {
            Vector2 normal = new Vector2(X, Y);
            normal *= (float)(random.Next(100)) / 100;
            normal += new Vector2(Y, -X) * ((float)(random.Next(100)) / 100 - 0.5f);
            if (normal.X == 0)
                normal.X = 1;
            if (normal.Y == 0)
                normal.Y = 1;
            normal.Normalize();
            return normal;
        }

        private void NewEffect(Vector2 pos, Vector2 direction, BackgroundManager.EffectType type, float timeLeft) {
            NewEffect(pos, direction, type, timeLeft, true);
        }

        /// <summary>
        /// Direction is scaled by 30 to form the effect's velocity. With isSlide, the ground speed
        /// is added to X so the effect drifts along with the ground.
        /// </summary>
        private void NewEffect(Vector2 pos, Vector2 direction, BackgroundManager.EffectType type, float timeLeft, bool isSlide) {
            Vector2 slide = default(Vector2);
            if (isSlide)
                slide.X = backgroundManager.GroundSpeed;
            backgroundManager.AddEffect(pos, direction*30+slide, type, timeLeft);
        }

        void ThrowItem(ThrowingItem item) {
            girl.ThrowItem(item);
        }

        //Presents
        public void InstantKill() {
            // Kills the boy at once, bursts three stars and three explosions from the girl, adds
            // 20000 points, and knocks every item on the field away as hit.
            viewer.Shake = true;
            boy.InstantKill();
            for (int i = 0; i < 3; i++)
            {
                NewEffect(girl.position + new Vector2(-10, 18), RandomVector(0, -1), BackgroundManager.EffectType.Star, 0.8f);
                NewEffect(girl.position + new Vector2(-10, 20), RandomVector(0, -1), BackgroundManager.EffectType.Explosion, 1);
            }
            score += 20000;
            SmallTextGirl("punishment", "20000 GRLY PTS", Color.OrangeRed);
            
            foreach (var item in items) {
                // Throw is called before Hit on every item, so items still on the ground are also
                // sent into the hit state.
                item.Throw();
                item.Hit();
            }
        }
        public void FinishJump() {
            NewEffect(girl.position + new Vector2(-10,20), default(Vector2), BackgroundManager.EffectType.Smoke, 1);
        }

        public void VolcanoStart() {
            backgroundManager.Earthquake();
            viewer.Shake = true;
        }


        //Girl
        public void BoyBlock() {
            boy.Block();
        }

        public void ButtonHold() {
            boy.ButtonHold();
        }
        public void ButtonRelease() {
            boy.ButtonRelease();
        }


        //Boy
        public void BoyDyingFinish() {
            // Lives are only spent while the round is stopped. For example, lives 1 drops to 0 and
            // the game-over screen follows; lives 3 drops to 2 and the round resets.
            if (gameState == GameState.Stop) {
                if (--boy.lives > 0)
                    Reset();
                else
                    GameOverScreen();
            }
        }


        /// <summary>
        /// Labels the blocked item with its type name in yellow, converted from world to view
        /// coordinates.
        /// </summary>
        public void BlockItem(ThrowingItem item) {
            item.Block();
            statusDisplay.TextNew(item.type.ToString(), item.type.ToString(), viewer.WorldToView(item.position + new Vector2(-10, -10)), Color.Yellow);
        }

        /// <summary>
        /// Shows the item's attack as lost HP in red and applies the item's score through
        /// ChangeScore.
        /// </summary>
        public void HitItem(ThrowingItem item) {
            item.Hit();
            NewEffect(item.position, RandomVector(1, -1), BackgroundManager.EffectType.Star, 0.8f);
            statusDisplay.TextNew(item.type.ToString(), item.type.ToString() + " -"+item.attack + " HP", viewer.WorldToView(item.position + new Vector2(-10, -10)), Color.Red);
            ChangeScore(item.score);
        }

        public void RemoveItem(ThrowingItem item) {
            item.Remove();
        }

        /// <summary>
        /// Healing items carry a negative attack, so negating it prints a gain: an attack of -10
        /// shows "+10 HP". The item is removed afterwards.
        /// </summary>
        public void HealItem(ThrowingItem item) {
            NewEffect(item.position, RandomVector(1, -1), BackgroundManager.EffectType.Heart, 0.8f);
            statusDisplay.TextNew(item.type.ToString(), item.type.ToString() + " +" +(-item.attack )+ " HP", viewer.WorldToView(item.position + new Vector2(-10, -10)), Color.Green);
            ChangeScore(item.score);
            RemoveItem(item);
        }

        /// <summary>
        /// Floats the change above the girl, green for a negative amount and red otherwise.
        /// </summary>
        public void ChangeScore(int amount) {
            score += amount;
            statusDisplay.TextNew("girl", amount + "\n GRLY PTS", viewer.WorldToView(girl.position + new Vector2(-20, -10)), amount < 0 ? Color.Green : Color.Red);
        }

        /// <summary>
        /// Applies the score only when it is non-zero, shows the present at the item's position,
        /// then removes the item.
        /// </summary>
        public void DisplaySpecialPresent(ThrowingItem item) {
            if (item.score != 0)
                ChangeScore(item.score);
            presentHandler.DisplayNewPresent(item.position);
            item.Remove();
        }

        public void OtherText(string name, int value, int maxValue, Color color) {
            statusDisplay.OtherUpdate(name, value, maxValue, color);
        }

        public SpecialItem NewSpecialItem(Vector2 pos, SpecialType type) {
            return NewSpecialItem(pos, type, 0);
        }
        /// <summary>
        /// A lifeTime of 0 is what the shorter overload passes.
        /// </summary>
        public SpecialItem NewSpecialItem(Vector2 pos, SpecialType type, float lifeTime) {
            return new SpecialItem(pos, specialSpriteSheet, type, lifeTime);
        }

        public void ShootSeed () {
            // Seeds start 5 units above the boy's position and are moved by HandleShooting.
            repelItems.Add(NewSpecialItem(boy.position + new Vector2(0, -5), SpecialType.WatermelonSeed));
        }

        public void BigText(string name, string text, Color color) {
            BigText(name, text, 3, color);
        }
        public void BigText(string name, string text, float displayTime, Color color) {
            // Big text always appears at the view height of world y 80.
            statusDisplay.BigTextNew(name, text, displayTime, viewer.WorldToView(new Vector2(10, 80)).Y, color);
        }
        public void SmallTextBoy(string name, string text, Color color) {
            statusDisplay.TextNew(name, text, 3, viewer.WorldToView(boy.position + new Vector2(-20, -20)), color, false, TextDisplayObject.TextType.FlashingAndFloating);
        }
        public void SmallTextGirl(string name, string text, Color color) {
            statusDisplay.TextNew(name, text, 3, viewer.WorldToView(girl.position + new Vector2(-20, -20)), color, false, TextDisplayObject.TextType.FlashingAndFloating);
        }

        public void ChangeThrowingItem(ThrowingItem item, ItemType type) {
            itemGenerator.ChangeItem(item, type);
        }

        /// <summary>
        /// Sets the fall rate so the item's path ends at the boy. For example, boy (50,100) and
        /// item (150,60) give distance (-100,40), so fallSpeed = -40·throwingSpeed/-100 =
        /// 0.4·throwingSpeed.
        /// </summary>
        public void FallToBoy(ThrowingItem item) {
            Vector2 distance = boy.position - item.position;
            item.fallSpeed = -distance.Y * item.throwingSpeed / distance.X;
        }

        public void BoyFocus() {
            // Ignored during the finish scene so the Stop-state camera framing stays in place.
            if (gameState != GameState.Stop)
                isBoyFocus = true;
        }
        public void ZoomTo(Vector2 pos, int width) {
            if (isBoyFocus)
                viewer.ZoomToUpdate(pos, width, 5);
        }
        public void ZoomReset() {
            isBoyFocus = false;
            viewer.Reset();
        }

        /// <summary>
        /// Ground items are drawn first so airborne items appear over them; effects and then
        /// presents are drawn last, on top of the characters.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch) {
            foreach (var item in items)
                if (item.isOnGround)
                    item.Draw(spriteBatch);
            foreach (var item in items)
                if (!item.isOnGround)
                    item.Draw(spriteBatch);
            foreach (var item in repelItems)
                item.Draw(spriteBatch);
            boy.Draw(spriteBatch);
            girl.Draw(spriteBatch);

            backgroundManager.DrawEffects(spriteBatch);

            presentHandler.Draw(spriteBatch);
        }

        /// <summary>
        /// Per-life reset: score and lives are kept, and the state returns to Nothing with a 1
        /// second countdown, after which GET READY appears.
        /// </summary>
        public void Reset() {
            items.Clear();
            repelItems.Clear();
            presentHandler.Reset();
            boy.Reset();
            girl.Reset();
            viewer.Reset();
            speedFactor = 1;
            statusDisplay.Reset();

            gameStep = 1;
            gameState = GameState.Nothing;
            statusDisplay.Clear();
            displayColor.A = 255;

            backgroundManager.ResetGroundSpeed();
            itemGenerator.Stop();
        }
        /// <summary>
        /// Full restart after the score screen: lives back to 5, score back to the start value, and
        /// the generator, presents and intro reset too.
        /// </summary>
        public void ResetGame() {
            Reset();
            boy.lives = 5;
            score = Game1.ScoreStart;
            itemGenerator.Reset();
            presentHandler.FullReset();
            introManager.Reset();
        }

        public void GameOverScreen() {
            // Ignored once the score table is showing, so a late call cannot restart the
            // countdown; otherwise the score screen follows after 2 seconds at normal speed.
            if (gameState != GameState.Scores) {
                speedFactor = 1;
                gameState = GameState.GameOver;
                gameStep = 2;
                timeManager.Reset();
                viewer.Reset();
                statusDisplay.Reset();
                BigText("score", "GAME OVER!!!", 3, Color.OrangeRed);
                statusDisplay.SaveScore(score);
                gameStep = 2;
            }
        }
        public void GameFinishedScreen() {
            // Falls back to a plain game over if the finish never triggered, the girl is not
            // tired, or the boy is dead.
            if (gameState == GameState.Stop || !girl.Tired() || boy.IsDead()) {
                GameOverScreen();
                return;
            }

            gameState = GameState.GameOver;
            timeManager.Reset();
            viewer.Reset();
            statusDisplay.Reset();
            BigText("score", "YOU MADE IT!", 3, Color.CornflowerBlue);
            // Each remaining life costs 500 points; for example, 3 lives gives -1500, shown in
            // green as a negative amount.
            int life = -500 * boy.lives;
            score += life;
            SmallTextGirl("girl", life.ToString() + "\nGRLY PTS", Color.Green);
            statusDisplay.SaveScore(score);
            // Stopping the ground speed keeps the scene still during the closing screens; Reset
            // restores it later.
            backgroundManager.GroundSpeed = 0;
            gameStep = 2;

        }

        #region Present Methods
        /// <summary>
        /// No-op handlers for presents that need no action.
        /// </summary>
        public void DefaultPresentStart() { }
        public void DefaultPresentStop() { }

        public void DefaultPresentAddItem(ThrowingItem item) { }

        public void PresentSlowdownStart() {
            speedFactor = 0.5f;
        }

        public void PresentSlowdownStop() {
            speedFactor = 1;
        }

        public void PresentSpeedupStart() {
            speedFactor = 1.8f;
        }

        public void PresentSpeedupStop() {
            speedFactor = 1;
        }

        /// <summary>
        /// Every item already on the field takes the skull look. The background keeps its RGB but
        /// drops to alpha 60, and PresentSkeletonAddItem gives new items the same look.
        /// </summary>
        public void PresentSkeletonStart() {
            foreach (var item in items)
                item.ChangeTypeTemporarily("Skull");
            var c = backgroundManager.displayColor;
            backgroundManager.ChangeDisplayColor(c.R, c.G, c.B, 60);
        }

        /// <summary>
        /// Stop restores each item's own type and the background colors.
        /// </summary>
        public void PresentSkeletonStop() {
            foreach (var item in items)
                item.ResetType();
            backgroundManager.ResetColors();
        }

        public void PresentSkeletonAddItem(ThrowingItem item) {
            item.ChangeTypeTemporarily("Skull");
        }

        public void PresentTRexStart() {
            girl.TRex();
        }

        public void PresentTRexStop() {
            backgroundManager.ResetColors();
            girl.TRexStop();
        }

        /// <summary>
        /// Halves the girl's throw speed and tints her olive until Stop sets both back to 1 and
        /// white.
        /// </summary>
        public void PresentArmSprainStart() {
            girl.throwSpeedFactor = 0.5f;
            girl.currentColor = Color.Olive;
        }

        public void PresentArmSprainStop() {
            girl.throwSpeedFactor = 1;
            girl.currentColor = Color.White;
        }

        /// <summary>
        /// Doubles the girl's throw speed with a tomato tint; Stop restores the same defaults as
        /// the arm sprain.
        /// </summary>
        public void PresentStrongArmStart() {
            girl.throwSpeedFactor = 2;
            girl.currentColor = Color.Tomato;
        }

        public void PresentStrongArmStop() {
            girl.throwSpeedFactor = 1;
            girl.currentColor = Color.White;
        }

        public void PresentRaccoonTailStart() {
            boy.RaccoonTail();
        }

        public void PresentRaccoonTailStop() {
            boy.RaccoonTailStop();
        }

        public void PresentVolcanoStart() {
            girl.VolcanoSmash();
        }

        /// <summary>
        /// Ends the earthquake and camera shake that VolcanoStart begins.
        /// </summary>
        public void PresentVolcanoStop() {
            backgroundManager.EarthquakeStop();
            viewer.Shake = false;
        }
        #endregion
    }
}
