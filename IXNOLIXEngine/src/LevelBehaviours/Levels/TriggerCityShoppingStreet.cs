/*
 * Sets up an outdoor act-two shopping street. On level start it draws a random boolean that
 * decides whether the Kime NPC is removed, then runs the base spawn cleanup.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityShoppingStreet : LevelBehaviour, IAmActTwoContent
    {
        #region Methods

        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsCentral; }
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

            // When NextBoolean(25) returns false, Kime is destroyed if present. When it returns
            // true, Kime stays.
            var shouldKimeAppear = updateContext.random.NextBoolean(25);

            if (!shouldKimeAppear)
            {
                var kyme = GetActor<Kime>(updateContext);
                if (kyme != null)
                    // NPCs have a natural spawn probability so destroying one
                    // makes it less likely to appear this instance
                    updateContext.Destroy(kyme);
            }

            // Runs on both paths, after any destroy.
            BeginLevelSpawnCleanup(updateContext);
        }

        #endregion
    }
}
