/*
 * Frames local-data streams with a leading Int32 format version. The serialize context writes the
 * version as soon as it is constructed. The deserialize context reads it and throws for any
 * version newer than formatVersion. Readers then check Version to skip fields that older data
 * lacks.
 */
using System;
using System.IO;

namespace IXNOLIX.Engine.LocalData
{
    public class LocalDataDeserializeContext
    {
        public readonly BinaryReader br;

        public LocalDataDeserializeContext(BinaryReader br)
        {
            this.br = br;
            Version = br.ReadInt32();
            // Older versions are accepted; LocalSettings, for example, reads rumble only when
            // Version is at least 2.
            if (Version > LocalDataSerializeContext.formatVersion)
            {
                throw new Exception("Tried to load local data with a version that is too new");
            }
        }
        public int Version { get; private set; }
    }
    public class LocalDataSerializeContext
    {
        /// <summary>
        /// Data written with a higher constant is rejected by any reader whose formatVersion is
        /// lower.
        /// </summary>
        public const int formatVersion = 2;
        public readonly BinaryWriter bw;

        public LocalDataSerializeContext(BinaryWriter bw, int version = formatVersion)
        {
            this.bw = bw;
            Version = version;

            // The version is written before any field, matching the read order in
            // LocalDataDeserializeContext.
            bw.Write(Version);
        }
        public int Version { get; private set; }
    }
}
