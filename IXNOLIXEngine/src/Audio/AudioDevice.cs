/*
 * Probes audio hardware once, at first use, by setting the master volume; Available records
 * whether that worked.
 */
using Microsoft.Xna.Framework.Audio;

namespace IXNOLIX.Engine.Audio
{
	static class AudioDevice
	{
		public static bool Available { get; private set; }

		static AudioDevice()
		{
			try
			{
				SoundEffect.MasterVolume = 1f;
				Available = true;
			}
			catch (NoAudioHardwareException) { }
			catch (System.Exception e)
			{
				Log.Current.WarnException("Exception during audio device testing", e);
			}
		}
	}
}
