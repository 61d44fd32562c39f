using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    /// <summary>
    /// Calvin's crate in the arcade. It stays hidden and inactive until ArcadeInside shows it,
    /// breaks open to let him out, and then stays broken.
    /// </summary>
    internal class MechTechCrate : HideableActor
    {
        public MechTechCrate(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public class BreakingState : StateProvider.State { }
        private void State_Breaking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Breaking), updateContext);
        }
        private void State_Breaking_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
                this.SetState<BrokenState>(updateContext, false);
        }

        public class BrokenState : StateProvider.State { }
        private void State_Broken_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Broken), updateContext);
        }
    }
}
