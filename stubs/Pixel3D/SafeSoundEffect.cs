// Stand-in for the Pixel3D engine's SafeSoundEffect.

namespace Pixel3D.Audio
{
    public class SafeSoundEffect
    {
    }
}
