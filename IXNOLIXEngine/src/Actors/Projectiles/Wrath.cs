/*
 * An unblockable combat effect built from the wrath animation set and placed at an exact position
 * and facing. AnimationDidChange runs only after both are assigned.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Wrath : CombatEffect, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return false; } }
        public Wrath(UpdateContext updateContext, Character owner, State damageSource, Position position, bool facingLeft)
            : base(updateContext.Definitions.wrath, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            AnimationDidChange(updateContext);
        }
    }
}
