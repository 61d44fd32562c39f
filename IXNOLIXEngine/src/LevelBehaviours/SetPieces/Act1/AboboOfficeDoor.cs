/*
 * An office door that is locked only while the current level is RiverCityHighAbobosOffice, its
 * principal is in the office, and Abobo is not yet defeated.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    class AboboOfficeDoor : Door
    {
        public AboboOfficeDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public AboboOfficeDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // The cast gives null in any other level, and then the door opens.
            RiverCityHighAbobosOffice office = updateContext.GameState.currentLevelBehaviour as RiverCityHighAbobosOffice;
            // All three conditions must hold to lock; for example, once aboboDefeated is set the
            // door opens even with the principal present.
            if (office != null && office.principalInOffice && !updateContext.GameState.storyProgress.aboboDefeated)
            {
                return false;
            }
            return true;
        }
    }
}
