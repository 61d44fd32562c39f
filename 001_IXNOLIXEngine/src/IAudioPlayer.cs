using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Plays cues by name or by Cue: UpdateContext during simulation, LocalAudioPlayer outside it.
	/// </summary>
	public interface IAudioPlayer
	{
		void PlayCueGlobal(string symbol, Actor source = null);
		void PlayCueGlobal(Cue cue, Actor source = null);
		void PlayMenuMusic(string symbol, bool loop = true, bool synchronise = false);
	}
}
