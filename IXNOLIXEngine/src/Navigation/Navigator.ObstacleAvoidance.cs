using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using fwd.rollback;
using Pixel3D;

namespace IXNOLIX.Engine.Navigation
{
	public partial class Navigator
	{
		/// <summary>
		/// Turns a drive decision into buttons. The preferred direction is tried first, then its
		/// neighbours outwards (clockwise before counter-clockwise), keeping only allowable
		/// directions whose next step stays on walkable sectors. Returns no input when none is left,
		/// which the caller treats as a local minimum.
		/// </summary>
		private InputState LocalObstacleAvoidance(UpdateContext updateContext, Ambulator owner, Fraction speedX, Fraction speedZ, DriveResult drive, bool isJumping)
		{
			int frame = updateContext.GameState.frameCounter;
			int stepX = MoveSpeed.GetMoveSpeedForFrame(frame, speedX);
			int stepZ = MoveSpeed.GetMoveSpeedForFrame(frame, speedZ);

			DirectionNumber chosen = DirectionNumber.Count;
			DirectionNumber first = drive.preferredDirection;
			if (first == DirectionNumber.Count)
				first = DirectionNumber.East;

			for (int i = 0; i < 8 && chosen == DirectionNumber.Count; i++)
			{
				// 0, -1, +1, -2, +2, ... steps away from the preferred direction.
				int offset = (i + 1) / 2 * ((i & 1) != 0 ? -1 : 1);
				DirectionNumber candidate = (DirectionNumber)(((int)first + offset + 8) & 7);
				if ((drive.allowableDirections & candidate.ToFlag()) != 0 && this.CanStep(owner, candidate, stepX, stepZ))
					chosen = candidate;
			}

			if (chosen == DirectionNumber.Count)
				return 0;

			InputState input = chosen.ToInput();

			// A jump is pressed and held until timeToRejumpStop, then released until
			// timeToRejumpDone so the next press starts a fresh jump. A button still held from
			// before is released first.
			if (!drive.shouldJump)
			{
				this.reJumpTimer = 0;
			}
			else if (this.reJumpTimer > 0 || !isJumping)
			{
				if (this.reJumpTimer < timeToRejumpStop)
					input |= PlayerButton.Jump.AsInput();
				if (++this.reJumpTimer >= timeToRejumpDone)
					this.reJumpTimer = 0;
			}

			return input;
		}

		/// <summary>
		/// Walks the next step cell by cell. Every cell must lie in a sector. Standing outside every
		/// sector (on a prop, say) nothing is ruled out.
		/// </summary>
		private bool CanStep(Ambulator owner, DirectionNumber direction, int stepX, int stepZ)
		{
			var sectorMap = this.level.navigation.sectorMap;
			if (sectorMap.GetOrDefault(owner.position.X, owner.position.Z, (byte)0) == 0)
				return true;

			Point movement = direction.ToMovement();
			foreach (Point cell in new MovePositionProvider(owner.position.X, owner.position.Z, movement.X * stepX, movement.Y * stepZ))
			{
				if (sectorMap.GetOrDefault(cell.X, cell.Y, (byte)0) == 0)
					return false;
			}
			return true;
		}
	}
}
