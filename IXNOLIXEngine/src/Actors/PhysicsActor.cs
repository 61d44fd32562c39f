using System;
using System.Linq;
using Pixel3D.Animations;
using Pixel3D;
using Pixel3D.Physics;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
	using AnimationSet = Pixel3D.Animations.AnimationSet;

	/// <summary>
	/// This character has velocity, mass, ballistics, and so forth.
	/// </summary>
	public class PhysicsActor : Actor, IBumpOnGroundShake
	{
		/// <summary>
		/// 51 * 256 / 64 = 204 in integer maths, the restitution factor in 256ths.
		/// </summary>
		public const int defaultCoefficientOfRestitution256 = 51 * 256 / 64;
		public const int defaultGroundFriction256 = 254;
		/// <summary>
		/// 50 * 256 / 64 = 200, compared against the absolute Velocity256.
		/// </summary>
		public const int tumbleThresholdX256 = 50 * 256 / 64;	// if our horizontal velocity is less than this, then we're not bouncy enough to tumble

		public bool onGround = false;
		public PackedVelocity velocityX;	// fixed-point (* 1<<8), horizontal
		public PackedVelocity velocityY;	// fixed-point (* 1<<8), vertical; positive is up, like Y coordinates
		
		protected int rotation256;	// for rolling only

		public PhysicsActor(AnimationSet animationSet) : base(animationSet)
		{
		}

		public PhysicsActor(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public static readonly TagSet ballisticTumbleTags = new TagSet(Symbols.InAir, Symbols.Ballistic, Symbols.BallisticTumble);
		public static readonly TagSet ballisticNoTumbleTags = new TagSet(Symbols.InAir, Symbols.Ballistic, Symbols.BallisticNoTumble);
		public static readonly TagSet flyingTagSet = new TagSet(Symbols.InAir, Symbols.Flying);
		
		//
		//  SUBCLASSING
		//
		protected virtual bool OnHitCeiling(UpdateContext updateContext)
		{
			// This only changes the animation while in BallisticState; other states are left
			// alone.
			UpdateBallisticStateAnimation(updateContext);
			
			// If this method returns true, our Update call ends.
			return false;
		}

		protected virtual bool OnHitGround(UpdateContext updateContext)
		{
			UpdateBallisticStateAnimation(updateContext);
			
			// If this method returns true, our Update call ends.
			return false;
		}

		protected virtual bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
		{
			UpdateBallisticStateAnimation(updateContext);
			
			// If this method returns true, our Update call ends.
			return false;
		}

		public virtual bool FaceDirectionOfTravel
		{
			get
			{
				return false;
			}
		}

		public virtual int Rotation256PerFrame
		{
			get
			{
				return 0;
			}
		}
		
		public virtual int CoefficientOfRestitution256
		{
			get
			{
				return defaultCoefficientOfRestitution256;
			}
		}
		
		public virtual int GroundFriction256
		{
			get
			{
				return defaultGroundFriction256;
			}
		}
		
		// May be overridden to provide collide offsets.
		public virtual CharacterPhysicsInfo GetCharacterPhysicsInfo()
		{
			return new CharacterPhysicsInfo(this.animationSet, this);
		}
		
		//
		//  ENHANCED PHYSICS INFO
		//

		/// <summary>
		/// Assuming our current animation has a heightmap, this will return the absolute height of the heightmap below our position.
		/// If we're on the ground, it will instead be the height of our position.
		/// </summary>
		public int GroundHeight(WorldPhysics physics)
		{
			if(!onGround)
				return base.GroundHeight(physics);
			return position.Y;
		}

		/// <summary>
		/// Returns the first and last frame of contact and where this actor's position is then.
		/// groundOffset is the offset from position to the ground.
		/// </summary>
		public struct PredictionResult
		{
			public Point firstPosition;
			public Point lastPosition;
			public int firstTick;
			public int lastTick;

			public Point hitGroundPosition;
			public int hitGroundTick;

			public bool Valid
			{
				get
				{
					// Relies on PredictPhysics starting lastTick at -1.
					return lastTick != -1;
				}
			}

			public PredictionResult FlipX()
			{
				var result = this;
				result.firstPosition.X = -result.firstPosition.X;
				result.lastPosition.X = -result.lastPosition.X;
				result.hitGroundPosition.X = -result.hitGroundPosition.X;
				return result;
			}

			public PredictionResult Delay(int ticks)
			{
				var result = this;
				result.firstTick += ticks;
				// The -1 "no result" markers are not shifted, so they stay -1.
				if(result.lastTick >= 0)
					result.lastTick += ticks;
				if(result.hitGroundTick > 0)
					result.hitGroundTick += ticks;
				return result;
			}

			public PredictionResult Transform(Point offset, bool flipX)
			{
				// The flip is applied before the offset, so the offset itself is never mirrored.
				var result = flipX ? FlipX() : this;
				result.firstPosition = result.firstPosition.Add(offset);
				result.lastPosition = result.lastPosition.Add(offset);
				result.hitGroundPosition = result.hitGroundPosition.Add(offset);
				return result;
			}
		}

		public static PhysicsActor.PredictionResult PredictPhysics(int groundOffset, PackedVelocity velocityX, PackedVelocity velocityY, bool onGround, bool flying, int coefficientOfRestitution256, int groundFriction256, int framesToPredict, int predictAboveSpeedSq65536, bool stopOnHitGround)
		{
			var result = new PhysicsActor.PredictionResult();
			result.lastTick = -1;		// for detecting null
			result.hitGroundTick = -1;	// ditto
			Point position = Point.Zero;

			int tick = 0;
			while(true)
			{
				var vx = velocityX.Velocity256;
				var vy = velocityY.Velocity256;
				// This is the squared speed in 256ths, so one pixel per frame along a single axis
				// (256) gives 65536.
				var speedSq65536 = vx * vx + vy * vy;
				if(speedSq65536 > predictAboveSpeedSq65536)
				{
					// The first frame above the threshold is recorded once; lastTick keeps moving
					// forward, so frames that dip below it in between are not reported.
					if(result.lastTick == -1)
					{
						result.firstTick = tick;
						result.firstPosition = position;
					}
					result.lastTick = tick;
					result.lastPosition = position;
				}

				// The check comes before the step, so tick 0 (the starting state) is sampled and
				// up to framesToPredict + 1 samples are taken.
				if(tick >= framesToPredict)
					break;
				tick++;

				position.X = velocityX.Update(position.X);

				// onGround is never changed inside the loop, so a grounded prediction only slides
				// under friction and an airborne one never switches to friction.
				if (onGround)
				{
					velocityX.Scale256(groundFriction256);
				}
				else if (!flying)
				{
					// This gravity value matches the one DoPhysics passes to PhysicsStepVertical;
					// change both together or predictions drift from real motion.
					position.Y = velocityY.Update(position.Y, -51);
				
					// Positions are relative to the start, with positive up, so groundOffset is
					// zero or negative.
					if (position.Y < groundOffset)
					{
						position.Y = groundOffset;
						// Only the first contact is recorded; later bounces keep simulating unless
						// stopOnHitGround is set.
						if(result.hitGroundTick == -1)
						{
							result.hitGroundPosition = position;
							result.hitGroundTick = tick;
							if(stopOnHitGround)
								break;
						}

						// Hit the ground
						velocityX.Scale256(coefficientOfRestitution256);
						// The negated factor reverses the vertical velocity, making the actor
						// bounce up.
						velocityY.Scale256(-coefficientOfRestitution256);
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// As above, from start in the world with the ground at groundY: while the speed squared is
		/// above finalReachY256, each tick writes mainAnimation's attack mask for the AI. With
		/// lockSimulation, it stops on hitting the ground. Returns whether the ground was hit;
		/// start is left where and when the prediction ended.
		/// </summary>
		public static unsafe bool PredictPhysics(ref PredictionStart start, PackedVelocity velocityX, PackedVelocity velocityY, bool onGround, bool flying,
			int coefficientOfRestitution, int groundFriction, int estimatedNumberOfFrames, int finalReachY256, bool lockSimulation,
			AnimationPlayer mainAnimation, int groundY, byte* dangerBuffer, AI.AimSetup* aim)
		{
			bool hitGround = false;
			for (int i = 0; i < estimatedNumberOfFrames; i++, start.tick++)
			{
				start.position.X = velocityX.Update(start.position.X);
				if (onGround)
				{
					velocityX.Scale256(groundFriction);
				}
				else if (!flying)
				{
					start.position.Y = velocityY.Update(start.position.Y, -51);
					if (start.position.Y < groundY)
					{
						start.position.Y = groundY;
						hitGround = true;
						if (lockSimulation)
							break;
						velocityX.Scale256(coefficientOfRestitution);
						velocityY.Scale256(-coefficientOfRestitution);
					}
				}

				int vx = velocityX.Velocity256, vy = velocityY.Velocity256;
				if (vx * vx + vy * vy > finalReachY256)
					MovePrediction.WriteMask(mainAnimation.CurrentFrame, start.position, start.facingLeft, start.tick, AI.DangerBuffer.FlagForDirection(vx), dangerBuffer, aim);
				mainAnimation.Tick();
			}
			if (aim != null)
				aim->WriteEndPosition(start.position, start.tick);
			return hitGround;
		}

		/// <summary>
		/// Assumes that during the prediction period, this PhysicsActor will be idle.
		/// </summary>
		public PredictionResult PredictPhysics(UpdateContext updateContext, int framesToPredict, int predictAboveSpeedSq65536, bool stopOnHitGround)
		{
            if (this.CurrentState is PhysicsActor.IdleState)
			{
				// Assumed that during the prediction period this actor will stay idle
				if(predictAboveSpeedSq65536 > 0)
					return new PredictionResult() { lastTick = -1 };
				// Unlike the other paths, this gives hitGroundTick 0 rather than -1.
				return default(PredictionResult);	// firstTick/lastTick of 0, 0 (a quick movement)
			}
			else if (this.CurrentState is PhysicsActor.PhysicsState)
			{
				// When airborne, this is the negative distance from our position down to the
				// heightmap.
				int groundOffset = onGround ? 0 : GroundHeight(updateContext.physics) - position.Y;
                PredictionResult result = PredictPhysics(groundOffset, velocityX, velocityY, onGround, this.CurrentState is PhysicsActor.FlyingState, CoefficientOfRestitution256, GroundFriction256, framesToPredict, predictAboveSpeedSq65536, stopOnHitGround);
				return result;
			}
			// We're in some other state, unable to control velocities right now
			return new PredictionResult() { lastTick = -1, hitGroundTick = -1 };
		}

		public override void Update(UpdateContext updateContext)
		{
			// If we currently have a raw state (and not a substate such as Idle, Ballistic, or Rolling)
			// then we're in 'Setting state based on physics info' mode, and should set the correct state.
			if (CurrentState.GetType() == typeof(StateProvider.State))
			{
				// The exact-type check means any derived state, physics or otherwise, skips this
				// and runs its own update.
				SetStateFromPhysics(updateContext);
			}
			
			base.Update(updateContext);
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			updateContext.physics.AddMover(this, animationSet, false, false, false, false); // turn off isPlayer, because player is hardcoded as bigger
		}
		
		//
		//  STATES
		//

		public abstract class PhysicsState : StateProvider.State
		{
		}

		public class IdleState : PhysicsState
		{
		}

		public class BallisticState : PhysicsState
		{
		}
		
		public class FlyingState : PhysicsState
		{
		}

		public class SlidingState : PhysicsState
		{
		}

		public class RollingState : PhysicsState
		{
		}

		//
		//  The implementation of the different states.
		//
		
		//
		//  Idle
		//
		
		protected void State_Physics_Update(UpdateContext updateContext)
		{
			// Right now, we're in one of the physics-defined states.
			
			// Update Physics After Setting Our Proper Animation
			if (DoPhysics(updateContext, false)) return;
			
			// Transition from a physics state to another physic state
			SetStateFromPhysics(updateContext);
		}

		protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
			velocityX.PositionReset();
			velocityY.PositionReset();
		}

		protected void State_Idle_Update(UpdateContext updateContext)
		{
			State_Physics_Update(updateContext);
		}
		
		//
		//  Ballistic
		//

		void State_Ballistic_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			UpdateBallisticStateAnimation(updateContext);
		}

		protected void State_Ballistic_Update(UpdateContext updateContext)
		{
			// We're experiencing physics.
			
			// Update Physics After Setting Our Proper Animation
			if (DoPhysics(updateContext, false)) return;
			
			// Transition from a physics state to another physic state
			SetStateFromPhysics(updateContext);
		}

		protected void UpdateBallisticStateAnimation(UpdateContext updateContext)
		{
			if(this.CurrentState is PhysicsActor.BallisticState)
			{
				// Only horizontal speed decides tumbling; vertical speed is ignored.
				bool tumble = System.Math.Abs(velocityX.Velocity256) >= tumbleThresholdX256;
				// Stack children are only checked when the animation has a heightmap.
				if(tumble && animationSet.Heightmap != null)
				{
					// Also, stack children without an incoming connection don't allow tumble either
					foreach(var child in updateContext.physics.GetStackChildren(this))
						if(child.IncomingConnection == null)
						{
							tumble = false;
							break;
						}
				}

				SetAnimation(tumble ? ballisticTumbleTags : ballisticNoTumbleTags, updateContext);
			}
		}

		//
		//  Flying
		//

		void State_Flying_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(flyingTagSet, updateContext);
		}

		void State_Flying_Update(UpdateContext updateContext)
		{
			// We're experiencing physics.
			
			// Update Physics After Setting Our Proper Animation
			if (DoPhysics(updateContext, true)) return;

			// Too slow to keep flying, so we become ballistic
			if(Math.Abs(velocityX.Velocity256) < tumbleThresholdX256)
				this.SetState<BallisticState>(updateContext);
			
			// Transition from a physics state to another physic state
			SetStateFromPhysics(updateContext);
		}

		//
		//  Sliding
		//

		protected void State_Sliding_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Sliding), updateContext);
		}

		//
		//  Rolling
		//
		
		protected void State_Rolling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Rolling), updateContext);
			UpdateRollingFrame(0);
		}
		
		void State_Rolling_Update(UpdateContext updateContext)
		{
			// We're experiencing physics.
			
			// Update Physics After Setting Our Proper Animation
			if (DoPhysics(updateContext, false)) return;
			
			// Update animation
			UpdateRollingFrame(velocityX.Velocity256);
			
			// Transition from a physics state to another physic state
			SetStateFromPhysics(updateContext);
		}
		
		protected void UpdateRollingFrame(int velocityX256ToAdd)
		{
			// Rolling is only chosen by SetStateFromPhysics when this is nonzero; a zero value
			// here would throw on the division below, including the call from
			// State_Rolling_BeginState.
			int degreesPerFrame = this.Rotation256PerFrame;
			rotation256 += velocityX256ToAdd;

			currentAnimation.tick = 0;	// this will never change, because one tick is always less than the frame speed
			int newFrame = rotation256 / degreesPerFrame;
			// This fixes an issue with '%', where (-1 % 30) == -1
			int frameCount = currentAnimation.animation.FrameCount;
			// The result always lies in 0..frameCount-1; for example, newFrame -1 with 30 frames
			// gives (-1 + 30) % 30 = 29.
			currentAnimation.frame = ((newFrame % frameCount) + frameCount) % frameCount;
		}

		//
		//  Physics Calculation
		//
		
		public bool DoPhysics(UpdateContext updateContext, bool lockVertical)
		{
			var physicsInfo = GetCharacterPhysicsInfo();
			var velocity = new ThreeDVelocity { X = velocityX, Y = velocityY, Z = new PackedVelocity() };	// We have no Z velocity
			// Taken before the horizontal step so OnHitWall receives the pre-collision velocity.
			var velocityXBackup = this.velocityX;
			
			// Horizontal Physics and Collisions
			MotionResult hRes = Motion.PhysicsStepHorizontal(ref physicsInfo, ref position, ref velocity, onGround, CoefficientOfRestitution256, GroundFriction256, updateContext.physics);
			// Copied back at once so facing and the wall handlers see the post-step velocity.
			velocityX = velocity.X;
			// Turn 'round
			if (velocityX.Velocity256 != 0 && FaceDirectionOfTravel) this.facingLeft = velocityX.Velocity256 < 0;
			// Take action if necessary
			if (hRes == MotionResult.HitWall)	// MotionResult.HitWall
			{
				// Returning true skips the vertical step this frame, leaving velocityY and
				// onGround untouched.
				if(OnHitWall(updateContext, velocityXBackup)) return true;

				// If we're a flying state, we become ballistic
				if(this.CurrentState is PhysicsActor.FlyingState)
					this.SetState<BallisticState>(updateContext);
			}
			
			// Vertical Physics and Collisions
			MotionResult vRes = Motion.PhysicsStepVertical(ref physicsInfo, ref position, ref velocity, ref onGround, CoefficientOfRestitution256, -51, -51, lockVertical: lockVertical, physics: updateContext.physics, groundIsAPit: updateContext.GameState.currentLevel.isAPitLevel);
			// The vertical step may change X as well, so both components are copied back before
			// the handlers run.
			velocityX = velocity.X;
			velocityY = velocity.Y;
			// Take action if neccesary
			if (vRes == MotionResult.HitCeiling)	// MotionResult.HitCeiling
			{
				// Respond to a hit on the ceiling such as switching to a falling animation
				if(OnHitCeiling(updateContext)) return true;
			}
			else if (vRes == MotionResult.HitGround)	// MotionResult.HitGround
			{
				if(OnHitGround(updateContext)) return true;
			}
			
			// Velocity may have changed as a result of Physics handling!
			velocityX = velocity.X;
			velocityY = velocity.Y;
			
			return false;
		}
		
		//
		//  State based on Phsics
		//
		public void SetStateFromPhysics(UpdateContext updateContext)
		{
			// Transition from a physics state to another physic state
			if (this.onGround)
			{
				// On the ground
				if (velocityX.Velocity256 == 0)
				{
					// We're idle
					this.SetState<IdleState>(updateContext);
				}
				else
				{
					// We're moving on the ground
					if (this.Rotation256PerFrame == 0)
						this.SetState<SlidingState>(updateContext);
					else
						this.SetState<RollingState>(updateContext);
				}
			}
			else
			{
				// In the air
				if(!(CurrentState is FlyingState))
					this.SetState<BallisticState>(updateContext);
				// The flying state handles this transition itself.
			}
		}

		public virtual void BumpOnGroundShake(UpdateContext updateContext)
		{
			// Actors in non-physics states are left in place.
			if(this.onGround && this.CurrentState is PhysicsActor.PhysicsState)
			{
				// Lifting by 10 and clearing onGround makes the next physics step treat the actor
				// as airborne, so it falls back and lands again.
				position.Y += 10;
				onGround = false;
			}
		}
	}
}
