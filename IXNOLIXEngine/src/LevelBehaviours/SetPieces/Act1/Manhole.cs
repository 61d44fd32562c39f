/*
 * Manhole door with the opposite rule to LobbyExitDoor. CanOpen is true only while
 * firstMissionGiven is still false, so it stops opening once that flag is set.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Saving;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class Manhole : Door
    {
        public Manhole(AnimationSet animationSet) : base(animationSet) { }
        public Manhole(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override bool CanOpen(UpdateContext updateContext)
        {
            return !updateContext.GameState.storyProgress.firstMissionGiven;
        }
    }
}
