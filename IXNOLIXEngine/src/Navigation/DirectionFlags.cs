using System;

namespace IXNOLIX.Engine.Navigation
{
	/// <summary>
	/// One bit per DirectionNumber: bit n is direction n, so swapping the nibbles turns every
	/// direction around.
	/// </summary>
	[Flags]
	public enum DirectionFlags : byte
	{
		None = 0,
		East = 1 << 0,
		NorthEast = 1 << 1,
		North = 1 << 2,
		NorthWest = 1 << 3,
		West = 1 << 4,
		SouthWest = 1 << 5,
		South = 1 << 6,
		SouthEast = 1 << 7,
		All = 0xFF,
	}

	public static class DirectionFlagsExtensions
	{
		/// <summary>
		/// The directions that bring (x, z) closer to the box [startX, endX) x [startZ, endZ) on
		/// at least one axis without moving away on the other. Inside the box none qualify.
		/// </summary>
		public static DirectionFlags GetFlagsTowardsRegion(int x, int z, int startX, int endX, int startZ, int endZ)
		{
			int towardsX = x < startX ? 1 : (x >= endX ? -1 : 0);
			int towardsZ = z < startZ ? 1 : (z >= endZ ? -1 : 0);

			DirectionFlags result = DirectionFlags.None;
			for (DirectionNumber direction = DirectionNumber.East; direction < DirectionNumber.Count; direction++)
			{
				var movement = direction.ToMovement();
				bool xOk = movement.X == 0 || movement.X == towardsX;
				bool zOk = movement.Y == 0 || movement.Y == towardsZ;
				bool closer = (movement.X != 0 && movement.X == towardsX) || (movement.Y != 0 && movement.Y == towardsZ);
				if (xOk && zOk && closer)
					result |= direction.ToFlag();
			}
			return result;
		}
	}
}
