/*
 * Spawns the ground smash animation from the shared effects set; Create builds the effect and
 * passes owner, offsets and optional facing to Initialize.
 */
namespace IXNOLIX.Engine.Actors.Effects
{
    using Pixel3D;
    using Pixel3D.Animations;

    public class GroundSmash : SimpleEffect
    {
        /// <summary>
        /// A single static tag set is shared by all instances.
        /// </summary>
        private static readonly TagSet EffectTags = new TagSet(Symbols.GroundSmash);

        public GroundSmash(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public override TagSet TagSet => EffectTags;

        public static GroundSmash Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY, bool? facingLeft = null)
        {
            var effect = new GroundSmash(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, offsetX, offsetY, facingLeft);

            return effect;
        }
    }
}
