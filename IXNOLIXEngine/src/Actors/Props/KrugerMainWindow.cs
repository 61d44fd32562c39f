/*
 * A prop that hits leave intact: IsBreakable reports false and OnHit is overridden with an empty
 * body, so hits never reach the base hit handling.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class KrugerMainWindow : Prop
    {
        public override bool IsBreakable
        {
            get
            {
                return false;
            }
        }

        public override bool DisappearsWhenBroken
        {
            get
            {
                return true;
            }
        }

        public KrugerMainWindow(AnimationSet animationSet) : base(animationSet)
        {
        }

        public KrugerMainWindow(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        /// <summary>
        /// The base Prop hit response is not called here, so any effects it would apply on a hit
        /// are skipped for this window.
        /// </summary>
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            // unbreakable
        }
    }
}
