// Stand-in for the Pixel3D engine's AnimationSerializeContext: writes animation sets in the layout AnimationDeserializeContext reads.

using System.IO;

namespace Pixel3D.Animations.Serialization
{
    public class AnimationSerializeContext
    {
        public readonly BinaryWriter bw;
        /// <summary>When set, mask words go to it rather than into the stream.</summary>
        public ICustomMaskDataWriter customMaskDataWriter;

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

        /// <summary>OffsetX, OffsetY, Width, Height as Int32, then the packed words: inline, or through the context's mask writer when set.</summary>
        public void WriteMaskData(MaskData maskData)
        {
            bw.Write(maskData.OffsetX);
            bw.Write(maskData.OffsetY);
            bw.Write(maskData.Width);
            bw.Write(maskData.Height);
            if (customMaskDataWriter != null)
            {
                customMaskDataWriter.Write(maskData.packedData);
                return;
            }
            foreach (uint word in maskData.packedData)
            {
                bw.Write(word);
            }
        }
    }
}
