/*
 * Defines a cage prop whose only custom behaviour is how it registers for drawing. It forces a
 * draw order first, then adds itself with its default animation, and leaves the rest to the base
 * actor.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class WrestlingRingCage : Actor
    {
        public WrestlingRingCage(AnimationSet animationSet) : base(animationSet)
        { }

        public WrestlingRingCage(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            // The forced order is set before this actor's own entry is added, and the base call
            // comes last, so whatever the base registers follows the cage's entry.
            sortedDrawList.ForceDrawOrder(-5, 0);
            sortedDrawList.Add(this, 1, GetRenderPosition(sp),  facingLeft, animationSet, animationSet.DefaultAnimation);

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }
    }
}
