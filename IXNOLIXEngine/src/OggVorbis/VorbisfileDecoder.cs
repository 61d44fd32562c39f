/*
 * Sets up unmanaged pieces for feeding in-memory Ogg Vorbis data to the native vorbisfile decoder.
 * These are a callbacks table that supplies only a read function, a memcpy import from the C
 * runtime, and a pointer-range struct describing the buffer.
 */
namespace IXNOLIX.Engine.OggVorbis {
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Xna.Framework.Audio;

    static partial class VorbisfileDecoder {
        /// <summary>
        /// Seek, tell and close are null, so vorbisfile treats the stream as unseekable.
        /// </summary>
        private static Vorbisfile.ov_callbacks staticCallbacks = new Vorbisfile.ov_callbacks {
            read_func = BufferReadFunc,
            seek_func = null,
            close_func = null,
            tell_func = null
        };
        
        #region interop. deal with memory, system stuff
        [System.Security.SuppressUnmanagedCodeSecurity]
        [DllImport("msvcrt.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern unsafe void* memcpy(void *dest, void *src, UIntPtr byteCount);
        
        // Fake file to be abstracted by the callbacks
        private unsafe struct FakeFile {
            /// <summary>
            /// The start and end pointers bound the buffer, and position marks the current read
            /// point within it.
            /// </summary>
            public byte* start;
            public byte* position;
            public byte* end;
        }
        #endregion
    }
}
