namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Where the listener hears a cue from: fade (0 silent .. 1 full, e.g. by distance to the
	/// camera), plus pitch and pan added to the cue's own.
	/// </summary>
	public struct FadePitchPan
	{
		public float fade;
		public float pitch;
		public float pan;

		public FadePitchPan(float fade)
		{
			this.fade = fade;
			this.pitch = 0f;
			this.pan = 0f;
		}
	}
}
