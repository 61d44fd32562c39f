/*
 * Runs an elevator ride between levels, with the destination level and spawn read from the
 * previous level's properties or from fixed defaults. BeginLevel shows the doors already open and
 * starts the closing scenario. When the doors finish closing, StartElevatorRide records the start
 * frame, builds the engine-loop ambient sound and may spawn a trap gang. BeforeUpdate waits at
 * least 180 frames after that start and for the level to be cleared, then starts the opening
 * scenario. That scenario holds characters still, plays the stop sounds, opens the doors and
 * teleports everyone to the destination.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Controllers;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ElevatorLevel : LevelBehaviour, IAmActOneContent, IAmbientSoundSource
    {
        #region enums

        /// <summary>
        /// Phases of the ride: WalkingIn until the doors have closed, Moving during travel, and
        /// WalkingOut from the first tick of the opening scenario onward.
        /// </summary>
        public enum ElevatorState : byte
        {
            WalkingIn,
            Moving,
            WalkingOut
        }

        /// <summary>
        /// Each value is the first step of a scenario that owns four consecutive step numbers:
        /// closing runs steps 0 to 3 and opening runs steps 4 to 7, which is how ScenarioTick
        /// routes by range.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            WaitingToClose = (sbyte)0,
            WaitingToOpen = (sbyte)4
        }

        #endregion

        private static readonly TagSet OpenTags = new TagSet(Symbols.Open);
        private static readonly TagSet CloseTags = new TagSet(Symbols.Close);


        private ElevatorState state;
        /// <summary>
        /// The new modifier hides an inherited member of the same name. This field holds the level
        /// path handed to Teleport when the ride ends.
        /// </summary>
        private new String targetLevel;
        private String targetLevelSpawn;
        private String targetLevelTitleSymbol;
        /// <summary>
        /// Gangs to spawn when the ride starts. It is set only while gangs are hostile, and both
        /// null and the NoGangs sentinel mean no ambush.
        /// </summary>
        private String[] trapEnemies;
        /// <summary>
        /// -1 means the ride has not started yet, and BeforeUpdate will not open the doors while it
        /// is -1.
        /// </summary>
        private int travelStartedAt = -1;
        /// <summary>
        /// Exposed through IAmbientSoundSource. It is built when the ride starts and set to null
        /// again when the elevator stops at step 5.
        /// </summary>
        private AmbientSound elevatorAmbientSound;

        public override MapDistrict District
        {
            get { return MapDistrict.Unknown; }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, String targetSpawn)
        {
            weatherType = WeatherType.None;
            if (previousLevel != null)
            {
                // The ?? fallbacks cover a previous level that lacks these properties. The title
                // symbol has no fallback and may be null, which the title lookup below handles.
                targetLevel = previousLevel.properties.GetString(Symbols.ElevatorLevel) ?? "levels\\rchs-rooftop";
                targetLevelSpawn = previousLevel.properties.GetString(Symbols.ElevatorSpawn) ?? "elevator";
                targetLevelTitleSymbol = previousLevel.properties.GetString(Symbols.ElevatorTitleSymbol);
            }
            else
            {
                // With no previous level, the ride goes to the rooftop defaults and uses the
                // school elevator title.
                targetLevel = "levels\\rchs-rooftop";
                targetLevelSpawn = "elevator";
                targetLevelTitleSymbol = Symbols.RiverCityHighElevator;
            }

            if (updateContext.GameState.storyProgress.GangsAreHostile)
            {
                // A random roll decides whether this ride is an ambush, and only when arriving
                // from another level. isTurf reports whether gang choices were found.
                if (previousLevel != null && updateContext.random.NextBoolean(33))
                {
                    isTurf = TryGetGangChoices(updateContext, out trapEnemies);
                }
                else
                {
                    trapEnemies = LevelBehaviour.NoGangs;
                }

                TagSet tags;
                // The title tag comes from the previous level's title symbol when there is one,
                // otherwise from this class's own type name.
                if (!String.IsNullOrWhiteSpace(targetLevelTitleSymbol))
                {
                    tags = new TagSet(targetLevelTitleSymbol);
                }
                else
                {
                    tags = new TagSet(this.GetType().Name);
                }

                String levelTitle = updateContext.Definitions.GetSingleString(tags, updateContext.GameState.language);

                // The first trap gang is passed with the title only when the ride is an ambush.
                this.SetLevelTitles(updateContext, levelTitle, isTurf ? trapEnemies[0] : null);
                BeginLevelSpawnCleanup(updateContext);
            }

            // Putting the open animation on its last frame makes the doors start fully open. The
            // closing scenario then swaps in the close animation.
            Animation a = updateContext.GameState.currentLevel.levelAnimation[OpenTags];
            updateContext.GameState.SetBackgroundPlayer(a);
            updateContext.GameState.SetBackgroundPlayerFrame(a.FrameCount - 1);
            state = ElevatorState.WalkingIn;

            SetScenario(updateContext, (sbyte)Scenarios.WaitingToClose);
        }


        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            // Travel time is measured in frames from frameCounter. For example, a ride started at
            // frame 1000 can open its doors from about frame 1180, and only once LevelIsCleared
            // also holds, so any trap enemies must be beaten first. Step 4 sets the state to
            // WalkingOut, which stops this condition from firing again.
            if (state == ElevatorState.Moving && travelStartedAt != -1 && updateContext.TimeElapsed(travelStartedAt, 180) && LevelIsCleared(updateContext))
            {
                SetScenario(updateContext, (sbyte)Scenarios.WaitingToOpen);
            }
        }

        /// <summary>
        /// Called from closing step 3 once the close animation has finished.
        /// </summary>
        private void StartElevatorRide(UpdateContext updateContext)
        {
            travelStartedAt = updateContext.GameState.frameCounter;
            state = ElevatorState.Moving;

            // The sound is set to null at step 5, so each ride builds a fresh one here.
            if (elevatorAmbientSound == null)
            {
                Cue cue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                SafeSoundEffect sfx = updateContext.Definitions.GetSound(cue, 0);
                elevatorAmbientSound = new AmbientSound(sfx, 300, cue.volume, cue.pitch, cue.pan);
            }

            // NoGangs is compared by reference as a sentinel.
            if (trapEnemies != null && trapEnemies != LevelBehaviour.NoGangs)
            {
                int min;
                int max;
                // Both bounds are fetched, but only the minimum is used as the batch size.
                SpawnFactory.GetTargetEnemyCount(updateContext, out min, out max);
                SpawnFactory.SpawnBatch(updateContext, trapEnemies, ControllerType.Combat, Team.Evil, SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable, Symbols.SpawnRegion, min);
            }
        }

        /// <summary>
        /// Story mode is on for every controller except while the elevator is moving.
        /// </summary>
        public override Boolean IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return state != ElevatorState.Moving;
        }

        /// <summary>
        /// While story mode is on, every controlled character receives an empty default input.
        /// </summary>
        public override Boolean GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            nextInputState = default(fwd.rollback.InputState);
            return true;
        }

        /// <summary>
        /// Steps 0 to 3 run the closing scenario and steps 4 to 7 run the opening one. Any other
        /// step ends scenario control.
        /// </summary>
        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= (sbyte)Scenarios.WaitingToClose && currentScenarioStep < (sbyte)Scenarios.WaitingToOpen)//waiting to close
            {
                return WaitingToClose(updateContext);
            }

            if (currentScenarioStep >= (sbyte)Scenarios.WaitingToOpen && currentScenarioStep < (sbyte)(Scenarios.WaitingToOpen + 4))
            {
                return WaitingToOpen(updateContext);
            }

            return (sbyte)Scenarios.None;
        }

        #region scenarios

        /// <summary>
        /// Each call returns the step to run next tick. Returning the same step keeps waiting, and
        /// returning None ends the scenario.
        /// </summary>
        public sbyte WaitingToClose(UpdateContext updateContext)
        {
            switch (currentScenarioStep)
            {
                // Pause 60 ticks with the doors open before starting to close.
                case (sbyte)0:
                    {
                        if (WaitFor(60))
                        {
                            return (sbyte)1;
                        }
                        else
                        {
                            return (sbyte)0;
                        }
                    }
                // The start/stop sound plays once, because the step advances straight away.
                case (sbyte)1:
                    {
                        updateContext.PlayCueGlobal(CueName.ElevatorStartStopSound, (Actor)null);
                        return (sbyte)2;
                    }
                case (sbyte)2:
                    {
                        // After another 60 ticks the close animation begins.
                        if (WaitFor(60))
                        {
                            Animation a = updateContext.GameState.currentLevel.levelAnimation[CloseTags];
                            updateContext.GameState.SetBackgroundPlayer(a);

                            return (sbyte)3;
                        }
                        else
                        {
                            return (sbyte)2;
                        }
                    }
                case (sbyte)3:
                    {
                        // Wait for the close animation to finish, then return to the default
                        // background and begin travel.
                        if (updateContext.GameState.IsCutsceneDonePlaying)
                        {
                            Animation a = updateContext.GameState.currentLevel.levelAnimation.DefaultAnimation;
                            updateContext.GameState.SetBackgroundPlayer(a);

                            StartElevatorRide(updateContext);
                            return (sbyte)Scenarios.None;
                        }
                        else
                        {
                            return (sbyte)3;
                        }
                    }

            }

            return (sbyte)Scenarios.None;
        }

        #endregion

        /// <summary>
        /// Runs the opening steps 4 to 7. On every tick of these steps, each grounded character
        /// that is not standing on someone is forced back into standing, which keeps everyone still
        /// while the doors open.
        /// </summary>
        public sbyte WaitingToOpen(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character c = actor as Character;
                if (c != null)
                {
                    if (c.OnGround && !(c.CurrentState is Character.StandingOnSomeoneState))
                    {
                        c.SetState<Character.StandingState>(updateContext, false);
                    }
                }
            }

            switch (currentScenarioStep)
            {
                case (sbyte)4: // waiting to open
                    {
                        // This is set on every tick of step 4. It turns story mode back on and
                        // stops BeforeUpdate from restarting this scenario.
                        state = ElevatorState.WalkingOut;
                        if (WaitFor(60))
                        {
                            return (sbyte)5;
                        }
                        else
                        {
                            return (sbyte)4;
                        }
                    }
                case (sbyte)5:
                    {
                        updateContext.PlayCueGlobal(CueName.ElevatorStartStopSound, (Actor)null);
                        updateContext.PlayCueGlobal(CueName.ElevatorDingSound, (Actor)null);
                        // Drops the ride sound so the ambient source returns null from now on.
                        elevatorAmbientSound = null;
                        return (sbyte)6;
                    }
                case (sbyte)6:
                    {
                        // After 60 ticks the open animation starts.
                        if (WaitFor(60))
                        {
                            Animation a = updateContext.GameState.currentLevel.levelAnimation[OpenTags];
                            updateContext.GameState.SetBackgroundPlayer(a);
                            return (sbyte)7;
                        }
                        else
                        {
                            return (sbyte)6;
                        }
                    }
                case (sbyte)7:
                    {
                        // Once the doors are fully open, each character is returned to its general
                        // ground state before the teleport to the destination chosen in
                        // BeginLevel.
                        if (updateContext.GameState.IsCutsceneDonePlaying)
                        {
                            foreach (Actor actor in updateContext.GameState.actors)
                            {
                                Character c = actor as Character;
                                if (c != null)
                                {
                                    c.GoToGeneralStateOnGround(updateContext);
                                }
                            }
                            updateContext.GameState.Teleport(targetLevel, targetLevelSpawn);
                            return (sbyte)Scenarios.None;
                        }
                        else
                        {
                            return (sbyte)7;
                        }
                    }
            }

            return (sbyte)Scenarios.None;
        }


        #region IAmbientSoundSource Members

        /// <summary>
        /// The ambient sound is reported at the origin, unflipped and with no animation set.
        /// </summary>
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return elevatorAmbientSound; }
        }

        Pixel3D.Position IAmbientSoundSource.Position
        {
            get { return Pixel3D.Position.Zero; }
        }

        bool IAmbientSoundSource.FacingLeft
        {
            get { return false; }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }

        #endregion
    }
}
