/*
 * Declares the thunder clap as a CombatEffect built from its definition, owner, damage source and
 * offsets, without ISpecialProjectile.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class ThunderClap : Effects.CombatEffect
  {
    public ThunderClap(UpdateContext updateContext, Character owner, 
      StateProvider.State damageSource, 
      int offsetX, int offsetY)
      :base(updateContext.Definitions.thunderClap, owner, damageSource,
           updateContext, offsetX, offsetY)
    {
    }
  }
}
