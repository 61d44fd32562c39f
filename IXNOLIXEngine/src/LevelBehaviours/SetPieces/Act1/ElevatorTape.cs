/*
 * ElevatorTape is a plain Actor. Its two constructors forward unchanged, and it adds no state,
 * physics or update logic.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class ElevatorTape : Actor
    {
        public ElevatorTape(AnimationSet animationSet) : base(animationSet) {}
        public ElevatorTape(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

    }
}
