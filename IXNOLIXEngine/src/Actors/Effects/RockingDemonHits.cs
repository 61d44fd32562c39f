/*
 * A short effect that plays its animation through three full loops and then removes itself. Create
 * builds it from the shared effects animation set and places it relative to an owner through
 * Initialize.
 */
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class RockingDemonHits : SimpleEffect,IPauseTheWorld
    {
        private static readonly TagSet EffectTags = new TagSet(Symbols.RockingDemonHits);
        /// <summary>
        /// Counts finished animation loops and is compared against 3 in Update.
        /// </summary>
        private int cycles;

        public RockingDemonHits(AnimationSet animationSet) : base(animationSet) { }

        public override TagSet TagSet { get { return EffectTags; } }

        public override void Update(UpdateContext updateContext)
        {
            TickAnimation(updateContext);
            // A loop is counted on its last tick, so the third completed loop destroys the effect
            // in that same update.
            if (currentAnimation.OnLastTickOfCurrentLoop) { cycles++; }
            if (cycles >= 3) { updateContext.Destroy(this); }
        }

        public static RockingDemonHits Create(UpdateContext updateContext, Actor owner, int offsetX, int offsetY,bool? facingLeft=null)
        {
            RockingDemonHits rockingDemon = new RockingDemonHits(updateContext.Definitions.effects);
            rockingDemon.Initialize(updateContext,owner,offsetX,offsetY,facingLeft);
            return rockingDemon;
        }
    }
}
