namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// The backer fighters. Mel to Danny match the bits of the undefeated-backer flags (Mel bit 0
	/// to Danny bit 5); a random value modulo Count picks any of the seven.
	/// </summary>
	public enum BackerType : byte
	{
		Mel,
		Kevin,
		Dallaria,
		Lawrence,
		John,
		Danny,
		Derrick,
		Count,
	}
}
