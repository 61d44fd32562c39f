// Stand-in for the Pixel3D engine's ICustomMaskDataWriter: stores mask words elsewhere when a package is written (the writing side of ICustomMaskDataReader).

namespace Pixel3D.Animations
{
    public interface ICustomMaskDataWriter
    {
        void Write(uint[] data);
    }
}
