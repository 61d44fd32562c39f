/*
 * Drives a door actor through idle, opening and closing states, and each state plays its tagged
 * animation when it is entered. Open and Close start the matching animation. SetAsOpened and
 * SetAsClosed enter the same states but jump straight to the last frame, so the door looks already
 * finished. The four Is* properties combine the current state with whether its animation is Done,
 * and the door registers no physics while in OpeningState. Closing falls back to IdleState once
 * its animation ends, while opening has no exit here and stays in OpeningState.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public class ManualDoor : Actor
    {
        protected class IdleState : StateProvider.State { }
        public class OpeningState : StateProvider.State { }
        public class ClosingState : StateProvider.State { }

        /// <summary>
        /// In IdleState all four of these properties read false, so once State_Closing_Update moves
        /// a finished door to IdleState, IsClosed reads false as well.
        /// </summary>
        public bool IsOpening => this.CurrentState is OpeningState && !this.currentAnimation.Done;
        public bool IsOpen => this.CurrentState is OpeningState && this.currentAnimation.Done;
        public bool IsClosing => this.CurrentState is ClosingState && !this.currentAnimation.Done;
        public bool IsClosed => this.CurrentState is ClosingState && this.currentAnimation.Done;

        public ManualDoor(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public ManualDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.SetState<IdleState>(updateContext);
        }

        public void SetAsClosed(UpdateContext updateContext)
        {
            this.SetState<ClosingState>(updateContext);
            // Skips the close animation by jumping to its final frame: with FrameCount 8, frame
            // becomes 7, and tick is set to that frame's delay.
            this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1;
            this.currentAnimation.tick = this.currentAnimation.CurrentFrame.delay;
        }

        public void SetAsOpened(UpdateContext updateContext)
        {
            this.SetState<OpeningState>(updateContext);
            this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1;
            this.currentAnimation.tick = this.currentAnimation.CurrentFrame.delay;
        }

        /// <summary>
        /// The door contributes no physics while it is opening or open; idle and closing doors
        /// still register through the base.
        /// </summary>
        public override void RegisterPhysics(UpdateContext updateContext)
        {
            if (this.CurrentState is OpeningState) return;

            base.RegisterPhysics(updateContext);
        }

        public void Open(UpdateContext updateContext)
        {
            this.SetState<OpeningState>(updateContext);
        }

        public void Close(UpdateContext updateContext)
        {
            this.SetState<ClosingState>(updateContext);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {

        }

        private void State_Opening_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Open), updateContext);
        }
        private void State_Opening_Update(UpdateContext updateContext)
        {

        }

        private void State_Closing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Close), updateContext);
        }
        private void State_Closing_Update(UpdateContext updateContext)
        {
            // When the close animation finishes, the door returns to IdleState, which plays the
            // idle animation.
            if (this.currentAnimation.Done)
            {
                this.SetState<IdleState>(updateContext);
            }
        }
    }
}
