/*
 * Plays the Explode animation as a simple effect. Unlike the other simple effects here, it takes
 * its animations from the nitrogen set rather than the shared effects set. Initialize then places
 * it from the owner, offsets and facing.
 */
namespace IXNOLIX.Engine.Actors.Effects
{
    using Pixel3D;
    using Pixel3D.Animations;

    public class NitrogenBreaker : SimpleEffect
    {
        private static readonly TagSet EffectTags = new TagSet(Symbols.Explode);

        public NitrogenBreaker(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => EffectTags;

        public static NitrogenBreaker Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new NitrogenBreaker(updateContext.Definitions.nitrogen);

            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);

            return effect;
        }
    }
}
