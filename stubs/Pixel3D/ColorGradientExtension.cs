// Stand-in for the Pixel3D engine's ColorGradientExtension: colour ramps for debug views.

using System;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public static class ColorGradientExtension
    {
        /// <summary>Heights from low (blue) to high (red).</summary>
        public static readonly Color[] defaultHeightGradient = { Color.DarkBlue, Color.Blue, Color.Green, Color.Yellow, Color.Red };
        public static readonly Color[] zoneHeightGradient = { Color.DarkMagenta, Color.Magenta, Color.Pink, Color.White };
        /// <summary>Danger times from soon (red) to late (transparent).</summary>
        public static readonly Color[] dangerZoneGradient = { Color.Red, Color.Orange, Color.Yellow, Color.Transparent };

        /// <summary>The colour for value, where 0 is the gradient's first stop and 255 its last.</summary>
        public static Color GetColorFromGradient(Color[] gradient, int value)
        {
            float position = Math.Clamp(value, 0, 255) / 255f * (gradient.Length - 1);
            int index = Math.Min((int)position, gradient.Length - 2);
            return Color.Lerp(gradient[index], gradient[index + 1], position - index);
        }
    }
}
