/*
 * Runs the outdoor warehouse exit level, where the Pink Bee boss appears once the level is
 * cleared, if story progress says it should. A scenario step counter drives two scripted
 * sequences. The boss intro (steps 0 to 3) starts when a player comes within 150 units of the boss
 * or the boss is interrupted. The post-defeat sequence (steps 4 to 7) brings in Alex and Ryan to
 * speak. BeforeUpdate watches story flags and actors to start these sequences, and ScenarioTick
 * routes each step to the matching method, which returns the next step or None to stop.
 */
using System;
using fwd.rollback;
using Common;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
    internal class AbandonedWarehouseExit : LevelBehaviour, IAmActOneContent {
        /// <summary>
        /// Set once the boss has been spawned and never cleared, so the boss is spawned at most
        /// once.
        /// </summary>
        bool pinkBeeAppeared;
        /// <summary>
        /// Set by the first fight scenario step; it stops the proximity and interrupt checks from
        /// starting the intro again.
        /// </summary>
        bool pinkBeeTriggered;

        // post battle cinematic
        bool dueForPostlude;

        /// <summary>
        /// The values are scenario step numbers: the fight uses 0 to 3 and the defeat sequence uses
        /// 4 and up, so ScenarioTick routes by range.
        /// </summary>
        private enum Scenarios : sbyte {
            None = -1,
            PinkBeeBossFight,
            PinkBeeDefeated = 4,
        }

        public override MapDistrict District { get { return MapDistrict.OakHillWest; } }
        public override bool IsOutdoors { get { return true; } }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState) {
            // make good ai on this level a no-op
            if (owner.team == Team.Good && !owner.IsPlayer) {
                // Returning true with an empty input state leaves non-player Good actors idle;
                // players and other teams fall through to the base.
                nextInputState = default(InputState);
                return true;
            }
            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext) {
            // Teleporting is refused when the boss check fails; otherwise the base decides.
            if (!this.BossWantsToTeleport<PinkBee>(
                ambulator,
                updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse,
                teleporter,
                updateContext))
                return false;
            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            bool willDefeatBeeWithoutLasers = updateContext.GameState.storyProgress.ShouldPinkBeeAppear;

            // The postlude starts at most once, and only when the fight has been triggered, the
            // defeat flag is set and no Pink Bee actor remains.
            if (!dueForPostlude && pinkBeeTriggered && updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) {
                // the player may defeat pink bee with a weapon during Scenario 0, so put it here to catch that most time
                // plus, with this method, kind of teleporting out of the fight or suiciding in combat doesn't have any bad consequences
                PinkBee boss = this.GetActor<PinkBee>(updateContext);
                if (boss == null) {
                    SetScenario(updateContext, (sbyte) Scenarios.PinkBeeDefeated);
                    dueForPostlude = true;
                }
            }

            if (!pinkBeeAppeared) {
                if (willDefeatBeeWithoutLasers && LevelIsCleared(updateContext)) {
                    // The first position tagged PinkBee in the level is used as the spawn point.
                    Position pinkBeeOrigin = updateContext.GameState.currentLevel.positions[Symbols.PinkBee][0].position;
                    updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.pinkBee, true, this);
                    PinkBee pinkBee = PinkBee.CreateBoss(updateContext, pinkBeeOrigin, Team.Evil);
                    updateContext.GameState.actors.Add(pinkBee);
                    // Turned to face its best combat target as soon as it spawns.
                    FacingHelper.FaceBestCombatTarget(pinkBee, updateContext);
                    pinkBeeAppeared = true;
                }
            }

            if (!pinkBeeTriggered) {
                // Starts step 0 when any player is within 150 units on x of the boss.
                this.TryStartScenarioIfAnyPlayerWithinXRangeOf<PinkBee>(updateContext, 150, (sbyte) Scenarios.PinkBeeBossFight);
            }

            if (pinkBeeAppeared && !pinkBeeTriggered) {
                PinkBee boss = this.GetActor<PinkBee>(updateContext);
                if (boss != null) {
                    // Interrupting the boss before the intro begins still starts the fight
                    // scenario; SetScenarioIfNotStarted avoids restarting a scenario that is
                    // already running.
                    if (WasInterrupted(boss, updateContext)) {
                        SetScenarioIfNotStarted(updateContext, (sbyte) Scenarios.PinkBeeBossFight);
                    }
                }
            }
        }

        public override sbyte ScenarioTick(UpdateContext updateContext) {
            // Steps 0 to 3 belong to the fight and 4 and up to the defeat sequence; anything below
            // 0 ends the scenario.
            if (currentScenarioStep >= (sbyte) Scenarios.PinkBeeBossFight && currentScenarioStep < (sbyte) Scenarios.PinkBeeDefeated) {
                return PinkBeeBossFight(updateContext);
            }

            else if (currentScenarioStep >= (sbyte) Scenarios.PinkBeeDefeated) {
                return PinkBeeDefeated(updateContext);
            }

            return (sbyte) Scenarios.None;
        }

        public sbyte PinkBeeDefeated(UpdateContext updateContext) {
            switch (currentScenarioStep) {
                case 4:
                    // foundAlex stays true only when no Alex actor exists, and only then is Alex
                    // spawned; Ryan below follows the same rule, so neither is duplicated.
                    bool foundAlex = true;
                    foreach (var actor in updateContext.GameState.actors) {
                        if (actor is Alex) {
                            foundAlex = false;
                            break;
                        }
                    }
                    if (foundAlex) {
                        var alexOrigin = updateContext.GameState.currentLevel.positions[Symbols.Alex][0].position;
                        var alex = Alex.Create(updateContext, alexOrigin, ControllerType.Combat, Team.Good);
                        // Put in the flash-in state before being spawned.
                        alex.SetState<MortalHost.FlashInState>(updateContext, false);
                        updateContext.Spawn(alex);
                    }

                    bool foundRyan = true;
                    foreach (var actor in updateContext.GameState.actors) {
                        if (actor is Ryan) {
                            foundRyan = false;
                            break;
                        }
                    }
                    if (foundRyan) {
                        var ryanOrigin = updateContext.GameState.currentLevel.positions[Symbols.Ryan][0].position;
                        var ryan = Ryan.Create(updateContext, ryanOrigin, ControllerType.Combat, Team.Good);
                        ryan.SetState<MortalHost.FlashInState>(updateContext, false);
                        updateContext.Spawn(ryan);
                    }

                    // Spawning and dialogue happen on separate steps, so the new actors already
                    // exist when step 5 looks them up.
                    return 5;
                case 5:
                    Alex alexBoss = this.GetActor<Alex>(updateContext);
                    cameraTarget = alexBoss;
                    // The camera moves to the speaker and their earlier lines are cleared before
                    // the new line is cued; step 6 does the same for Ryan.
                    LevelBehaviour.ClearMyDialogue(alexBoss, updateContext);
                    LevelBehaviour.CueLines(updateContext, alexBoss, new TagSet(Symbols.PinkBee, Symbols.Hurt, Symbols.Alex), null, true);
                    return 6;
                case 6:
                    Ryan ryanBoss = this.GetActor<Ryan>(updateContext);
                    cameraTarget = ryanBoss;
                    LevelBehaviour.ClearMyDialogue(ryanBoss, updateContext);
                    LevelBehaviour.CueLines(updateContext, ryanBoss, new TagSet(Symbols.PinkBee, Symbols.Hurt, Symbols.Ryan), null, true);
                    return 7;
                case 7:
                    // Step 7 repeats every tick until all dialogue is done, then releases the
                    // camera and ends the scenario.
                    if (FinishedAllDialogue(updateContext)) {
                        cameraTarget = null;
                        return (sbyte) Scenarios.None;
                    }
                    return 7; // repeat step
                default:
                    return (sbyte) Scenarios.None;
            }
        }

        public sbyte PinkBeeBossFight(UpdateContext updateContext) {
            // Set on every call, so BeforeUpdate stops trying to start the intro once any fight
            // step has run.
            pinkBeeTriggered = true;
            PinkBee boss = this.GetActor<PinkBee>(updateContext);
            if (boss == null) {
                return (sbyte) Scenarios.None;
            }
            // Interrupting the boss at any step skips the rest of the intro and starts the fight
            // at once.
            if (WasInterrupted(boss, updateContext)) {
                FightHelper.StartBossFight(this, boss, updateContext);
                return (sbyte) Scenarios.None;
            }
            switch (currentScenarioStep) {
                case 0:
                    cameraTarget = boss;
                    updateContext.GameState.dialogue.Clear();
                    CueLines(updateContext, boss, new TagSet(Symbols.PinkBee, Symbols.Entrance), null, true);
                    return 1;
                case 1:
                    if (FinishedMyDialogue(boss, updateContext))
                        return 2;
                    break;
                case 2:
                    // Bonus lines are cued only while the defeat flag is unset. The first player
                    // who is Chris gets a line and a character bonus, and separately the first
                    // player holding an ice block gets the weapon line and a weapon bonus.
                    if(!updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse) {
                        foreach (Character player in updateContext.players) {
                            if (player is Chris) {
                                CueLines(updateContext, boss, new TagSet(Symbols.PinkBee, Symbols.Chris), player, true);
                                updateContext.achievementTracker?.RegisterCharacterStoryBonus(player.GetPlayerIndex(), boss.Type);
                                break;
                            }
                        }
                        foreach (Character character in updateContext.players) {
                            if (character.HeldActor is IceBlock) {
                                CueLines(updateContext, boss, new TagSet(Symbols.PinkBee, Symbols.Weapon), null, true);
                                updateContext.achievementTracker?.RegisterWeaponStoryBonus(character.GetPlayerIndex(), boss.Type);
                                break;
                            }
                        }
                    }
                    // Step 3 waits for any bonus lines to finish before the fight starts.
                    return 3;
                case 3:
                    if (FinishedMyDialogue(boss, updateContext)) {
                        FightHelper.StartBossFight(this, boss, updateContext);
                        return (sbyte) Scenarios.None;
                    }
                    break;
                default:
                    return (sbyte) Scenarios.None;
            }
            // Returning the same step makes steps 1 and 3 wait across ticks until the boss's
            // dialogue is finished.
            return currentScenarioStep;
        }
    }
}
