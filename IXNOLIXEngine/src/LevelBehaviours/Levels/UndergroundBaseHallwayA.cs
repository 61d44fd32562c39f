/*
 * Underground base hallway whose doors and enemy spawns depend on story progress. BeginLevel shuts
 * the hallway doors until the duplicannon is defeated, and BeforeUpdate opens any still-closed
 * ones once it is defeated or the level is cleared. After the game is won, the right door stays
 * shut on both paths and enemies spawn as Motor City control robots. A one-time tutorial popup
 * runs as a scenario started from BeginLevelStoryTriggers and stepped by ScenarioTick.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Levels;
using static IXNOLIX.Engine.Actors.Ambulator;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class UndergroundBaseHallwayA : UndergroundBaseLevel, IAmActThreeContent
	{
		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
		public override bool CanSpawnFromTheSky => true;

		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// Unused
		}

		/// <summary>
		/// For a Duplotron fight, enemies are spawned before normal spawns are stopped.
		/// </summary>
		/// <param name="updateContext"></param>
		/// <param name="gangChoices"></param>
		/// <param name="avoidRegion"></param>
		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
		{
			// After winning, gangs spawn combat-controlled on Team.MotorCity at random
			// spawn-region or walkable spots, in place of the base spawns.
			if (updateContext.GameState.storyProgress.WonTheGame)
			{
				// final showdown, spawn an unending barrage of control robots to keep the duplicannon company
				SpawnFactory.SpawnGangsAtBeginningOfLevel(updateContext, gangChoices, ControllerType.Combat, Team.MotorCity,
					SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable, null, avoidRegion, 3);
			}
			else
			{
				base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
			}
		}

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			// Returning false refuses the teleport to the final-form level once the game is won;
			// every other teleporter falls through to the base rule.
			if (teleporter.TargetLevel == "levels\\underground-base-final-form" && updateContext.GameState.storyProgress.WonTheGame)
			{
				return false;
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			foreach (var o in updateContext.GameState.actors)
			{
				if (o is UndergroundBaseHallwayDoor)
				{
					UndergroundBaseHallwayDoor door = o as UndergroundBaseHallwayDoor;
					// A won game forces the right door shut. Every other door closes with a sound
					// while the duplicannon is undefeated, and otherwise is set open without a
					// sound.
					if (updateContext.GameState.storyProgress.WonTheGame && door is UndergroundBaseHallwayDoorRight)
					{
						// keep the right door closed so the duplicannon stays in the pit
						updateContext.PlayCueWorld(CueName.SubwayDoorsCloseSound, door);
						door.Close(updateContext);
					}
					else if (!updateContext.GameState.storyProgress.duplicannonDefeated)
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
						// Skipping doors that are already open keeps the open sound from replaying
						// on every update while the condition holds.
						if ((o as UndergroundBaseHallwayDoor).IsOpen)
						{
							continue;
						}
						var door = o as UndergroundBaseHallwayDoor;
						if (updateContext.GameState.storyProgress.WonTheGame && door is UndergroundBaseHallwayDoorRight)
						{
							// keep right door closed so that we can keep duplannon in the pit once he's defeated
							continue;
						}
						updateContext.PlayCueWorld(CueName.SubwayDoorsOpenSound, door);
						door.Open(updateContext);
					}
				}
			}
		}

		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);
			if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial2)
			{
				// Started only while the tutorial flag is unset; step 1 of Base2Tutorial sets it.
				SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Base2Tutorial);
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			// Any non-negative step goes to Base2Tutorial, the only scenario here; -1 matches
			// Scenarios.None.
			if (this.currentScenarioStep >= 0)
			{
				return this.Base2Tutorial(updateContext);
			}
			return -1;
		}

		private enum Scenarios : sbyte { None = -1, Base2Tutorial }
		public sbyte Base2Tutorial(UpdateContext updateContext)
		{
			Character player = GetFirstPlayer(updateContext);
			// With no player the scenario ends at -1 without setting the flag.
			if (player == null) { return -1; }
			switch (currentScenarioStep)
			{
				// Step 0 rechecks the flag, shows the popup for the first player's controller and
				// moves to step 1.
				case 0:
					if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial2)
					{
						PlayerController controller = (PlayerController)player.controller;
						PopUp(updateContext, controller.playerIndex, Symbols.Base2Tutorial, Symbols.UndergroundBaseTutorialTitle);
						return 1;
					}
					return -1;
				case 1:
					// Returns 1 while the popup is open, so the flag is set only after it closes;
					// leaving earlier shows the tutorial again on the next visit.
					if (this.popupMenu != null) { return 1; }
					updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial2 = true;
					return -1;
				default:
					return -1;
			}
		}
	}
}
