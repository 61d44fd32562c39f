/*
 * Provides a base for effects whose Update only advances the animation, plus two concrete ones,
 * Bricks and Concrete, each built from the shared effects set with its own animation tag.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Effects
{
    public abstract class PermanentEffect : SimpleEffect
    {
        protected PermanentEffect(AnimationSet animationSet) : base(animationSet)
        {
        }

        /// <summary>
        /// Jumps straight to the last frame so the effect shows its finished state without playing
        /// through.
        /// </summary>
        public void AlreadyHappened(UpdateContext updateContext)
        {
            this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1;
        }

        public override void Update(UpdateContext updateContext)
        {
            // Replaces SimpleEffect's Update with a bare animation tick, so nothing beyond the
            // animation advances here.
            TickAnimation(updateContext);
        }
    }
    #region Permanent Effects

    public class Bricks : PermanentEffect
    {
        /// <summary>
        /// A new tag set is built on each access; Concrete does the same with its own symbol.
        /// </summary>
        public override TagSet TagSet => new TagSet(IXNOLIX.Engine.Symbols.Bricks);

        public static Bricks Create(UpdateContext updateContext, Actor owner, int x, int y)
        {
            var effect = new Bricks(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, x, y);

            return effect;
        }

        public Bricks(AnimationSet animationSet)
            : base(animationSet)
        {
        }
    }

    public class Concrete : PermanentEffect
    {
        public override TagSet TagSet => new TagSet(IXNOLIX.Engine.Symbols.Concrete);

        public static Concrete Create(UpdateContext updateContext, Actor owner, int x, int y)
        {
            var effect = new Concrete(updateContext.Definitions.effects);

            effect.Initialize(updateContext, owner, x, y);

            return effect;
        }

        public Concrete(AnimationSet animationSet)
            : base(animationSet)
        {
        }
    }
    #endregion
}
