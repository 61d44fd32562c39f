// Stand-in for the Pixel3D engine's ShadowCasterList: the shadows registered for a frame (no art, so they are only collected).

using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Pixel3D.Animations
{
    public class ShadowCasterList
    {
        public struct ShadowCaster
        {
            public List<ShadowLayer> layers;
            public Bounds bounds;
            public int startX;
            public int endX;
            public Position position;
            public Position shadowOffset;
            public bool facingLeft;
            public Color color;
            public int tag;
        }

        public readonly List<ShadowCaster> casters = new List<ShadowCaster>();

        public void Clear()
        {
            casters.Clear();
        }

        public void AddShadowCaster(List<ShadowLayer> layers, Bounds bounds, int startX, int endX, Position position, Position shadowOffset, bool facingLeft, Color? color = null, int tag = -1)
        {
            casters.Add(new ShadowCaster
            {
                layers = layers,
                bounds = bounds,
                startX = startX,
                endX = endX,
                position = position,
                shadowOffset = shadowOffset,
                facingLeft = facingLeft,
                color = color ?? Color.White,
                tag = tag,
            });
        }
    }
}
