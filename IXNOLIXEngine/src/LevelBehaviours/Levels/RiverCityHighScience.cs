/*
 * Science classroom in the central school district. Class runs while gangs are not hostile, then
 * resumes only when oldSchoolLevel3Cleared is set.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighScience : ClassroomLevel, IAmActOneContent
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
			// For example, hostile gangs with the third old-school level not cleared give false,
			// so no class runs.
			if (!updateContext.GameState.storyProgress.GangsAreHostile)
			{
				return true;
			}
			if (updateContext.GameState.storyProgress.oldSchoolLevel3Cleared)
			{
				return true;
			}
			return false;
		}
	}
}
