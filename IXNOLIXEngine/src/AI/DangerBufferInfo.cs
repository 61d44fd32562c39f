/*
 * Places a buffer region; the five-argument form widens it by the victim's X extent, and stride
 * starts equal to width.
 */
namespace IXNOLIX.Engine.AI
{
	public struct DangerBufferInfo
	{
		public int x, y;
		public int width, stride;
		public DangerBufferInfo(int x, int y, int width, int victimStartX, int victimEndX)
			: this(x+victimStartX, y, width + (victimEndX-victimStartX)-1)
		{ }
		public DangerBufferInfo(int x, int y, int width)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.stride = width;
		}
	}
}
