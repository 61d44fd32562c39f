/*
 * A door whose opening depends on two story flags, doctorDDefeated and WonTheGame; its
 * constructors forward to Door unchanged.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class UndergroundBaseFinalFormDoor : Door
    {
        public UndergroundBaseFinalFormDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public UndergroundBaseFinalFormDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // Before doctorDDefeated is set the door opens; after it, the door opens only if
            // WonTheGame is true, so defeated but not won gives false.
            if (!updateContext.GameState.storyProgress.doctorDDefeated)
                return true;
            return updateContext.GameState.storyProgress.WonTheGame;
        }
    }
}
