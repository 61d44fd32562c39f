/*
 * Outdoor FlatironsCentral level with no behaviour beyond the base.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ArcadeMiniGolfPirateShip : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.FlatironsCentral;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }
    }
}
