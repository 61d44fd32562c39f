// Stand-in for the Pixel3D engine's CharacterPhysics.

namespace Pixel3D.Physics
{
    public static class CharacterPhysics
    {
    }
}
