/*
 * An abstract prop that waits in an idle state until Activate switches it to an exploding state,
 * which plays the Explode animation and destroys the actor once that animation is done. Only the
 * constructor that takes a level Thing puts it into the idle state; the AnimationSet constructor
 * sets no state. IsExploding is true from Activate until destruction.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;


namespace IXNOLIX.Engine.Actors.Props
{
	public abstract class RiggedToExplode : Actor
	{

		// ------------------------ State fields ------------------------

		class IdleState : StateProvider.State {}

		class ExplodeState : StateProvider.State {}


		// ------------------------ Actor properties ------------------------

		public bool IsExploding { get { return this.CurrentState is ExplodeState; } }


		// ------------------------ Animation control & callbacks ------------------------

		public void Activate(UpdateContext updateContext)
		{
			this.SetState<ExplodeState>(updateContext);
		}

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(TagSet.Empty, updateContext);
		}

		void State_Idle_Update(UpdateContext updateContext)
		{

		}

		void State_Explode_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Explode), updateContext);
		}

		void State_Explode_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				// Destruction waits for the explode animation to finish, so the whole effect plays
				// before the actor is removed.
				updateContext.Destroy(this);
			}
		}


		// ------------------------ Construction ------------------------

		protected RiggedToExplode(AnimationSet animationSet) : base(animationSet) { }

		protected RiggedToExplode(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			this.SetState<IdleState>(updateContext);
		}
	}
}
