/*
 * A ground shock wave effect that replaces the base damage with a fixed power chosen by whoever
 * creates it.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// A shock wave along the ground; each hit does its power in damage.
    /// </summary>
    public class Shockwave : CombatEffect, ISpecialProjectile
    {
        /// <summary>
        /// Readonly, so every hit of one wave does the same damage.
        /// </summary>
        private readonly short power;

        public Shockwave(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft, short power)
            : base(updateContext.Definitions.shockWave, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            this.power = power;
            AnimationDidChange(updateContext);
        }

        /// <summary>
        /// Ignores the context and returns the stored power on each hit.
        /// </summary>
        public override short GetDamage(UpdateContext updateContext)
        {
            return power;
        }
    }
}
