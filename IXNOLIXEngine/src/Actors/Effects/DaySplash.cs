/*
 * Creates a splash effect from the shared effects set and places it by the owner, offsets and
 * optional facing through Initialize; it also implements ISurvivePits.
 */
namespace IXNOLIX.Engine.Actors.Effects
{
    using Pixel3D;
    using Pixel3D.Animations;

    public class DaySplash : SimpleEffect, ISurvivePits
    {
        /// <summary>
        /// Built once and shared by every instance.
        /// </summary>
        private static readonly TagSet EffectTags = new TagSet(Symbols.Splash);

        public DaySplash(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => EffectTags;

        public static DaySplash Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new DaySplash(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);

            return effect;
        }
    }
}
