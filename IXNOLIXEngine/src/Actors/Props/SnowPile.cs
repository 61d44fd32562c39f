/*
 * Declares an actor with no behavior of its own; both constructors simply forward to Actor.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props {
    public class SnowPile : Actor {
        public SnowPile(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
        public SnowPile(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
}
