namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// Compared by order (a higher level is more wanted); stored as one byte.
	/// </summary>
	public enum WantedLevel : byte
	{
		NotWanted,
		One,
		Two,
		Three,
		Four,
	}
}
