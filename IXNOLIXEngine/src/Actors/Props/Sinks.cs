/*
 * Declares an actor with no behavior beyond Actor; both constructors pass straight to the base.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props {
    public class Sinks : Actor {        
        public Sinks(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public Sinks(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
    }
}
