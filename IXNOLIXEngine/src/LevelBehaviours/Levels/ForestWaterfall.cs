using System;

using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

using Random = System.Random;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    /// <summary>
    /// Quiet waterfall level. Nothing spawns here, and Zenlera appears only on some visits.
    /// </summary>
    class ForestWaterfall : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.ForestEast; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool HasSquirrels
        {
            get
            {
                return true;
            }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // Zenlera stays only when NextBoolean(25) comes back true; otherwise he is destroyed
            // before the spawn cleanup runs.
            var drinkBeer = updateContext.random.NextBoolean(25);
            if (drinkBeer == false)
            {
                var actor = GetActor<Zenlera>(updateContext);
                if (actor != null)
                {
                    updateContext.Destroy(actor);
                }
            }

            BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// These four overrides are left empty, so no enemies, citizens, cops or dynamic spawns
        /// appear here.
        /// </summary>
        protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion)
        {
            // dont spawn anything
        }

        protected override void SpawnCitizens(UpdateContext updateContext)
        {
            // dont spawn anything
        }

        protected override void SpawnCops(UpdateContext updateContext)
        {
            // dont spawn anything
        }

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
            // dont spawn anything
        }
    }
}
