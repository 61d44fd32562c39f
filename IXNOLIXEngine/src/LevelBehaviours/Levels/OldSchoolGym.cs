/*
 * Marks the old school gym as Act One content in the OldRCHSWest district. Apart from the
 * district, it keeps every other behaviour from LevelBehaviour unchanged.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OldSchoolGym : LevelBehaviour, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		
	}
}
