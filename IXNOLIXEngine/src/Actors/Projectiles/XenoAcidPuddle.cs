using Pixel3D;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// The pool of acid a landed xeno acid leaves; it hurts what touches it until its animation ends.
    /// </summary>
    public class XenoAcidPuddle : CombatEffect, ISpecialProjectile
    {
        private XenoAcidPuddle(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position)
            : base(updateContext.Definitions.xenoAcidPuddle, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = owner != null && owner.facingLeft;
            AnimationDidChange(updateContext);
        }

        public static XenoAcidPuddle Create(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position)
        {
            return new XenoAcidPuddle(updateContext, owner, damageSource, position);
        }
    }
}
