/*
 * Lays Caber logs in a row along X at a fixed Z until their summed sprite widths reach
 * targetWidth. Each new log is placed past the previous one, then nudged right until the two alpha
 * masks stop colliding. Logs are appended to the lane in placement order.
 */
using System.Collections.Generic;
using IXNOLIX.Engine.Actors.Vehicles;
using Pixel3D;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	public class CaberGenerator
	{
		public static List<Caber> BuildLane ( Definitions definitions, int targetWidth, int startX, int startZ )
		{
			var result = new List<Caber>();
			FillLane(definitions, targetWidth, startX, startZ, result, 0);
			return result;
		}

		public static void FillLane(Definitions definitions, int targetWidth, int startX, int startZ, List<Caber> lane, int minDistanceX = 0)
		{
			Caber startingLog = Create(definitions, new Position(startX, 0, startZ));
			Caber leftMostLog = startingLog;
			lane.Add(startingLog);

			var spriteBounds = leftMostLog.currentAnimation.animation.cachedBounds;
			int width = spriteBounds.Width;

			// Width sums sprite widths, not the spread of positions. If the first log is already
			// as wide as targetWidth, the lane holds just that one log.
			while(width < targetWidth)
			{
				// The offset uses the first log's bounds endX added to the most recently placed
				// log's X.
				Position placeTo = new Position ( leftMostLog.position.X + spriteBounds.endX + minDistanceX , 0, startZ );
				var log = Create(definitions, placeTo);
				var subsequentSpriteBounds = log.currentAnimation.animation.cachedBounds;

				var minePosition = log.GetAlphaMask ();
				var laneBeginPosition = leftMostLog.GetAlphaMask ();
				// The log moves one pixel at a time and both masks are recomputed, so it stops at
				// the first X where they no longer overlap.
				while (minePosition.CollidesWith (laneBeginPosition)) 
				{
					log.position.X++;
					minePosition = log.GetAlphaMask ();
					laneBeginPosition = leftMostLog.GetAlphaMask ();
				}


				leftMostLog = log;

				width += subsequentSpriteBounds.Width;

				lane.Add ( log );
			}
		}

		public static Caber Create(Definitions definitions, Position position)
		{
			return new Caber(definitions.caber){position = position};
		}
	}
}
