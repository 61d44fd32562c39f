using System;

namespace IXNOLIX.Engine.Navigation
{
	/// <summary>
	/// How a nav edge is crossed. Files before version 19 kept the type in the top four bits of
	/// the byte it shared with the direction, which is why Jump, Drop, Climb and LongJump sit
	/// there; Run came later in bit 0. Only the low byte is stored, so Invalid (used while
	/// generating edges) never reaches a file.
	/// </summary>
	[Flags]
	public enum EdgeType : UInt16
	{
		None = 0,
		Run = 1,
		Jump = 16,
		Drop = 32,
		JumpOrDrop = Jump | Drop,
		Climb = 64,
		LongJump = 128,

		/// <summary>
		/// Edges the navigator must act on at one spot (a long jump starts at its jump point), so
		/// they are never merged with others and do not count as an existing connection.
		/// </summary>
		MustNotify = LongJump,

		Invalid = 0x8000,
	}

	/// <summary>
	/// One step of a path: an index into LevelNavigation.navEdges.
	/// </summary>
	public struct PathEdge
	{
		public int navEdgeIndex;
	}

	/// <summary>
	/// The slice of LevelNavigation.navEdges that leaves one sector.
	/// </summary>
	public struct EdgeRange
	{
		public int index;
		public int count;
	}

	/// <summary>
	/// The direction to walk towards the next path region, and how far X still lies outside the
	/// narrowed range.
	/// </summary>
	public struct PathClipResult
	{
		public DirectionNumber direction;
		public int travelX;
	}

	public enum MovePreference : byte
	{
		None,
		Walk,
		Run,
	}

	/// <summary>
	/// Which ground height a spawn position takes. Values SpawnHelpers does not know behave like
	/// Low.
	/// </summary>
	public enum PreferSpawnHeight : byte
	{
		Low,
		High,
		RandomLowHigh,
		Sky,
		FlatGroundLevelOnly,
	}
}
