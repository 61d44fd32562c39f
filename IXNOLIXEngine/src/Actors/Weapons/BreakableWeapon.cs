/*
 * Base for weapons that wear out. Each ceiling, wall or object collision, and each ground
 * collision while not held, decrements HitsBeforeBreaking, which never goes below zero. After the
 * base update, a count of zero makes the owner release the weapon if it is holding it, and puts
 * the weapon into BreakingState. Breaking knocks down standers, sets a vertical velocity and plays
 * the Breaking animation, then destroys the actor once that animation is done. Physics and shadow
 * registration are skipped while breaking.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Weapons
{
	public abstract class BreakableWeapon : Weapon
	{
		protected BreakableWeapon(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		protected BreakableWeapon(Position position, AnimationSet animationSet) : base(position, animationSet) { }

		/// <summary>
		/// If this is never set above zero, the weapon enters BreakingState on its first Update.
		/// </summary>
		public virtual byte HitsBeforeBreaking { get; set; }

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			if (this.CurrentState is BreakingState)
				return;
			base.RegisterPhysics(updateContext);

		}


		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			if (this.CurrentState is BreakingState)
				return;
			base.RegisterShadow(shadowCasterList, definitions, sp);
		}

		protected override bool OnHitCeiling(UpdateContext updateContext)
		{
			if (this.HitsBeforeBreaking > 0) this.HitsBeforeBreaking--;
			return base.OnHitCeiling(updateContext);
		}

		protected override bool OnHitWall(UpdateContext updateContext, PackedVelocity originalVelocityX)
		{
			if (this.HitsBeforeBreaking > 0) this.HitsBeforeBreaking--;
			return base.OnHitWall(updateContext, originalVelocityX);
		}

		protected override bool OnHitObject(UpdateContext updateContext, Actor actorHit)
		{
			if (this.HitsBeforeBreaking > 0) this.HitsBeforeBreaking--;
			return base.OnHitObject(updateContext, actorHit);
		}

		protected override bool OnHitGround(UpdateContext updateContext)
		{
			// Landings while held do not count; only ground hits while not held wear the weapon
			// down.
			if (!this.IsHeld && this.HitsBeforeBreaking > 0) this.HitsBeforeBreaking--;

			return base.OnHitGround(updateContext);
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			if (this.HitsBeforeBreaking == 0)
			{
				var holder = this.owner as ICanHoldThings;

				// The owner is checked first, so an owner now holding a different actor keeps it.
				if (holder != null && holder.HeldActor == this)
					holder.ReleaseHoldOn(updateContext, this);

				this.SetState<BreakingState>(updateContext, false);
			}
		}

		protected class BreakingState : State { }
		private void State_Breaking_BeginState(UpdateContext updateContext, State previousState)
		{
			Prop.TryKnockDownStanders(this, updateContext);

			this.velocityY = new PackedVelocity(-51);
			this.SetAnimation(new TagSet(new string[] { Symbols.Breaking }), updateContext);
		}

		private void State_Breaking_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
				updateContext.Destroy(this);
		}
	}
}
