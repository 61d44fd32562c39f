using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Plays cues by name: UpdateContext during simulation, LocalAudioPlayer outside it.
	/// </summary>
	public interface IAudioPlayer
	{
		void PlayCueGlobal(string symbol, Actor source = null);
		void PlayMenuMusic(string symbol, bool loop = true, bool synchronise = false);
	}
}
