/*
 * Third sewer level; it only sets its map district to Unknown and takes everything else from
 * SewersLevel.
 */
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class Sewers3 : SewersLevel, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.Unknown; } }
	}
}
