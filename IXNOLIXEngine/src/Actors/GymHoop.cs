/*
 * Makes the gym hoop draw in a fixed order against every Ambulator in the game state, then
 * registers its normal drawing through the base Actor.
 */
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors.NPCs;

namespace IXNOLIX.Engine.Actors
{
    internal class GymHoop : Actor
    {

        public GymHoop(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public GymHoop(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            foreach (Actor a in readOnlyGameState.actors)
            {
                // Only Ambulator actors get a forced ordering; tag 0 on both sides names each
                // actor's default draw entry, and the request is queued before the base call adds
                // the hoop itself.
                if (a is Ambulator)
                    sortedDrawList.ForceDrawOrderDeferred(this, 0, a, 0);
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }
    }
}
