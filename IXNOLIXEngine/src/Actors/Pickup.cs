/*
 * Base for pickups that move under their own physics, become collectable after a short delay and
 * expire. Each update advances a frame timer unless the pickup is permanent, steps vertical then
 * horizontal motion, and reports landing to the subclass. It then hands the pickup to the first
 * nearby player. Drawing blinks as the timer nears expiry.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
	public abstract class Pickup : Actor
	{
		protected Pickup(AnimationSet animationSet) : base(animationSet)
		{
		}

		protected Pickup(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			updateContext.physics.AddMover(this, animationSet);
		}

		public ThreeDVelocity velocity;
		public bool onGround;
		public bool permanent;
		public int timer;

		public void SendFlying(UpdateContext updateContext)
		{
			// Launches upward at 768 in a random direction: X gets the cosine scaled to at most
			// 256 and Z the sine scaled to at most 128, so the depth spread is half the sideways
			// spread.
			velocity.Y = new PackedVelocity(+768);
			int randomAngle = updateContext.random.Next();
			Fixed65536 c = Fixed65536.Cos64thTau(randomAngle), s = Fixed65536.Sin64thTau(randomAngle);

			velocity.X = new PackedVelocity((c * +1).value65536 >> 8);
			velocity.Z = new PackedVelocity((s * +1).value65536 >> 9);
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			// A permanent pickup's timer stops, which holds it at its current collect, blink and
			// expiry stage.
			if (!permanent) timer++;

			CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);
			var mr = Motion.PhysicsStepVertical(ref cpi, ref position, ref velocity, ref onGround, 0, -51, -51, false, updateContext.physics, updateContext.GameState.currentLevel.isAPitLevel);
			Motion.PhysicsStepHorizontal(ref cpi, ref position, ref velocity, onGround, 0, 0, updateContext.physics);

			if (mr == MotionResult.HitGround)
				OnHitGround(updateContext);

			if (timer > 20)
			{
				foreach (Character player in updateContext.players)
				{
					// The player's physics width is allowed for: X is measured from the nearer
					// edge of the player's span and is zero inside it, and Y counts half. For
					// example, X 4 past the edge, Y 8 and Z 0 gives 16 + 16 = 32, which is under
					// 64.
					Position diff = position - player.position;
					diff.Y /= 2;

					if (diff.X <= player.animationSet.physicsStartX)
						diff.X -= player.animationSet.physicsStartX;
					else if (diff.X > player.animationSet.physicsEndX)
						diff.X -= player.animationSet.physicsEndX;
					else
						diff.X = 0;

					if (diff.LengthSquared < 64)
					{
						PlayerDidPickUp(updateContext, player);
						break;
					}
				}
			}

			if (timer > 512)
				updateContext.Destroy(this);
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			// Blinking starts after frame 304: the pickup is hidden 8 of every 16 frames, then
			// after 448 it is hidden 4 of every 8, until it is destroyed after 512.
			if (timer > 304)
			{
				if (timer > 448)
				{
					if ((timer % 8) >= 4)
						return; // hide 
				}
				else
				{
					if ((timer % 16) >= 8)
						return; // hide 
				}
			}

			base.Draw(drawContext, tag, sp);
		}

		protected abstract void OnHitGround(UpdateContext updateContext);

		protected abstract void PlayerDidPickUp(UpdateContext updateContext, Character player);
	}
}
