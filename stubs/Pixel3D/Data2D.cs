// Stand-in for the Pixel3D engine's Data2D.

namespace Pixel3D
{
    public class Data2D<T>
    {
    }
}
