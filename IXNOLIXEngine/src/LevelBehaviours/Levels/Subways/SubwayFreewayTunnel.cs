/*
 * Declares a Sticksville East subway station level counted as act-one content. Its train and warp
 * behaviour comes entirely from SubwayStation.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.LevelBehaviours.Levels.Subways;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Subways
{
    class SubwayFreewayTunnel : SubwayStation, IAmActOneContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.SticksvilleEast; }
        }

        #endregion


    }
}
