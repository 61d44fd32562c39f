// Stand-in for the libvorbisfile binding: P/Invoke to Debian's libvorbisfile3, which does the real decoding.
// The struct layouts are those of the C headers on 64-bit Linux (C long is 64 bits).
using System;
using System.Runtime.InteropServices;

public static unsafe class Vorbisfile
{
	const string Library = "libvorbisfile.so.3";

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate UIntPtr ReadFunction(IntPtr ptr, UIntPtr size, UIntPtr nmemb, IntPtr datasource);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int SeekFunction(IntPtr datasource, long offset, int whence);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int CloseFunction(IntPtr datasource);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate long TellFunction(IntPtr datasource);

	/// <summary>
	/// A null function tells libvorbisfile that the source cannot do that (a null seek_func makes it unseekable).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ov_callbacks
	{
		public ReadFunction read_func;
		public SeekFunction seek_func;
		public CloseFunction close_func;
		public TellFunction tell_func;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct vorbis_info
	{
		public int version;
		public int channels;
		public long rate;
		public long bitrate_upper;
		public long bitrate_nominal;
		public long bitrate_lower;
		public long bitrate_window;
		public IntPtr codec_setup;
	}

	/// <summary>
	/// 944 bytes. The decoder states are opaque here; libvorbisfile alone reads and writes them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct OggVorbis_File
	{
		public IntPtr datasource;
		public int seekable;
		public long offset;
		public long end;
		public fixed byte oy[32];             // ogg_sync_state

		public int links;
		public long* offsets;
		public long* dataoffsets;
		public long* serialnos;
		public long* pcmlengths;
		public vorbis_info* vi;
		public IntPtr vc;                     // vorbis_comment*

		public long pcm_offset;
		public int ready_state;
		public long current_serialno;
		public int current_link;

		public double bittrack;
		public double samptrack;

		public fixed byte os[408];            // ogg_stream_state
		public fixed byte vd[144];            // vorbis_dsp_state
		public fixed byte vb[192];            // vorbis_block

		public IntPtr read_func, seek_func, close_func, tell_func;   // ov_callbacks
	}

	[DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
	public static extern int ov_open_callbacks(void* datasource, OggVorbis_File* vf, byte* initial, long ibytes, ov_callbacks callbacks);

	[DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
	public static extern vorbis_info* ov_info(OggVorbis_File* vf, int link);

	[DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
	public static extern long ov_pcm_total(OggVorbis_File* vf, int i);

	[DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
	public static extern long ov_read(OggVorbis_File* vf, byte* buffer, int length, int bigendianp, int word, int sgned, int* bitstream);

	[DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
	public static extern int ov_clear(OggVorbis_File* vf);
}
