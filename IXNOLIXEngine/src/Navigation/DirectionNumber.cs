using Microsoft.Xna.Framework;
using fwd.rollback;

namespace IXNOLIX.Engine.Navigation
{
	/// <summary>
	/// The eight ground directions, counter-clockwise from East. North is +Z (the Up button) and
	/// East is +X. Adding 4 turns a direction around. Count stands for no direction.
	/// </summary>
	public enum DirectionNumber : byte
	{
		East,
		NorthEast,
		North,
		NorthWest,
		West,
		SouthWest,
		South,
		SouthEast,
		Count,
	}

	public static class DirectionNumberExtensions
	{
		/// <summary>
		/// Count gives no flag.
		/// </summary>
		public static DirectionFlags ToFlag(this DirectionNumber direction)
		{
			if (direction >= DirectionNumber.Count)
				return DirectionFlags.None;
			return (DirectionFlags)(1 << (int)direction);
		}

		public static DirectionNumber Rotate180(this DirectionNumber direction)
		{
			return (DirectionNumber)(((int)direction + 4) & 7);
		}

		public static DirectionNumber RotateClockwise(this DirectionNumber direction)
		{
			return (DirectionNumber)(((int)direction + 7) & 7);
		}

		public static DirectionNumber RotateCounterClockwise(this DirectionNumber direction)
		{
			return (DirectionNumber)(((int)direction + 1) & 7);
		}

		/// <summary>
		/// One step on each axis the direction moves along: X is X and Y is Z. Count gives no move.
		/// </summary>
		public static Point ToMovement(this DirectionNumber direction)
		{
			switch (direction)
			{
				case DirectionNumber.East: return new Point(1, 0);
				case DirectionNumber.NorthEast: return new Point(1, 1);
				case DirectionNumber.North: return new Point(0, 1);
				case DirectionNumber.NorthWest: return new Point(-1, 1);
				case DirectionNumber.West: return new Point(-1, 0);
				case DirectionNumber.SouthWest: return new Point(-1, -1);
				case DirectionNumber.South: return new Point(0, -1);
				case DirectionNumber.SouthEast: return new Point(1, -1);
				default: return Point.Zero;
			}
		}

		/// <summary>
		/// Only the sign of each axis counts. A zero move gives Count.
		/// </summary>
		public static DirectionNumber FromMovement(Point movement)
		{
			int x = System.Math.Sign(movement.X);
			int z = System.Math.Sign(movement.Y);
			for (DirectionNumber direction = DirectionNumber.East; direction < DirectionNumber.Count; direction++)
			{
				if (direction.ToMovement() == new Point(x, z))
					return direction;
			}
			return DirectionNumber.Count;
		}

		public static InputState ToInput(this DirectionNumber direction)
		{
			Point movement = direction.ToMovement();
			InputState input = 0;
			if (movement.X > 0)
				input |= PlayerButton.Right.AsInput();
			else if (movement.X < 0)
				input |= PlayerButton.Left.AsInput();
			if (movement.Y > 0)
				input |= PlayerButton.Up.AsInput();
			else if (movement.Y < 0)
				input |= PlayerButton.Down.AsInput();
			return input;
		}

		/// <summary>
		/// Opposite buttons held together cancel out. No direction held gives Count.
		/// </summary>
		public static DirectionNumber FromInput(InputState input)
		{
			Point movement = Point.Zero;
			if ((input & PlayerButton.Right.AsInput()) != 0)
				movement.X++;
			if ((input & PlayerButton.Left.AsInput()) != 0)
				movement.X--;
			if ((input & PlayerButton.Up.AsInput()) != 0)
				movement.Y++;
			if ((input & PlayerButton.Down.AsInput()) != 0)
				movement.Y--;
			return FromMovement(movement);
		}

		/// <summary>
		/// Picks the way to walk from (x, z) towards a projected path region. Standing in the
		/// region's X range it walks straight along Z; standing in a diagonal projection it walks
		/// that diagonal; otherwise it walks along X towards the region's side. Where both diagonals
		/// fit, the one sharing lastDirection's X sense is kept, so the choice does not flip-flop.
		/// </summary>
		public static DirectionNumber GetNextDirectionToProjection(int x, int z, DirectionNumber lastDirection, NavRegionProjection projection)
		{
			int moveZ = z < projection.z.min ? 1 : (z >= projection.z.max ? -1 : 0);
			bool inX = x >= projection.x.min && x < projection.x.max;

			if (moveZ == 0)
			{
				if (inX)
					return DirectionNumber.Count;
				return FromMovement(new Point(x < projection.x.min ? 1 : -1, 0));
			}

			if (inX)
				return FromMovement(new Point(0, moveZ));

			bool inPositive = x >= projection.positive.min && x < projection.positive.max;
			bool inNegative = x >= projection.negative.min && x < projection.negative.max;
			if (inPositive && inNegative)
				return FromMovement(new Point(lastDirection.ToMovement().X < 0 ? -1 : 1, moveZ));
			if (inPositive)
				return FromMovement(new Point(1, moveZ));
			if (inNegative)
				return FromMovement(new Point(-1, moveZ));

			// Outside every projection: walk along X towards the region until a diagonal fits.
			return FromMovement(new Point(x < projection.x.min ? 1 : -1, 0));
		}
	}
}
