/*
 * A trap door actor that is also an ambient sound source. SetAsOpening puts it into idle and
 * SetAsClosed puts it into a closed pose. Entering idle creates an engine-loop ambient sound,
 * which is dropped once the animation is done. The IAmbientSoundSource members expose that sound
 * at the actor's position.
 */
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class TrapDoor : Actor, IAmbientSoundSource
    {
        /// <summary>
        /// Null whenever no sound should play.
        /// </summary>
        private AmbientSound trapDoorAmbientSound;

        public TrapDoor(AnimationSet animationSet) :
            base(animationSet)
        {
        }

        public TrapDoor(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) :
            base(thing, updateContext)
        {
        }

        public void SetAsOpening(UpdateContext updateContext)
        {
            this.SetState<IdleState>(updateContext, false);
        }

        public bool IsStopped { get { return this.CurrentState is StoppedState; } }
        /// <summary>
        /// Only true on the last frame with its tick at that frame's delay. With FrameCount 4, that
        /// means frame 3 and a tick equal to frame 3's delay.
        /// </summary>
        public bool IsFinished { get { return (this.currentAnimation.frame == (this.currentAnimation.animation.FrameCount - 1)) && (this.currentAnimation.tick == this.currentAnimation.CurrentFrame.delay); } }

        public void SetAsClosed(UpdateContext updateContext)
        {
            // Inside the auto shop the door enters idle and then jumps to the end of its
            // animation, so it shows as finished at once rather than using the stopped state's
            // Closed animation.
            if (updateContext.GameState.currentLevelBehaviour is AutoShopInside)  //For the shop we want it to already be closed
            {
                this.SetState<IdleState>(updateContext, false);
                // These two values are set after SetState so that they apply to the animation in
                // place after entering idle. They leave IsFinished true.
                this.currentAnimation.frame = (this.currentAnimation.animation.FrameCount - 1);
                this.currentAnimation.tick = this.currentAnimation.CurrentFrame.delay;
            }
            else
                this.SetState<StoppedState>(updateContext, false);
        }

        protected class StoppedState : StateProvider.State { }
        private void State_Stopped_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Closed), updateContext);
        }
        private void State_Stopped_Update(UpdateContext updateContext)
        {
        }

        protected class IdleState : StateProvider.State { }
        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);

            // Only built when absent, so re-entering idle keeps any existing sound.
            if (this.trapDoorAmbientSound == null)
            {
                Cue ambientSoundCue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                SafeSoundEffect soundEffect = updateContext.Definitions.GetSound(ambientSoundCue, 0);
                this.trapDoorAmbientSound = new AmbientSound(soundEffect, 300, ambientSoundCue.volume, ambientSoundCue.pitch, ambientSoundCue.pan);
            }
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {
            // Clearing the sound makes the ambient source report null, and lets a later idle entry
            // create it again.
            if (this.currentAnimation.Done)
                this.trapDoorAmbientSound = null;
        }

        AmbientSound IAmbientSoundSource.AmbientSound { get { return this.trapDoorAmbientSound; } }
        Position IAmbientSoundSource.Position { get { return base.position; } }
        bool IAmbientSoundSource.FacingLeft { get { return false; } }
        AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }
    }
}
