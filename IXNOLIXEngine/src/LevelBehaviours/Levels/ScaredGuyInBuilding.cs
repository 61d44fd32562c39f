/*
 * A level actor with two states: idle, which shows the animation for the empty tag set, and flee,
 * which shows the animation tagged Flee. Trigger moves it into flee, and neither state does
 * anything on update.
 */
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class ScaredGuyInBuilding : Actor
    {
        public ScaredGuyInBuilding(AnimationSet animationSet) :
            base(animationSet)
        {
        }

        public ScaredGuyInBuilding(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) :
            base(thing, updateContext)
        {
        }

        /// <summary>
        /// Called from outside to start the flee. Both update handlers are empty, so after this the
        /// actor stays in flee with that animation playing.
        /// </summary>
        public void Trigger(UpdateContext updateContext)
        {
            this.SetState<FleeState>(updateContext, false);
        }

        protected class IdleState : StateProvider.State { }
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {
        }

        protected class FleeState : StateProvider.State { }
        private void State_Flee_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Flee), updateContext);
        }
        private void State_Flee_Update(UpdateContext updateContext)
        {
        }
    }
}
