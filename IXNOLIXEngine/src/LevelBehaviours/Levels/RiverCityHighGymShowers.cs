/*
 * Gym showers level in the east school district. It only sets District and adds no scenario or
 * teleport rules of its own, leaving the rest to RCHSLevel.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighGymShowers : RCHSLevel, IAmActOneContent
	{
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSEast;
			}
		}
	}
}
