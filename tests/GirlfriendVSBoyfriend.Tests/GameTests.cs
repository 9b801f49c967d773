/*
 * Plays the real game through RunningGame, which steps Game1.Update at 60 frames a game second
 * with scripted keys, and checks behaviour through drawn pixels, shown texts and private fields
 * read by name. Helpers read a pixel from a back-buffer copy, fetch the world's item list and load
 * the saved score file with XmlSerializer; ThrowOnly forces one item into a round and waits for
 * the girl to throw it. The tests cover the first frame, the intro, each item's effect on the boy,
 * presents, a full timed round, losing lives, the score file, the keys and the animation names the
 * sprite sheets must hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ItemLookupRuntime;
using SpriteSheetRuntime;
using Xunit;

namespace GirlfriendVSBoyfriend.Tests
{
    /// <summary>
    /// The jobs of the game, played through Game1 under a display (xvfb-run).
    /// One game window at a time: the tests of this collection run one after another.
    /// </summary>
    [Collection("game")]
    public class GameTests
    {
        /// <summary>
        /// The copy is row-major, ScreenWidth pixels a row: with an 800-wide screen, (736, 162) is
        /// at 162 * 800 + 736 = 130336.
        /// </summary>
        static Color Pixel(Color[] frame, int x, int y)
        {
            return frame[y * Game1.ScreenWidth + x];
        }

        /// <summary>
        /// Scans rows Top to Bottom - 1 and columns Left to Right - 1, stopping at the first exact
        /// colour match; an empty area gives false.
        /// </summary>
        static bool AnyPixel(Color[] frame, Rectangle area, Color color)
        {
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (Pixel(frame, x, y) == color)
                        return true;
            return false;
        }

        static List<ThrowingItem> Items(RunningGame game)
        {
            // items is a WorldManager field read by reflection, so renaming it breaks these tests.
            return RunningGame.Get<List<ThrowingItem>>(game.World, "items");
        }

        static StatusDisplay.ScoreData[] SavedScores()
        {
            // The file is opened read-only and closed before returning; a missing file throws
            // FileNotFoundException.
            using (FileStream file = File.OpenRead(RunningGame.ScoreFile))
                return (StatusDisplay.ScoreData[])new XmlSerializer(typeof(StatusDisplay.ScoreData[])).Deserialize(file);
        }

        [Fact]
        public void Start_DrawsTheStreetTheHudAndTheFrameRate()
        {
            using (RunningGame game = new RunningGame())
            {
                // Five game seconds, 300 frames, let the title fade in before the frame is
                // captured.
                game.Play(5);
                Color[] frame = game.Frame();

                Assert.Equal(800, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(600, game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // once the title has faded in, the 256x192 view three times as large from (16, 12): sky, then the two ground strips
                Assert.Equal(Color.SkyBlue, Pixel(frame, 16 + 3 * 240, 12 + 3 * 50));
                // Pixel y = 12 + 3 * 160 = 492 falls in the upper ground strip and 12 + 3 * 185 =
                // 567 in the lower one, both at x = 16 + 720 = 736.
                Assert.Equal(new Color(0x70, 0x70, 0x70), Pixel(frame, 16 + 3 * 240, 12 + 3 * 160));
                Assert.Equal(new Color(0x50, 0x50, 0x50), Pixel(frame, 16 + 3 * 240, 12 + 3 * 185));
                // Texts are found by any pixel of their colour in an area, so exact glyph
                // placement does not matter.
                Assert.True(AnyPixel(frame, new Rectangle(22, 12, 300, 20), Color.Wheat), "the title line of the HUD");
                Assert.True(AnyPixel(frame, new Rectangle(632, 102, 100, 20), Color.White), "the fps counter");
            }
        }

        /// <summary>
        /// Measures the intro from the first Space press, either holding it or releasing it after
        /// one frame, in seconds at 60 frames each.
        /// </summary>
        static float IntroSeconds(bool holdButton, out HashSet<string> seen)
        {
            using (RunningGame game = new RunningGame())
            {
                game.Play(10);
                // Ten seconds in with no key, the intro must still be playing.
                Assert.False(game.Intro.isFinished);

                game.Hold(Keys.Space);
                game.Step();
                if (!holdButton)
                    game.Hold();
                int frames = 0;
                // The counter also counts the first check, which is always false, so at least one
                // step is taken; if the intro ends after k steps, frames is k + 1, e.g. 119 steps
                // give 120 frames, 2 seconds.
                Assert.True(game.PlayUntil(() => frames++ > 0 && game.Intro.isFinished, 60));
                game.Hold();
                // No key is held while waiting for the round's START!!! text.
                Assert.True(game.PlayUntil(() => game.Text("state") == "START!!!", 5));
                // Seen is a plain set that outlives the game's disposal, so its texts can be
                // checked afterwards.
                seen = game.Seen;
                return frames / 60f;
            }
        }

        [Fact]
        public void Intro_TheButtonPlaysTheCutSceneIntoTheRound_FasterWhileHeld()
        {
            HashSet<string> seen;
            float held = IntroSeconds(true, out seen);
            float watched = IntroSeconds(false, out seen);

            // Holding must make the intro over three times faster, e.g. 4 s held needs more than
            // 12 s watched.
            Assert.True(held * 3 < watched, "held " + held + " s, watched " + watched + " s");
            // seen holds only the second, watched run's texts, so every cut-scene text must appear
            // without the button held.
            foreach (string text in new[] { "THE PLAYER", "THE ENEMY", "TABLE SMASH\n-50 HP!", "+50000\n GRLY PTS", "GET READY!!", "START!!!" })
                Assert.Contains(text, seen);
        }

        /// <summary>Into the round, where the girl picks up only the item the timeline could force, and throws it.</summary>
        static void ThrowOnly(RunningGame game, string item)
        {
            // The next item is forced once in the round, and generation stops as soon as that one
            // item exists, so no other item lands.
            game.StartRound();
            game.World.itemGenerator.SetNextItem(item);
            Assert.True(game.PlayUntil(() => Items(game).Count == 1, 10));
            game.World.itemGenerator.Stop();
            // The only item leaving the ground is taken as the girl's throw.
            Assert.True(game.PlayUntil(() => !Items(game)[0].isOnGround, 20), "the girl throws");
            // The item's type is compared by enum name with the string passed in.
            Assert.Equal(item, Items(game)[0].type.ToString());
        }

        /// <summary>
        /// Each row gives the item, whether Space is held to block, the boy's health before the
        /// hit, the text awaited, and health and score after; e.g. a Knife at 100 leaves 80 and
        /// raises the score from 50000 to 52000, a Hamburger heals to 130 and lowers it to 47000,
        /// and a blocked Knife leaves 100 and 50000.
        /// </summary>
        [Theory]
        [InlineData("Knife", false, 100, "Knife -20 HP", 80, 52000)]
        [InlineData("Knife", false, 10, "KNOCKED OUT!", -10, 52000)]
        [InlineData("Hamburger", false, 100, "Hamburger +30 HP", 130, 47000)]
        [InlineData("Knife", true, 100, "Knife", 100, 50000)]
        [InlineData("Watermelon", false, 100, "5 SEEDS TO SHOOT!!", 120, 48000)]
        [InlineData("Bicycle", false, 100, "BIKE RIDE!!", 100, 50000)]
        [InlineData("Cat", true, 100, "CATOVISION!!", 100, 50000)]
        [InlineData("Octopus", true, 100, "OCTOPUSFACE!", 100, 50000)]
        public void Round_TheGirlThrowsWhatReachesHer_TheBoyIsHitHealedOrBlocks(string item, bool block, int health, string text, int healthAfter, int scoreAfter)
        {
            using (RunningGame game = new RunningGame())
            {
                WorldManager world = game.World;
                ThrowOnly(game, item);
                // Health is set once the item is in the air, so the row's value is what the hit
                // meets; 10 minus a Knife's 20 gives -10, a knockout.
                world.boy.health = health;
                if (block)
                    game.Hold(Keys.Space);
                // Waits up to five seconds for the row's text among everything StatusDisplay has
                // shown.
                Assert.True(game.PlayUntil(() => game.Seen.Contains(text), 5), text);

                Assert.Equal(healthAfter, world.boy.health);
                Assert.Equal(scoreAfter, world.score);
            }
        }

        [Fact]
        public void Present_AHitBringsABoxThatOpensAndStartsItsEffect()
        {
            using (RunningGame game = new RunningGame())
            {
                ThrowOnly(game, "Present");
                // presentHandler, present and currentState are private fields read by name;
                // currentState is compared through ToString, so its type need not be reachable
                // here.
                PresentHandler presents = RunningGame.Get<PresentHandler>(game.World, "presentHandler");

                // First the box must exist, then its state must reach Running.
                Assert.True(game.PlayUntil(() => RunningGame.Get<SpecialPresent>(presents, "present") != null, 20));
                SpecialPresent present = RunningGame.Get<SpecialPresent>(presents, "present");
                Assert.True(game.PlayUntil(() => RunningGame.Get<object>(presents, "currentState").ToString() == "Running", 10));

                // The opened box must sit within one unit of (128, 126).
                Assert.InRange(present.position.X, 127, 129);
                Assert.InRange(present.position.Y, 125, 127);
                // The effect's announcement is the present type's name followed by two exclamation
                // marks.
                Assert.Contains(present.presentType + "!!", game.Seen);
            }
        }

        [Fact]
        public void TimedRound_LevelsBuildingSetsAndColoursChange_ThenYouMadeIt()
        {
            using (RunningGame game = new RunningGame())
            {
                game.StartRound();
                TimeManager time = game.Time;
                RandomBuildingGenerator buildings = RunningGame.Get<RandomBuildingGenerator>(game.Background, "randomBuildingGenerator");
                List<float> levels = new List<float>();
                Color startColor = game.Background.backgroundColor;
                TimeSpan step = TimeSpan.FromMilliseconds(100);
                // The timer is reset and driven directly in 100 ms steps without Game1.Update, so
                // the whole round passes in one loop.
                time.Reset();
                time.isRunning = true;

                // The loop goes one step past Game1.TotalTime and stops as soon as the timer stops
                // itself.
                for (int elapsed = 100; elapsed <= Game1.TotalTime + 100; elapsed += 100)
                {
                    time.Update(new GameTime(TimeSpan.FromMilliseconds(elapsed), step));
                    if (!time.isRunning)
                        break;
                    // LastOrDefault is 0 on the empty list, so the first spacing is always added;
                    // after that only changes are recorded, giving each level once in order.
                    if (levels.LastOrDefault() != time.itemGenerator.itemSpacing)
                        levels.Add(time.itemGenerator.itemSpacing);
                    // At 185 s the building set must give Fish; at 140 s the background colour
                    // must differ from its start.
                    if (elapsed == 185000)
                        Assert.Equal(BackgroundManager.BuildingType.Fish, buildings.Next());
                    if (elapsed == 140000)
                        Assert.NotEqual(startColor, game.Background.backgroundColor);
                }

                // Seven levels, the spacing falling from 1000 to 100.
                Assert.Equal(new float[] { 1000, 800, 600, 500, 400, 300, 100 }, levels);
                Assert.Equal("YOU MADE IT!", game.Text("score"));
                // 50000 - 5 * 500 = 47500 must also be in the saved score file.
                Assert.Equal(50000 - 5 * 500, game.World.score);
                Assert.Contains(SavedScores(), s => s.score == 47500);
            }
        }

        [Fact]
        public void Caught_TheGirlJumpsOnTheBoy_ALifeIsLost_ThenGameOverScoresAndTheIntro()
        {
            // Starting without a score file, so the score found later was written by this game.
            File.Delete(RunningGame.ScoreFile);
            using (RunningGame game = new RunningGame())
            {
                game.StartRound();
                // Space stays held; the boy must lose a life, 5 to 4.
                game.Hold(Keys.Space);

                Assert.True(game.PlayUntil(() => game.World.boy.lives == 4, 20));
                Assert.Contains("PUNISHMENT!\n-20000 HP", game.Seen);
                Assert.Contains("20000 GRLY PTS", game.Seen);

                // With one life left the next catch ends the game.
                game.World.boy.lives = 1;
                Assert.True(game.PlayUntil(() => game.Seen.Contains("GAME OVER!!!"), 20));
                // The score is read at GAME OVER, before the return to the intro restores the
                // boy's lives to 5.
                int score = game.World.score;
                Assert.True(game.PlayUntil(() => !game.Intro.isFinished, 20));

                Assert.Contains("LOWEST 10 SCORES: (LOWER IS BETTER)", game.Seen);
                Assert.Contains(SavedScores(), s => s.score == score);
                Assert.Equal(5, game.World.boy.lives);
            }
        }

        [Fact]
        public void HighScores_TheLowestTenAreKeptBesideTheGameFromOneStartToTheNext()
        {
            // With no file, starting the game writes a table of ten scores whose lowest is 10000.
            File.Delete(RunningGame.ScoreFile);
            using (RunningGame game = new RunningGame())
            {
                Assert.Equal(10, SavedScores().Length);
                Assert.Equal("LOWEST:00010000", RunningGame.Get<string>(game.Status, "lowestScore"));
                // The 5000 must persist to the next Game1 instance.
                game.Status.SaveScore(5000);
            }
            using (RunningGame game = new RunningGame())
            {
                Assert.Equal("LOWEST:00005000", RunningGame.Get<string>(game.Status, "lowestScore"));
                // DisplayScores fills the texts named "0" to "9" from lowest to highest.
                game.Status.DisplayScores();

                Assert.EndsWith(": 00005000", game.Text("0"));
                // Only ten scores are kept, so adding 5000 pushes the largest out: 170000 is now
                // tenth and 190000 is gone from the file.
                Assert.EndsWith(": 00170000", game.Text("9"));
                Assert.DoesNotContain(SavedScores(), s => s.score == 190000);
            }
        }

        [Fact]
        public void Keys_FTogglesFullScreenOncePerPress_EscapeQuits()
        {
            using (RunningGame game = new RunningGame())
            {
                // The graphics manager comes from the game's services, for reading IsFullScreen.
                GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Game.Services.GetService(typeof(IGraphicsDeviceManager));
                bool exiting = false;
                game.Game.Exiting += (sender, e) => exiting = true;

                game.Hold(Keys.F);
                game.Step();
                Assert.True(graphics.IsFullScreen);
                // A second frame with F still held must not toggle back: the toggle fires once per
                // press.
                game.Step();
                Assert.True(graphics.IsFullScreen);
                game.Hold();
                // Releasing for one frame lets the next press count as new.
                game.Step();
                game.Hold(Keys.F);
                game.Step();
                Assert.False(graphics.IsFullScreen);

                game.Hold(Keys.Escape);
                game.Step();
                // Escape's Update only requests the exit; one more Tick runs before Exiting is
                // checked.
                game.Game.Tick();
                Assert.True(exiting);
            }
        }

        /// <summary>
        /// Each name must resolve to an animation with at least one frame whose first source
        /// rectangle has width; an unknown name throws from GetAnimation, and GetAnimation(0) needs
        /// at least one animation.
        /// </summary>
        static void AssertAnimations(SpriteSheet sheet, IEnumerable<string> names)
        {
            Assert.NotNull(sheet.Texture);
            Assert.NotNull(sheet.GetAnimation(0));
            foreach (string name in names)
            {
                SpriteAnimation animation = sheet.GetAnimation(name);
                Assert.True(animation.numFrames > 0, name);
                Assert.True(sheet.SourceRectangle(animation.frames[0]).Width > 0, name);
            }
        }

        static string[] Names(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

        [Fact]
        public void SpriteSheets_HoldEveryAnimationTheGameAsksFor()
        {
            using (RunningGame game = new RunningGame())
            {
                // Sheets are loaded through the game's own ContentManager, which has the graphics
                // device their textures need.
                Func<string, SpriteSheet> load = game.Game.Content.Load<SpriteSheet>;
                ItemLookup lookup = game.Game.Content.Load<ItemLookup>("ThrowingLookup");
                // Every ItemType name must have a lookup entry; the lookups run lazily when
                // ThrowingSheet's names are enumerated.
                IEnumerable<ItemEntry> entries = Names(typeof(ItemType)).Select(lookup.GetEntry);

                AssertAnimations(load("GirlSheet"), Names(typeof(Girl.GirlState)));
                // BoyState is a non-public nested type, reached by reflection.
                AssertAnimations(load("BoySheet"), Names(typeof(Boy).GetNestedType("BoyState", System.Reflection.BindingFlags.NonPublic)));
                AssertAnimations(load("ThrowingSheet"), Names(typeof(ItemType)).Concat(entries.Select(e => e.typePickup)).Concat(entries.Select(e => e.typeThrow)));
                AssertAnimations(load("SpecialSheet"), Names(typeof(SpecialType)));
                AssertAnimations(load("PresentSheet"), Names(typeof(SpecialType)));
                AssertAnimations(load("IntroSheet"), Names(typeof(IntroManager.IntroType)));
                // SkyType is nested in SkyItem and reached by its full name, '+' marking the
                // nesting.
                AssertAnimations(load("BackgroundBuildingsSheet"), Names(typeof(BackgroundManager.BuildingType)).Concat(Names(typeof(Game1).Assembly.GetType("GirlfriendVSBoyfriend.SkyItem+SkyType"))));
                AssertAnimations(load("TreeSheet"), Names(typeof(BackgroundManager.TreeType)));
                AssertAnimations(load("EffectSheet"), Names(typeof(BackgroundManager.EffectType)));

                SpriteSheet background = load("BackgroundAnimationsSheet");
                AssertAnimations(background, Names(typeof(BackgroundManager.BackgroundType)));
                // Together, the background animations' categories must name every building type:
                // Except leaves the building names no animation lists, which must be none.
                IEnumerable<string> categories = Names(typeof(BackgroundManager.BackgroundType)).SelectMany(n => background.GetAnimation(n).categories);
                Assert.Empty(Names(typeof(BackgroundManager.BuildingType)).Except(categories));
            }
        }
    }
}
