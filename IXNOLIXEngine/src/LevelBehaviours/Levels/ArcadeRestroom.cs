/*
 * Restroom level flagged as holding a hidden book. After the base update, and only while an
 * AirBlower actor is present, it calls physics.DoStaticBlowerRegion on the mask of every region
 * tagged Blower. Each call passes 1 and 0 and the blower's Y for both height arguments. With no
 * AirBlower or no Blower regions, nothing extra happens.
 */
using System.Collections.Generic;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ArcadeRestroom : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.FlatironsWest; } }

        public override bool HasHiddenBook { get { return true; } }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            AirBlower airBlower = GetActor<AirBlower>(updateContext, true);
            if (airBlower != null)
            {
                // The null check lets a level without Blower regions skip the loop.
                List<Region> regions = updateContext.GameState.currentLevel.regions[Symbols.Blower];
                if (regions != null)
                    foreach (Region region in regions)
                        updateContext.physics.DoStaticBlowerRegion(region.mask, 1, 0, airBlower.position.Y, airBlower.position.Y);
            }
        }
    }
}
