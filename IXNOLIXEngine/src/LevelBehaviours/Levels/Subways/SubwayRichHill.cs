/*
 * Declares a Merville Central subway station level counted as act-two content. Its train and warp
 * behaviour comes entirely from SubwayStation.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.LevelBehaviours.Levels.Subways;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Subways
{
    class SubwayRichHill : SubwayStation, IAmActTwoContent
    {
        #region Properties

        public override MapDistrict District
        {
            get { return MapDistrict.MervilleCentral; }
        }

        #endregion


    }
}
