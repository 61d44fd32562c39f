/*
 * Marks the night-club entrance as an outdoor street level in the Rollingwood East district,
 * flagged as a helicopter zone; it adds no behaviour beyond these flags.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
    internal class AdamNightClubEntrance : LevelBehaviour, IAmActTwoContent {
        public override MapDistrict District { get { return MapDistrict.RollingwoodEast; } }
        public override bool IsOutdoors { get { return true; } }
        public override bool IsStreet { get { return true; } }
        public override bool IsHelicopterZone { get { return true; } }
    }
}
