using System;
using Microsoft.Xna.Framework.Audio;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Plays a chosen cue sound on the local machine. Does nothing without audio hardware or when
	/// the cue resolved to no sound.
	/// </summary>
	public static class SoundEffectManager
	{
		public static void PlayCue(Definitions definitions, Cue cue, PlayCueParameters parameters, FadePitchPan fpp, bool loop = false)
		{
			if (!AudioDevice.Available || parameters.soundIndex == PlayCueParameters.NoSound)
				return;

			SafeSoundEffect sound = definitions.GetSound(cue, parameters.soundIndex);
			if (sound == null || sound.soundEffect == null)
				return;

			float volume = Math.Clamp(parameters.volume * fpp.fade * SafeSoundEffect.SoundEffectVolume, 0f, 1f);
			float pitch = Math.Clamp(parameters.pitch + fpp.pitch, -1f, 1f);
			float pan = Math.Clamp(parameters.pan + fpp.pan, -1f, 1f);
			if (!loop)
			{
				// MonoGame's own pool takes back the instance once it ends; with every voice busy
				// the sound is left out.
				sound.soundEffect.Play(volume, pitch, pan);
				return;
			}

			SoundEffectInstance instance = sound.soundEffect.CreateInstance();
			instance.Volume = volume;
			instance.Pitch = pitch;
			instance.Pan = pan;
			instance.IsLooped = true;
			instance.Play();
		}
	}
}
