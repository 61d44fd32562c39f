/*
 * Lobby exit door that stays shut until firstMissionGiven is set, the same condition
 * ThirdFloorElevatorDoor uses.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class LobbyExitDoor :Door
    {
        public LobbyExitDoor(AnimationSet animationSet) : base(animationSet) { }
        public LobbyExitDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // Nothing is cached; the flag is read from GameState on every call.
            return updateContext.GameState.storyProgress.firstMissionGiven;
        }
    }
}
