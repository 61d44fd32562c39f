// Stand-in for the Pixel3D engine's Mask: a tagged mask of an animation frame.

namespace Pixel3D.Animations
{
    public class Mask
    {
        public MaskData maskData = new MaskData();

        public TransformedMaskData GetTransformedMaskData(Position position, bool flipX)
        {
            return new TransformedMaskData(maskData, flipX, position.ToWorldZero);
        }
    }
}
