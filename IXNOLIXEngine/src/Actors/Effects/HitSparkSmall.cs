/*
 * Makes the small spark effect, which draws from the definitions' shared effects animation set and
 * is initialized at (x, y) for its owner.
 */
namespace IXNOLIX.Engine.Actors.Effects
{
    using Pixel3D;
    using Pixel3D.Animations;

    /// <summary>
    /// The small spark shown where a hit lands.
    /// </summary>
    public class HitSparkSmall : SimpleEffect
    {
        /// <summary>
        /// Private, so Create is the only way to build one, and it always runs Initialize.
        /// </summary>
        private HitSparkSmall(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => new TagSet(Symbols.HitSparkSmall);

        public static HitSparkSmall Create(UpdateContext updateContext, Actor owner, int x, int y, bool? facingLeft = null)
        {
            var effect = new HitSparkSmall(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, x, y, facingLeft);

            return effect;
        }
    }
}
