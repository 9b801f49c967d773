using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using SpriteSheetRuntime;

namespace SpriteSheetPipeline
{
    /// <summary>
    /// A sprite sheet as its XML asset describes it: the image file, the frame
    /// rectangles in it and the animations by name, in order.
    /// </summary>
    public class SpriteSheetContent
    {
        /// <summary>
        /// Image file, relative to the XML asset.
        /// </summary>
        public string texture;
        /// <summary>
        /// Frame rectangles of the image. SpriteAnimation.frames hold indexes into this list.
        /// </summary>
        public List<Rectangle> rectangles;
        /// <summary>
        /// The writer stores the animations in this dictionary's enumeration order, and that order
        /// becomes each animation's index in the runtime sheet.
        /// </summary>
        public Dictionary<string, SpriteAnimation> animations;

        /// <summary>
        /// The image, built by SpriteSheetProcessor.
        /// </summary>
        [ContentSerializerIgnore]
        public TextureContent builtTexture;
    }
}
