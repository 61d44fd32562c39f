/*
 * Shows a one-time tutorial popup in an underground base level. BeginLevelStoryTriggers starts the
 * Base1Tutorial scenario while firstTimeUndergroundBaseTutorial1 is unset, and ScenarioTick sends
 * every non-negative step to it.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class UndergroundBaseEntrance : UndergroundBaseLevel, IAmActThreeContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RCHSCentral;
            }
        }

        protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
        {
            base.BeginLevelStoryTriggers(updateContext);

            if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial1)
            {
                this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.Base1Tutorial);
            }
        }

        private enum Scenarios : sbyte
        {
            None = -1,
            Base1Tutorial = 0,
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (this.currentScenarioStep >= 0)
            {
                return this.Base1Tutorial(updateContext);
            }

            return -1;
        }

        /// <summary>
        /// Step 0 shows the popup to the first player's controller index and moves to step 1. Step
        /// 1 holds while popupMenu is non-null, then sets the flag so later visits skip the
        /// tutorial. With no player the scenario ends at once.
        /// </summary>
        public sbyte Base1Tutorial(UpdateContext updateContext)
        {
            Character player = GetFirstPlayer(updateContext);

            if (player == null)
            {
                return -1;
            }

            switch (this.currentScenarioStep)
            {
                case 0:
                    if (!updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial1)
                    {
                        PlayerController playerController = (PlayerController)player.controller;

                        this.PopUp(updateContext, playerController.playerIndex, Symbols.Base1Tutorial, Symbols.UndergroundBaseTutorialTitle);
                        return 1;
                    }

                    return -1;
                case 1:
                    if (popupMenu != null)
                    {
                        return 1;
                    }

                    updateContext.GameState.storyProgress.firstTimeUndergroundBaseTutorial1 = true;
                    return -1;
            }

            return -1;
        }
    }
}
