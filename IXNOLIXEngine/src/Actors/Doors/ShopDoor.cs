using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
	// often a door extends to something else, like a shop. This is a replacement
    // that has some behavior for changing states depending on day and night. There
    // are some virtual properties for you to override if you want that type
    // of shop door.
	internal class ShopDoor : Door
	{
        /// <summary>
        /// Set once the closed hint has played and never cleared here, so each door instance says
        /// it at most once.
        /// </summary>
        bool saidTheThingAboutBeingClosed = false;

		public ShopDoor (AnimationSet animationSet) : base(animationSet)
        {
        }

        public ShopDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        // a subclass can override these to change the
        // behavior of the door.

        public virtual bool OpenAtNight
        {
            get { return true; }
        }

        public virtual bool OpenDuringDay
        {
            get { return true; }
        }

        public virtual bool HintWhenClosed
        {
            get
            {
                return true;
            }
        }

		public override void Update(IXNOLIX.Engine.UpdateContext updateContext)
        {
            base.Update(updateContext);
            // Runs after base.Update each frame. Only the idle and closed states are swapped, so a
            // door in any other state is left alone until it returns to idle.
            var shouldBeClosed = !CanOpen(updateContext);

            if (shouldBeClosed && CurrentState is Door.IdleState) // make it close
                this.SetState<ShopDoor.ClosedState>(updateContext);

            else if(!shouldBeClosed && CurrentState is ClosedState) // make it open
                this.SetState<Door.IdleState>(updateContext);

            // With no player in the trigger area the flag stays false, and the check repeats next
            // frame.
            if (shouldBeClosed && !saidTheThingAboutBeingClosed)
            {
                var player = this.PlayerInTriggerArea(updateContext);

                if (player != null)
                {
                    string symbol = updateContext.GameState.storyProgress.clock.IsDay ? Symbols.ShopClosedNight : Symbols.ShopClosedDay;
                    string text = updateContext.GetSingleString(symbol);
                    Speaker.Sentence(updateContext, text, null, null, false, true);
                    saidTheThingAboutBeingClosed = true;
                }
            } 
        }

        /// <summary>
        /// From act 3 on every shop door opens, whatever OpenAtNight or OpenDuringDay say. Before
        /// that, a false flag for the current time of day keeps it shut.
        /// </summary>
        public override bool CanOpen(UpdateContext updateContext)
        {
            if (updateContext.GameState.storyProgress.Act >= 3) return true;

            if (updateContext.GameState.storyProgress.clock.IsDay && !OpenDuringDay) return false;
            if (updateContext.GameState.storyProgress.clock.IsNight && !OpenAtNight) return false;
            return true;
        }

        private void State_Closed_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimationSingleTag(Symbols.Closed, updateContext);
        }

        /// <summary>
        /// Stays closed until the closed animation is done; only then is ShouldOpen asked.
        /// </summary>
        private void State_Closed_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done && ShouldOpen(updateContext))
                this.SetState<Door.OpeningState>(updateContext);
        }

        public class ClosedState : StateProvider.State { }

	}
}
