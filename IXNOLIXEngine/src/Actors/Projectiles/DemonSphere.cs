/*
 * Declares the demon sphere projectile: it passes its definition, owner, damage source and offsets
 * to SolidCombatEffect and casts no shadow.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class DemonSphere : Effects.SolidCombatEffect, ISpecialProjectile
  {
    public DemonSphere(UpdateContext updateContext, Character owner, 
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.demonSphere, owner, damageSource,
      updateContext, offsetX, offsetY)
    {

    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {

    }
  }
}
