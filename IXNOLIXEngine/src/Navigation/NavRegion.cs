using System;
using Pixel3D;

namespace IXNOLIX.Engine.Navigation
{
	/// <summary>
	/// An axis-aligned box on the ground plane. Start edges are inclusive and end edges exclusive,
	/// so a single cell at (x, z) runs from x to x + 1 and from z to z + 1.
	/// </summary>
	public struct NavRegion
	{
		public int startX;
		public int startZ;
		public int endX;
		public int endZ;

		public NavRegion(int x, int z)
		{
			startX = x;
			startZ = z;
			endX = x + 1;
			endZ = z + 1;
		}

		public bool Contains(int x, int z)
		{
			return x >= startX && x < endX && z >= startZ && z < endZ;
		}

		public bool Contains(NavRegion other)
		{
			return other.startX >= startX && other.endX <= endX && other.startZ >= startZ && other.endZ <= endZ;
		}

		/// <summary>
		/// Bounds.startY and endY are read as Z.
		/// </summary>
		public bool Contains(Bounds bounds)
		{
			return bounds.startX >= startX && bounds.endX <= endX && bounds.startY >= startZ && bounds.endY <= endZ;
		}

		/// <summary>
		/// Grows the region by slopX and slopZ on every side before testing.
		/// </summary>
		public bool ContainsWithSlop(int x, int z, int slopX, int slopZ)
		{
			return x >= startX - slopX && x < endX + slopX && z >= startZ - slopZ && z < endZ + slopZ;
		}

		public MinMax GetXMinMax()
		{
			return new MinMax { min = startX, max = endX };
		}

		public MinMax GetZMinMax()
		{
			return new MinMax { min = startZ, max = endZ };
		}

		/// <summary>
		/// Whole frames needed to cover distance at speed.
		/// </summary>
		static int Frames(int distance, Fraction speed)
		{
			return speed.InverseMultiplyTruncate(distance);
		}

		/// <summary>
		/// Moving diagonally from z toward this region at the given speeds, X shifts by speedX for
		/// every frame spent covering Z. Returns how far X has shifted on reaching the near and the
		/// far Z edge of the region (both 0 when z is inside the Z range).
		/// </summary>
		void GetDiagonalShift(int z, Fraction speedX, Fraction speedZ, out int nearShift, out int farShift)
		{
			int nearZ, farZ;
			if (z < startZ)
			{
				nearZ = startZ - z;
				farZ = endZ - 1 - z;
			}
			else if (z >= endZ)
			{
				nearZ = z - (endZ - 1);
				farZ = z - startZ;
			}
			else
			{
				nearZ = 0;
				farZ = Math.Max(endZ - 1 - z, z - startZ);
			}
			nearShift = Frames(nearZ, speedZ) * speedX.numerator / speedX.denominator;
			farShift = Frames(farZ, speedZ) * speedX.numerator / speedX.denominator;
		}

		/// <summary>
		/// The X range on the row at z from which a diagonal walk towards +X lands in this region.
		/// </summary>
		public MinMax GetPositiveProjectionToXAlignedAxis(int z, Fraction speedX, Fraction speedZ)
		{
			int nearShift, farShift;
			GetDiagonalShift(z, speedX, speedZ, out nearShift, out farShift);
			return new MinMax { min = startX - farShift, max = endX - nearShift };
		}

		/// <summary>
		/// The X range on the row at z from which a diagonal walk towards -X lands in this region.
		/// </summary>
		public MinMax GetNegativeProjectionToXAlignedAxis(int z, Fraction speedX, Fraction speedZ)
		{
			int nearShift, farShift;
			GetDiagonalShift(z, speedX, speedZ, out nearShift, out farShift);
			return new MinMax { min = startX + nearShift, max = endX + farShift };
		}

		/// <summary>
		/// Gap from a to the range [start, end): 0 inside, otherwise the distance to the nearest
		/// cell of it.
		/// </summary>
		static int Gap(int a, int start, int end)
		{
			if (a < start)
				return start - a;
			if (a >= end)
				return a - (end - 1);
			return 0;
		}

		/// <summary>
		/// Travel time in frames, scaled by Pathfinding.NavDistanceFactor. X and Z move at the same
		/// time, so the slower axis decides.
		/// </summary>
		static int Weigh(int dx, int dz, Fraction speedX, Fraction speedZ)
		{
			return Math.Max(Frames(dx, speedX), Frames(dz, speedZ)) * Pathfinding.NavDistanceFactor;
		}

		public static int GetWeightedDistance(int fromX, int fromZ, int toX, int toZ, Fraction speedX, Fraction speedZ)
		{
			return Weigh(Math.Abs(toX - fromX), Math.Abs(toZ - fromZ), speedX, speedZ);
		}

		public static int GetWeightedDistance(int fromX, int fromZ, NavRegion to, Fraction speedX, Fraction speedZ)
		{
			return Weigh(Gap(fromX, to.startX, to.endX), Gap(fromZ, to.startZ, to.endZ), speedX, speedZ);
		}

		/// <summary>
		/// Weighted distance between the nearest cells of the two regions. clipped is the part of
		/// to that lies nearest from: the overlap on an axis where they overlap, otherwise the row or
		/// column of to facing from.
		/// </summary>
		public static int GetWeightedDistanceAndClip(NavRegion from, NavRegion to, Fraction speedX, Fraction speedZ, out NavRegion clipped)
		{
			int dx, dz;
			ClipAxis(from.startX, from.endX, to.startX, to.endX, out clipped.startX, out clipped.endX, out dx);
			ClipAxis(from.startZ, from.endZ, to.startZ, to.endZ, out clipped.startZ, out clipped.endZ, out dz);
			return Weigh(dx, dz, speedX, speedZ);
		}

		static void ClipAxis(int fromStart, int fromEnd, int toStart, int toEnd, out int start, out int end, out int gap)
		{
			if (toEnd <= fromStart)
			{
				start = toEnd - 1;
				end = toEnd;
				gap = fromStart - (toEnd - 1);
			}
			else if (toStart >= fromEnd)
			{
				start = toStart;
				end = toStart + 1;
				gap = toStart - (fromEnd - 1);
			}
			else
			{
				start = Math.Max(fromStart, toStart);
				end = Math.Min(fromEnd, toEnd);
				gap = 0;
			}
		}
	}

	/// <summary>
	/// A range on one axis, min inclusive and max exclusive.
	/// </summary>
	public struct MinMax
	{
		public int min;
		public int max;

		/// <summary>
		/// Narrows value to its overlap with by. When they do not overlap, value is left as it was
		/// and false is returned.
		/// </summary>
		public static bool Clip(ref MinMax value, MinMax by)
		{
			int min = Math.Max(value.min, by.min);
			int max = Math.Min(value.max, by.max);
			if (min >= max)
				return false;

			value.min = min;
			value.max = max;
			return true;
		}
	}

	/// <summary>
	/// A path region seen from the row the character walks on: the X ranges reached by walking
	/// diagonally towards +X (positive) or -X (negative), and the region's own X and Z ranges.
	/// </summary>
	public struct NavRegionProjection
	{
		public MinMax positive;
		public MinMax negative;
		public MinMax x;
		public MinMax z;
	}
}
