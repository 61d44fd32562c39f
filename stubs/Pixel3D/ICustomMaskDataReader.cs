// Stand-in for the Pixel3D engine's ICustomMaskDataReader: supplies mask words that a package stores elsewhere.

namespace Pixel3D.Animations
{
    public interface ICustomMaskDataReader
    {
        uint[] Read(int length);
    }
}
