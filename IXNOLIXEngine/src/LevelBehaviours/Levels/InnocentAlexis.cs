/*
 * An actor that casts the shared character shadow and, in its idle state, plays the Idle animation
 * and does nothing per tick. The idle handlers are tied to IdleState only by their names; nothing
 * here calls them directly.
 */
using IXNOLIX.Engine.Actors;
using Pixel3D;
using Pixel3D.Animations;
using NLog;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class InnocentAlexis : Actor
	{
		#region Old Level Behaviour

		public InnocentAlexis(AnimationSet animationSet) : base(animationSet) { }
        public InnocentAlexis(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// The shadow spans the animation set's physics X range at the smoothed render position,
		/// shifted by the current frame's shadow offset and mirrored by facing.
		/// </summary>
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			Position position = this.GetRenderPosition(sp);
			shadowCasterList.AddShadowCaster(
				definitions.characterShadow.shadowLayers,
				definitions.characterShadow.cachedShadowBounds,
				animationSet.physicsStartX, animationSet.physicsEndX, position, CurrentFrame.shadowOffset, this.facingLeft);
		}
		#endregion

		#region State

		public class IdleState : StateProvider.State { }

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}

		void State_Idle_Update(UpdateContext updateContext) {}

		#endregion
	}
}
