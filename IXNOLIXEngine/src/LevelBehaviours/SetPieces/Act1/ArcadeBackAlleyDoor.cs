/*
 * Back-alley arcade door whose CanOpen needs two things: purpleBeeDefeatedInAlley must be set, and
 * the tag-along must be anything other than AlexAndRyan.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class ArcadeBackAlleyDoor : Door
    {
        public ArcadeBackAlleyDoor(AnimationSet animationSet) : base(animationSet) { }
        public ArcadeBackAlleyDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // Example: with purpleBeeDefeatedInAlley true and tagAlong equal to AlexAndRyan, this
            // returns false. With the flag true and any other tagAlong value, it returns true.
            return updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley && !(updateContext.GameState.storyProgress.tagAlong == TagAlong.AlexAndRyan);
        }
    }
}
