/*
 * Describes an outdoor Rollingwood West level that also counts as a helicopter zone. It only
 * overrides these level properties and adds no behaviour of its own.
 */
using Pixel3D;
using Microsoft.Xna.Framework;

using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;


namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class HazelAve : LevelBehaviour, IAmActTwoContent
    {
         public override MapDistrict District
        {
            get { return MapDistrict.RollingwoodWest; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool IsHelicopterZone
        {
            get { return true; }
        }
    }
}
