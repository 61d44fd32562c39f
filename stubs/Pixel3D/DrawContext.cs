// Stand-in for the Pixel3D engine's DrawContext.

namespace Pixel3D.Animations
{
    public class DrawContext
    {
    }
}
