/*
 * Declares two glitch orb projectiles, straight and upper, which differ only in their definition.
 * Each casts no shadow and draws through the inherited Draw wrapped between BeginDoctorEffect and
 * EndDoctorEffect.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class GlitchOrbStraight : Effects.SolidCombatEffect, ISpecialProjectile
  {
    public GlitchOrbStraight(UpdateContext updateContext, Character owner,
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.glitchOrbStraight, owner, damageSource,
      updateContext, offsetX, offsetY)
    {
    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {
    }

    public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
    {
      // The doctor effect is opened just for base.Draw and closed right after it.
      drawContext.BeginDoctorEffect();
      base.Draw(drawContext, tag, sp);
      drawContext.EndDoctorEffect();
    }

  }

  public class GlitchOrbUpper : Effects.SolidCombatEffect, ISpecialProjectile
  {
    public GlitchOrbUpper(UpdateContext updateContext, Character owner,
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.glitchOrbUpper, owner, damageSource,
      updateContext, offsetX, offsetY)
    {
    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {
    }

    /// <summary>
    /// Same wrapping as GlitchOrbStraight.Draw.
    /// </summary>
    public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
    {
      drawContext.BeginDoctorEffect();
      base.Draw(drawContext, tag, sp);
      drawContext.EndDoctorEffect();
    }
  }
}
