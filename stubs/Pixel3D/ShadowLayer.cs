// Stand-in for the Pixel3D engine's ShadowLayer: the shadow sprite used from a given height up.

namespace Pixel3D.Animations
{
    public struct ShadowLayer
    {
        public int startHeight;
        public SpriteRef shadowSpriteRef;

        public ShadowLayer(int startHeight, SpriteRef shadowSpriteRef)
        {
            this.startHeight = startHeight;
            this.shadowSpriteRef = shadowSpriteRef;
        }
    }
}
