namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// A level behaviour that shakes the camera on its own. Rumble is the strength, 0 to 1.
	/// </summary>
	public interface IRumbleLevel
	{
		float Rumble { get; set; }
	}
}
