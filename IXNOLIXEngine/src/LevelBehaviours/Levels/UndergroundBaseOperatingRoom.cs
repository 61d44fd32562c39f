/*
 * Underground base room with no behaviour of its own beyond reporting the RCHSCentral map
 * district; everything else is inherited from UndergroundBaseLevel.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Doors;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class UndergroundBaseOperatingRoom : UndergroundBaseLevel, IAmActThreeContent
    {
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
	}
}
