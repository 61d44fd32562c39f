// Stand-in for the Pixel3D engine's IDrawObject.

namespace Pixel3D.Sorting
{
    public interface IDrawObject
    {
    }
}
