/*
 * Runs the hotel hideout: it keeps the GoldTrashCan unique and, on level start, plays
 * first-arrival lines and reveals the P-bot and the suit rack according to story progress. As in
 * the other hideouts, SpawnThing skips the placed GoldTrashCan by returning null when one is
 * already present, held or stored, and BeginLevel runs base setup before it changes the placed
 * actors.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.HideoutSwag;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.Weapons;
using System.Collections.Generic;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Hideouts
{
    internal class HideoutHotel : HideoutBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.FlatironsEast; } }

        /// <summary>
        /// Only the GoldTrashCan placement is filtered: it is skipped when one exists as an actor,
        /// is held by a player, or is stored for this level; every other Thing goes to base.
        /// </summary>
        public override Actor SpawnThing(Thing thing, UpdateContext updateContext)
        {
            if (thing.Behaviour == Symbols.GoldTrashCan)
            {
                foreach (var actor in updateContext.GameState.actors)
                    if (actor is GoldTrashCan)
                        return null;
                foreach (var player in updateContext.players)
                    if (player.HeldActor is GoldTrashCan)
                        return null;
                List<StoredWeapon> storedWeapons;
                if (updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons))
                    foreach (var item in storedWeapons)
                        if (item.type == WeaponType.GoldTrashCan)
                            return null;
            }
            return base.SpawnThing(thing, updateContext);
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Entrance lines play only on the first arrival, and the flag is set even when no
            // living player is found to speak them.
            if (!updateContext.GameState.storyProgress.arrivedAtHideoutHotel)
            {
                Actors.Character character = GetRandomAlivePlayer(updateContext);

                if (character != null)
                    CueLines(updateContext, character, new TagSet(Symbols.HideoutHotel, Symbols.Entrance));

                updateContext.GameState.storyProgress.arrivedAtHideoutHotel = true;
            }

            bool pBotUnlocked = updateContext.GameState.storyProgress.pBotUnlocked;
            // Every PBot actor is made visible and active once the story flag unlocks it;
            // otherwise the placed P-bots keep whatever state base setup gave them.
            if (pBotUnlocked)
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    PBot pBot = actor as PBot;
                    if (pBot != null)
                    {
                        pBot.visible = true;
                        pBot.active = true;
                    }
                }
            }

            SuitParts suitParts = updateContext.GameState.storyProgress.suitParts;

            // The suit rack shows only after at least one suit part is collected; it takes the
            // saved parts and restarts in IdleState so it shows them.
            if (suitParts != SuitParts.None)
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    SuitRack suitRack = actor as SuitRack;

                    if (suitRack != null)
                    {
                        suitRack.visible = true;
                        suitRack.active = true;
                        suitRack.parts = suitParts;
                        suitRack.SetState<SuitRack.IdleState>(updateContext);
                    }
                }
            }
        }
    }
}
