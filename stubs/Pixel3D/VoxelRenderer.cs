// Stand-in for the Pixel3D engine's VoxelRenderer.

namespace Pixel3D
{
    public class VoxelRenderer
    {
    }
}
