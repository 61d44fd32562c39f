/*
 * An unblockable explosion effect that uses the rocketBoom animation set and is placed at an exact
 * position, such as where a RoboGrenade burst. It also implements ISurvivePits.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class RoboGrenadeBoom : CombatEffect, ISurvivePits, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return false; } }
        public RoboGrenadeBoom(UpdateContext updateContext, Character owner, State damageSource, Position position)
            : base(updateContext.GameState.definitions.rocketBoom, owner, damageSource)
        {
            this.position = position;
            // This base constructor takes neither position nor update context, so
            // AnimationDidChange runs here once the position is assigned.
            AnimationDidChange(updateContext);
        }
    }
}
