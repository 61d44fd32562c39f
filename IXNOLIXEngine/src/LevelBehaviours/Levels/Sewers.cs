/*
 * First sewer level. Before the first mission is given, arriving players hear arrival lines, and
 * the first player seen climbing gets a one-time line about trying to leave. After the first
 * mission, the PipeBlocker actor is removed on entry.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class Sewers : SewersLevel, IAmActOneContent
	{
        /// <summary>
        /// One-shot flag, so the leaving line is said at most once per instance of this behaviour.
        /// </summary>
        private bool saidTheThingAboutLeaving;

        public override MapDistrict District { get { return MapDistrict.Unknown; } }
		
        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // The arrival lines and the pipe removal depend on the same flag, so exactly one of
            // them happens on each entry.
            if (!updateContext.GameState.storyProgress.firstMissionGiven)
            {
                CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.ArrivedAtTheSewers));
            }

            if (updateContext.GameState.storyProgress.firstMissionGiven)
            {
                PipeBlocker pipe = GetActor<PipeBlocker>(updateContext);
                if (pipe != null)
                {
                    updateContext.Destroy(pipe);
                }
            }

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            if(!updateContext.GameState.storyProgress.firstMissionGiven && !saidTheThingAboutLeaving)
            {
                // Only the first climbing player in players order speaks; the break stops the
                // others.
                foreach(Character player in updateContext.players)
                {
                    if(player.CurrentState is Actors.Ambulator.ClimbingState)
                    {
                        LevelBehaviour.CueLines(updateContext, player,
                            new TagSet(Symbols.TriedToLeaveSewers));
                        saidTheThingAboutLeaving = true;
                        break;
                    }
                }
            }
            // The base update runs after this check here, unlike the other levels, which call it
            // first.
            base.BeforeUpdate(updateContext);
        }

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}
	}
}
