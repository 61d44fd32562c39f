/*
 * Geography classroom in the central school district. Class is in session while gangs are not
 * hostile, and once they are, only after oldSchoolLevel1Cleared is set.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighGeography : ClassroomLevel, IAmActOneContent
	{
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSCentral;
			}
		}

		public override bool IsClassInSession(UpdateContext updateContext)
		{
			// For example, hostile gangs with the first old-school level not yet cleared give
			// false.
			if (!updateContext.GameState.storyProgress.GangsAreHostile)
			{
				return true;
			}
			if (updateContext.GameState.storyProgress.oldSchoolLevel1Cleared)
			{
				return true;
			}
			return false;
		}
	}
}
