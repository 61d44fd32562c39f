/*
 * Declares a FlatironsWest level that counts as outdoors and street, with no behaviour beyond
 * these flags.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.UI;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Heroes;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class FreewayTunnelExit : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.FlatironsWest; } }
		public override bool IsOutdoors { get { return true; } }
		public override bool IsStreet { get { return true; } }
	}
}
