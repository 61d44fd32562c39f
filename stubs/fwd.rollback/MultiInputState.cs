// Stand-in for fwd.rollback (the rollback netcode library): the inputs of all four players for one frame.
using System;

namespace fwd.rollback
{
	public struct MultiInputState
	{
		public InputState Player1;
		public InputState Player2;
		public InputState Player3;
		public InputState Player4;

		public InputState this[int playerIndex]
		{
			get
			{
				switch (playerIndex)
				{
					case 0: return Player1;
					case 1: return Player2;
					case 2: return Player3;
					case 3: return Player4;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (playerIndex)
				{
					case 0: Player1 = value; break;
					case 1: Player2 = value; break;
					case 2: Player3 = value; break;
					case 3: Player4 = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}
	}
}
