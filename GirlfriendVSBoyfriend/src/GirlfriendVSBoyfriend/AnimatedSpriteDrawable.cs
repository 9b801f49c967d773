/*
 * Plays a sprite-sheet animation at a position snapped to whole pixels, advancing frames over time
 * and keeping the origin at the centre of the current frame. A sheet must be set, by LoadContent
 * or by a subclass, and an animation chosen before Update or Draw, because both read spriteSheet
 * and currentAnimation. Every move and set method updates the fractional position and its floored
 * copy together, and Draw and GetPositionRect read only the floored copy. GetPositionRect turns
 * the frame size, or rotated bounds, into a rectangle around the drawn position, grown by a
 * margin.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    public class AnimatedSpriteDrawable
    {
        public SpriteEffects spriteEffects = SpriteEffects.None;
        public Vector2 position;
        public Color currentColor = Color.White;

        /// <summary>
        /// Floor of position, kept in step by every setter so drawing lands on whole pixels; for
        /// example, position (10.7, -0.2) gives (10, -1).
        /// </summary>
        protected Vector2 fixedPosition;
        protected SpriteSheet spriteSheet;
        protected SpriteAnimation currentAnimation;
        protected int currentFrame = 0;
        /// <summary>
        /// Seconds gathered since the last frame change; Update compares it with the animation's
        /// speed.
        /// </summary>
        protected float timeStep = 0;
        public Vector2 origin;
        /// <summary>
        /// Source rectangle of the current frame, refreshed by ResetOrigin; CalculateRect
        /// overwrites it with rotated bounds when rotation is positive.
        /// </summary>
        protected Rectangle currentRect;
        protected float rotation = 0;
        private Random random;

        public AnimatedSpriteDrawable(Vector2 pos)
        {
            position = pos;
            fixedPosition = new Vector2((float)Math.Floor(position.X), (float)Math.Floor(position.Y));
            origin = new Vector2();
            random = new Random();
        }

        public virtual void LoadContent(Game game, string sheetName)
        {
            spriteSheet = game.Content.Load<SpriteSheet>(sheetName);
            SetAnimation(0);
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Update(float dt)
        {
            // A non-looping animation stops advancing once it reaches its last frame, while a
            // looping one wraps; with 4 frames, a looping animation goes from frame 3 back to 0.
            if( currentAnimation.loop || currentFrame < (currentAnimation.numFrames - 1))
            { 
                timeStep += dt;
                if (timeStep > currentAnimation.speed)
                {
                    // Leftover time is dropped rather than carried over, so one Update advances at
                    // most one frame even when dt is large.
                    timeStep = 0;
                    currentFrame = (currentFrame + 1) % currentAnimation.numFrames;
                    // Frames can differ in size, so the centred origin is recomputed for each new
                    // frame.
                    ResetOrigin();
                }
            }
        }

        protected void SetAnimation(string animationName)
        {
            SetAnimation(animationName, true);
        }

        /// <summary>
        /// When resetFrame is false, the frame index is kept but wrapped into the new animation's
        /// length; frame 5 moved into a 4-frame animation becomes frame 1.
        /// </summary>
        protected virtual void SetAnimation(string animationName, bool resetFrame)
        {
            currentAnimation = spriteSheet.GetAnimation(animationName);
            if( resetFrame )
                currentFrame = 0;
            else
                currentFrame = currentFrame % currentAnimation.numFrames;

            ResetOrigin();
        }

        protected void SetAnimation(int i)
        {
            currentAnimation = spriteSheet.GetAnimation(i);
            currentFrame = 0;
            ResetOrigin();
        }

        protected void ResetOrigin()
        {
            currentRect = spriteSheet.SourceRectangle(currentAnimation.frames[currentFrame]);
            // Integer division happens before the value is stored, so a frame 33 pixels wide gets
            // origin X 16.
            origin.X = currentRect.Width / 2;
            origin.Y = currentRect.Height / 2;
        }

        public void MoveX(float X)
        {
            position.X += X;
            fixedPosition.X = (float)Math.Floor(position.X);
        }

        public void MoveY(float Y)
        {
            position.Y += Y;
            fixedPosition.Y = (float)Math.Floor(position.Y);
        }

        public void MoveXY(float X, float Y)
        {
            MoveX(X);
            MoveY(Y);
        }

        public void SetY(float Y)
        {
            position.Y = Y;
            fixedPosition.Y = (float)Math.Floor(position.Y);
        }

        public void SetX(float X)
        {
            position.X = X;
            fixedPosition.X = (float)Math.Floor(position.X);
        }

        public void SetXY(float X, float Y)
        {
            position.X = X;
            position.Y = Y;
            fixedPosition.X = (float)Math.Floor(position.X);
            fixedPosition.Y = (float)Math.Floor(position.Y);
        }

        public void Rotate(float degrees)
        {
            // The angle is kept below 360 degrees; 350 plus 20 gives 10.
            rotation = (rotation + degrees) % 360;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // The source rectangle is looked up again here rather than taken from currentRect,
            // because CalculateRect may have replaced currentRect with rotated bounds.
            spriteBatch.Draw(spriteSheet.Texture,
                fixedPosition,
                spriteSheet.SourceRectangle(currentAnimation.frames[currentFrame]),
                currentColor,
                MathHelper.ToRadians(rotation),
                origin,
                1f,
                spriteEffects,
                1f);
        }

        public virtual void Reset(Vector2 pos)
        {
            SetXY(pos.X, pos.Y);
            // SetAnimation(0) also resets the frame and origin; the order only matters for
            // subclasses that override SetAnimation.
            currentFrame = 0;
            currentColor = Color.White;
            timeStep = 0;
            rotation = 0;
            SetAnimation(0);
        }

        protected Rectangle CalculateRect()
        {
            // With rotation above zero, the four corners of the origin-centred frame are rotated
            // and their extremes form a box; the extremes start at zero, so the box always
            // contains the pivot. Otherwise the last frame rectangle is returned unchanged.
            if (rotation > 0)
            {
                Matrix mat = Matrix.CreateRotationZ(MathHelper.ToRadians(rotation));

                Vector2[] points = {
                                       Vector2.Transform(new Vector2(-origin.X, -origin.Y),mat),
                                       Vector2.Transform(new Vector2(origin.X, -origin.Y),mat),
                                       Vector2.Transform(new Vector2(origin.X, origin.Y),mat),
                                       Vector2.Transform(new Vector2(-origin.X, origin.Y),mat),
                                   };
                Point mins = new Point();
                Point maxs = new Point();

                foreach (Vector2 p in points)
                {
                    if (p.X < mins.X)
                        mins.X = (int)Math.Floor(p.X);
                    else if (p.X > maxs.X)
                        maxs.X = (int)Math.Floor(p.X);

                    if (p.Y < mins.Y)
                        mins.Y = (int)Math.Floor(p.Y);
                    else if (p.Y > maxs.Y)
                        maxs.Y = (int)Math.Floor(p.Y);
                }

                currentRect.X = mins.X;
                currentRect.Y = mins.Y;
                currentRect.Width = maxs.X - mins.X;
                currentRect.Height = maxs.Y - mins.Y;
            }

            return currentRect;
        }

        public Rectangle GetPositionRect(int inflate)
        {
            Rectangle rect = CalculateRect();
            // Only the width and height from CalculateRect are kept; the corner is set to the
            // position minus the origin. A 20x30 frame at (100, 50) with origin (10, 15) and
            // inflate 2 gives X 88, Y 33 and size 24x34.
            rect.X = (int)fixedPosition.X - (int)origin.X;
            rect.Y = (int)fixedPosition.Y - (int)origin.Y;
            rect.Inflate(inflate, inflate);
            return rect;
        }
    }
}
