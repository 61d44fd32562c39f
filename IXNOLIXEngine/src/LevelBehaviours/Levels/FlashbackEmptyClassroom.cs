/*
 * Flashback classroom level that runs a one-time scripted scene with Cyndi, gated by the
 * cyndiFlashbackHappened story flag. Before the flag is set, teleporters refuse players, Cyndi's
 * theme plays, and the scene starts once a player comes within 50 pixels of her horizontally. The
 * scene is a step machine: Cyndi speaks, the first player replies, Cyndi speaks again and leaves,
 * and the flag is set. After that, entering the level removes Cyndi and skips spawning brass
 * knuckles.
 */
using System;
using Common;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using fwd.rollback;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class FlashbackEmptyClassroom : HideoutBehaviour
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.Flashback;
            }
        }

        /// <summary>
        /// Once the flashback has happened, things whose behaviour is BrassKnuckles are skipped and
        /// null is returned.
        /// </summary>
        public override Actor SpawnThing(Thing thing, UpdateContext updateContext)
        {
            if (updateContext.GameState.storyProgress.cyndiFlashbackHappened && thing.AnimationSet.behaviour == nameof(BrassKnuckles))
                return null;
            return base.SpawnThing(thing, updateContext);
        }

        public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
        {
            if (!updateContext.GameState.storyProgress.cyndiFlashbackHappened)
                return false;
            return base.PlayerWantsToTeleport(player, teleporter, updateContext);
        }

        /// <summary>
        /// Set when the scene is triggered so the distance check stops running every update.
        /// </summary>
        bool cyndiAppeared;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Brass knuckles are removed until texDefeated is set.
            if (!updateContext.GameState.storyProgress.texDefeated)
            {
                BrassKnuckles knucks = this.GetActor<BrassKnuckles>(updateContext, true);
                if (knucks != null)
                    updateContext.Destroy(knucks);
            }

            Cyndi cyndi = this.GetActor<Cyndi>(updateContext, true);
            // Cyndi must be present on entry, since she is used here without a null check;
            // clearing her controller leaves her driven only by the scene.
            cyndi.controller = null;
            if (updateContext.GameState.storyProgress.cyndiFlashbackHappened)
                updateContext.Destroy(cyndi);
            else
                updateContext.GameState.SetMusicToCharacterTheme(updateContext, cyndi.animationSet, false, this);
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (!this.cyndiAppeared && !updateContext.GameState.storyProgress.cyndiFlashbackHappened)
            {
                Cyndi cyndi = this.GetActor<Cyndi>(updateContext, true);
                int distance;
                int x = cyndi.position.ToWorldZero.X;
                // Only horizontal distance counts: a player at world X 130 with Cyndi at 100 is 30
                // away, under 50, and starts the scene.
                foreach (Character character in updateContext.players)
                {
                    Point p = character.position.ToWorldZero;
                    distance = Math.Abs(p.X - x);
                    if (distance < 50)
                    {
                        this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Cyndi);
                        this.cyndiAppeared = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Good-team actors get no input, so they stand still whenever this level supplies
        /// story-mode control.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
        {
            if (owner.team == Team.Good)
            {
                nextInputState = InputState.None;
                return true;
            }

            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        /// <summary>
        /// Any step at or above 0, the value of Cyndi, runs the scene; -1 means no scenario is
        /// running.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (this.currentScenarioStep >= (sbyte)Scenarios.Cyndi)
                return this.CyndiBossFight(updateContext);

            return -1;
        }

        /// <summary>
        /// Each case returns the step to run next, returning its own number to keep waiting;
        /// reaching the end or having no first player returns -1.
        /// </summary>
        public sbyte CyndiBossFight(UpdateContext updateContext)
        {
            Character firstPlayer = LevelBehaviour.GetFirstPlayer(updateContext);
            if (firstPlayer == null)
                return (sbyte)Scenarios.None;

            string answer;
            // The first player's behaviour picks the line variant: Kunio and Riki get their own,
            // Alex and Ryan share Old, and anyone else gets Future.
            switch (firstPlayer.animationSet.behaviour)
            {
                case "Kunio":
                    answer = Symbols.Kunio;
                    break;
                case "Riki":
                    answer = Symbols.Riki;
                    break;
                case "Alex":
                case "Ryan":
                    answer = Symbols.Old;
                    break;
                default:
                    answer = Symbols.Future;
                    break;
            }
            Cyndi cyndi = this.GetActor<Cyndi>(updateContext, true);
            // Step 4 waits for her to be gone, so it runs without her.
            if (cyndi == null && this.currentScenarioStep != 4)
                return (sbyte)Scenarios.None;
            switch (this.currentScenarioStep)
            {
                // Cyndi faces the nearest player, starts her first line and enters the talking
                // state.
                case 0:
                    FacingHelper.FaceClosestPlayerForStory(cyndi, updateContext);
                    LevelBehaviour.CueLine(updateContext, cyndi, new TagSet(Symbols.Cyndi, Symbols.One, answer));
                    cyndi.SetState<Actors.MortalHost.TalkingState>(updateContext);
                    return 1;
                case 1:
                    if (LevelBehaviour.FinishedMyDialogue(cyndi, updateContext))
                    {
                        cyndi.SetState<Actors.Ambulator.IdleState>(updateContext);
                        LevelBehaviour.CueLine(updateContext, firstPlayer, new TagSet(Symbols.Cyndi, Symbols.One, Symbols.Reply, answer), firstPlayer);
                        return 2;
                    }
                    return 1;
                case 2:
                    if (LevelBehaviour.FinishedMyDialogue(firstPlayer, updateContext))
                    {
                        cyndi.SetState<Actors.MortalHost.TalkingState>(updateContext);
                        LevelBehaviour.CueLine(updateContext, cyndi, new TagSet(Symbols.Cyndi, Symbols.Two, answer));
                        return 3;
                    }
                    return 2;
                case 3:
                    if (LevelBehaviour.FinishedMyDialogue(cyndi, updateContext))
                    {
                        // The flag is set as she starts leaving, so re-entering the level later
                        // removes her and skips the scene.
                        cyndi.Leave(updateContext);
                        updateContext.GameState.storyProgress.cyndiFlashbackHappened = true;
                        return 4;
                    }
                    return 3;
                case 4:
                    // Waits while Cyndi still exists, then restores the level music and falls
                    // through to end the scene.
                    if (cyndi != null)
                        return 4;
                    updateContext.GameState.SetMusicToLevelTheme(updateContext);
                    break;
            }
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// None is -1 and Cyndi is 0, so step numbers 0 to 4 all count as the Cyndi scene.
        /// </summary>
        enum Scenarios : sbyte
        {
            None = -1,
            Cyndi
        }
    }
}
