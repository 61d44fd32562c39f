/*
 * Three window-washer parts, a fuse box, a platform and a pulley, each put into a moving state by
 * Start, which plays the Moving animation, and into an idle state by Stop, which clears the
 * animation tags and then pins the current animation on its last frame. The moving and idle
 * updates do nothing, so motion changes only when outside code calls Start or Stop. The platform
 * also limits attack Z range to its own physics depth and serves as an ambient sound source: Start
 * creates an engine sound once and Stop discards it.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX;
using IXNOLIX.Engine.Audio;
using NLog;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public class WindowWasherFuseBox : WindowWasherPart
    {
        public WindowWasherFuseBox(AnimationSet animationSet) : base(animationSet) { }
        public WindowWasherFuseBox(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public void Stop(UpdateContext updateContext)
        {
            // The state change comes first so frame and tick are set on whatever animation the
            // idle state selects; set in the other order, the new animation could replace the
            // pinned frame.
            this.SetState<IdleState>(updateContext);

            // set animation to max
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
            // Setting the tick to the final frame's delay puts that frame at its full duration,
            // e.g. a last frame with delay 6 gets tick 6.
            currentAnimation.tick = currentAnimation.CurrentFrame.delay;
        }

        public void Start(UpdateContext updateContext)
        {
            this.SetState<MovingState>(updateContext);
        }

        /// <summary>
        /// Both states are protected, so outside code switches the fuse box only through Start and
        /// Stop.
        /// </summary>
        protected class MovingState : StateProvider.State { }

        void State_Moving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Moving), updateContext);
        }

        void State_Moving_Update(UpdateContext updateContext)
        {
        }

        protected class IdleState : StateProvider.State { }
        
        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext) {}
    }
    public class WindowWasherPlatform : WindowWasherPart, Engine.Audio.IAmbientSoundSource
    {

        private AmbientSound elevatorAmbientSound = null;

        public WindowWasherPlatform(AnimationSet animationSet) : base(animationSet) { }
        public WindowWasherPlatform(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		#region Attack
		/// <summary>
		/// Half-open Z test against the platform's physics depth: with position.Z 100,
		/// physicsStartZ 0 and physicsEndZ 40, actors at Z 100 to 139 are in range and one at 140
		/// is not. X and Y are not checked here.
		/// </summary>
		public override bool IsInAttackZRangeOf(Actor actor)
		{
			return actor.position.Z >= this.position.Z + this.animationSet.physicsStartZ &&
				actor.position.Z < this.position.Z + this.animationSet.physicsEndZ;
		}
		#endregion

		public void Stop(UpdateContext updateContext)
        {
            // Dropping the sound makes the ambient source report null, and the next Start builds a
            // fresh one.
            elevatorAmbientSound = null;

            // go to end state and set to IdleState to stop updating our state anymore
            this.SetState<IdleState>(updateContext);

            // set animation to max
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
            currentAnimation.tick = currentAnimation.CurrentFrame.delay;
        }

        public void Start(UpdateContext updateContext)
        {
            this.SetState<MovingState>(updateContext);

            // setup elevator ambient sound
            if (elevatorAmbientSound == null)
            {
                // The cue is resolved for this actor, then the sound is fetched from that cue.
                Cue elevatorCue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                SafeSoundEffect sound = updateContext.Definitions.GetSound(elevatorCue);

                // Built only when absent, so repeated Starts without a Stop reuse the same sound;
                // volume, pitch and pan come from the cue.
                elevatorAmbientSound = new AmbientSound(sound, 300, elevatorCue.volume, elevatorCue.pitch, elevatorCue.pan);
            }
        }

        public class MovingState : StateProvider.State { }

		protected class IdleState : StateProvider.State { }

        void State_Moving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Moving), updateContext);
        }

        void State_Moving_Update(UpdateContext updateContext)
        {
        }
        

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext) {}

        #region IAmbientSoundSource
        /// <summary>
        /// Null whenever the platform is stopped or has never been started.
        /// </summary>
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return this.elevatorAmbientSound; }
        }

        Position IAmbientSoundSource.Position
        {
            get { return this.position; }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            // Fixed values: the platform never reports facing left and gives the sound system no
            // animation set.
            get { return false; }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }
        #endregion IAmbientSoundSource
    }

    /// <summary>
    /// Same start and stop pattern as the fuse box, without any sound.
    /// </summary>
    public class WindowWasherPulley : WindowWasherPart
    {
        public WindowWasherPulley(AnimationSet animationSet) : base(animationSet) { }
        public WindowWasherPulley(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public void Stop(UpdateContext updateContext)
        {
            this.SetState<IdleState>(updateContext);

            // set animation to max
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
            currentAnimation.tick = currentAnimation.CurrentFrame.delay;
        }

        public void Start(UpdateContext updateContext)
        {
            this.SetState<MovingState>(updateContext);
        }

        protected class MovingState : StateProvider.State { }

        void State_Moving_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Moving), updateContext);
        }

        void State_Moving_Update(UpdateContext updateContext)
        {
        }

        protected class IdleState : StateProvider.State { }
        
        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext) { }
    }
}
