/*
 * Runs one bonus present at a time through a fixed sequence. The present appears at a given
 * position, glides to a fixed point, opens with a light effect, shows the item inside, announces
 * its type, then runs its timed effect and stops it. RandomPresentGenerator picks each present's
 * type by cycling through a shuffled order of every PresentType. PresentHandler holds the current
 * present and a state, and its Update advances that state either when the present reaches the
 * centre or when a countdown runs out. Initialize must run before any present is shown, because it
 * builds the per-type lookup from WorldManager delegates, and LoadContent must supply the sprite
 * sheet each new present uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GirlfriendVSBoyfriend
{
    /// <summary>
    /// Hands out present types in a shuffled cycle, so after Reset every type appears once before
    /// any type repeats.
    /// </summary>
    public class RandomPresentGenerator
    {
        Random random;
        List<PresentType> presentList;

        public RandomPresentGenerator()
        {
            random = new Random();
            presentList = new List<PresentType>();

            Reset();
        }

        /// <summary>
        /// Rebuilds the order as a random permutation: each pass picks a random value still in the
        /// pool, appends it and removes it from the pool, so with n types the first pick is one of
        /// n, the next one of n - 1, and so on.
        /// </summary>
        public void Reset()
        {
            presentList.Clear();

            List<PresentType> tempList = ((PresentType[])Enum.GetValues(typeof(PresentType))).ToList();

            int count = tempList.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                int index = random.Next(tempList.Count);
                presentList.Add(tempList[index]);
                tempList.RemoveAt(index);
            }         
        }

        /// <summary>
        /// Takes the front type and puts it back at the end, so the list never shrinks and repeated
        /// calls walk the same shuffled order round and round until Reset reshuffles it.
        /// </summary>
        public PresentType Next()
        {
            PresentType type = presentList.First();
            presentList.RemoveAt(0);

            if(presentList.Count > 0)
                presentList.Insert(presentList.Count, type);
            else
                presentList.Add(type);

            return type;
        }
    }

    /// <summary>
    /// Holds the present currently on screen; present is null when none is shown, and currentState
    /// tells which step of its sequence is active.
    /// </summary>
    public class PresentHandler
    {
        BackgroundManager backgroundManager;
        public WorldManager worldManager;
        public ItemGenerator itemGenerator;

        SpriteSheet spriteSheet;
        RandomPresentGenerator randomPresentGenerator;

        SpecialPresent present;
        SpecialItem specialItem;

        PresentState currentState = PresentState.Centering;
        /// <summary>
        /// Seconds left in the current timed state; Centering ignores it and moves on by position
        /// instead.
        /// </summary>
        float timeStep = 0;

        /// <summary>
        /// Per-type settings filled by Initialize; NewPresent reads from it, so it must hold every
        /// PresentType before a present is created.
        /// </summary>
        Dictionary<PresentType, PresentStateData> presentDataLookup;

        /// <summary>
        /// Settings copied into each new present: the icon shown when it opens, how long its effect
        /// runs in seconds, and its start, stop and item callbacks.
        /// </summary>
        struct PresentStateData
        {
            public SpecialType displayType;
            public float timeLength;
            public SpecialPresent.PresentDelegate PresentStart;
            public SpecialPresent.PresentDelegate PresentStop;
            public SpecialPresent.PresentDelegateItem PresentAddItem;

            public PresentStateData(SpecialType dt, float tl, SpecialPresent.PresentDelegate pStart, SpecialPresent.PresentDelegate pStop, SpecialPresent.PresentDelegateItem pAddItem)
            {
                displayType = dt;
                timeLength = tl;
                PresentStart = pStart;
                PresentStop = pStop;
                PresentAddItem = pAddItem;
            }
        }

        /// <summary>
        /// Steps run in declared order, because Update advances with currentState + 1; reordering
        /// these values would change the sequence.
        /// </summary>
        enum PresentState 
        {
            Centering = 0,
            Opening = 1,
            Opened = 2,
            Removing = 3,
            Running = 4,
            Stopped = 5
        }

        public PresentHandler(BackgroundManager bm)
        {
            backgroundManager = bm;
            presentDataLookup = new Dictionary<PresentType, PresentStateData>();

            randomPresentGenerator = new RandomPresentGenerator();
        }

        /// <summary>
        /// Stores the world first, since InitLookup binds that world's delegates at this point; a
        /// different WorldManager would need another Initialize.
        /// </summary>
        public void Initialize(WorldManager wm)
        {
            worldManager = wm;

            foreach (PresentType type in Enum.GetValues(typeof(PresentType)))
                InitLookup(type);
        }

        private void InitLookup(PresentType type)
        {
            // Every type starts from the defaults (plain present icon, 10 seconds, default
            // callbacks) and the switch overrides only what differs; SpeedUp keeps 10 seconds, and
            // Skeleton is the only type with its own item callback.
            PresentStateData psd = new PresentStateData(SpecialType.Present, 10f, worldManager.DefaultPresentStart, worldManager.DefaultPresentStop, worldManager.DefaultPresentAddItem);

            switch (type)
            {
                case PresentType.SlowDown:
                    psd.PresentStart = worldManager.PresentSlowdownStart;
                    psd.PresentStop = worldManager.PresentSlowdownStop;
                    psd.displayType = SpecialType.ClockSlow;
                    psd.timeLength = 20f;
                    break;
                case PresentType.SpeedUp:
                    psd.PresentStart = worldManager.PresentSpeedupStart;
                    psd.PresentStop = worldManager.PresentSpeedupStop;
                    psd.displayType = SpecialType.ClockFast;
                    break;
                case PresentType.Skeleton:
                    psd.PresentStart = worldManager.PresentSkeletonStart;
                    psd.PresentStop = worldManager.PresentSkeletonStop;
                    psd.PresentAddItem = worldManager.PresentSkeletonAddItem;
                    psd.displayType = SpecialType.Skull;
                    psd.timeLength = 20f;
                    break;
                case PresentType.TRex:
                    psd.PresentStart = worldManager.PresentTRexStart;
                    psd.PresentStop = worldManager.PresentTRexStop;
                    psd.displayType = SpecialType.DinoEgg;
                    psd.timeLength = 20f;
                    break;
                case PresentType.ArmSprain:
                    psd.PresentStart = worldManager.PresentArmSprainStart;
                    psd.PresentStop = worldManager.PresentArmSprainStop;
                    psd.displayType = SpecialType.ArmSprain;
                    psd.timeLength = 20f;
                    break;
                case PresentType.StrongArm:
                    psd.PresentStart = worldManager.PresentStrongArmStart;
                    psd.PresentStop = worldManager.PresentStrongArmStop;
                    psd.displayType = SpecialType.StrongArm;
                    psd.timeLength = 15f;
                    break;
                case PresentType.RaccoonTail:
                    psd.PresentStart = worldManager.PresentRaccoonTailStart;
                    psd.PresentStop = worldManager.PresentRaccoonTailStop;
                    psd.displayType = SpecialType.RaccoonTail;
                    psd.timeLength = 20f;
                    break;
                case PresentType.Volcano:
                    psd.PresentStart = worldManager.PresentVolcanoStart;
                    psd.PresentStop = worldManager.PresentVolcanoStop;
                    psd.displayType = SpecialType.Volcano;
                    psd.timeLength = 20f;
                    break;
            }

            presentDataLookup[type] = psd;
        }

        public void LoadContent(Game game)
        {
            spriteSheet = game.Content.Load<SpriteSheet>("PresentSheet");
        }

        /// <summary>
        /// Does nothing once Stopped or while no present exists.
        /// </summary>
        public void Update(float dt)
        {
            if (currentState != PresentState.Stopped && present != null)
            {
                present.Update(dt);

                if (currentState == PresentState.Opened && specialItem != null)
                    specialItem.Update(dt);

                // Centering advances by position; every later timed state advances once timeStep,
                // counted down here each frame, drops below zero.
                if (currentState == PresentState.Centering)
                {
                    // Moves a fixed fraction of the remaining distance each frame, so the present
                    // slows as it nears (128, 126): at 60 frames a second, dt ≈ 0.0167, and a 60
                    // pixel gap shrinks by 5 pixels in the first frame. Once it is within 1 pixel
                    // on both axes, it opens.
                    float xDiff = 128f - present.position.X;
                    float yDiff = 126f - present.position.Y;

                    if (Math.Abs(xDiff) < 1 && Math.Abs(yDiff) < 1)
                        ChangeState(currentState + 1);
                    else
                        present.MoveXY(xDiff * 5 * dt, yDiff * 5 * dt);
                }
                else if (timeStep > 0 && (timeStep -= dt) < 0)
                    ChangeState(currentState + 1);
            }
        }

        /// <summary>
        /// Applies a state's entry actions; the timeStep set here is how long Update waits before
        /// advancing again. Running waits for the present's own time length, and Stopped sets none,
        /// which ends the sequence.
        /// </summary>
        private void ChangeState(PresentState newState)
        {
            currentState = newState;

            switch (currentState)
            {
                case PresentState.Centering:
                    break;
                case PresentState.Opening:
                    currentState = PresentState.Opening;
                    present.ChangeType(SpecialType.PresentOpen);
                    timeStep = 1f;
                    // The light effect sits 15 pixels above the present and lasts 2.5 seconds.
                    backgroundManager.AddEffect(present.position + new Vector2(0, -15f), new Vector2(), BackgroundManager.EffectType.Light, 2.5f);
                    break;
                case PresentState.Opened:
                    // The item appears 20 pixels above the present, using the type's display icon,
                    // and stays for the 2 seconds of this state.
                    specialItem = new SpecialItem(present.position - new Vector2(0, 20), spriteSheet, present.displayType, 2f);
                    timeStep = 2f;
                    break;
                case PresentState.Removing:
                    // Shows the type's name with "!!" appended, e.g. "TRex!!", as large text.
                    worldManager.BigText("present", present.presentType + "!!", Color.Orange);
                    specialItem = null;
                    timeStep = 1f;
                    break;
                case PresentState.Running:
                    // The gameplay effect begins only here, after the opening animation, so Reset
                    // needs to call PresentStop only in this state.
                    present.PresentStart();
                    timeStep = present.timeLength;
                    break;
                case PresentState.Stopped:
                    present.PresentStop();
                    // Clearing present makes Update, Draw and PresentAddItem ignore it until the
                    // next DisplayNewPresent.
                    present = null;
                    break;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The present stays visible through Removing and is hidden while its effect runs; the
            // item is drawn only during Opened.
            if (currentState <= PresentState.Removing && present != null)
            {
                present.Draw(spriteBatch);
                if (currentState == PresentState.Opened && specialItem != null)
                    specialItem.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Replaces any present already shown without calling its stop callback, and restarts the
        /// sequence; Centering has no entry action, so ChangeState only sets the state here.
        /// </summary>
        public void DisplayNewPresent(Vector2 pos)
        {
            present = NewPresent(pos);
            ChangeState(PresentState.Centering);
        }

        /// <summary>
        /// Takes the next type from the shuffled cycle and builds the present from that type's
        /// lookup row; a type missing from the lookup would throw.
        /// </summary>
        private SpecialPresent NewPresent(Vector2 pos)
        {

            PresentType type = randomPresentGenerator.Next();

            PresentStateData row = presentDataLookup[type];

            return new SpecialPresent(pos, spriteSheet, type, row.displayType, row.timeLength, row.PresentStart, row.PresentStop, row.PresentAddItem);
        }

        private static T RandomEnum<T>()
        {
            T[] enumValues = (T[])Enum.GetValues(typeof(T));
            return enumValues[new Random().Next(0, enumValues.Length)];
        }


        /// <summary>
        /// Passes thrown items to the present's item callback only while its effect is running.
        /// </summary>
        public void PresentAddItem(ThrowingItem item)
        {
            if (currentState == PresentState.Running && present != null)
                present.PresentAddItem(item);
        }

        /// <summary>
        /// Stops a running effect so its changes are undone before clearing; in earlier states the
        /// start callback has not run, so no stop is needed. The type order is kept.
        /// </summary>
        public void Reset()
        {
            if (currentState == PresentState.Running && present != null)
                ChangeState(PresentState.Stopped);

            present = null;
            specialItem = null;
            currentState = PresentState.Centering;
        }

        /// <summary>
        /// Also reshuffles the type order, so the next presents start a fresh cycle.
        /// </summary>
        public void FullReset()
        {
            randomPresentGenerator.Reset();

            Reset();
        }
    }
}
