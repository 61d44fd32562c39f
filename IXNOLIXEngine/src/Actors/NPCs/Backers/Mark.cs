/*
 * Citizen that follows the path tagged Mark under its level's StoryController from the moment it
 * is built. It prefers walking while that controller drives it. The first attack replaces the
 * controller with a CivilianController, ending the path for good.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Mark : Citizen
    {
        public Mark(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
            this.SetUpNavigation(updateContext);
        }

        public override MovePreference GetMovePreference()
        {
            // Walking is preferred only while the StoryController is in charge. After an attack,
            // the base preference applies.
            if (this.controller is StoryController)
                return MovePreference.Walk;

            return base.GetMovePreference();
        }

        /// <summary>
        /// Sets us up for pathfinding.
        /// </summary>
        public void SetUpNavigation(UpdateContext updateContext)
        {
            LevelBehaviour levelBehaviour = updateContext.GameState.currentLevelBehaviour;
            var sc = levelBehaviour.GetStoryControllerFor(this);
            // Enters the idle state before the path is started, then hands control to the story
            // controller once FollowPath has been set up.
            this.SetState<Ambulator.IdleState>(updateContext);
            sc.FollowPath(updateContext, this, Symbols.Mark);
            this.controller = sc;
        }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        {
            base.RegisterAttack(updateContext, attacker, canDropCoins);

            // As soon as Mark is hit, pathfinding ends for Mark.
            if (this.controller is StoryController)
                this.controller = new CivilianController();
        }
    }
}
