/*
 * A prop with no behaviour or state of its own; both constructors pass straight to Actor.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Props
{
    public class Lights : Actor
    {

        public Lights(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }


        public Lights(AnimationSet animationSet) : base(animationSet)
        {
        }
    }
}
