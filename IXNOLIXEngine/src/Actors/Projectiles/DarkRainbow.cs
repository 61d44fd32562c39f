/*
 * CombatEffect built from the darkRainbow definition and marked ISpecialProjectile; all its
 * behaviour comes from CombatEffect.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class DarkRainbow : CombatEffect, ISpecialProjectile
    {
		public DarkRainbow(UpdateContext updateContext, Character owner, StateProvider.State damageSource,
            int offsetX, int offsetY) : base(updateContext.Definitions.darkRainbow, owner, damageSource, updateContext, offsetX, offsetY)
        {
            
        }
    }
}
