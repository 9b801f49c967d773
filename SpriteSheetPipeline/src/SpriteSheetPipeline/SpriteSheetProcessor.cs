/*
 * Resolves the sheet's image path against the folder of its XML asset, builds that image through
 * the standard texture processor and keeps the result on the same content object.
 */
using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace SpriteSheetPipeline
{
    /// <summary>
    /// Builds the sheet's image into its texture.
    /// </summary>
    [ContentProcessor(DisplayName = "Sprite Sheet")]
    public class SpriteSheetProcessor : ContentProcessor<SpriteSheetContent, SpriteSheetContent>
    {
        public override SpriteSheetContent Process(SpriteSheetContent input, ContentProcessorContext context)
        {
            string folder = Path.GetDirectoryName(context.SourceIdentity.SourceFilename);
            ExternalReference<TextureContent> image = new ExternalReference<TextureContent>(Path.Combine(folder, input.texture));
            // The built texture is kept in builtTexture; rectangles and animations pass through
            // unchanged.
            input.builtTexture = context.BuildAndLoadAsset<TextureContent, TextureContent>(image, "TextureProcessor");
            return input;
        }
    }
}
