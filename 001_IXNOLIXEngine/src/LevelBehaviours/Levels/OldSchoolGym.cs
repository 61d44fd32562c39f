using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Enemies;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.ContentReloader;
using IXNOLIX.Engine.Console;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Magic;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Noises;
using IXNOLIX.Engine.Pickups;
using IXNOLIX.Engine.SaveLoad;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Engine;
using Pixel3D.Game;
using Pixel3D.Input;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	/// <summary>
	/// Act-one gym in Old RCHS West. It derives from LevelBehaviour rather than OldSchool and does
	/// not override IsOutdoors.
	/// </summary>
	class OldSchoolGym : LevelBehaviour, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		
	}
}
