namespace IXNOLIX.Engine
{
	/// <summary>
	/// Who follows the players through the story; stored as one byte.
	/// </summary>
	public enum TagAlong : byte
	{
		None,
		AlexAndRyan,
		Proto,
		Backers,
		KingpinIvan,
		KingpinRocko,
		KingpinTex,
	}
}
