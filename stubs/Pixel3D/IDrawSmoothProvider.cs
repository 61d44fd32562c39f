// Stand-in for the Pixel3D engine's IDrawSmoothProvider: how far an object's drawing is shifted to hide a prediction correction.

namespace Pixel3D.Animations
{
    public interface IDrawSmoothProvider
    {
        Position GetOffset(object owner);
    }
}
