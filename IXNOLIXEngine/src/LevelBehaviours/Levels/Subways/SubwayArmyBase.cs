/*
 * Declares a Rollingwood Central subway station level that is counted as act-two content and
 * reports itself as a street. All train and warp behaviour comes from SubwayStation.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.LevelBehaviours.Levels.Subways;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Subways
{
    class SubwayArmyBase : SubwayStation, IAmActTwoContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.RollingwoodCentral; }
        }

        public override bool IsStreet
        {
            get { return true; }
        }

        #endregion


    }
}
