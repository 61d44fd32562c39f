/*
 * Street level in SticksvilleEast. It leaves out the usual citizens while the AlexAndRyan
 * tag-along is active and otherwise keeps the base behaviour.
 */
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Act1
{
    class AutoShopOutside : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.SticksvilleEast;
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
        /// Only forwards to the base; it adds no level-specific setup.
        /// </summary>
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
        }

        /// <summary>
        /// No citizens spawn while Alex and Ryan are tagging along.
        /// </summary>
        protected override void SpawnCitizens(UpdateContext updateContext)
        {
            if (updateContext.GameState.storyProgress.tagAlong == TagAlong.AlexAndRyan)
            {
                return;
            }
            base.SpawnCitizens(updateContext);
        }

    }
}
