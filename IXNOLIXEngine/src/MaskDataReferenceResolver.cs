/*
 * Resolves mask data by reference. Each Read call takes a 32-bit index from the shared binary
 * reader and returns the preloaded packed array at that position in the list.
 */
using System.Collections.Generic;
using System.IO;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    class MaskDataReferenceResolver : ICustomMaskDataReader
    {
        private BinaryReader br;
        private List<uint[]> packedDataArrays;

        public MaskDataReferenceResolver(List<uint[]> packedDataArrays, BinaryReader br)
        {
            this.packedDataArrays = packedDataArrays;
            this.br = br;
        }

        public uint[] Read(int length)
        {
            var indexOfDataArray = br.ReadInt32();
            return packedDataArrays[indexOfDataArray];
        }
    }
}
