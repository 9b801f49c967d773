/*
 * Animated pickups that draw from a sprite sheet handed in by the caller rather than loaded, with
 * the animation picked by the SpecialType name. SpecialItem counts its lifeTime down on each
 * update. SpecialPresent always shows the Present animation with a lifetime of 10. It also carries
 * its real present type, a display type, a duration and start, stop and add-item callbacks for
 * other code to invoke.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    public class SpecialItem : AnimatedSpriteDrawable
    {
        private SpecialType type;
        public float lifeTime;

        public SpecialItem(Vector2 pos, SpriteSheet sheet, SpecialType t, float lt )
            : base(pos)
        {
            type = t;
            lifeTime = lt;
            // The sheet must be set before SetAnimation, which looks the animation up by name in
            // it.
            spriteSheet = sheet;
            SetAnimation(type.ToString());
        }

        public override void Update(float dt)
        {
            // The countdown stops once it is no longer positive and can end slightly below zero;
            // 0.01 minus dt 0.016 leaves -0.006.
            if (lifeTime > 0)
                lifeTime -= dt;

            base.Update(dt);
        }

        public void ChangeType(SpecialType t)
        {
            type = t;
            SetAnimation(type.ToString());
        }
    }

    public class SpecialPresent : SpecialItem
    {
        public delegate void PresentDelegate();
        public delegate void PresentDelegateItem(ThrowingItem item);

        public PresentType presentType;
        public SpecialType displayType;
        public PresentDelegate PresentStart;
        public PresentDelegate PresentStop;
        public PresentDelegateItem PresentAddItem;

        public float timeLength;

        public SpecialPresent(Vector2 pos, SpriteSheet sheet, PresentType t, SpecialType dt, float tl, PresentDelegate pStart, PresentDelegate pStop, PresentDelegateItem pAddItem)
            : base(pos, sheet, SpecialType.Present, 10)
        {
            presentType = t;
            displayType = dt;
            timeLength = tl;
            PresentStart = pStart;
            PresentStop = pStop;
            PresentAddItem = pAddItem;
        }
    }
}
