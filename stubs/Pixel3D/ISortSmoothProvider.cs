// Stand-in for the Pixel3D engine's ISortSmoothProvider.

namespace Pixel3D.Sorting
{
    public interface ISortSmoothProvider
    {
    }
}
