/*
 * Unblockable delayed ground beams in two variants that differ only in the animation sequence they
 * take from the definitions. When a beam's effect completes, its owner is told through
 * BeamIsFinished if it is an Adam; other owners, or none, get no notice.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Bosses;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public abstract class SatMagicBeam : DelayedGroundCombatEffect, ISpecialProjectile
	{
		public override bool CanBeBlocked { get { return false; } }
		public bool clicked;

		protected SatMagicBeam(AnimationSet animationSet, UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay)
			: base(animationSet, updateContext, owner, damageSource, position, facingLeft, delay)
		{ }

		public override void OnEffectCompleted()
		{
			base.OnEffectCompleted();

			// The as-cast yields null for a missing or non-Adam owner, so those cases skip the
			// notice.
			Adam adam = Owner as Adam;
			if (adam != null)
			{
				adam.BeamIsFinished(this);
			}
		}
	}

	public sealed class SatMagicBeamA : SatMagicBeam
	{
		public SatMagicBeamA(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay)
			: base(updateContext.Definitions.satMagicSequenceA, updateContext, owner, damageSource, position, facingLeft, delay)
		{
		}
	}

	public class SatMagicBeamB : SatMagicBeam
	{
		public SatMagicBeamB(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, byte delay)
			: base(updateContext.Definitions.satMagicSequenceB, updateContext, owner, damageSource, position, facingLeft, delay)
		{
		}
	}
}
