namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// The crime the cops want the players for; stored as one byte. NotWanted, Nothing and NoCrime
	/// are the same value.
	/// </summary>
	public enum WantedFor : byte
	{
		NotWanted,
		Mugging,
		Harassment,
		Vandalism,
		Robbery,
		Trespassing,
		ResistingArrest,
		Kidnapping,

		Nothing = NotWanted,
		NoCrime = NotWanted,
	}
}
