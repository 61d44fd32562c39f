/*
 * Sets up an outdoor act-one street at a tunnel entrance. On level start it removes the rubble
 * blocking the entrance until the story reaches act 3.
 */
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TunnelEntrance : LevelBehaviour, IAmActOneContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.SticksvilleEast; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool IsStreet
        {
            get { return true; }
        }

        #endregion

        #region Methods

        public override void BeginLevel(
            UpdateContext updateContext,
            Level previousLevel,
            string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // While storyProgress.Act is below 3, the SubwayRubble, if any, is taken straight out
            // of GameState.actors instead of going through updateContext.Destroy. From act 3 on,
            // it stays in the level.
            if (updateContext.GameState.storyProgress.Act < 3)
            {
                SubwayRubble entranceBlocker = GetActor<SubwayRubble>(updateContext);
                if (entranceBlocker != null)
                    updateContext.GameState.actors.Remove(entranceBlocker);
            }
        }

        #endregion
    }
}
