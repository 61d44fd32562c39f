// Stand-in for the Pixel3D engine's HeightmapView.

namespace Pixel3D
{
    public struct HeightmapView
    {
    }
}
