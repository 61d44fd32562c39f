/*
 * Marks the Little Tokyo market level as act two content in the LittleTokyoWest district, and as
 * an outdoor street, by overriding three LevelBehaviour properties. It adds no update or scenario
 * logic of its own.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using Pixel3D;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.Story;

    // An open outdoor street.

    public class LittleTokyoMarket : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.LittleTokyoWest;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public override bool IsStreet
        {
            get
            {
                return true;
            }
        }
    }
}
