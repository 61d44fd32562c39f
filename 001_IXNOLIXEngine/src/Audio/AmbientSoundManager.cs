using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Ambient sounds are heard from where the local players stand.
	/// </summary>
	public static class AmbientSoundManager
	{
		/// <summary>
		/// The squared world-zero distance from the nearest player to the source's bounds (its
		/// default animation placed at position), zero inside them; never more than max.
		/// </summary>
		public static int GetDistanceSquaredToLocalPlayer(AnimationSet animationSet, Position position, bool facingLeft, IXNOLIXGameState gameState, int max)
		{
			Bounds bounds = animationSet.DefaultAnimation.GetBoundsInWorld(position, facingLeft);
			long best = max;
			foreach (Character player in gameState.GetAllPlayers())
			{
				Point p = player.position.ToWorldZero;
				long dx = Math.Max(0, Math.Max(bounds.startX - p.X, p.X - (bounds.endX - 1)));
				long dy = Math.Max(0, Math.Max(bounds.startY - p.Y, p.Y - (bounds.endY - 1)));
				best = Math.Min(best, dx * dx + dy * dy);
			}
			return (int)best;
		}
	}
}
