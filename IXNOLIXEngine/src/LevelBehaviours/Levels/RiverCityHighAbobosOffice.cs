/*
 * Abobo's office in the RCHS Central district. When principalInOffice is true on level start,
 * Abobo spawns in a talking state and a dialogue scenario is queued. That scenario ends in a boss
 * fight. Enemy spawns and leaving through teleporters are held back until the fight is resolved.
 * Lines differ for a first meeting, a rematch, a Paul in the party and a party with no weapons.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class RiverCityHighAbobosOffice : RCHSLevel, IAmActOneContent
    {
        /// <summary>
        /// While true, timed and regular enemy spawns stop and story triggers spawn Abobo.
        /// </summary>
        public bool principalInOffice = false;
        bool aboboAppeared = false;

        /// <summary>
        /// Set on the first scenario tick that finds Abobo, which stops BeforeUpdate from queuing
        /// the scenario again.
        /// </summary>
        bool aboboTriggered = false;

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RCHSCentral;
            }
        }

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            if (!principalInOffice)
            {
                base.DynamicSpawnTick(updateContext);
            }
        }

        /// <summary>
        /// Enemies also stay away while gangs are not hostile.
        /// </summary>
        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            if (principalInOffice || !updateContext.GameState.storyProgress.GangsAreHostile)
            {
                return;
            }
            base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // Non-player ambulators can't use teleporters here until Abobo has been defeated.
            if(!updateContext.GameState.storyProgress.aboboDefeated)
            {
                return false;
            }
            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // Players are held in only during the principal setup, and only until Abobo is
            // defeated.
            if(principalInOffice && !updateContext.GameState.storyProgress.aboboDefeated)
            {
                return false;
            }
            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);
            if(principalInOffice)
            {
                // Abobo spawns at the level's first Abobo position and is added straight to the
                // actor list.
                Position spawn = updateContext.GameState.currentLevel.positions[Symbols.Abobo][0].position;
                Abobo abobo = Abobo.CreateBoss(updateContext, spawn, Team.Evil);
                abobo.SetState<TalkingState>(updateContext, false);
                updateContext.GameState.actors.Add(abobo);
                aboboAppeared = true;
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if(aboboAppeared && !aboboTriggered)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.AboboBossFight);
            }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Only the non-player Abobo is under story control, and only while a scenario step is
            // active.
            return !owner.IsPlayer && owner is Abobo && currentScenarioStep != (sbyte)Scenarios.None;
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return AboboBossFight(updateContext);
            }
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Each case returns the next step; Scenarios.None ends the scenario. Interrupting Abobo at
        /// any step skips the talk and starts the fight at once.
        /// </summary>
        public sbyte AboboBossFight(UpdateContext updateContext)
        {
            Abobo abobo = GetActor<Abobo>(updateContext);
            if (abobo == null)
            {
                return (sbyte)Scenarios.None;
            }
            aboboTriggered = true;
            if (WasInterrupted(abobo, updateContext))
            {
                FightHelper.StartBossFight(this, abobo, updateContext);
                return (sbyte)Scenarios.None;
            }
            switch (currentScenarioStep)
            {
                case 0:
                    cameraTarget = abobo;
                    // A first meeting uses the entrance lines. A rematch uses the curtain-call
                    // lines aimed at the first player, or the entrance lines if there is no
                    // player.
                    if(!updateContext.GameState.storyProgress.aboboDefeated)
                    {
                        CueLines(updateContext, abobo, new TagSet(new[] { Symbols.Abobo, Symbols.Entrance }));
                    }
                    else
                    {
                        Character interruptedBy = GetFirstPlayer(updateContext);
                        if (interruptedBy == null)
                        {
                            CueLines(updateContext, abobo, new TagSet(new[] { Symbols.Abobo, Symbols.Entrance }));
                        }
                        else
                        {
                            CueLines(updateContext, abobo, new TagSet(new[] { Symbols.Abobo, Symbols.CurtainCall }), interruptedBy);
                        }
                    }
                    return 1;
                case 1:
                    if (FinishedMyDialogue(abobo, updateContext))
                    {
                        return 2;
                    }
                    return 1;
                case 2:
                    // Players only answer on a first meeting; a rematch goes on through steps 3
                    // and 4 without new lines.
                    if(!updateContext.GameState.storyProgress.aboboDefeated)
                    {
                        CueLinesToRandomPlayers(updateContext, new TagSet(new[] { Symbols.Player, Symbols.Abobo, Symbols.Entrance }));
                    }
                    return 3;
                case 3:
                    if (FinishedAllPlayerDialogue(updateContext))
                    {
                        return 4;
                    }
                    return 3;
                case 4:
                    if(!updateContext.GameState.storyProgress.aboboDefeated)
                    {
                        // Only the first Paul found gets the Paul line and the character bonus.
                        foreach (Character character in updateContext.players)
                        {
                            if (character is Actors.Heroes.Paul)
                            {
                                CueLines(updateContext, abobo, new TagSet(new[] { Symbols.Abobo, Symbols.Paul }), character);
                                if (updateContext.achievementTracker != null)
                                {
                                    updateContext.achievementTracker.RegisterCharacterStoryBonus(character.GetPlayerIndex(), abobo.Type);
                                }
                                break;
                            }
                        }
                        // A held Weapon or the presence of Paul cancels the weapon line. For
                        // example, a party of Paul plus one unarmed player gets the Paul line but
                        // no weapon line.
                        bool weaponless = true;
                        foreach (Character character in updateContext.players)
                        {
                            if (character.HeldActor is Actors.Weapons.Weapon || character is Actors.Heroes.Paul)
                            {
                                weaponless = false;
                                break;
                            }
                        }
                        if (weaponless)
                        {
                            CueLines(updateContext, abobo, new TagSet(new[] { Symbols.Abobo, Symbols.Weapon }));
                            if (updateContext.achievementTracker != null)
                            {
                                // With no weapon in the party, every player gets the weapon story
                                // bonus.
                                foreach (Character character in updateContext.players)
                                {
                                    updateContext.achievementTracker.RegisterWeaponStoryBonus(character.GetPlayerIndex(), abobo.Type);
                                }
                            }
                        }
                    }
                    return 5;
                case 5:
                    // The fight starts only after Abobo's last line, whether it came from step 4
                    // or from earlier in a rematch.
                    if (FinishedMyDialogue(abobo, updateContext))
                    {
                        FightHelper.StartBossFight(this, abobo, updateContext);
                        return (sbyte)Scenarios.None;
                    }
                    return 5;
            }
            return (sbyte)Scenarios.None;
        }

        enum Scenarios : sbyte
        {
            None = -1,
            AboboBossFight
        }

    }
}
