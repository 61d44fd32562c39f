using System;

namespace IXNOLIX.Engine.AI
{
	/// <summary>
	/// Per-column flags in the danger buffer. The low two bits say which side the danger comes
	/// from (both set when from both); bit 0x80 of the first column marks a buffer with data.
	/// </summary>
	[Flags]
	public enum DangerFlags : byte
	{
		FromLeft = 1,
		FromRight = 2,
		IsJump = 4,
	}

	/// <summary>
	/// Where walking one way out of danger ends, how many passed columns threaten from the side
	/// walked towards, and whether a safe column was reached at all.
	/// </summary>
	public struct WalkInfo
	{
		public int positionX;
		public int badDirectionPixels;
		public bool safe;
	}

	[Flags]
	public enum AimFlags : byte
	{
		/// <summary>
		/// The aim holds a ground hit.
		/// </summary>
		Set = 1,

		/// <summary>
		/// The predicted move picks something up rather than attacking.
		/// </summary>
		SimulatePickUp = 2,
	}
}
