using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Ambient sounds are heard from where the local players stand.
	/// </summary>
	public static class AmbientSoundManager
	{
		private static readonly Dictionary<AmbientSound, SoundEffectInstance> playing = new Dictionary<AmbientSound, SoundEffectInstance>();

		/// <summary>
		/// Each source's ambient sound (the actors', the level's shims' and the level behaviour's)
		/// plays looped at its volume, pitch and pan while a local player is within its radius (-1:
		/// heard everywhere), and stops once none is, or once its source no longer has it.
		/// </summary>
		public static void Update(IXNOLIXGameState gameState)
		{
			var heard = new HashSet<AmbientSound>();
			foreach (Actor actor in gameState.actors)
			{
				if (actor is IAmbientSoundSource source)
					Hear(heard, source.AmbientSound, actor.animationSet, actor.position, actor.facingLeft, gameState);
			}
			foreach (Shim shim in gameState.currentLevel.shims)
				Hear(heard, shim.AmbientSound, shim.AnimationSet, shim.Position, shim.FacingLeft, gameState);
			IAmbientSoundSource level = gameState.currentLevelBehaviour;
			Hear(heard, level.AmbientSound, level.AnimationSet, level.Position, level.FacingLeft, gameState);

			foreach (AmbientSound sound in playing.Keys.Where(s => !heard.Contains(s)).ToList())
			{
				playing[sound].Stop();
				playing[sound].Dispose();
				playing.Remove(sound);
			}
		}

		private static void Hear(HashSet<AmbientSound> heard, AmbientSound sound, AnimationSet animationSet, Position position, bool facingLeft, IXNOLIXGameState gameState)
		{
			if (sound == null || sound.soundEffect?.soundEffect == null || !AudioDevice.Available
					|| sound.radius != -1 && GetDistanceSquaredToLocalPlayer(animationSet, position, facingLeft, gameState, int.MaxValue) > (long)sound.radius * sound.radius)
				return;

			heard.Add(sound);
			if (playing.ContainsKey(sound))
				return;
			SoundEffectInstance instance = sound.soundEffect.soundEffect.CreateInstance();
			instance.Volume = Math.Clamp(sound.volume * SafeSoundEffect.SoundEffectVolume, 0f, 1f);
			instance.Pitch = Math.Clamp(sound.pitch, -1f, 1f);
			instance.Pan = Math.Clamp(sound.pan, -1f, 1f);
			instance.IsLooped = true;
			instance.Play();
			playing.Add(sound, instance);
		}

		/// <summary>
		/// The squared world-zero distance from the nearest player to the source's bounds (its
		/// default animation placed at position, or position alone without one), zero inside them;
		/// never more than max.
		/// </summary>
		public static int GetDistanceSquaredToLocalPlayer(AnimationSet animationSet, Position position, bool facingLeft, IXNOLIXGameState gameState, int max)
		{
			Bounds bounds = animationSet == null ? new Bounds(0, 1, 0, 1) + position.ToWorldZero : animationSet.DefaultAnimation.GetBoundsInWorld(position, facingLeft);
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
