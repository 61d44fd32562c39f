// Stand-in for the Pixel3D engine's ICustomMaskDataReader.

namespace Pixel3D.Animations
{
    public interface ICustomMaskDataReader
    {
    }
}
