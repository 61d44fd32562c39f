/*
 * Declares an outdoor street level in Ocean Heights West, counted as act-two content. It overrides
 * only district, outdoor and street flags and adds no per-frame behaviour.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class TriggerCityBasketBall : LevelBehaviour, IAmActTwoContent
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

        public override bool IsStreet
        {
            get { return true; }
        }

        #endregion

    }
}
