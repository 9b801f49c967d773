/*
 * Drives the girl as a table-driven state machine. Initialize must run before Update or ThrowItem,
 * because it fills stateLookup with one GirlStateData per GirlState: a countdown length, a move
 * speed, and throw, finish and update handlers. Each Update shifts her by ground speed minus the
 * state's speed, runs the state's update handler, and calls its finish handler when the countdown
 * crosses zero; that handler usually changes state. ChangeState copies the table entry into
 * currentStateData, so the public transition methods can swap handlers for a single visit without
 * touching the table. The throw-preparation methods place items, and the handlers call
 * WorldManager to add, remove and convert them.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;

namespace GirlfriendVSBoyfriend
{
    public class Girl : AnimatedSpriteDrawable
    {
        public const float ThrowY = 156;
        public const float ThrowLowY = 183;

        public enum GirlState
        {
            Running,
            RunningBat,
            RunningTRex,
            RunningTRexFire,
            FinishJump,
            FinishFall,
            Tired
        }

        /// <summary>
        /// Because this is a struct, currentStateData holds a copy, and changes made to it by TRex,
        /// VolcanoSmash or GirlVolcanoFinishJump last only until the next ChangeState.
        /// </summary>
        struct GirlStateData
        {
            public delegate void ItemDelegate(ThrowingItem item);
            public delegate void EmptyDelegate();
            public delegate void TimeDelegate(float dt);

            public float stateStep;
            public float moveSpeed;
            public ItemDelegate ThrowHandler;
            public EmptyDelegate FinishHandler;
            public TimeDelegate UpdateHandler;

            public GirlStateData(float ss, float ms, ItemDelegate th, EmptyDelegate fh, TimeDelegate uh)
            {
                stateStep = ss;
                moveSpeed = ms;
                ThrowHandler = th;
                FinishHandler = fh;
                UpdateHandler = uh;
            }
        }

        private WorldManager worldManager;
        private BackgroundManager backgroundManager;
        private GirlState currentState = GirlState.Running;

        /// <summary>
        /// Seconds left before the current state's finish handler runs; zero or below means no
        /// timed finish is pending.
        /// </summary>
        private float stateStep = 0;
        public float throwSpeedFactor = 1;

        private Dictionary<GirlState, GirlStateData> stateLookup;
        private GirlStateData currentStateData;

        private Vector2 startPosition;
        private Vector2 finalPosition;

        /// <summary>
        /// Holds a bat removed from the world while she is in RunningBat, until
        /// GirlRunningBatFinish adds it back and throws it.
        /// </summary>
        private ThrowingItem tempItem = null;

        public Girl(Vector2 pos, WorldManager wm, BackgroundManager bm)
            : base(pos)
        {
            startPosition = pos;
            worldManager = wm;
            backgroundManager = bm;
            stateLookup = new Dictionary<GirlState, GirlStateData>();
        }

        public void Initialize()
        {
            foreach (GirlState gs in Enum.GetValues(typeof(GirlState)))
            {
                InitStateData(gs);
            }
            currentStateData = stateLookup[GirlState.Running];
        }

        public void InitStateData(GirlState state)
        {
            // Each state starts from the defaults (no countdown, speed 40, default handlers) and
            // the switch overrides only what differs; Running needs no case, and Tired only drops
            // its speed to 0.
            GirlStateData gsd = new GirlStateData(0, 40, GirlDefaultThrow, GirlDefaultFinish, GirlDefaultUpdate);

            switch (state)
            {
                case GirlState.RunningBat:
                    gsd.ThrowHandler = GirlRunningBatThrow;
                    gsd.FinishHandler = GirlRunningBatFinish;
                    gsd.stateStep = 5;
                    break;
                case GirlState.RunningTRexFire:
                    gsd.ThrowHandler = GirlTRexThrow;
                    gsd.FinishHandler = GirlTRexFireFinish;
                    gsd.moveSpeed = 46;
                    gsd.stateStep = .8f;
                    break;
                case GirlState.RunningTRex:
                    gsd.ThrowHandler = GirlTRexThrow;
                    gsd.moveSpeed = 46;
                    break;
                case GirlState.FinishJump:
                    gsd.FinishHandler = GirlFinishJumpFinish;
                    gsd.UpdateHandler = GirlFinishJumpUpdate;
                    gsd.stateStep = .5f;
                    break;
                case GirlState.FinishFall:
                    gsd.FinishHandler = GirlFinishFallFinish;
                    gsd.UpdateHandler = GirlFinishFallUpdate;
                    gsd.stateStep = .5f;
                    break;
                case GirlState.Tired:
                    gsd.moveSpeed = 0;
                    break;
            }

            stateLookup[state] = gsd;
        }

        public void LoadContent(Game game)
        {
            base.LoadContent(game, "GirlSheet");
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // In Running, a ground speed of 40 cancels her speed of 40 and she stays in place; in
            // Tired, with speed 0, she drifts by the full GroundSpeed * dt.
            MoveX((backgroundManager.GroundSpeed - currentStateData.moveSpeed) * dt);
            currentStateData.UpdateHandler(dt);

            // The decrement sits inside the test, so the handler fires once, in the update where
            // the countdown drops below zero; with 0.5 and dt 0.3 it goes to 0.2, then -0.1 and
            // fires. After that it stays negative until ChangeState loads a new value.
            if (stateStep > 0 && (stateStep -= dt) < 0)
            {
                currentStateData.FinishHandler();
            }
        }

        public void Finish(Vector2 pos)
        {
            finalPosition = pos;
            SetY(pos.Y);

            // Forcing lets the jump start from any state, and forced changes always return true,
            // so WorldManager.FinishJump is always called.
            if (ChangeState(GirlState.FinishJump, true)) 
                worldManager.FinishJump();
        }

        //Throwing item handler
        public void ThrowItem(ThrowingItem item)
        {
            // The state's handler sets speeds first and the factor scales the result; a bat throw
            // doubled by GirlRunningBatThrow with factor 1.5 ends up 3 times the base speed.
            currentStateData.ThrowHandler(item);
            item.throwingSpeed *= throwSpeedFactor;
            item.throwingSpeedRotation *= throwSpeedFactor;
        }

        //State transition handlers
        private bool ChangeState(GirlState newState)
        {
            return ChangeState(newState, false);
        }

        private bool ChangeState(GirlState newState, bool force)
        {
            // Unforced changes are refused only during the finish sequence: from FinishFall, only
            // Running is accepted, and from FinishJump, only FinishFall. A refusal leaves the
            // state and timer unchanged.
            if (!force)
            {
                if (currentState == GirlState.FinishFall && newState != GirlState.Running)
                {
                    return false;
                }
                else if (currentState == GirlState.FinishJump && newState != GirlState.FinishFall)
                {
                    return false;
                }
            }

            currentState = newState;
            currentStateData = stateLookup[currentState];
            stateStep = currentStateData.stateStep;
            // The animation is looked up by the enum's name, and the frame index is kept (wrapped)
            // rather than restarted.
            SetAnimation(currentState.ToString(), false);

            return true;
        }

        public void Reset()
        {
            Reset(startPosition);
            // Forced, so a finish jump or fall in progress is abandoned.
            ChangeState(GirlState.Running, true);
            tempItem = null;
            throwSpeedFactor = 1;
        }

        public bool Tired()
        {
            return ChangeState(GirlState.Tired);
        }

        public void TRex()
        {
            ChangeState(GirlState.Tired);
            // Replaces the update handler only on the current Tired copy, so she stays Tired until
            // GirlTiredToTRexUpdate sees her drift far enough right.
            currentStateData.UpdateHandler = GirlTiredToTRexUpdate;
        }

        public void TRexStop()
        {
            SetXY(startPosition.X, startPosition.Y);
            ChangeState(GirlState.Running);
        }

        public void VolcanoSmash()
        {
            // The target is her current spot, so the jump has no horizontal pull; the handler swap
            // and the doubled countdown (0.5 s to 1 s) apply only to this jump.
            finalPosition = new Vector2(position.X, position.Y);
            ChangeState(GirlState.FinishJump);
            currentStateData.FinishHandler = GirlVolcanoFinishJump;
            stateStep *= 2;
        }

        //State transition sequences
        public void GirlDefaultThrow(ThrowingItem item)
        {
            // The item's own preparation delegate receives the item to set its position or flags
            // before it is launched.
            item.ThrowGirl(item);
            item.Throw();
        }

        public void GirlDefaultFinish()
        {
            ChangeState(GirlState.Running);
        }

        public void GirlDefaultUpdate(float dt)
        {
        }

        public void GirlRunningBatThrow(ThrowingItem item)
        {
            GirlDefaultThrow(item);
            item.throwingSpeed *= 2;
            item.throwingSpeedRotation *= 2;
        }

        public void GirlRunningBatFinish()
        {
            // ThrowItem runs before ChangeState, so the state is still RunningBat and
            // GirlRunningBatThrow doubles the speeds before throwSpeedFactor applies.
            tempItem.isRemoved = false;
            worldManager.ItemAdd(tempItem);

            ThrowItem(tempItem);
            ChangeState(GirlState.Running);
        }

        public void GirlTRexThrow(ThrowingItem item)
        {
            // Entering RunningTRexFire starts its 0.8 s countdown, which GirlTRexFireFinish ends
            // by returning to RunningTRex.
            ChangeState(GirlState.RunningTRexFire);

            worldManager.ChangeThrowingItem(item, ItemType.Fireball);
            item.SetY(position.Y - 40);
            // With this empty preparation, GirlDefaultThrow leaves the height set just above
            // untouched.
            item.ThrowGirl = LeavePositionThrow;
            worldManager.FallToBoy(item);

            GirlDefaultThrow(item);
        }

        public void GirlTRexFireFinish()
        {
            ChangeState(GirlState.RunningTRex);
        }

        public void GirlTiredToTRexUpdate(float dt)
        {
            // Acts only while Tired and past X 301; the display colour keeps its red and alpha but
            // sets green and blue to 60, and she is raised 25 above her start height.
            if (currentState == GirlState.Tired && position.X > 301)
            {
                Color startColor = backgroundManager.displayColor;
                backgroundManager.ChangeDisplayColor(startColor.R, 60, 60, startColor.A);
                ChangeState(GirlState.RunningTRex);
                SetY(startPosition.Y - 25);
            }
        }

        public void GirlFinishJumpFinish()
        {
            ChangeState(GirlState.FinishFall);
        }

        public void GirlFinishJumpUpdate(float dt)
        {
            // Each step covers the fraction dt of the remaining horizontal distance to
            // finalPosition, easing in, while rising 40 units per second; the fall handler eases
            // twice as fast and sinks at the same rate, so over the two 0.5 s phases the vertical
            // changes cancel.
            MoveXY(dt * (finalPosition.X - position.X), dt * -40);
        }

        public void GirlFinishFallFinish()
        {
            // When the fall ends, the world's InstantKill runs and she returns to Running, which
            // FinishFall's rule allows.
            worldManager.InstantKill();
            ChangeState(GirlState.Running);
        }

        public void GirlFinishFallUpdate(float dt)
        {
            MoveXY(dt * (finalPosition.X - position.X) * 2, dt * 40);
        }

        public void GirlVolcanoFinishJump()
        {
            // The volcano fall also gets a doubled countdown and its own finish handler, which
            // starts the volcano and forces her back to Running.
            finalPosition = position;
            ChangeState(GirlState.FinishFall);
            stateStep *= 2;
            currentStateData.FinishHandler = GirlVolcanoFinishFall;
        }

        public void GirlVolcanoFinishFall()
        {
            worldManager.VolcanoStart();
            ChangeState(GirlState.Running, true);
        }

        //Item Throw Preparation Handlers
        public void DefaultThrow(ThrowingItem item)
        {
            item.SetY(ThrowY);
        }

        public void LeavePositionThrow(ThrowingItem item)
        {
            
        }

        public void ReverseThrow(ThrowingItem item)
        {
            item.spriteEffects = SpriteEffects.FlipHorizontally;
            DefaultThrow(item);
        }

        public void LowThrow(ThrowingItem item)
        {
            // The height is 183 minus half the item's unrotated, uninflated rect height; an item
            // 20 high gets Y 173.
            item.SetY(ThrowLowY - (item.GetPositionRect(0).Height / 2));
        }

        public void BaseballBatThrow(ThrowingItem item)
        {
            // Only the first bat thrown while she is not already in RunningBat changes state and
            // is held back from the world; the item returns when the 5 s RunningBat countdown
            // ends. Later calls only set the height.
            if (currentState != GirlState.RunningBat)
            {
                ChangeState(GirlState.RunningBat);
                tempItem = item;
                worldManager.RemoveItem(item);
            }

            item.SetY(ThrowY); 
        }

        public void BasketballThrow(ThrowingItem item)
        {
            item.isBouncing = true;
            item.bounce = 1.25f;
            // Only items lower than ThrowY (larger Y) are raised to it; higher items keep their
            // height.
            if( item.position.Y > ThrowY )
                item.SetY(ThrowY);
        }

        public void SoccerballThrow(ThrowingItem item)
        {
            item.isBouncing = true;
            if (item.position.Y > ThrowY)
                item.SetY(ThrowY);
        }
    }
}
