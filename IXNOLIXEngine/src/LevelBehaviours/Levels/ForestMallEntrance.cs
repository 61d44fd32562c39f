/*
 * Marks the forest mall entrance as an outdoor street level in the OceanHeightsWest district, with
 * no other behaviour changed.
 */
using Pixel3D;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestMallEntrance : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsWest; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool IsStreet
        {
            get { return true; }
        }
    }
}
