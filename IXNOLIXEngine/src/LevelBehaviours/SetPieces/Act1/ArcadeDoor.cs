/*
 * Arcade front door that can open once purpleBeeDefeatedInAlley is true. Unlike
 * ArcadeBackAlleyDoor, it does not check the tag-along.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class ArcadeDoor : Door
    {
        public ArcadeDoor(AnimationSet animationSet) : base(animationSet) { }
        public ArcadeDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override bool CanOpen(UpdateContext updateContext)
        {
            return updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley;
        }
    }
}
