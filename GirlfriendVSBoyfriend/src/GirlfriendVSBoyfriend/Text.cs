/*
 * Represents one timed on-screen message that can flash, drift upward or swoosh through its anchor
 * point. Update advances the flash cycle, applies the motion for its type and counts lifeTime
 * down. Draw renders a black copy two pixels up-left as a shadow, then the coloured text. Nothing
 * here removes the object when its lifeTime runs out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GirlfriendVSBoyfriend
{
    public class TextDisplayObject
    {
        public enum TextType
        {
            Normal,
            Flashing,
            Floating,
            FlashingAndFloating,
            FlashingAndSwooshing
        }

        public string text;
        public Vector2 position;
        public Color color;
        public Color currentColor;
        public float lifeTime = 10.0f;
        public SpriteFont spriteFont;

        public TextType type = TextType.Normal;
        private Vector2 currentPosition;
        /// <summary>
        /// Half the starting lifetime, used as the swoosh midpoint. The constructor recomputes it
        /// from the given lifetime.
        /// </summary>
        private float lifeTimeHalf = 5.0f;
        private float flashStep = 0.0f;
        private float flashAmount = 1.0f;

        public TextDisplayObject(TextType t, float lt, string txt, Vector2 pos, Color c, SpriteFont sf)
        {
            type = t;
            lifeTime = lt;
            text = txt;
            position = pos;
            color = c;
            spriteFont = sf;
            currentColor = color;

            if (type == TextType.Flashing || type == TextType.FlashingAndFloating || type == TextType.FlashingAndSwooshing)
            {
                flashStep = 0.1f;
            }

            lifeTimeHalf = lifeTime / 2.0f;

            currentPosition = position;
        }

        public void Update(float dt)
        {
            // Every 0.1 s flashAmount steps 1 → 0 → 0.5 → 1, because 1 + 0.5 exceeds 1 and wraps
            // to 0. The Lerp below then cycles the colour between black, half brightness and full.
            if (flashStep > 0.0f && ((flashStep -= dt) < 0.0f))
            {
                flashAmount += 0.5f;
                if (flashAmount > 1.0f)
                {
                    flashAmount = 0.0f;
                }
                flashStep = 0.1f;
            }

            switch (type)
            {
                case TextType.Flashing:
                    currentColor = Color.Lerp(Color.Black, color, flashAmount);
                    break;
                case TextType.Floating:
                    currentPosition.Y -= 60.0f * dt;
                    break;
                case TextType.FlashingAndFloating:
                    currentColor = Color.Lerp(Color.Black, color, flashAmount);
                    currentPosition.Y -= 60.0f * dt;
                    break;
                case TextType.FlashingAndSwooshing:
                    currentColor = Color.Lerp(Color.Black, color, flashAmount);
                    // This runs 10/3 ≈ 3.33 at spawn, 0 at half life and -3.33 at the end. Raised
                    // to the fifth power, the offset goes from about 411 below the anchor, to the
                    // anchor, to about 411 above it.
                    float swooshInTimeLeft = (lifeTime - lifeTimeHalf) / lifeTimeHalf * 200 / 60.0f;
                    currentPosition.Y = position.Y + (float)Math.Pow(swooshInTimeLeft ,5);
                    break;
            }

            // Stops decreasing once the value is at or below zero, so the text stays at its last
            // state until removed.
            if (lifeTime > 0) lifeTime -= dt;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(spriteFont, text, currentPosition + new Vector2(-2.0f, -2.0f), Color.Black);
            spriteBatch.DrawString(spriteFont, text, currentPosition, currentColor);
        }
    }
}
