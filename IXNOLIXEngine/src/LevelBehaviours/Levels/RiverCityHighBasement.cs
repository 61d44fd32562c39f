/*
 * Sets up the school basement level: it reports a district and a hidden book, and it removes the
 * placed crowbar whenever story progress says Ether should not appear. It runs the shared spawn
 * cleanup after the crowbar step.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class RiverCityHighBasement : RCHSLevel, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.RCHSCentral; } }
        public override bool HasHiddenBook { get { return true; } }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // The crowbar is kept only while ShouldEtherAppear holds; otherwise the placed one is
            // destroyed right after base setup creates it.
            if (!updateContext.GameState.storyProgress.ShouldEtherAppear)
            {
                Crowbar crowbar = GetActor<Crowbar>(updateContext);
                updateContext.Destroy(crowbar);
            }

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }
    }
}
