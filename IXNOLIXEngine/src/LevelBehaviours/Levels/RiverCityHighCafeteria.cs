/*
 * Cafeteria level where, while gangs are hostile, a Mike character is spawned when no player is
 * Mike and at least one player has not unlocked him. Once the level is cleared and a player comes
 * within 100 on the X axis of him, a scripted scenario plays. That scenario either unlocks Mike
 * for everyone and moves the party on, or, if he is interrupted, turns him into a boss.
 * mikeSceneTriggered links these steps: it stops dynamic spawning, stops the scenario from
 * retriggering and keeps Mike from using teleporters.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class RiverCityHighCafeteria : RCHSLevel, IAmActOneContent
    {
        #region enums

        private enum Scenarios : sbyte
        {
            None = -1,
            SavedMike = (sbyte)0
        }

        #endregion

        /// <summary>
        /// Set once when the scenario starts, and never cleared in this class.
        /// </summary>
        private bool mikeSceneTriggered;

        public override MapDistrict District
        {
            get { return MapDistrict.RCHSEast; }
        }

        /// <summary>
        /// Dynamic spawns are suppressed once the Mike scene has begun.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            if (!mikeSceneTriggered)
            {
                base.DynamicSpawnTick(updateContext);
            }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, String targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            
            if (updateContext.GameState.storyProgress.GangsAreHostile)
            {
                Boolean shouldSpawnMike = false;
                // A player who is Mike forces false and stops the loop, so no Mike spawns in that
                // case. Otherwise a single player without Mike unlocked is enough to set true.
                foreach (Character c in updateContext.GameState.GetAllPlayers(true))
                {
                    if (c is Mike)
                    {
                        shouldSpawnMike = false;
                        break;
                    }
                    else
                    {
                        // The cast assumes every player character is driven by a PlayerController.
                        PlayerController pc = (PlayerController)c.controller;
                        if (!pc.unlockCollection.IsUnlocked(CharacterType.Mike))
                        {
                            shouldSpawnMike = true;
                        }
                    }
                }
                if (shouldSpawnMike)
                {
                    // Mike spawns at the first position stored under the Mike symbol.
                    Pixel3D.Position spawnPos = updateContext.GameState.currentLevel.positions[Symbols.Mike][0].position;
                    updateContext.Spawn(Mike.Create(updateContext, spawnPos, ControllerType.Combat, Team.Good));
                    BeginLevelSpawnCleanup(updateContext);
                }                
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if (updateContext.GameState.storyProgress.GangsAreHostile && !mikeSceneTriggered && LevelIsCleared(updateContext))
            {
                Mike mike = GetActor<Mike>(updateContext, true);
                if (mike != null)
                {
                    // The scenario starts only if some player is within 100 on the X axis of Mike.
                    // The flag is set only after a successful start, so the check repeats each
                    // update until then.
                    if (TryStartScenarioIfAnyPlayerWithinXRangeOf<Mike>(updateContext, 100, (sbyte)Scenarios.SavedMike))
                    {
                        mikeSceneTriggered = true;
                    }
                }
            }
        }

        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // Once the scene has started, Mike refuses every teleporter so he cannot leave
            // mid-scene.
            if (ambulator is Mike && mikeSceneTriggered)
            {
                return false;
            }
            else
            {
                return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
            }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Only Mike is under story control, and only while a scenario step is active. After
            // the boss fight starts and the step returns None, he fights normally.
            return owner is Mike && currentScenarioStep != (sbyte)Scenarios.None;
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Every non-negative step belongs to the single SavedMike scenario.
            if (currentScenarioStep >= (sbyte)Scenarios.SavedMike)
            {
                return SavedMike(updateContext);
            }
            else
            {
                return (sbyte)Scenarios.None;
            }
        }

        /// <summary>
        /// Steps run in this order: 0 cues the first lines, 1 waits for them, then Mike fake-eats,
        /// 2 waits for that animation and cues the second lines, and 3 waits for those lines and
        /// finishes. An interruption during steps 1 to 3 starts the boss fight instead. The
        /// scenario ends at once if Mike or every player is gone.
        /// </summary>
        public sbyte SavedMike(UpdateContext updateContext)
        {
            Mike mike = GetActor<Mike>(updateContext, true);
            if (mike == null)
            {
                return (sbyte)Scenarios.None;
            }

            Character player = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player == null)
            {
                return (sbyte)Scenarios.None;
            }

            switch (currentScenarioStep)
            {
                case (sbyte)0:
                    {
                        cameraTarget = mike;
                        FacingHelper.FaceClosestPlayerForStory(mike, updateContext);
                        CueLines<Mike>(updateContext, mike, new TagSet(Symbols.UnlockMike, Symbols.One), null, true);
                        // Mike is put into standing unless he is standing on someone, which keeps
                        // that state intact.
                        if (!(mike.CurrentState is Character.StandingOnSomeoneState))
                        {
                            mike.SetState<Character.StandingState>(updateContext, false);
                        }

                        return (sbyte)1;
                    }
                case (sbyte)1:
                    {
                        if (FinishedMyDialogue(mike, updateContext) || WasInterrupted(mike, updateContext))
                        {
                            // An interruption takes priority even when the dialogue has also
                            // finished.
                            if (WasInterrupted(mike, updateContext))
                            {
                                StartBossFight(mike, updateContext);
                                return (sbyte)Scenarios.None;
                            }
                            else
                            {
                                FacingHelper.FaceClosestPlayerForStory(mike, updateContext);
                                mike.SetState<Character.FakeEatState>(updateContext, false);
                                return (sbyte)2;
                            }
                        }
                        else
                        {
                            return (sbyte)1;
                        }
                    }
                case (sbyte)2:
                    {
                        // Step 2 waits for the fake-eat animation set at step 1 to finish.
                        if (mike.currentAnimation.Done || WasInterrupted(mike, updateContext))
                        {
                            if (WasInterrupted(mike, updateContext))
                            {
                                StartBossFight(mike, updateContext);
                                return (sbyte)Scenarios.None;
                            }
                            else
                            {
                                FacingHelper.FaceClosestPlayerForStory(mike, updateContext);
                                CueLines<Mike>(updateContext, mike, new TagSet(Symbols.UnlockMike, Symbols.Two), null, true);
                                return (sbyte)3;
                            }
                        }
                        else
                        {
                            return (sbyte)2;
                        }
                    }
                case (sbyte)3:
                    {
                        if (FinishedMyDialogue(mike, updateContext) || WasInterrupted(mike, updateContext))
                        {
                            if (WasInterrupted(mike, updateContext))
                            {
                                StartBossFight(mike, updateContext);
                                return (sbyte)Scenarios.None;
                            }
                            else
                            {
                                // In the success path Mike is removed, unlocked with a stats boost
                                // for everyone and may also unlock a jump kick based on the
                                // food-shop count. The party then warps on and an autosave
                                // follows. The code falls through to the break and ends the
                                // scenario.
                                updateContext.Destroy(mike);
                                updateContext.GameState.UnlockForEveryoneWithStatsBoost(CharacterType.Mike);
                                Story.StoryProgress.TryUnlockMikePlumberJumpKick(updateContext, player, updateContext.GameState.storyProgress.foodShopsPatronized);
                                WarpToNextLevel(updateContext);
                                LocalData.SaveGame.AutoSaveLocallyAfterSavingMike(updateContext, updateContext.GameState, updateContext.Definitions);
                            }
                        }
                        else
                        {
                            return (sbyte)3;
                        }

                        break;
                    }
            }

            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Turns Mike hostile: it clears his dialogue, frees the camera, gives him a fresh combat
        /// controller with every unlock bit set (UInt32.MaxValue), and moves him to the evil team
        /// as a boss. He then shoves the player back if interrupted or goes idle otherwise, and
        /// speaks his interrupted lines.
        /// </summary>
        private void StartBossFight(Mike mike, UpdateContext updateContext)
        {
            ClearMyDialogue(mike, updateContext);
            this.cameraTarget = null;
            mike.controller = CharacterFactory.BuildCombatController(updateContext, mike);
            CombatController cc = (CombatController)mike.controller;
            cc.UnlockFlags = UInt32.MaxValue;
            mike.team = Team.Evil;
            mike.isABoss = true;

            if (WasInterrupted(mike, updateContext))
            {
                mike.DoInterruptionBlockPush(updateContext);
            }
            else
            {
                mike.SetState<Ambulator.IdleState>(updateContext, true);
            }
            
            CueLines<Mike>(updateContext, mike, new TagSet(Symbols.UnlockMike, Symbols.Interrupted), null, true);

        }
    }
}
