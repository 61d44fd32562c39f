// Stand-in for the Pixel3D engine's Heightmap.

namespace Pixel3D
{
    public class Heightmap
    {
    }
}
