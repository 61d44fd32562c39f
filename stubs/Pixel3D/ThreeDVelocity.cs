// Stand-in for the Pixel3D engine's ThreeDVelocity: a PackedVelocity for each axis.

namespace Pixel3D
{
    public struct ThreeDVelocity
    {
        public PackedVelocity X;
        public PackedVelocity Y;
        public PackedVelocity Z;
    }
}
