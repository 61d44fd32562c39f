namespace IXNOLIX.Engine.OggVorbis {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using IXNOLIX.Engine.Audio;
    using Pixel3D;

    /// <summary>
    /// audio.ixnolix: the uncompressed MagicNumbers.Audio header, an Int32 sound count, then per
    /// sound its path (string) and the byte length of its Ogg Vorbis file (Int32). The Ogg files
    /// follow the header back to back, in the same order.
    /// </summary>
    public static class ReadAudioPackage {
        public class Result {
            /// <summary>
            /// Every sound by path. Each is silent until ReadSounds has decoded it.
            /// </summary>
            public OrderedDictionary<string, SafeSoundEffect> lookup;

            public string path;
            /// <summary>Where the first Ogg file starts.</summary>
            public long dataStart;
            /// <summary>Byte lengths of the Ogg files, in lookup order.</summary>
            public int[] lengths;
        }

        public static Result ReadHeader(string path) {
            using (var br = new BinaryReader(File.OpenRead(path))) {
                for (int i = 0; i < MagicNumbers.Audio.Length; i++)
                    if (br.BaseStream.ReadByte() != MagicNumbers.Audio[i])
                        throw new Exception("Audio package is corrupt");

                int count = br.ReadInt32();
                var result = new Result { lookup = new OrderedDictionary<string, SafeSoundEffect>(count), path = path, lengths = new int[count] };
                for (int i = 0; i < count; i++) {
                    result.lookup.Add(br.ReadString(), new SafeSoundEffect(null));
                    result.lengths[i] = br.ReadInt32();
                }
                result.dataStart = br.BaseStream.Position;
                return result;
            }
        }

        /// <summary>
        /// Decodes the sounds in package order, giving each entry of the lookup its sound as soon
        /// as it is ready. Without audio hardware there is nothing to decode into.
        /// </summary>
        public static void ReadSounds(Result result) {
            if (!AudioDevice.Available)
                return;

            using (var fs = File.OpenRead(result.path)) {
                fs.Position = result.dataStart;
                for (int i = 0; i < result.lengths.Length; i++) {
                    byte[] data = new byte[result.lengths[i]];
                    fs.ReadExactly(data);
                    var entry = result.lookup.GetAt(i);
                    var soundEffect = VorbisfileDecoder.DecodeVorbis(data);
                    soundEffect.Name = entry.Key;
                    entry.Value.soundEffect = soundEffect;
                }
            }
        }
    }
}
