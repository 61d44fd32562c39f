/*
 * A main office door that opens only after the story progress records wesDefeated; its
 * constructors forward to Door unchanged.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    class KrugerMainOfficeDoor : Door
    {
        public KrugerMainOfficeDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public KrugerMainOfficeDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // The flag is read on each call, so the door unlocks once the flag is set.
            return updateContext.GameState.storyProgress.wesDefeated;
        }
    }
}
