/*
 * Runs the third gallery floor of the old school on AboboGallery, keyed on the
 * oldSchoolLevel3Cleared flag alone. BeginLevel empties the gallery if the floor was cleared
 * before and sets it up otherwise. BeforeUpdate records the clear the first time the level is
 * cleared, then focuses the camera on the Rubble while clearing it. On pit levels, AfterUpdate
 * runs the pit teleport every update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine; 
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OldSchoolLevelThree : AboboGallery, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (updateContext.GameState.storyProgress.oldSchoolLevel3Cleared)
			{
				ClearGallery(updateContext);
			}
			else
			{
				SetUpGallery(updateContext);
			}

			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			var rubble = GetActor<Rubble>(updateContext);
			// A Rubble camera target is dropped once no Rubble remains in the level.
			if (cameraTarget is Rubble && rubble == null)
			{
				cameraTarget = null;
			}

			if (!updateContext.GameState.storyProgress.oldSchoolLevel3Cleared)
			{
				if (LevelIsCleared(updateContext))
				{
					updateContext.GameState.storyProgress.oldSchoolLevel3Cleared = true;

					// The Rubble is looked up again before being focused and cleared. If none
					// exists, the flag is still set and the camera stays where it is.
					rubble = GetActor<Rubble>(updateContext);
					if (rubble != null)
					{
						cameraTarget = rubble;
						rubble.Clear(updateContext);
					}
				}
			}
		}

		public override void AfterUpdate(UpdateContext updateContext)
		{
			// Pit handling only runs on levels flagged isAPitLevel, and true is passed to
			// PitTeleportTick.
			if (updateContext.GameState.currentLevel.isAPitLevel)
			{
				PitTeleportTick(updateContext, true);
			}
		}
	}
}
