namespace IXNOLIX.Engine.Story
{
	public class SpawningState
	{
		/// <summary>
		/// The state of the current level. Automatically serializes (unlike UpdateContext).
		/// </summary>
		public byte wavesCompleted;
		public byte enemiesSpawned;
		/// <summary>
		/// A value of -1 means the event has not happened yet.
		/// </summary>
		public int lastWaveEndedAt = -1;
		public int lastWaveStartedAt = -1;
		public int lastPoliceEvent = -1;
	}
}
