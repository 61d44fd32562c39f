/*
 * Models a heavy, bouncy ball weapon that reacts both to impacts and to actors standing on it.
 * While no one holds it, Update launches it upward into the Bounce state when a new actor lands on
 * top, and bounceList records who has already triggered a bounce. The collision hooks drop the
 * owner and switch to the Hit or Bounce state when the impact speed is high enough, and otherwise
 * defer to Weapon. Each state's update runs physics and then hands control to SetStateFromPhysics
 * once its animation ends.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class ExerciseBall : Weapon
	{
		public override WeaponCategory Category => WeaponCategory.Sports;
		public override WeaponType Type => WeaponType.ExerciseBall;
		public override bool IsHeavy => true;

		public override int Mass => 10;
		public override int CoefficientOfRestitution256 => 204; // 80%
		public override int GroundFriction256 => 254;

		/// <summary>
		/// Actors that have already triggered a bounce during their current stay on top of the
		/// ball. It keeps an actor that remains on the ball from relaunching it every frame, and it
		/// is emptied only once nothing is stacked on the ball.
		/// </summary>
		private readonly List<Actor> bounceList = new List<Actor>();

		public ExerciseBall(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public ExerciseBall(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{
		}

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			 shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
		}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Throw(640, 1280);
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			base.RegisterPhysics(updateContext);
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			// Stack bouncing applies only while the ball lies free. A held ball skips this block,
			// so bounceList keeps its contents until the ball is released.
			if (owner == null)
			{
				GamePhysics.ChildListEnumerable onTop = updateContext.physics.GetStackChildren(this);
				bool bounce = false;
				foreach (var actorOnTop in onTop)
				{
					if (!bounceList.Contains(actorOnTop))
					{
						var child = actorOnTop as Ambulator;
						// Non-ambulators always count as landing. An ambulator counts only when
						// its vertical velocity is zero or negative, so an actor still moving
						// upward off the ball does not trigger a bounce.
						if (child == null || child.velocityY.Velocity256 <= 0)
						{
							bounceList.Add(actorOnTop);
							bounce = true;
						}
					}
				}

				if (bounce)
				{
					// Several new actors in one frame still give a single bounce, because the
					// launch happens once after the loop.
					velocityY = new PackedVelocity(512);
					SetState<BounceState>(updateContext, false);
				}

				bounce = false;
				// Checks whether the stack is empty: the loop stops at the first child it finds.
				// With no children, the actors recorded earlier have all left, so they may trigger
				// a bounce again next time.
				foreach (var thing in onTop)
				{
					bounce = true;
					break;
				}

				if (!bounce && bounceList.Count > 0)
				{
					bounceList.Clear();
				}
			}
		}

		#region Physics

		protected override bool OnHitGround(UpdateContext updateContext)
		{
			// A fall faster than 200 in magnitude releases the ball and bounces it. Returning true
			// reports that the impact was handled here. Slower landings fall through to the Weapon
			// behaviour.
			if (System.Math.Abs(velocityY.Velocity256) > 200)
			{
				SetOwner(null);
				hitByContinuousEffect.Clear();
				SetState<BounceState>(updateContext, false);
				return true;
			}

			return base.OnHitGround(updateContext);
		}

		protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
		{
			// The same 200 threshold as the ground case, but checked on horizontal speed and
			// leading into the Hit state rather than Bounce.
			if (System.Math.Abs(velocityX.Velocity256) > 200)
			{
				SetOwner(null);
				hitByContinuousEffect.Clear();
				SetState<HitState>(updateContext, false);
				return true;
			}

			return base.OnHitWall(updateContext, originalVelocityX);
		}

		protected override bool OnHitCeiling(UpdateContext updateContext)
		{
			if (System.Math.Abs(velocityY.Velocity256) > 200)
			{
				SetOwner(null);
				hitByContinuousEffect.Clear();
				SetState<HitState>(updateContext, false);
				return true;
			}

			return base.OnHitCeiling(updateContext);
		}

		protected override bool OnHitObject(UpdateContext updateContext, Actor actorHit)
		{
			// This test uses horizontal speed only, so a ball dropping fast onto another object
			// takes the base path.
			if (System.Math.Abs(velocityX.Velocity256) > 200)
			{
				SetOwner(null);
				hitByContinuousEffect.Clear();
				SetState<HitState>(updateContext, false);
				return true;
			}

			return base.OnHitObject(updateContext, actorHit);
		}

		public override void OnHitByCharacter(UpdateContext updateContext)
		{
			// Unlike the other hooks, this returns nothing, so the fast case replaces the base
			// reaction entirely instead of reporting that it was handled.
			if (System.Math.Abs(velocityX.Velocity256) > 200)
			{
				SetOwner(null);
				hitByContinuousEffect.Clear();
				SetState<HitState>(updateContext, false);
			}
			else
			{
				base.OnHitByCharacter(updateContext);
			}
		}

		#endregion

		#region State system

		private class HitState : PhysicsState { }
		private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(Symbols.Hit, updateContext);
		}

		private void State_Hit_Update(UpdateContext updateContext)
		{
			// Physics keeps running during the Hit animation, so the ball still moves while the
			// animation plays. The next state is chosen from the physics outcome only when the
			// animation finishes.
			DoPhysics(updateContext, false);

			if (currentAnimation.Done)
			{
				SetStateFromPhysics(updateContext);
			}
		}

		private class BounceState : BallisticState { }
		private void State_Bounce_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(Symbols.Bounce, updateContext);
		}

		private void State_Bounce_Update(UpdateContext updateContext)
		{
			var hit = DoPhysics(updateContext, false);
			// When DoPhysics reports a hit, a collision hook may already have changed the state,
			// so the rest of this update is skipped to avoid overriding that change.
			if (hit) return;

			// A looped Bounce animation also leaves the state on the first update that gets this
			// far, without waiting for Done.
			if (currentAnimation.Done || currentAnimation.animation.isLooped)
			{
				SetStateFromPhysics(updateContext);
			}
		}

		private void State_Bounce_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{

		}
		#endregion
	}
}
