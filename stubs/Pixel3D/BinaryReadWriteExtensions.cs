// Stand-in for the Pixel3D engine's BinaryReader/BinaryWriter helpers. A nullable value is a Boolean "has value", then the value.

using System.IO;
using Microsoft.Xna.Framework;

namespace Pixel3D
{
    public static class BinaryReadWriteExtensions
    {
        /// <summary>Writes the value and returns it, so a presence flag can lead an if.</summary>
        public static bool WriteBoolean(this BinaryWriter bw, bool value)
        {
            bw.Write(value);
            return value;
        }

        public static void WriteNullableString(this BinaryWriter bw, string value)
        {
            bw.Write(value != null);
            if (value != null)
            {
                bw.Write(value);
            }
        }

        public static string ReadNullableString(this BinaryReader br)
        {
            return br.ReadBoolean() ? br.ReadString() : null;
        }

        public static int? ReadNullableInt(this BinaryReader br)
        {
            return br.ReadBoolean() ? br.ReadInt32() : (int?)null;
        }

        public static void WriteNullableSingle(this BinaryWriter bw, float? value)
        {
            bw.Write(value.HasValue);
            if (value.HasValue)
            {
                bw.Write(value.Value);
            }
        }

        public static float? ReadNullableSingle(this BinaryReader br)
        {
            return br.ReadBoolean() ? br.ReadSingle() : (float?)null;
        }

        /// <summary>X, Y, Z as Int32.</summary>
        public static void Write(this BinaryWriter bw, Position position)
        {
            bw.Write(position.X);
            bw.Write(position.Y);
            bw.Write(position.Z);
        }

        public static Position ReadPosition(this BinaryReader br)
        {
            return new Position(br.ReadInt32(), br.ReadInt32(), br.ReadInt32());
        }

        /// <summary>OffsetX, OffsetY, Width, Height as Int32, then the bytes row by row.</summary>
        public static void WriteData2DBytes(this BinaryWriter bw, Data2D<byte> data)
        {
            bw.Write(data.OffsetX);
            bw.Write(data.OffsetY);
            bw.Write(data.Width);
            bw.Write(data.Height);
            bw.Write(data.Data, 0, data.Width * data.Height);
        }

        public static Data2D<byte> ReadData2DBytes(this BinaryReader br)
        {
            Data2D<byte> data = new Data2D<byte>(new Rectangle(br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32()));
            data.Data = br.ReadBytes(data.Data.Length);
            return data;
        }
    }
}
