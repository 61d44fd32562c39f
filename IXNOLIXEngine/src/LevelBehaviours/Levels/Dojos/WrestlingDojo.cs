/*
 * Declares an act-two dojo level by overriding DojoBehaviour's district, index and symbol with
 * Ocean Heights Central, 1 and the wrestling dojo symbol.
 */
using System;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Dojos
{
    class WrestlingDojo : DojoBehaviour, IAmActTwoContent
    {
        public override MapDistrict District { get { return MapDistrict.OceanHeightsCentral; } }
        protected override byte Index { get { return 1; } }
        protected override string Symbol { get { return Symbols.WrestlingDojo; } }
    }
}
