/*
 * Marks the forest cave hideout as part of the eastern forest. On the first arrival only, a random
 * alive player speaks the cave's entrance lines.
 */
using Pixel3D;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class ForestCave : HideoutBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get { return MapDistrict.ForestEast; }
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            if (!updateContext.GameState.storyProgress.arrivedAtForestCave)
            {
                var actor = GetRandomAlivePlayer(updateContext);
                if (actor != null)
                {
                    CueLines(updateContext,
                        actor,
                        new TagSet(Symbols.ForestCave, Symbols.Entrance),
                        null,
                        true);
                }

                // The flag is set even when no player was alive to speak, so in that case the
                // lines are skipped for good.
                updateContext.GameState.storyProgress.arrivedAtForestCave = true;
            }
        }
    }
}
