namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// The backer bosses, numbered as the undefeated-backer bits in LevelBehaviour: Mel on bit 0
	/// through Danny on bit 5. Count ends the list, so a roll modulo Count picks any of them.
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
