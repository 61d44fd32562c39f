/*
 * Controls the two boiler-room teleporters of this storage level with story flags: the vent route
 * opens once the storage air vent is destroyed, and the door route opens once Ether is defeated.
 * If a player tries the vent route while it is still intact, TryToTriggerVentHint has that player
 * say a hint line once and remembers them. After the vent is destroyed, BeforeUpdate has another
 * player remark on it and the hint-giver reply, also only once. Entering the level after the vent
 * is gone removes the StorageAirVent actor.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class RiverCityHighStorage1 : RCHSLevel, IAmActOneContent
	{
		/// <summary>
		/// The two spawn names are compared with teleporter.targetSpawn to tell the two boiler-room
		/// entrances apart; both lead to BoilerRoomLevel.
		/// </summary>
		const string VentSpawnInBoilerRoom = "RCHSStorage1Vent";
		const string DoorSpawnInBoilerRoom = "RCHSStorage1";
		const string BoilerRoomLevel = "levels\\rchs-boiler-room";

		/// <summary>
		/// Set by TryToTriggerVentHint. Once it is non-null, no further hint lines are cued, and
		/// BeforeUpdate uses it to pick who replies in the banter.
		/// </summary>
		Actors.Character playerWhoSaidThingAboutTheVent;
		/// <summary>
		/// One-shot flag, so the vent banter is attempted only once per instance of this behaviour.
		/// </summary>
		bool banterAboutVentHappened;

		public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }

		public override bool IsTeleporterAvailable(UpdateContext updateContext, Teleporter teleporter)
		{
			// Each boiler-room entrance is gated by its own story flag; any other teleporter falls
			// through to RCHSLevel.
			if (teleporter.TargetLevel == BoilerRoomLevel && teleporter.targetSpawn == VentSpawnInBoilerRoom)
			{
				return updateContext.GameState.storyProgress.storageAirVentDestroyed;
			}

			if (teleporter.TargetLevel == BoilerRoomLevel && teleporter.targetSpawn == DoorSpawnInBoilerRoom)
			{
				return updateContext.GameState.storyProgress.etherDefeated;
			}

			return base.IsTeleporterAvailable(updateContext, teleporter);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			// Removes the vent actor when the story says it is already broken, so re-entering the
			// level does not show it intact.
			bool storageAirVentDestroyed = updateContext.GameState.storyProgress.storageAirVentDestroyed;
			if (storageAirVentDestroyed)
			{
				StorageAirVent airVent = GetActor<StorageAirVent>(updateContext); //kill the air vent if its supposed to be dead already
				updateContext.Destroy(airVent);
			}
			LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
		}

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            //after the vent gets destroyed, a banter triggers after a few seconds - saying obviously that the vents destroyed.
            //(shit just got real yo)
            if (banterAboutVentHappened == false)
            {
                // The banter needs a hint-giver who is still a player; without a hint, there is no
                // banter at all.
                if (playerWhoSaidThingAboutTheVent != null && playerWhoSaidThingAboutTheVent.IsPlayer)
                {
                    if (updateContext.GameState.storyProgress.storageAirVentDestroyed)
                    {
                        byte playerWhoToldUsThingsIndex = ((Controllers.PlayerController)playerWhoSaidThingAboutTheVent.controller).playerIndex;
                        // The hint-giver's slot in speakerState is marked before CycleRandomPlayer
                        // picks the player who replies.
                        speakerState[playerWhoToldUsThingsIndex] = 1;
                        Character playerWhoRepliesToVent = LevelBehaviour.CycleRandomPlayer(updateContext, speakerState);
                        // With no other player available, no lines are cued, but the flag below is
                        // still set, so a solo game never gets this banter.
                        if (banterAboutVentHappened == false && playerWhoRepliesToVent != null && playerWhoRepliesToVent != playerWhoSaidThingAboutTheVent)
                        {
                            LevelBehaviour.CueLines(updateContext, playerWhoRepliesToVent, new TagSet(Symbols.StorageAirVent, Symbols.Defeated), playerWhoSaidThingAboutTheVent);
                            LevelBehaviour.CueLines(updateContext, playerWhoSaidThingAboutTheVent, new TagSet(Symbols.StorageAirVent, Symbols.Defeated, Symbols.Reply), playerWhoRepliesToVent);
                        }
                        banterAboutVentHappened = true;
                    }
                }
            }
        }

		/// <summary>
		/// Returning false refuses the teleport. For the vent route, TryToTriggerVentHint reports
		/// whether the vent is destroyed and, while it is intact, may cue the hint as a side
		/// effect.
		/// </summary>
		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			//do not spawn in the broken vent if
			if(teleporter.TargetLevel == BoilerRoomLevel && teleporter.targetSpawn == VentSpawnInBoilerRoom)
			{
				//the vent isnt broken
				if(!TryToTriggerVentHint(updateContext, player))
				{
					return false;
				}
			}

			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		/// <summary>
		/// Returns the vent-destroyed flag every time. The hint is cued only while the vent is
		/// intact, only for a player, and only if no one has given it yet.
		/// </summary>
		public bool TryToTriggerVentHint(UpdateContext updateContext, Character attacker)
		{
			bool storageAirVentDestroyed = updateContext.GameState.storyProgress.storageAirVentDestroyed;
			if (!storageAirVentDestroyed && playerWhoSaidThingAboutTheVent == null && attacker.IsPlayer)
			{
				// A player holding a Crowbar gets the crowbar variant of the hint lines.
				if(attacker.HeldActor is Crowbar)
				{
                    LevelBehaviour.CueLines(updateContext, attacker, new TagSet(Symbols.StorageAirVent, Symbols.Crowbar));
				}
				else
				{
                    LevelBehaviour.CueLines(updateContext, attacker, new TagSet(Symbols.StorageAirVent));
				}
				playerWhoSaidThingAboutTheVent = attacker;
			}

			return storageAirVentDestroyed;
		}
	}
}
