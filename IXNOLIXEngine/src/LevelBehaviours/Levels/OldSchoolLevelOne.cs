/*
 * Runs the first gallery floor of the old school, built on AboboGallery, in OldRCHSWest.
 * BeginLevel empties the gallery when the Kingpin quest is complete and this floor is already
 * cleared, and sets it up otherwise. Once the Kingpin quest is complete, BeforeUpdate watches for
 * the level to be cleared. It then records oldSchoolLevel1Cleared, points the camera at the Rubble
 * and clears it.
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
	class OldSchoolLevelOne : AboboGallery, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			bool hasKingPinSymbol = updateContext.GameState.storyProgress.KingpinQuestComplete;
			if (hasKingPinSymbol && updateContext.GameState.storyProgress.oldSchoolLevel1Cleared)
			{
				ClearGallery(updateContext);
			}
			else
			{
				SetUpGallery(updateContext);
			}

			// Spawn cleanup runs after the gallery has been set up or cleared.
			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			bool hasKingPinSymbol = updateContext.GameState.storyProgress.KingpinQuestComplete;

			// If the camera is following a Rubble and no Rubble remains, the camera target is
			// dropped, so a removed Rubble does not stay the camera target.
			var rubble = GetActor<Rubble>(updateContext);
			if (cameraTarget is Rubble && rubble == null)
			{
				cameraTarget = null;
			}

			// Without the Kingpin quest complete, clearing the level records nothing here, and the
			// floor stays set up on later visits.
			if (hasKingPinSymbol && !updateContext.GameState.storyProgress.oldSchoolLevel1Cleared)
			{
				if (LevelIsCleared(updateContext))
				{
					updateContext.GameState.storyProgress.oldSchoolLevel1Cleared = true;

					if (rubble != null)
					{
						cameraTarget = rubble;
						rubble.Clear(updateContext);
					}
				}
			}
		}
	}
}
