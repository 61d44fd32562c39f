namespace IXNOLIX.Engine
{
	/// <summary>
	/// How fast dialogue text types out; stored as one byte in settings.
	/// </summary>
	public enum TypingSpeed : byte
	{
		Slow,
		Medium,
		Fast,
	}
}
