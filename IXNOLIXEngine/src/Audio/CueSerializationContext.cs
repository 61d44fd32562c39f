/*
 * Wraps a binary reader or writer together with the cue format version. The version is written or
 * read as a leading 32-bit integer before any sound data, so Sound can branch on it when writing
 * or reading fields.
 */
using System.IO;
using Pixel3D;


namespace IXNOLIX.Engine.Audio
{
    public class CueDeserializeContext
    {
        public readonly BinaryReader br;

        public CueDeserializeContext(BinaryReader br)
        {
            this.br = br;
            this.Version = br.ReadInt32();

            // Older versions are accepted, and readers gate fields on Version; anything above
            // formatVersion (4) is rejected because its layout is unknown.
            if (this.Version > CueSerializeContext.formatVersion)
            {
                throw new System.Exception("Tried to load Cue with a version that is too new");
            }
        }

        public int Version
        {
            get;
            private set;
        }

        public Sound ReadSound()
        {
            return new Sound(this);
        }
    }

    public class CueSerializeContext
    {
        public const int formatVersion = 4;

        public readonly BinaryWriter bw;

        public CueSerializeContext(BinaryWriter bw) : this(bw, formatVersion) { }

        public CueSerializeContext(BinaryWriter bw, int version)
        {
            this.bw = bw;
            this.Version = version;
            bw.Write(this.Version);
        }

        public int Version
        {
            get;
            private set;
        }

        public void WriteSound(Sound sound)
        {
            sound.Serialize(this);
        }
    }
}
