/*
 * A heavy household weapon whose animation is parked on its last frame when it is created and when
 * it returns to idle from being held. While ballistic, rolling or sliding, it registers with
 * physics using a separate tire heightmap from the definitions. In every other state it uses its
 * animation set. Mass is 20, because IsHeavy is always true here.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class Tire : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Household; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.Tire; }
		}

		public override bool IsHeavy
		{
			get { return true; }
		}

		public override int Mass
		{
			get
			{
				// The value 2 is returned only when IsHeavy is false.
				if(IsHeavy)
					return 20;
				else
					return 2;
			}
		}

		public override int CoefficientOfRestitution256
		{
			get { return 230; }
		}

		public override int GroundFriction256
		{
			get { return 232; }
		}

		public Tire(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
			// Last frame index: an 8-frame animation gives frame 7.
			currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
		}

		public Tire(Position position, AnimationSet animationSet)
			: base(position, animationSet)
		{
			currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			// Moving states use the alternate heightmap, and all other states use the animation
			// set's own data.
			if (CurrentState is PhysicsActor.BallisticState || CurrentState is PhysicsActor.RollingState || CurrentState is PhysicsActor.SlidingState)
			{
				updateContext.physics.AddMover(this, updateContext.Definitions.tireAltHeightmap);
			}
			else
			{
				updateContext.physics.AddMover(this, animationSet);
			}
		}

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			base.State_Idle_BeginState(updateContext, previousState);

			// The frame is reset only after leaving HeldState. Idle entered from any other state
			// keeps whatever the base call set.
			if (previousState is Weapon.HeldState)
				currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
		}
	}
}
