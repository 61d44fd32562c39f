// Stand-in for the Pixel3D engine's Mask: a tagged mask of an animation frame.

using Microsoft.Xna.Framework;

namespace Pixel3D.Animations
{
    public class Mask
    {
        public MaskData maskData = new MaskData();
        /// <summary>True when the mask was made from the art's alpha rather than drawn.</summary>
        public bool isGeneratedAlphaMask;

        public Rectangle Bounds
        {
            get { return maskData.Bounds; }
        }

        public TransformedMaskData GetTransformedMaskData(Position position, bool flipX)
        {
            return new TransformedMaskData(maskData, flipX, position.ToWorldZero);
        }
    }
}
