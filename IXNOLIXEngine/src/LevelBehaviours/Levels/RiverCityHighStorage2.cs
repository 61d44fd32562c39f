/*
 * A storage level that only sets its map district to RCHS central and otherwise behaves as
 * RCHSLevel does.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RiverCityHighStorage2 : RCHSLevel, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
	}
}
