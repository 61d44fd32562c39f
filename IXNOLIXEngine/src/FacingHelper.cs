/*
 * Turns an actor toward the nearest suitable other actor: either a hostile Character for AI
 * combat, or a player for story scenes. Both methods skip candidates too close in X or more than
 * 200 apart in Z, pick the nearest by Position.Closer, and set facingLeft from the X order.
 */
using System;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
	static class FacingHelper
	{
		/// <summary>
		/// Does nothing unless the current state allows AI facing changes.
		/// </summary>
		public static void FaceBestCombatTarget(this Ambulator owner, UpdateContext updateContext)
		{
			if (!(owner.CurrentState is Ambulator.IAiCanChangeFacing))
				return;

			int bestDistance = int.MaxValue;
			Character bestTarget = null;

			foreach (var actor in updateContext.GameState.actors) {
				var localCombatTarget = actor as Character;
				if (localCombatTarget == null)
					continue;

				if (!owner.team.WillTarget(localCombatTarget.team))
					continue;

				// Targets nearer than 50 in X are skipped, so a chosen target never shares the
				// owner's X.
				if (Math.Abs(owner.position.X - localCombatTarget.position.X) < 50)
					continue;

				if (Math.Abs(owner.position.Z - localCombatTarget.position.Z) > 200)
					continue;

				// Closer updates bestDistance through the ref, so each later candidate must beat
				// the closest one so far.
				if (Pixel3D.Position.Closer(ref owner.position, ref localCombatTarget.position, ref bestDistance))
					bestTarget = localCombatTarget;
			}

			if (bestTarget != null)
			{
				if (owner.position.X < bestTarget.position.X)
				{
					owner.facingLeft = false;
				}
				else
				{
					owner.facingLeft = true;
				}
			}
		}

		public static void FaceClosestPlayerForStory(this Actor owner, UpdateContext updateContext)
		{
			int bestDistance = int.MaxValue;
			Character bestTarget = null;

			foreach (Character localCombatTarget in updateContext.players) {
       

				var xDistance = Math.Abs(owner.position.X - localCombatTarget.position.X);

        // The story version skips only players within 30 in X and checks no state, so it applies
        // to any Actor.
        if (xDistance < 30)
          continue;

				if (Math.Abs(owner.position.Z - localCombatTarget.position.Z) > 200)
					continue;

				if (Pixel3D.Position.Closer(ref owner.position, ref localCombatTarget.position, ref bestDistance))
					bestTarget = localCombatTarget;
			}

			if (bestTarget != null)
			{
				if (owner.position.X < bestTarget.position.X)
				{
					owner.facingLeft = false;
				}
				else
				{
					owner.facingLeft = true;
				}
			}
		}
	}
}
