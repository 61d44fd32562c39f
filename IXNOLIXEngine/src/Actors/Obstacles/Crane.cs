/*
 * Actor that sets the animation for an empty tag set when placed from a level, and adds no
 * behaviour to Actor.
 */
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Obstacles;

namespace IXNOLIX.Engine.Actors.Obstacles
{
    public class Crane : Actor
    {
        /// <summary>
        /// This constructor leaves the animation unset.
        /// </summary>
        public Crane(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public Crane(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }
    }
}
