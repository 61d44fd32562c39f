/*
 * An unblockable, delayed ground explosion with no owner or damage source that always deals 10
 * damage, whatever the update context.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Bosses;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public class FinalFormExplosion : DelayedGroundCombatEffect, ISpecialProjectile
	{
		public override bool CanBeBlocked { get { return false; } }
		
		/// <summary>
		/// Always faces right; only position and delay vary.
		/// </summary>
		public FinalFormExplosion(UpdateContext updateContext, Position p, byte delay)
			: base(updateContext.Definitions.finalFormExplosion, updateContext, null, null, p, false, delay)
		{
		}
		
		public override short GetDamage(UpdateContext updateContext)
		{
			return 10;
		}
	}
}
