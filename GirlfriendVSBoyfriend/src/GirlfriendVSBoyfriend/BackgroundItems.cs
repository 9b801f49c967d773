/*
 * Background pieces (sky, trees, backdrops, buildings and effects) are wrapped as animated
 * sprites, and each one remembers the enum member it was made from. Every constructor stores that
 * member and the shared sprite sheet, then selects the animation whose name is the member's
 * ToString value. The sheet must therefore hold an animation named after each member that is used.
 */
using Microsoft.Xna.Framework;

using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    class SkyItem 
        : AnimatedSpriteDrawable
    {
        /// <summary>
        /// Each member name is also the name of a sprite-sheet animation, because the constructor
        /// passes t.ToString() to SetAnimation.
        /// </summary>
        public enum SkyType { Volcano, Clouds };

        public SkyType type;

        public SkyItem(Vector2 pos, SkyType t, SpriteSheet sheet) : base(pos)
        {
            type = t;
            spriteSheet = sheet;
            SetAnimation(t.ToString());
        }
    }

    class TreeItem 
        : AnimatedSpriteDrawable
    {
        public BackgroundManager.TreeType type;

        public TreeItem(Vector2 pos, BackgroundManager.TreeType t, SpriteSheet sheet)
            : base(pos)
        {
            type = t;
            spriteSheet = sheet;
            SetAnimation(t.ToString());
        }
    }

    class BackgroundItem
        : AnimatedSpriteDrawable
    {
        public BackgroundManager.BackgroundType type;

        public BackgroundItem(Vector2 pos, BackgroundManager.BackgroundType t, SpriteSheet sheet)
            : base(pos)
        {
            type = t;
            spriteSheet = sheet;
            SetAnimation(t.ToString());
        }
    }

    class BuildingItem
        : AnimatedSpriteDrawable
    {
        public BackgroundManager.BuildingType type;

        public BuildingItem(Vector2 pos, BackgroundManager.BuildingType t, SpriteSheet sheet)
            : base(pos)
        {
            type = t;
            spriteSheet = sheet;
            SetAnimation(t.ToString());
        }
    }

    class EffectItem
        : AnimatedSpriteDrawable
    {
        public BackgroundManager.EffectType type;
        /// <summary>
        /// Velocity and lifetime are stored exactly as passed to the constructor. Nothing in this
        /// class reads or changes them afterwards.
        /// </summary>
        public Vector2 moveSpeed;
        public float life;

        public EffectItem(Vector2 pos, Vector2 vd, BackgroundManager.EffectType t, float l, SpriteSheet sheet)
            : base(pos)
        {
            type = t;
            life = l;
            moveSpeed = vd;
            spriteSheet = sheet;
            SetAnimation(t.ToString());
        }
    }
}
