/*
 * Declares the elephant stomp projectile: it passes its definition, owner, damage source and
 * offsets to SolidCombatEffect and casts no shadow.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class ElephantStomp : Effects.SolidCombatEffect, ISpecialProjectile
  {
    public ElephantStomp(UpdateContext updateContext, Character owner,
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.elephantStomp, owner, damageSource,
      updateContext, offsetX, offsetY)
    {
    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {
    }
  }
}
