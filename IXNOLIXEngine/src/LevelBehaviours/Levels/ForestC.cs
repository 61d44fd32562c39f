/*
 * Runs the western-forest bee boss encounter. BeforeUpdate spawns PinkBee and PurpleBee once the
 * level is cleared and the story allows it. It then starts the scripted scenario when a player
 * comes near PinkBee or a bee is interrupted. ScenarioTick drives BeesBossFight step by step
 * through dialogue and optional story bonuses until both boss fights begin. Two flags limit the
 * spawn to once and stop the start checks after the script first runs, and the teleport overrides
 * hold players and bees here until the bees are beaten.
 */
using System;

using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

using Random = System.Random;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestC : LevelBehaviour, IAmActTwoContent
    {
        /// <summary>
        /// Set once both bees have been spawned; it blocks a second spawn and enables the
        /// interruption check in BeforeUpdate.
        /// </summary>
        bool beesAppeared;
        /// <summary>
        /// Set as soon as BeesBossFight first runs, which stops BeforeUpdate from trying to start
        /// the scenario again.
        /// </summary>
        bool beesTriggered;

        /// <summary>
        /// Step values for currentScenarioStep: None (-1) means no scenario is running, and
        /// BeesBossFight (0) is the first step of the bee script.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,
            BeesBossFight = 0
        }

        public override MapDistrict District
        {
            get { return MapDistrict.ForestWest; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool HasSquirrels
        {
            get
            {
                return true;
            }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            SpawnSquirrels(updateContext);
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // Each bee is checked against its own defeated flag; if either check returns false,
            // the teleport is refused without consulting the base rule.
            if (!BossWantsToTeleport<PurpleBee>(ambulator, updateContext.GameState.storyProgress.purpleBeeDefeatedInForest, teleporter, updateContext))
            {
                return false;
            }

            if (!BossWantsToTeleport<PinkBee>(ambulator, updateContext.GameState.storyProgress.pinkBeeDefeatedInForest, teleporter, updateContext))
            {
                return false;
            }

            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // The exit to forest-b opens only when both bees are marked defeated in the forest;
            // every other target falls back to the base rule.
            if (teleporter.TargetLevel == "levels\\forest-b")
            {
                return (updateContext.GameState.storyProgress.pinkBeeDefeatedInForest) && updateContext.GameState.storyProgress.purpleBeeDefeatedInForest;
            }

            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            var open = updateContext.GameState.storyProgress.ShouldBeesAppear;

            if (!beesTriggered)
            {
                // Starts the scenario when any player is within 100 units on X of PinkBee, and
                // keeps trying every update until BeesBossFight has run once.
                TryStartScenarioIfAnyPlayerWithinXRangeOf<PinkBee>(updateContext, 100, (sbyte)Scenarios.BeesBossFight);
            }

            // Between the spawn and the script's first tick, interrupting either bee also forces
            // the scenario to start.
            if (beesAppeared && !beesTriggered)
            {
                var purpleBee = GetActor<PurpleBee>(updateContext);
                if (purpleBee != null && WasInterrupted(purpleBee, updateContext))
                {
                    SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.BeesBossFight);
                }

                var pinkBee = GetActor<PinkBee>(updateContext);
                if (pinkBee != null && WasInterrupted(pinkBee, updateContext))
                {
                    SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.BeesBossFight);
                }
            }

            if (!beesAppeared)
            {
                // Both bees spawn on Team.Evil at the first position listed for their symbol in
                // the current level, and only when ShouldBeesAppear is true and LevelIsCleared
                // reports the level cleared.
                if (open && LevelIsCleared(updateContext))
                {
                    var pos = updateContext.GameState.currentLevel.positions[Symbols.PinkBee][0].position;
                    var pinkBee = PinkBee.CreateBoss(updateContext, pos, Team.Evil);
                    updateContext.GameState.actors.Add(pinkBee);

                    pos = updateContext.GameState.currentLevel.positions[Symbols.PurpleBee][0].position;
                    var purpleBee = PurpleBee.CreateBoss(updateContext, pos, Team.Evil);
                    updateContext.GameState.actors.Add(purpleBee);

                    FacingHelper.FaceBestCombatTarget(pinkBee, updateContext);
                    // PurpleBee copies PinkBee's facing after PinkBee turns toward its best combat
                    // target, so the pair starts out facing the same way.
                    purpleBee.facingLeft = pinkBee.facingLeft;
                    beesAppeared = true;
                }
            }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Any Bee counts as being in story mode while a scenario step is active, whichever bee
            // type it is.
            return (owner is Bee && currentScenarioStep != (sbyte)Scenarios.None);
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Any non-negative step is handed to BeesBossFight, and its return value becomes this
            // method's result.
            if (currentScenarioStep >= 0)
            {
                return BeesBossFight(updateContext);
            }
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Advances the bee script one step per call. Each case returns its own number to wait, the
        /// following number to move on, or None to end. A missing player or either bee missing ends
        /// the script at once, and interrupting either bee skips any remaining dialogue and starts
        /// both fights.
        /// </summary>
        public sbyte BeesBossFight(UpdateContext updateContext)
        {
            // Set before any early return, so BeforeUpdate stops its start checks even if the
            // script ends right away.
            beesTriggered = true;

            var player = GetFirstPlayer(updateContext);
            if (player == null)
            {
                return (sbyte)Scenarios.None;
            }

            var pinkBee = GetActor<PinkBee>(updateContext);
            if (pinkBee == null)
            {
                return (sbyte)Scenarios.None;
            }

            var purpleBee = GetActor<PurpleBee>(updateContext);
            if (purpleBee == null)
            {
                return (sbyte)Scenarios.None;
            }

            if (WasInterrupted(purpleBee, updateContext) || WasInterrupted(pinkBee, updateContext))
            {
                FightHelper.StartBossFight(this, pinkBee, updateContext);
                FightHelper.StartBossFight(this, purpleBee, updateContext);
                return (sbyte)Scenarios.None;
            }

            switch (currentScenarioStep)
            {
                case 0:
                    cameraTarget = pinkBee;

                    // If both bees are already beaten, the curtain-call lines are chosen;
                    // otherwise the entrance lines play, with PinkBee using line set One and
                    // PurpleBee using Two.
                    if (updateContext.GameState.storyProgress.pinkBeeDefeatedInForest && updateContext.GameState.storyProgress.purpleBeeDefeatedInForest)
                    {
                        CueLines(updateContext,
                            pinkBee,
                            new TagSet(Symbols.Bees, Symbols.CurtainCall, Symbols.One),
                            player,
                            true);

                        CueLines(updateContext,
                            purpleBee,
                            new TagSet(Symbols.Bees, Symbols.CurtainCall, Symbols.Two),
                            player,
                            true);
                    }
                    else
                    {
                        CueLines(updateContext,
                            pinkBee,
                            new TagSet(Symbols.Bees, Symbols.Entrance, Symbols.One),
                            player,
                            true);

                        CueLines(updateContext,
                            purpleBee,
                            new TagSet(Symbols.Bees, Symbols.Entrance, Symbols.Two),
                            player,
                            true);
                    }

                    return 1;
                case 1:
                    if (!FinishedAllDialogue(updateContext))
                    {
                        return 1;
                    }
                    return 2;
                case 2:
                    // The extra lines run only while neither bee is defeated; otherwise step 2
                    // goes straight on to step 3.
                    if (!updateContext.GameState.storyProgress.pinkBeeDefeatedInForest && !updateContext.GameState.storyProgress.purpleBeeDefeatedInForest)
                    {
                        // Only the first Bruno among the players triggers PinkBee's Rudy lines and
                        // a character story bonus for his player index; the break stops any
                        // further matches.
                        foreach (var p in updateContext.players)
                        {
                            if (p is Bruno)
                            {
                                CueLines(updateContext,
                                    pinkBee,
                                    new TagSet(Symbols.Bees, Symbols.Rudy),
                                    p,
                                    true);

                                if (updateContext.achievementTracker != null)
                                {
                                    var character = CharacterType.Luchador;
                                    updateContext.achievementTracker.RegisterCharacterStoryBonus(p.GetPlayerIndex(), character);
                                }
                                break;
                            }
                        }

                        // Likewise, only the first player holding a SteelChair triggers
                        // PurpleBee's weapon lines, cued with no target, and a weapon story bonus
                        // for that player.
                        foreach (var p in updateContext.players)
                        {
                            if (p.HeldActor is SteelChair)
                            {
                                CueLines(updateContext,
                                    purpleBee,
                                    new TagSet(Symbols.Bees, Symbols.Weapon),
                                    null,
                                    true);

                                if (updateContext.achievementTracker != null)
                                {
                                    var character = CharacterType.Luchador;
                                    updateContext.achievementTracker.RegisterWeaponStoryBonus(p.GetPlayerIndex(), character);
                                }
                                break;
                            }
                        }
                    }

                    return 3;
                case 3:
                    // Waits for all dialogue, including any lines from step 2, before both boss
                    // fights start together.
                    if (FinishedAllDialogue(updateContext))
                    {
                        FightHelper.StartBossFight(this, pinkBee, updateContext);
                        FightHelper.StartBossFight(this, purpleBee, updateContext);
                        return (sbyte)Scenarios.None;
                    }
                    return 3;
                default:
                    return (sbyte)Scenarios.None;
            }
        }
    }
}
