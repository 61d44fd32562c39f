/*
 * Outdoor park entrance in SticksvilleWest with squirrels, on Proto's path. On level start it may
 * remove the Mark NPC, based on a random roll. The first time a Proto actor exists, it runs a
 * short scenario that points the camera at Proto for a while.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.NPCs.Backers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ChanWukParkEntrance : LevelBehaviour, IAmActOneContent
    {
        /// <summary>
        /// Makes sure the Proto scenario is requested only once while this behaviour is live.
        /// </summary>
        bool protoAppeared = false;

        public override MapDistrict District
        {
            get
            {
                return MapDistrict.SticksvilleWest;
            }
        }

        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }

        public override bool HasSquirrels
        {
            get
            {
                return true;
            }
        }

        public override bool IsOnProtoPath
        {
            get
            {
                return true;
            }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            // Mark is removed whenever NextBoolean(75) returns true, if Mark is present; spawn
            // cleanup runs after.
            if(updateContext.random.NextBoolean(75))
            {
                var mark = GetActor<Mark>(updateContext);
                if(mark != null)
                {
                    updateContext.Destroy(mark);
                }
            }
            BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if (!protoAppeared && GetActor<Proto>(updateContext) != null)
            {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ProtoAppeared);
                protoAppeared = true;
            }
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (currentScenarioStep >= 0)
            {
                return ProtoAppeared(updateContext);
            }
            return (sbyte)Scenarios.None;
        }

        /// <summary>
        /// The scenario ends early if there is no player or no Proto. Step 0 sets the camera on
        /// Proto and moves to step 1. Step 1 holds until WaitFor(90) reports done, then the camera
        /// is released.
        /// </summary>
        public sbyte ProtoAppeared(UpdateContext updateContext)
        {
            Character targetPlayer = GetFirstPlayer(updateContext);
            if(targetPlayer == null)
            {
                return (sbyte)Scenarios.None;
            }
            Proto proto = GetActor<Proto>(updateContext);
            if(proto == null)
            {
                cameraTarget = null;
                return (sbyte)Scenarios.None;
            }
            switch (currentScenarioStep)
            {
                case 0:
                    cameraTarget = proto;
                    return 1;
                case 1:
                    if(!WaitFor(90))
                    {
                        return 1;
                    }
                    break;
            }
            cameraTarget = null;
            return (sbyte)Scenarios.None;
        }

        enum Scenarios : sbyte
        {
            None = -1,
            ProtoAppeared
        }
    }
}
