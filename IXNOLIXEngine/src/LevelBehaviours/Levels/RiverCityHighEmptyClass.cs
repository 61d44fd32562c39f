/*
 * Level behaviour for the empty classroom, which runs two scripted scenes. BeginLevel removes
 * students and teachers to suit the story state and disables the Abobo gate trigger.
 * BeginLevelStoryTriggers either starts the MervWarningTwo scenario or has the teacher speak and
 * sets a flag. BeforeUpdate acts on that flag once the teacher's lines finish: it warps to the
 * principal's office or starts MervWarningOne. ScenarioTick sends each step to one of the two step
 * methods by numeric range. CanLeaveRoom blocks teleports for players and NPCs alike until the
 * cutscene has played and the Abobo fight has begun.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Bosses;
using Pixel3D;
using IXNOLIX.Engine.UI;
using Common;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public class RiverCityHighEmptyClass : HideoutBehaviour, IAmActOneContent
    {
        #region Properties

        // Returns the enclosing map district.
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RCHSCentral;
            }
        }

        #endregion

        /// <summary>
        /// Scenario step numbers share one sbyte counter, currentScenarioStep, so each enum value
        /// is the first step of a run of consecutive steps.
        /// </summary>
        private enum Scenarios : sbyte
        {
            /// <summary>
            /// Any step method that returns None ends the active scenario.
            /// </summary>
            None = -1,
            /// <summary>
            /// MervWarningOne uses steps 0, 1 and 2, which is why MervWarningTwo starts at 3.
            /// </summary>
            MervWarningOne = 0,
            /// <summary>
            /// MervWarningTwo uses steps 3 through 11 (3 + 8).
            /// </summary>
            MervWarningTwo = 3,
        }

        /// <summary>
        /// Set when the teacher sends the players to the principal: either in
        /// BeginLevelStoryTriggers (studyBreakStartedAt == -2) or in BeforeUpdate when the teacher
        /// turns angry. Nothing in this class clears it. While it is set, CanLeaveRoom refuses
        /// teleports. Once the teacher's dialogue finishes, BeforeUpdate warps to the next level.
        /// </summary>
        bool goingToPrincipalsOffice;
        
        /// <summary>
        /// Set after the teacher cues the on-time lines. It blocks teleports, and once the
        /// teacher's dialogue finishes BeforeUpdate starts MervWarningOne.
        /// </summary>
        bool readyForCutscene;

        #region Main Logic
        
        // Logic that runs at known positions when dynamic spawning is enabled.
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            // Do nothing
        }

        #endregion

        #region Overrides


        // Called when the level begins.
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            // The base setup runs first; every actor lookup and removal below works on the actors
            // it leaves in place.
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Disable Abobo boss spawn trigger
            AboboSmash aboboGateTrigger = GetActor<AboboSmash>(updateContext, true);
            // Both flags are set on every entry, before any branch. The scenario steps later start
            // the trigger by setting its StartState directly, not through active.
            aboboGateTrigger.createBoss = true;
            aboboGateTrigger.active = false;

            // No class, just Abobo
            if (updateContext.GameState.storyProgress.GangsAreHostile && updateContext.GameState.storyProgress.ShouldAboboAppear)
            {
                // Hostile gangs combined with ShouldAboboAppear is the same test
                // BeginLevelStoryTriggers uses to start MervWarningTwo. For that scene, the music
                // is switched off and every student and teacher is removed.
                updateContext.GameState.SetMusicToOff();
                foreach (Actor a in updateContext.GameState.actors)
                {
                    if (a is Student || a is Teacher) // Kill all the actors
                        updateContext.Destroy(a);
                }
                // Each path through BeginLevel, including both early returns, calls
                // BeginLevelSpawnCleanup exactly once.
                LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
                return;
            }

            // Case for when you fail Merv warning and his sidekicks kick the crap out of you.
            if (updateContext.GameState.storyProgress.ShouldAboboAppear == false && updateContext.GameState.storyProgress.firstMissionGiven == false)
            {
                // Reached when ShouldAboboAppear and firstMissionGiven are both false. The room is
                // emptied and the gate trigger is marked as already happened, so no Abobo scene
                // plays.
                foreach (Actor a in updateContext.GameState.actors)
                {
                    if (a is Student || a is Teacher) // Kill all the actors
                        updateContext.Destroy(a);
                }
                aboboGateTrigger = GetActor<AboboSmash>(updateContext, true);
                // The trigger is fetched again with the same lookup before AlreadyHappened is
                // called.
                aboboGateTrigger.AlreadyHappened(updateContext);
                LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
                return;
            }

            // When class is out, every student and teacher is removed.
            if (!IsClassInSession(updateContext))
            {
                foreach (Actor a in updateContext.GameState.actors)
                {
                    if (a is Student || a is Teacher) // Kill all the actors
                        updateContext.Destroy(a);
                }
            }
            else
            {
                foreach (Actor a in updateContext.GameState.actors)
                {
                    var student = a as Student;
                    // When class is in session, each student is removed with an independent 50%
                    // chance from NextBoolean, and teachers always stay. With 10 students, about 5
                    // remain on average.
                    if (student != null && updateContext.random.NextBoolean())
                    {
                        updateContext.Destroy(student);
                    }
                }
            }

            if (!updateContext.GameState.storyProgress.ShouldAboboAppear) // If first time, Abobo should not appear if not already defeated earlier.
            {
                aboboGateTrigger = GetActor<AboboSmash>(updateContext, true);
                // This runs for first-time visits. Here ShouldAboboAppear is false, so the gate
                // trigger is closed off as already happened.
                aboboGateTrigger.AlreadyHappened(updateContext);
            }

            if (updateContext.GameState.storyProgress.GangsAreHostile)
            {
                TvScreen tvScreen = GetActor<TvScreen>(updateContext, true);
                // The TV is on whenever gangs are hostile. On the first visit, MervWarningOne step
                // 0 switches it on instead.
                tvScreen.TurnOn(updateContext);
            }
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// Returns true before gangs turn hostile and true again once oldSchoolLevel2Cleared is
        /// set. Only hostile gangs with that flag unset count as out of session.
        /// </summary>
        public bool IsClassInSession(UpdateContext updateContext)
        {
            if (!updateContext.GameState.storyProgress.GangsAreHostile)
                return true;

            if (updateContext.GameState.storyProgress.oldSchoolLevel2Cleared)
                return true;

            return false;
        }


        // Method that handles presenting the player with scenario intro.
        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            // Base triggers run first; the MervWarningTwo branch below returns before any teacher
            // lines are cued.
            base.BeginLevelStoryTriggers(updateContext);

            // This test matches the Abobo-only branch of BeginLevel. In that branch the teacher
            // has been removed, so the teacher logic below must not run.
            if (updateContext.GameState.storyProgress.GangsAreHostile && updateContext.GameState.storyProgress.ShouldAboboAppear)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.MervWarningTwo);
                return;
            }

            if (!updateContext.GameState.storyProgress.GangsAreHostile) // If first time
            {

                Teacher teacher = GetActor<Teacher>(updateContext, true);
                // The teacher is put in TalkingState before either set of lines is cued;
                // BeforeUpdate then waits for those lines to finish.
                teacher.SetState<Teacher.TalkingState>(updateContext, false);
                if (updateContext.GameState.storyProgress.studyBreakStartedAt == -2) // Wants to talk to principal
                {
                    // Setting this both locks the exits through CanLeaveRoom and makes
                    // BeforeUpdate warp once the LateForClass lines are done.
                    goingToPrincipalsOffice = true;
                    CueLines<Teacher>(updateContext, teacher, new Pixel3D.TagSet(Symbols.Teacher, Symbols.LateForClass), null, true);
                    updateContext.GameState.storyProgress.studyBreakStartedAt = -3; // Already talked
                }
                else
                {
                    if (!updateContext.GameState.storyProgress.WonTheGame) // Only one time.
                    {
                        CueLines<Teacher>(updateContext, teacher, new Pixel3D.TagSet(Symbols.Teacher, Symbols.OnTimeForClass), null, true);
                        updateContext.GameState.storyProgress.studyBreakStartedAt = -1; // Already started.
                        // This locks the exits until BeforeUpdate sees the teacher finish and
                        // starts MervWarningOne.
                        readyForCutscene = true;
                    }
                }
            }
        }
        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            // NPC teleports are refused on the same terms as player teleports, so no one leaves
            // the room mid-scene.
            if (!CanLeaveRoom(updateContext))
                return false;

            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            // When CanLeaveRoom passes, the base class makes the final decision.
            if (!CanLeaveRoom(updateContext))
                return false;

            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        /// <summary>
        /// All four conditions must hold to leave: no principal trip pending, no pending cutscene,
        /// mervWarningCutscenePlayed set, and aboboBrokeThroughEmptyClassroom set. StartBossFight
        /// sets the last one, so the exits stay shut until the Abobo fight has begun.
        /// </summary>
        private bool CanLeaveRoom(UpdateContext updateContext)
        {
            if (goingToPrincipalsOffice)
                return false;

            if (readyForCutscene)
                return false;

            if (!updateContext.GameState.storyProgress.mervWarningCutscenePlayed)
                return false;

            if (!updateContext.GameState.storyProgress.aboboBrokeThroughEmptyClassroom)
                return false; 

            return true;
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
        {
            base.LevelWillChange(updateContext, nextLevelBehaviour);

            // Only a switch to RiverCityHighAbobosOffice is affected; other next behaviours pass
            // through untouched.
            var officeLevel = nextLevelBehaviour as RiverCityHighAbobosOffice;
            if (officeLevel != null)
            {
                // The flag is set on the incoming behaviour before the level switch completes.
                officeLevel.principalInOffice = true;
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// The teacher can be absent, because BeginLevel may have removed every teacher; the
			// angry-state check guards against null.
			Teacher teacher = GetActor<Teacher>(updateContext, true);
            if (!goingToPrincipalsOffice)
            {
                if (teacher != null && teacher.CurrentState is Teacher.AngryState)
                {
                    // Once latched, an angry teacher keeps the principal trip pending even if its
                    // state changes again.
                    goingToPrincipalsOffice = true;
                }
            }

            // The principal trip takes priority over the cutscene when both flags are set.
            if (FinishedMyDialogue(teacher, updateContext))
            {
                if (goingToPrincipalsOffice) // Go to principals office.
                {
                    WarpToNextLevel(updateContext);
                }
                else if (readyForCutscene && !updateContext.GameState.storyProgress.WonTheGame) // Only play cutscene once per game!
                {
                    // MervWarningOne starts at step 0.
                    SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.MervWarningOne);
                }
            }
        }

        // Override in subclasses to step the current scenario.
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Dispatch is by range. Steps 0 to 2 go to MervWarningOne, 3 and above go to
            // MervWarningTwo, and negative steps return None. For example, step 5 is at least 3,
            // so MervWarningTwo runs its MervWarningTwo + 2 case.
            if (currentScenarioStep >= (sbyte)Scenarios.MervWarningOne && currentScenarioStep < (sbyte)Scenarios.MervWarningTwo)
                return MervWarningOne(updateContext);

            if (currentScenarioStep >= (sbyte)Scenarios.MervWarningTwo)
                return MervWarningTwo(updateContext);

            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Each call handles one step. It returns the next step to advance, its own step to wait
        /// another tick, or None to end. Whenever a cop or Abobo is interrupted, the scene jumps
        /// straight to StartBossFight.
        /// </summary>
        public sbyte MervWarningTwo(UpdateContext updateContext)
        {
            Character player = LevelBehaviour.GetFirstPlayer(updateContext);

            if (player == null) // We're done already.
            {
                return (sbyte)Scenarios.None;
            }

            switch (currentScenarioStep)
            {
                case (sbyte)Scenarios.MervWarningTwo:
                    if (updateContext.players.Count > 1)
                        CueLines(updateContext, player, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.One, Symbols.Single), null, true);
                    else
                        CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.One, Symbols.Many), null, true);

                    // A docile story Chris on the heroes' team is created only when none exists,
                    // so the reply line always has a speaker.
                    Chris chris = GetActor<Chris>(updateContext, false);
                    if (chris == null)
                    {
                        chris = Chris.Create(updateContext, Pixel3D.Position.Zero, Chris.ChrisType.Story, ControllerType.Docile, Team.Heroes);
                        chris.Name = updateContext.GameState.GetCustomName(CharacterType.Chris);
                    }
                    CueLines(updateContext, player, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.One, Symbols.Reply), chris, true);
                    // The steps that follow wait on dialogue or door state by returning their own
                    // step number until their condition holds.
                    return (sbyte)Scenarios.MervWarningTwo + 1;
                case (sbyte)Scenarios.MervWarningTwo + 1:
                    if (FinishedAllPlayerDialogue(updateContext))
                    {
                        CueLines(updateContext, player, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Two), null, true);
                        return (sbyte)Scenarios.MervWarningTwo + 2;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 1;
                case (sbyte)Scenarios.MervWarningTwo + 2:
                    if (FinishedAllPlayerDialogue(updateContext))
                    {
                        Door door = GetActor<Door>(updateContext, true);
                        // The door is opened once here; the next step polls IsOpen each tick until
                        // it has finished opening.
                        door.Open(updateContext);
                        return (sbyte)Scenarios.MervWarningTwo + 3;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 2;
                case (sbyte)Scenarios.MervWarningTwo + 3:
                    Door doorInWaiting = GetActor<Door>(updateContext, true);
                    if (doorInWaiting.IsOpen)
                    {
                        bool firstCop = true;
                        // One FistCop is spawned at each Cop position in the current level. Only
                        // the first one speaks the warning and becomes the camera target.
                        foreach (LevelPosition position in updateContext.GameState.currentLevel.positions[Symbols.Cop])
                        {
                            FistCop cop = FistCop.Create(updateContext, position.position, ControllerType.Combat, Team.Evil, false);
                            // Each cop is put in TalkingState before it is spawned, so it does not
                            // start fighting during the scene.
                            cop.SetState<Cop.TalkingState>(updateContext, false);
                            updateContext.Spawn(cop);
                            if (firstCop)
                            {
                                CueLine(updateContext, cop, updateContext.players.Count > 1 ? new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Cop, Symbols.Many) : new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Cop, Symbols.Single), player, true);
                                firstCop = false;
                                cameraTarget = cop;
                            }
                        }
                        return (sbyte)Scenarios.MervWarningTwo + 4;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 3;

                case (sbyte)Scenarios.MervWarningTwo + 4:
                    // Either finished dialogue or an interruption ends the wait. An interruption
                    // skips the Abobo entrance and starts the fight at once.
                    if (FinishedAllDialogue(updateContext) || WasAnyoneInterrupted(updateContext))
                    {
                        if (WasAnyoneInterrupted(updateContext))
                        {
                            StartBossFight(updateContext);
                            return (sbyte)Scenarios.None;
                        }

                        return (sbyte)Scenarios.MervWarningTwo + 5;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 4;
                case (sbyte)Scenarios.MervWarningTwo + 5:
                    AboboSmash aboboGateTrigger = GetActor<AboboSmash>(updateContext, true);
                    // Setting StartState on the gate trigger here begins Abobo's entrance, and the
                    // camera follows the trigger.
                    aboboGateTrigger.SetState<AboboSmash.StartState>(updateContext, false);
                    cameraTarget = aboboGateTrigger;
                    return (sbyte)Scenarios.MervWarningTwo + 6;
                case (sbyte)Scenarios.MervWarningTwo + 6:
                    // The interruption check comes first, so the fight can start even before Abobo
                    // is found.
                    if (WasAnyoneInterrupted(updateContext))
                    {
                        StartBossFight(updateContext);
                        return (sbyte)Scenarios.None;
                    }
                    Abobo abobo = GetActor<Abobo>(updateContext, true);
                    // If no Abobo actor is found yet, this step repeats every tick until one is.
                    if (abobo != null)
                    {
                        abobo.SetState<Abobo.TalkingState>(updateContext, false);
                        CueLines(updateContext, abobo, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Abobo), player, true);
                        return (sbyte)Scenarios.MervWarningTwo + 7;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 6;
                case (sbyte)Scenarios.MervWarningTwo + 7:
                    if (FinishedAllDialogue(updateContext) || WasAnyoneInterrupted(updateContext))
                    {
                        if (WasAnyoneInterrupted(updateContext))
                        {
                            StartBossFight(updateContext);
                            return (sbyte)Scenarios.None;
                        }

                        // The camera is released before the players' closing lines.
                        cameraTarget = null;
                        if (updateContext.players.Count > 1)
                            CueLine(updateContext, player, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Three, Symbols.Many), null, true);
                        else
                            CueLine(updateContext, player, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Three, Symbols.Single), null, true);

                        return (sbyte)Scenarios.MervWarningTwo + 8;
                    }
                    return (sbyte)Scenarios.MervWarningTwo + 7;
                case (sbyte)Scenarios.MervWarningTwo + 8:
                    // Once the dialogue ends with no interruption, the switch breaks and falls
                    // through to the StartBossFight call below.
                    if (FinishedAllDialogue(updateContext) || WasAnyoneInterrupted(updateContext))
                    {
                        if (WasAnyoneInterrupted(updateContext))
                        {
                            StartBossFight(updateContext);
                            return (sbyte)Scenarios.None;
                        }
                    }
                    else
                    {
                        return (sbyte)Scenarios.MervWarningTwo + 8;
                    }
                    break;
                default:
                    break;

            }
            // Reached from step MervWarningTwo + 8 and from any step no case matches; both start
            // the fight and end the scenario.
            StartBossFight(updateContext);
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// Only Cop and Abobo characters are checked, and the method returns on the first
        /// interrupted one it finds.
        /// </summary>
        private bool WasAnyoneInterrupted(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                var character = actor as Character;
                if (character != null)
                {
                    if (character is Cop || character is Abobo )
                    {
                        if (LevelBehaviour.WasInterrupted(character, updateContext))
                            return true;
                    }
                }
            }
            return false;
        }

        private void StartBossFight(UpdateContext updateContext)
        {
            // The flag is set before the player check, so CanLeaveRoom can pass even if the method
            // returns early.
            updateContext.GameState.storyProgress.aboboBrokeThroughEmptyClassroom = true;
            cameraTarget = null;
            Character player = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player == null) // We're done already.
            {
                return;
            }

            // The wanted tutorial is shown to the first player only when no popup is open. The
            // cast requires that player's controller to be a PlayerController.
            if (popupMenu == null)
            {
                var index = ((PlayerController)player.controller).playerIndex;
                PopUp(updateContext, index, Symbols.WantedTutorial, Symbols.WantedTutorialTitle);
            }

            // Each cop and Abobo gets the same handling as FightHelper.StartBossFight: its
            // dialogue is cleared, then it goes idle or performs a block push.
            foreach (Actor actor in updateContext.GameState.actors)
            {
                var character = actor as Character;
                if (character != null)
                {
                    if (character is Cop || character is Abobo )
                    {
                        LevelBehaviour.ClearMyDialogue(character, updateContext);
                        if (!LevelBehaviour.WasInterrupted(character, updateContext))
                        {
                            character.SetState<Ambulator.IdleState>(updateContext, true);
                        }
                        else
                        {
                            character.DoInterruptionBlockPush(updateContext);
                        }
                    }
                }
            }
            

            AboboSmash trigger = GetActor<AboboSmash>(updateContext, true);
            // The trigger is started only from IdleState, so a trigger already started at step
            // MervWarningTwo + 5 is not restarted.
            if (trigger.CurrentState is AboboSmash.IdleState)
            {
                trigger.SetState<AboboSmash.StartState>(updateContext, false);
            }
        }

        /// <summary>
        /// Step 0 idles the teacher, aims the camera at the TV and switches it on, then cues the
        /// entrance lines. Step 1 waits until the players finish speaking. Step 2 loads the
        /// cutscene level and returns None.
        /// </summary>
        public sbyte MervWarningOne(UpdateContext updateContext)
        {
            switch (currentScenarioStep)
            {
                case (sbyte)Scenarios.MervWarningOne:
                    Teacher teacher = GetActor<Teacher>(updateContext, true);
                    teacher.SetState<Teacher.IdleState>(updateContext, false);

                    TvScreen tvScreen = GetActor<TvScreen>(updateContext, true);
                    cameraTarget = tvScreen;
                    tvScreen.TurnOn(updateContext);
                    CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(Symbols.MervWarning, Symbols.Entrance), null, true);
                    return (sbyte)Scenarios.MervWarningOne + 1;
                case (sbyte)Scenarios.MervWarningOne + 1:
                    if (FinishedAllPlayerDialogue(updateContext))
                        return (sbyte)Scenarios.MervWarningOne + 2;
                    return (sbyte)Scenarios.MervWarningOne + 1;
                case (sbyte)Scenarios.MervWarningOne + 2:
                    // The cutscene level is looked up by key in the level definitions and made
                    // current, using the default spawn.
                    var nextLevel = updateContext.Definitions.levels["cutscenes\\merv-warning"];
                    updateContext.GameState.SetAsCurrentLevel(nextLevel, Symbols.DefaultSpawn, updateContext);
                    // This flag is one of CanLeaveRoom's conditions, and it is set only once the
                    // cutscene level has been entered.
                    updateContext.GameState.storyProgress.mervWarningCutscenePlayed = true;
                    break;
                default:
                    break;

            }

            return (sbyte)Scenarios.None;
        }
		#endregion
	}
}
