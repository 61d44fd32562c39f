/*
 * Runs the Doctor D encounter in this underground lab. Once the story says he should appear and
 * the level is cleared, BeforeUpdate spawns him at his marked position. While any player stays
 * within range, it keeps asking to start the intro scenario. ScenarioTick dispatches
 * currentScenarioStep to one of two step machines. Steps 0 to 5 run the intro dialogue that ends
 * in the boss fight. Steps 6 to 9 run the transform dialogue that StartTransformSequence begins.
 * Each step method returns the step to run next, and returns its own step to wait for dialogue.
 * Teleporting out is refused while a triggered fight is live.
 */
using System;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors.NPCs;
using Pixel3D;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class UndergroundBaseCryoLab : UndergroundBaseLevel, IAmActThreeContent
    {
        #region Types

        /// <summary>
        /// Values are step numbers stored in currentScenarioStep. Each machine uses offsets from
        /// its start: DoctorDBossFight covers 0 to 5, and PhoenixProtocol covers 6 to 9.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,
            DoctorDBossFight = 0,
            PhoenixProtocol = 6
        }

        #endregion

        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.RCHSCentral; }
        }

        #endregion

        /// <summary>
        /// Set once the boss is spawned, so he is spawned at most once per behaviour instance.
        /// </summary>
        bool doctorDAppeared;
        /// <summary>
        /// Set by DoctorDBossFight after its interrupt check. It stops the range-based start
        /// attempts and lets PlayerWantsToTeleport block teleporting.
        /// </summary>
        bool doctorDTriggered;

        public override void BeforeUpdate(
            UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            bool trigger = updateContext.GameState.storyProgress.ShouldDoctorDAppear;

            if (!doctorDAppeared)
            {
                // Both conditions are rechecked each frame until the spawn happens.
                if (trigger && LevelIsCleared(updateContext))
                {
                    // Uses the first position listed under Symbols.DoctorD, so the level needs at
                    // least one.
                    var doctorChair = updateContext.GameState.currentLevel.positions[Symbols.DoctorD][0];
                    DoctorD cryrockExperimental = DoctorD.CreateBoss(updateContext, doctorChair.position, Team.Evil);

                    updateContext.GameState.actors.Add(cryrockExperimental);

                    FacingHelper.FaceBestCombatTarget(cryrockExperimental, updateContext);

                    doctorDAppeared = true;
                }
            }

            if (!doctorDTriggered && doctorDAppeared)
            {
                // Tried each frame after the spawn until the intro marks doctorDTriggered. The
                // value 125 is passed as the range argument, and the scenario starts at step 0.
                TryStartScenarioIfAnyPlayerWithinXRangeOf<DoctorD>(updateContext, 125, (sbyte)Scenarios.DoctorDBossFight);
            }
        }

        public override bool PlayerWantsToTeleport(
            Character player,
            Teleporter teleporter,
            UpdateContext updateContext)
        {
            bool isDoctorDFightInProgress = false;
            foreach (var actor in updateContext.GameState.actors)
            {
                var doctorD = actor as DoctorD;
                // A DoctorD driven by a PlayerController does not count as a fight in progress,
                // and neither does one that is not a boss.
                if (doctorD != null && doctorD.isABoss && !(doctorD.controller is PlayerController))
                {
                    isDoctorDFightInProgress = true;
                    break;
                }
            }

            // Both conditions are required. A boss alive before the intro began does not block
            // teleports.
            if (doctorDTriggered && isDoctorDFightInProgress)
                return false;

            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        public override bool IsInStoryMode(
            UpdateContext updateContext,
            IController controller,
            Ambulator owner)
        {
            // Any active step of either scenario, not only the boss intro, puts Doctor D in story
            // mode.
            return owner is DoctorD && currentScenarioStep != (int)Scenarios.None;
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // Dispatch is by range. Steps 0 to 5 go to the intro, step 6 and above go to the
            // transform, and negative steps end with None.
            if (currentScenarioStep >= 0 && currentScenarioStep < 6)
                return DoctorDBossFight(updateContext);

            if (currentScenarioStep >= 6)
                return PhoenixProtocol(updateContext);

            return (sbyte)Scenarios.None;
        }

        public sbyte PhoenixProtocol(
            UpdateContext updateContext)
        {
            var doctorD = GetActor<DoctorD>(updateContext);
            // A missing Doctor D or first player ends the scenario at once, with no further cues.
            if (doctorD == null) return (sbyte)Scenarios.None;

            var player1 = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player1 == null) return (sbyte)Scenarios.None;

            switch ((Scenarios)currentScenarioStep)
            {
                case Scenarios.PhoenixProtocol:

                    // Cues DoctorD
                    cameraTarget = doctorD;
                    var doctorDQuote = new TagSet(Symbols.DoctorD, Symbols.Hurt);
                    CueLines(updateContext, doctorD, doctorDQuote);
                    // Step 6 points the camera at Doctor D and cues his hurt line. Step 7 then
                    // waits for it to finish.
                    return 7;

                case Scenarios.PhoenixProtocol + 1:

                    if (!FinishedMyDialogue(doctorD, updateContext)) return 7;

                    // Cues Players

                    if (updateContext.players.Count > 1)
                    {
                        var playerQuoteOne = new TagSet(Symbols.DoctorD, Symbols.Hurt, Symbols.Player, Symbols.Many);
                        // Chooses the Many variant of the reply for several players and the Single
                        // variant for one player. A second shared line goes to random players
                        // either way.
                        CueLinesToRandomPlayers(updateContext, playerQuoteOne, doctorD, true);
                    }
                    else
                    {
                        var playerQuoteOne = new TagSet(Symbols.DoctorD, Symbols.Hurt, Symbols.Player, Symbols.Single);
                        CueLines(updateContext, player1, playerQuoteOne, doctorD, true);
                    }
                    var playerQuoteTwo = new TagSet(Symbols.DoctorD, Symbols.Hurt, Symbols.Player);
                    CueLinesToRandomPlayers(updateContext, playerQuoteTwo, doctorD, true);
                    return 8;
                                            
                case Scenarios.PhoenixProtocol + 2:

                    // Cues doctord
                    var doctorDQuoteTwo = new TagSet(Symbols.DoctorD, Symbols.Hurt, Symbols.Two);
                    CueLines(updateContext, doctorD, doctorDQuoteTwo);
                    return 9;

                case Scenarios.PhoenixProtocol + 3:

                    // Step 9 waits for Doctor D's second hurt line and then falls through to the
                    // exit below. Any step above 9 also lands there.
                    if (!FinishedMyDialogue(doctorD, updateContext)) return 9;
                    break;
            }

            #region Exit Battle

            // Releases the camera before Doctor D enters TransformEndState and the scenario ends.
            cameraTarget = null;
            doctorD.SetState<DoctorD.TransformEndState>(updateContext);

            return (sbyte)Scenarios.None;

            #endregion
        }

        public sbyte DoctorDBossFight(
            UpdateContext updateContext)
        {
            var doctorD = GetActor<DoctorD>(updateContext);
            if (doctorD == null) return (sbyte)Scenarios.None;

            var player1 = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player1 == null) return (sbyte)Scenarios.None;

            // An interruption outside InterruptibleEntranceState skips the remaining dialogue and
            // starts the fight straight away.
            if (LevelBehaviour.WasInterrupted<DoctorD>(doctorD, updateContext)
                && !(doctorD.CurrentState is DoctorD.InterruptibleEntranceState))
            {
                FightHelper.StartBossFight(this, doctorD, updateContext);
                return (sbyte)Scenarios.None;
            }

            // Set on every tick that gets past the interrupt check, which blocks teleports and
            // stops further start attempts.
            doctorDTriggered = true;

            switch ((Scenarios)currentScenarioStep)
            {
                case Scenarios.DoctorDBossFight + 0:

                    // Cues DoctorD
                    cameraTarget = doctorD;
                    doctorD.SetState<MortalHost.TalkingState>(updateContext);
                    // Existing dialogue is cleared before the first line so older lines cannot
                    // delay the wait in step 1.
                    updateContext.GameState.dialogue.Clear();
                    var doctorDQuote = new TagSet(Symbols.DoctorD, Symbols.Entrance, Symbols.One);
                    CueLines(updateContext, doctorD, doctorDQuote, player1);
                    return 1;

                case Scenarios.DoctorDBossFight + 1:

                    if (!FinishedMyDialogue(doctorD, updateContext)) return 1;

                    // Cues Players

                    bool moreThanOnePlayer = updateContext.players.Count > 1;
                    // The last tag picks between Many and Single versions of the reply by player
                    // count. The choice also decides whether random players or player1 speak it.
                    var playerQuote = new TagSet(Symbols.DoctorD, Symbols.Entrance, Symbols.Player, Symbols.One,
                                                 moreThanOnePlayer ? Symbols.Many : Symbols.Single);

                    if (moreThanOnePlayer)
                        CueLinesToRandomPlayers(updateContext, playerQuote, doctorD, true);
                    else
                        LevelBehaviour.CueLines(updateContext, player1, playerQuote, doctorD);

                    return 2;

                case Scenarios.DoctorDBossFight + 2:

                    // Unlike the other waits, this one waits on all player dialogue, because the
                    // reply may come from several players.
                    if (!FinishedAllPlayerDialogue(updateContext)) return 2;

                    // Cues DoctorD
                    var doctorDQuoteTwo = new TagSet(Symbols.DoctorD, Symbols.Entrance, Symbols.Two); 
                    LevelBehaviour.CueLines(updateContext, doctorD, doctorDQuoteTwo, player1);
                    return 3;

                case Scenarios.DoctorDBossFight + 3:

                    if (!FinishedMyDialogue(doctorD, updateContext)) return 3;

                    // Cues Players
                    var playerQuoteTwo = new TagSet(Symbols.DoctorD, Symbols.Entrance, Symbols.Player, Symbols.Two);
                    CueLinesToRandomPlayers(updateContext, playerQuoteTwo, doctorD, true);
                    return 4;

                case Scenarios.DoctorDBossFight + 4:

                    // Skipped entirely once storyProgress.doctorDDefeated is set, though step 5
                    // still follows.
                    if (!updateContext.GameState.storyProgress.doctorDDefeated)
                    {
                        foreach (Character player in updateContext.players)
                        {
                            // Only the first Mike found gets the line and the character story
                            // bonus. The bonus is recorded only when an achievementTracker exists.
                            if (player is Mike)
                            {
                                var mikeQuote = new TagSet(Symbols.DoctorD, Symbols.Mike);
                                LevelBehaviour.CueLines(updateContext, doctorD, mikeQuote, player);
                                if (updateContext.achievementTracker != null)
                                    updateContext.achievementTracker.RegisterCharacterStoryBonus(player.GetPlayerIndex(),
                                                                                                  doctorD.Type);
                                break;
                            }
                        }

                        foreach (var player in updateContext.players)
                        {
                            // Only the first player holding a Dodgeball triggers the weapon line
                            // and the weapon story bonus.
                            var dodgeball = player.HeldActor as Dodgeball;
                            if (dodgeball != null)
                            {
                                var weaponQuote = new TagSet(Symbols.DoctorD, Symbols.Weapon);
                                LevelBehaviour.CueLines(updateContext, doctorD, weaponQuote);
                                if (updateContext.achievementTracker != null)
                                    updateContext.achievementTracker.RegisterWeaponStoryBonus(player.GetPlayerIndex(),
                                                                                               doctorD.Type);
                                break;
                            }
                        }
                    }
                    return 5;

                case Scenarios.DoctorDBossFight + 5:

                    if (!FinishedMyDialogue(doctorD, updateContext)) return 5;

                    #region Enter Battle

                    // Step 5 waits for Doctor D's last line, then starts the fight and ends the
                    // scenario.
                    FightHelper.StartBossFight(this, doctorD, updateContext);

                    return (sbyte)Scenarios.None;

                    #endregion
            }

            return (sbyte)Scenarios.None;
        }

        public void StartTransformSequence(
            UpdateContext updateContext)
        {
            // Starts at step 6 only when no scenario has started, so it does not cut into a
            // running intro.
            SetScenarioIfNotStarted(updateContext, (int)Scenarios.PhoenixProtocol);
        }

    }
}
