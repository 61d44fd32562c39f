// Stand-in for the Pixel3D engine's CubeCornerColors.

namespace Pixel3D
{
    public struct CubeCornerColors
    {
    }
}
