// Stand-in for the Pixel3D engine's WorldPhysics.

namespace Pixel3D
{
    public class WorldPhysics
    {
    }
}
