/*
 * A prop that adds nothing to Actor; it is built either from an AnimationSet or from a level
 * Thing.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Props
{
    public class RubblePile : Actor
    {
        public RubblePile(AnimationSet animationSet) : base(animationSet)
        {
        }

        public RubblePile(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }
    }
}
