/*
 * An elevator door whose only change from Door is that it opens once the story progress reports
 * ShouldSlickAppear.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class OldSchoolElevator : Door
    {
        public OldSchoolElevator(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public OldSchoolElevator(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // The value is read from the game state on each call, so the result follows the
            // current story state and nothing is stored on the door.
            return updateContext.GameState.storyProgress.ShouldSlickAppear;
        }
    }
}
