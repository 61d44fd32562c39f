/*
 * Underground base room whose only own behaviour is reporting the RCHSCentral map district; the
 * rest comes from UndergroundBaseLevel unchanged.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Doors;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class UndergroundBaseStorage : UndergroundBaseLevel, IAmActThreeContent
    {
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
	}
}
