/*
 * Records, relative to a fixed starting point, where a moving hazard's bounds reach down to ground
 * level, plus the tick span and final position of that motion. AimSetup.Write is called repeatedly
 * with world bounds and widens both the tick span and the Aim box; WriteEndPosition stores where
 * the motion stopped. Aim keeps everything in shorts, so relative coordinates must fit that range.
 */
using System;
using System.Linq;
using Pixel3D;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.AI
{
	public struct Aim
	{
		public short groundHitStartX, groundHitEndX,
						groundHitStartY, groundHitEndY;
		public short lastPositionX, lastPositionY;
		public AimFlags flags;

		public Bounds GroundHitBounds
		{
			get { return new Bounds(groundHitStartX, groundHitEndX, groundHitStartY, groundHitEndY); }
		}
		public int GroundHitCenterX
		{
			// End is treated as exclusive: start 10, end 20 gives (10 + 20 - 1) / 2 = 14.
			get { return (groundHitStartX + groundHitEndX - 1) / 2; }
		}

		/// <summary>
		/// Adds amount to both X edges; a negative amount shrinks, but not past about four wide.
		/// Width 10 gives a floor of -(7/2) = -3, so -5 becomes -3; widths of 3 or less cannot
		/// shrink.
		/// </summary>
		public void Expand(int amount)
		{
			int minimumExpansion = -(Math.Max(0, groundHitEndX-groundHitStartX-3)/2);
			int expansionX = Math.Max(minimumExpansion, amount);
			groundHitEndX += (short)expansionX;
			groundHitStartX -= (short)expansionX;
		}
	}

	public struct AimSetup
	{
		public Point startingPoint;
		/// <summary>
		/// This is the flat ground height relative to startingPoint. It does not take
		/// sloped ground into account - there generally isn't time for that anyway, it's
		/// tricky to calculate, and everything being relative to startingPoint means it
		/// doesn't matter much in these cases. This is mainly just so the hazards don't
		/// aim at the ceiling :)
		/// </summary>
		public int groundY;
		public ushort startTick, endTick;
		public int motionEndTick;
		public Aim aim;

		public AimSetup(Point startingPoint, int groundY)
		{
			this.startingPoint = startingPoint;
			this.groundY = groundY;
			this.endTick = 0;
			// Start at opposite extremes so the first valid Write sets both ticks.
			this.startTick = ushort.MaxValue;
			this.motionEndTick = 0;
			this.aim = new Aim();
		}

		public void Reset()
		{
			// Only the box is cleared; the tick span and motionEndTick keep their values.
			aim = new Aim();
		}

		public void Write(Bounds boundsW0, int startTick, int endTick)
		{
			boundsW0 -= startingPoint;

			int relativeGroundY = groundY - startingPoint.Y;

			// The tick span only widens, only for a non-empty interval, clamped to the ushort
			// range.
			if (startTick < endTick)
			{
				if (startTick < this.startTick) { this.startTick = (ushort)startTick.Clamp(0, ushort.MaxValue); }
				if (endTick > this.endTick) { this.endTick = (ushort)endTick.Clamp(0, ushort.MaxValue); }
			}

			// Bounds ending at or below ground height are ignored.
			if (boundsW0.endY <= relativeGroundY)
				return;


			bool calculateAsFresh = false;
			if ((aim.flags & AimFlags.Set) == 0)
				calculateAsFresh = true;
			else
			{
				// Bounds reaching 24 above ground or lower replace a box lying wholly above that
				// line; once the box reaches it, bounds wholly above are ignored.
				int airBubbleMiddle = relativeGroundY + 24;
				if (aim.groundHitStartY > airBubbleMiddle && boundsW0.startY <= airBubbleMiddle)
					calculateAsFresh = true;
				if (boundsW0.startY > airBubbleMiddle && aim.groundHitStartY <= airBubbleMiddle)
					return;
			}
			aim.flags |= AimFlags.Set;

			if (calculateAsFresh)
			{
				aim.groundHitStartX = (short)boundsW0.startX;
				aim.groundHitEndX = (short)boundsW0.endX;
				aim.groundHitStartY = (short)boundsW0.startY;
				aim.groundHitEndY = (short)boundsW0.endY;
			}
			else
			{
				if (boundsW0.startX < aim.groundHitStartX) { aim.groundHitStartX = (short)boundsW0.startX; }
				if (boundsW0.endX > aim.groundHitEndX) { aim.groundHitEndX = (short)boundsW0.endX; }
				if (boundsW0.startY < aim.groundHitStartY) { aim.groundHitStartY = (short)boundsW0.startY; }
				if (boundsW0.endY > aim.groundHitEndY) { aim.groundHitEndY = (short)boundsW0.endY; }
			}
		}

		public void WriteEndPosition(Point position, int tick)
		{
			position.X -= startingPoint.X;
			position.Y -= startingPoint.Y;

			this.aim.lastPositionX = (short)position.X;
			this.aim.lastPositionY = (short)position.Y;

			// motionEndTick only ever grows.
			if (tick > this.motionEndTick)
				this.motionEndTick = tick;
		}
	}
}
