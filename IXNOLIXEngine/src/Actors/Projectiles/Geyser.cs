using Pixel3D;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    /// <summary>
    /// A water spout placed on the ground at a position and facing chosen by the caller.
    /// </summary>
    public class Geyser : CombatEffect, ISpecialProjectile
    {
        public Geyser(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Position position, bool facingLeft)
            : base(updateContext.Definitions.geyser, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            AnimationDidChange(updateContext);
        }
    }
}
