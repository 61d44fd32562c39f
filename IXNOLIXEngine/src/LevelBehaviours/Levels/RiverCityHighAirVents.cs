/*
 * Marks an RCHSEast air vent level as Act One content and overrides DynamicSpawnTick with an empty
 * body, so no dynamic spawns happen.
 */
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RiverCityHighAirVents : RCHSLevel, IAmActOneContent, IDoNotAutoSpawnEnemies
	{
		public override MapDistrict District
		{
			get { return MapDistrict.RCHSEast; }
		}

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// Do nothing!
		}
	}
}
