namespace IXNOLIX.Engine
{
	/// <summary>
	/// A skin index as it came in (from input, a save game or random numbers), not yet limited to
	/// the character's skins; Definitions.GetAnimationSet wraps it with index % skin count.
	/// </summary>
	public struct UnsanitizedSkinIndex
	{
		public readonly int index;

		public UnsanitizedSkinIndex(int index)
		{
			this.index = index;
		}
	}
}
