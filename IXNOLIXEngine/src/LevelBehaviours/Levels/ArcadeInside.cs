/*
 * Runs the arcade level in which Calvin waits in a MechTechCrate and then breaks out for a boss
 * fight. BeginLevel thins out the Sito actors. It also shows or destroys the crate, based on story
 * progress and whether it is day. Once the level is cleared, BeforeUpdate spawns Calvin, then
 * starts the CalvinBossFight scenario when a player comes near or interrupts him. ScenarioTick
 * hands each active step to CalvinBossFight, whose return value is the step that follows; waiting
 * steps return their own number and -1 ends it. The calvinAppeared and calvinTriggered fields
 * carry state between these calls.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using System;
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Actors.Bosses;
    using IXNOLIX.Engine.Actors.Effects;
    using IXNOLIX.Engine.Actors.NPCs.Backers;
    using IXNOLIX.Engine.Actors.Props;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.Story;

    // Where you meet Calvin in the arcade.

    internal class ArcadeInside : LevelBehaviour, IAmActOneContent
    {
        #region OG Scenarios

        /// <summary>
        /// Scenario ids. The steps of CalvinBossFight are this value plus 0 to 5, and -1 (None) is
        /// what ScenarioTick returns when no step is active.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            CalvinBossFight = 0,
        }

        #endregion

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.FlatironsWest;
            }
        }

        /// <summary>
        /// Set after the spawn attempt in BeforeUpdate so that Calvin is not spawned a second time;
        /// nothing in this class clears it.
        /// </summary>
        private bool calvinAppeared;
        /// <summary>
        /// Set by CalvinBossFight on every tick it runs without an interruption; once true,
        /// BeforeUpdate no longer tries to start the scenario.
        /// </summary>
        private bool calvinTriggered;

        /// <summary>
        /// Sets up the crate and the Sito crowd when the level starts, then runs the shared spawn
        /// cleanup.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            // When he's ready to appear the box shows up.
            // When he's defeated the box is gone.
            var treasureBox = GetActor<MechTechCrate>(updateContext, true);
            // Three crate cases: if Calvin is already beaten, the crate is destroyed; if he is
            // unbeaten and it is day with ShouldCalvinAppear, the crate is made visible and
            // active; otherwise it is left as the level loaded it.
            if (treasureBox != null)
            {
                if (updateContext.GameState.storyProgress.calvinDefeated)
                {
                    updateContext.Destroy(treasureBox);
                }
                else
                {
                    bool bossReady = updateContext.GameState.storyProgress.clock.IsDay && updateContext.GameState.storyProgress.ShouldCalvinAppear;
                    if (bossReady)
                    {
                        treasureBox.visible = true;
                        treasureBox.active = true;
                    }
                }
            }

            // NextBoolean is weighted with 75 here; that branch removes every Sito, and the other
            // branch removes them at random.
            if (updateContext.random.NextBoolean(75))
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    if (actor is Sito)
                    {
                        updateContext.Destroy(actor);
                    }
                }
            }
            else
            {
                // Reduce by N
                for (int i = 0; i < 5;)
                {
                    bool anySito = false;
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        // Actors already listed in actorsToRemove are skipped, so a Sito queued
                        // for removal is neither counted in anySito nor destroyed twice.
                        if (!updateContext.actorsToRemove.Contains(actor))
                        {
                            if (actor is Sito)
                            {
                                anySito = true;
                                if (updateContext.random.NextBoolean())
                                {
                                    updateContext.Destroy(actor);
                                    i++;
                                }
                            }
                        }
                    }
                    if (!anySito)
                        break;
                }
            }

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// Teleporting must first pass BossWantsToTeleport for Calvin, which is given the
        /// calvinDefeated flag; the base rule decides only when that returns true.
        /// </summary>
        public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
        {
            if (!this.BossWantsToTeleport<Calvin>(ambulator, updateContext.GameState.storyProgress.calvinDefeated, teleporter, updateContext))
            {
                return false;
            }

            return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
        }

        #region Update routine

        /// <summary>
        /// Every tick this spawns Calvin once the boss is ready, then starts the intro scenario by
        /// range or by interruption, and calls base.BeforeUpdate last.
        /// </summary>
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            // Same readiness test as in BeginLevel: it must be day and ShouldCalvinAppear must
            // hold.
            var bossReady = updateContext.GameState.storyProgress.clock.IsDay && updateContext.GameState.storyProgress.ShouldCalvinAppear;

            // Show this guy in the box, then break the crate.
            if (this.calvinAppeared == false)
            {
                if (bossReady && LevelIsCleared(updateContext))
                {
                    // time to tell the other player the boss is here!
                    updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.calvin, true, this);

                    // Spawn in the box
                    var bossPosition = Position.Zero;
                    var treasureBox = GetActor<MechTechCrate>(updateContext, true);
                    // The crate is shown only while Calvin is unbeaten, and only then does
                    // bossPosition take its position; otherwise bossPosition stays Position.Zero.
                    if (!updateContext.GameState.storyProgress.calvinDefeated && treasureBox != null)
                    {
                        treasureBox.visible = true;
                        treasureBox.active = true;

                        bossPosition = treasureBox.position;
                    }

                    if (treasureBox != null)
                    {
                        var player = GetFirstPlayer(updateContext);
                        // With no player, no Calvin is spawned, yet calvinAppeared is still set
                        // below, so no later attempt is made.
                        if (player != null)
                        {
                            Position spawnPos;
                            // Calvin comes in on the side where the first player stands. With the
                            // player at X 300 and the crate at X 200, he spawns at the first
                            // CalvinRight position; with the player at X 100, he spawns at
                            // CalvinLeft.
                            if (player.position.X > bossPosition.X)
                            {
                                spawnPos = updateContext.GameState.currentLevel.positions[Symbols.CalvinRight][0].position;
                            }
                            else
                            {
                                spawnPos = updateContext.GameState.currentLevel.positions[Symbols.CalvinLeft][0].position;
                            }
                            var calvin = Calvin.CreateBoss(updateContext, spawnPos, Team.Evil);
                            // inLifter is cleared here and set again in step 5, once he stands
                            // next to the broken crate; TalkingState holds him for the entrance
                            // lines.
                            calvin.inLifter = false;
                            calvin.SetState<MortalHost.TalkingState>(updateContext, false);
                            updateContext.GameState.actors.Add(calvin);
                        }
                    }
                    else
                    {
                        // Without a crate, Calvin always spawns at the first CalvinRight position.
                        var spawnPos = updateContext.GameState.currentLevel.positions[Symbols.CalvinRight][0].position;
                        var calvin = Calvin.CreateBoss(updateContext, spawnPos, Team.Evil);
                        calvin.inLifter = false;
                        calvin.SetState<MortalHost.TalkingState>(updateContext, false);
                        updateContext.GameState.actors.Add(calvin);
                    }

                    this.calvinAppeared = true;
                }
            }

            if (!this.calvinTriggered)
            {
                var probablyCalvin = GetActor<Calvin>(updateContext, true);
                if (probablyCalvin != null)
                {
                    // Until the intro has run, the scenario starts as soon as any player is within
                    // 150 on X of Calvin.
                    this.TryStartScenarioIfAnyPlayerWithinXRangeOf<Calvin>(updateContext, 150, (sbyte)Scenarios.CalvinBossFight);
                }
            }

            if (this.calvinAppeared && !this.calvinTriggered)
            {
                var calvin = GetActor<Calvin>(updateContext, true);
                // A player interrupting Calvin before the range check fires also starts the
                // scenario, through SetScenarioIfNotStarted.
                if (calvin != null && WasInterrupted<Calvin>(calvin, updateContext))
                {
                    this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.CalvinBossFight);
                }
            }

            base.BeforeUpdate(updateContext);
        }
        #endregion

        #region OG Scenarios

        /// <summary>
        /// Only Calvin is under story control, and only while a scenario step is active.
        /// </summary>
        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return owner is Calvin && this.currentScenarioStep != -1;
        }

        /// <summary>
        /// Every non-negative step goes to CalvinBossFight, the only scenario in this level.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (this.currentScenarioStep >= 0)
                return this.CalvinBossFight(updateContext);

            return -1;
        }

        /// <summary>
        /// Steps: 0 cues Calvin's lines, 1 cues the players' replies, 2 waits and then clears the
        /// dialogue, 3 walks Calvin behind the crate and puts him in InTheBoxState, 4 breaks the
        /// crate, and 5 waits for the broken crate and then frees Calvin.
        /// </summary>
        public sbyte CalvinBossFight(UpdateContext updateContext)
        {
            // Get a copy of the boss object.
            // If there's no boss, or he just released us, then:
            var calvin = this.GetActor<Calvin>(updateContext, true);
            // With Calvin gone there is nothing left to direct, so the scenario ends.
            if (calvin == null)
                return -1;

            var interruptState = calvin.CurrentState as Calvin.InTheBoxState;
            // Interruptions are ignored once Calvin is in InTheBoxState, so hits cannot cut the
            // crate-break sequence short.
            var interrupted = interruptState == null && WasInterrupted<Calvin>(calvin, updateContext);
            if (interrupted)
            {
                // we must have cancelled the boss. The dialogue will be
                // automatically thrown away if we enter a fight now
                if (currentScenarioStep < 3)
                    updateContext.Spawn(BlockPushSpark.Create(updateContext, calvin));
                cameraTarget = null;
                return (sbyte)Scenarios.CalvinBossFight + 3;
            }

            // we've been t0uch3d by the light of an intro cutscene so if we
            // get knocked out we don't want another cutscene
            calvinTriggered = true;

            StoryController bossController = GetStoryControllerFor(calvin);

            switch (currentScenarioStep)
            {
                // Calvin's entrance dialogue
                case (sbyte)Scenarios.CalvinBossFight:
                    cameraTarget = calvin;
                    updateContext.GameState.dialogue.Clear();
                    // If Calvin was beaten before, he speaks CurtainCall lines instead of Entrance
                    // lines.
                    LevelBehaviour.CueLines<Calvin>(
                        updateContext,
                        calvin,
                        updateContext.GameState.storyProgress.calvinDefeated ? new TagSet(Symbols.Calvin, Symbols.CurtainCall) : new TagSet(Symbols.Calvin, Symbols.Entrance),
                        null,
                        true);
                    // Start in the box standing up!
                    calvin.SetState<MortalHost.TalkingState>(updateContext, false);
                    return (sbyte)Scenarios.CalvinBossFight + 1;

                // Player Talk!
                case (sbyte)Scenarios.CalvinBossFight + 1:
                    if (FinishedMyDialogue(calvin, updateContext))
                    {
                        // Replies play only while Calvin is unbeaten. The first female player
                        // speaks Female lines, and the first player holding a Crowbar speaks
                        // Weapon lines; each registers a story bonus when an achievement tracker
                        // exists, and the break keeps each reply to one player.
                        if (!updateContext.GameState.storyProgress.calvinDefeated)
                        {
                            foreach (var c in updateContext.players)
                            {
                                if (c is IAmFemale)
                                {
                                    LevelBehaviour.CueLines<Character>(updateContext, c, new TagSet(Symbols.Calvin, Symbols.Female), calvin, true);
                                    if (updateContext.achievementTracker != null)
                                        updateContext.achievementTracker.RegisterCharacterStoryBonus(c.GetPlayerIndex(), calvin.Type);
                                    break;
                                }
                            }

                            foreach (var c in updateContext.players)
                            {
                                if (c.HeldActor is Crowbar)
                                {
                                    LevelBehaviour.CueLines<Character>(updateContext, c, new TagSet(Symbols.Calvin, Symbols.Weapon), calvin, true);
                                    if (updateContext.achievementTracker != null)
                                        updateContext.achievementTracker.RegisterWeaponStoryBonus(c.GetPlayerIndex(), calvin.Type);
                                    break;
                                }
                            }
                        }

                        return (sbyte)Scenarios.CalvinBossFight + 2;
                    }
                    return (sbyte)Scenarios.CalvinBossFight + 1;

                // When done, the box breaks open
                case (sbyte)Scenarios.CalvinBossFight + 2:
                    if (FinishedMyDialogue(calvin, updateContext))
                    {
                        ClearMyDialogue(calvin, updateContext);
                        cameraTarget = null;
                        return (sbyte)Scenarios.CalvinBossFight + 3;
                    }
                    return (sbyte)Scenarios.CalvinBossFight + 2;

                // Break the box!
                case (sbyte)Scenarios.CalvinBossFight + 3:
                    // With the crate present, Calvin walks to CalvinBehind, and this step repeats
                    // every tick until the controller reports his arrival; then he enters
                    // InTheBoxState. Without a crate, the walk is skipped.
                    var box = GetActor<MechTechCrate>(updateContext, true);
                    if (box != null)
                    {
                        calvin.SetState<Character.StoryWalkingState>(updateContext, false);
                        bossController.MoveTo(updateContext, calvin, Symbols.CalvinBehind);
                        if (!bossController.DidArriveGuaranteed(updateContext, calvin))
                        {
                            return (sbyte)Scenarios.CalvinBossFight + 3;
                        }

                        calvin.SetState<Calvin.InTheBoxState>(updateContext, true);
                        return (sbyte)Scenarios.CalvinBossFight + 4;
                    }
                    return (sbyte)Scenarios.CalvinBossFight + 4;

                case (sbyte)Scenarios.CalvinBossFight + 4:
                    box = GetActor<MechTechCrate>(updateContext, true);
                    if (box != null)
                    {
                        // Puts the crate into BreakingState once; step 5 then watches for
                        // BrokenState.
                        box.SetState<MechTechCrate.BreakingState>(updateContext, false);
                        return (sbyte)Scenarios.CalvinBossFight + 5;
                    }
                    return (sbyte)Scenarios.CalvinBossFight + 5;

                case (sbyte)Scenarios.CalvinBossFight + 5:
                    box = GetActor<MechTechCrate>(updateContext, true);
                    if (box != null)
                    {
                        // Calvin is freed only after the crate is in BrokenState and its animation
                        // is done. He is placed 10 to the right and 4 in Z from the crate, back in
                        // the lifter and idle, and -1 ends the scenario.
                        if (box.CurrentState is MechTechCrate.BrokenState && box.currentAnimation.Done)
                        {
                            calvin.position = box.position;
                            calvin.position.X += 10;
                            calvin.position.Z += 4;
                            calvin.inLifter = true;
                            calvin.SetState<Ambulator.IdleState>(updateContext, true);
                            return -1;
                        }
                    }
                    else
                    {
                        // If the crate is gone, Calvin is freed where he stands.
                        calvin.SetState<Ambulator.IdleState>(updateContext, true);
                        return -1;
                    }
                    return (sbyte)Scenarios.CalvinBossFight + 5;
            }

            return -1;
        }
#endregion
    }
}
