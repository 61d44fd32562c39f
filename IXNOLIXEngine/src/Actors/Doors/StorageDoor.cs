/*
 * A storage door tied to the arrivedAtAutoShopInsideInAct1 story flag: CanOpen allows opening only
 * when it is set, and the idle state uses the same flag to pick its animation.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class StorageDoor : Door
    {
        public StorageDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public StorageDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            return updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1;
        }

        /// <summary>
        /// On entering idle, shows the Locked animation while the flag is unset and Idle once it is
        /// set, so the door's look matches what CanOpen returns.
        /// </summary>
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            if (!updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1)
                SetAnimationSingleTag(Symbols.Locked, updateContext);
            else
                SetAnimationSingleTag(Symbols.Idle, updateContext);
        }
    }
}
