/*
 * Describes an outdoor level in the central forest district that has a hidden book, and removes
 * its Deer on entry unless the player came straight from forest-c.
 */
using System;

using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.NPCs.Backers;

using Random = System.Random;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestB : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.ForestCentral; }
        }

        public override bool IsOutdoors
        {
            get { return true; }
        }

        public override bool HasHiddenBook
        {
            get
            {
                return true;
            }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            // The object casts make this a reference comparison against the loaded forest-c
            // definition, so only that exact Level instance keeps the Deer; any other previous
            // level, including null, removes it.
            if ((object)previousLevel != (object)updateContext.Definitions.levels["levels\\forest-c"])
            {
                var actor = GetActor<Deer>(updateContext);
                if (actor != null)
                {
                    updateContext.Destroy(actor);
                }
            }
        }
    }
}
