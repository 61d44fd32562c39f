/*
 * A running animal that cannot climb or jump and prefers to run. Entering the idle or walking
 * state switches it straight to running, and every impact it takes is handed to
 * RegisterAnimalImpact, with the impact call returning false.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.NPCs.Animals
{
	public sealed class Puppy : MortalHost, IAmAnAnimal, IHittable
	{
		public override bool CanRun { get { return true; } }
		public override bool CanClimb { get { return false; } }
		public override bool CanJump { get { return false; } }

		public Pixel3D.Position goalPosition;

		public override MovePreference GetMovePreference()
		{
			return MovePreference.Run;
		}

		public Puppy(AnimationSet animationSet) : base(animationSet) { }
		public Puppy(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// Idle is never kept: entering it immediately replaces it with RunningState, matching the
		/// Run move preference.
		/// </summary>
		private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetState<RunningState>(updateContext, false);
		}

		private void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetState<RunningState>(updateContext, false);
		}

		public bool IsTargetFor(Actor actor, UpdateContext updateContext)
		{
			return true;
		}


		/// <summary>
		/// Damage, triggers, masks and bump are ignored; only the attacker is forwarded to
		/// RegisterAnimalImpact, and the result is always false.
		/// </summary>
		public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
		{
			this.RegisterAnimalImpact(updateContext, attacker);

			return false;
		}
	}
}
