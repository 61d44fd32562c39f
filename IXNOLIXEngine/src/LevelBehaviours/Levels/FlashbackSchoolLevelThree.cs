/*
 * Runs the third school flashback level, where a twin boss intro in steps 0 to 6 and a one-time
 * door hint in steps 7 and 8 share one step counter. BeforeUpdate requests the door hint when a
 * player stands in a tutorial region. It requests the twins' intro once the level is cleared, the
 * twins are due and a player is within less than 100 on X of their mark. The intro opens the
 * elevator, spawns Randy and Andy side by side and shows a first-time tutorial. It then plays each
 * twin's lines in turn and starts both fights while closing the elevator. Leaving the level clears
 * both defeat flags unless both twins were beaten.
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
    internal class FlashbackSchoolLevelThree : FlashbackLevel, IAmActZeroContent
    {
        /// <summary>
        /// Starting steps of each scenario. The twins intro takes steps 0 to 6, and the door hint
        /// takes 7 and 8.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            TwinsBossFight = 0,
            DoorTutorial = 7,
        }

        /// <summary>
        /// Set when step 1 spawns both twins. It stops the proximity trigger and prevents a second
        /// spawn.
        /// </summary>
        private bool twinsAppeared;

        public override int FlashbackAiEffectHeight => 100;

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // The door hint needs no popup open and an unseen hint. It does not depend on the
            // level being cleared.
            if (popupMenu == null && !updateContext.GameState.storyProgress.firstTimeDoorHint)
            {
                foreach (Region region in updateContext.GameState.currentLevel.regions[Symbols.Tutorial])
                {
                    foreach (Character character in updateContext.players)
                    {
                        if (region.Contains(character))
                        {
                            // Door environment tutorial
                            SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.DoorTutorial);
                        }
                    }
                }
            }

            if (LevelIsCleared(updateContext) && !twinsAppeared && updateContext.GameState.storyProgress.ShouldTwinsAppear)
            {
                // The twin theme is requested on every tick while the level is cleared and the
                // twins are due, before the distance check.
                updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.twin, true, this);

                // Example: the twins' mark at X 300 and a player at X 380 gives a distance of 80,
                // which starts the intro. A player at X 400 gives 100, which does not.
                Position twinsPosition = updateContext.GameState.currentLevel.positions[Symbols.Twins][0].position;
                foreach (Character character in updateContext.players)
                {
                    Point targetPosition = character.position.ToWorldZero;
                    int xDistance = System.Math.Abs(targetPosition.X - twinsPosition.X);

                    if (xDistance < 100)
                    {
                        // Begin Twins boss fight
                        SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.TwinsBossFight);
                        break;
                    }
                }
            }
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            // Either twin is story-controlled while any step runs, including the door hint.
            return (owner is Randy || owner is Andy) && currentScenarioStep != -1;
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            if ((owner is Randy) || (owner is Andy))
            {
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
            // Steps 0 to 6 go to the twins intro, and every step from 7 up goes to the door hint.
            if (currentScenarioStep >= (sbyte)Scenarios.TwinsBossFight && currentScenarioStep < (sbyte)Scenarios.DoorTutorial)
            {
                return TwinsBossFight(updateContext);
            }
            if (currentScenarioStep >= (sbyte)Scenarios.DoorTutorial)
            {
                return DoorTutorial(updateContext);
            }
            return -1;
        }

        public sbyte DoorTutorial(UpdateContext updateContext)
        {
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }
            switch (currentScenarioStep)
            {
                // The popup goes to the first player. Step 8 waits for it to close before
                // recording the hint as seen.
                case 7:
                    PlayerController pc = (PlayerController)firstPlayer.controller;
                    PopUp(updateContext, pc.playerIndex, Symbols.DoorTutorial);
                    return 8;
                case 8:
                    if (popupMenu != null) return 8;
                    updateContext.GameState.storyProgress.firstTimeDoorHint = true;
                    return -1;
            }
            return -1;
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            // Both flags are kept only if both twins were beaten. For example, leaving with Andy
            // beaten and Randy not clears Andy's flag too, so a later visit treats both as
            // unbeaten.
            if (!updateContext.GameState.storyProgress.andyDefeated || !updateContext.GameState.storyProgress.randyDefeated)
            {
                updateContext.GameState.storyProgress.andyDefeated = false;
                updateContext.GameState.storyProgress.randyDefeated = false;
            }
        }

        public sbyte TwinsBossFight(UpdateContext updateContext)
        {
            Character firstPlayer = GetFirstPlayer(updateContext);
            if (firstPlayer == null)
            {
                return -1;
            }

            switch (currentScenarioStep)
            {
                case 0:
                    // Step 0 opens the elevator and keeps the camera on it until the opening
                    // animation is done. The elevator is required.
                    FlashbackElevator door = GetActor<FlashbackElevator>(updateContext)!;
                    door.SetState<Door.OpeningState>(updateContext, false);
                    cameraTarget = door;

                    if (door.currentAnimation.Done)
                    {
                        return 1;
                    }
                    return 0;
                case 1:
                    if (!twinsAppeared)
                    {
                        Position twinsPosition = updateContext.GameState.currentLevel.positions[Symbols.Twins][0].position;
                        // Example: with the twins' mark at X 200, Randy spawns at 192 and Andy at
                        // 208, both with the same Y and Z. Andy is turned to face left, and
                        // Randy's facing is left unchanged.
                        Randy randy = Randy.Create(updateContext, new Position(twinsPosition.X - 8, twinsPosition.Y, twinsPosition.Z), Team.Evil);
                        updateContext.Spawn(randy);
                        // The camera follows Randy, whose lines are cued first in step 4.
                        cameraTarget = randy;

                        Andy andy = Andy.CreateBoss(updateContext, new Position(twinsPosition.X + 8, twinsPosition.Y, twinsPosition.Z), Team.Evil);
                        andy.facingLeft = true;
                        updateContext.Spawn(andy);

                        twinsAppeared = true;
                    }
                    if (WaitFor(30))
                    {
                        // Wait a few frames
                        return 2;
                    }
                    return 1;
                case 2:
                    // The twins tutorial shows only until step 3 sets its first-time flag.
                    if (!updateContext.GameState.storyProgress.firstTimeTwinsTutorial)
                    {
                        PlayerController pc = (PlayerController)firstPlayer.controller;
                        PopUp(updateContext, pc.playerIndex, Symbols.TwinsTutorial);
                        return 3;
                    }
                    return 4;
                case 3:
                    if (popupMenu != null) return 3;
                    updateContext.GameState.storyProgress.firstTimeTwinsTutorial = true;
                    return 4;
                case 4:
                    Randy randy1 = GetActor<Randy>(updateContext)!;
                    // Randy's lines come first. The curtain-call set is used if he was beaten
                    // before.
                    CueLines<Randy>(updateContext, randy1, new TagSet(Symbols.Randy, updateContext.GameState.storyProgress.randyDefeated ?Symbols.CurtainCall : Symbols.Entrance));
                    return 5;
                case 5:
                    Randy randy2 = GetActor<Randy>(updateContext)!;
                    Andy andy2 = GetActor<Andy>(updateContext)!;
                    // Step 5 ends when Randy finishes or either twin is interrupted. An
                    // interruption goes straight to the fight; otherwise Andy's lines are cued.
                    if (FinishedMyDialogue(randy2,updateContext) || WereTwinsInterrupted(updateContext, randy2, andy2))
                    {
                        if (WereTwinsInterrupted(updateContext, randy2, andy2))
                        {
                            return StartTwinsBossFight(updateContext, randy2, andy2);
                        }
                        CueLines<Andy>(updateContext, andy2, new TagSet(Symbols.Andy, updateContext.GameState.storyProgress.andyDefeated ? Symbols.CurtainCall : Symbols.Entrance));
                        return 6;
                    }
                    return 5;
                case 6:
                    Randy randy3 = GetActor<Randy>(updateContext)!;
                    Andy andy3 = GetActor<Andy>(updateContext)!;
                    // Step 6 waits for Andy's lines to finish or for either twin to be
                    // interrupted, then starts the fight.
                    if (FinishedMyDialogue(andy3, updateContext) || WasInterrupted(randy3, updateContext) || WasInterrupted(andy3, updateContext))
                    {
                        return StartTwinsBossFight(updateContext, randy3, andy3);
                    }
                    return 6;
            }
            return -1;
        }

        /// <summary>
        /// True when WasInterrupted reports true for either twin.
        /// </summary>
        private static bool WereTwinsInterrupted(UpdateContext updateContext, Randy randy, Andy andy)
        {
            return WasInterrupted(randy, updateContext) || WasInterrupted(andy, updateContext);
        }

        /// <summary>
        /// Closes the elevator, then starts a boss fight for each twin. It returns -1 so callers
        /// can end the scenario by returning its result.
        /// </summary>
        private sbyte StartTwinsBossFight(UpdateContext updateContext, Randy randy, Andy andy)
        {
            // Close the exit elevator
            FlashbackElevator exitElevator = GetActor<FlashbackElevator>(updateContext)!;
            exitElevator.SetState<Door.ClosingState>(updateContext, false);

            FightHelper.StartBossFight(this, randy, updateContext);
            FightHelper.StartBossFight(this, andy, updateContext);
            return -1;
        }
    }
}
