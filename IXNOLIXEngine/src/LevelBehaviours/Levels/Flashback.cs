/*
 * Declares an internal Flashback class with no members, so nothing in it runs.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class Flashback
    {

    }
}
