/*
 * Models the player's runner as a table-driven state machine. Initialize fills a BoyStateData
 * entry for every BoyState. ChangeState copies one entry into currentStateData and starts its
 * timer, and Update moves the sprite by the gap between ground speed and the state's speed,
 * calling the state's finish delegate when the timer runs out. A separate special state shows a
 * Cat or Octopus item that follows the sprite and drives the world zoom. BlockItem and HitItem
 * decide whether the current state shields the Boy, and item callbacks then adjust health, state
 * and the item through WorldManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace GirlfriendVSBoyfriend
{
    public class Boy : AnimatedSpriteDrawable
    {
        /// <summary>
        /// Speeds share units with BackgroundManager.GroundSpeed, because Update subtracts them
        /// from it. BicycleAcceleration is instead added to the speed per second.
        /// </summary>
        private const float RunningSpeed = 45.0f;
        private const float RunningFatSpeed = 30.0f;
        private const float BicycleAcceleration = 40.0f;

        private WorldManager worldManager;
        private BackgroundManager backgroundManager;

        /// <summary>
        /// Each value's name is passed as the animation name to SetAnimation, in LoadContent and in
        /// ChangeState.
        /// </summary>
        private enum BoyState
        {
            Running,
            RunningFat,
            RunningHelmet,
            RunningBicycle,
            RunningSpicy,
            RunningRaccoon,
            RunningRaccoonDown,
            Blocking,
            BlockingWatermelon,
            Hit,
            Eating,
            Dizzy,
            Dying
        }

        /// <summary>
        /// Runs alongside BoyState. Cat and Octopus show an item that follows the Boy, and the Off
        /// values play its exit for one second before returning to Normal.
        /// </summary>
        private enum BoySpecialState
        {
            Normal,
            Cat,
            CatOff,
            Octopus,
            OctopusOff
        }

        private Vector2 startPosition;

        /// <summary>
        /// Per-state settings. stateStep is the state's duration in seconds, where 0 means the
        /// timer never starts, and finishHandler runs when that duration elapses.
        /// </summary>
        private struct BoyStateData
        {
            public float movingSpeed;
            public float movingAcceleration;
            public Color currentColor;
            public float stateStep;
            public bool resetFrame;
            public Finish finishHandler;

            public BoyStateData(float ms, float ma, Color cc, float ss, bool rf, Finish fh)
            {
                movingSpeed = ms;
                movingAcceleration = ma;
                currentColor = cc;
                stateStep = ss;
                resetFrame = rf;
                finishHandler = fh;
            }

            public delegate void Finish();
        }

        public int health = 100;

        public int lives = 5;
        private BoyState currentState = BoyState.Running;
        private float stateStep = 0.0f;
        /// <summary>
        /// Acts as raccoon acceleration per second. Update adds it times dt to raccoonSpeed;
        /// RaccoonTail sets it to -15, and each ButtonRelease raises it by one, up to 50.
        /// </summary>
        private int buttonReleaseCount = 0;

        private SpecialItem specialItem = null;
        /// <summary>
        /// Watermelon seeds left to shoot, refilled to 5 by a watermelon heal. shootCooldown is the
        /// time left before the next shot is allowed.
        /// </summary>
        private int shootCount = 0;
        private float shootCooldown = 0.0f;
        private BoySpecialState currentSpecialState = BoySpecialState.Normal;
        private float specialStep = 0.0f;

        private float raccoonSpeed;
        
        /// <summary>
        /// Because BoyStateData is a struct, this is a copy of the table entry. Update's changes to
        /// its movingSpeed last only until the next ChangeState and never reach stateLookup.
        /// </summary>
        private BoyStateData currentStateData;
        private Dictionary<BoyState, BoyStateData> stateLookup;

        public Boy(Vector2 pos, WorldManager wm, BackgroundManager bm)
            : base(pos)
        {
            startPosition = pos;
            worldManager = wm;
            backgroundManager = bm;
            currentStateData = new BoyStateData();
            stateLookup = new Dictionary<BoyState, BoyStateData>();
        }

        /// <summary>
        /// Must run before any ChangeState or Update, since those read stateLookup and the
        /// constructor leaves currentStateData at all-default values.
        /// </summary>
        public void Initialize()
        {
            foreach(BoyState state in Enum.GetValues(typeof(BoyState)))
            {
                AddStateData(state);
            }

            currentStateData = stateLookup[BoyState.Running];
        }

        private void AddStateData(BoyState state)
        {
            // Defaults for every state: running speed, no acceleration, white tint, no timer, no
            // frame reset, and a return to Running when a timer ends.
            BoyStateData data = new BoyStateData(RunningSpeed, 0, Color.White, 0.0f, false, DefaultFinish);

            switch (state)
            {
                case BoyState.RunningFat:
                    // Slower running for 3 seconds, after which RunningFatFinish restores health
                    // to 100.
                    data.movingSpeed = RunningFatSpeed;
                    data.stateStep = 3.0f;
                    data.finishHandler = RunningFatFinish;
                    break;

                case BoyState.RunningHelmet:
                    data.stateStep = 5.0f;
                    data.finishHandler = RunningHelmetFinish;
                    break;

                case BoyState.RunningBicycle:
                    // Ends through DefaultFinish after 2.5 s. Speed grows from 45 by 40 per
                    // second, reaching 45 + 40 × 2.5 = 145 by the end.
                    data.stateStep = 2.5f;
                    data.movingAcceleration = BicycleAcceleration;
                    data.resetFrame = true;
                    break;

                case BoyState.RunningSpicy:
                    // Shares the helmet finish handler and gains 2 per second, from 45 to 55 over
                    // its 5 seconds.
                    data.stateStep = 5.0f;
                    data.finishHandler = RunningHelmetFinish;
                    data.movingAcceleration = 2.0f;
                    data.currentColor = Color.OrangeRed;
                    break;

                case BoyState.RunningRaccoon:
                    // With stateStep 0 this state never times out, so it lasts until something
                    // else changes the state. That handler is therefore never called from it.
                    data.finishHandler = RunningRaccoonDownFinish;
                    break;

                case BoyState.RunningRaccoonDown:
                    // Ducking lasts 0.1 s, then its handler returns to RunningRaccoon.
                    data.finishHandler = RunningRaccoonDownFinish;
                    data.stateStep = 0.1f;
                    break;

                case BoyState.Blocking:
                case BoyState.BlockingWatermelon:
                    // Zero own speed means Update shifts the sprite by the full ground speed. The
                    // 0.08 s timer then hands control back to Running through DefaultFinish.
                    data.movingSpeed = 0.0f;
                    data.currentColor = Color.Aquamarine;
                    data.stateStep = 0.08f;
                    data.resetFrame = true;
                    break;

                case BoyState.Hit:
                    data.movingSpeed = 0.0f;
                    data.currentColor = Color.OrangeRed;
                    // Base duration only. DefaultAttackHit scales it by the attack strength.
                    data.stateStep = 0.25f;
                    data.resetFrame = true;
                    break;

                case BoyState.Eating:
                    data.currentColor = Color.Pink;
                    data.stateStep = 0.4f;
                    break;

                case BoyState.Dizzy:
                    data.movingSpeed = 0.0f;
                    data.currentColor = Color.Goldenrod;
                    data.stateStep = 2.3f;
                    data.finishHandler = DizzyFinish;
                    data.resetFrame = true;
                    break;

                case BoyState.Dying:
                    data.movingSpeed = 0.0f;
                    data.currentColor = Color.Red;
                    data.stateStep = 2.0f;
                    data.finishHandler = DyingFinish;
                    data.resetFrame = true;
                    break;
            }

            // Indexer assignment, so calling this again for a state replaces its entry instead of
            // throwing.
            stateLookup[state] = data;
        }

        public void LoadContent(Game game)
        {
            base.LoadContent(game, "BoySheet");
            SetAnimation(currentState.ToString());
        }

        public override void Update(float dt)
        {
            if (currentState == BoyState.RunningRaccoon || currentState == BoyState.RunningRaccoonDown)
            {
                // Raccoon speed integrates buttonReleaseCount, so tapping changes acceleration,
                // not speed. Example: right after RaccoonTail, speed is 45 and the count is -15,
                // so the speed falls by 15 per second until taps make the count positive. There is
                // an upper cap of 60 but no lower bound.
                raccoonSpeed += buttonReleaseCount * dt;
                if (raccoonSpeed > 60.0f) raccoonSpeed = 60.0f;
                currentStateData.movingSpeed = raccoonSpeed;
            }
            
            // Only bicycle and spicy have positive acceleration. The speed grows on the copy for
            // as long as the state lasts.
            if (currentStateData.movingAcceleration > 0)
            {
                currentStateData.movingSpeed += currentStateData.movingAcceleration * dt;
            }

            // Net horizontal movement is the ground speed minus the Boy's own speed, so a Boy
            // whose speed matches GroundSpeed stays in place on screen.
            MoveX((backgroundManager.GroundSpeed - currentStateData.movingSpeed) * dt);
            base.Update(dt);

            // The && short-circuit decrements only a running timer. The handler fires once, on the
            // frame the timer crosses below zero.
            if (stateStep > 0.0f && ((stateStep -= dt) < 0.0f))
            {
                // Calls the delegate in the copy taken at the last ChangeState, so handlers added
                // by RaccoonTail apply only to states entered afterwards. With them added, a
                // finished Blocking runs DefaultFinish (to Running) and then
                // RunningRaccoonDownFinish (to RunningRaccoon).
                currentStateData.finishHandler();
            }

            if (currentSpecialState == BoySpecialState.Cat || currentSpecialState == BoySpecialState.Octopus)
            {
                // The item is pinned to the Boy's position every frame, and the camera zooms on a
                // point 15 units into it.
                specialItem.SetXY(position.X-2, position.Y-20);
                specialItem.Update(dt);
                
                worldManager.ZoomTo(specialItem.position + new Vector2(15.0f, 15.0f), 80);

                // After 3.5 s for Cat or 5 s for Octopus, the item switches to its exit phase.
                if ((specialStep -= dt) < 0.0f)
                {
                    if (currentSpecialState == BoySpecialState.Cat)
                    {
                        ChangeSpecialState(BoySpecialState.CatOff);
                    }
                    else if (currentSpecialState == BoySpecialState.Octopus)
                    {
                        ChangeSpecialState(BoySpecialState.OctopusOff);
                    }
                    
                }
            }
            else if (currentSpecialState == BoySpecialState.CatOff || currentSpecialState == BoySpecialState.OctopusOff)
            {
                // In the exit phase the item drifts 50 units per second on both axes for the 1
                // second set in ChangeSpecialState, then Normal drops it.
                specialItem.MoveXY(dt * 50.0f, dt * 50.0f);
                specialItem.Update(dt);
                if ((specialStep -= dt) < 0.0f)
                {
                    ChangeSpecialState(BoySpecialState.Normal);
                }
            }

            if (shootCooldown > 0) shootCooldown -= dt;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            // Drawn in every non-Normal special state, so the item stays visible while it drifts
            // away.
            if (currentSpecialState != BoySpecialState.Normal) specialItem.Draw(spriteBatch);
        }

        public void BlockItem(ThrowingItem item)
        {
            // These powered-up states absorb any item: the world blocks it regardless of type.
            if (currentState == BoyState.RunningFat || currentState == BoyState.RunningBicycle || currentState == BoyState.RunningHelmet || currentState == BoyState.RunningRaccoonDown)
            {
                worldManager.BlockItem(item);
            }
            else if (currentState == BoyState.Blocking || currentState == BoyState.BlockingWatermelon)
            {
                // In a blocking state the item's own block callback decides the outcome, for
                // example BallBlock or DogBlock.
                item.BlockBoy(item);
            }
        }

        public void HitItem(ThrowingItem item)
        {
            // Blocking is tried first so a shielding state can consume the item. The hit applies
            // only if the item is still neither blocked nor removed and the Boy is not dizzy or
            // dying.
            BlockItem(item);
            if (!item.isBlocked && !item.isRemoved && currentState != BoyState.Dizzy && currentState != BoyState.Dying)
            {
                item.HitBoy(item);
            }
        }

        /// <summary>
        /// Priority order: duck while in raccoon mode, else shoot a seed if one is ready, else
        /// refresh a running watermelon block, else start a plain block unless already ducking.
        /// </summary>
        public void Block()
        {
            if (currentState == BoyState.RunningRaccoon)
            {
                ChangeState(BoyState.RunningRaccoonDown);
            }
            else if (shootCount > 0 && shootCooldown <= 0.0f)
            {
                // ChangeState can refuse, for example during Hit or Dizzy. The seed and the 0.5 s
                // cooldown are spent only when it succeeds.
                if (ChangeState(BoyState.BlockingWatermelon))
                {
                    shootCooldown += 0.5f;
                    shootCount--;
                    worldManager.OtherText("W.SEEDS", shootCount, 5, Color.Violet);
                    worldManager.ShootSeed();
                }
            }
            else if (currentState == BoyState.BlockingWatermelon)
            {
                // Re-entering the same state restarts its 0.08 s timer, keeping the watermelon
                // block up without firing.
                ChangeState(BoyState.BlockingWatermelon);
            }
            else if(currentState != BoyState.RunningRaccoonDown)
            {
                ChangeState(BoyState.Blocking);
            }
        }
        
        public void RaccoonTail()
        {
            // Chains the raccoon handler onto every timed state except the raccoon pair and Dying.
            // Whatever the Boy does, he ends up back in RunningRaccoon. Each entry is written back
            // because the struct was modified as a copy.
            foreach (BoyState state in Enum.GetValues(typeof(BoyState)))
            {
                if (state != BoyState.RunningRaccoon &&
                    state != BoyState.RunningRaccoonDown &&
                    state != BoyState.Dying)
                {
                    BoyStateData data = stateLookup[state];
                    data.finishHandler += RunningRaccoonDownFinish;
                    stateLookup[state] = data;
                }
            }

            raccoonSpeed = RunningSpeed;
            // Starting below zero means the first 15 taps only slow the speed's decline before it
            // begins to rise.
            buttonReleaseCount = -15;
            ChangeState(BoyState.RunningRaccoon);
            worldManager.BigText("boy", "RAPIDLY TAP\nTHE BUTTON!", Color.OrangeRed);
        }
        
        public void RaccoonTailStop()
        {
            foreach (BoyState state in Enum.GetValues(typeof(BoyState)))
            {
                if (state != BoyState.RunningRaccoon &&
                    state != BoyState.RunningRaccoonDown && 
                    state != BoyState.Dying)
                {
                    BoyStateData data = stateLookup[state];
                    // Removes exactly the handler added in RaccoonTail, so finish behaviour
                    // returns to the table defaults.
                    data.finishHandler -= RunningRaccoonDownFinish;
                    stateLookup[state] = data;
                }
            }
            
            buttonReleaseCount = 0;
            // Not forced, so this is refused while the Boy is Dying.
            ChangeState(BoyState.Running);
        }

        public void ButtonHold()
        {
        }

        public void ButtonRelease()
        {
            if (currentState == BoyState.RunningRaccoon || currentState == BoyState.RunningRaccoonDown)
            {
                // The cap of 50 limits raccoon acceleration to 50 per second.
                if (++buttonReleaseCount > 50) buttonReleaseCount = 50;
            }
        }

        public void InstantKill()
        {
            // The banner shows only if Dying was entered. The special state is cleared and health
            // is zeroed either way.
            if (ChangeState(BoyState.Dying))
            {
                worldManager.BigText("instantkill", "PUNISHMENT!\n-20000 HP", Color.Red);
            }
            ChangeSpecialState(BoySpecialState.Normal); 
            health = 0;
        }

        private bool ChangeState(BoyState newState)
        {
            return ChangeState(newState, false);
        }

        /// <summary>
        /// With force set, every rule below is skipped, as Reset does to leave Dying.
        /// </summary>
        private bool ChangeState(BoyState newState, bool force)
        {
            if (!force)
            {
                // Dying is final, and every unforced change is refused.
                if (currentState == BoyState.Dying)
                {
                    return false;
                }
                else if ((newState == BoyState.Blocking || newState == BoyState.BlockingWatermelon) && currentState == BoyState.Hit)
                {
                    return false;
                }
                else if (currentState == BoyState.Dizzy && (newState == BoyState.Blocking || newState == BoyState.Hit || newState == BoyState.BlockingWatermelon))
                {
                    return false;
                }
                else if ((currentState == BoyState.RunningFat || currentState == BoyState.RunningBicycle || currentState == BoyState.RunningHelmet) &&
                    (newState != BoyState.Running && newState != BoyState.Dying))
                {
                    return false;
                }
            }
            
            currentState = newState;
            // Copies a fresh table entry, discarding any speed built up in the previous state.
            currentStateData = stateLookup[currentState];

            stateStep = currentStateData.stateStep;
            currentColor = currentStateData.currentColor;

            // resetFrame decides whether the animation restarts from its first frame.
            SetAnimation(currentState.ToString(), currentStateData.resetFrame);

            timeStep = 0.0f;

            return true;
        }

        private bool ChangeSpecialState(BoySpecialState newState)
        {
            // Returns false for a repeat, which CatBlock and OctopusBlock use to block a second
            // item instead of restarting the effect.
            if (currentSpecialState == newState) return false;

            currentSpecialState = newState;

            switch (currentSpecialState)
            {
                case BoySpecialState.Normal:
                    // Drops the item and restores the default zoom, so Draw and Update stop
                    // touching it.
                    specialItem = null;
                    worldManager.ZoomReset();
                    break;
                
                case BoySpecialState.Cat:
                    specialItem = worldManager.NewSpecialItem(position, SpecialType.Cat);
                    specialStep = 3.5f;
                    worldManager.BigText("boy", "CATOVISION!!", Color.Goldenrod);
                    worldManager.BoyFocus();
                    break;

                case BoySpecialState.CatOff:
                    // Reached only from Cat through Update, where specialItem has been set.
                    specialItem.ChangeType(SpecialType.CatJump);
                    worldManager.ZoomReset();
                    specialStep = 1.0f;
                    break;

                case BoySpecialState.Octopus:
                    specialItem = worldManager.NewSpecialItem(position, SpecialType.Octopus);
                    specialStep = 5.0f;
                    worldManager.BigText("boy", "OCTOPUSFACE!", Color.Goldenrod);
                    worldManager.BoyFocus();
                    break;

                case BoySpecialState.OctopusOff:
                    specialItem.ChangeType(SpecialType.OctopusOff);
                    worldManager.ZoomReset();
                    specialStep = 1.0f;
                    break;
            }

            return true;
        }
        
        public bool IsDead()
        {
            return currentState == BoyState.Dying;
        }

        public void Reset()
        {
            base.Reset(startPosition);
            // Forced so a dead Boy can be revived. Special state and timers are set directly, not
            // through ChangeSpecialState.
            ChangeState(BoyState.Running, true);
            health = 100;
            currentSpecialState = BoySpecialState.Normal;
            specialStep = 0.0f;
            shootCount = 0;
        }

        public void DizzyFinish()
        {
            // Recovery from a knockout refills health and clears any Cat or Octopus effect.
            health = 100;
            ChangeState(BoyState.Running);
            ChangeSpecialState(BoySpecialState.Normal);
        }

        public void DyingFinish()
        {
            worldManager.BoyDyingFinish();
        }

        /// <summary>
        /// Holds the item taken by HelmetHit while the helmet lasts.
        /// </summary>
        private ThrowingItem tempItem = null;

        /// <summary>
        /// Also the finish for RunningSpicy, where tempItem is normally null and only the return to
        /// Running happens.
        /// </summary>
        public void RunningHelmetFinish()
        {
            if (tempItem != null)
            {
                // Clears the isRemoved flag, which HitItem checks, before giving the stored item
                // back to the world and blocking it.
                tempItem.isRemoved = false;
                worldManager.ItemAdd(tempItem);
                worldManager.BlockItem(tempItem);
                tempItem = null;
            }
            ChangeState(BoyState.Running);
        }

        public void RunningFatFinish()
        {
            health = 100;
            ChangeState(BoyState.Running);
        }

        public void DefaultFinish()
        {
            ChangeState(BoyState.Running);
        }

        public void RunningRaccoonDownFinish()
        {
            ChangeState(BoyState.RunningRaccoon);
        }

        /// <summary>
        /// Example: health 15 and attack 20 gives -5, which is below zero, so the Boy goes Dizzy.
        /// Health 50 and attack 20 gives 30, so he goes to Hit for 0.25 × 20 / 10 = 0.5 s.
        /// </summary>
        public void DefaultAttackHit(ThrowingItem item)
        {
            health -= item.attack;
            // A non-positive attack only changes health, with no state change and no world
            // notification.
            if (item.attack > 0)
            {
                if (health < 0)
                {
                    // If Dizzy is refused, for example while Dying, the banner is skipped but the
                    // item is still reported.
                    if (ChangeState(BoyState.Dizzy))
                    {
                        worldManager.BigText("boy", "KNOCKED OUT!", Color.Goldenrod);
                    }
                }
                else
                {
                    ChangeState(BoyState.Hit);
                    stateStep *= item.attack / 10.0f;
                }

                worldManager.HitItem(item);
            }
        }

        /// <summary>
        /// Healing subtracts attack, so heal items raise health through a negative value. Example:
        /// health 130 and attack -30 gives 160, above 150, so the Boy becomes RunningFat for 3 s.
        /// Otherwise he plays Eating for 0.4 s.
        /// </summary>
        public void DefaultHealHit(ThrowingItem item)
        {

            health -= item.attack;
            if (health > 150)
            {
                if (ChangeState(BoyState.RunningFat))
                {
                    worldManager.BigText("boy", "TOO FULL!!", Color.IndianRed);
                }
            }
            else
            {
                ChangeState(BoyState.Eating);
            }

            if (item.type == ItemType.Watermelon)
            {
                // Sets the count to 5 rather than adding, so a second watermelon does not stack
                // seeds.
                shootCount = 5;
                worldManager.SmallTextBoy("boy", "5 SEEDS TO SHOOT!!", Color.Honeydew);
                worldManager.OtherText("W.SEEDS", shootCount, 5, Color.Violet);
            }
            else if (item.type == ItemType.Hotpepper)
            {
                // Replaces Eating with the spicy speed-up. This is refused if the heal just made
                // the Boy fat.
                ChangeState(BoyState.RunningSpicy);
            }
            
            worldManager.HealItem(item);
        }

        public void BicycleHit(ThrowingItem item)
        {
            // Accepted only from states that allow it. Otherwise the bike is blocked like any
            // other item.
            if (ChangeState(BoyState.RunningBicycle))
            {
                worldManager.BigText("boy", "BIKE RIDE!!", Color.Goldenrod);
                worldManager.RemoveItem(item);
            }
            else
            {
                worldManager.BlockItem(item);
            }
        }
        
        public void HelmetHit(ThrowingItem item)
        {
            if (ChangeState(BoyState.RunningHelmet))
            {
                // The helmet item is kept and returned to the world when RunningHelmetFinish runs.
                tempItem = item;
                worldManager.RemoveItem(item);
            }
            else
            {
                worldManager.BlockItem(item);
            }
        }
       
        public void PresentHit(ThrowingItem item)
        {
            worldManager.DisplaySpecialPresent(item);
        }

        public void DefaultBlock(ThrowingItem item)
        {
            worldManager.BlockItem(item);
        }

        public void BallBlock(ThrowingItem item)
        {
            // Example: the first and second blocks set blockCount to 1 and 2 and roll the ball
            // along the ground at an extra speed equal to its throw speed minus ground speed. The
            // third block pushes the count past 2, and the world blocks the ball.
            if (++item.blockCount > 2)
            {
                worldManager.BlockItem(item);
            }
            else
            {
                item.isOnGround = true;
                item.aditionalGroundSpeed = item.throwingSpeed - backgroundManager.GroundSpeed;
            }
        }

        public void DogBlock(ThrowingItem item)
        {
            // The short-circuit counts a block only while the dog moves with positive speed. The
            // first such block reverses it, and the second blocks it through the world.
            if (item.throwingSpeed > 0 && ++item.blockCount > 1)
            {
                worldManager.BlockItem(item);
            }
            else
            {
                item.throwingSpeed = -Math.Abs(item.throwingSpeed);
            }
        }

        public void CatBlock(ThrowingItem item)
        {
            // A second cat during an active Cat effect is blocked. Otherwise the cat becomes the
            // special item and the thrown one is removed.
            if (!ChangeSpecialState(BoySpecialState.Cat))
            {
                worldManager.BlockItem(item);
            }
            else
            {
                worldManager.RemoveItem(item);
            }
        }

        public void CrabBlock(ThrowingItem item)
        {
            // Like the dog, but the crab is blocked on the third counted block. Before that it is
            // pushed 10 units and sent back at 80% of its speed.
            if (item.throwingSpeed > 0 && ++item.blockCount > 2)
            {
                worldManager.BlockItem(item);
            }
            else
            {
                item.MoveX(10);
                item.throwingSpeed = -Math.Abs(item.throwingSpeed) * 0.8F;
            }
        }

        public void OctopusBlock(ThrowingItem item)
        {
            // Same pattern as CatBlock, with the longer Octopus effect.
            if (!ChangeSpecialState(BoySpecialState.Octopus))
            {
                worldManager.BlockItem(item);
            }
            else
            {
                worldManager.RemoveItem(item);
            }
        }
    }
}
