using System.Collections.Generic;
using Pixel3D;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Holds back the cues that simulation plays during a rollback-aware frame and plays them once
	/// the frame is done, and only the first time that frame is simulated: a frame simulated
	/// again after a rollback, or predicted, plays nothing more. Outside rollback-aware frames
	/// cues play at once.
	/// </summary>
	public class SoundRollbackManager
	{
		private struct PendingCue
		{
			public Cue cue;
			public PlayCueParameters parameters;
			public FadePitchPan fpp;
		}

		private readonly List<PendingCue> pending = new List<PendingCue>();
		private bool rollbackAware;
		private bool frameIsNew;
		private int newestFrame = -1;

		public void BeforeRollbackAwareFrame(int frame, bool startupPrediction)
		{
			rollbackAware = true;
			frameIsNew = !startupPrediction && frame > newestFrame;
			if (frameIsNew)
				newestFrame = frame;
			pending.Clear();
		}

		public void AfterRollbackAwareFrame(Definitions definitions)
		{
			if (frameIsNew)
			{
				foreach (PendingCue p in pending)
					SoundEffectManager.PlayCue(definitions, p.cue, p.parameters, p.fpp);
			}
			pending.Clear();
			rollbackAware = false;
		}

		public void StopBeingRollbackAware()
		{
			pending.Clear();
			rollbackAware = false;
			newestFrame = -1;
		}

		/// <summary>
		/// position is where the cue sounds from (null for global cues). A cue that is not
		/// playLocally (for a player on another machine) is left out.
		/// </summary>
		public void PlayCue(Definitions definitions, Cue cue, Position? position, FadePitchPan fpp, PlayCueParameters parameters, bool playLocally)
		{
			if (!playLocally)
				return;

			if (rollbackAware)
				pending.Add(new PendingCue { cue = cue, parameters = parameters, fpp = fpp });
			else
				SoundEffectManager.PlayCue(definitions, cue, parameters, fpp);
		}
	}
}
