/*
 * Runs the scripted scenes inside the auto shop and sets up the room each time it is entered.
 * BeginLevel trims the soda props, spawns Alex and Ryan if they are absent, caches Roxy and the
 * trapdoor, and sets the trapdoor's state. BeginLevelStoryTriggers and BeforeUpdate choose a
 * starting step from the story-progress flags or from how close a player is. ScenarioTick then
 * passes the current step to one scene method, which moves actors, cues dialogue and returns the
 * step to run next; returning the same step makes it wait. If a player interrupts Alex or Ryan,
 * StartBossFight turns them into boss enemies and sets sceneInterrupted, which stops the
 * story-mode takeover that IsInStoryMode and GetStoryModeControl otherwise apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.OG;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    /// <summary>
    /// Level behaviour for the shop interior. Scene progress lives in the inherited
    /// currentScenarioStep, and ScenarioTick maps each range of step numbers onto one scene method.
    /// </summary>
    internal class AutoShopInside : HideoutBehaviour, IAmActOneContent
    {
        /// <summary>
        /// Set in BeginLevel. IsInStoryMode and GetStoryModeControl read its animation without a
        /// null check, so they depend on BeginLevel having found a TrapDoor in the level.
        /// </summary>
        private TrapDoor trapdoor;
        /// <summary>
        /// Cached in BeginLevel and fetched again in BeginLevelStoryTriggers. Every scene except
        /// Act3Opener uses this field; Act3Opener fetches its own local Roxy.
        /// </summary>
        private Roxy roxy;
        /// <summary>
        /// Set only by StartBossFight, to its interrupts argument. While it is true, BeforeUpdate
        /// will not start the meeting scene and IsInStoryMode returns false. Nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool sceneInterrupted = false;

        /// <summary>
        /// Each value is the first step of a scene, and that scene's steps run up to the next
        /// value. So MeetAlexAndRyan covers 0–15, Rocko 16–24, Tex 25–28, Ivan 29–33, Act2Opener
        /// 34–48 and Act3Opener 49–54. Because the type is sbyte, steps can't go past 127.
        /// </summary>
        private enum Scenarios : sbyte
        {
            /// <summary>
            /// Matches the -1 that every scene method returns to end a scene or to refuse to run
            /// one.
            /// </summary>
            None = -1,

            MeetAlexAndRyan = 0,

            FindTheKingpinsRocko = 16,
            FindTheKingpinsTex = 25,
            FindTheKingpinsIvan = 29,

            Act2Opener = 34,
            Act3Opener = 49
        };

        /// <summary>
        /// Selects the scene method by the range the current step falls into, and returns whatever
        /// that method returns as the next step. For example, step 27 passes the Rocko lower bound
        /// but fails its upper bound of 25, then lands in the Tex range because 25 ≤ 27 &lt; 29. A
        /// negative step matches no range.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // MeetAlexAndRyan + 16 equals 16, the same value as FindTheKingpinsRocko, so this
            // range covers exactly steps 0 to 15 and leaves no gap.
            if (currentScenarioStep >= (sbyte)0 && currentScenarioStep < (sbyte)Scenarios.MeetAlexAndRyan + 16)
            {
                return MeetAlexAndRyan(updateContext);
            }
            else if (currentScenarioStep >= (sbyte)Scenarios.FindTheKingpinsRocko && currentScenarioStep < (sbyte)Scenarios.FindTheKingpinsTex)
            {
                return FindTheKingpinsRocko(updateContext);
            }
            else if (currentScenarioStep >= (sbyte)Scenarios.FindTheKingpinsTex && currentScenarioStep < (sbyte)Scenarios.FindTheKingpinsIvan)
            {
                return FindTheKingpinsTex(updateContext);
            }
            else if (currentScenarioStep >= (sbyte)Scenarios.FindTheKingpinsIvan && currentScenarioStep < (sbyte)Scenarios.Act2Opener)
            {
                return FindTheKingpinsIvan(updateContext);
            }
            else if (currentScenarioStep >= (sbyte)Scenarios.Act2Opener && currentScenarioStep < (sbyte)Scenarios.Act3Opener)
            {
                return Act2Opener(updateContext);
            }
            else if (currentScenarioStep >= (sbyte)Scenarios.Act3Opener)
            {
                return Act3Opener(updateContext);
            }

            // Reached only for a negative step, meaning no scene is active.
            return -1;
        }

        /// <summary>
        /// Runs steps 16–24, where Roxy sends the pair after the first kingpin. If the first
        /// player, Alex or Ryan is missing, it returns -1 at once and skips the shared ending, so
        /// kingpinQuestActive is not set. Any path that breaks out of the switch ends with Roxy
        /// idle and the quest marked active.
        /// </summary>
        public sbyte FindTheKingpinsRocko(UpdateContext updateContext)
        {
            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null) return -1;

            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null) return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null) return -1;

            switch (currentScenarioStep)
            {
                case 16:
                    {
                        // MoveTo is issued to both characters on every tick of step 16. The step
                        // repeats until Alex and then Ryan report arrival; Ryan's arrival is
                        // checked only after Alex has arrived.
                        StoryController alexController = GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                        StoryController ryanController = GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                        if (!alexController.DidArriveGuaranteed(updateContext, alex))
                            return 16;

                        if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                            return 16;

                        // Both face Roxy only once both have arrived, just before her wake-up
                        // begins.
                        NavigationHelpers.Face(alex, roxy);
                        NavigationHelpers.Face(ryan, roxy);
                        return 17;
                    }

                case 17:
                    // Step 17 repeats the WakeUpState request on every tick until its animation is
                    // done. Only then does it switch Roxy to talking and queue her three lines
                    // once, in order, before moving to 18.
                    cameraTarget = roxy;
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Roxy, Symbols.One), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Roxy, Symbols.Two), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Roxy, Symbols.Three), alex, false);

                        return 18;
                    }

                    return 17;

                case 18:
                    // Ryan's reply is only queued here. Step 19 is where the scene waits for it to
                    // finish.
                    LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Ryan), roxy, true);
                    return 19;

                case 19:
                    // Reached when all dialogue has ended or Ryan was interrupted. In both cases
                    // Roxy and Ryan each get an Upbeat charm. On interruption, control falls
                    // through to the break and the shared ending, so the remaining lines are
                    // skipped but the quest is still marked active.
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        // Roxy's charm is placed at the first level position registered under
                        // Symbols.Roxy. Indexing [0] assumes the level defines at least one such
                        // position.
                        Position enemiesPosition = updateContext.GameState.currentLevel.positions[Symbols.Roxy][0].position;
                        roxy.SpawnCharm(updateContext, CharmType.Upbeat, enemiesPosition);
                        ryan.SpawnCharm(updateContext, CharmType.Upbeat);

                        // Only proceed to the next step if we weren't interrupted.
                        if (!LevelBehaviour.WasInterrupted(ryan, updateContext) && !LevelBehaviour.WasInterrupted(ryan, updateContext))
                            return 20;
                    }
                    else
                    {
                        return 19;
                    }
                    // Leads to the shared ending below the switch.
                    break;

                case 20:
                    // Unlike its neighbours, step 20 waits only for the dialogue to finish and
                    // does not check for interruption.
                    if (FinishedAllDialogue(updateContext))
                    {
                        cameraTarget = null;
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Alex), roxy, true);
                        LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Ryan, Symbols.Two), roxy, true);

                        return 21;
                    }
                    else
                    { 
                        return 20;
                    }

                case 21:
                    // Steps 21 to 23 share one shape. They wait until dialogue ends or either
                    // character is interrupted. On interruption they break to the shared ending.
                    // Otherwise they cue the next exchange and advance.
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (!LevelBehaviour.WasInterrupted(alex, updateContext) && !LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            cameraTarget = roxy;
                            roxy.SetState<Roxy.TalkingState>(updateContext, false);
                            TagSet tags = new TagSet(Symbols.FindTheKingPins, Symbols.Roxy, Symbols.Arcade);
                            LevelBehaviour.CueLines(updateContext, roxy, tags, alex, true);

                            return 22;
                        }
                    }
                    else
                    {
                        return 21;
                    }
                    break;

                case 22:
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        cameraTarget = null;
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        if (!LevelBehaviour.WasInterrupted(alex, updateContext) && !LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            // calvinDefeated chooses who answers Roxy's arcade line: Ryan if that
                            // flag is set, Alex if not.
                            if (updateContext.GameState.storyProgress.calvinDefeated)
                            {
                                LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.FindTheKingPins, Symbols.Ryan, Symbols.Arcade), roxy, true);
                            }
                            else
                            {
                                LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.FindTheKingPins, Symbols.Alex, Symbols.Arcade), roxy, true);
                            }

                            return 23;
                        }
                    }
                    else
                    {
                        return 22;
                    }
                    break;

                case 23:
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (!LevelBehaviour.WasInterrupted(alex, updateContext) && !LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            roxy.SetState<Roxy.TalkingState>(updateContext, false);
                            // Roxy's last line here is addressed to the first player, not to Alex.
                            LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.Roxy, Symbols.Arcade, Symbols.Two), firstPlayer, false);

                            return 24;
                        }
                    }
                    else
                    {
                        return 23;
                    }
                    break;

                case 24:
                    // Step 24 repeats until all dialogue is done or someone is interrupted, then
                    // breaks to the ending.
                    if (!FinishedAllDialogue(updateContext) && !LevelBehaviour.WasInterrupted(alex, updateContext) && !LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        return 24;
                    }
                    break;
            }

            // Reached from every break and from any step number this switch does not list. Setting
            // kingpinQuestActive stops BeginLevelStoryTriggers from choosing this scene again,
            // because that check requires the flag to be false.
            roxy.SetState<Roxy.IdleState>(updateContext, false);
            updateContext.GameState.storyProgress.kingpinQuestActive = true;
            return -1;
        }

        /// <summary>
        /// Runs steps 25–28, the second kingpin briefing, with the same arrival and wake-up pattern
        /// as the Rocko scene. It sets no story flag when it ends. So the trigger in
        /// BeginLevelStoryTriggers (Rocko defeated, Tex not) stays true until oldTexDefeated
        /// changes.
        /// </summary>
        public sbyte FindTheKingpinsTex(UpdateContext updateContext)
        {
            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null) return -1;

            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null) return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null) return -1;

            switch (currentScenarioStep)
            {
                case 25:
                    {
                        StoryController alexController = GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                        StoryController ryanController = GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                        // The step repeats until Alex, and then Ryan, report arrival at their
                        // arrive points.
                        if (!alexController.DidArriveGuaranteed(updateContext, alex))
                            return 25;

                        if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                            return 25;

                        NavigationHelpers.Face(alex, roxy);
                        NavigationHelpers.Face(ryan, roxy);
                        return 26;
                    }

                case 26:
                    cameraTarget = roxy;
                    // WakeUpState is requested on every tick of step 26. The talking state and
                    // Roxy's two lines follow only once the animation reports Done.
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldTex, Symbols.Roxy, Symbols.One), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldTex, Symbols.Roxy, Symbols.Two), alex, false);

                        return 27;
                    }

                    return 26;

                case 27:
                    // Step 27 waits only for the dialogue to finish. It then clears the camera,
                    // idles Roxy, and queues one reply from Alex and one from Ryan.
                    if (FinishedAllDialogue(updateContext))
                    {
                        cameraTarget = null;
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.FindTheKingPins, Symbols.OldTex, Symbols.Alex), roxy, true);
                        LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.FindTheKingPins, Symbols.OldTex, Symbols.Ryan), roxy, true);

                        return 28;
                    }
                    else
                    {
                        return 27;
                    }

                case 28:
                    // Ends the scene when the replies finish or either character is interrupted.
                    // Both outcomes return -1, so an interruption only cuts the lines short.
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        return -1;
                    }
                    else
                    {
                        return 28;
                    }

                // Any other step also ends the scene by falling through to return -1.
                default:
                    break;
            }

            return -1;
        }

        /// <summary>
        /// Runs steps 29–33, the third kingpin briefing. After the arrival and wake-up steps, it
        /// picks the first player's reply by character type and lets Roxy answer. The scene ends
        /// with Roxy idle and no story flag changed.
        /// </summary>
        public sbyte FindTheKingpinsIvan(UpdateContext updateContext)
        {
            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null) return -1;

            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null) return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null) return -1;

            switch (currentScenarioStep)
            {
                case 29:
                    {
                        StoryController alexController = GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                        StoryController ryanController = GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                        // The same arrival wait as the other kingpin scenes: the step repeats
                        // until both characters report arrival.
                        if (!alexController.DidArriveGuaranteed(updateContext, alex))
                            return 29;

                        if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                            return 29;

                        NavigationHelpers.Face(alex, roxy);
                        NavigationHelpers.Face(ryan, roxy);
                        return 30;
                    }

                case 30:
                    cameraTarget = roxy;
                    // The wake-up request repeats each tick. Roxy's two opening lines are queued
                    // only after the animation is done.
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Roxy, Symbols.One), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Roxy, Symbols.Two), alex, false);

                        return 31;
                    }

                    return 30;

                case 31:
                    if (FinishedAllDialogue(updateContext))
                    {
                        cameraTarget = null;
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        // If the first player is Alex, Ryan, Kunio or Riki, they speak the line
                        // tagged Alex; any other character speaks the generic Player line. Either
                        // way, the first player is the speaker, facing Roxy.
                        if (firstPlayer is Alex || firstPlayer is Ryan || firstPlayer is Kunio || firstPlayer is Riki)
                        {
                            LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Alex), roxy, true);
                        }
                        else
                        {
                            LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Player), roxy, true);
                        }

                        return 32;
                    }
                    else
                    {
                        return 31;
                    }

                case 32:
                    // Steps 31 to 33 wait only on FinishedAllDialogue. None of them checks for
                    // interruption.
                    if (FinishedAllDialogue(updateContext))
                    {
                        cameraTarget = roxy;
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Roxy, Symbols.Three), firstPlayer, true);

                        return 33;
                    }
                    else
                    {
                        return 32;
                    }
                case 33:
                    // Once Roxy's last line ends, step 33 clears the camera and idles her, then
                    // breaks to return -1.
                    if (FinishedAllDialogue(updateContext))
                    {
                        cameraTarget = null;
                        roxy.SetState<Roxy.IdleState>(updateContext, false);
                    }
                    else
                    {
                        return 33;
                    }
                    break;

                default:
                    break;
            }

            return -1;
        }

        /// <summary>
        /// Runs steps 0–15, the first meeting. Alex and Ryan arrive, trade lines with the players,
        /// wake Roxy, then leave through the nearest teleporter while Roxy speaks once more. An
        /// interruption at any dialogue step turns the pair into bosses through StartBossFight and
        /// ends the scene. Finishing sets firstMissionGiven and makes Alex and Ryan the tag-along
        /// pair.
        /// </summary>
        public sbyte MeetAlexAndRyan(UpdateContext updateContext)
        {
            // From step 13 on, a missing Alex or Ryan no longer ends the scene, because step 13
            // must keep running while they teleport out. Before 13, both must exist or the method
            // returns -1.
            int breakStep = 13;

            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null && currentScenarioStep < breakStep)
                return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null && currentScenarioStep < breakStep)
                return -1;

            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null)
                return -1;

            // Before step 13, both characters turn toward the closest player on every tick. The
            // null checks only guard the case where a character is already missing but the step is
            // 13 or later.
            if (currentScenarioStep < breakStep)
            {
                if (alex != null)
                {
                    FacingHelper.FaceClosestPlayerForStory(alex, updateContext);
                }
                if (ryan != null)
                {
                    FacingHelper.FaceClosestPlayerForStory(ryan, updateContext);
                }
            }

            switch (currentScenarioStep)
            {
                case 0:
                    // Arriving at game start, first scenario step
                    if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                    {
                        StartBossFight(alex, ryan, updateContext, firstPlayer);
                        return -1;
                    }
                    else
                    {
                        // MoveTo is issued to both characters each tick. The step repeats until
                        // Alex, then Ryan, report arrival.
                        StoryController alexController = GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                        StoryController ryanController = GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                        if (!alexController.DidArriveGuaranteed(updateContext, alex))
                            return 0;

                        if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                            return 0;

                        return 1;
                    }

                case 1:
                    {
                        // Alex always says the One line. If the first player's animation behaviour
                        // is Kunio or Alex, a second set tagged Self is cued as well.
                        TagSet lines = new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.One);
                        LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);

                        // The switch compares the animation set's behaviour string, not the
                        // character's type. Behaviours other than the two listed add nothing.
                        switch (firstPlayer.animationSet.behaviour)
                        {
                            case "Kunio":
                            case "Alex":
                                lines = new TagSet(lines, Symbols.Self);
                                LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);
                                break;
                        }

                        return 2;
                    }

                case 2:
                    // Each dialogue step waits on the current speaker's own dialogue, or on an
                    // interruption of either character. It then checks which one happened before
                    // continuing or starting the boss fight.
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            TagSet lines = new TagSet(Symbols.Ryan, Symbols.MeetAlexAndRyan, Symbols.One);
                            LevelBehaviour.CueLines(updateContext, ryan, lines, firstPlayer, true);

                            // Mirrors step 1 for Ryan. Riki or Ryan behaviours get the extra
                            // Self-tagged line.
                            switch (firstPlayer.animationSet.behaviour)
                            {
                                case "Riki":
                                case "Ryan":
                                    lines = new TagSet(lines, Symbols.Self);
                                    LevelBehaviour.CueLines(updateContext, ryan, lines, firstPlayer, true);
                                    break;
                            }

                            return 3;
                        }
                    }
                    else
                    {
                        return 2;
                    }

                case 3:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            // With more than one player, CueLinesToRandomPlayers delivers the
                            // Many-tagged lines. A single player speaks the Single-tagged line.
                            // Both pass null as the listener.
                            if (updateContext.players.Count > 1)
                            {
                                CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Player, Symbols.MeetAlexAndRyan, Symbols.One, Symbols.Many), null, true);
                            }
                            else
                            {
                                LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.Player, Symbols.MeetAlexAndRyan, Symbols.One, Symbols.Single), null, true);
                            }

                            return 4;
                        }
                    }
                    else
                    {
                        return 3;
                    }

                case 4:
                    // Step 4 waits on FinishedAllPlayerDialogue only. Interruptions are not
                    // checked until Alex speaks again in step 5.
                    if (LevelBehaviour.FinishedAllPlayerDialogue(updateContext))
                    {
                        TagSet lines = new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.Two);
                        LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);
                        return 5;
                    }
                    else
                    {
                        return 4;
                    }

                case 5:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            TagSet lines = new TagSet(Symbols.Ryan, Symbols.MeetAlexAndRyan, Symbols.Two);
                            LevelBehaviour.CueLines(updateContext, ryan, lines, firstPlayer, true);

                            return 6;
                        }
                    }
                    else
                    {
                        return 5;
                    }

                case 6:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        // WasAlexOrRyanInterrupted gives the same result as the two WasInterrupted
                        // calls used in earlier steps.
                        if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            // Queues Alex's line and the first player's answer together. Step 7
                            // then waits for all dialogue rather than one speaker's.
                            LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.Three), firstPlayer, true);
                            LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.Player, Symbols.MeetAlexAndRyan, Symbols.Two), alex, true);
                            return 7;
                        }
                    }
                    else
                    {
                        return 6;
                    }

                case 7:
                    if (FinishedAllDialogue(updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            return 8;
                        }
                    }
                    else
                    {
                        return 7;
                    }

                case 8:
                    // Moving the camera to Roxy takes a step of its own, so her wake-up starts one
                    // tick later, at step 9.
                    cameraTarget = roxy;
                    return 9;

                case 9:
                    // The wake-up request is made on every tick until the animation is done. Only
                    // then are Roxy's three lines queued, once, addressed to Alex.
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.MeetAlexAndRyan, Symbols.One), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.MeetAlexAndRyan, Symbols.Two), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.MeetAlexAndRyan, Symbols.Three), alex, false);

                        return 10;
                    }

                    return 9;

                case 10:
                    if (LevelBehaviour.FinishedMyDialogue(roxy, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        // Roxy is returned to idle before the interruption check, so she leaves
                        // the talking state whichever branch follows.
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            // The camera follows whoever speaks next: Ryan here, Alex at step 11.
                            cameraTarget = ryan;
                            TagSet lines = new TagSet(Symbols.Ryan, Symbols.MeetAlexAndRyan, Symbols.Three);
                            LevelBehaviour.CueLines(updateContext, ryan, lines, roxy, true);

                            return 11;
                        }
                    }
                    else
                    {
                        return 10;
                    }

                case 11:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            cameraTarget = alex;
                            TagSet lines = new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.Four);
                            LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);

                            return 12;
                        }
                    }
                    else
                    {
                        return 11;
                    }

                case 12:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (WasAlexOrRyanInterrupted(updateContext, alex, ryan))
                        {
                            // This is the only call in the scene that passes false.
                            // sceneInterrupted stays false, so BeforeUpdate and the story-mode
                            // takeover stay active after this late interruption. Every earlier
                            // call uses the default of true.
                            StartBossFight(alex, ryan, updateContext, firstPlayer, false);
                            return -1;
                        }
                        else
                        {
                            return 13;
                        }
                    }
                    else
                    {
                        return 12;
                    }

                case 13:
                    // These flags are written on every tick spent in step 13, and again in the
                    // shared ending, so they hold whichever way the scene finishes.
                    updateContext.GameState.storyProgress.firstMissionGiven = true;
                    updateContext.GameState.storyProgress.tagAlong = TagAlong.AlexAndRyan;

                    // Send Alex and Ryan on their way
                    Character character = alex;
                    if (alex == null)
                        character = ryan;

                    Actor arriveTeleporter = character;
                    if (arriveTeleporter != null)
                    {
                        Position targetPosition;
                        // The bool this call returns is ignored, so targetPosition is used whether
                        // or not a teleporter was found.
                        NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, arriveTeleporter.position, out targetPosition);

                        // Each character still present is sent to the teleporter on every tick.
                        // Step 13 repeats while either of them remains and advances to 14 only on
                        // the first tick on which GetActor finds neither.
                        if (alex != null)
                        {
                            StoryController alexController = GetStoryControllerFor(alex);
                            alexController.MoveTo(updateContext, alex, targetPosition);
                            alexController.ArriveAndTeleportGuaranteed(updateContext, alex);
                        }
                        if (ryan != null)
                        {
                            StoryController ryanController = GetStoryControllerFor(ryan);
                            ryanController.MoveTo(updateContext, ryan, targetPosition);
                            ryanController.ArriveAndTeleportGuaranteed(updateContext, ryan);
                        }

                        return 13;
                    }

                    return 14;

                case 14:
                    // Roxy's closing line goes to the first player. Step 15 waits for it.
                    cameraTarget = roxy;
                    LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.MeetAlexAndRyan, Symbols.Four), firstPlayer, false);

                    return 15;

                case 15:
                    // Once her line is finished, Roxy goes idle and the switch breaks to the
                    // ending.
                    if (LevelBehaviour.FinishedMyDialogue(roxy, updateContext))
                    {
                        roxy.SetState<Roxy.IdleState>(updateContext, false);
                    }
                    else
                    {
                        return 15;
                    }

                    break;
            }

            // Reached from step 15 and from any step number not listed. The early -1 returns at
            // the top of the method skip it, so those paths leave the flags unchanged.
            cameraTarget = null;
            updateContext.GameState.storyProgress.firstMissionGiven = true;
            updateContext.GameState.storyProgress.tagAlong = TagAlong.AlexAndRyan;
            return -1;
        }

        /// <summary>
        /// True if either character reports being interrupted. It is used as the trigger for
        /// StartBossFight.
        /// </summary>
        private static bool WasAlexOrRyanInterrupted(UpdateContext updateContext, Alex alex, Ryan ryan)
        {
            return LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext);
        }

        /// <summary>
        /// Turns Alex and Ryan into hostile bosses. It clears their queued dialogue and lets each
        /// one that was not hit speak, and go idle, while each one that was hit does a block push.
        /// Both then get new combat controllers with every unlock flag set, team Evil and boss
        /// status. Finally it records sceneInterrupted from interrupts and, if no first mission had
        /// been given, gives it so the story can carry on. Both characters must be non-null.
        /// </summary>
        private void StartBossFight(Alex alex, Ryan ryan, UpdateContext updateContext, Actor player1, bool interrupts = true)
        {
            LevelBehaviour.ClearMyDialogue(alex, updateContext);
            LevelBehaviour.ClearMyDialogue(ryan, updateContext);
            cameraTarget = null;

            // For example, if Ryan was hit and Alex was not, this block queues both Interrupted
            // lines and idles Alex, and the next block makes Ryan do the block push. If both were
            // hit, no lines are queued and both push.
            if (!LevelBehaviour.WasInterrupted(alex, updateContext))
            {
                LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.Interrupted), player1, true);
                LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.MeetAlexAndRyan, Symbols.Interrupted), player1, true);
                alex.SetState<Ambulator.IdleState>(updateContext, true);
            }
            else
            {
                alex.DoInterruptionBlockPush(updateContext);
            }
            if (!LevelBehaviour.WasInterrupted(ryan, updateContext))
            {
                LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.Alex, Symbols.MeetAlexAndRyan, Symbols.Interrupted), player1, true);
                LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.MeetAlexAndRyan, Symbols.Interrupted), player1, true);
                ryan.SetState<Ambulator.IdleState>(updateContext, true);
            }
            else
            {
                ryan.DoInterruptionBlockPush(updateContext);
            }
            CombatController alexCombatController = CharacterFactory.BuildCombatController(updateContext, alex);
            // UInt32.MaxValue sets every bit of UnlockFlags.
            alexCombatController.UnlockFlags = UInt32.MaxValue;
            alex.controller = alexCombatController;
            alex.team = Team.Evil;
            alex.isABoss = true;

            CombatController ryanCombatController = CharacterFactory.BuildCombatController(updateContext, ryan);
            ryanCombatController.UnlockFlags = UInt32.MaxValue;
            ryan.controller = ryanCombatController;
            ryan.team = Team.Evil;
            ryan.isABoss = true;

            this.sceneInterrupted = interrupts;
            // Guarded so that an interruption after the first mission, as in Act2Opener, leaves
            // tagAlong as it is.
            if (!updateContext.GameState.storyProgress.firstMissionGiven)
            {
                updateContext.GameState.storyProgress.firstMissionGiven = true;
                updateContext.GameState.storyProgress.tagAlong = TagAlong.AlexAndRyan;
            }
        }

        /// <summary>
        /// Runs steps 34–48, the Act 2 reunion in the shop. It follows the meeting scene's pattern
        /// with Act2Opener-tagged lines and the same interruption-to-boss rule, and ends by setting
        /// arrivedAtAutoShopInsideInAct2. breakStep 47 works like 13 in MeetAlexAndRyan.
        /// </summary>
        public sbyte Act2Opener(UpdateContext updateContext)
        {
            int breakStep = 47;

            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null && currentScenarioStep < breakStep)
                return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null && currentScenarioStep < breakStep)
                return -1;

            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null)
                return -1;

            if (currentScenarioStep < breakStep)
            {
                // These calls have no null check. That holds because, below step 47, a missing
                // Alex or Ryan has already made the method return -1.
                FacingHelper.FaceBestCombatTarget(alex, updateContext);
                FacingHelper.FaceBestCombatTarget(ryan, updateContext);
            }
            
            switch (currentScenarioStep)
            {
                case 34:
                    // Arriving at game start, first scenario step
                    if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        StartBossFight(alex, ryan, updateContext, firstPlayer);
                        return -1;
                    }
                    else
                    {
                        StoryController alexController = GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                        StoryController ryanController = GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                        if (!alexController.DidArriveGuaranteed(updateContext, alex))
                            return 34;

                        if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                            return 34;

                        return 35;
                    }

                case 35:
                    {
                        // Unlike step 1 of the meeting scene, no Self-tagged variant is cued here,
                        // whoever the first player is.
                        TagSet lines = new TagSet(Symbols.Alex, Symbols.Act2Opener, Symbols.One);
                        LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);

                        return 36;
                    }

                case 36:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            TagSet lines = new TagSet(Symbols.Ryan, Symbols.Act2Opener, Symbols.One);
                            LevelBehaviour.CueLines(updateContext, ryan, lines, firstPlayer, true);

                            return 37;
                        }
                    }
                    else
                    {
                        return 36;
                    }

                case 37:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            // The same single-player versus many-player choice as step 3, using
                            // Act2Opener tags.
                            if (updateContext.players.Count > 1)
                            {
                                CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.Player, Symbols.Act2Opener, Symbols.One, Symbols.Many), null, true);
                            }
                            else
                            {
                                LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.Player, Symbols.Act2Opener, Symbols.One, Symbols.Single), null, true);
                            }

                            return 38;
                        }
                    }
                    else
                    {
                        return 37;
                    }

                case 38:
                    // Step 38 waits on player dialogue only and does not check for interruption.
                    if (LevelBehaviour.FinishedAllPlayerDialogue(updateContext))
                    {
                        TagSet lines = new TagSet(Symbols.Alex, Symbols.Act2Opener, Symbols.Two);
                        LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);
                        return 39;
                    }
                    else
                    {
                        return 38;
                    }

                case 39:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            TagSet lines = new TagSet(Symbols.Ryan, Symbols.Act2Opener, Symbols.Two);
                            LevelBehaviour.CueLines(updateContext, ryan, lines, firstPlayer, true);

                            return 40;
                        }
                    }
                    else
                    {
                        return 39;
                    }

                case 40:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            LevelBehaviour.CueLines(updateContext, alex, new TagSet(Symbols.Alex, Symbols.Act2Opener, Symbols.Three), firstPlayer, true);
                            return 41;
                        }
                    }
                    else
                    {
                        return 40;
                    }

                case 41:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            return 42;
                        }
                    }
                    else
                    {
                        return 41;
                    }

                case 42:
                    // As at step 8, the camera moves one tick before Roxy starts waking up.
                    cameraTarget = roxy;
                    return 43;

                case 43:
                    // The wake-up request repeats until done. Roxy then switches to talking and
                    // queues a single line addressed to Alex.
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);
                        TagSet lines = new TagSet(Symbols.Roxy, Symbols.Act2Opener, Symbols.One);
                        LevelBehaviour.CueLines(updateContext, roxy, lines, alex, false);

                        return 44;
                    }

                    return 43;

                case 44:
                    if (LevelBehaviour.FinishedMyDialogue(roxy, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        // Roxy is idled before the branch, so she stops talking even if the boss
                        // fight starts.
                        roxy.SetState<Roxy.IdleState>(updateContext, false);

                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            cameraTarget = ryan;
                            // Ryan's Three and Four lines are queued together, and step 45 waits
                            // for both to finish.
                            LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.Act2Opener, Symbols.Three), firstPlayer, true);
                            LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.Act2Opener, Symbols.Four), firstPlayer, true);

                            return 45;
                        }
                    }
                    else
                    {
                        return 44;
                    }

                case 45:
                    if (LevelBehaviour.FinishedMyDialogue(ryan, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            StartBossFight(alex, ryan, updateContext, firstPlayer);
                            return -1;
                        }
                        else
                        {
                            cameraTarget = alex;
                            TagSet lines = new TagSet(Symbols.Alex, Symbols.Act2Opener, Symbols.Four);
                            LevelBehaviour.CueLines(updateContext, alex, lines, firstPlayer, true);

                            return 46;
                        }
                    }
                    else
                    {
                        return 45;
                    }

                case 46:
                    if (LevelBehaviour.FinishedMyDialogue(alex, updateContext) || LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                    {
                        if (LevelBehaviour.WasInterrupted(alex, updateContext) || LevelBehaviour.WasInterrupted(ryan, updateContext))
                        {
                            // As at step 12 of the meeting scene, this final interruption passes
                            // false, so sceneInterrupted stays false.
                            StartBossFight(alex, ryan, updateContext, firstPlayer, false);
                            return -1;
                        }
                        else
                        {
                            return 47;
                        }
                    }
                    else
                    {
                        return 46;
                    }

                case 47:
                    // Send Alex and Ryan on their way
                    Character character = alex;
                    if (alex == null)
                        character = ryan;

                    Actor arriveTeleporter = character;
                    if (arriveTeleporter != null)
                    {
                        Position targetPosition;
                        NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, arriveTeleporter.position, out targetPosition);

                        if (alex != null)
                        {
                            StoryController alexController = GetStoryControllerFor(alex);
                            alexController.MoveTo(updateContext, alex, targetPosition);
                            alexController.ArriveAndTeleportGuaranteed(updateContext, alex);
                        }
                        if (ryan != null)
                        {
                            StoryController ryanController = GetStoryControllerFor(ryan);
                            ryanController.MoveTo(updateContext, ryan, targetPosition);
                            ryanController.ArriveAndTeleportGuaranteed(updateContext, ryan);
                        }

                        return 47;
                    }

                    return 48;

                case 48:
                    // Roxy is idled, then the switch breaks to the ending.
                    roxy.SetState<Roxy.IdleState>(updateContext, false);
                    break;
            }

            // Setting arrivedAtAutoShopInsideInAct2 stops BeginLevelStoryTriggers from choosing
            // this scene again in Act 2. Early -1 returns before step 47 skip it.
            cameraTarget = null;
            updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct2 = true;
            return -1;
        }

        /// <summary>
        /// Runs steps 49–54, the Act 3 opening. It has no interruption handling: after arrival,
        /// each step waits on FinishedAllDialogue alone. A missing Alex, Ryan, Roxy or first player
        /// ends it without setting arrivedAtAutoShopInsideInAct3. It uses a local Roxy that hides
        /// the field.
        /// </summary>
        public sbyte Act3Opener(UpdateContext updateContext)
        {
            Alex alex = GetActor<Alex>(updateContext, true);
            if (alex == null)
                return -1;

            Ryan ryan = GetActor<Ryan>(updateContext, true);
            if (ryan == null)
                return -1;

            Roxy roxy = GetActor<Roxy>(updateContext, true);
            if (roxy == null)
                return -1;

            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null)
                return -1;
           
            switch (currentScenarioStep)
            {
                case 49:
                    // Every player is turned toward Alex on each tick of step 49, while Alex and
                    // Ryan walk to their arrive points.
                    foreach (Character character in updateContext.players)
                    {
                        NavigationHelpers.Face(character, alex);
                    }
                   
                    StoryController alexController = GetStoryControllerFor(alex);
                    alexController.MoveTo(updateContext, alex, Symbols.AlexArrive);

                    StoryController ryanController = GetStoryControllerFor(ryan);
                    ryanController.MoveTo(updateContext, ryan, Symbols.RyanArrive);

                    // The step repeats until Alex, then Ryan, report arrival.
                    if (!alexController.DidArriveGuaranteed(updateContext, alex))
                        return 49;

                    if (!ryanController.DidArriveGuaranteed(updateContext, ryan))
                        return 49;

                    return 50;

                case 50:
                    // Alex and Ryan face the closest player once, on the same tick that the first
                    // player's opening line is queued.
                    FacingHelper.FaceClosestPlayerForStory(alex, updateContext);
                    FacingHelper.FaceClosestPlayerForStory(ryan, updateContext);

                    LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.Player, Symbols.Act3Opener, Symbols.One), alex, true);
                    return 51;

                case 51:
                    if (FinishedAllDialogue(updateContext))
                    {
                        // The camera moves to Roxy only after the player's line and any replies
                        // have ended.
                        cameraTarget = roxy;
                        return 52;
                    }
                    else
                    {
                        return 51;
                    }

                case 52:
                    // WakeUpState repeats until its animation is done. Then all players, Alex and
                    // Ryan face Roxy, and her three lines plus Ryan's answer are queued in that
                    // order.
                    roxy.SetState<Roxy.WakeUpState>(updateContext, false);

                    if (roxy.currentAnimation.Done)
                    {
                        roxy.SetState<Roxy.TalkingState>(updateContext, false);

                        foreach (Character character in updateContext.players)
                        {
                            NavigationHelpers.Face(character, roxy);
                        }
                        NavigationHelpers.Face(alex, roxy);
                        NavigationHelpers.Face(ryan, roxy);

                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.Act3Opener, Symbols.One), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.Act3Opener, Symbols.Two), alex, false);
                        LevelBehaviour.CueLines(updateContext, roxy, new TagSet(Symbols.Roxy, Symbols.Act3Opener, Symbols.Three), alex, false);
                        LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.Act3Opener, Symbols.One), firstPlayer, true);

                        return 53;
                    }

                    return 52;

                case 53:
                    // After the exchange, the first player and Ryan each get a second line, queued
                    // player first.
                    if (FinishedAllDialogue(updateContext))
                    {
                        LevelBehaviour.CueLines(updateContext, firstPlayer, new TagSet(Symbols.Player, Symbols.Act3Opener, Symbols.Two), ryan, true);
                        LevelBehaviour.CueLines(updateContext, ryan, new TagSet(Symbols.Ryan, Symbols.Act3Opener, Symbols.Two), firstPlayer, true);
                        return 54;
                    }
                    else
                    {
                        return 53;
                    }

                case 54:
                    if (FinishedAllDialogue(updateContext))
                    {
                        // Roxy is left in BusyStartState rather than idle. On later entries in Act
                        // 3, BeginLevel puts her straight into BusyState.
                        roxy.SetState<Roxy.BusyStartState>(updateContext, false);
                    }
                    else
                    {
                        return 54;
                    }

                    break;
            }

            // Setting arrivedAtAutoShopInsideInAct3 stops this scene from being chosen again and
            // enables the BusyState branch in BeginLevel.
            cameraTarget = null;
            updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct3 = true;
            return -1;
        }

        /// <summary>
        /// Prepares the room on entry. It trims the sodas, marks the first arrival, caches Roxy and
        /// the trapdoor, spawns Alex and Ryan when absent, and sets the trapdoor and TV states.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Number of Sodas that should stay in the shop
            int sodaAmount = 0;

            // A lone player before the purple bee is beaten keeps 2 sodas, minus one per backpack
            // slot. For example, a backpack with one slot keeps 1 soda. Two or more slots bring
            // the count to 0 or below, and every soda is destroyed. With no backpack, 2 are kept.
            if (updateContext.players.Count == 1 && !updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
            {
                sodaAmount = 2;

                // For each item in the backpack, keep one soda fewer
                PlayerController player = (PlayerController)updateContext.players[0].controller;
                if (player.backpack != null)
                {
                    UniqueList<InventorySlot> backpackInventory = player.backpack.inventory;
                    // The loop counts slots only and never reads the item in a slot.
                    foreach (InventorySlot backpackItem in backpackInventory)
                    {
                        sodaAmount--;
                    }
                }
            }
            else if (!updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1)
            {
                // Otherwise, on the very first arrival one soda is kept. On later visits
                // sodaAmount stays 0, so every soda is removed.
                sodaAmount = 1;
            }

            // Delete sodas over the maximum
            foreach (Actor actor in updateContext.GameState.actors)
            {
                IXNOLIX.Engine.Actors.Props.Soda soda = actor as IXNOLIX.Engine.Actors.Props.Soda;
                if (soda != null)
                {
                    // Sodas are kept in the order they appear in the actor list until the
                    // allowance reaches 0; every later one is destroyed. A negative allowance
                    // keeps none.
                    if (sodaAmount > 0)
                    {
                        // Count down the number of sodas we keep
                        sodaAmount--;
                    }
                    else
                    {
                        // Delete sodas over the maximum
                        updateContext.Destroy(soda);
                    }
                }
            }

            // Set only after the soda count, so the first-arrival branch above can apply a single
            // time.
            updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1 = true;
            roxy = GetActor<Roxy>(updateContext, true);

            // Handle Roxy state for Act 3
            if (updateContext.GameState.storyProgress.Act == 3 && !updateContext.GameState.storyProgress.WonTheGame && updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct3)
            {
                roxy.SetState<Roxy.BusyState>(updateContext, false);
            }

            // Presence is checked before anything is spawned, so a character who is already here
            // is not spawned a second time.
            bool spawnAlex = GetActor<Alex>(updateContext, true) == null;
            bool spawnRyan = GetActor<Ryan>(updateContext, true) == null;

            // Spawn Alex if the game is not won yet and Alex isn't already in the level
            if (spawnAlex && !updateContext.GameState.storyProgress.WonTheGame)
            {
                // After the game is won Alex is no longer spawned, but Ryan is spawned whenever he
                // is absent. Each is placed at the first level position under his symbol, with a
                // combat controller on team EvilButLazy.
                Alex alex = Alex.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Alex][0].position, ControllerType.Combat, Team.EvilButLazy);
                updateContext.Spawn(alex);
            }

            // Spawn Ryan if he isn't already in the level
            if (spawnRyan)
            {
                Ryan ryan = Ryan.Create(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Ryan][0].position, ControllerType.Combat, Team.EvilButLazy);
                updateContext.Spawn(ryan);
            }

            trapdoor = GetActor<TrapDoor>(updateContext, true);
            // Arriving at the AutoShopBasement spawn plays the trapdoor opening. Any other entry
            // sets it closed. A TrapDoor must exist, because it is used without a null check.
            if (targetSpawn != Symbols.AutoShopBasement)
            {
                // Set closed unless we just entered into the basement
                trapdoor.SetAsClosed(updateContext);
            }
            else
            {
                trapdoor.SetAsOpening(updateContext);
            }

            // The TV is switched on for every entry until the first mission has been given.
            if (!updateContext.GameState.storyProgress.firstMissionGiven)
            {
                TvScreen tvScreen = GetActor<TvScreen>(updateContext, true);
                tvScreen.TurnOn(updateContext);
            }

            // Runs last, after all of this method's own spawns and removals.
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// Picks which scene to queue on entry from the story flags. An Act 3 or Act 2 opener that
        /// has not been seen yet takes precedence and returns at once. The step-13 resume and the
        /// kingpin checks are not exclusive: both can call SetScenarioIfNotStarted on the same
        /// entry.
        /// </summary>
        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);

            if (updateContext.GameState.storyProgress.Act == 3 && !updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct3)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Act3Opener);
                return;
            }
            if (updateContext.GameState.storyProgress.Act == 2 && !updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct2)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Act2Opener);
                return;
            }
            // If the first mission was given but the purple bee is still alive, the meeting scene
            // resumes at step 13. There Alex and Ryan walk to the teleporter and Roxy repeats her
            // closing line. tagAlong is set if it still holds 0.
            if (updateContext.GameState.storyProgress.firstMissionGiven && !updateContext.GameState.storyProgress.purpleBeeDefeatedInAlley)
            {
                if (updateContext.GameState.storyProgress.tagAlong == 0)
                {
                    updateContext.GameState.storyProgress.tagAlong = TagAlong.AlexAndRyan;
                }
                roxy = GetActor<Roxy>(updateContext, true);
                roxy.SetState<Roxy.IdleState>(updateContext, false);
                SetScenarioIfNotStarted(updateContext, 13);
            }
            // The kingpin chain is evaluated in order. The Rocko briefing runs after the pink bee
            // falls, until kingpinQuestActive is set. The Tex briefing runs after Rocko falls and
            // until Tex does. The Ivan briefing runs after Tex falls and until Ivan does.
            if (updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse && !updateContext.GameState.storyProgress.kingpinQuestActive)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.FindTheKingpinsRocko);
            }
            else if (updateContext.GameState.storyProgress.oldRockoDefeated && !updateContext.GameState.storyProgress.oldTexDefeated)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.FindTheKingpinsTex);
            }
            else if (updateContext.GameState.storyProgress.oldTexDefeated && !updateContext.GameState.storyProgress.oldIvanDefeated)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.FindTheKingpinsIvan);
            }
        }

        /// <summary>
        /// Starts the meeting scene automatically. It needs no scene running, a finished trapdoor,
        /// no first mission yet, and a living human player within 200 horizontal units of Alex or
        /// of Ryan. Only X positions are compared; for example, a player at X 350 is 150 from Alex
        /// at X 200 and starts the scene.
        /// </summary>
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // If trapdoor is finished and a player is within 200px of Alex or Ryan, begin the intro
            if (!sceneInterrupted)
            {
                // currentScenarioStep -1 means no scene is active, which matches the value every
                // scene method returns when it ends.
                if (currentScenarioStep == -1 && trapdoor != null && trapdoor.IsFinished && !updateContext.GameState.storyProgress.firstMissionGiven)
                {
                    Alex alex = GetActor<Alex>(updateContext, true);
                    if (alex != null)
                    {
                        Character closestCharacter = NavigationHelpers.GetClosestAliveHumanPlayer(alex, updateContext, false);
                        if (closestCharacter != null)
                        {
                           int distance = Math.Abs(closestCharacter.position.X - alex.position.X);
                            if (distance < 200)
                            {
                                this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.MeetAlexAndRyan);
                            }
                        }
                    }

                    // Ryan gets the same proximity check independently, so either character can
                    // start the scene. If both are close, SetScenarioIfNotStarted is called twice
                    // on the same tick.
                    Ryan ryan = GetActor<Ryan>(updateContext, true);
                    if (ryan != null)
                    {
                        Character closestCharacter = NavigationHelpers.GetClosestAliveHumanPlayer(ryan, updateContext, false);
                        if (closestCharacter != null)
                        {
                            int distance = Math.Abs(closestCharacter.position.X - ryan.position.X);
                            if (distance < 200)
                            {
                                this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.MeetAlexAndRyan);
                            }
                        }
                    }
                }
            }
        }

        public override MapDistrict District
        {
            get
            {
                // This level always reports the SticksvilleEast district.
                return MapDistrict.SticksvilleEast;
            }
        }

        /// <summary>
        /// Always reports that this level has a hidden book.
        /// </summary>
        public override bool HasHiddenBook { get { return true; } }

        #region Suspend non-player AI while trapdoor has not arrived

        /// <summary>
        /// After a boss-fight interruption that set sceneInterrupted, this always returns false.
        /// Otherwise story mode holds while the trapdoor animation is still running, and after that
        /// it defers to the base class.
        /// </summary>
        public override bool IsInStoryMode(IXNOLIX.Engine.UpdateContext updateContext, IXNOLIX.Engine.Controllers.IController controller, IXNOLIX.Engine.Actors.Ambulator owner)
        {
            // If trapdoor combat animation is active, take over control of all characters
            return !sceneInterrupted && (!trapdoor.currentAnimation.Done || base.IsInStoryMode(updateContext, controller, owner));
        }

        /// <summary>
        /// While the trapdoor animation runs, players are given an empty input and the method
        /// returns true. A non-player more than 200 X units from the closest living human player
        /// also gets an empty input; for example, one 250 units away stands still. Everything else,
        /// including a non-player with no living human player found, goes to the base class.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IXNOLIX.Engine.Controllers.IController controller, IXNOLIX.Engine.Actors.Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            if (owner.IsPlayer && !trapdoor.currentAnimation.Done)
            {
                nextInputState = default(fwd.rollback.InputState);
                return true;
            }
            else if (!owner.IsPlayer)
            {
                // Only AI: pause while far away from the closest player
                Character player = NavigationHelpers.GetClosestAliveHumanPlayer(owner as Actor, updateContext, false);
                if (player != null)
                {
                    // within a certainly reasonable x-distance from the player (same as trapdoor)?
                    int distance = Math.Abs(player.position.X - owner.position.X);
                    if (distance > 200)
                    {
                        nextInputState = default(fwd.rollback.InputState);
                        return true;
                    }
                }
            }
            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }
        #endregion

        #region Thing spawning
        /// <summary>
        /// Skips spawning a MorningStar or a Tire that would be a second copy. Each one is checked
        /// in three places: already among the actors, held by a player, or stored as a weapon for
        /// this level. A null return means nothing is spawned. Any other thing, or one that passes
        /// all three checks, is passed to the base class.
        /// </summary>
        public override Actor SpawnThing(Thing thing, UpdateContext updateContext)
        {
            if (thing.Behaviour == Symbols.MorningStar)
            {
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    if (actor is MorningStar)
                    {
                        // Don't spawn because it already exists in gamestate.actors
                        return null;
                    }
                }

                // Don't spawn because a player is already holding it
                foreach (Character player in updateContext.players)
                {
                    if (player.HeldActor is MorningStar)
                    {
                        return null;
                    }
                }

                // Don't spawn because it is stored
                List<StoredWeapon> storedWeapons;
                // storedWeapons is keyed by level. A failed lookup means nothing is stored here,
                // so the weapon may spawn.
                if (updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons))
                {
                    foreach (StoredWeapon storedWeapon in storedWeapons)
                    {
                        if (storedWeapon.type == WeaponType.MorningStar)
                        {
                            return null;
                        }
                    }
                }
            }
            // The same three checks as the MorningStar, applied to the Tire and WeaponType.Tire.
            if (thing.Behaviour == Symbols.Tire)
            {
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    if (actor is Tire)
                    {
                        // Don't spawn because it already exists in gamestate.actors
                        return null;
                    }
                }

                // Don't spawn because a player is already holding it
                foreach (Character player in updateContext.players)
                {
                    if (player.HeldActor is Tire)
                    {
                        return null;
                    }
                }

                // Don't spawn because it is stored
                List<StoredWeapon> storedWeapons;
                if (updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons))
                {
                    foreach (StoredWeapon storedWeapon in storedWeapons)
                    {
                        if (storedWeapon.type == WeaponType.Tire)
                        {
                            return null;
                        }
                    }
                }
            }

            // Reached for every other kind of thing, and for a MorningStar or Tire with no
            // existing copy.
            return base.SpawnThing(thing, updateContext);
        }
        #endregion
    }
}
