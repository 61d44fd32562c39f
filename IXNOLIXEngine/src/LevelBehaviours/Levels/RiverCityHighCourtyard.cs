/*
 * School courtyard level that reports the west district, counts as outdoors and turns squirrels
 * on. It inherits everything else from RCHSLevel.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class RiverCityHighCourtyard : RCHSLevel, IAmActOneContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.RCHSWest; }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public override bool HasSquirrels
        {
            get
            {
                return true;
            }
        }
    }
}
