/*
 * Holds a loaded sheet's texture and frame rectangles, plus an animation list and a
 * name-to-position map that SpriteSheetReader fills through AddAnimation while reading.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// One texture holding many sprite frames, and the animations that play them.
    /// Animations are found by name, or by their place in the sheet.
    /// </summary>
    public class SpriteSheet
    {
        private Texture2D texture;
        private List<Rectangle> spriteRectangles;
        private List<SpriteAnimation> animations = new List<SpriteAnimation>();
        private Dictionary<string, int> animationIndex = new Dictionary<string, int>();

        internal SpriteSheet(Texture2D texture, List<Rectangle> spriteRectangles)
        {
            this.texture = texture;
            this.spriteRectangles = spriteRectangles;
        }

        internal void AddAnimation(string name, SpriteAnimation animation)
        {
            // The new position is the current count, e.g. the third animation added gets index 2;
            // Dictionary.Add throws on a repeated name before the list grows, so list and map stay
            // in step.
            animationIndex.Add(name, animations.Count);
            animations.Add(animation);
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public Rectangle SourceRectangle(int spriteIndex)
        {
            // An index outside the rectangle list throws ArgumentOutOfRangeException.
            return spriteRectangles[spriteIndex];
        }

        public SpriteAnimation GetAnimation(string animationName)
        {
            // An unknown name throws KeyNotFoundException from the map lookup.
            return animations[animationIndex[animationName]];
        }

        public SpriteAnimation GetAnimation(int index)
        {
            return animations[index];
        }
    }
}
