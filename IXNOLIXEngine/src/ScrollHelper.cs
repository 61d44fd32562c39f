namespace IXNOLIX.Engine
{
	public static class ScrollHelper
	{
		public static int Scroll(int tick, int windowSize, int contentSize)
		{
			//based on windowSize, contentSize, calculate a sequence in pixels.
			//return sequence value based on tick
			//60 -> 15 * 2 -> 90 -> 15*2
			int scroll = contentSize-windowSize;
			if(scroll <= 0)
				return 0;
			int horizontalP = scroll*2;
			int botWait = horizontalP;
			// E.g. an overflow of 30 gives a 270-tick cycle: 60 ticks at 0, 60 ticks scrolling out
			// at half a pixel per tick, 90 ticks held at -30, then 60 ticks back.
			int total = 60 + horizontalP + 90 + botWait;
			int moduloTick = tick % total;
			if(moduloTick < 60)
				return 0;
			if(moduloTick < 60 + horizontalP)
			{
				return -((moduloTick-60)/2);
			}
			if(moduloTick < 60 + horizontalP + 90)
			{
				return -scroll;
			}
			return -((total-moduloTick)/2);
		}
	}
}
