// Stand-in for the Pixel3D engine's IDrawSmoothProvider.

namespace Pixel3D.Animations
{
    public interface IDrawSmoothProvider
    {
    }
}
