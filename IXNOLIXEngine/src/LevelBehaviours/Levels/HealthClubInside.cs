/*
 * Interior level that only reports the OakHillEast district and otherwise keeps the base
 * LevelBehaviour behaviour.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.UI;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs.Backers;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class HealthClubInside : LevelBehaviour, IAmActOneContent
    {
		public override MapDistrict District { get { return MapDistrict.OakHillEast; } }
	}
}
