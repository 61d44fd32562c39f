/*
 * Builds small M3D files by hand in temp files and checks how M3DFileFormat.ReadFromFile parses
 * them. The layout is a header, then the ushort indices, then each vertex stream as a usage code
 * and a per-vertex byte size followed by its elements. WriteHeader writes the header part that
 * both tests share, and each test writes the body that follows it. One test reads a well-formed
 * file with a position stream and a color stream. The other expects an unknown usage code, and a
 * file that ends too soon, to throw.
 */
using System;
using System.IO;
using Common;
using Common.Math;
using Xunit;

namespace Tests.Common
{
    public class M3DFileFormatTests
    {
        static string WriteFile(Action<BinaryWriter> write)
        {
            string path = Path.GetTempFileName();
            using (var bw = new BinaryWriter(File.Create(path)))
                write(bw);
            return path;
        }

        static void WriteHeader(BinaryWriter bw, int streams, int vertices, int indices)
        {
            // The header holds the magic bytes, then four version bytes (major 1 and minor 2, as
            // the first test asserts), then the stream, vertex and index counts, the
            // fill-in-tangents flag, and a final uint.
            bw.Write(M3DHeader.magicNumberBytes);
            bw.Write(new byte[] { 1, 2, 0, 0 });
            bw.Write(streams);
            bw.Write(vertices);
            bw.Write(indices);
            bw.Write(true);
            bw.Write(2u);
        }

        [Fact]
        public void ReadsHeaderIndicesAndStreamsInFileOrder()
        {
            string path = WriteFile(bw =>
            {
                WriteHeader(bw, 2, 2, 3);
                // There are three indices to match the header's index count of 3, and they come
                // before any stream.
                bw.Write((ushort)0); bw.Write((ushort)1); bw.Write((ushort)1);
                // The position stream has 12 bytes per vertex, which is three floats, and holds
                // two vertices, so positions[1].z is the sixth float, 6.
                bw.Write((int)StreamUsage.Position); bw.Write(12u);
                bw.Write(1f); bw.Write(2f); bw.Write(3f);
                bw.Write(4f); bw.Write(5f); bw.Write(6f);
                // The color stream has 4 bytes per vertex and is read back as uints in file order.
                bw.Write((int)StreamUsage.Color); bw.Write(4u);
                bw.Write(0xFF00FF00u); bw.Write(0x12345678u);
            });

            M3DFileInfo info = M3DFileFormat.ReadFromFile(path);

            Assert.Equal(BitConverter.ToUInt32(M3DHeader.magicNumberBytes, 0), info.header.magicNumber);
            Assert.Equal(1u, info.header.majorVersion);
            Assert.Equal(2u, info.header.minorVersion);
            Assert.True(info.bFillInTangentStreams);
            Assert.Equal(new ushort[] { 0, 1, 1 }, info.indexInfo.indices);
            var positions = Assert.IsType<Float3[]>(info.vertexStreams[0].buffer);
            Assert.Equal(6f, positions[1].z);
            Assert.Equal(new uint[] { 0xFF00FF00u, 0x12345678u }, info.vertexStreams[1].buffer);
        }

        [Fact]
        public void UnknownStreamUsageAndShortFileThrow()
        {
            string unknown = WriteFile(bw =>
            {
                WriteHeader(bw, 1, 1, 0);
                // Usage code 99 is expected to be unknown to the reader and to be rejected before
                // its elements are read.
                bw.Write(99); bw.Write(4u); bw.Write(0u);
            });
            Assert.Throws<ArgumentOutOfRangeException>(() => M3DFileFormat.ReadFromFile(unknown));

            // The header announces one stream of four vertices, but the file ends right after the
            // header.
            string shortFile = WriteFile(bw => WriteHeader(bw, 1, 4, 0));
            Assert.Throws<EndOfStreamException>(() => M3DFileFormat.ReadFromFile(shortFile));
        }
    }
}
