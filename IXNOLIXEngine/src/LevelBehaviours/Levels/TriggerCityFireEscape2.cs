/*
 * Declares an outdoor Ocean Heights East level counted as act-two content. It sets only its
 * district and outdoor flag, and all behaviour comes from LevelBehaviour.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityFireEscape2 : LevelBehaviour, IAmActTwoContent
    {
        #region Methods

        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsEast; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }
        
        #endregion
    }
}
