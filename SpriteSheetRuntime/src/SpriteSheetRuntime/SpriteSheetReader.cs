using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// Reads a SpriteSheet as SpriteSheetPipeline's SpriteSheetWriter wrote it:
    /// the texture, the source rectangles, then each animation by name.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        /// <summary>
        /// existingInstance is not used. Every read builds a new sheet.
        /// </summary>
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            List<Rectangle> spriteRectangles = input.ReadObject<List<Rectangle>>();
            SpriteSheet sheet = new SpriteSheet(texture, spriteRectangles);

            // Animations are added in the order they were written, which fixes their indexes. A
            // repeated name throws in AddAnimation.
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                sheet.AddAnimation(name, input.ReadObject<SpriteAnimation>());
            }
            return sheet;
        }
    }
}
