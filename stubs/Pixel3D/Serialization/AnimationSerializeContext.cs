// Stand-in for the Pixel3D engine's AnimationSerializeContext: writes animation sets in the layout AnimationDeserializeContext reads.

using System.IO;

namespace Pixel3D.Animations.Serialization
{
    public class AnimationSerializeContext
    {
        public readonly BinaryWriter bw;

        public AnimationSerializeContext(BinaryWriter bw)
        {
            this.bw = bw;
        }

        public void WriteTagSet(TagSet tags)
        {
            bw.Write(tags.Count);
            foreach (string tag in tags)
            {
                bw.Write(tag);
            }
        }

        public void WriteNullableHeightmap(Heightmap heightmap)
        {
            bw.Write(heightmap != null);
            if (heightmap != null)
            {
                bw.WriteData2DBytes(heightmap.heights);
                bw.Write(heightmap.DefaultHeight);
            }
        }

        /// <summary>OffsetX, OffsetY, Width, Height as Int32, then the packed words (always inline).</summary>
        public void WriteMaskData(MaskData maskData)
        {
            bw.Write(maskData.OffsetX);
            bw.Write(maskData.OffsetY);
            bw.Write(maskData.Width);
            bw.Write(maskData.Height);
            foreach (uint word in maskData.packedData)
            {
                bw.Write(word);
            }
        }
    }
}
