/*
 * A door that stays shut until a story flag is set. If the flag is already set when the door is
 * created, the door is shown propped open: it then registers no physics, uses the idle animation
 * tagged with Otis, and can never be opened by presence or by forcedOpen.
 */
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework.Input;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class FlashbackGymDoubleDoor : Door, IAmInterestingToTheCamera
    {
        public bool forcedOpen;
        public bool proppedOpen;

        public FlashbackGymDoubleDoor(AnimationSet animationSet) : base(animationSet) { }

        public FlashbackGymDoubleDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // The flag is read only at construction; if it becomes set later, proppedOpen stays
            // false and the door opens normally through CanOpen.
            if (updateContext.GameState.storyProgress.otisDefeated)
            {
                proppedOpen = true;
                SetState<IdleState>(updateContext, true);
            }
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            if(proppedOpen)
            {
                return;
            }

            base.RegisterPhysics(updateContext);
        }

        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(proppedOpen ? new TagSet(Symbols.Idle, Symbols.Otis) : new TagSet(Symbols.Idle), updateContext);
        }

        public override bool CanOpen(UpdateContext updateContext)
        {
            if(proppedOpen)
            {
                return false;
            }
            return updateContext.GameState.storyProgress.otisDefeated;
        }

        public override bool DemandOpen(UpdateContext updateContext)
        {
            return !proppedOpen && forcedOpen;
        }
    }
}
