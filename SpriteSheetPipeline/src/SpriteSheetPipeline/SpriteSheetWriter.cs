/*
 * Serializes a processed sheet in exactly the order SpriteSheetReader reads it: texture, rectangle
 * list, animation count, then name and animation pairs; the two overrides name the runtime type
 * and reader the content loader pairs with this data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using SpriteSheetRuntime;

namespace SpriteSheetPipeline
{
    /// <summary>
    /// Writes a processed sheet for SpriteSheetRuntime.SpriteSheetReader.
    /// </summary>
    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.builtTexture);
            output.WriteObject(value.rectangles);
            // The count goes first so the reader knows how many pairs follow; pairs are written in
            // dictionary enumeration order, which becomes each animation's index in SpriteSheet.
            output.Write(value.animations.Count);
            foreach (KeyValuePair<string, SpriteAnimation> animation in value.animations)
            {
                output.Write(animation.Key);
                output.WriteObject(animation.Value);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return typeof(SpriteSheet).AssemblyQualifiedName;
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return typeof(SpriteSheetReader).AssemblyQualifiedName;
        }
    }
}
