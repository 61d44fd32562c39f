/*
 * A Household weapon that attacks nearby characters from idle. Each idle update checks the closest
 * grounded character against the rake's end point and, when it is close enough, enters SmackState.
 * Smack plays its animation, shifts the rake 19 units along DirectionX, attacks every frame, and
 * returns to idle when done, where the shift is undone.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Navigation;
using Pixel3D.Physics;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class Rake : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Household; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Rake; }
		}

		public Rake(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public Rake(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{}

		public override ThrowInfo GetDefaultThrow()
		{
			return ThrowInfo.Pitch(1536);
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);
		}

		protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Only a return from Smack steps back, undoing the 19 * DirectionX shift made when the
			// smack began. With DirectionX of 1 that is +19 then -19, and the two cancel only if
			// no wall shortens either move.
			if(previousState is SmackState)
			{
				Pixel3D.Physics.CharacterPhysicsInfo charPhysicsInfo = new Pixel3D.Physics.CharacterPhysicsInfo(this.animationSet, this);

				Pixel3D.Physics.CharacterPhysics.TryMoveHorizontalDidHitWall(ref charPhysicsInfo, updateContext.physics, -19 * DirectionX, 0, false, ref position, false);
			}
			base.State_Idle_BeginState(updateContext, previousState);
		}

		protected void State_Idle_Update(UpdateContext updateContext)
		{
			base.State_Idle_Update(updateContext);
			
			Character target = NavigationHelpers.GetClosestCharacter(this, updateContext, false);
			if(target != null)
			{
				// The rake's end is the frame's Right incoming attachment, mirrored when facing
				// left and offset by the rake's own position. The target must be on the ground and
				// within range of that point.
				Position attachPos = this.CurrentFrame.incomingAttachments[Symbols.Right].MaybeFlipX(facingLeft);
				Position rakeEndPosition = attachPos + this.position;

				if(target.OnGround &&
					NavigationHelpers.IsWithinXZRangeOf(target.position, rakeEndPosition, 1, 4))
				{
					SetState<SmackState>(updateContext);
				}
			}
		}

		#region smack state

		protected class SmackState : State { }

		void State_Smack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(Symbols.Smack, updateContext);

			Pixel3D.Physics.CharacterPhysicsInfo charPhysicsInfo = new Pixel3D.Physics.CharacterPhysicsInfo(this.animationSet, this);

			Pixel3D.Physics.CharacterPhysics.TryMoveHorizontalDidHitWall(ref charPhysicsInfo, updateContext.physics, 19 * DirectionX, 0, false, ref position, false);
		}

		void State_Smack_Update(UpdateContext updateContext)
		{
			// A hit is attempted on every smack frame, not only on frames marked with a trigger.
			TryHitSomething(updateContext);

			if (currentAnimation.Done)
			{
				SetState<IdleState>(updateContext);
			}
		}

		void State_Smack_EndState(UpdateContext updateContext, StateProvider.State nextState) { }

		#endregion
	}
}
