// Stand-in for the Pixel3D engine's Cel and SpriteRef: a frame layer and the sprite it names (never loaded, as no art is shipped).

namespace Pixel3D.Animations
{
    public class Cel
    {
        public SpriteRef spriteRef;
    }

    public struct SpriteRef
    {
        /// <summary>No art is shipped, so nothing resolves.</summary>
        public bool ResolveBestEffort(out Sprite sprite)
        {
            sprite = default(Sprite);
            return false;
        }
    }
}
