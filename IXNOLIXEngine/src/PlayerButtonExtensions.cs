/*
 * Converts player buttons and input bitmasks, where AsInput maps each button to bit 1<<button.
 */
using System.Text;
using NetworkXNA;
using fwd.rollback;

namespace IXNOLIX.Engine
{
	public static class PlayerButtonExtensions
	{
		public static InputState AsInput(this PlayerButton button)
		{
			return (InputState)(1 << (int)button);
		}

		public static InputState SwapLeftRight(this InputState inputState)
		{
			// Clears bits 0 and 1 and puts each into the other's place, e.g. 0x5 (bits 0 and 2)
			// becomes 0x6 (bits 1 and 2).
			return inputState & unchecked((InputState)0xFFFFFFFC) |
				(InputState)(((int)inputState & 0x00000001) << 1) |
				(InputState)(((int)inputState & 0x00000002) >> 1);
		}

		public static string PrettyPrint(this InputState inputState)
		{
			if (inputState == 0)
				return "None";

			StringBuilder sb = new StringBuilder();
			bool printedFirst = false;
			// Goes through button values from Left up to 16 and writes each set bit as [Name],
			// joined with '+'.
			for (PlayerButton i = PlayerButton.Left; (int)i < 17; i++)
			{
				if ((((InputState)inputState) & ((InputState)(1 << (int)i))) != 0)
				{
					if (printedFirst) sb.Append('+');
					printedFirst = true;

					sb.Append('[');
					sb.Append(i.ToString());
					sb.Append(']');
				}
			}
			return sb.ToString();
		}
	}
}
