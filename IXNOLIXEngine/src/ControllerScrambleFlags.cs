using System;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Which direction pairs IXNOLIXGameState.MaybeApplyScramble swaps.
	/// </summary>
	[Flags]
	public enum ControllerScrambleFlags : byte
	{
		None = 0,
		FlipHorizontal = 1 << 0,
		FlipVertical = 1 << 1,
	}
}
