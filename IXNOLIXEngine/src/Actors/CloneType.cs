namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// The kinds of clone a clone spawn picks from, as a random value modulo Count.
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
