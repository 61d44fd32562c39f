/*
 * Declares an outdoor Ocean Heights East street level counted as act-two content, which also
 * reports HasHiddenBook as true. It adds no per-frame behaviour.
 */
using IXNOLIX.Engine.Levels;
using Pixel3D;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityPit : LevelBehaviour, IAmActTwoContent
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

        public override bool HasHiddenBook
        {
            get { return true; }
        }

        #endregion


    }
}
