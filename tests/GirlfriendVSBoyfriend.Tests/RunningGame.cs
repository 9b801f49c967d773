using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GirlfriendVSBoyfriend.Tests
{
    /// <summary>
    /// Game1 started as Program.Main starts it, then stepped 60 frames a game second
    /// with the keys a player holds. Its parts are read by their field names.
    /// </summary>
    sealed class RunningGame : IDisposable
    {
        public static readonly string ScoreFile = Path.Combine(AppContext.BaseDirectory, StatusDisplay.scoreFileName);
        /// <summary>
        /// Integer ticks: 10,000,000 / 60 = 166,666 per frame, so 60 frames come to 9,999,960
        /// ticks, just under a second.
        /// </summary>
        static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        public readonly Game1 Game = new Game1();
        /// <summary>Every text StatusDisplay has shown while playing.</summary>
        public readonly HashSet<string> Seen = new HashSet<string>();
        readonly List<Keys> keys = new List<Keys>();
        TimeSpan totalTime;

        public RunningGame()
        {
            // Keyboard is handed this one list, so Hold refills it in place rather than assigning
            // a new list.
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keys });
            // Game1 is set up and runs one frame with no keys held before any field is read.
            Game.RunOneFrame();
        }

        public static T Get<T>(object owner, string field)
        {
            // GetField returns null for an unknown name, so a misspelt field ends in
            // NullReferenceException.
            return (T)owner.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public WorldManager World { get { return Get<WorldManager>(Game, "worldManager"); } }
        public IntroManager Intro { get { return Get<IntroManager>(Game, "introManager"); } }
        public StatusDisplay Status { get { return Get<StatusDisplay>(Game, "statusDisplay"); } }
        public TimeManager Time { get { return Get<TimeManager>(Game, "timeManager"); } }
        public BackgroundManager Background { get { return Get<BackgroundManager>(Game, "backgroundManager"); } }

        Dictionary<string, TextDisplayObject> Texts { get { return Get<Dictionary<string, TextDisplayObject>>(Status, "textLookup"); } }

        /// <summary>The text StatusDisplay shows under that name, or null.</summary>
        public string Text(string name)
        {
            TextDisplayObject text;
            return Texts.TryGetValue(name, out text) ? text.text : null;
        }

        public void Hold(params Keys[] held)
        {
            // Clearing first means only the keys passed in this call stay held; Hold() with none
            // releases all.
            keys.Clear();
            keys.AddRange(held);
        }

        /// <summary>Plays until done() holds; false if it does not within maxSeconds.</summary>
        public bool PlayUntil(Func<bool> done, float maxSeconds)
        {
            // For 30 seconds that is 1800 steps; done() is checked before each step and once after
            // the last.
            for (int frame = 0; frame < maxSeconds * 60; frame++)
            {
                if (done())
                    return true;
                Step();
            }
            return done();
        }

        /// <summary>One frame: Game1.Update, as the game loop calls it.</summary>
        public void Step()
        {
            // Time advances before Update sees it, so the first call gets a total of one frame.
            Call("Update", new GameTime(totalTime += FrameTime, FrameTime));
            foreach (TextDisplayObject text in Texts.Values)
                Seen.Add(text.text);
        }

        public void Play(float seconds)
        {
            PlayUntil(() => false, seconds);
        }

        /// <summary>Plays through the intro, holding the button, into the round ("START!!!").</summary>
        public void StartRound()
        {
            Hold(Keys.Space);
            PlayUntil(() => Intro.isFinished, 30);
            Hold();
            PlayUntil(() => Text("state") == "START!!!", 5);
        }

        /// <summary>Draws a frame and reads the 800x600 window back.</summary>
        public Color[] Frame()
        {
            // Zero elapsed time means drawing never moves game time on.
            Call("Draw", new GameTime(totalTime, TimeSpan.Zero));
            Color[] pixels = new Color[Game1.ScreenWidth * Game1.ScreenHeight];
            Game.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        void Call(string method, GameTime gameTime)
        {
            typeof(Game1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { gameTime });
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
