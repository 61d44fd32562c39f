/*
 * Third-floor elevator door whose CanOpen override returns the story flag firstMissionGiven. Both
 * constructors pass straight through to Door.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ThirdFloorElevatorDoor : Door
    {
        public ThirdFloorElevatorDoor(AnimationSet animationSet) : base(animationSet) { }
        public ThirdFloorElevatorDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {}

        public override bool CanOpen(UpdateContext updateContext)
        {
            // This is the same flag LobbyExitDoor checks, so both doors give the same answer at
            // any point in the story.
            return updateContext.GameState.storyProgress.firstMissionGiven;
        }
    }
}
