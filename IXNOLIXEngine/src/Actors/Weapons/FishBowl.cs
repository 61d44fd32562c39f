/*
 * A heavy Nature weapon that enters ExplodeState when it hits the ceiling, lands with nonzero
 * vertical velocity, or strikes an object while not held. While exploding it registers no shadow
 * or physics and plays ExplodeFishBowl. When that animation ends, the bowl destroys itself and
 * spawns a GoldFish in its place.
 */
using System;
using System.Linq;
using Pixel3D;
using IXNOLIX.Engine.Story;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public class FishBowl : Weapon
	{
		public override WeaponCategory Category
		{
			get { return WeaponCategory.Nature; }
		}
		public override WeaponType Type
		{
			get { return WeaponType.FishBowl; }
		}

		public override bool IsHeavy
		{
			get { return true; }
		}

		public FishBowl(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{}

		public FishBowl(Position position, Pixel3D.Animations.AnimationSet animationSet)
			: base(position, animationSet)
		{}

		protected override bool OnHitGround(UpdateContext updateContext)
		{
			// Zero vertical velocity means the bowl is resting, not landing, so it stays intact
			// and the base ground handling is skipped as well.
			if (velocityY.Velocity256 == 0) return true; // even the floor can't bust fish bowl, ha ha ha
			base.OnHitGround(updateContext);
			SetState<ExplodeState>(updateContext);
			return true;
		}

		protected override bool OnHitCeiling(UpdateContext updateContext)
		{
			base.OnHitCeiling(updateContext);
			SetState<ExplodeState>(updateContext);
			return true;
		}

		protected override bool OnHitObject(UpdateContext updateContext, Actor actorHit)
		{
			// Only a free bowl breaks on contact; while it is held, the hit is left entirely to
			// the base class and the base result is returned.
			if (!this.IsHeld)
			{
				base.OnHitObject(updateContext, actorHit);
				SetState<ExplodeState>(updateContext);
				return true;
			}
			else
				return base.OnHitObject(updateContext, actorHit);
		}

		public override void RegisterShadow(Pixel3D.Animations.ShadowCasterList shadowCasterList, Definitions definitions, Pixel3D.Animations.IDrawSmoothProvider sp)
		{
			if (this.CurrentState is ExplodeState) return; // no shadow during explosion
			base.RegisterShadow(shadowCasterList, definitions, sp);
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			if (this.CurrentState is ExplodeState) return; // no physics during explosion
			base.RegisterPhysics(updateContext);
		}

		void State_Explode_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(IXNOLIX.Engine.Symbols.ExplodeFishBowl, updateContext);
		}

		void State_Explode_Update(UpdateContext updateContext)
		{
			// Triggers can be null, so that is checked before Contains; hits are attempted only on
			// frames marked with Attack.
			if (CurrentFrame.triggers != null && CurrentFrame.triggers.Contains(IXNOLIX.Engine.Symbols.Attack)) TryHitSomething(updateContext);
			if (currentAnimation.Done)
			{
				updateContext.Destroy(this);
				// Position and facing are still read after Destroy; GoldFish.Create receives the
				// negation of facingLeft.
				updateContext.Spawn(Actors.Weapons.GoldFish.Create(updateContext, this.position, !this.facingLeft));
			}
		}

		class ExplodeState : StateProvider.State { }
	}
}
