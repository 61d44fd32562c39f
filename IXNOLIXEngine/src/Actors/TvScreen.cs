/*
 * A level screen that starts off and switches on only when TurnOn is called. If the level marked
 * it Audible, it plays static as an ambient sound. The sound is built once on entering On and
 * cleared on entering Off. The IAmbientSoundSource members expose that sound with the screen's
 * position, a fixed right facing and no animation set.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    class TvScreen : Actor, IAmbientSoundSource, IAmInterestingToTheCamera
    {
        private class OffState : State
        {

        }
        private class OnState : State
        {

        }
        private bool audible = false;

        protected AmbientSound tvStaticAmbientSound;

        public TvScreen(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public TvScreen(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<OffState>(updateContext);
            // Read after SetState, so the Off state is entered before audible is set; Off does not
            // use it.
            this.audible = thing.properties.GetBoolean("Audible");
        }

        public void TurnOn(UpdateContext updateContext)
        {
            SetState<OnState>(updateContext);
        }

        #region OffState

        private void State_Off_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Off), updateContext);
            // Cleared so that a later TurnOn builds a fresh sound.
            tvStaticAmbientSound = null;
        }

        private void State_Off_Update(UpdateContext updateContext)
        {

        }

        #endregion

        #region OnState

        private void State_On_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.On), updateContext);
            // Skipped when the screen is not audible or a sound already exists, so repeated TurnOn
            // calls do not rebuild it.
            if (this.audible && tvStaticAmbientSound == null)
            {
                Cue cue = updateContext.Definitions.GetCue(CueName.TvStaticSound, this);
                SafeSoundEffect sound = updateContext.Definitions.GetSound(cue, 0);
                // The cue supplies volume, pitch and pan, and the sound itself is the cue's sound
                // at index 0.
                tvStaticAmbientSound = new AmbientSound(sound, 100, cue.volume, cue.pitch, cue.pan);
            }
        }

        private void State_On_Update(UpdateContext updateContext)
        {

        }

        #endregion
        

        #region IAmbientSoundSource Members

        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get
            {
                return tvStaticAmbientSound;
            }
        }

        Position IAmbientSoundSource.Position
        {
            get
            {
                return position;
            }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            get
            {
                return false;
            }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
