namespace IXNOLIX.Engine
{
	/// <summary>
	/// The uncompressed header bytes each data package starts with, checked before the rest is
	/// read.
	/// </summary>
	public static class MagicNumbers
	{
		public static readonly byte[] Animations = { (byte)'I', (byte)'X', (byte)'A', (byte)'N' };
		public static readonly byte[] Levels = { (byte)'I', (byte)'X', (byte)'L', (byte)'V' };
		public static readonly byte[] Masks = { (byte)'I', (byte)'X', (byte)'M', (byte)'K' };
		public static readonly byte[] Strings = { (byte)'I', (byte)'X', (byte)'S', (byte)'T' };
		public static readonly byte[] Cues = { (byte)'I', (byte)'X', (byte)'C', (byte)'U' };
		public static readonly byte[] Traits = { (byte)'I', (byte)'X', (byte)'T', (byte)'R' };
		public static readonly byte[] Audio = { (byte)'I', (byte)'X', (byte)'A', (byte)'U' };
	}
}
