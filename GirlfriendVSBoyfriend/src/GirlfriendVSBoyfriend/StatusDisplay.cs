/*
 * Draws the heads-up display: a rotating title, lives, health, an extra meter, the best score and
 * the current score, each as text with a black shadow two pixels behind it. Other classes set
 * these texts through the Update-named methods, and add timed text objects by name, which Update
 * ticks and drops when their lifetime runs out. It also keeps a table of ten scores where lower is
 * better, stored as XML beside the executable. Initialize creates the file from a generated table
 * when it is missing and then loads it. SaveScore merges a new score, rewrites the file and
 * records where the new score landed, so DisplayScores can highlight it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GirlfriendVSBoyfriend
{
    public class StatusDisplay : DrawableGameComponent
    {
        /// <summary>
        /// Every read and write combines this name with the application's base directory.
        /// </summary>
        public const string scoreFileName = "highsores.ls";

        /// <summary>
        /// Serialized as XML through its public fields; RandomThreeName avoids names already
        /// recorded, which lets SaveScore find a new entry by its name.
        /// </summary>
        [Serializable()]
        public struct ScoreData
        {
            public string name;
            public int score;

            public ScoreData(string n, int s)
            {
                name = n;
                score = s;
            }
        }

        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        SpriteFont spriteFontBig;

        string[] titles;
        string title;

        string boyHealth = "BOY HEALTH";
        string boyLives = "BOY LIVES";
        string otherDisplay = "OTHER DISPLAY";
        string girlScore = "GIRL SCORE";
        string boyTimeLeft = "TIME LEFT: XXXXXX";
        string lowestScore = "LOWEST: XXXXXX";

        bool boyHealthFlash = false;

        Color boyHealthColor = Color.Pink;
        Color boyHealthCurrentColor = Color.Pink;
        Color otherColor = Color.Yellow;

        /// <summary>
        /// Timed text objects by key; adding under an existing key replaces that text.
        /// </summary>
        Dictionary<string, TextDisplayObject> textLookup;
        /// <summary>
        /// Holds keys to delete after the loop in Update, since the dictionary cannot change while
        /// it is being enumerated.
        /// </summary>
        Stack<string> removeStack;

        /// <summary>
        /// Ten entries, from index 9 (lowest and best score) up to index 0 (highest).
        /// </summary>
        ScoreData[] scores;
        /// <summary>
        /// Index of the latest saved score in scores, or -1 if it did not make the table.
        /// </summary>
        int scorePosition;

        /// <summary>
        /// Counts down the 0.1 seconds between health-colour steps and is 0 when not flashing;
        /// flashAmount is the blend towards the health colour.
        /// </summary>
        float flashStep = 0;
        float flashAmount = 1;

        Random random;

        /// <summary>
        /// Every name handed out or loaded, so generated names do not repeat.
        /// </summary>
        Dictionary<string, bool> usedNames;

        /// <summary>
        /// Seconds until the title switches to the next of the three titles.
        /// </summary>
        float titleSwitch = 5;
        int titleIndex = 0;

        public StatusDisplay(Game game)
            : base(game)
        {
            content = new ContentManager(game.Services);
            content.RootDirectory = "Content";

            textLookup = new Dictionary<string, TextDisplayObject>();
            removeStack = new Stack<string>();

            random = new Random();
            usedNames = new Dictionary<string, bool>();

            ScoreUpdate(0);
            LivesUpdate(3);

            List<ScoreData> scoreList = new List<ScoreData>();

            // Seeds a placeholder table with scores from 190000 down to 10000 in steps of 20000,
            // so index 9 holds the lowest; it is written out only when no score file exists.
            for (int i = 0; i < 10; i++)
                scoreList.Add(new ScoreData(RandomThreeName(), ((9 - i) * 20000) + 10000));

            scores = scoreList.ToArray();

            titles = new string[3];
            titles[0] = "GIRLFRIEND vs BOYFRIEND";
            titles[1] = "A GAMMA4 ENTRY BY";
            titles[2] = "ALEX RIVERS 2010";

            title = titles[titleIndex];
        }

       protected override void LoadContent()
       {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = content.Load<SpriteFont>("Display");
            spriteFontBig = content.Load<SpriteFont>("DisplayBig");
        }
    
        public override void Initialize()
        {
            // Creates the score file from the seeded table only if it is missing, then loads it
            // either way, so the table always comes from disk.
            string scorePathName = Path.Combine(AppContext.BaseDirectory, scoreFileName);

            if (!File.Exists(scorePathName))
                CreateHighScores(scoreFileName);

            LoadHighScores(scoreFileName);

            Reset();

            base.Initialize();
        }

        private void LoadHighScores(string fileName)
        {
            ScoreData[] data;

            string TheFile = Path.Combine(AppContext.BaseDirectory, fileName);
            FileStream fs = File.Open(TheFile, FileMode.OpenOrCreate, FileAccess.Read);

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ScoreData[]));

                data = (ScoreData[])xs.Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }

            // Expects at least ten entries in the file: it copies the first ten and marks their
            // names as used, so newly generated names avoid them.
            for (int i = 0; i < 10; i++)
            {
                scores[i] = data[i];
                usedNames[scores[i].name] = true;
            }

            LowestUpdate();
        }

        private void CreateHighScores(string fileName)
        {
            string TheFile = Path.Combine(AppContext.BaseDirectory, fileName);
            FileStream fs = File.Open(TheFile, FileMode.OpenOrCreate);

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ScoreData[]));

                xs.Serialize(fs, scores);
            }
            finally
            {
                fs.Close();
            }
        }

        private void SaveHighScores(string fileName)
        {
            string TheFile = Path.Combine(AppContext.BaseDirectory, fileName);
            // Truncate requires the file to exist, which Initialize ensures; afterwards the
            // lowest-score text is refreshed.
            FileStream fs = File.Open(TheFile, FileMode.Truncate);

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ScoreData[]));

                xs.Serialize(fs, scores);
            }
            finally
            {
                fs.Close();
            }

            LowestUpdate();
        }

        protected override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
            float dt = gameTime.ElapsedGameTime.Milliseconds / 1000f;

            foreach (var textPair in textLookup)
            {
                textPair.Value.Update(dt);

                if(textPair.Value.lifeTime < 0)
                    removeStack.Push(textPair.Key);
            }

            int removeCount = removeStack.Count;
            for (int i = 0; i < removeCount; i++)
                textLookup.Remove(removeStack.Pop());

            // While flashing, every 0.1 seconds flashAmount steps 0, 0.5, 1 and wraps to 0, and
            // the health colour is blended from dark grey to the chosen colour by that amount,
            // which gives a three-step blink.
            if (flashStep > 0)
                if ((flashStep -= dt ) < 0)
            {
                flashAmount += 0.5f;
                if (flashAmount > 1)
                    flashAmount = 0;
                flashStep = 0.1f;
                boyHealthCurrentColor = Color.Lerp(Color.DarkGray, boyHealthColor, flashAmount);
            }
            
            // Rotates the title every 5 seconds through indexes 0, 1 and 2.
            if ((titleSwitch -= dt) <= 0)
            {
                titleIndex = (titleIndex + 1) % 3;
                title = titles[titleIndex];
                titleSwitch = 5;
            }
        }

        public void Clear()
        {
            textLookup.Clear();
        }

        /// <summary>
        /// Default floating text that lasts 3 seconds in the small font.
        /// </summary>
        public void TextNew(string name, string text, Vector2 pos, Color c)
        {
            TextNew(name, text, 3, pos, c, false, TextDisplayObject.TextType.Floating);
        }

        public void TextNew(string name, string text, float displayTime, Vector2 pos, Color c, bool big, TextDisplayObject.TextType type)
        {
            TextDisplayObject tdo = new TextDisplayObject(type, displayTime, text, pos, c, big == true ? spriteFontBig : spriteFont);

            textLookup[name] = tdo;
        }

        /// <summary>
        /// Centres the text on x = 400: a string 300 pixels wide in the big font starts at x = 250.
        /// MeasureString's height is replaced by the given Y.
        /// </summary>
        public void BigTextNew(string name, string text, float displayTime, float Y, Color c)
        {
            Vector2 pos = spriteFontBig.MeasureString(text);
            pos.Y = Y;
            pos.X = 400f - pos.X / 2f;

            TextDisplayObject tdo = new TextDisplayObject(TextDisplayObject.TextType.FlashingAndSwooshing, displayTime, text, pos, c, spriteFontBig);

            textLookup[name] = tdo;
        }

        public void ScoreUpdate(int score)
        {
            // Pads to eight digits, e.g. 1234 shows as 00001234.
            girlScore = "GIRLY POINTS:" + score.ToString("D8");
        }

        /// <summary>
        /// Draws one star per life and pads with spaces to five; more than five lives or fewer than
        /// zero makes a count negative and throws.
        /// </summary>
        public void LivesUpdate(int lives) //maximum of 5 lives
        {            
            boyLives = "LIVES: [" + new string('*', lives) + new string(' ', 5 - lives) + "]";
        }

        /// <summary>
        /// Shows minutes, seconds and milliseconds, e.g. 83500 ms gives "TL: 01:23:500"; whole
        /// hours are not shown.
        /// </summary>
        public void TimeUpdate(int timeLeft) //take time in milliseconds
        {
            TimeSpan left = TimeSpan.FromMilliseconds(timeLeft);

            boyTimeLeft = "TL: " + left.Minutes.ToString("D2") + ":" + left.Seconds.ToString("D2") + ":" + left.Milliseconds.ToString("D3");
        }

        /// <summary>
        /// Index 9 holds the lowest score, which is the best.
        /// </summary>
        public void LowestUpdate()
        {
            lowestScore = "LOWEST:" + scores[9].score.ToString("D8");
        }

        public void HealthUpdate(int health, bool isFlashing, Color color) //health from 0 to 150
        {
            // One bar per 25 health, rounded up and clamped to 0..6: 60 gives 2.4, so 3 bars, and
            // 150 gives 6.
            int healthBars = (int)Math.Ceiling(health / 25f);

            healthBars = healthBars < 0 ? 0 : healthBars > 6 ? 6 : healthBars;

            boyHealth = "HEALTH:[" + new string('*', healthBars) + new string(' ', 6 - healthBars) + "]";

            boyHealthFlash = isFlashing;

            // Starts the blink timer only when it is idle, so calling this every frame does not
            // keep resetting it; passing false stops the countdown.
            if (boyHealthFlash)
            {
                if (flashStep == 0)
                    flashStep = 0.1f;
            }
            else
                flashStep = 0;

            // A new colour replaces the blended colour at once.
            if (boyHealthColor != color)
            {
                boyHealthColor = color;
                boyHealthCurrentColor = boyHealthColor;
            }
        }

        public void OtherUpdate(string text, int value, int maxValue, Color color)
        {
            // Hides the meter when value is 0 or less; value must not exceed maxValue, or the
            // padding count goes negative and throws.
            if (value > 0)
                otherDisplay = text + ":[" + new string('*', value) + new string(' ', maxValue - value) + "]";
            else
                otherDisplay = "";

            otherColor = color;
        }

        public override void Draw(GameTime gameTime)
        {
            // Each string is drawn twice, black first and then in colour 2 pixels right and down,
            // which gives a shadow.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

            
            spriteBatch.DrawString(spriteFont, title, new Vector2(20, 10), Color.Black);
            spriteBatch.DrawString(spriteFont, title, new Vector2(22, 12), Color.Wheat);

            spriteBatch.DrawString(spriteFont, boyLives, new Vector2(20, 35), Color.Black);
            spriteBatch.DrawString(spriteFont, boyLives, new Vector2(22, 37), Color.White);

            spriteBatch.DrawString(spriteFont, boyHealth, new Vector2(20, 60), Color.Black);
            spriteBatch.DrawString(spriteFont, boyHealth, new Vector2(22, 62), boyHealthCurrentColor);

            spriteBatch.DrawString(spriteFont, otherDisplay, new Vector2(20, 85), Color.Black);
            spriteBatch.DrawString(spriteFont, otherDisplay, new Vector2(22, 87), otherColor);

            // Right-aligns these two strings so their coloured copies end at x = 770.
            Vector2 textSize = spriteFont.MeasureString(lowestScore);
            spriteBatch.DrawString(spriteFont, lowestScore, new Vector2(768 - textSize.X, 10), Color.Black);
            spriteBatch.DrawString(spriteFont, lowestScore, new Vector2(770 - textSize.X, 12), Color.Gold);

            textSize = spriteFont.MeasureString(girlScore);
            spriteBatch.DrawString(spriteFont, girlScore, new Vector2(768 - textSize.X, 35), Color.Black);
            spriteBatch.DrawString(spriteFont, girlScore, new Vector2(770 - textSize.X, 37), Color.White);

            foreach (var kvp in textLookup)
                kvp.Value.Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Adds the new score to the ten, sorts ascending and keeps the ten smallest, writing them
        /// from index 9 (smallest) down to 0, so the largest of the eleven is dropped. For example,
        /// a score of 5000 against the seeded table lands at index 9 and 190000 drops out.
        /// scorePosition finds the new entry by its generated name and stays -1 if that entry was
        /// dropped.
        /// </summary>
        public void SaveScore(int score)
        {
            List<ScoreData> scoreList = scores.ToList();
            
            ScoreData data = new ScoreData(RandomThreeName(), score);

            scoreList.Add(data); 

            scoreList.Sort(delegate(ScoreData s1, ScoreData s2) { return s1.score - s2.score; });

            scorePosition = -1;
            for (int i = 0; i < 10; i++) {
                scores[9-i] = scoreList[i];
                if (scores[9-i].name == data.name)
                    scorePosition = 9 - i;
            }

            SaveHighScores(scoreFileName);
        }

        /// <summary>
        /// Rank 1 is scores[9]; each line is placed (10 - i) * 30 pixels below the header, so rank
        /// 1 sits lowest, 300 pixels down, and rank 10 sits just under the header. Lines use keys
        /// "0" to "9" and last 1000 seconds; the entry at scorePosition is red and flashing.
        /// </summary>
        public void DisplayScores()
        {
            Vector2 pos = new Vector2(120, 140);

            TextNew("highscores", "LOWEST 10 SCORES: (LOWER IS BETTER)", 1000f, pos, Color.PowderBlue, false, TextDisplayObject.TextType.Flashing);

            for (int i = 0; i < 10; i++)
            {
                // Pads single-digit ranks with a space so the columns line up.
                string num = (((i + 1) > 9) ? (i + 1).ToString() : " " + (i + 1));

                ScoreData data = scores[9 - i];

                TextNew(i.ToString(),num + ") " + data.name + ": " + data.score.ToString("D8"), 1000f, pos + new Vector2(0f, (9 - i + 1) * 30), scorePosition == (9 - i)? Color.Red : Color.Pink, false, (scorePosition == (9 - i) ? TextDisplayObject.TextType.Flashing : TextDisplayObject.TextType.Floating));
            }
        }

        private string RandomThreeName()
        {
            return RandomThreeName(0);
        }

        /// <summary>
        /// Retries recursively with a fresh random name while the name is taken, and after 500
        /// retries returns "XXX" without recording it.
        /// </summary>
        private string RandomThreeName(int steps)
        {
            string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string name = letters[random.Next(letters.Length)].ToString() + letters[random.Next(letters.Length)] + letters[random.Next(letters.Length)];

            bool used;
            if (usedNames.TryGetValue(name, out used) && steps < 500)
            {
                return RandomThreeName(steps + 1);
            }
            else if (steps >= 500)
            {
                return "XXX";
            }
            else
            {
                usedNames.Add(name, true);
                return name;
            }
        }

        /// <summary>
        /// Restores full health (150), five lives, an empty meter and a zero score, refreshes the
        /// best score and the time from Game1.TotalTime, and removes all timed text.
        /// </summary>
        public void Reset()
        {
            HealthUpdate(150, false, Color.Pink); 
            LivesUpdate(5);
            otherDisplay = "";
            ScoreUpdate(0);
            LowestUpdate();
            TimeUpdate(Game1.TotalTime);
            Clear();
        }
    }
}
