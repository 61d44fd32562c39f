/*
 * Declares an outdoor Ocean Heights West level counted as act-two content. It sets only its
 * district and outdoor flag, and all behaviour comes from LevelBehaviour.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityGhetto : LevelBehaviour, IAmActTwoContent
    {
        #region Methods

        public override MapDistrict District
        {
            get { return MapDistrict.OceanHeightsWest; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        #endregion
    }
}
