/*
 * Sets up an outdoor act-two street junction. On level start it draws a random boolean that
 * decides whether the Nick NPC is removed, then runs the base spawn cleanup.
 */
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
    class TriggerCityJunction : LevelBehaviour, IAmActTwoContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsEast; }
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

            // When NextBoolean(75) returns true, Nick is destroyed if present. When it returns
            // false, Nick stays.
            var shouldNickAppear = updateContext.random.NextBoolean(75);

            if (shouldNickAppear)
            {
                var nick = GetActor<Nick>(updateContext);
                if (nick != null)
                    // NPCs have a natural spawn probability so destroying one
                    // makes it less likely to appear this instance
                    updateContext.Destroy(nick);
            }

            // Runs on both paths, after any destroy.
            BeginLevelSpawnCleanup(updateContext);
        }

        #endregion
    }
}
