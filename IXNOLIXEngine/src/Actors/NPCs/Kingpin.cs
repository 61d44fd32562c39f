/*
 * Shared behaviour for kingpin bosses: running to level exits, being caught, blocking thrown
 * weapons, and tumbling under their own physics. A catch goes from TryTakeImpact into CaughtState
 * and then WindedState. Entering WindedState calls the subclass hook KingpinWasDefeated, and its
 * update flashes the kingpin out once its dialogue is finished. Airborne and rolling states step
 * through DoPhysics, which moves vertically, then horizontally, and may switch state itself.
 * SetStateFromPhysics then chooses Landing, Rolling or Ballistic from ground contact and
 * horizontal speed. Rolling animation frames come from rotation256, which builds up from
 * horizontal velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Effects;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public abstract class Kingpin : MortalHost, IHaveAName , IHittable
    {
        /// <summary>
        /// Acts both as the amount of rotation256 per animation frame and as the fixed spin added
        /// each tick in forced-roll states. Adding exactly 1020 a tick therefore advances the
        /// rolling animation by one frame per tick.
        /// </summary>
        public const int Rotation256PerFrame = 1020;

        /// <summary>
        /// Set by TryTakeImpact to the first attacker that catches the kingpin. Once it is
        /// non-null, later hits never start another catch. Subclasses use it as the other party in
        /// the defeat dialogue when it is a Character.
        /// </summary>
        public Actor whoDefeatedMe;
        /// <summary>
        /// set to true when they exit at the end of a level
        /// </summary>
        public bool teleporting;
        /// <summary>
        /// set to the level frame when they have fled
        /// </summary>
        public int fledAt = -1;
        /// <summary>
        /// this is set when an interactive level start, to prevent them from being caught in them
        /// </summary>
        public bool canBeCaught = true;

        /// <summary>
        /// Frame counter value taken when the block state begins. The block update compares against
        /// it to end the block after half a second.
        /// </summary>
        int blockStartedAt;
        
        /// <summary>
        /// Horizontal packed velocities. DoPhysics copies them, together with velocityY, into a
        /// ThreeDVelocity for each physics step and writes the results back afterwards.
        /// </summary>
        public PackedVelocity velocityX;
        public PackedVelocity velocityZ;

        public string Name { get; set; }
      
        #region-------- Constructors --------

        protected Kingpin(AnimationSet animationSet) : base(animationSet){}
        protected Kingpin(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        #endregion
        #region-------- DoRegisterShadow --------

        /// <summary>
        /// Registers one shadow using the shared character shadow layers and bounds. It is spread
        /// across the animation set's physics X span and placed at the render position, offset by
        /// the current frame's shadow offset and mirrored by facing.
        /// </summary>
        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
        }
        #endregion
        #region-------- Methods --------
        /// <summary>
        /// activate escape mode
        /// </summary>
        public void FleeFromPlayers(UpdateContext updateContext)
        {
            // Delay given to the controller before the kingpin starts advancing on the exit.
            int minimum;

            if (updateContext.GameState.firstPlayerTeleportTime == -1)
            {
                //The player hasn't left yet, so let them stand still briefly.
                minimum = Frames.Seconds( 2.0);
            }
            else
            {
                //Give them a chance to get a few steps ahead of the player.
                minimum = (updateContext.GameState.firstPlayerTeleportTime - updateContext.GameState.lastKingpinEscapeTime).Clamp(
                    Frames.Seconds( 0.5), Frames.Seconds( 2.5));
            }

            // In Sewers3 the delay is capped at 1⅓ s, whichever branch above produced it.
            if (updateContext.GameState.currentLevelBehaviour is IXNOLIX.Engine.LevelBehaviours.Levels.Sewers3 && minimum > Frames.Seconds( 1 + 1.0 / 3.0))
                minimum = Frames.Seconds( 1 + 1.0 / 3.0);

            // The controller must be a TagAlongController, or the cast below throws
            // InvalidCastException.
            Position furthestExit = FindFurthestExit(updateContext);
            
            ((TagAlongController)controller).AdvanceTowardsAndSetGoal(updateContext, this,
                furthestExit, minimum);
            SetState<WalkingState>(updateContext, false);
        }


        /// <summary>
        /// Activate escape mode, but target the nearest always-available exit.
        /// </summary>
        public void FleeToNearestExit(UpdateContext updateContext)
        {
            // Unlike FleeFromPlayers, this sets the goal directly with no starting delay and heads
            // for the nearest exit instead of the furthest.
            var teleporterPosition = this.FindNearestExit( updateContext );

            ((TagAlongController)controller).SetGoal(updateContext, this, teleporterPosition);
            SetState<WalkingState>(updateContext, false);
        }

        #endregion
        #region-------- Private Methods --------

        Position FindFurthestExit( UpdateContext updateContext )
        {
            Position position;
            // If no teleporter target is found, the first FallbackPosition entry is used, so the
            // level must define at least one.
            if ( !NavigationHelpers.TryGetFurthestTeleporterNavigationTarget( updateContext, this.position, out position))
                position = updateContext.GameState.currentLevel.positions [Symbols.FallbackPosition][0].position;

            return position;
        }


        Position FindNearestExit( UpdateContext updateContext )
        {
            // On RiverCityHighRooftop the nearest-exit search is skipped and a fixed, named
            // teleporter is always the target.
            if ( updateContext.GameState.currentLevelBehaviour is IXNOLIX.Engine.LevelBehaviours.Levels.RiverCityHighRooftop )
                return NavigationHelpers.GetTeleporterNavigationTarget( updateContext, "levels\\rchs-air-vents" );
            
            Position position;
            if ( !NavigationHelpers.TryGetNearestTeleporterNavigationTarget( updateContext, this.position, out position))
                position = updateContext.GameState.currentLevel.positions [Symbols.FallbackPosition][0].position;

            return position;
        }
        #endregion
        
        #region-------- NORMAL State Timelines --------

        // ReSharper disable InconsistentNaming

        void State_JumpFalling_BeginState(UpdateContext updateContext, State previousState)
        {
            // Jump-falling and plain falling both show the JumpUp animation, and running reuses
            // Walk.
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        void State_Running_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Walk), updateContext);
        }
        
        #endregion
        #region-------- Falling State Timelines --------

        void State_Falling_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        // ReSharper restore InconsistentNaming
        #endregion
        #region-------- Talking State Timelines --------

        void State_Talking_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        #endregion
        #region-------- Winded State Timelines --------

        // ReSharper disable InconsistentNaming

        void State_Winded_BeginState(UpdateContext updateContext, State previousState)
        {
            // The defeat hook runs once, when the winded state begins. Each subclass uses it to
            // set its story flag and queue the caught dialogue.
            SetAnimation(new TagSet(Symbols.Winded), updateContext);
            KingpinWasDefeated(updateContext);
        }

        void State_Winded_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);

            // The kingpin leaves the level only after the dialogue cued on defeat has finished.
            // Until then it just settles onto the ground.
            if (LevelBehaviour.FinishedMyDialogue(this, updateContext))
                FlashOut(updateContext);
        }

        // ReSharper restore InconsistentNaming

        protected abstract void KingpinWasDefeated(UpdateContext updateContext);

        #endregion
        #region-------- Caught State Timelines --------

        // ReSharper disable InconsistentNaming

        void State_Caught_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Caught), updateContext);
        }

        void State_Caught_Update(UpdateContext updateContext)
        {
            // Caught always hands over to Winded once the caught animation completes, and that is
            // what triggers the defeat hook.
            if (currentAnimation.Done)
                SetState<WindedState>(updateContext, false);
        }

        // ReSharper restore InconsistentNaming

        protected class WindedState : State{}

        protected class CaughtState : State{}

        #endregion
        #region-------- Block State Timelines --------

        // ReSharper disable InconsistentNaming

        void State_Block_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Block), updateContext);
            // The start frame is recorded so that the update below returns to IdleState after 0.5
            // s.
            blockStartedAt = updateContext.GameState.frameCounter;
        }

        void State_Block_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);

            if (updateContext.TimeElapsed(blockStartedAt, Frames.Seconds( 0.5)))
                SetState<IdleState>(updateContext, false);
        }

        // ReSharper restore InconsistentNaming

        protected class BlockState : State{}

        #endregion

        #region-------- IHittable --------

         /// <summary>
        /// gets whether a character is an enemy
        /// </summary>
        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Kingpins are only targetable while the story's tag-along is one of the three
            // kingpins.
            TagAlong tagAlong = updateContext.GameState.storyProgress.tagAlong;

            Character character = actor as Character;

            // True only for a Character on Team.Good, while the kingpin is not talking, winded or
            // caught. An actor that is not a Character makes the result false.
            return character != null && character.team == Team.Good && !(CurrentState is TalkingState) && 
                !(CurrentState is WindedState) && !(CurrentState is CaughtState) && (tagAlong == TagAlong.KingpinIvan || tagAlong == TagAlong.KingpinRocko || tagAlong == TagAlong.KingpinTex);
        }

        public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers,
            TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // A weapon that is not being held, such as a loose or thrown one, is always blocked. A
            // held weapon falls through to the catch logic like any other attacker.
            var weapon = attacker as Weapon;
            if (weapon != null && !weapon.IsHeld)
            {
                //Turn to face the attacker, if not already facing it
                if (!NavigationHelpers.IsFacing(this, attacker))
                    facingLeft = !facingLeft;

                BlockAndSpark(updateContext, attackMask, attacker);
                return false;					//Weapon-initiated impact is always rejected. 
            }
           
            //Catch mode
            if (canBeCaught && whoDefeatedMe == null)
            {
                if (NavigationHelpers.IsFacing(this, attacker))
                    facingLeft = !facingLeft;

                redFlashFrames = (byte)Frames.Seconds( 4.0/60.0);

                SetState<CaughtState>(updateContext, false);
                whoDefeatedMe = attacker;
                ((TagAlongController)controller).GetNavigator().Reset(updateContext, this);

                
            }

            // Every hit that is not an unheld weapon returns true, even when no catch happens
            // because the kingpin was already caught or catching is disabled.
            return true;	//All physical attacks create an interaction.
        }

        void BlockAndSpark(UpdateContext updateContext, TransformedMaskData attackMask, Actor attacker)
        {
            // The spark goes at the leading edge of the attack mask, at its vertical middle. For
            // example, with bounds Left 10, Right 20, Top 4 and Bottom 10, an attacker facing
            // right gives x 19 (Right minus one, the last column inside) and y 7.
            Rectangle attackBounds = attackMask.Bounds;
            int x = attacker.facingLeft ? attackBounds.Left : attackBounds.Right - 1;
            int y = (attackBounds.Top + attackBounds.Bottom) / 2;

            // Both coordinates are made relative to the kingpin's world-zero point, because the
            // spark is created with offsets from this actor.
            Point posZero = position.ToWorldZero;

            BlockSpark spark = BlockSpark.Create(updateContext, this, x - posZero.X, y - posZero.Y);
            updateContext.Spawn(spark);
            updateContext.PlayCueWorld(CueName.BlockSound, this);
            SetState<BlockState>(updateContext, false);
        }      
       

        #endregion

        #region-------- PHYSICS State Timelines --------

        public void PhysicsUpdate(UpdateContext updateContext)
        {
            // The comparison is on the exact type, so only the plain State triggers this.
            // Subclasses such as IdleState or any PhysicsState do not.
            if (CurrentState.GetType() == typeof(State))
                SetStateFromPhysics(updateContext);
        }

        void State_Physics_Update(UpdateContext updateContext)
        {
            // A true result means DoPhysics has already landed the kingpin and switched state, so
            // nothing further should run this tick.
            if (DoPhysics(updateContext, false))
                return;

            SetStateFromPhysics(updateContext);
        }

        #endregion

        #region-------- StoryBallistic State Timelines --------

        void State_StoryBallistic_Update(UpdateContext updateContext)
        {
            // Story ballistics use the state's gravity and spin with horizontal velocity. Unlike
            // the normal ballistic update, it never calls SetStateFromPhysics, so a bouncing
            // landing here does not move to Landing or Rolling by itself.
            StoryBallisticState state = (StoryBallisticState)CurrentState;

            //Bail out on this update? (Hit something)
            if (DoPhysics(updateContext, false, state.GravityUp, state.GravityDown))
                return;

            UpdateRollingFrame(velocityX.Velocity256);
        }
        #endregion
        #region-------- Ballistic State Timelines --------

        void State_Ballistic_BeginState(UpdateContext updateContext, State previousState)
        {
            
        }

        void State_Ballistic_Update(UpdateContext updateContext)
        {
            // Each concrete ballistic subclass supplies the gravity, bounce and forced-roll
            // settings used below. With ForceRoll set, each tick adds exactly one frame's worth of
            // rotation.
            BallisticState state = (BallisticState) CurrentState;

            //Bail out on this update? (Hit something)
            if (DoPhysics(updateContext, false, state.GravityUp, state.GravityDown))
                return;

            // Forced-roll states spin at a fixed rate instead of with horizontal velocity.
            UpdateRollingFrame(!state.ForceRoll ? velocityX.Velocity256 : Rotation256PerFrame);

            SetStateFromPhysics(updateContext);
        }

        void State_Ballistic_EndState(UpdateContext updateContext, State nextState)
        {
            
        }

        void State_BallisticCannonballVictim_BeginState(UpdateContext updateContext, State previousState)
        {
            // Runs the shared ballistic entry step first, then swaps to the rolling animation that
            // the forced roll spins through.
            State_Ballistic_BeginState(updateContext, previousState);

            SetAnimation(new TagSet(Symbols.Rolling), updateContext);
        }

        #endregion
        #region-------- Flying State Timelines --------

        void State_Flying_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Rolling), updateContext);
        }

        protected void State_Flying_Update(UpdateContext updateContext)
        {
            FlyingTick(updateContext);
        }

        void State_Flying_EndState(UpdateContext updateContext, State nextState)
        {
            
        }

        /// <summary>
        /// The two gravity parameters are not passed on: DoPhysics runs with its default gravity
        /// and with vertical motion locked.
        /// </summary>
        protected void FlyingTick(UpdateContext updateContext, int gravity256Up = -51, int gravity256Down = -51)
        {
            if (DoPhysics(updateContext, true))
                return;

            // Example: a horizontal velocity of −150 has magnitude 150, which is below 200, so
            // flight ends and the kingpin becomes ballistic. SetStateFromPhysics may still
            // override that to Landing or Rolling if it is on the ground.
            if (Math.Abs(velocityX.Velocity256) < 200)
                SetState<BallisticState>(updateContext, false);

            SetStateFromPhysics(updateContext);
        }

        #endregion
        #region-------- Rolling State Timelines --------
        
        void State_Rolling_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Rolling), updateContext);
            // Adding zero only lines the frame up with the stored rotation, so rolling resumes at
            // its current angle instead of jumping to another frame.
            UpdateRollingFrame(0);
        }

        void State_Rolling_Update(UpdateContext updateContext)
        {
            if (DoPhysics(updateContext, false))
                return;

            UpdateRollingFrame(velocityX.Velocity256);

            SetStateFromPhysics(updateContext);
        }

        public void UpdateRollingFrame(int velocityX256ToAdd)
        {
            int frameVelocity = Rotation256PerFrame;

            // Positive velocities advance the frame and negative ones reverse it.
            rotation256 += velocityX256ToAdd;

            // The tick and frame are written directly, so the shown frame depends only on the
            // accumulated rotation.
            currentAnimation.tick = 1;

            int frame = rotation256 / frameVelocity;
            int count = currentAnimation.animation.FrameCount;
            // The double modulo keeps the index in range for negative rotation. With 4 frames,
            // rotation256 −1020 gives frame −1, and ((−1 % 4) + 4) % 4 = 3. The animation must
            // have at least one frame, because modulo by zero throws.
            currentAnimation.frame = (((frame % count) + count) % count);
        }
        #endregion
        /// <summary>
        /// In this class it is only ever added to, so the rolling angle carries over between
        /// rolling and ballistic states.
        /// </summary>
        protected int rotation256;
        #region-------- Misc. --------

        public bool DoPhysics(UpdateContext updateContext, bool lockVertical, int gravityUp256 = -51, int gravityDown256 = -51)
        {
            CharacterPhysicsInfo characterInfo = new CharacterPhysicsInfo(animationSet, this);

            ThreeDVelocity threeDVelocity = new ThreeDVelocity { X = velocityX, Y = velocityY, Z = velocityZ };

            // Ground contact is passed in by reference, and the vertical step's result becomes the
            // new OnGround.
            bool fallOffEdge = OnGround;
            MotionResult motionVertical = Motion.PhysicsStepVertical(ref characterInfo, ref position, ref threeDVelocity, 
                ref fallOffEdge, 153, gravityUp256, gravityDown256, lockVertical, updateContext.physics, updateContext.GameState.currentLevel.isAPitLevel);
            OnGround = fallOffEdge;

            velocityX = threeDVelocity.X;
            velocityY = threeDVelocity.Y;
            velocityZ = threeDVelocity.Z;

            // Only a ballistic state that cannot bounce stops dead on landing. All three
            // velocities are zeroed, the kingpin is grounded and switched to LandingState, and
            // true is returned so the caller skips the rest of its update. Bouncing states carry
            // on.
            if ((motionVertical == MotionResult.HitGround) && (CurrentState as BallisticState != null && ((BallisticState) CurrentState).CanBounce == false)) 
            {
                velocityX = new PackedVelocity();
                velocityY = new PackedVelocity();
                velocityZ = new PackedVelocity();

                OnGround = true;

                SetState<LandingState>(updateContext, false);
                return true;
            }
            else if (motionVertical == MotionResult.HitBottomOfPit)
            {
                return false;
            }

            MotionResult motionHorizontal = Motion.PhysicsStepHorizontal(ref characterInfo, ref position, ref threeDVelocity, 
                OnGround, 153, 100, updateContext.physics);

            velocityX = threeDVelocity.X;
            velocityY = threeDVelocity.Y;
            velocityZ = threeDVelocity.Z;

            // Hitting a wall while flying turns the flight into a ballistic fall. In every other
            // case the method returns false.
            if (motionHorizontal == MotionResult.HitWall && CurrentState is FlyingState)
                SetState<BallisticState>(updateContext, false);

            return false;
        }
        public void SetStateFromPhysics(UpdateContext updateContext)
        {
            // On the ground, zero horizontal velocity means Landing and any sideways speed means
            // Rolling.
            if (OnGround)
            {
                if (velocityX.Velocity256 == 0)
                    SetState<LandingState>(updateContext, false);
                else
                    SetState<RollingState>(updateContext, false);

                return;
            }

            // In the air, an existing flying or ballistic state (including every ballistic
            // subclass) is kept. Anything else becomes a plain BallisticState.
            if (!(CurrentState is FlyingState) && !(CurrentState is BallisticState))
                SetState<BallisticState>(updateContext, false);
        }

        public class PhysicsState : State { }

        public class BallisticState : PhysicsState
        {
            /// <summary>
            /// The defaults are equal gravity of −51 going up and coming down, bouncing on landing,
            /// rolling with velocity, and not self-initiated.
            /// </summary>
            public virtual int GravityUp { get { return -51; } }
            public virtual int GravityDown { get { return -51; } }

            public virtual bool CanBounce { get { return true; } }

            public virtual bool ForceRoll { get { return false; } }										//Whether to simplify the hit to the forced-roll version.

            public virtual bool SelfInitiated { get { return false; } }
        }

        public class StoryBallisticState : BallisticState { }
        public class BallisticNoBounceForceRollState : BallisticState
        {
            /// <summary>
            /// Double the default downward gravity, and no bounce, so DoPhysics lands it on first
            /// contact with the ground.
            /// </summary>
            public override int GravityDown { get { return -102; } }
            public override bool CanBounce { get { return false; } }
            public override bool ForceRoll { get { return true; } }
        }

        public class BallisticBarrelRollState : BallisticNoBounceForceRollState
        {
            /// <summary>
            /// Same physics as its parent. Only the SelfInitiated flag differs.
            /// </summary>
            public override bool SelfInitiated { get { return true; } }
        }

        public class BallisticCannonballVictimState : BallisticState
        {
            /// <summary>
            /// A third of the default downward pull, so the victim falls slowly while spinning at
            /// the forced rate.
            /// </summary>
            public override int GravityDown { get { return -17; } }
            public override bool ForceRoll { get { return true; } }
            public override bool CanBounce { get { return true; } }
        }

        public class BallisticNoBounceCannonballVictimState : BallisticCannonballVictimState
        {
            /// <summary>
            /// Keeps the slow forced spin but lands on first contact with the ground instead of
            /// bouncing.
            /// </summary>
            public override bool CanBounce { get { return false; } }
        }

        /// <summary>
        /// Flying uses the same physics step as the other states but locks vertical motion, and it
        /// is the only state that a wall hit converts to ballistic.
        /// </summary>
        public class FlyingState : PhysicsState, ICantRespondToOutsideInput { }
        
        public class RollingState : PhysicsState { }

        // ReSharper restore InconsistentNaming
        #endregion
    }
}
