/*
 * Plays a one-shot explosion. Create sets the position, right facing and an optional actor to draw
 * in front of, then enters the exploding state. That state's begin step picks the Explode
 * animation, and its update destroys the effect once the animation is done. When drawn, it first
 * passes that actor and itself to ForceDrawOrderDeferred, and it casts no shadow.
 */
using Pixel3D.Sorting;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Projectiles
{
  public class RocketBoomEffect : Effects.SimpleEffect, Effects.ISurvivePits
  {
    public RocketBoomEffect(AnimationSet animationSet)
      : base(animationSet)
    {
    }

    public override void RegisterToDraw(
      SortedDrawList sortedDrawList,
      IXNOLIXGameState readOnlyGameState,
      Pixel3D.Sorting.ISortSmoothProvider sp)
    {
      // A null drawInFrontOf skips the forced ordering and leaves normal sorting.
      if (this.drawInFrontOf != null)
        sortedDrawList.ForceDrawOrderDeferred(this.drawInFrontOf, 0, this, 0);
      base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
    }

    /// <summary>
    /// Set only through the object initializer in Create.
    /// </summary>
    private Actor drawInFrontOf;

    protected class ExplodingState : State { }

    public static RocketBoomEffect Create(
      UpdateContext updateContext, 
      Position p,
      Actor drawInFrontOf)
    {
      RocketBoomEffect rocketBoomEffect = new RocketBoomEffect(
        updateContext.GameState.definitions.rocketBoom)
      {
        position = p,
        facingLeft = false,
        drawInFrontOf = drawInFrontOf,
      };
      rocketBoomEffect.SetState<ExplodingState>(updateContext, false);

      return rocketBoomEffect;
    }

    public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
    {

    }

    private void State_Exploding_BeginState(UpdateContext updateContext, State previousState)
    {
      this.SetAnimation(new TagSet(Symbols.Explode), updateContext);
      
    }

    private void State_Exploding_Update(UpdateContext updateContext)
    {
      // Checked every tick, so the effect lasts exactly as long as the Explode animation.
      if (this.currentAnimation.Done)
        updateContext.Destroy(this);
    }
  }
}
