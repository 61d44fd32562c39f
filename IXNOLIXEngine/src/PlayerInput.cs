using Microsoft.Xna.Framework;
using fwd.rollback;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// One player's buttons on the previous frame (last) and this frame (current).
	/// </summary>
	public struct PlayerInput
	{
		public static readonly PlayerInput None = new PlayerInput();

		public const InputState ButtonLeft = (InputState)(1 << (int)PlayerButton.Left);
		public const InputState ButtonRight = (InputState)(1 << (int)PlayerButton.Right);
		public const InputState ButtonUp = (InputState)(1 << (int)PlayerButton.Up);
		public const InputState ButtonDown = (InputState)(1 << (int)PlayerButton.Down);

		public InputState last;
		public InputState current;

		public PlayerInput(InputState last, InputState current)
		{
			this.last = last;
			this.current = current;
		}

		public bool IsDown(PlayerButton button)
		{
			return (current & button.AsInput()) != 0;
		}

		public bool WentDown(PlayerButton button)
		{
			return (current & button.AsInput()) != 0 && (last & button.AsInput()) == 0;
		}

		public bool WentUp(PlayerButton button)
		{
			return (current & button.AsInput()) == 0 && (last & button.AsInput()) != 0;
		}

		public bool AnythingWentDown()
		{
			return (current & ~last) != 0;
		}

		/// <summary>
		/// X is +1 for Right and -1 for Left, Y is +1 for Up and -1 for Down; opposite buttons held
		/// together cancel out.
		/// </summary>
		public Point GetSimpleMovement()
		{
			return Movement(current);
		}

		/// <summary>
		/// For a direction, true when the combined movement on that axis points that way
		/// (holding the opposite direction as well does not count). Other buttons are plain IsDown.
		/// </summary>
		public bool IsDownDirection(PlayerButton button)
		{
			return IsDirection(button) ? Points(Movement(current), button) : IsDown(button);
		}

		/// <summary>
		/// For a direction, true on the frame the combined movement on that axis turns to point
		/// that way. Other buttons are plain WentDown.
		/// </summary>
		public bool WentDownDirection(PlayerButton button)
		{
			return IsDirection(button)
				? Points(Movement(current), button) && !Points(Movement(last), button)
				: WentDown(button);
		}

		private static bool IsDirection(PlayerButton button)
		{
			return button >= PlayerButton.Left && button <= PlayerButton.Down;
		}

		private static bool Points(Point movement, PlayerButton direction)
		{
			switch (direction)
			{
				case PlayerButton.Left: return movement.X < 0;
				case PlayerButton.Right: return movement.X > 0;
				case PlayerButton.Up: return movement.Y > 0;
				default: return movement.Y < 0;
			}
		}

		private static Point Movement(InputState input)
		{
			Point movement = Point.Zero;
			if ((input & ButtonRight) != 0) movement.X++;
			if ((input & ButtonLeft) != 0) movement.X--;
			if ((input & ButtonUp) != 0) movement.Y++;
			if ((input & ButtonDown) != 0) movement.Y--;
			return movement;
		}
	}
}
