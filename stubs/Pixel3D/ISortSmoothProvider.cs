// Stand-in for the Pixel3D engine's ISortSmoothProvider: the same offset, used when sorting draws.

namespace Pixel3D.Sorting
{
    public interface ISortSmoothProvider
    {
        Position GetOffset(object owner);
    }
}
