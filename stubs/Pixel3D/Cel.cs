// Stand-in for the Pixel3D engine's Cel.

namespace Pixel3D.Animations
{
    public class Cel
    {
    }
}
