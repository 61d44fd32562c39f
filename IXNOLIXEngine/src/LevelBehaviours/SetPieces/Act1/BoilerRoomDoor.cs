/*
 * Boiler room door, declared public unlike most Act 1 doors here, whose CanOpen returns true only
 * after the story flag etherDefeated is set.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class BoilerRoomDoor : Door
    {
        public BoilerRoomDoor(AnimationSet animationSet) : base(animationSet){}
        public BoilerRoomDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext){}

        public override bool CanOpen(UpdateContext updateContext)
        {
            return updateContext.GameState.storyProgress.etherDefeated;
        }
    }
}
