using Microsoft.Xna.Framework.Audio;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// The one music track that plays: the menus' own, or the game state's music that the program
	/// hands on. A null track stops the music.
	/// </summary>
	public static class MusicManager
	{
		private static SafeSoundEffect current;
		private static SoundEffectInstance instance;
		private static float volume = 1f;

		public static float Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				if (instance != null)
					instance.Volume = volume;
			}
		}

		/// <summary>
		/// With synchronise, asking for the track that is already playing lets it play on;
		/// otherwise the track starts again from the beginning.
		/// </summary>
		public static void SetMenuMusic(SafeSoundEffect music, bool loop = true, bool synchronise = false)
		{
			if (synchronise && music != null && ReferenceEquals(music, current) && instance != null && instance.State == SoundState.Playing)
			{
				instance.IsLooped = loop;
				return;
			}

			if (instance != null)
			{
				instance.Stop();
				instance.Dispose();
				instance = null;
			}
			current = music;

			if (music == null || music.soundEffect == null || !AudioDevice.Available)
				return;

			instance = music.soundEffect.CreateInstance();
			instance.IsLooped = loop;
			instance.Volume = volume;
			instance.Play();
		}
	}
}
