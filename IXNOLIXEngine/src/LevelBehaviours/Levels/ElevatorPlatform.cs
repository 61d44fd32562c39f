/*
 * Makes a level actor that acts as an elevator platform with two states, Idle and Moving, and can
 * serve as an ambient sound source. Start switches to Moving and creates a looping engine sound
 * the first time; Stop drops that sound, returns to Idle and puts the animation on its last frame.
 * Whatever sound is held in elevatorAmbientSound is exposed through IAmbientSoundSource, so
 * clearing the field in Stop is what ends the loop for listeners. Only the level-thing constructor
 * chooses a starting state.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ElevatorPlatform : Actor, IAmbientSoundSource
    {
        /// <summary>
        /// Null while idle. It is created lazily in Start and cleared in Stop, so calling Start
        /// twice in a row reuses the existing sound.
        /// </summary>
        AmbientSound elevatorAmbientSound;
        
        public ElevatorPlatform(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public ElevatorPlatform(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.SetState<IdleState>(updateContext);
        }

        public bool IsMoving
        {
            get
            {
                // True only while the state object is a MovingState, so it follows the most recent
                // Start or Stop call.
                return CurrentState is MovingState;
            }
        }

        public void Stop(UpdateContext updateContext)
        {
            elevatorAmbientSound = null;
            // The state change runs Idle's begin hook first, which sets the empty tag set; the
            // frame and tick below then act on that newly chosen animation.
            this.SetState<IdleState>(updateContext);
            // This jumps to the final frame and sets the tick to that frame's delay, so the
            // platform rests on its end pose rather than replaying the animation from frame 0.
            this.currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
            this.currentAnimation.tick = currentAnimation.CurrentFrame.delay;
        }

        public void Start(UpdateContext updateContext)
        {
            this.SetState<MovingState>(updateContext);

            if (elevatorAmbientSound == null)
            {
                // The cue's volume, pitch and pan feed the ambient sound, while the radius is
                // fixed at 300 here and does not come from the cue.
                var elevatorLoopSound = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                var sound = updateContext.Definitions.GetSound(elevatorLoopSound);
                this.elevatorAmbientSound = new AmbientSound(
                    sound: sound,
                    radius: 300,
                    volume: elevatorLoopSound.volume,
                    pitch: elevatorLoopSound.pitch,
                    pan: elevatorLoopSound.pan);
            }
        }

        protected class IdleState : StateProvider.State
        {
        }

        protected class MovingState : StateProvider.State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {

        }

        private void State_Moving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Moving), updateContext);
        }

        private void State_Moving_Update(UpdateContext updateContext)
        {

        }

        #region IAmbientSoundSource Members

        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return elevatorAmbientSound; }
        }

        Pixel3D.Position IAmbientSoundSource.Position
        {
            get { return position; }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            // The source always reports facing right and no animation set, so nothing about the
            // sound depends on which way the platform is drawn.
            get { return false; }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }

        #endregion
    }
}
