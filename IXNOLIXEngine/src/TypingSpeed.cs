namespace IXNOLIX.Engine
{
	/// <summary>
	/// How fast dialogue text types out, in frames per character: the game state keeps it as that
	/// byte (4 by default) and the dialogue managers tick by it; stored as one byte in settings.
	/// </summary>
	public enum TypingSpeed : byte
	{
		Slow = 6,
		Medium = 4,
		Fast = 2,
	}
}
