namespace IXNOLIX.Engine.OggVorbis {
    using System;
    using System.IO;
    using Microsoft.Xna.Framework.Audio;

    static partial class VorbisfileDecoder {
        /// <summary>
        /// libvorbisfile's read callback over a FakeFile: copies as many whole items as remain,
        /// up to nmemb, and returns how many it copied (0 at the end of the buffer).
        /// </summary>
        private static unsafe UIntPtr BufferReadFunc(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr datasource) {
            FakeFile* file = (FakeFile*)datasource;
            ulong items = Math.Min((ulong)nmemb, (ulong)(file->end - file->position) / (ulong)size);
            ulong bytes = items * (ulong)size;
            memcpy((void*)ptr, file->position, (UIntPtr)bytes);
            file->position += bytes;
            return (UIntPtr)items;
        }

        /// <summary>
        /// Decodes a whole Ogg Vorbis file to 16-bit PCM. The source cannot seek, so its length
        /// is unknown until it has been read to the end.
        /// </summary>
        public static unsafe SoundEffect DecodeVorbis(byte[] data) {
            fixed (byte* start = data) {
                FakeFile file = new FakeFile { start = start, position = start, end = start + data.Length };
                Vorbisfile.OggVorbis_File vf;
                if (Vorbisfile.ov_open_callbacks(&file, &vf, null, 0, staticCallbacks) != 0)
                    throw new InvalidDataException("Not an Ogg Vorbis stream");

                try {
                    Vorbisfile.vorbis_info* info = Vorbisfile.ov_info(&vf, -1);
                    var pcm = new MemoryStream();
                    byte* chunk = stackalloc byte[4096];
                    int bitstream;
                    long read;
                    while ((read = Vorbisfile.ov_read(&vf, chunk, 4096, 0, 2, 1, &bitstream)) > 0)
                        pcm.Write(new ReadOnlySpan<byte>(chunk, (int)read));

                    return new SoundEffect(pcm.GetBuffer(), 0, (int)pcm.Length, (int)info->rate, (AudioChannels)info->channels, 0, 0);
                }
                finally {
                    Vorbisfile.ov_clear(&vf);
                }
            }
        }
    }
}
