namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// The kinds of clone SpawnFactory picks from. Count ends the list, so a roll modulo Count
	/// picks any of them.
	/// </summary>
	public enum CloneType : byte
	{
		Nerds,
		Vixens,
		Thugs,
		Luchador,
		RichKid,
		Roid,
		Warlock,
		Bomber,
		Abobo,
		Count,
	}
}
