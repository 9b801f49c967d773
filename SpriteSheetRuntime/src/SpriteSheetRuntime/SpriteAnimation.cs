using Microsoft.Xna.Framework.Content;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// A named run of frames in a sprite sheet.
    /// </summary>
    public class SpriteAnimation
    {
        /// <summary>
        /// Indexes into the sheet's source rectangles, in playing order.
        /// </summary>
        public int[] frames;
        /// <summary>
        /// Whether the animation starts again after its last frame.
        /// </summary>
        public bool loop;
        /// <summary>
        /// Seconds each frame is shown.
        /// </summary>
        public float speed;
        /// <summary>
        /// Names of the groups the animation belongs to (the buildings a background item stands in front of).
        /// </summary>
        [ContentSerializer(Optional = true)]
        public string[] categories = new string[0];

        /// <summary>
        /// Frame indexes run from 0 to numFrames - 1. Reading this while frames is unset throws
        /// NullReferenceException.
        /// </summary>
        public int numFrames
        {
            get { return frames.Length; }
        }
    }
}
