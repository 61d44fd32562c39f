/*
 * Warehouse level in the OakHillWest district. It leaves its first enemy wave alone, and once the
 * warehouse is cleared it blocks new spawns until the Pink Bee story flag is set. It is the level
 * that sets abandonedWarehouseCleared.
 */
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class AbandonedWarehouse : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.OakHillWest;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public override bool IsStreet
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Timed spawns only run after Pink Bee has been beaten here.
        /// </summary>
        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            if(updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse)
            {
                base.DynamicSpawnTick(updateContext);
            }
        }

        /// <summary>
        /// Between clearing the warehouse and beating Pink Bee, the level stays empty of new
        /// enemies.
        /// </summary>
        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            if(updateContext.GameState.storyProgress.abandonedWarehouseCleared && !updateContext.GameState.storyProgress.pinkBeeDefeatedInWarehouse)
            {
                return;
            }
            base.SpawnEnemies(updateContext, gangChoices, avoidRegion);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            // Sets the cleared flag once no enemies remain, and that flag is what starts blocking
            // SpawnEnemies.
            if (AllEnemiesDefeated(updateContext))
            {
                updateContext.GameState.storyProgress.abandonedWarehouseCleared = true;
            }
        }
    }
}
