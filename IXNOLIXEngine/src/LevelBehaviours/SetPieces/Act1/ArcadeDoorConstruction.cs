/*
 * Actor with no behaviour of its own. Both constructors forward to Actor, so everything it does
 * comes from its animation set and the base class.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class ArcadeDoorConstruction : Actor
    {
        public ArcadeDoorConstruction(AnimationSet animationSet) : base(animationSet) { }
        public ArcadeDoorConstruction(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
}
