// Stand-in for the Pixel3D engine's CharacterPhysicsInfo.

namespace Pixel3D.Physics
{
    public struct CharacterPhysicsInfo
    {
    }
}
