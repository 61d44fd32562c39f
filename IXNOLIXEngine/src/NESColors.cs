using Microsoft.Xna.Framework;

namespace Common
{
	/// <summary>
	/// Entries of the NES palette used for text, fills and carets, each named after the colour it
	/// is closest to.
	/// </summary>
	public static class NESColors
	{
		public static readonly Color Gray = new Color(0x7C, 0x7C, 0x7C);
		public static readonly Color MidnightGreen = new Color(0x00, 0x40, 0x58);
		public static readonly Color Silver = new Color(0xBC, 0xBC, 0xBC);
		public static readonly Color Coquelicot = new Color(0xF8, 0x38, 0x00);
		public static readonly Color Flame = new Color(0xE4, 0x5C, 0x10);
		public static readonly Color DarkCyan = new Color(0x00, 0x88, 0x88);
		public static readonly Color White = new Color(0xFC, 0xFC, 0xFC);
		public static readonly Color ColumbiaBlue = new Color(0xA4, 0xE4, 0xFC);
		public static readonly Color Jasmine = new Color(0xF8, 0xD8, 0x78);
	}
}
