/*
 * Runs the school gym flashback, where three scripted scenarios share one step counter: the Otis
 * boss intro in steps 0 to 5, a hoop hint in steps 6 and 7, and the door opening after Otis's
 * defeat in steps 8 to 11. BeforeUpdate starts the boss intro once the level is cleared and a
 * player is near Otis's mark. It also starts the hoop hint when a player enters a tutorial region
 * after Otis is beaten. CharacterWasDefeated starts the door sequence on the first Otis defeat.
 * While the running hint is unseen, BeginLevel swaps the room's evil fighters for idle Plague
 * enemies, and BeforeUpdate arms controller-less fighters as players approach. ScenarioTick routes
 * by step range, and each routine returns the next step or -1 to end.
 */
using System;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Doors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class FlashbackSchoolGym : FlashbackLevel, IAmActZeroContent
    {
        /// <summary>
        /// Each value is the first step of its scenario. ScenarioTick treats every step below the
        /// next value as part of the same scenario.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            OtisBossFight = 0,
            EnvironmentTutorial = 6,
            OtisDefeated = 8,
        }

        /// <summary>
        /// Set when step 1 spawns Otis. It blocks the proximity trigger in BeforeUpdate and makes
        /// OtisBossFight look Otis up instead of spawning him again.
        /// </summary>
        private bool otisAppeared;
        /// <summary>
        /// Decided once in BeginLevel and kept for the whole visit. It is true when the running
        /// hint has not been seen yet.
        /// </summary>
        private bool tutorial;

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            tutorial = !updateContext.GameState.storyProgress.firstTimeRunning;

            // The running popup and the enemy swap happen only while firstTimeRunning is false.
            // That flag is not set here.
            if (tutorial)
            {
                RunningPopUp(updateContext);

                // Kill all living/active evil ambulators in the room
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    // Every ambulator on the evil team is destroyed, so the room's evil fighters
                    // are replaced by the Plague enemies created below.
                    Ambulator ambulator = actor as Ambulator;
                    if (ambulator != null && ambulator.team == Team.Evil)
                    {
                        updateContext.Destroy(ambulator);
                    }
                }

                foreach (LevelPosition plaguePosition in updateContext.GameState.currentLevel.positions[Symbols.SpawnEnemy])
                {
                    // One Plague is created per SpawnEnemy position, with ControllerType.None.
                    // BeforeUpdate later hands a combat controller to any GenericDude that still
                    // has none.
                    Plague enemy = Plague.Create(updateContext, plaguePosition.position, ControllerType.None, Team.Evil);
                    // Face the actor towards the closest player
                    Character closestPlayer = NavigationHelpers.GetClosestAliveHumanPlayer(enemy, updateContext);
                    if (closestPlayer != null)
                    {
                        NavigationHelpers.Face(enemy, closestPlayer);
                    }
                    else
                    {
                        // With no living human player to face, the enemy faces left when its X is
                        // negative and right otherwise.
                        enemy.facingLeft = plaguePosition.position.X < 0;
                    }
                    // The enemy is added straight to the actor list and then put into its idle
                    // state.
                    updateContext.GameState.actors.Add(enemy);
                    enemy.SetState<Ambulator.IdleState>(updateContext);
                }
            }

            // Spawn cleanup runs on every visit, tutorial or not, after the enemy swap.
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (tutorial)
            {
                // Check for CPUs that aren't actually characters. Give them combat controllers
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    GenericDude genericDude = actor as GenericDude;
                    // Only GenericDudes without a controller are considered, so once one receives
                    // a controller it is skipped on later ticks.
                    if (genericDude != null && genericDude.controller == null)
                    {
                        // A controller is built only when the opponent found is less than 100 on X
                        // away. Enemies farther off stay without one.
                        Character opponent = NavigationHelpers.GetClosestAliveOpponent(genericDude, genericDude.position, Team.Player1, updateContext);
                        if (opponent != null)
                        {
                            // Check if the opponent is within range
                            if (NavigationHelpers.IsWithinXRangeOf(opponent.position, genericDude.position, 100))
                            {
                                // Give the CPU a CombatController
                                CombatController cpuController = CharacterFactory.BuildCombatController(updateContext, genericDude);
                                genericDude.controller = cpuController;
                            }
                        }
                    }
                }
            }
            // The Otis theme is requested before any distance check. It starts as soon as the
            // level is cleared and Otis is due, and is requested again each tick until Otis
            // spawns.
            if (!otisAppeared && LevelIsCleared(updateContext) && updateContext.GameState.storyProgress.ShouldOtisAppear)
            {
                updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.otis, true, this);

                // Example: Otis's mark at X 600 and a player at X 520 gives a distance of 80,
                // which is under 100 and starts the scenario.
                Position otisPosition = updateContext.GameState.currentLevel.positions[Symbols.Otis][0].position;
                foreach (Character character in updateContext.players)
                {
                    Point targetPosition = character.position.ToWorldZero;
                    int xDistance = Math.Abs(targetPosition.X - otisPosition.X);

                    if (xDistance < 100)
                    {
                        // Begin Otis boss fight
                        SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.OtisBossFight);
                        break;
                    }
                }
            }

            // The hoop hint needs no popup open, Otis already beaten and the hint not yet seen.
            // Then any player inside any tutorial region requests it.
            if (popupMenu == null && updateContext.GameState.storyProgress.otisDefeated && !updateContext.GameState.storyProgress.firstTimeHoopHint)
            {
                foreach (Region region in updateContext.GameState.currentLevel.regions[Symbols.Tutorial])
                {
                    foreach (Character character in updateContext.players)
                    {
                        if (region.Contains(character))
                        {
                            // Hoop environment tutorial
                            SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.EnvironmentTutorial);
                        }
                    }
                }
            }
        }

        public override void CharacterWasDefeated(UpdateContext updateContext, Character character)
        {
            // Only care if a boss was defeated
            if (character == null || character.IsPlayer || !(character is Otis))
            {
                return;
            }

            // Only a defeat while otisDefeated is still false starts the door sequence.
            if (updateContext.GameState.storyProgress.otisDefeated)
            {
                return;
            }

            SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.OtisDefeated);
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Otis is story-controlled while any scenario runs, including the hoop hint and the
            // door sequence.
            return owner is Otis && currentScenarioStep != -1;
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            if ((owner is Otis))
            {
                // An empty InputState gives Otis no input of his own while scripted.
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
            // Example: step 7 is not below 6, so it goes to EnvironmentTutorial. Step 9 is at
            // least 8, so it goes to OtisDefeated.
            if (currentScenarioStep >= (sbyte)Scenarios.OtisBossFight && currentScenarioStep < (sbyte)Scenarios.EnvironmentTutorial)
            {
                return OtisBossFight(updateContext);
            }
            if (currentScenarioStep >= (sbyte)Scenarios.EnvironmentTutorial && currentScenarioStep < (sbyte)Scenarios.OtisDefeated)
            {
                return EnvironmentTutorial(updateContext);
            }
            if (currentScenarioStep >= (sbyte)Scenarios.OtisDefeated)
            {
                return OtisDefeated(updateContext);
            }
            return -1;
        }

        public sbyte OtisDefeated(UpdateContext updateContext)
        {
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }

            // The double door is required. Without it, the sequence ends at once.
            FlashbackGymDoubleDoor closedDoor = GetActor<FlashbackGymDoubleDoor>(updateContext)!;
            FlashbackGymDoubleDoor door = closedDoor;
            if (door == null)
            {
                return -1;
            }
            switch (currentScenarioStep)
            {
                // Step 8 points the camera at the door. Step 9 waits before opening it, step 10
                // waits until it reports open, and step 11 waits again.
                case 8:
                    cameraTarget = door;
                    return 9;
                case 9:
                    if (!WaitFor(60)) return 9;
                    door.Open(updateContext);
                    return 10;
                case 10:
                    if (!door.IsOpen)
                    {
                        return 10;
                    }
                    return 11;
                case 11:
                    if (!WaitFor(60)) return 11;
                    break;
            }
            // Reached after step 11's wait or on any step not listed above. The camera is released
            // and the door is left forced open.
            cameraTarget = null;
            door.forcedOpen = true;

            return -1;
        }

        public sbyte EnvironmentTutorial(UpdateContext updateContext)
        {
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }
            switch (currentScenarioStep)
            {
                // The popup goes to the first player, whose controller is cast to
                // PlayerController.
                case 6:
                    PlayerController pc = (PlayerController)firstPlayer.controller;
                    PopUp(updateContext, pc.playerIndex, Symbols.HoopTutorial);
                    return 7;
                case 7:
                    if (popupMenu != null) return 7;
                    // Once the popup closes, the hint is recorded so BeforeUpdate stops requesting
                    // it.
                    break;
            }
            updateContext.GameState.storyProgress.firstTimeHoopHint = true;
            return -1;
        }

        public sbyte OtisBossFight(UpdateContext updateContext)
        {
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }

            Otis? otis;
            // Once Otis exists, each step turns him toward a combat target. An interruption starts
            // the fight at once and ends the intro early.
            if (otisAppeared)
            {
                otis = GetActor<Otis>(updateContext);
                if (otis == null)
                {
                    return -1;
                }

                FacingHelper.FaceBestCombatTarget(otis, updateContext);
                if (WasInterrupted(otis, updateContext))
                {
                    FightHelper.StartBossFight(this, otis, updateContext);
                    return -1;
                }
            }

            switch (currentScenarioStep)
            {
                // Step 0 opens the gym door and keeps the camera on it until its animation is
                // done.
                case 0:
                    if (!otisAppeared)
                    {
                        FlashbackGymDoor door = GetActor<FlashbackGymDoor>(updateContext)!;
                        door.Open(updateContext);
                        cameraTarget = door;

                        if (door.currentAnimation.Done)
                        {
                            return 1;
                        }
                    }
                    return 0;
                case 1:
                    if (!otisAppeared)
                    {
                        Position otisPosition = updateContext.GameState.currentLevel.positions[Symbols.Otis][0].position;
                        otis = Otis.Create(updateContext, otisPosition, Team.Evil);
                        otis.facingLeft = true;
                        updateContext.Spawn(otis);
                        otisAppeared = true;
                    }
                    else
                    {
                        otis = GetActor<Otis>(updateContext)!;
                    }

                    cameraTarget = otis;
                    if (WaitFor(30))
                    {
                        // Wait a few frames
                        return 2;
                    }
                    return 1;
                case 2:
                    // On a rematch the Otis tutorial popup is skipped. This depends on
                    // otisDefeated, not on a first-time flag.
                    if (updateContext.GameState.storyProgress.otisDefeated)
                    {
                        return 4;
                    }
                    PopUp(updateContext, ((PlayerController)firstPlayer.controller).playerIndex, Symbols.OtisTutorial);
                    return 3;
                case 3:
                    if (popupMenu != null) return 3;
                    return 4;
                case 4:
                    // Otis is looked up again here. If he is missing, no lines are cued, but the
                    // step still advances.
                    otis = GetActor<Otis>(updateContext);
                    if (otis != null)
                    {
                        if (updateContext.GameState.storyProgress.otisDefeated)
                        {
                            CueLines<Otis>(updateContext, otis, new TagSet(Symbols.Otis, Symbols.CurtainCall));
                        }
                        else
                        {
                            CueLines<Otis>(updateContext, otis, new TagSet(Symbols.Otis, Symbols.Entrance));
                        }
                    }
                    return 5;
                case 5:
                    otis = GetActor<Otis>(updateContext);
                    // The fight starts only after Otis finishes his lines. Until then the step
                    // stays at 5.
                    if (otis != null && FinishedMyDialogue(otis, updateContext))
                    {
                        FightHelper.StartBossFight(this, otis, updateContext);

                        return -1;
                    }
                    return 5;
            }
            return -1;
        }
    }
}
