/*
 * Holds X walk and dodge ranges plus ground heights; the default value is invalid because its walk
 * range is empty.
 */
using System;
using Pixel3D;

namespace IXNOLIX.Engine.AI
{
	public struct CombatLine
	{
		public Range walkRangeX, dodgeRangeX;
		public int targetGroundHeight;
		public int minGroundHeight, maxGroundHeight;

		public static CombatLine Invalid { get { return new CombatLine(); } }

		public bool IsValid { get { return walkRangeX.start < walkRangeX.end; } }
		public int Size { get { return walkRangeX.Size; } }
	}
}
