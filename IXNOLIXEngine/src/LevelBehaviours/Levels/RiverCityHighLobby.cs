/*
 * Handles the school lobby. BeginLevel removes the chains once the first mission is given and
 * caches or removes the air vent according to story progress. While gangs are hostile and the vent
 * stands, a player within 100 of it starts AirVentHint. When that hint ends it sets
 * arrivedAtLobbyInEscapeMode, so it does not repeat. Passage to the air vents needs the vent
 * destroyed in the story, gone from the level and teleportDelay run down to zero.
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
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighLobby : RCHSLevel
	{
		enum Scenarios : sbyte 
		{
			None = -1,
			AirVentHint = 0,
		}
		
		/// <summary>
		/// Looked up in BeginLevel; BeforeUpdate and the hint camera use this cached reference.
		/// </summary>
		LobbyAirVent vent;
		/// <summary>
		/// Counts down by one per BeforeUpdate while above zero. Any nonzero value blocks the
		/// air-vent teleporter.
		/// </summary>
		public byte teleportDelay;
		
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSCentral;
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
			{
				return AirVentHint(updateContext);
			}
			return -1;
		}

		public sbyte AirVentHint(UpdateContext updateContext)
		{
			Character character = LevelBehaviour.GetFirstPlayer(updateContext);
			if (character == null)
			{
				return -1;
			}
			sbyte b = currentScenarioStep;
			switch (b)
			{
			// Step 0 points the camera at the vent and cues the hint to random players. Step 1
			// waits until every line ends, and then the code below closes the scenario.
			case 0:
				cameraTarget = vent;
				CueLinesToRandomPlayers(updateContext, new TagSet(new[]
				{
					Symbols.LobbyHint
				}), null, true);
				return 1;
			case 1:
				if (!FinishedAllDialogue(updateContext))
				{
					return 1;
				}
				break; 
			}
			cameraTarget = null;
			updateContext.GameState.storyProgress.arrivedAtLobbyInEscapeMode = true;
			return -1;
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			// Proto at step 2 or above and any Civilian-team owner get base control. All others,
			// players included, receive an empty input and the call returns true.
			if (currentScenarioStep >= 2 && owner is Proto)
			{
				return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
			}
			bool civilian = owner.team == Team.Civilian;
			if (!civilian)
			{
				nextInputState = 0;
				return true;
			}
			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			bool firstMissionGiven = updateContext.GameState.storyProgress.firstMissionGiven;
			if (firstMissionGiven)
			{
				foreach (Actor actor in updateContext.GameState.actors)
				{
					if (actor is IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1.LobbyChains)
					{
						updateContext.Destroy(actor);
					}
				}
			}
			bool lobbyAirVentDestroyed = updateContext.GameState.storyProgress.lobbyAirVentDestroyed;
			// The vent is cached even when it is destroyed just after. The hint condition in
			// BeforeUpdate still checks lobbyAirVentDestroyed.
			vent = GetActor<LobbyAirVent>(updateContext, true);
			if (lobbyAirVentDestroyed)
			{
				updateContext.Destroy(vent);
			}
			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			if (teleporter.TargetLevel == "levels\\rchs-air-vents")
			{
				// All three must hold: the story flag is set, no LobbyAirVent actor is left and
				// teleportDelay is zero.
				if (!updateContext.GameState.storyProgress.lobbyAirVentDestroyed)
				{
					return false;
				}
				LobbyAirVent lobbyAirVent = GetActor<LobbyAirVent>(updateContext, true);
				if (lobbyAirVent != null)
				{
					return false;
				}
				if (teleportDelay > 0)
				{
					return false;
				}
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			bool airVentHintDue = !updateContext.GameState.storyProgress.arrivedAtLobbyInEscapeMode && vent != null && !updateContext.GameState.storyProgress.lobbyAirVentDestroyed && updateContext.GameState.storyProgress.GangsAreHostile;
			if (vent != null)
			{
				if (airVentHintDue && NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, vent.position, 100))
				{
					SetScenarioIfNotStarted(updateContext, 0);
				}
			}
			if (teleportDelay > 0)
			{
				teleportDelay -= 1;
			}
		}
	}
}
