/*
 * Delayed ground combat effect built from the final-form explosion definition with no owner or
 * damage source; it cannot be blocked and deals zero damage.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class ComputerExplosion : DelayedGroundCombatEffect, ISpecialProjectile
    {
        /// <summary>
        /// Blocking never stops this effect.
        /// </summary>
        public override bool CanBeBlocked
        {
            get
            {
                return false;
            }
        }

        public ComputerExplosion(UpdateContext updateContext, Position p, byte delay)
            : base(updateContext.Definitions.finalFormExplosion, updateContext, null, null, p, false, delay)
        {
        }

        public override short GetDamage(UpdateContext updateContext)
        {
            return 0;
        }
    }
}
