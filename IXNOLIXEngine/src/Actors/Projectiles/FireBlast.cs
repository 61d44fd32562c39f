/*
 * Declares the fire blast as a CombatEffect built from its definition, owner, damage source and
 * offsets.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class FireBlast : Effects.CombatEffect, ISpecialProjectile
  {
    public FireBlast(UpdateContext updateContext, Character owner, 
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.fireBlast, owner, damageSource,
      updateContext, offsetX, offsetY)
    {
    }
  }
}
