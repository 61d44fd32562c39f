/*
 * A door that stays shut until the story progress records duplicannonDefeated; its constructors
 * forward to Door and CanOpen is its only override.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class UndergroundBaseDuplicannonDoor : Door
    {
        public UndergroundBaseDuplicannonDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public UndergroundBaseDuplicannonDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // Reads the flag on each call, so no extra state is kept here.
            return updateContext.GameState.storyProgress.duplicannonDefeated;
        }
    }
}
