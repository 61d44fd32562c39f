// Stand-in for the Pixel3D engine's Sprite.

namespace Pixel3D.Animations
{
    public class Sprite
    {
    }
}
