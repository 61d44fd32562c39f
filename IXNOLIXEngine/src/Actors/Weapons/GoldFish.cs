/*
 * A weapon actor made through Create plays a fish bowl falling animation until it reaches the
 * ground. It then plays a landing animation and destroys itself when that ends. When built from a
 * level thing it starts in FallingState instead, and it never draws a shadow.
 */
namespace IXNOLIX.Engine.Actors.Weapons
{
	public class GoldFish : Ambulator
	{
		private class ExplodeFallState : StateProvider.State
		{ }

		private class ExplodeLandState : StateProvider.State
		{ }


		public GoldFish(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet)
		{ }

		public GoldFish(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			this.SetState<FallingState>(updateContext);
		}

		public static GoldFish Create(UpdateContext updateContext, Pixel3D.Position p, bool facingLeft)
		{
			var s = new GoldFish(updateContext.Definitions.weaponFishBowl);
			s.position = p;
			s.facingLeft = facingLeft;
			s.SetState<ExplodeFallState>(updateContext);
			return s;
		}

		/// <summary>
		/// Left empty so no shadow caster is registered for this actor.
		/// </summary>
		public override void RegisterShadow(Pixel3D.Animations.ShadowCasterList shadowCasterList, Definitions definitions, Pixel3D.Animations.IDrawSmoothProvider sp)
		{
			// Nope... :|
		}

		private void State_ExplodeFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.ExplodeFishBowlFall), updateContext);
		}

		private void State_ExplodeFall_Update(UpdateContext updateContext)
		{
			// MoveTryFallToGround returns true once grounded, which switches to the landing state.
			if (MoveTryFallToGround(updateContext))
			{
				this.SetState<ExplodeLandState>(updateContext);
			}
		}

		private void State_ExplodeLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.ExplodeFishBowlLand), updateContext);
		}

		private void State_ExplodeLand_Update(UpdateContext updateContext)
		{
			// Ground movement keeps being applied while the landing animation plays.
			this.MoveTryFallToGround(updateContext);

			if (this.currentAnimation.Done)
			{
				// Removal waits until the landing animation finishes, so the whole explosion is
				// shown.
				updateContext.Destroy(this);
			}
		}
	}
}
