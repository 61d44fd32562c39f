/*
 * Declares the elephant tusk projectile, which casts no shadow, and FakeElephantTusk, which
 * replaces the inherited Update. The fake version only advances its animation, destroys itself
 * once that animation is done, and moves by the animation's per-tick delta through character
 * physics.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class ElephantTusk : Effects.SolidCombatEffect, ISpecialProjectile
  {
    public ElephantTusk(UpdateContext updateContext, Character owner,
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext.Definitions.elephantTusk, owner, damageSource,
      updateContext, offsetX, offsetY)
    {
    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {
    }
  }

  public class FakeElephantTusk : ElephantTusk
  {
    public FakeElephantTusk(UpdateContext updateContext, Character owner,
      StateProvider.State damageSource, int offsetX, int offsetY)
      : base(updateContext, owner, damageSource, offsetX, offsetY)
    {
    }

    /// <summary>
    /// Does not call base.Update, so only this animation-driven movement runs.
    /// </summary>
    public override void Update(UpdateContext updateContext)
    {
      this.TickAnimation(updateContext);
      if (this.currentAnimation.Done)
        updateContext.Destroy(this);

      // X is negated when facing left; a delta of +3 becomes -3.
      Position delta = this.currentAnimation.PositionDeltaThisTick();
      if (delta != Position.Zero)
      {
        if (facingLeft)
          delta.X = -delta.X;
        CharacterPhysicsInfo CPI = new CharacterPhysicsInfo(this.animationSet, this);
        // Position is passed by ref so TryMove writes the result back, using the current frame's
        // SnapToGround setting.
        CharacterPhysics.TryMove(ref CPI, updateContext.physics, delta,
          this.currentAnimation.CurrentFrame.SnapToGround, ref this.position);
      }
    }
  }
}
