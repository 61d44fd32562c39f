/*
 * Second sewer level. Once the first mission is given, every SewerFence is destroyed on entry.
 * Before that, the first player found standing on the sewer bridge says a line, and the bridge
 * switches to its falling state once all dialogue has finished. On pit levels, AfterUpdate runs
 * the pit teleport tick.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class Sewers2 : SewersLevel, IAmActOneContent
	{
		public override MapDistrict District { get { return MapDistrict.Unknown; } }

        /// <summary>
        /// Cached in BeginLevel, so the bridge lookup happens once per entry; it stays null if the
        /// level has no SewerBridge.
        /// </summary>
        private SewerBridge sewerBridge;
        private bool saidThingAboutTheFence;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            sewerBridge = GetActor<SewerBridge>(updateContext);

            bool fromDebugScreen = false;
			if (fromDebugScreen || updateContext.GameState.storyProgress.firstMissionGiven)
			{
				// Every SewerFence is destroyed, not just the first one found.
				foreach (Actor actor in updateContext.GameState.actors)
				{
					SewerFence sewerFence = actor as SewerFence;
					if (sewerFence != null)
					{
						updateContext.Destroy(sewerFence);
					}
				}
			}

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void AfterUpdate(UpdateContext updateContext)
        {
            if(updateContext.GameState.currentLevel.isAPitLevel)
            {
                PitTeleportTick(updateContext, false); //ignore characters on the bridge
            }
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // The falling check comes before the line is cued, so the bridge can only start
            // falling on a later update, after those lines finish.
            if (saidThingAboutTheFence && !updateContext.GameState.storyProgress.firstMissionGiven)
            {
                if (FinishedAllDialogue(updateContext))
                {
                    if (sewerBridge != null)
                    {
                        sewerBridge.SetState<SewerBridge.FallingState>(updateContext);
                    }
                }
            }
            if (!saidThingAboutTheFence && !updateContext.GameState.storyProgress.firstMissionGiven)
            {
                Actor playerOnBridge = null;
                // If several players stand on the bridge, the last one found is the one who
                // speaks.
                foreach(Actor stackChild in updateContext.physics.GetStackChildren(sewerBridge))
                {
                    if(stackChild.IsPlayer)
                    {
                        playerOnBridge = stackChild;
                    }
                }

                // With no player on the bridge, nothing is cued and the check repeats on the next
                // update.
                if (playerOnBridge == null)
                {
                    return;
                }

                LevelBehaviour.CueLines(updateContext, playerOnBridge, new TagSet(Symbols.SewerBridge));
                
                saidThingAboutTheFence = true;
            }
        }
	}
}
