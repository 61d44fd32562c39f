// Stand-in for the Pixel3D engine's CubeCornerColors: the colour at each corner of a debug box.

using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public struct CubeCornerColors
    {
        public Color BottomFrontLeft;
        public Color BottomBackLeft;
        public Color BottomFrontRight;
        public Color BottomBackRight;
        public Color TopFrontLeft;
        public Color TopBackLeft;
        public Color TopFrontRight;
        public Color TopBackRight;
    }
}
