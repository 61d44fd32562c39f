/*
 * Runs the arena before the final boss. When the story calls for the boss and the game is not won,
 * a player entering the Trap region starts a hint scenario and closes the left trap. Once the hint
 * is done and every player stands in TrapOuter, the right trap closes and doorsClosedAt is
 * recorded; 180 frames later the boss body is revealed and the boss fight dialogue runs. The hint
 * freezes the base destruct countdown and keeps the remaining time, at least 900, in
 * baseDestructTimeRemaining. Dynamic spawns stop once the traps close, and after the reveal
 * GetStoryModeControl supplies no story-mode input.
 */
using System;
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses.FinalForm;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class UndergroundBaseFinalForm : UndergroundBaseLevel, IAmActThreeContent
    {
        /// <summary>
        /// Set once the boss body has been revealed, so Reveal and the fight scenario start only
        /// once.
        /// </summary>
        private bool revealed = false;

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RCHSCentral;
            }
        }

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            // Dynamic spawning stops for good once the traps have closed.
            if (this.doorsClosedAt != -1)
            {
                return;
            }

            base.DynamicSpawnTick(updateContext);
        }

        /// <summary>
        /// Opens both traps; it relies on BeginLevel having found them.
        /// </summary>
        public void OpenTrap(UpdateContext updateContext)
        {
            this.leftTrap.Open(updateContext);
            this.rightTrap.Open(updateContext);
        }

        private UndergroundBaseFinalFormTrap leftTrap;
        private UndergroundBaseFinalFormTrap rightTrap;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Trap actors are taken in actor-list order: the first found becomes rightTrap, and
            // every later one overwrites leftTrap.
            foreach (Actor actor in updateContext.GameState.actors)
            {
                UndergroundBaseFinalFormTrap trap = actor as UndergroundBaseFinalFormTrap;

                if (trap != null)
                {
                    if (this.rightTrap == null)
                    {
                        this.rightTrap = trap;
                    }
                    else
                    {
                        this.leftTrap = trap;
                    }
                }
            }

            if (updateContext.GameState.storyProgress.WonTheGame)
            {
                // Back-dates the destruct start so the remaining time is TurfWaveCooldown:
                // TimeUntilBaseExplodes minus (frameCounter minus start) works out to
                // TurfWaveCooldown. When frameCounter is too small, the start is clamped to 0 and
                // more time remains.
                updateContext.GameState.storyProgress.baseDestructStartedAt = Math.Max(
                    0,
                    updateContext.GameState.frameCounter + TurfWaveCooldown - Story.StoryProgress.TimeUntilBaseExplodes);
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            bool spawnAndReveal = !updateContext.GameState.storyProgress.WonTheGame &&
                                  updateContext.GameState.storyProgress.ShouldDoctorDFinalFormAppear;

            // This check runs whatever spawnAndReveal says. If the body is missing, the reveal is
            // tried again next frame.
            if (this.revealed == false && this.doorsClosedAt > -1 && updateContext.TimeElapsed(this.doorsClosedAt, 180))
            {
                FinalFormBody finalFormBody = this.GetActor<FinalFormBody>(updateContext);

                if (finalFormBody != null)
                {
                    finalFormBody.Reveal(updateContext);
                    this.revealed = true;
                    this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.DoctorDFinalFormBossFight);
                }
            }

            if (this.doorsClosedAt == -1)
            {
                if (spawnAndReveal)
                {
                    foreach (Character character in updateContext.players)
                    {
                        // On every frame a player stands in Trap before the hint has finished, the
                        // hint scenario is requested and the left trap is told to close.
                        if (character.IsInRegion(updateContext, Symbols.Trap) && this.saidThingAboutTrap == false)
                        {
                            this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.TrapHint);
                            this.leftTrap.Close(updateContext);
                        }
                    }

                    if (this.saidThingAboutTrap)
                    {
                        // After the hint, nothing more happens until every player stands in
                        // TrapOuter.
                        bool playersAllInSpawnZone = true;

                        foreach (Character character in updateContext.players)
                        {
                            if (!character.IsInRegion(updateContext, Symbols.TrapOuter))
                            {
                                playersAllInSpawnZone = false;
                            }
                        }

                        if (!playersAllInSpawnZone)
                        {
                            return;
                        }

                        // Closing the right trap and recording doorsClosedAt ends this block for
                        // good and starts the 180-frame reveal wait.
                        this.rightTrap.Close(updateContext);

                        if (this.saidThingAboutTrap)
                        {
                            this.doorsClosedAt = updateContext.GameState.frameCounter;
                        }
                    }
                }
            }
        }

        private int doorsClosedAt = -1;

        /// <summary>
        /// The boss body hears about the new player before the base handler runs.
        /// </summary>
        public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
        {
            FinalFormBody finalFormBody = this.GetActor<FinalFormBody>(updateContext);

            if (finalFormBody != null)
            {
                finalFormBody.PlayerDidJoin(updateContext);
            }

            base.PlayerDidJoin(updateContext, playerIndex);
        }

        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            // Before the reveal the base story-mode control applies; after it, the method returns
            // false with no input.
            if (!this.revealed)
            {
                return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
            }
            else
            {
                nextInputState = InputState.None;
                return false;
            }
        }

        /// <summary>
        /// TrapHint uses steps 0 to 2, and the boss fight uses steps 3 to 6.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            TrapHint = 0,
            DoctorDFinalFormBossFight = 3,
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (this.currentScenarioStep >= 0 && this.currentScenarioStep < 3)
            {
                return this.TrapHint(updateContext);
            }

            if (this.currentScenarioStep >= 3)
            {
                return this.DoctorDFinalFormBossFight(updateContext);
            }

            return -1;
        }

        /// <summary>
        /// Step 0 stores the camera target, which the boss fight later makes players face, and cues
        /// the hint lines. Step 1 waits while the left trap is closing, then freezes the destruct
        /// timer. Step 2 waits for player dialogue, after which saidThingAboutTrap lets the right
        /// trap close.
        /// </summary>
        public sbyte TrapHint(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 0:
                    this.cameraTarget = this.GetActor<CameraTarget>(updateContext);
                    this.CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.TrapHint), null, true);
                    return 1;
                case 1:
                    if (this.leftTrap.IsClosing)
                    {
                        return 1;
                    }

                    // Keeps at least 900 frames of destruct time. For example, 400 frames left
                    // gives 900 and 2000 left gives 2000; setting the start to -1 then stops the
                    // countdown.
                    this.baseDestructTimeRemaining = Math.Max(900, Story.StoryProgress.TimeUntilBaseExplodes - (updateContext.GameState.frameCounter - updateContext.GameState.storyProgress.baseDestructStartedAt));
                    updateContext.GameState.storyProgress.baseDestructStartedAt = -1;

                    return 2;
                case 2:
                    if (!FinishedAllPlayerDialogue(updateContext))
                    {
                        return 2;
                    }

                    break;
            }

            this.saidThingAboutTrap = true;
            return -1;
        }

        public sbyte DoctorDFinalFormBossFight(UpdateContext updateContext)
        {
            FinalFormBody finalFormBody = this.GetActor<FinalFormBody>(updateContext);

            if (finalFormBody == null)
            {
                return -1;
            }

            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            // Any boss state other than Idle or Entrance clears the dialogue and ends the
            // scenario.
            if (!(finalFormBody.CurrentState is FinalFormBody.IdleState) && !(finalFormBody.CurrentState is FinalFormBody.EntranceState))
            {
                // you are not allowed to stop the boss from calibrating.

                updateContext.GameState.dialogue.Clear();

                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 3:
                    // Step 3 knocks down every Evil character, turns the players toward
                    // cameraTarget as stored in TrapHint, and cues the boss lines aimed at the
                    // first player. Steps 4 and 6 wait for the dialogue; step 5 cues the players'
                    // replies to the boss.
                    foreach (Actor actor in updateContext.GameState.actors)
                    {
                        Character character = actor as Character;

                        if (character != null && character.team == Team.Evil)
                        {
                            character.stamina = 0;
                            character.KnockDown(updateContext, null);
                        }
                    }

                    foreach (Character character in updateContext.players)
                    {
                        character.Face(cameraTarget);
                    }

                    LevelBehaviour.CueLines<FinalFormBody>(updateContext, finalFormBody, new TagSet(Symbols.FinalForm, Symbols.One), player);
                    return 4;
                case 4:
                    if (!this.FinishedAllDialogue(updateContext))
                    {
                        return 4;
                    }

                    return 5;
                case 5:
                    this.CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.FinalForm, Symbols.Reply), finalFormBody, true);
                    return 6;
                case 6:
                    if (!this.FinishedAllDialogue(updateContext))
                    {
                        return 6;
                    }

                    return -1;
            }

            return -1;
        }

        /// <summary>
        /// Remaining destruct time, in the same frame units as the timer, recorded when TrapHint
        /// freezes the countdown.
        /// </summary>
        public int baseDestructTimeRemaining;

        /// <summary>
        /// Set when the TrapHint scenario finishes; it enables the right-trap check in
        /// BeforeUpdate.
        /// </summary>
        private bool saidThingAboutTrap;
    }
}
