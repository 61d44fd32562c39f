/*
 * Hit spark effect that can only be made through Create because its constructor is private; Create
 * passes owner, x, y and facing to Initialize.
 */
namespace IXNOLIX.Engine.Actors.Effects
{
    using Pixel3D;
    using Pixel3D.Animations;

    public class HitSparkHarrier : SimpleEffect
    {
        private HitSparkHarrier(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        /// <summary>
        /// A new tag set is built on each access.
        /// </summary>
        public override TagSet TagSet => new TagSet(Symbols.HitSparkHarrier);

        public static HitSparkHarrier Create(UpdateContext updateContext, Actor owner, int x, int y, bool? facingLeft = null)
        {
            var effect = new HitSparkHarrier(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, x, y, facingLeft);

            return effect;
        }
    }
}
