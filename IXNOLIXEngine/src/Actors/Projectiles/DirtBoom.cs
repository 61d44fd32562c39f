/*
 * Unblockable ground effects that wait a delay before striking and share one animation set.
 * DirtBoom takes the geiger set from the definitions; Geiger plays that set's default animation,
 * and SumoStomp plays its SumoStomp entry.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public abstract class DirtBoom : DelayedGroundCombatEffect, ISpecialProjectile
	{
		public override bool CanBeBlocked { get { return false; } }

		protected DirtBoom(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay) :
			base(updateContext.Definitions.geiger, updateContext, owner, damageSource, position, facingLeft, delay)
		{}
	}

	public class Geiger: DirtBoom
	{
		public override bool CanBeBlocked { get { return false; } }

		public Geiger(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay) :
			base(updateContext, owner, damageSource, position, facingLeft, delay)
		{
			// Runs after the base constructor, which already received the geiger set.
			currentAnimation = new AnimationPlayer(animationSet.DefaultAnimation);
		}
	}

    public class SumoStomp : DirtBoom, IProtoAttack
	{
		public override bool CanBeBlocked { get { return false; } }

		public SumoStomp(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay) :
			base(updateContext, owner, damageSource, position, facingLeft, delay)
		{
			// Looks up the SumoStomp entry by symbol in that same geiger set instead of using its
			// default animation.
			currentAnimation = new AnimationPlayer(animationSet.animations[Symbols.SumoStomp]);
		}
	}
}
