/*
 * Models one throwable item through its life: waiting on the ground (grey), thrown (white, flying
 * left with acceleration and spin), bouncing, and the hit, blocked or removed states. Update code
 * elsewhere drives the state changes and calls UpdateThrow or UpdateBounce each frame. Behaviour
 * on hit, block and throw is supplied as three ItemDelegate callbacks. Draw can temporarily show
 * another animation's frames in the current sprite's place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    public class ThrowingItem 
        : AnimatedSpriteDrawable
    {
        public delegate void ItemDelegate(ThrowingItem item);

        // item attributes
        public int attack, score;

        public ItemType type;
        public string typePickup, typeThrow;

        // throwing math
        public const float speedThrownPerSecond = 80f;
        public const float rotationPerSecond = -180f;
        public float throwingSpeed, throwingSpeedRotation, throwingRotation, accel;
        public float bounceSpeed = 0f, bounce = 1.1f, bounceGroundY = ItemGenerator.GroundY;
        public float aditionalGroundSpeed = 0f;
        public float fallSpeed = 0f;
        public float initialSpeed;

        // state booleans
        public bool isOnGround = true;
        public bool isBlocked = false, isHit = false, isRemoved = false;
        public bool isBouncing = false;

        public int blockCount;
            
        public ItemDelegate HitBoy, BlockBoy, ThrowGirl;

        public ThrowingItem(Vector2 pos, 
            SpriteSheet sheet, ItemType it, string tp, string tt, 
            int atk, int s, 
            float speed, float a, float r, float rotationSpeed,
            ItemDelegate hb, 
            ItemDelegate bb, 
            ItemDelegate tg) 
            : base(pos)
        {
            type = it;
            typePickup = tp;
            typeThrow = tt;

            attack = atk;
            score = s;
            throwingSpeed = speed;
            throwingSpeedRotation = rotationSpeed;
            accel = a;
            initialSpeed = throwingSpeed;

            spriteSheet = sheet;

            SetAnimation(typePickup);

            // Bounce floor sits 10 below the ground-centred position. For example, height 40 gives
            // 175 - 20 + 10 = 165, using integer halving.
            bounceGroundY = ItemGenerator.GroundY - GetPositionRect(0).Height / 2 + 10;

            throwingRotation = r;

            blockCount = 0;

            HitBoy = hb;
            BlockBoy = bb;
            ThrowGirl = tg;

            currentColor = Color.DarkGray;
        }

        /// <summary>
        /// A positive throwingSpeed moves the item left. accel changes the speed every frame, so
        /// Throw restores initialSpeed before each flight.
        /// </summary>
        public void UpdateThrow(float dt)
        {
            if (accel != 0f)
                throwingSpeed += accel * dt;

            MoveX(-throwingSpeed * dt);

            if (fallSpeed != 0f)
                MoveY(fallSpeed * dt);

            Rotate(throwingSpeedRotation * dt);
        }

        public void UpdateBounce(float dt)
        {
            // Gravity of 98 per second squared pulls the item downward. Once it is past
            // bounceGroundY, the speed flips upward and is scaled by bounce: for example, 50
            // becomes -55.
            bounceSpeed += 98 * dt;

            MoveY(bounceSpeed * dt);

            if (position.Y > bounceGroundY)
                bounceSpeed = Math.Abs(bounceSpeed) * -bounce;
        }

        public void Throw()
        {
            currentColor = Color.White;
            // Resets the speed that accel changed during any earlier flight and sets the starting
            // angle. It also switches from the pickup animation to the thrown one.
            throwingSpeed = initialSpeed;
            rotation = throwingRotation;
            SetAnimation(typeThrow);
            isOnGround = false;
        }

        public void Block()
        {
            isOnGround = false;
            isBlocked = true;
        }

        public void Hit()
        {
            isOnGround = false;
            isHit = true;
        }

        public void Remove()
        {
            isOnGround = false;
            isRemoved = true;
        }

        /// <summary>
        /// While set, Draw takes frames from overrideAnimation but keeps the current animation's
        /// frame index and size. ResetType clears it.
        /// </summary>
        bool isTypeOverride = false;
        SpriteAnimation overrideAnimation = null;
        public void ChangeTypeTemporarily(string typeName)
        {
            overrideAnimation = spriteSheet.GetAnimation(typeName);
            isTypeOverride = true;
        }

        public void ResetType()
        {
            isTypeOverride = false;
            overrideAnimation = null;
        }

        public void ChangeType(ItemType t)
        {
            type = t;
            SetAnimation(type.ToString());
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!isTypeOverride)
            {
                base.Draw(spriteBatch);
            }
            else
            {
                // The destination size comes from the current animation's frame, so the override
                // frame is stretched to that size. The position is taken from fixedPosition.
                Rectangle rect = spriteSheet.SourceRectangle(
                    currentAnimation.frames[currentFrame]);

                rect.X = (int)fixedPosition.X;
                rect.Y = (int)fixedPosition.Y;

                // currentFrame wraps by the override's frame count. For example, frame 5 of a
                // 4-frame override shows frame 1.
                spriteBatch.Draw(spriteSheet.Texture, 
                    rect, 
                    spriteSheet.SourceRectangle(
                        overrideAnimation.frames[currentFrame % overrideAnimation.numFrames]),
                    currentColor, MathHelper.ToRadians(rotation), origin, spriteEffects, 1f);
            }
        }
    }
}
