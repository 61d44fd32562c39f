/*
 * Builds a one-off dust effect. Create constructs it from the shared effects animation set in the
 * definitions, then hands the owner, offsets and optional facing to Initialize.
 */
using Pixel3D;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Effects
{
  public class GigatonMegaBreakerDust : SimpleEffect
  {
    public GigatonMegaBreakerDust(AnimationSet animationSet)
      : base(animationSet)
    {
    }

    /// <summary>
    /// All instances share this one tag set, and the TagSet override returns it.
    /// </summary>
    private static readonly TagSet GigatonBreakerDustTags = new TagSet(
      Symbols.GigatonMegaBreakerDust);
    public override TagSet TagSet { get { return GigatonBreakerDustTags; } }

    public static GigatonMegaBreakerDust Create(
      UpdateContext updateContext,
      Actor owner,
      int offsetX, int offsetY,
      bool? facingLeft = null)
    {
      GigatonMegaBreakerDust newObject =
        new GigatonMegaBreakerDust(updateContext.Definitions.effects);
      newObject.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
      return newObject;
    }
  }
}
