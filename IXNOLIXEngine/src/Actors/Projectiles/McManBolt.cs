/*
 * A combat-effect projectile placed at an offset from its owner using the mcManBolt animation set.
 * It adds no members, so all its behaviour comes from CombatEffect.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class McManBolt : CombatEffect, ISpecialProjectile
    {
        public McManBolt(UpdateContext updateContext, Character owner, State damageSource, int offsetX, int offsetY)
            : base(updateContext.Definitions.mcManBolt, owner, damageSource, updateContext, offsetX, offsetY)
        { 
        }
    }
}
