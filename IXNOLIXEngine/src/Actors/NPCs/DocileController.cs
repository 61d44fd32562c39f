/*
 * Steers an Ambulator through one Navigator and turns each frame's navigation into input. Update
 * asks the navigator for input, running while the owner is in FleeState and walking otherwise. If
 * the navigator gives no input while the owner idles, the owner is switched to WanderState. Goals
 * come from SetGoal directly, from a random low spawn position, or from the nearest teleporter
 * when fleeing. The arrival helpers can snap the owner onto its goal and then destroy it.
 */
using System.Linq;
using Pixel3D;
using fwd.rollback;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.NPCs {
	public class DocileController : MortalController {
		/// <summary>
		/// Holds the single goal and path state; every goal set through this controller replaces
		/// the one in this navigator.
		/// </summary>
		readonly Navigator navigator = new Navigator();
		readonly Ambulator owner;

		public DocileController(Ambulator owner) {
			this.owner = owner;
		}

		public void SetGoal(UpdateContext updateContext, Ambulator owner, Position newGoal) {
			this.navigator.SetGoal(updateContext, owner, newGoal);
		}

		/// <summary>
		/// Finishes its task and deletes its own level object (removing it permanently from the level).
		/// For finishing off objective NPCs.
		/// </summary>
		public void ArriveAndTeleportGuaranteed(UpdateContext updateContext, Ambulator owner) {
			// Arrival may snap the owner onto the goal, but destruction still waits until
			// teleportTimer is zero, so a later call is needed if it is not yet zero.
			var didArriveProperly = this.DidArriveGuaranteed(updateContext, owner);

			if(didArriveProperly && owner.teleportTimer == 0) updateContext.Destroy(owner);
		}

		public bool DidArriveGuaranteed(UpdateContext updateContext, Ambulator owner) {
			// A navigator that went idle or failed counts as arrived once the owner is moved
			// straight onto the goal; while still navigating this returns false.
			if(this.navigator.LastNavigationSucceded) return true;
			else if(this.navigator.Idle || this.navigator.FailedToNavigate) {
				owner.position = navigator.Goal;
				owner.PositionWasSetExternally(updateContext, true);
				return true;
			}


			return false;
		}

		/// <summary>
		/// True when the navigator has nothing left to do, whether idle or given up, so a new goal
		/// can be set.
		/// </summary>
		public bool ReadyForMore { get { return this.navigator.Idle || this.navigator.FailedToNavigate; } }

		public override InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput) {
			var run = owner.CurrentState is Ambulator.FleeState;
			var input = this.navigator.Update(updateContext, owner, lastInput, run ? MovePreference.Run : MovePreference.Walk);

			// An empty input while idle means there is nothing to do, so the owner starts
			// wandering.
			if(input == default(InputState) && owner.CurrentState is Ambulator.IdleState) {
				owner.SetState<Ambulator.WanderState>(updateContext);
			}

			return input;
		}

		public void SetRandomGoal(UpdateContext updateContext) {
			Position newPos;
			// If no spawn position is found, the current goal stays as it was.
			if(SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out newPos, PreferSpawnHeight.Low)) {
				this.SetGoal(updateContext, this.owner, newPos);
			}
		}

		public void Flee(UpdateContext updateContext) {
			Position pos;
			// With no teleporter target there is no goal change, no charm and no switch to
			// FleeState.
			if(NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, this.owner.position, out pos))
				this.FleeTo(updateContext, pos);
		}
		public void FleeTo(UpdateContext updateContext, Position newGoal) {
			this.SetGoal(updateContext, this.owner, newGoal);
			updateContext.Spawn(Effects.Charm.Create(updateContext, this.owner, CharmType.Shock));
			// The goal is set before the state change, so the first FleeState update already has
			// the flee target.
			this.owner.SetState<Ambulator.FleeState>(updateContext);
		}
	}
}
