/*
 * Runs the outdoor school entrance flashback. Once the level is cleared and story progress says
 * Ivan should appear, a player coming within less than 100 on X of Ivan's mark starts a scripted
 * intro: the gate opens, Ivan spawns as a boss, a one-time tutorial shows, Ivan plays his lines
 * and the fight starts. BeforeUpdate requests the scenario, and ScenarioTick sends steps 0 to 5 to
 * IvanBossFight. IvanBossFight returns the step to run next, and -1 ends the scenario. While a
 * step runs, Ivan is held in story mode with empty input. The gym teleporter stays shut until Ivan
 * is defeated, and after that the gate is kept half open.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class FlashbackSchoolEntrance : FlashbackLevel, IAmActZeroContent
    {
        /// <summary>
        /// Step numbers for ScenarioTick. The boss intro uses steps 0 through 5, and -1 means no
        /// scenario is running.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            IvanBossFight = 0,
        }

        /// <summary>
        /// IsTeleporterAvailable compares this by exact string against a teleporter's target level.
        /// </summary>
        private const string GymLevel = "levels\\og-rchs-gym";
        /// <summary>
        /// Set once the boss scenario has been requested, so the proximity check in BeforeUpdate
        /// stops firing. It is separate from ivanAppeared, which is set only when step 1 actually
        /// spawns Ivan.
        /// </summary>
        private bool appeared = false;

        private FlashbackGate gate;
        /// <summary>
        /// True from the moment step 1 spawns Ivan. After that, IvanBossFight looks him up each
        /// tick instead of spawning another.
        /// </summary>
        private bool ivanAppeared;

        public override bool IsOutdoors { get { return true; } }

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
        }

        public override bool IsTeleporterAvailable(UpdateContext updateContext, Teleporter teleporter)
        {
            if (teleporter.TargetLevel == GymLevel)
            {
                // Only allow teleporting to the gym if Ivan is beaten
                return updateContext.GameState.storyProgress.ivanDefeated;
            }
            return base.IsTeleporterAvailable(updateContext, teleporter);
        }


        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Cached for BeforeUpdate and the scenario steps, which use it without null checks, so
            // the level needs a FlashbackGate.
            gate = GetActor<FlashbackGate>(updateContext)!;

            // Saves a checkpoint at the spawn the players arrived through, then registers the
            // start of the flashback.
            LevelBehaviour.SaveLevelCheckpoint(updateContext, targetSpawn);

            updateContext.GameState.RegisterStartFlashback(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            // After Ivan's defeat, the gate is forced into the half-open pose on every tick and
            // pinned at frame 4, tick 0. That is the same frame step 0 waits for when it opens the
            // gate.
            if (updateContext.GameState.storyProgress.ivanDefeated)
            {
                gate.SetState<FlashbackGate.HalfOpenState>(updateContext, false);
                gate.currentAnimation.frame = 4;
                gate.currentAnimation.tick = 0;
            }

            // Only the first Ivan position is used. Example: Ivan's mark at X 400 and a player at
            // X 320 gives a distance of 80, which starts the fight. A player at X 500 gives
            // exactly 100, which does not.
            if (!appeared && LevelIsCleared(updateContext) && updateContext.GameState.storyProgress.ShouldIvanAppear)
            {
                Position ivanPosition = updateContext.GameState.currentLevel.positions[Symbols.Ivan][0].position;
                foreach (Character character in updateContext.players)
                {
                    Point targetPosition = character.position.ToWorldZero;
                    int xDistance = System.Math.Abs(targetPosition.X - ivanPosition.X);

                    if (xDistance < 100)
                    {
                        // The music switches only when a player is in range, just before the
                        // scenario is requested. The break makes this happen once per trigger.
                        updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.ivan, true, this);

                        // Begin Ivan boss fight
                        SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.IvanBossFight);
                        appeared = true;
                        break;
                    }
                }
            }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Ivan counts as story-controlled only while some scenario step is active. When the
            // step is -1, this returns false.
            return owner is Ivan && currentScenarioStep != -1;
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            if ((owner is Ivan))
            {
                // An empty InputState gives Ivan no input of his own during the scripted intro.
                nextInputState = new InputState();
                return true;
            }
            else
            {
                return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
            }
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Steps 0 to 5 belong to the boss intro. Any other step ends the scenario.
            if (currentScenarioStep >= (sbyte)Scenarios.IvanBossFight && currentScenarioStep <= 5)
            {
                return IvanBossFight(updateContext);
            }
            return -1;
        }

        public sbyte IvanBossFight(UpdateContext updateContext)
        {
            // Without a player there is nobody to show the tutorial to, so the scenario ends.
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }

            Ivan ivan = null;
            // Once Ivan exists, every step first turns him toward a combat target. If
            // WasInterrupted reports true, the fight starts at once and the remaining tutorial and
            // dialogue steps are skipped.
            if (ivanAppeared)
            {
                ivan = GetActor<Ivan>(updateContext);
                if (ivan == null)
                {
                    return -1;
                }
                FacingHelper.FaceBestCombatTarget(ivan, updateContext);
                if (WasInterrupted(ivan, updateContext))
                {
                    FightHelper.StartBossFight(this, ivan, updateContext);
                    return -1;
                }
            }

            switch (currentScenarioStep)
            {
                // Step 0 half-opens the gate and keeps the camera on it until the animation
                // reaches frame 4. If Ivan is already out, the break falls through to return -1.
                case 0:
                    if (!ivanAppeared)
                    {
                        gate.SetState<FlashbackGate.HalfOpenState>(updateContext, false);
                        cameraTarget = gate;
                        if (gate.currentAnimation.frame == 4)
                        {
                            return 1;
                        }
                        return 0;
                    }
                    break;
                case 1:
                    if (!ivanAppeared)
                    {
                        // Ivan spawns on the first Ivan position as a boss on the evil team,
                        // facing left.
                        Position ivanPosition = updateContext.GameState.currentLevel.positions[Symbols.Ivan][0].position;
                        ivan = Ivan.CreateBoss(updateContext, ivanPosition, Team.Evil);
                        ivan.facingLeft = true;
                        updateContext.Spawn(ivan);
                        ivanAppeared = true;
                    }
                    else
                    {
                        ivan = GetActor<Ivan>(updateContext)!;
                    }
                    cameraTarget = ivan;
                    if (WaitFor(30))
                    {
                        // Wait a few frames
                        return 2;
                    }
                    return 1;
                case 2:
                    // The tutorial popup shows only until its first-time flag is set. Later visits
                    // go straight to step 4.
                    if (!updateContext.GameState.storyProgress.firstTimeIvanTutorial)
                    {
                        PlayerController pc = (PlayerController)firstPlayer.controller;
                        PopUp(updateContext, pc.playerIndex, Symbols.IvanTutorial);
                        return 3;
                    }
                    return 4;
                case 3:
                    // Step 3 waits for the popup to close before recording that the tutorial was
                    // seen.
                    if (popupMenu != null) return 3;
                    updateContext.GameState.storyProgress.firstTimeIvanTutorial = true;
                    return 4;
                case 4:
                    // A rematch after an earlier defeat uses the curtain-call lines instead of the
                    // entrance lines.
                    if (updateContext.GameState.storyProgress.ivanDefeated)
                    {
                        CueLines<Ivan>(updateContext, ivan, new TagSet(Symbols.Ivan, Symbols.CurtainCall));
                    }
                    else
                    {
                        CueLines<Ivan>(updateContext, ivan, new TagSet(Symbols.Ivan, Symbols.Entrance));
                    }
                    return 5;
                case 5:
                    if (ivan != null)
                    {
                        if (FinishedMyDialogue(ivan, updateContext))
                        {
                            FightHelper.StartBossFight(this, ivan, updateContext);
                            // The gate is closed only if closeStarted is still -1, meaning no
                            // close has started yet.
                            if (gate.closeStarted == -1)
                            {
                                gate.SetState<FlashbackGate.HalfCloseState>(updateContext, false);
                            }
                            // Ivan is set to idle unless WasInterrupted reports true.
                            if (!WasInterrupted(ivan, updateContext))
                            {
                                ivan.SetState<Ambulator.IdleState>(updateContext, false);
                            }
                            return -1;
                        }
                        return 5;
                    }
                    break;
                default:
                    return -1;
            }
            return -1;
        }
    }
}
