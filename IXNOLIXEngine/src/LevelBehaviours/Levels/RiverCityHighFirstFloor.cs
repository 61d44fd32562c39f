/*
 * School first-floor level. On load, the janitor is removed once the Merv warning cutscene has
 * played. Before gangs turn hostile, the first player to come within 40 of the janitor triggers
 * his arrival lines, once per level instance. The story trigger starts GetToClass only while the
 * study break has not begun and the Abobo breakthrough has not happened. That scenario shows a
 * tutorial popup and, once it is closed, records the current frame as studyBreakStartedAt. The
 * recorded frame stops the trigger from firing again.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class RiverCityHighFirstFloor : RCHSLevel, IAmActOneContent
    {
        #region enums

        private enum Scenarios : sbyte
        {
            None = -1,
            GetToClass = (sbyte)0,
        }

        #endregion

        /// <summary>
        /// Stays true for the life of this level instance, so the janitor's lines play only once
        /// per visit.
        /// </summary>
        private Boolean saidThingAboutJanitor;

        public override MapDistrict District
        {
            get { return MapDistrict.RCHSCentral; }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, String targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            Boolean mervAwakened = updateContext.GameState.storyProgress.mervWarningCutscenePlayed;
            if (mervAwakened)
            {
                Janitor janitor = GetActor<Janitor>(updateContext, true);
                updateContext.Destroy(janitor);
            }

            // The spawn cleanup runs after the optional janitor removal.
            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (!saidThingAboutJanitor && !updateContext.GameState.storyProgress.GangsAreHostile)
            {
                Janitor janitor = GetActor<Janitor>(updateContext, true);
                if (janitor != null)
                {
                    if (NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, janitor.position, 40))
                    {
                        CueLines<SetPieces.Act1.Janitor>(updateContext, janitor, new TagSet(Symbols.ArrivedAtJanitor), null, true);
                        saidThingAboutJanitor = true;
                    }
                }
            }
        }

        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);

            // -1 means the study break has not started.
            if (updateContext.GameState.storyProgress.studyBreakStartedAt == -1 && !updateContext.GameState.storyProgress.aboboBrokeThroughEmptyClassroom)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.GetToClass);
            }
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            // The scenario covers steps 0 and 1.
            if (currentScenarioStep >= (sbyte)Scenarios.GetToClass && currentScenarioStep < (sbyte)Scenarios.GetToClass + 2)//getting to class
            {
                return GetToClass(updateContext);
            }

            return (sbyte)Scenarios.None;
        }

        public sbyte GetToClass(UpdateContext updateContext)
        {
            Character player = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player == null)
            {
                return (sbyte)Scenarios.None;
            }
            switch (currentScenarioStep)
            {
                case (sbyte)0:
                    {
                        // If another popup is open or the break has already started, step 0 ends
                        // the scenario without waiting or retrying.
                        if (popupMenu == null && updateContext.GameState.storyProgress.studyBreakStartedAt == -1)
                        {
                            PlayerController pc = (PlayerController)player.controller;
                            // The tutorial goes to the first player's controller index.
                            this.PopUp(updateContext, pc.playerIndex, Symbols.GetToClassTutorial, Symbols.GetToClassTutorialTitle);
                            return (sbyte)1;
                        }
                        return (sbyte)Scenarios.None;
                    }
                case (sbyte)1:
                    {
                        // The scenario stays on step 1 while the popup is open. Once it closes,
                        // the current frame is stored; for example, a close at frame 5000 stores
                        // 5000. That value no longer equals -1, so BeginLevelStoryTriggers will
                        // not start this scenario again.
                        if (popupMenu != null)
                        {
                            return (sbyte)1;
                        }
                        else
                        {
                            updateContext.GameState.storyProgress.studyBreakStartedAt = updateContext.GameState.frameCounter;
                            return (sbyte)Scenarios.None;
                        }

                    }
            }

            return (sbyte)Scenarios.None;
        }
    }
}
