/*
 * Describes the Park Street level: it reports a district and marks the level as outdoors and as a
 * street, with no level-specific logic of its own.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using fwd.rollback;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class ParkStreet : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.SticksvilleEast; } }
        public override bool IsOutdoors { get { return true; } }
        public override bool IsStreet { get { return true; } }
    }
}
