/*
 * Effect tagged JavelinMan, built only through Create from the shared effects animation set.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class JavelinMan : SimpleEffect
    {
        private JavelinMan(AnimationSet animationSet) : base(animationSet)
        {
        }

        /// <summary>
        /// A new TagSet is allocated on every read.
        /// </summary>
        public override TagSet TagSet => new TagSet(Symbols.JavelinMan);

        /// <summary>
        /// Builds the effect and passes owner, position and optional facing to Initialize.
        /// </summary>
        public static JavelinMan Create(UpdateContext updateContext, Actor owner, int x, int y, bool? facingLeft = null)
        {
            var effect = new JavelinMan(updateContext.Definitions.effects);
            effect.Initialize(updateContext, owner, x, y, facingLeft);
            return effect;
        }
    }
}
