/*
 * Runs the rooftop flashback level, where Simon is fought as a boss and his defeat closes the
 * flashback. When the level is cleared and story progress allows, BeforeUpdate spawns Simon with a
 * pipe and starts the SimonBossFight scenario; if Simon later disappears, it marks him defeated.
 * On defeat every player is checked against the unlocked roster and may be swapped to a random
 * available character. The game then moves to the flashback-end cutscene. SimonBossFight waits for
 * a player within 100 on X, plays lines picked by the first player's character, then starts the
 * fight.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using System;
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using Pixel3D.Animations;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Actors.Effects;
    using IXNOLIX.Engine.Actors.OG;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.Story;
    using IXNOLIX.Engine.Unlocks;

    // Rooftop flashback level where Simon is fought as a boss.
    // After beating the boss, the flashback ends.

    internal class FlashbackSchoolRooftop : FlashbackLevel
    {
        #region OG Scenarios

        private enum Scenarios : sbyte
        {
            None = -1,
            SimonBossFight = 0,
        }

        #endregion

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.Flashback;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Set when Simon is spawned; a missing Simon counts as a defeat only after this is true.
        /// </summary>
        private bool simonAppeared;

        /// <summary>
        /// Teleporting must first pass BossWantsToTeleport for Simon, which is given simonDefeated;
        /// the base rule decides only when that returns true.
        /// </summary>
        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            if (!this.BossWantsToTeleport<Simon>(ambulator, updateContext.GameState.storyProgress.simonDefeated, teleporter, updateContext))
            {
                return false;
            }

            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        #region Update routine

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            // Boss killed?
            if (!updateContext.GameState.storyProgress.simonDefeated && this.simonAppeared)
            {
                // Once Simon has spawned, his absence from the actors is taken as his defeat,
                // whatever removed him.
                if (this.GetActor<Simon>(updateContext, true) == null)
                {
                    updateContext.GameState.storyProgress.simonDefeated = true;
                }
            }

            // This branch also runs when simonDefeated was already true on entry, which ends the
            // flashback without a fight.
            if (updateContext.GameState.storyProgress.simonDefeated)
            {
                // Scenario complete
                updateContext.GameState.RegisterEndFlashback(updateContext);

                var characters = updateContext.GetAllPlayers(true);
                foreach (var c in characters)
                {
                    PlayerController pc = (PlayerController)c.controller;
                    // Default heroes are unlocked before the check, so the mask test counts them
                    // as available.
                    pc.unlockCollection.UnlockDefaultHeros();
                    // If the player's current character is not available under the mask, a random
                    // available one replaces it with skin index 0. The mask is built from
                    // wonAndResetStory and the exclusive-unlock flag. CharacterType.None means
                    // nothing could be picked, and the player keeps the current character.
                    ulong mask = UnlockCollection.GetMaskFor(false, false, updateContext.GameState.storyProgress.wonAndResetStory, pc.unlockCollection.HasExclusiveKunioAndRiki);
                    if (!pc.unlockCollection.IsAvailable(c.Type, mask))
                    {
                        CharacterType type = pc.unlockCollection.GetRandomAvailable(updateContext.random, mask);
                        if (type != CharacterType.None)
                        {
                            AnimationSet newAnimationSet = updateContext.Definitions.GetAnimationSet(type, new UnsanitizedSkinIndex(0));
                            updateContext.GameState.ChangePlayer(updateContext, pc.playerIndex, newAnimationSet);
                        }
                    }
                }

                // The key holds an escaped backslash, so the lookup is for
                // cutscenes\flashback-end; players arrive at DefaultSpawn.
                var level = updateContext.Definitions.levels["cutscenes\\flashback-end"];
                updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
            }
            else
            {
                // Open gate?
                bool bossReady = updateContext.GameState.storyProgress.ShouldSimonAppear;

                if (!this.simonAppeared && LevelIsCleared(updateContext))
                {
                    if (bossReady)
                    {
                        // time to tell the other player the boss is here!
                        updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.simon, true, this);
                        var simon = Simon.CreateBoss(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Simon][0].position, Team.Evil);
                        simon.EquipWeapon(updateContext, WeaponType.Pipe, false);
                        updateContext.GameState.actors.Add(simon);
                        // Starts the scenario at step 0; simonAppeared then blocks any further
                        // spawn from this branch.
                        this.SetScenario(updateContext, (sbyte)Scenarios.SimonBossFight);
                        this.simonAppeared = true;
                    }
                }
            }
        }

        #endregion

        #region OG Scenarios

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return owner is Simon && this.currentScenarioStep != -1;
        }

        /// <summary>
        /// Simon is handed InputState.None while under story control; any other owner goes to the
        /// base rule.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            if (owner is Simon)
            {
                nextInputState = fwd.rollback.InputState.None;
                return true;
            }

            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Only steps 0 and 1 belong to SimonBossFight; any other step ends the scenario.
            if (this.currentScenarioStep >= 0 && this.currentScenarioStep < 2)
                return this.SimonBossFight(updateContext);

            // Scenario complete
            return -1;
        }

        /// <summary>
        /// Step 0 waits for a nearby player and cues Simon's lines; step 1 starts the fight when
        /// they end. An interruption on any tick starts the fight early.
        /// </summary>
        public sbyte SimonBossFight(UpdateContext updateContext)
        {
            var player = GetFirstPlayer(updateContext);
            if (player == null)
                return -1;

            // Get a copy of the boss object.
            // If there's no boss, or he just released us, then:
            var simon = this.GetActor<Simon>(updateContext, true);
            if (simon == null)
                return -1;

            // we want to make sure the boss stays
            // facing the correct way after the dialogue
            FacingHelper.FaceBestCombatTarget(simon, updateContext);

            // Check if the player has interrupted me early!
            if (WasInterrupted<Simon>(simon, updateContext))
            {
                FightHelper.StartBossFight(this, simon, updateContext);
                return -1;
            }

            // Pick dialogue
            string timeSymbol;
            // The extra tag for Simon's lines comes from the first player's behaviour name. A
            // group of names maps to Flashback, "Kunio" and "Riki" map to their own symbols,
            // "Alex" and "Ryan" map to Old, and any other name maps to Future.
            switch (player.animationSet.behaviour)
            {
                case "Ivan":
                case "Otis":
                case "Tex":
                case "Randy":
                case "Andy":
                case "Squid":
                case "Plague":
                case "Cowboy":
                    timeSymbol = Symbols.Flashback;
                    break;
                case "Kunio":
                    timeSymbol = Symbols.Kunio;
                    break;
                case "Riki":
                    timeSymbol = Symbols.Riki;
                    break;
                case "Alex":
                case "Ryan":
                    timeSymbol = Symbols.Old;
                    break;
                default:
                    timeSymbol = Symbols.Future;
                    break;
            }

            switch (currentScenarioStep)
            {
                // Simon slides in
                case (sbyte)Scenarios.SimonBossFight:
                    // Wait until a player is close to Simon
                    var simpos = simon.position;
                    // Any player within 100 on X triggers the lines, but they are addressed to the
                    // first player, whose character also picked timeSymbol.
                    foreach (var character in updateContext.players)
                    {
                        var pos = character.position.ToWorldZero;
                        var dist = Math.Abs(pos.X - simpos.X);

                        if (dist < 100)
                        {
                            cameraTarget = simon;
                            LevelBehaviour.CueLines<Simon>(
                                updateContext,
                                simon,
                                new TagSet(Symbols.Simon, Symbols.Entrance, timeSymbol),
                                player,
                                true);
                            return 1;
                        }
                    }
                    return 0;

                // Play dialogue + Fight!
                case 1:
                    // The fight starts once Simon's lines are done.
                    if (FinishedMyDialogue(simon, updateContext))
                    {
                        FightHelper.StartBossFight(this, simon, updateContext);
                        return -1;
                    }
                    return 1;
            }

            return -1;
        }
        #endregion



    }
}
