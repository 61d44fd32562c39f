namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// How a spawned character is named: not at all, with a random name, or with its canonical one.
	/// </summary>
	public enum NamingType
	{
		None,
		Random,
		Canonical,
	}
}
