using System;
using System.Collections.Generic;
using System.Linq;

using Common;

using fwd.rollback;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Navigation;

using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels.Versus;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Ambulator : Actor
    {
        /// <summary>
        /// The total number of frames it takes for the teleport effect to run, plus some buffer
        /// </summary>
        public const int TeleportOnFrame = 17;
        /// <summary>
        /// Maximum height a jump can reach
        /// </summary>
        public const byte MaxJumpHeight = 60;
        /// <summary>
        /// non-Fraction version for precision
        /// </summary>
        public const int JumpStartVelocity256 = 1189;
        /// <summary>
        /// How high you have to jump before it starts switching to a falling animation
        /// Should be less than MaxJumpHeight, of course
        /// </summary>
        private const int JumpThresholdHeight = 30;
        /// <summary>
        /// Velocity in 1/256 pixel per frame, below which releasing Jump ends the rise.
        /// </summary>
        protected const int JumpThresholdVelocity256 = 841;

        public const int TimeToTopOfJump = 25;

        public const int TimeForJumpFall = 17;

        public IController controller;

        public Team team;

        /// <summary>
        /// input state last frame
        /// </summary>
        public InputState lastInput;

        public static readonly CharacterMoveRate DefaultCharacterMoveRate = new CharacterMoveRate()
        {
            walkSpeedX = new Fraction(3, 2),
            walkSpeedZ = new Fraction(2, 3),
            runSpeedX = new Fraction(5, 2),
            runSpeedZ = new Fraction(1, 2)
        };

        /// <summary>
        /// If > 0, this actor is in a teleport fade-out.
        /// </summary>
        public byte teleportTimer;

        /// <summary>
        /// Is this Ambulator a hologram (no movement in constant teleport loop)?
        /// </summary>
        public bool neverLeftTeleport;

        /// <summary>
        /// Will be true if this character walked in the last frame.
        /// Controls in part whether they walk or run when movement is applied.
        /// </summary>
        public bool didWalk;
        /// <summary>
        /// Will be true if this character ran in the last frame.
        /// Controls in part whether they walk or run when movement is applied.
        /// </summary>
        public bool didRun;

        protected sbyte runPendingTimer;
        /// <summary>
        /// The run-direction button.
        /// </summary>
        protected PlayerButton runDirection;

        /// <summary>
        /// When running into the ropes, we want to run in the opposite x motion rather than bail and go to idle state.
        /// </summary>
        public bool runXReversed;
        public bool jumpToRun;
        /// <summary>
        /// When cancelling the climb, don't grab again until you return to a general state.
        /// </summary>
        protected bool climbCancelled;

        /// <summary>
        /// Positive is upward, in 1/256 pixel per frame.
        /// </summary>
        public PackedVelocity velocityY;

        public byte suspendTimer;
        public bool suspendByStory;

        protected int walkFrameCounter;

        /// <summary>
        /// Should we play an walking backward animation when it looks like they are going backwards?
        /// When walkBackwards is true the facing is not changed by input.
        /// </summary>
        public bool walkBackwards;

        /// <summary>
        /// Code can set this to indicate that the current jump is a player input jump, not some forced jump from some other action.
        /// Controls fall gravity.
        /// </summary>
        public bool didUserJump;

        protected bool didDoubleJump;

        public Point movement;
        /// <summary>
        /// Counts the first few frames of a jump, during which directional input for the jump is picked up.
        /// </summary>
        protected byte jumpTakeInputTimer;
        /// <summary>
        /// Set when the jump button went down; consumed when a jump is taken.
        /// </summary>
        protected bool pendingJumpButton;
        /// <summary>
        /// When running is interrupted, we want to be permenantly slow until the next run. So, we set this flag
        /// </summary>
        private bool cancelRunFromJump;
        public sbyte cpuPlayerIndex = -1;
        /// <summary>
        /// Used to figure out whether you fell a great distance and need to be placed in a land state.
        /// </summary>
        public int fallingFromY = -1;

        protected Ambulator(AnimationSet animationSet) : base(animationSet)
        {
        }

        protected Ambulator(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, false, false, false, false);
        }

        protected virtual void AfterInputBeforeStateUpdate(UpdateContext updateContext)
        {
        }

        public bool IsAlly
        {
            // A good-team actor that is not the player.
            get { return team == Team.Good && !IsPlayer; }
        }

        /// <summary>
        /// Subtypes can disable their ability to run with this property.
        /// </summary>
        public virtual bool CanRun
        {
            get { return true; }
        }
        public virtual bool CanJump
        {
            get { return true; }
        }
        public virtual bool CanClimb
        {
            get { return !climbCancelled; }
        }
        public virtual bool CanDoubleJump
        {
            get { return false; }
        }
        public virtual bool CanJumpForNavigation
        {
            get { return CanJump; }
        }

        /// <summary>
        /// How comfortable is the Ambulator with traveling 1) vertically, 2) horizontally and 3) to
        /// use challenging physics when navigating? These preferences should be considered in
        /// tandem with AABB navigation rules to determine which segments a Pathfinder will allow into
        /// its node queue.
        /// </summary>
        /// <returns></returns>
        public virtual MovePreference GetMovePreference()
        {
            return MovePreference.None;
        } 

        public int GetFadeLevel()
        {
            if (teleportTimer == 0)
                return 0;
            // The timer is mapped from 1..16 onto fade levels 1..5 and clamped, so a timer above
            // 16 still gives 5. Zero returns 0 earlier, which means no fade.
            return ((int)((float)teleportTimer).MapFrom(1f, 16f).MapTo(1f, 5f)).Clamp(1, 5);
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            int fadeLevel = GetFadeLevel();

            // BeginFade and EndFade share the same level and condition, so they are always paired
            // around the draw.
            if(fadeLevel > 0)
                drawContext.BeginFade(fadeLevel);
            
            base.Draw(drawContext, tag, sp);
            
            if(fadeLevel > 0)
                drawContext.EndFade(fadeLevel);
        }

        public override void Update(UpdateContext updateContext)
        {
            // READ INPUT FROM CONTROLLER OR STORY MODE CODE

            // Popup menu and multiplayer frame input
            var getInput = false;
            // Input priority is pop-up control, then story-mode control, then a hostile actor with
            // a CombatController, each taking defaultInput. Outside pop-ups and story mode the
            // controller is used, and with no controller there is no input.
            InputState defaultInput = 0;
            if (updateContext.GameState.currentLevelBehaviour.IsInPopUp() || updateContext.GameState.currentLevelBehaviour.IsInStoryMode(updateContext, controller, this))
            {
                if(updateContext.GameState.currentLevelBehaviour.PopUpControllerTick(updateContext, this, lastInput, out defaultInput))
                {
                    getInput = true;
                }
                else if(updateContext.GameState.currentLevelBehaviour.GetStoryModeControl(updateContext, controller, this, lastInput, out defaultInput))
                {
                    getInput = true;
                }
                else if (TeamHelpers.IsHostile(team))
                {
                    if (controller as CombatController != null)
                    {
                        getInput = true;
                    }
                }
            }
            else
            {
                // Outside pop-ups and story mode, a pop-up menu is dropped once it has finished
                // transitioning.
                if(updateContext.GameState.currentLevelBehaviour.popupMenu != null && !updateContext.GameState.currentLevelBehaviour.popupMenu.IsTransitioning)
                {
                    updateContext.GameState.currentLevelBehaviour.popupMenu = null;
                }
            }

            if(getInput)
                updateContext.input = new PlayerInput(lastInput, defaultInput);
            else if(controller != null)
                updateContext.input = new PlayerInput(lastInput, controller.Update(updateContext, this, lastInput));
            else
                updateContext.input = PlayerInput.None;

            // Stored before the state update so the next frame's WentDown compares against this
            // frame.
            lastInput = updateContext.input.current;
            if(updateContext.input.WentDown(PlayerButton.Jump))
            {
                // The press is latched until a jump or double jump consumes it, or until landing
                // clears it.
                pendingJumpButton = true;
            }
            
            AfterInputBeforeStateUpdate(updateContext);
            
            // The climb checks run after input is read and before base.Update, so a new climbing
            // state is the one updated this frame.
            if(CanClimb && 
                !(CurrentState is LandingState) && !(CurrentState is ClimbingState))
            {
                int fenceRootBase;
                int snapX;
                if (updateContext.input.IsDown(PlayerButton.Up) && TryGetClimbLedge(updateContext, out fenceRootBase, out snapX))
                {
                    // Climbing up starts only when the ledge top is at or above head height. The
                    // snap is applied before entering the climb so the box sits on the climbable.
                    if (fenceRootBase >= animationSet.physicsHeight + position.Y)
                    {
                        position.X += snapX;
                        SetState<ClimbingState>(updateContext);
                    }
                }

                // Climbing down is only tried when not falling, not in a jump, and when the ledge
                // is at or below the feet.
                if (velocityY.Velocity256 >= 0 && updateContext.input.IsDown(PlayerButton.Down) && TryGetClimbLedge(updateContext, out fenceRootBase, out snapX))
                {
                    if (fenceRootBase <= position.Y && !(CurrentState is JumpingState))
                    {
                        position.X += snapX;
                        SetState<ClimbDownState>(updateContext);
                    }
                }
            }

            base.Update(updateContext);
        }

        private void State_Wander_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        protected void State_Wander_Update(UpdateContext updateContext)
        {
            // Only docile-controlled actors wander; any other controller drops back to a general
            // state.
            if(!(controller is IXNOLIX.Engine.Actors.NPCs.DocileController))
            {
                ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }

            // Gravity is not applied while the incoming connection is a Character.
            if(!(IncomingConnection is Character))
            {
                MoveTryFallToGround(updateContext);
            }

            IXNOLIX.Engine.Actors.NPCs.DocileController docileController = (IXNOLIX.Engine.Actors.NPCs.DocileController)controller;

            // 20 * 6 gives a cycle of 120. On it, a new random goal is chosen and the actor walks.
            if (updateContext.DutyCycle(20 * 6))
            {
                docileController.SetRandomGoal(updateContext);
                SetState<WalkingState>(updateContext);
            }
        }

        protected void Remove(UpdateContext updateContext)
        {
            // Destroy comes before DismissCharms.
            updateContext.Destroy(this);
            DismissCharms(updateContext);
        }

        private void State_Flee_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Run), updateContext);
        }

        protected void State_Flee_Update(UpdateContext updateContext)
        {
            DocileController docileController = controller as DocileController;

            if(docileController == null)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }

            if(!(IncomingConnection is Character))
            {
                MoveTryFallToGround(updateContext);
            }

            if(MotionTryReplaceWithJump(updateContext))
            {
                return;
            }

            // Charms are dismissed once the fleeing actor is inside a teleporter.
            if(NavigationHelpers.IsInTeleporter(this, updateContext))
            {
                DismissCharms(updateContext);
            }

            docileController.ArriveAndTeleportGuaranteed(updateContext, this);
        }

        protected void State_Flee_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {

        }

        public class WanderState : StateProvider.State
        {
        }

        public class FleeState : StateProvider.State
        {
        }

        public class IdleState : StateProvider.State, ICanBeJumpedOn, IAiCanChangeFacing
        {
        }

        public class WalkingState : StateProvider.State, ICanBeJumpedOn, IAiCanChangeFacing
        {
        }

        /// <summary>
        /// Generic for any falling state, can always be jumped on.
        /// </summary>
        public class FallingState : StateProvider.State, ICanBeJumpedOn
        {
            public virtual int? CustomGravity
            {
                get { return null; }
            }
        }

        protected class PassiveFallingState : FallingState
        {
        }

        protected class JumpFallingState : FallingState
        {
        }

        public class LandingState : StateProvider.State, ICantRespondToOutsideInput, IAmLanding
        {
        }

        public class RunningState : StateProvider.State, ICanBeJumpedOn, IAiCanChangeFacing
        {
        }

        public class CrouchingState : StateProvider.State, ICantBeHit
        {
        }

        public class ClimbingState : StateProvider.State, IAmClimbing
        {
        }

        protected class ClimbUpState : StateProvider.State, IAmClimbing
        {
        }

        protected class ClimbDownState : StateProvider.State, IAmClimbing
        {
        }
        
        public class JumpingState : StateProvider.State, ICanBeJumpedOn
        {
        }

        public class RidingHelicopterState : StateProvider.State, Character.IDontMove, ICantRespondToOutsideInput, Character.ICastNoShadow
        {
        }
        
        public class RidingCloneTubeState : StateProvider.State, Character.IDontMove, ICantRespondToOutsideInput, Character.ICastNoShadow
        {
        }

        public class RidingCloneTubePreLaunchState : RidingCloneTubeState
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        protected void State_Idle_Update(UpdateContext updateContext)
        {
            if(!(IncomingConnection is Character))
            {
                MoveTryFallToGround(updateContext);
            }

            if(MotionTryReplaceWithJump(updateContext))
            {
                return;
            }

            GoToGeneralState(updateContext);
        }

        protected bool MotionTryReplaceWithJump(UpdateContext updateContext)
        {
            // Sets motion in the state to a jumping state if conditions warrant.
            // Does not handle mid-air double jump switching.
            if(CanJump && TryReplaceWithJump(updateContext))
            {
                return true;
            }

            // NOTE: Input polling
            Point inputMovement = updateContext.input.GetSimpleMovement();
            // Frames carrying a Walk trigger drive their own motion, so input movement is skipped.
            // Facing is still applied.
            if(CurrentFrame.triggers == null || !CurrentFrame.triggers.Contains(Symbols.Walk))
            {
                MoveHorizontalByInput(updateContext, inputMovement);
            }
            ApplyInputFacing(updateContext, inputMovement.X);

            return false;
        }

        /// <summary>
        /// Prevent this character from being able to run until they land,
        /// etc.
        /// </summary>
        public void ForceWalk()
        {
            didWalk = true;
            didRun = false;
            jumpToRun = false;
        }

        protected void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Walk), updateContext);
        }

        protected void State_Walking_Update(UpdateContext updateContext)
        {
            if(MotionTryReplaceWithJump(updateContext))
            {
                return;
            }

            GoToGeneralState(updateContext);
        }

        protected void State_Walking_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }

        protected void State_PassiveFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            fallingFromY = this.position.Y;
            
            movement = updateContext.input.GetSimpleMovement();
        }
        
        protected void State_Falling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            fallingFromY = this.position.Y;
            
            movement = updateContext.input.GetSimpleMovement();
            
            SetAnimation(new TagSet(Symbols.FreeFall), updateContext);
        }

        protected void State_Falling_Update(UpdateContext updateContext)
        {
            FallingState fallingState = CurrentState as FallingState;
            // Gravity is in 1/256 pixel per frame per frame. A state's CustomGravity wins;
            // otherwise a user jump falls at -102 and any other fall at -40.
            int gravity = ((fallingState != null && fallingState.CustomGravity != null) ? fallingState.CustomGravity.GetValueOrDefault() : (didUserJump ? -102 : -40));

            FallingTick(updateContext, gravity);
        }

        protected void FallingTick(UpdateContext updateContext, int gravity256)
        {
            Point inputMovement = updateContext.input.GetSimpleMovement();
            // Only a non-jump fall lets input steer every frame. A user jump keeps the movement
            // latched during the jump.
            if(!didUserJump)
            {
                // You can influence the fall direction when not in a user jump
                movement = inputMovement;
            }

            MoveHorizontalByInput(updateContext, movement);
            if (ApplyInputFacing(updateContext, inputMovement.X))
            {
                cancelRunFromJump = true;
            }
            if(MoveTryFallToGround(updateContext, gravity256))
            {
                didDoubleJump = false;

                // A landing state is used only when the fall was longer than the character's own
                // physics height. For example, with a height of 40, falling from Y 100 to Y 50
                // gives 100 > 90, so it plays the landing.
                if (fallingFromY > position.Y + animationSet.physicsHeight)
                {
                    SetState<LandingState>(updateContext);
                }
                else
                {
                    GoToGeneralState(updateContext);
                }
                // Reset so the next fall records its own starting height.
                fallingFromY = -1;
            }
        }

        protected void State_Falling_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }

        protected void State_JumpFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            fallingFromY = this.position.Y;
            
            // After a double jump the fall keeps the rolling animation.
            TagSet fallAnim = didDoubleJump ? new TagSet(Symbols.Rolling) : new TagSet(Symbols.FreeFall);
            SetAnimation(fallAnim, updateContext);
        }
        
        protected void State_JumpFalling_Update(UpdateContext updateContext)
        {
            // The double jump check comes first so a press while falling can start a new rise this
            // frame.
            if(TryReplaceWithDoubleJump(updateContext))
                return;
            
            State_Falling_Update(updateContext);
        }

        protected virtual void State_Landing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Land), updateContext);
            
            LandingSetups(updateContext);
        }
        
        protected void LandingSetups(UpdateContext updateContext)
        {
            // Clearing the latched press here stops a press made in the air, with no double jump
            // taken, from triggering a jump on the frame after landing.
            pendingJumpButton = false;
            
            didDoubleJump = false;

            if(cancelRunFromJump)
            {
                ForceWalk();
                cancelRunFromJump = false;
            }

            // A landing from a run keeps running only while the facing direction is still held.
            // Otherwise the character is forced to walk.
            if(didRun)
            {
                if(!updateContext.input.IsDown(facingLeft ? PlayerButton.Left : PlayerButton.Right))
                {
                    ForceWalk();
                    cancelRunFromJump = false;
                }
            }

            if(IXNOLIXGameState.debugGroundShakeOnLanding) updateContext.GroundThumpScreenShake();
        }

        protected void State_Landing_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);
            
            if(currentAnimation.DoneOnce)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        /// <summary>
        /// Prevent this character from being able to walk here forth
        /// </summary>
        public void ForceRun()
        {
            didRun = true;
            didWalk = false;
            jumpToRun = false;
        }

        protected void State_Running_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            didRun = true;

            // jumpToRun is true only when running resumes straight out of a landing.
            jumpToRun = previousState is LandingState;

            SetAnimation(new TagSet(Symbols.Run), updateContext);
        }

        protected void State_Running_Update(UpdateContext updateContext)
        {
            if(CanJump && TryReplaceWithJump(updateContext))
            {
                return;
            }

            {
                Point inputMovement = updateContext.input.GetSimpleMovement();
                if(!RunMotionTick(updateContext, ref inputMovement, true))
                    return;
                // Releasing direction or being suspended ends the run. Players get
                // runToIdleSlideStop, which is cleared below if the resulting state is not idle.
                if(inputMovement.X == 0 || Suspended)
                {
                    didRun = false;
                    if(IsPlayer)
                    {
                        ((PlayerController)controller).runToIdleSlideStop = true;
                    }
                }
                
                ApplyInputFacing(updateContext, inputMovement.X);
            }

            GoToGeneralState(updateContext);

            if (!(CurrentState is IdleState) && IsPlayer)
            {
                ((PlayerController)controller).runToIdleSlideStop = false;
            }
        }

        protected bool RunMotionTick(UpdateContext updateContext, ref Point motion, bool usesInput)
        {
            if(runXReversed)
            {
                motion.X = -motion.X;
            }

            if(CurrentFrame.triggers == null || !CurrentFrame.triggers.Contains(Symbols.Walk))
            {
                // allowWallSlide is false, so a run into a wall stops instead of sliding along it.
                bool didNotMoveHorizontally = MoveHorizontalByInput(updateContext, motion, false);

                Character character = this as Character;
                if (character != null && !didNotMoveHorizontally && motion.X != 0 && OnGround)
                {
                    // Runs into an eligible teleport, for a player or a non-player actor, skip the
                    // wall impact.
                    if (!character.IsPlayer || updateContext.GameState.TryGetEligibleTeleportForPlayer(character, updateContext) == null)
                    {
                        if (character.IsPlayer || updateContext.GameState.TryGetEligibleTeleportForAmbulator(character, updateContext) == null)
                        {
                            // The probe column sits one pixel past the leading edge of the physics
                            // box: startX - 1 when facing left, endX when facing right. It spans
                            // from the feet to the head.
                            int frontX = facingLeft ? position.X + animationSet.physicsStartX - 1 : position.X + animationSet.physicsEndX;

                            Actor collidingActor = updateContext.physics.FindTypedColliderInColumn<Actor>(frontX, position.Z, position.Y, position.Y + animationSet.physicsHeight, this);

                            IHittable hittable = collidingActor as IHittable;
                            if (hittable != null && hittable.IsTargetFor(this, updateContext))
                            {
                                //Play impact
                                var alphaMask = GetAlphaMask();

                                // A hittable target in front takes an impact from the runner's
                                // current frame triggers and alpha mask.
                                hittable.TryTakeImpact(updateContext, CurrentFrame.triggers, alphaMask, alphaMask, this, 1, true);
                            }

                            // Weapons in the way neither stop nor bounce the run.
                            if (collidingActor is Weapon)
                            {
                                return true;
                            }

                            // Bounce off of ropes
                            SteelCage steelCage = updateContext.GameState.currentLevelBehaviour as SteelCage;
                            // Bouncing off the ropes flips runXReversed, and RunMotionTick then
                            // negates X motion on every later tick until the character leaves the
                            // running state.
                            if (steelCage != null && steelCage.AmbulatorTryBounceOffRopes(updateContext, this))
                            {
                                runXReversed = !runXReversed;
                                return true;
                            }

                            character.SetLastHitBy(collidingActor);
                            character.SetState<Character.HitWallState>(updateContext);
                            // False tells State_Running_Update that the state is already
                            // HitWallState, so it must not go on to pick a general state.
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private void State_Crouching_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Land), updateContext);
        }

        private void State_Crouching_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);

            if(TryReplaceWithFall(updateContext)) { return; }

            if(currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        private void State_Climbing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ForceWalk();

            Point input = updateContext.input.GetSimpleMovement();

            CharacterPhysicsInfo playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            // The ground is probed one Z step further in, the same offset used for ledge
            // detection.
            int groundHeight = CharacterPhysics.GroundHeight(ref playerPhysicsInfo, updateContext.physics, position + new Position(0, 0, 1));
            if(groundHeight < animationSet.physicsHeight + position.Y && input.Y > 0)
            {
                SetAnimation(new TagSet(Symbols.ClimbDown), updateContext);
            }else
            {
                SetAnimation(new TagSet(Symbols.Climb), updateContext);
            }
        }

        private void State_Climbing_Update(UpdateContext updateContext)
        {
            if(updateContext.achievementTracker != null) updateContext.achievementTracker.RegisterOnAFenceThisFrame(GetPlayerIndex());

            Point input = updateContext.input.GetSimpleMovement();

            // NOTE: walkFrameCounter is used as a timer here to slow them down by clamping player input to zero except for every 2nd frame.
            int xSpeed = walkFrameCounter % 2 == 0 ? input.X : 0;
            int ySpeed = walkFrameCounter % 2 == 0 ? input.Y : 0;

            int fenceRootBase;
            int snapX;
            // A nonzero snap means the character has drifted off the climbable's X range, so the
            // climb ends.
            if (!TryGetClimbLedge(updateContext, out fenceRootBase, out snapX) || snapX != 0)
            {
                if(!TryReplaceWithFall(updateContext))
                {
                    GoToGeneralStateOnGround(updateContext);
                }
                return;
            }

            // Don't grab the ledge again until they return to a general state. This prevents it from
            // instantly trying to climb again the same frame it is cancelled.
            if(updateContext.input.WentDown(PlayerButton.Jump))
            {
                climbCancelled = true;
                TryReplaceWithFall(updateContext);
                return;
            }

            // We're at the top and we try and go up, so go to the ending state.
            if(ySpeed > 0 && fenceRootBase < animationSet.physicsHeight + position.Y && input.Y > 0)
            {
                SetState<ClimbUpState>(updateContext);
                return;
            }

            // Reset the climb animation when it is done while there is input.
            if(input != Point.Zero && currentAnimation.Done)
            {
                ResetAnimation(new TagSet(Symbols.Climb), updateContext);
            }

            ApplyInputFacing(updateContext, input.X);

            // When the player goes in a direction, reset the motion timer and advance the animation so that they move immediately.
            if(updateContext.input.WentDown(PlayerButton.Left) ||
               updateContext.input.WentDown(PlayerButton.Right) ||
               updateContext.input.WentDown(PlayerButton.Up) ||
               updateContext.input.WentDown(PlayerButton.Down))
            {
                walkFrameCounter = 0;
                currentAnimation.AdvanceFrame();
            }

            // Increment the climb state timer for walk purposes
            if(input.X != 0 || input.Y != 0)
            {
                walkFrameCounter ++;
            }else if(currentAnimation.tick == 0)
            {
                // Hold the frame when there is no movement.
                currentAnimation.tick = 0;
                if(currentAnimation.frame > 0)
                {
                    currentAnimation.frame --;
                }else
                {
                    currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
                }
            }else
            {
                currentAnimation.tick --;
            }

            MoveTryVertical(updateContext, ySpeed);

            if(!MoveTryHorizontal(updateContext, xSpeed, 0) && TryReplaceWithFall(updateContext) && !OnGround)
            {
                return;
            }

            // Reaching the ground while moving down leaves the climb.
            if(OnGround && input.Y < 0)
            {
                GoToGeneralStateOnGround(updateContext);
                return;
            }
        }

        private bool TryGetClimbLedge(UpdateContext updateContext, out int ledgeHeight, out int snapX)
        {
            snapX = 0;

            Region region = NavigationHelpers.GetFirstRegionBySymbol(position, updateContext, Symbols.Climb);
            if (region == null)
            {
                ledgeHeight = -1;
                return false;
            }

            MaskData mask = region.mask;

            int physicsStartX = position.X + animationSet.physicsStartX;
            int physicsEndX = position.X + animationSet.physicsEndX;

            int overlapStartX = System.Math.Max(physicsStartX, mask.StartX);
            int overlapEndX = System.Math.Min(physicsEndX, mask.EndX);

            // The box must overlap the mask by at least one pixel; touching edges do not count.
            if (overlapStartX >= overlapEndX)
            {
                ledgeHeight = -1;
                return false;
            }

            // allow snapping onto the climbable even if you're slightly off centered
            if (physicsStartX < mask.StartX)
            {
                snapX = mask.StartX - physicsStartX;
            }
            else if(physicsEndX > mask.EndX)
            {
                snapX = mask.EndX - physicsEndX;
            }

            // entirely on ledge or only need a little nudge?
            if(System.Math.Abs(snapX) > 6 || (updateContext.input.IsDown(PlayerButton.Left) && snapX > 0) || (updateContext.input.IsDown(PlayerButton.Right) && snapX < 0))
            {
                ledgeHeight = -1;
                return false;
            }

            // The ledge height is the ground over the overlap range one Z step further in,
            // searched between the feet and the head.
            ledgeHeight = updateContext.physics.GetGroundHeightInXRange(overlapStartX, overlapEndX, position.Z + 1, position.Y, position.Y + animationSet.physicsHeight, this);

            return true;
        }

        private void State_ClimbUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ForceWalk();

            SetAnimation(new TagSet(Symbols.ClimbUp), updateContext);
        }

        private void State_ClimbUp_Update(UpdateContext updateContext)
        {
            if(currentAnimation.Done)
            {
                // Manually bump the Ambulator forward on the Z-axis so they end up standing on top of the climbable.
                MoveTryHorizontal(updateContext, 0, 1);

                // Keep facing the same direction as they used to get up
                SetState<CrouchingState>(updateContext);
            }
        }

        private void State_ClimbDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ForceWalk();

            SetAnimation(new TagSet(Symbols.ClimbDown), updateContext);
        }

        private void State_ClimbDown_Update(UpdateContext updateContext)
        {
            if(currentAnimation.Done)
            {
                SetState<ClimbingState>(updateContext);
            }
        }

        private void State_RidingHelicopter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            Animation pose = animationSet[new TagSet(Symbols.Land, Symbols.OnGround, Symbols.HoldingNothing)];
            // The pose is set without restarting and held on its last frame for the whole ride.
            currentAnimation.SetWithoutRestart(pose);
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
        }

        private void State_RidingHelicopter_Update(UpdateContext updateContext)
        {
            
        }

        private void State_RidingCloneTubePreLaunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            Animation pose = animationSet[new TagSet(Symbols.Land, Symbols.OnGround, Symbols.HoldingNothing)];
            currentAnimation.SetWithoutRestart(pose);
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
        }

        private void State_RidingCloneTube_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            Animation pose = animationSet[new TagSet(Symbols.Stand, Symbols.OnGround, Symbols.HoldingNothing)];
            currentAnimation.SetWithoutRestart(pose);
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
        }

        private void State_RidingCloneTube_Update(UpdateContext updateContext)
        {

        }
        
        public bool OnGround
        {
            get; protected set;
        }

        public void RecalculateOnGround(UpdateContext updateContext)
        {
            var playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            OnGround = CharacterPhysics.OnGround(ref playerPhysicsInfo, updateContext.physics, position);
        }

        public int GroundHeight(WorldPhysics physics)
        {
            // On the ground the actor's own Y is the ground, which avoids a physics query.
            if (OnGround) return position.Y;
            return base.GroundHeight(physics);
        }

        /// <summary>
        /// Should be called by story mode / command mode code when they mess with
        /// the position of the character.
        /// </summary>
        /// <param name="updateContext"></param>
        public virtual void PositionWasSetExternally(UpdateContext updateContext, bool goToGeneralState = true)
        {
            // Clears the climb step counter and vertical velocity so a teleported actor neither
            // keeps falling speed nor an old climb phase.
            walkFrameCounter = 0;
            velocityY.Reset();
            RecalculateOnGround(updateContext);
            if(goToGeneralState)
            {
                GoToGeneralState(updateContext);
            }
        }

        public bool Suspended
        {
            get { return suspendTimer > 0 || suspendByStory; }
        }

        /// <summary>
        /// Returns the speed constants for this character.
        /// </summary>
        /// <returns></returns>
        public virtual CharacterMoveRate GetMoveRate()
        {
            return DefaultCharacterMoveRate;
        }

        /// <summary>
        /// Moves the actor by the input direction, using physics.
        /// Returns true if you moved, false if you hit something and stopped.
        /// Both nonzero for diagonal.
        /// </summary>
        /// <param name="updateContext"></param>
        /// <param name="movement"></param>
        /// <returns></returns>
        protected bool MoveHorizontalByInput(UpdateContext updateContext, Point movement, bool allowWallSlide = true)
        {
            // A suspended actor reports a successful move without moving and without touching
            // didWalk, didRun or walkFrameCounter.
            if(Suspended)
            {
                return true;
            }

            PlayerInput input = updateContext.input;
            int frameCount = updateContext.GameState.frameCounter;

            // Define move speed based on whether or not we're walking or running.
            int xS, zS;
            CharacterMoveRate moveRate = GetMoveRate();
            if(input.IsDown(PlayerButton.Back))
            {
                // Holding Back forces a fixed 1/4 speed on both axes, overriding walk and run
                // rates.
                xS = zS = MoveSpeed.GetMoveSpeedForFrame(frameCount, 1, 4);
            }else if (didRun)
            {
                xS = MoveSpeed.GetMoveSpeedForFrame(frameCount, moveRate.runSpeedX);
                zS = MoveSpeed.GetMoveSpeedForFrame(frameCount, moveRate.runSpeedZ);
            }else
            {
                xS = MoveSpeed.GetMoveSpeedForFrame(frameCount, moveRate.walkSpeedX);
                zS = MoveSpeed.GetMoveSpeedForFrame(frameCount, moveRate.walkSpeedZ);
            }

            bool didMove = true;
            if(movement.X != 0 || movement.Y != 0)
            {
                bool onGround = this.OnGround;
                // Wall sliding is allowed only when walking on the ground. Running or airborne
                // movement stops flat at walls.
                bool movingOver = !onGround || this.didRun ? false : allowWallSlide;
                CharacterPhysicsInfo playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
                didMove = CharacterPhysics.DoLemmingsMotion(ref playerPhysicsInfo, updateContext.physics, movement.X, movement.Y, movement.X * xS, movement.Y * zS, onGround, movingOver, ref position);
                RecalculateOnGround(updateContext);

                // didWalk and didRun are what GoToGeneralStateOnGround reads to choose walking,
                // running or idle.
                didWalk = !didRun;
            }else
            {
                // No input clears both flags, so the next general state becomes idle.
                didWalk = false;
                didRun = false;

                walkFrameCounter = 0;
            }

            return didMove;
        }

        protected bool ApplyInputFacing(UpdateContext updateContext, int motionX)
        {
            // Walking backwards keeps the facing fixed. Callers treat a true result as a turn.
            return walkBackwards == false && SetFacingFromMotion(motionX);
        }

        /// <summary>
        /// Move this player directly horizontally by the specified amount. They will climb any inclines, and if they are part way through 
        /// an incline at the end of the move (between ground positions), they will be left at the position in between.
        /// </summary>
        /// <returns>Returns true if successful, false if there was a wall in the way and they got stopped</returns>
        public bool MoveTryHorizontal(UpdateContext updateContext, int x, int z)
        {
            var playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            var hitWall = CharacterPhysics.TryMoveHorizontalDidHitWall(ref playerPhysicsInfo, updateContext.physics, x, z, currentAnimation.CurrentFrame.SnapToGround, ref position);

            RecalculateOnGround(updateContext);

            return !hitWall;
        }
        
        /// <summary>
        /// Moves the ambulator, with wall-sliding when they would normally stop.
        /// </summary>
        public void MoveHorizontalWallSlide(UpdateContext updateContext, int x, int z)
        {
            var playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            CharacterPhysics.DoLemmingsMotion(ref playerPhysicsInfo, updateContext.physics, System.Math.Sign(x), System.Math.Sign(z), x, z, currentAnimation.CurrentFrame.SnapToGround, true, ref position);
            RecalculateOnGround(updateContext);
        }

        /// <summary>
        /// Moves the actor vertically, adding gravity, doing the ground and ceiling collision tests
        /// and bringing the player's velocity y back to 0 if on ground.
        /// Returns true if actor hit the ground.
        /// </summary>
        /// <param name="updateContext"></param>
        /// <returns></returns>
        public bool MoveTryFallToGround(UpdateContext updateContext)
        {
            return MoveTryFallToGround(updateContext, didUserJump ? -102 : -40);
        }

        /// <summary>
        /// Same as MoveTryFallToGround, but let's you specify the gravity used. Useful 
        /// for heavy characters or timed jump attacks.
        /// </summary>
        /// <param name="updateContext"></param>
        /// <param name="gravity256"></param>
        /// <returns></returns>
        public bool MoveTryFallToGround(UpdateContext updateContext, int gravity256)
        {
            // While suspended, neither gravity nor the ground test runs, so the actor hangs in
            // place.
            if(Suspended)
            {
                return false;
            }

            CharacterPhysicsInfo playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);

            // While rising, the ground is not tested. The ceiling is tested only if the head
            // actually moved up, and on contact the head is placed just under the ceiling and the
            // velocity is zeroed.
            if(velocityY.Velocity256 > 0)
            {
                int heightBefore = position.Y + playerPhysicsInfo.height;

                position.Y = velocityY.Update(position.Y, gravity256);

                int heightAfter = position.Y + playerPhysicsInfo.height;

                if(heightAfter > heightBefore)
                {
                    int ceilingHeight = updateContext.physics.GetCeilingHeightInXRange(
                        position.X + playerPhysicsInfo.startX, position.X + playerPhysicsInfo.endX, position.Z, heightBefore, heightAfter, this);
                    if(ceilingHeight < heightAfter)
                    {
                        position.Y = ceilingHeight - playerPhysicsInfo.height;
                        velocityY.Reset();
                    }
                }
            }else
            {
                int groundHeight = CharacterPhysics.GroundHeight(ref playerPhysicsInfo, updateContext.physics, position);

                if(position.Y > groundHeight)
                {
                    position.Y = velocityY.Update(position.Y, gravity256);

                    // Overshooting the ground snaps Y onto it, so a fast fall never ends below the
                    // surface.
                    if(position.Y <= groundHeight)
                    {
                        position.Y = groundHeight;
                        velocityY.Reset();
                        didUserJump = false;

                        OnGround = true;
                        return true;
                    }
                }else
                {
                    velocityY.Reset();
                    didUserJump = false;

                    OnGround = true;
                    return true;
                }
            }

            // Reached both while still rising and while still in the air above ground. A suspended
            // actor returns false earlier and leaves OnGround as it was.
            OnGround = false;
            return false;
        }

        public void UpdateOnGround(UpdateContext updateContext)
        {
            var playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            OnGround = CharacterPhysics.OnGround(ref playerPhysicsInfo, updateContext.physics, position);
        }

        /// <summary>
        /// Moves the actor using character physics code to ensure they stop in a valid place. 
        /// y positive is up.
        /// </summary>
        public void MoveTryVertical(UpdateContext updateContext, int y)
        {
            CharacterPhysicsInfo playerPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);
            CharacterPhysics.TryMoveVertical(ref playerPhysicsInfo, updateContext.physics, y, ref position);
            RecalculateOnGround(updateContext);
        }
        
        
        protected void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            TagSet jumpAnim = didDoubleJump ? new TagSet(Symbols.Rolling) : new TagSet(Symbols.JumpUp);
            
            SetAnimation(jumpAnim, updateContext);
            // The cue fires only for the first jump. The double jump plays its sound separately.
            if(!didDoubleJump) { currentAnimation.CueThisTick(); }

            // NOTE: Apply the Velocity
            velocityY.Velocity256 = JumpStartVelocity256;
            didUserJump = true;

            movement = updateContext.input.GetSimpleMovement();

            // Resetting the input timer gives each jump, including a double jump, its own 3 frames
            // of directional pickup.
            jumpTakeInputTimer = 0;
            cancelRunFromJump = false;
        }

        protected void State_Jumping_Update(UpdateContext updateContext)
        {
            // Process input. The first 3 frames of the jump always take the input motion.
            Point inputMovement = updateContext.input.GetSimpleMovement();
            if(runXReversed)
            {
                inputMovement.X = -inputMovement.X;
            }
            // For the first 3 frames, the movement always follows the latest input. After that, a
            // jump that started from a run keeps the movement latched at frame 3, while any other
            // jump keeps following input.
            if(jumpTakeInputTimer < 3)
            {
                movement = inputMovement;
                jumpTakeInputTimer ++;
            }

            // NOTE: This is what usually happens unless they jumped to run
            if(!didRun)
            {
                movement = inputMovement;
            }
            MoveHorizontalByInput(updateContext, movement);
            // Turning during a run jump sets cancelRunFromJump, and landing then forces a walk.
            if (ApplyInputFacing(updateContext, inputMovement.X) && didRun)
            {
                cancelRunFromJump = true;
            }

            {
                // Rising uses its own gravity of -46. That lies between the passive fall (-40) and
                // the user-jump fall (-102), so the descent after the apex is much faster than the
                // climb.
                if(MoveTryFallToGround(updateContext, -46))
                {
                    SetState<LandingState>(updateContext);
                    return;
                }
            }

            // NOTE: The jump keeps rising while the button is held, or while still above the threshold velocity.
            // Otherwise it switches to the falling state.
            bool holdingJumpButton = updateContext.input.IsDown(PlayerButton.Jump) || (velocityY.Velocity256 > JumpThresholdVelocity256);
            // The rise continues only while the velocity is above zero and either the button is
            // held or the velocity is still above JumpThresholdVelocity256. Releasing early
            // therefore cannot cut the rise until the velocity falls to 841 or below. At -46 per
            // frame that takes about (1189 - 841) / 46 ≈ 8 frames, which sets the shortest
            // possible hop.
            if(!(velocityY.Velocity256 > 0 && holdingJumpButton))
            {
                if(velocityY.Velocity256 > 0)
                {
                    velocityY.Reset();
                }
                SetState<JumpFallingState>(updateContext);
            }

            TryReplaceWithDoubleJump(updateContext);
        }

        /// <summary>
        /// Starts a jump if the jump button is pending and held, and the character is on the ground or on someone.
        /// </summary>
        /// <param name="updateContext"></param>
        /// <returns></returns>
        protected bool TryReplaceWithJump(UpdateContext updateContext)
        {
            if(!CanJump) return false;

            // The press must be latched since the last jump and the button must still be held, so
            // tapping and releasing before a jump is possible does not queue one.
            if(pendingJumpButton)
            {
                if(updateContext.input.IsDown(PlayerButton.Jump))
                {
                    if(OnGround || CurrentState is IAmOnSomeone)
                    {
                        pendingJumpButton = false;
                        SetState<JumpingState>(updateContext);

                        bool originalDidDoubleJump = didDoubleJump;
                        // The first jump frame runs in this same frame, so the jump moves without
                        // a one-frame delay after the button press.
                        State_Jumping_Update(updateContext);

                        // Landing clears didDoubleJump, so if the immediate first jump frame
                        // already landed and cleared a previously set flag, the jump is not
                        // reported as taken.
                        if(originalDidDoubleJump && !didDoubleJump) return false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Can be extended to allow characters to do more complex jump methods in air.
        /// </summary>
        /// <returns></returns>
        protected virtual bool TryReplaceWithDoubleJump(UpdateContext updateContext)
        {
            bool didCanDoubleJump = CanDoubleJump;

            // Energy drink power up
            if(IsPlayer)
            {
                PlayerController playerController = (PlayerController)controller;
                // The energy drink grants double jumps for 1200 ticks after energyDrinkStartedAt.
                // A value of -1 means the effect is off, and it is reset to -1 once the time has
                // elapsed.
                if(playerController.energyDrinkStartedAt > -1 && updateContext.TimeElapsed(playerController.energyDrinkStartedAt, 1200))
                {
                    playerController.energyDrinkStartedAt = -1;
                }
                if(playerController.energyDrinkStartedAt > -1)
                {
                    didCanDoubleJump = true;
                }
            }

            // Only one double jump per airtime. didDoubleJump is cleared again only by landing
            // (FallingTick or LandingSetups).
            if(!didCanDoubleJump || didDoubleJump)
                return false;

            if(pendingJumpButton && updateContext.input.IsDown(PlayerButton.Jump) && !OnGround)
            {
                pendingJumpButton = false;
                
                didDoubleJump = true;

                SetState<JumpingState>(updateContext, true);
                State_Jumping_Update(updateContext);
                
                // The jump cue plays here because State_Jumping_BeginState skips CueThisTick when
                // didDoubleJump is set.
                updateContext.PlayCueWorld(CueName.JumpSound, this);
                
                return true;
            }
            return false;
        }

        public void GoToGeneralStateOnGround(UpdateContext updateContext)
        {
            climbCancelled = false;
            
            // Priority is walk, then run (only if CanRun), then the shop path, then idle.
            if(didWalk)
            {
                SetState<WalkingState>(updateContext);
            }else if(CanRun && didRun)
            {
                SetState<RunningState>(updateContext);
            }else if (IsWalkingToShopCounter(updateContext))
            {
                SetState<Character.ShoppingState>(updateContext);
            }else
            {
                SetState<IdleState>(updateContext);
            }

            // The rope-bounce reversal survives only while the character stays in the running
            // state.
            if(!(CurrentState is RunningState))
            {
                runXReversed = false;
            }
        }

        public bool IsWalkingToShopCounter(UpdateContext updateContext)
        {
            var shopGS = updateContext.GameState.currentLevelBehaviour as ShopBehaviour;
            return (shopGS != null && ReferenceEquals(shopGS.playerWaitingForShoppingPath, this));
        }

        /// <summary>
        /// Resets to a state based on motion surface only
        /// (no triggers).
        /// </summary>
        public void GoToGeneralState(UpdateContext updateContext)
        {
            if(OnGround)
            {
                GoToGeneralStateOnGround(updateContext);
                return;
            }else
            {
                // Any airborne actor gets the generic FallingState, using the passive or user-jump
                // gravity chosen in State_Falling_Update.
                SetState<FallingState>(updateContext);
            }
        }

        /// <summary>
        /// Resets to a state based on motion surface only
        /// (no triggers). Also, checks for a jump state.
        /// </summary>
        public virtual void ReplaceWithGeneralStateOrJump(UpdateContext updateContext)
        {
            if(TryReplaceWithJump(updateContext))
            {
                return;
            }
            GoToGeneralState(updateContext);
            // The newly chosen state's Update runs in this same frame, so the switch does not cost
            // a frame of standing still.
            StateMethods.Update(this, updateContext);
        }

        protected bool TryReplaceWithFall(UpdateContext updateContext)
        {
            if(!OnGround)
            {
                SetState<FallingState>(updateContext);
                // The falling update runs immediately, so gravity applies on the frame the ground
                // is lost.
                State_Falling_Update(updateContext);
                return true;
            }

            return false;
        }

        public interface IAiTeleportMove
        {
            void SetTarget(Ambulator owner, Position target);
        }
    }
}
