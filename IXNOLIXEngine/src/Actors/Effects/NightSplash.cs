/*
 * Splash effect tagged both Splash and Night and also marked ISurvivePits. It is created through
 * Create from the shared effects animation set.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class NightSplash : SimpleEffect, ISurvivePits
    {
        /// <summary>
        /// The tags are built once and shared, so reading TagSet allocates nothing.
        /// </summary>
        static readonly TagSet EffectTags = new TagSet(Symbols.Splash, Symbols.Night);

        public NightSplash(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => EffectTags;

        /// <summary>
        /// Builds the effect and passes owner, offsets and optional facing to Initialize before
        /// returning it.
        /// </summary>
        public static NightSplash Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new NightSplash(updateContext.Definitions.effects);
            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
            return effect;
        }
    }
}
