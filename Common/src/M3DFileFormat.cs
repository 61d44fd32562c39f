/*
 * Reads a binary M3D mesh file into an M3DFileInfo made of a fixed header, a flag, an index list
 * and then as many vertex streams as the header counts. The header's counts size every later
 * array, so the fields must be read strictly in file order. BinaryReader reads little-endian
 * values, and each stream's usage code decides how many values each vertex takes. An unknown usage
 * code throws and ends the load, and the using block closes the reader and file either way.
 */
using System;
using System.IO;
using System.Text;

using Common.Math;

namespace Common
{
    /// <summary>
    /// Fixed header to the M3D file contents
    /// </summary>
    public struct M3DHeader
    {
        /// <summary>
        /// The bytes of the magic number -->   .m3d
        /// </summary>
        public static byte[] magicNumberBytes = new byte[] { 0x2E, 0x6D, 0x33, 0x64 }; 
        /// <summary>
        /// Filled from the first four bytes of the file, which the loader prints as ASCII text.
        /// </summary>
        public uint magicNumber;

        /// <summary>
        /// Declared as uint, but the loader fills it from a single byte.
        /// </summary>
        public uint majorVersion;

        /// <summary>
        /// Like majorVersion, filled from a single byte.
        /// </summary>
        public uint minorVersion;

        /// <summary>
        /// an unused padding byte which brings it up to 4 byte alignment
        /// </summary>
        public byte unused1;

        /// <summary>
        /// an unused padding byte which brings it up to 4 byte alignment
        /// </summary>
        public byte unused2;

        /// <summary>
        /// The number of vertex streams in the file
        /// </summary>
        public int numStreams;

        /// <summary>
        /// The number of vertices which belong to each stream
        /// </summary>
        public int numVertices;

        /// <summary>
        /// The number of indices only contained in the first stream only
        /// </summary>
        public int numIndices;
    }

