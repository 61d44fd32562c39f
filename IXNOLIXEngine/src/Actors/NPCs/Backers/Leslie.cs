/*
 * A citizen that walks a story path, keyed by its own symbol, until it is attacked. The level's
 * story controller drives it at a walk. After any attack it is handed to a civilian controller,
 * which also restores the base move preference.
 */
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Leslie : Citizen
    {
        public Leslie(Thing thing, UpdateContext updateContext) : base(thing,updateContext)
        {
            neverLeftTeleport = true;
            // Runs after the base constructor, so the state and controller set here replace those
            // from Citizen.
            SetUpNavigation(updateContext);
        }

        public override MovePreference GetMovePreference()
        {
            // Forces walking only while the story controller is in charge.
            if(controller is StoryController) { return MovePreference.Walk; }
            return base.GetMovePreference();
        }

        public void SetUpNavigation(UpdateContext updateContext)
        {
            LevelBehaviour levelBehaviour = updateContext.GameState.currentLevelBehaviour;
            // Gets the controller from the current level's behaviour. The idle state is set before
            // the path starts, and the controller is assigned only after FollowPath has been
            // called.
            StoryController eventController = levelBehaviour.GetStoryControllerFor(this);
            SetState<Ambulator.IdleState>(updateContext);
            eventController.FollowPath(updateContext, this, Symbols.Leslie);
            controller = eventController;
        }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins=true)
        {
            base.RegisterAttack(updateContext, attacker, canDropCoins);
            // Replaced only the first time, while the story controller is still active. Later
            // attacks keep the civilian controller.
            if(controller is StoryController) { controller = new CivilianController(); }
        }
    }
}
