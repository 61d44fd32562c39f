/*
 * A door that stays shut once the game is won and while the underground base elevator is moving.
 * When its idle state begins, it shows the locked animation until the story flag for arriving
 * inside the auto shop in act 1 is set.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.Doors {
    public class UndergroundBaseElevatorDoor : Door {
        public UndergroundBaseElevatorDoor(AnimationSet animationSet)
         : base(animationSet) {

        }

        public UndergroundBaseElevatorDoor(Thing thing, UpdateContext updateContext)
         : base(thing, updateContext) {

        }

        public override bool CanOpen(UpdateContext updateContext) {
            if(updateContext.GameState.storyProgress.WonTheGame) {
                return false;
            }
            // Outside the elevator level the cast yields null, so only the won-game check applies.
            UndergroundBaseElevator ugbElevatorLevel = updateContext.GameState.currentLevelBehaviour as UndergroundBaseElevator; //It may be null (not in the right level)
            if(ugbElevatorLevel != null && ugbElevatorLevel.IsMoving) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The tag is picked again each time idle begins, so it follows the flag's current value.
        /// </summary>
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            if(!updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1) {
                SetAnimationSingleTag(Symbols.Locked, updateContext);
            } else {
                SetAnimationSingleTag(Symbols.Idle, updateContext);
            }
        }
    }
}
