// Stand-in for the Pixel3D engine's AnimationDeserializeContext: reads animation sets from a package stream.

using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Pixel3D.Animations.Serialization
{
    public class AnimationDeserializeContext
    {
        public readonly BinaryReader br;
        public readonly ImageBundle imageBundle;
        public readonly GraphicsDevice graphicsDevice;
        /// <summary>When set, mask words come from it rather than from the stream.</summary>
        public ICustomMaskDataReader customMaskDataReader;

        public AnimationDeserializeContext(BinaryReader br, ImageBundle imageBundle, GraphicsDevice graphicsDevice)
        {
            this.br = br;
            this.imageBundle = imageBundle;
            this.graphicsDevice = graphicsDevice;
        }

        public TagSet ReadTagSet()
        {
            int count = br.ReadInt32();
            string[] tags = new string[count];
            for (int i = 0; i < count; i++)
            {
                tags[i] = br.ReadString();
            }
            return new TagSet(tags);
        }

        /// <summary>A Boolean "present", then the heights as Data2D bytes and the DefaultHeight byte.</summary>
        public Heightmap ReadNullableHeightmap()
        {
            return br.ReadBoolean() ? new Heightmap(br.ReadData2DBytes(), br.ReadByte()) : null;
        }

        /// <summary>OffsetX, OffsetY, Width, Height as Int32, then the packed words.</summary>
        public MaskData ReadMaskData()
        {
            MaskData maskData = new MaskData(new Microsoft.Xna.Framework.Rectangle(br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32()));
            int length = maskData.packedData.Length;
            if (customMaskDataReader != null)
            {
                maskData.packedData = customMaskDataReader.Read(length);
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    maskData.packedData[i] = br.ReadUInt32();
                }
            }
            return maskData;
        }
    }
}
