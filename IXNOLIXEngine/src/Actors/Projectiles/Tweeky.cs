/*
 * A creature spawned for an owning character that walks to an opponent and strikes once it
 * arrives. Create copies the owner's facing, places it and enters StalkState. Each stalk update
 * picks the owner's closest living opponent, sets a goal beside it and moves by the movement read
 * from updateContext.input. Within 3 units of the goal on X and Z it switches to AttackState.
 * Attack updates test its hit mask against other actors until the attack animation ends, and then
 * the creature removes itself.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using System;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public class Tweeky : Ambulator
	{
		public class StalkState : StateProvider.State { }
		public class AttackState : StateProvider.State { }
		/// <summary>
		/// Actors already struck. Nothing shown clears this list, so an actor already on it is
		/// skipped for the rest of this creature's life.
		/// </summary>
		readonly List<Actor> hitByContinuousEffect = new List<Actor>();
		Character owner;
		/// <summary>
		/// Rewritten on every stalk update by SetGoalPosition.
		/// </summary>
		public Position goalPosition;

		public override bool CanDoubleJump
		{
			get { return false; }
		}
		public override bool CanRun
		{
			get { return false; }
		}
		public override bool CanClimb
		{
			get { return false; }
		}
		public override bool CanJump
		{
			get { return false; }
		}
		public override MovePreference GetMovePreference()
		{
			return MovePreference.None;
		}

		public Tweeky(AnimationSet animationSet)
			: base(animationSet)
		{
			controller = new TweekyController();
		}

		public Tweeky(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			controller = new TweekyController();
			this.SetState<StalkState>(updateContext);
		}

		public static Tweeky Create(UpdateContext updateContext, Character owner, Position position)
		{
			Tweeky t = new Tweeky(updateContext.Definitions.tweeky)
			{
				facingLeft = owner.facingLeft,
				position = position,
			};
			t.owner = owner;
			t.SetState<StalkState>(updateContext);
			return t;
		}

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			// During the attack, the shadow is dropped from frame 15 onward: frame 14 still casts
			// one, frame 15 does not.
			if (CurrentState is AttackState)
			{
				if (currentAnimation.frame > 14)
				{
					return;
				}
			}

			shadowCasterList.AddShadowCaster(
				definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
				animationSet.physicsStartX, animationSet.physicsEndX,
				GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
		}

		void State_Stalk_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(TagSet.Empty, updateContext);
		}

		void State_Stalk_Update(UpdateContext updateContext)
		{
			Character target = NavigationHelpers.GetClosestAliveOpponent(owner, this.position, owner.team, updateContext);
			SetGoalPosition(updateContext, target);

			Point move = updateContext.input.GetSimpleMovement();
			MoveHorizontalByInput(updateContext, move);
			ApplyInputFacing(updateContext, move.X);

			// The range test uses 3 units on X and 3 on Z and ignores Y.
			if (NavigationHelpers.IsWithinXZRangeOf(goalPosition, this.position, 3, 3))
			{
				this.SetState<AttackState>(updateContext);
			}
		}

		void SetGoalPosition(UpdateContext updateContext, Character target)
		{
			if (target != null)
			{
				// Width of the target's physics span. Example: start -10 and end 12 give 22, so a
				// target at X 100, with this creature at X 50, yields a goal at X 78.
				int targetWidth = Math.Abs(target.animationSet.physicsStartX - target.animationSet.physicsEndX);
				if (target.position.X > this.position.X)
					goalPosition = new Position(target.position.X - targetWidth, target.position.Y, target.position.Z); //go to left of target
				else
					goalPosition = new Position(target.position.X + targetWidth, target.position.Y, target.position.Z); //go to right of target
			}
			else
			{
				// With no opponent, it heads to a random spawn position, or stays in place if none
				// is found.
				if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out goalPosition))
					goalPosition = this.position;
			}
		}

		void State_Attack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Attack), updateContext);
		}

		void State_Attack_Update(UpdateContext updateContext)
		{
			this.TryHitSomething(updateContext);

			// The creature lasts for a single attack animation.
			if (currentAnimation.Done)
				updateContext.Destroy(this);
		}

		void TryHitSomething(UpdateContext updateContext)
		{
			TransformedMaskData hitMask = this.GetOwnMask(Symbols.Hit);

			// Hits land only on frames whose triggers include Attack. Frames with no trigger list
			// never hit.
			if (CurrentFrame.triggers == null || !CurrentFrame.triggers.Contains(Symbols.Attack))
				return;

			foreach (Actor actor in updateContext.GameState.actors)
			{
				// Reference comparison, so the creature never tests itself.
				if ((object)actor == (object)this)
					continue;

				if (!actor.IsInAttackZRangeOf(this))
					continue;

				if (hitByContinuousEffect.Contains(actor))
					continue;

				if (actor.CurrentFrame.triggers != null && actor.CurrentFrame.triggers.Contains(Symbols.Invincible))
					continue;

				TransformedMaskData attackedHitMask = actor.GetMask(Symbols.Hit);
				IHittable hitActor = actor as IHittable;
				// Any hittable actor whose mask overlaps is recorded and credited to the owner as
				// zero damage plus a combo step, whether or not it is a character.
				if (hitActor != null && hitMask.CollidesWith(attackedHitMask))
				{
					hitByContinuousEffect.Add(actor);

					if (owner != null)
					{
						owner.TrackDamageDealt(updateContext, 0);
						owner.IncrementComboCounter(updateContext);
					}
				}

				Character hitCharacter = actor as Character;
				// Characters that are valid targets for the owner and not downed also take an
				// impact with the current frame's triggers. A successful impact records them and
				// adds another combo step.
				if (hitCharacter != null && hitCharacter.IsTargetFor(owner, updateContext) && !(hitCharacter.CurrentState is Character.IAmDowned) &&
				    hitMask.CollidesWith(attackedHitMask))
				{
					if (hitCharacter.TryTakeImpact(updateContext, currentAnimation.CurrentFrame.triggers, hitMask, attackedHitMask, this, 0))
					{
						hitByContinuousEffect.Add(actor);

						if (owner != null)
						{
							owner.IncrementComboCounter(updateContext);
						}
					}
				}
			}
		}
	}
}
