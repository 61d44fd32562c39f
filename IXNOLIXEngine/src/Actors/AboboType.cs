namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// Picked as random % 3 and read from a level property byte, so the three values are 0..2.
	/// </summary>
	public enum AboboType : byte
	{
		White,
		Green,
		Black,
	}
}
