/*
 * An auto shop door that opens freely unless Alex or Ryan is present in the current level, in
 * which case it waits for the firstMissionGiven story flag.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class AutoShopDoor : Door
    {
        public AutoShopDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public AutoShopDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            Alex alex = updateContext.GameState.currentLevelBehaviour.GetActor<Alex>(updateContext, true);
            Ryan ryan = updateContext.GameState.currentLevelBehaviour.GetActor<Ryan>(updateContext, true);
            // Neither hero found means no mission check applies; if either one is found, the flag
            // decides the result below.
            if (alex == null && ryan == null)
                return true;
            if (!updateContext.GameState.storyProgress.firstMissionGiven)
                return false;
            return true;
        }
    }
}
