/*
 * Runs the school boiler room, where the Ether boss appears after the room is cleared and a player
 * comes near. BeforeUpdate creates Ether and starts the EtherBossFight scenario. ScenarioTick then
 * steps EtherBossFight through entrance dialogue, optional character and weapon lines, and the
 * start of the fight. Story mode lasts while the scenario runs and Ether exists; during it,
 * Ether's input and all input while Ether is entering are blanked. The etherAppeared flag keeps
 * Ether from being created twice.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class RiverCityHighBoilerRoom : RCHSLevel, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.RCHSEast; } }

        /// <summary>
        /// Becomes true once Ether is created, so the appearance check below runs only until it
        /// succeeds.
        /// </summary>
        private bool etherAppeared;
        /// <summary>
        /// Scenario steps are sbyte values: None (-1) means no scenario, and EtherBossFight is step
        /// 0, where the fight scenario begins.
        /// </summary>
        private enum Scenarios : sbyte { None = -1, EtherBossFight }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Boiler room lines play on each entry until Ether is defeated, with the speaker taken
            // from CycleRandomPlayer using speakerState.
            if (!updateContext.GameState.storyProgress.etherDefeated)
            {
                Actors.Character character = LevelBehaviour.CycleRandomPlayer(updateContext, this.speakerState);

                if (character != null)
                    CueLines(updateContext, character, new TagSet(Symbols.BoilerRoom));
            }
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // Teleport requests go through BossWantsToTeleport for Ether, given whether Ether is
            // defeated, and base is asked only when that allows it.
            if (!BossWantsToTeleport<Ether>(ambulator, updateContext.GameState.storyProgress.etherDefeated, teleporter, updateContext))
                return false;

            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            bool shouldEtherAppear = updateContext.GameState.storyProgress.ShouldEtherAppear;

            // Ether is only considered after the room is cleared and before it has appeared, and
            // only while ShouldEtherAppear holds. The scenario and Ether start once a player is
            // within 150 on X of Ether's placed position.
            if (LevelIsCleared(updateContext) && etherAppeared == false)
            {
                if (shouldEtherAppear)
                {
                    var position = updateContext.GameState.currentLevel.positions[Symbols.Ether][0].position;
                    if (TryStartScenarioIfAnyPlayerWithinXRangeOf(updateContext, position, 150, (sbyte)RiverCityHighBoilerRoom.Scenarios.EtherBossFight))
                    {
                        var ether = Ether.CreateBoss(updateContext, position, Team.Evil);
                        // Ether is added to the actor list and then turned to face its best combat
                        // target.
                        updateContext.GameState.actors.Add(ether);

                        FacingHelper.FaceBestCombatTarget(ether, updateContext);

                        etherAppeared = true;
                    }
                }
            }

            base.BeforeUpdate(updateContext);
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            var ether = GetActor<Ether>(updateContext);

            // Story mode holds only while a scenario step is active and Ether exists, so it ends
            // if Ether is gone.
            if (currentScenarioStep != (sbyte)RiverCityHighBoilerRoom.Scenarios.None && ether != null)
                return true;

            return false;
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            // Ether itself gets no input during story mode, and neither does anyone else while
            // Ether is in EntranceState; other cases go to base.
            if (owner is Ether)
            {
                nextInputState = new InputState();
                return true;
            }

            var ether = GetActor<Ether>(updateContext);

            if (ether != null)
            {
                if (ether.CurrentState is Character.EntranceState)
                {
                    nextInputState = new InputState();
                    return true;
                }
            }

            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Any step at or above EtherBossFight (0) belongs to the Ether scenario. A negative
            // step returns None.
            if (currentScenarioStep >= (sbyte)RiverCityHighBoilerRoom.Scenarios.EtherBossFight)
                return EtherBossFight(updateContext);

            return (sbyte)RiverCityHighBoilerRoom.Scenarios.None;
        }

        /// <summary>
        /// Returns the next scenario step: it stays on the same step while waiting for dialogue,
        /// moves ahead when ready, and returns None to end the scenario.
        /// </summary>
        public sbyte EtherBossFight(UpdateContext updateContext)
        {
            Ether ether = GetActor<Ether>(updateContext);
            // A missing Ether ends the scenario.
            if (ether == null)
                return (sbyte)RiverCityHighBoilerRoom.Scenarios.None;

            // If Ether is interrupted during the scenario, the cutscene is cut short and the boss
            // fight starts at once.
            if (LevelBehaviour.WasInterrupted(ether, updateContext))
            {
                FightHelper.StartBossFight(this, ether, updateContext);
                return (sbyte)RiverCityHighBoilerRoom.Scenarios.None;
            }

            switch (currentScenarioStep)
            {
                case 0:
                    this.cameraTarget = ether;
                    updateContext.GameState.dialogue.Clear();
                    // A defeated Ether gets curtain-call lines instead of its entrance lines.
                    CueLines(updateContext, ether, updateContext.GameState.storyProgress.etherDefeated ? new TagSet(Symbols.Ether, Symbols.CurtainCall) : new TagSet(Symbols.Ether, Symbols.Entrance));
                    return 1;
                case 1:
                    if (FinishedMyDialogue(ether, updateContext))
                        return 2;
                    return 1;
                case 2:
                    if (!updateContext.GameState.storyProgress.etherDefeated)
                    {
                        // Before Ether's first defeat, the first player found who is Alex or Kunio
                        // triggers extra lines aimed at that character and a character story bonus
                        // when an achievement tracker exists. The loop breaks after one match.
                        foreach (var character in updateContext.players)
                        {
                            if (character is Alex || character is Kunio)
                            {
                                CueLines(updateContext, ether, new TagSet(Symbols.Ether, Symbols.Alex), character);

                                if (updateContext.achievementTracker != null)
                                    updateContext.achievementTracker.RegisterCharacterStoryBonus(character.GetPlayerIndex(), ether.Type);
                                break;
                            }
                        }

                        // Separately, the first player holding a Rake triggers weapon lines and a
                        // weapon story bonus, again for one player at most.
                        foreach (var character in updateContext.players)
                        {
                            if (character.HeldActor is Rake)
                            {
                                CueLines(updateContext, ether, new TagSet(Symbols.Ether, Symbols.Weapon));

                                if (updateContext.achievementTracker != null)
                                    updateContext.achievementTracker.RegisterWeaponStoryBonus(character.GetPlayerIndex(), ether.Type);
                                break;
                            }
                        }
                    }
                    return 3;
                case 3:
                    // The fight starts only after Ether finishes speaking, and returning None ends
                    // the scenario.
                    if (FinishedMyDialogue(ether, updateContext))
                    {
                        FightHelper.StartBossFight(this, ether, updateContext);
                        return (sbyte)RiverCityHighBoilerRoom.Scenarios.None;
                    }
                    return 3;
            }
            return (sbyte)RiverCityHighBoilerRoom.Scenarios.None;
        }
    }
}
