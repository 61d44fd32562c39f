/*
 * Plays audio cues for local code, resolving each cue through Definitions and handing it to the
 * sound effect or music manager. Every play passes the shared per-cue weight state and one
 * XorShift generator to PlayCueParameters.GetParameters, so randomized choices depend on the
 * earlier plays made through this player. Global cues always play with a FadePitchPan of 1; the
 * looped variant adds the loop flag.
 */
using Pixel3D;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors;
using XorShift = Pixel3D.XorShift;

namespace IXNOLIX.Engine.LocalData
{
    public class LocalAudioPlayer : IAudioPlayer
    {
        private readonly ushort[] cueStates; // Random weight state of the default randomizer for each Cue
        private readonly XorShift random;

        private readonly Definitions definitions;

        public LocalAudioPlayer(Definitions definitions)
        {
            this.definitions = definitions;
            // One weight slot per cue with an id, sized once from the definitions.
            this.cueStates = new ushort[this.definitions.cuesWithIds];
            this.random = new XorShift();
        }

        public void PlayCueGlobal(string symbol, Actor source = null)
        {
            Cue cue = this.definitions.GetCue(symbol, source);
            PlayCueGlobal(cue, source);
        }

        public void PlayCueGlobal(Cue cue, Actor source = null)
        {
            PlayCueParameters playCueParameters = PlayCueParameters.GetParameters(this.definitions, cue, this.random, this.cueStates);
            SoundEffectManager.PlayCue(this.definitions, cue, playCueParameters, new FadePitchPan(1f));
        }

        public void PlayCueGlobalLooped(string symbol)
        {
            // The second argument goes to GetCue in place of a source actor.
            Cue cue = this.definitions.GetCue(symbol, "PlayCueGlobalLooped");
            PlayCueParameters playCueParameters = PlayCueParameters.GetParameters(this.definitions, cue, this.random, this.cueStates);
            SoundEffectManager.PlayCue(this.definitions, cue, playCueParameters, new FadePitchPan(1f), true);
        }

        public void PlayMenuMusic(string symbol, bool loop = true, bool synchronise = false)
        {
            // Menu music is resolved to a sound for the music cue and handed to MusicManager, not
            // the sound effect path.
            var soundEffect = this.definitions.LocalGetSoundForMusicCue(this.definitions.GetCue(symbol, "PlayMenuMusic"));
            MusicManager.SetMenuMusic(soundEffect, loop, synchronise);
        }
    }
}
