/*
 * A non-player actor that can speak random lines and play a Yes animation. Entering the Yes state
 * starts the Yes animation. The first Yes update after that animation reports done switches to
 * IdleState, whose begin step restores the empty-tag animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public class ShopKeeper : Actor, IHaveAName
	{
		public string Name { get; set; }

		protected class IdleState : StateProvider.State
		{
		}
		public class YesState : StateProvider.State
		{
		}

        public ShopKeeper(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            // This is the same empty-tag animation the idle state sets, so a new shop keeper
            // already looks idle before any state has begun.
            SetAnimation(TagSet.Empty, updateContext);
        }

        /// <summary>
        /// Says a random line for the tags, as this shop keeper.
        /// </summary>
        public void SayRandomLine(UpdateContext updateContext, TagSet lineTags)
        {
            // This actor is passed as the speaker, so Speaker attributes the chosen line to it.
            Speaker.SayRandomLine(updateContext, this, lineTags);
        }

        #region State

        // Idle state controls animations

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }
        void State_Idle_Update(UpdateContext updateContext)
        {
        }

        void State_Yes_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Yes), updateContext);
        }
        void State_Yes_Update(UpdateContext updateContext)
        {
            // The Yes animation plays to its end before the state returns to idle.
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }
        #endregion

    }

    

}