    /// <summary>
    /// Responsible for loading/saving M3D files
    /// </summary>
    public static class M3DFileFormat
    {
        /// <summary>
        /// Loads a <see cref="M3DFileInfo"/> struct from the given M3D file
        /// </summary>
        /// <param name="filename">The filename to load from</param>
        /// <returns>The built <see cref="M3DFileInfo"/></returns>
        public static M3DFileInfo ReadFromFile( string filename )
        {
            M3DFileInfo returnVal;
            returnVal = new M3DFileInfo();

            // File.OpenRead throws if the file cannot be opened; disposing the reader also closes
            // the file stream.
            using ( BinaryReader br = new BinaryReader( File.OpenRead( filename ) ) )
            {
                returnVal.header = new M3DHeader();

                // Header layout: a 4-byte magic number, one byte each for major and minor version,
                // two padding bytes, then three 32-bit counts, 20 bytes in all.
                returnVal.header.magicNumber = br.ReadUInt32();
                returnVal.header.majorVersion = br.ReadByte();
                returnVal.header.minorVersion = br.ReadByte();
                // The padding bytes are read only to move the stream on to the counts.
                returnVal.header.unused1 = br.ReadByte();
                returnVal.header.unused2 = br.ReadByte();

                returnVal.header.numStreams = br.ReadInt32();
                returnVal.header.numVertices = br.ReadInt32();
                returnVal.header.numIndices = br.ReadInt32();
                Console.WriteLine( "Magic Number: " + Encoding.ASCII.GetString(BitConverter.GetBytes(returnVal.header.magicNumber)) );

                // A single byte after the header; ReadBoolean gives true for any nonzero value.
                returnVal.bFillInTangentStreams = br.ReadBoolean();

                returnVal.indexInfo = new M3DIndexInfo();
                returnVal.indexInfo.indexSize = br.ReadUInt32();
                // Each index is read as 16 bits, so a numIndices of 6 takes 12 bytes after the
                // 4-byte indexSize.
                returnVal.indexInfo.indices = new UInt16[returnVal.header.numIndices];

                for ( int indexIndex = 0; indexIndex < returnVal.header.numIndices; ++indexIndex )
                {
                    returnVal.indexInfo.indices[ indexIndex ] = br.ReadUInt16();
                }

                // Streams follow the indices back to back, each opening with a 32-bit usage code
                // and a 32-bit element size.
                returnVal.vertexStreams = new M3DVertexStreamInfo[ returnVal.header.numStreams ];

                for ( int streamIndex = 0; streamIndex < returnVal.header.numStreams; ++streamIndex )
                {
                    var addToStreamInfo = new M3DVertexStreamInfo();

                    addToStreamInfo.streamUsage = ( StreamUsage )br.ReadInt32();
                    addToStreamInfo.elementSizeInBytes = br.ReadUInt32();

                    // The usage code alone sets how many values are read per vertex;
                    // elementSizeInBytes is only stored.
                    switch ( addToStreamInfo.streamUsage )
                    {
                        case StreamUsage.Position:
                        {
                            // Three floats per vertex, so 100 vertices take 1200 bytes after the
                            // 8-byte stream header.
                            Float3[] positions = new Float3[ returnVal.header.numVertices ];
                            addToStreamInfo.buffer = positions;
                            for ( int vertIndex = 0; vertIndex < returnVal.header.numVertices; ++vertIndex )
                            {
                                positions[ vertIndex ] = new Float3();
                                positions[ vertIndex ].x = br.ReadSingle();
                                positions[ vertIndex ].y = br.ReadSingle();
                                positions[ vertIndex ].z = br.ReadSingle();
                            }

                            break;
                        }
                        case StreamUsage.Normal:
                        {
                            Float3[] normals = new Float3[ returnVal.header.numVertices ];
                            addToStreamInfo.buffer = normals;

                            for ( int vertIndex = 0; vertIndex < returnVal.header.numVertices; ++vertIndex )
                            {
                                normals[ vertIndex ] = new Float3();
                                normals[ vertIndex ].x = br.ReadSingle();
                                normals[ vertIndex ].y = br.ReadSingle();
                                normals[ vertIndex ].z = br.ReadSingle();
                            }

                            break;
                        }
                        case StreamUsage.Color:
                        {
                            // One 32-bit value per vertex, kept as it is read.
                            uint[] colors = new uint[ returnVal.header.numVertices ];
                            addToStreamInfo.buffer = colors;
                            for ( int vertIndex = 0; vertIndex < returnVal.header.numVertices; ++vertIndex )
                            {
                                colors[ vertIndex ] = br.ReadUInt32();
                            }
                            break;
                        }
                        case StreamUsage.TexCoord0:
                        {
                            // Two floats per vertex, so 100 vertices take 800 bytes.
                            Float2[] texcoords0 = new Float2[ returnVal.header.numVertices ];
                            addToStreamInfo.buffer = texcoords0;
                            for ( int vertIndex = 0; vertIndex < returnVal.header.numVertices; ++vertIndex )
                            {
                                texcoords0[ vertIndex ] = new Float2();
                                texcoords0[ vertIndex ].x = br.ReadSingle();
                                texcoords0[ vertIndex ].y = br.ReadSingle();
                            }
                            break;
                        }
                        // Both usages read a single float per vertex into a float array.
                        case StreamUsage.TexCoord1:
                        case StreamUsage.TexCoord2:
                        {
                            float[] binormals = new float[ returnVal.header.numVertices ];
                            addToStreamInfo.buffer = binormals;
                            for ( int vertIndex = 0; vertIndex < returnVal.header.numVertices; ++vertIndex )
                            {
                                binormals[ vertIndex ] = br.ReadSingle();
                            }
                            break;
                        }
                        default:
                            // An unknown code stops the load, since this code has no way to tell
                            // how many bytes that stream holds.
                            throw new ArgumentOutOfRangeException();
                    }

                    // Streams are stored in the order they appear in the file.
                    returnVal.vertexStreams[ streamIndex ] = addToStreamInfo;
                }
            }

            return returnVal;
        }

    }
}
