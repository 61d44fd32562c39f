/*
 * Effect tagged Psychokinesis and drawn from the shared effects animation set. Create builds and
 * initializes it in one step.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class PsychokinesisSplash : SimpleEffect
    {
        /// <summary>
        /// The tags are built once and shared by every instance, so the property returns the same
        /// set each read.
        /// </summary>
        static readonly TagSet EffectTags = new TagSet(Symbols.Psychokinesis);

        public PsychokinesisSplash(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => EffectTags;
        
        /// <summary>
        /// Builds the effect and passes owner, offsets and optional facing to Initialize before
        /// returning it.
        /// </summary>
        public static PsychokinesisSplash Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new PsychokinesisSplash(updateContext.Definitions.effects);
            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);
            return effect;
        }
    }
}
