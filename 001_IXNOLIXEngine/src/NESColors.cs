using Microsoft.Xna.Framework;

namespace Common
{
    /// <summary>
    /// Named entries of the NES palette that the menus and windows draw with.
    /// </summary>
    public static class NESColors
    {
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Silver = new Color(188, 188, 188);
        public static readonly Color Gray = new Color(124, 124, 124);
        public static readonly Color Jasmine = new Color(248, 216, 120);
        public static readonly Color ColumbiaBlue = new Color(164, 228, 252);
        public static readonly Color DarkCyan = new Color(0, 136, 136);
        public static readonly Color MidnightGreen = new Color(0, 64, 88);
        public static readonly Color Flame = new Color(228, 92, 16);
        public static readonly Color Coquelicot = new Color(248, 56, 0);
    }
}
