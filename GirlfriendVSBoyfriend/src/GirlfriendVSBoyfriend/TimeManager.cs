/*
 * Runs the round clock as a game component. While isRunning is set, it adds each frame's
 * milliseconds, reports the remaining time to the status display and drives the background's
 * time-based colours. It ends the round once the total passes Game1.TotalTime. Each frame it also
 * asks the timed event list for at most one due entry and routes that entry's content to the item
 * generator or background by its type name. Initialize and LoadContent must both run before Update
 * or Reset.
 */
namespace GirlfriendVSBoyfriend
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TimedEventListRuntime;

    public class TimeManager : GameComponent
    {
        private StatusDisplay statusDisplay;
        public WorldManager worldManager;
        public ItemGenerator itemGenerator;
        public BackgroundManager backgroundManager;

        /// <summary>
        /// Null until LoadContent loads it.
        /// </summary>
        private TimedEventList timeList;
        /// <summary>
        /// Controls whether the time updates and events are running.
        /// </summary>
        public bool isRunning = false;
        private int timeElapsedMS = 0;

        public TimeManager(Game game, StatusDisplay sd) : base(game)
        {
            this.statusDisplay = sd;
        }

        public void Initialize(WorldManager wm, ItemGenerator ig, BackgroundManager bm)
        {
            this.worldManager = wm;
            this.itemGenerator = ig;
            this.backgroundManager = bm;
            base.Initialize();
        }
        
        public void LoadContent(Game game)
        {
            this.timeList = game.Content.Load<TimedEventList>("TimedEventList");
            this.timeList.Reset();
        }
        
        /// <summary>
        /// dt is truncated to whole milliseconds, so a 16.67 ms frame counts as 16. The per-frame
        /// colour update uses backgroundManager without a null check. The event check still runs on
        /// the frame the round ends.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (this.isRunning)
            {
                int dt = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                this.timeElapsedMS += dt;

                if (this.timeElapsedMS > Game1.TotalTime)
                {
                    this.statusDisplay.TimeUpdate(0);
                    if (this.worldManager != null)
                    {
                        this.worldManager.GameFinishedScreen();
                    }
                    this.isRunning = false;
                }
                else
                {
                    this.statusDisplay.TimeUpdate(Game1.TotalTime - this.timeElapsedMS);
                    this.backgroundManager.UpdateColors(this.timeElapsedMS);
                }

                // The entry's type string must name a TimeEventType value, because Enum.Parse
                // throws otherwise.
                if (this.timeList.TryGetNextEntry(dt, out TimeEventEntry entry))
                {
                    switch ((TimeEventObject.TimeEventType)Enum.Parse(typeof(TimeEventObject.TimeEventType), entry.type))
                    {
                        case TimeEventObject.TimeEventType.ItemGeneratorLevel:
                            if (this.itemGenerator != null)
                            {
                                this.itemGenerator.SetLevel(entry.content);
                            }
                            break;
                        case TimeEventObject.TimeEventType.BackgroundBuilding:
                            if (this.backgroundManager != null)
                            {
                                this.backgroundManager.SwitchBuildingSet(entry.content);
                            }
                            break;
                        case TimeEventObject.TimeEventType.ThrowingItem:
                            if (this.itemGenerator != null)
                            {
                                this.itemGenerator.SetNextItem(entry.content);
                            }
                            break;
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Stops the clock as well as zeroing it, so isRunning must be set again to restart.
        /// </summary>
        public void Reset()
        {
            this.timeElapsedMS = 0;
            this.isRunning = false;
            this.timeList.Reset();
        }
    }
}
