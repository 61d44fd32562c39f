/*
 * Underground base hallway that keeps its doors shut until the duplicannon is defeated or the
 * level is cleared, and runs a one-time tutorial popup. BeginLevel closes the doors with a sound
 * while the duplicannon lives, and otherwise sets them open silently. BeforeUpdate opens each
 * still-closed door once either condition holds. The tutorial is started from
 * BeginLevelStoryTriggers and advanced by ScenarioTick through Base3Tutorial.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using System.Reflection.Emit;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class UndergroundBaseHallwayB  : UndergroundBaseLevel, IAmActThreeContent
	{
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
		public override bool CanSpawnFromTheSky => true;

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// Unused
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			foreach (var o in updateContext.GameState.actors)
			{
				if (o is UndergroundBaseHallwayDoor)
				{
					UndergroundBaseHallwayDoor door = o as UndergroundBaseHallwayDoor;
					if (!updateContext.GameState.storyProgress.duplicannonDefeated)
					{
						updateContext.PlayCueWorld(CueName.SubwayDoorsCloseSound, door);
						door.Close(updateContext);
					}
					else
					{
						door.SetAsOpened(updateContext);
					}
				}
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			bool shouldOpenDoors = updateContext.GameState.storyProgress.duplicannonDefeated || LevelIsCleared(updateContext);
			if (shouldOpenDoors)
			{
				foreach (var o in updateContext.GameState.actors)
				{
					if (o is UndergroundBaseHallwayDoor)
					{
						// Already-open doors are skipped so the open sound plays once per door
						// rather than on every update.
						if ((o as UndergroundBaseHallwayDoor).IsOpen)
						{
							continue;
						}
						var door = o as UndergroundBaseHallwayDoor;
						updateContext.PlayCueWorld(CueName.SubwayDoorsOpenSound, door);
						door.Open(updateContext);
					}
				}
			}
		}

		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);
			if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial3)
			{
				// Started only while firstTimeUndergroundBaseTutorial3 is unset; step 1 of
				// Base3Tutorial sets it.
				SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Base3Tutorial);
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (this.currentScenarioStep >= 0)
			{
				return this.Base3Tutorial(updateContext);
			}
			return -1;
		}

		private enum Scenarios : sbyte { None = -1, Base3Tutorial }
		public sbyte Base3Tutorial(UpdateContext updateContext)
		{
			Character player = GetFirstPlayer(updateContext);
			// With no player the scenario ends without setting the flag.
			if (player == null) { return -1; }
			switch (currentScenarioStep)
			{
				// Step 0 shows the popup for the first player's controller. Step 1 keeps returning
				// 1 until popupMenu is null, then sets the flag and ends with -1.
				case 0:
					if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial3)
					{
						PlayerController controller = (PlayerController)player.controller;
						PopUp(updateContext, controller.playerIndex, Symbols.Base3Tutorial, Symbols.UndergroundBaseTutorialTitle);
						return 1;
					}
					return -1;
				case 1:
					if (this.popupMenu != null) { return 1; }
					updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial3 = true;
					return -1;
				default:
					return -1;
			}
		}

	}
}
