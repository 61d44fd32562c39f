/*
 * Holds a sound effect with a radius and a volume, pitch and pan; only the effect and radius can
 * be reassigned after construction.
 */
using IXNOLIX.Engine.Actors;
using Pixel3D;

namespace IXNOLIX.Engine.Audio
{
	public class AmbientSound
	{
		public SafeSoundEffect soundEffect;
		public int radius;
		public readonly float volume, pitch, pan;
		
		public AmbientSound(SafeSoundEffect sound, int radius, float volume, float pitch, float pan)
		{
			this.soundEffect = sound;
			this.radius = radius;
			this.volume = volume;
			this.pitch = pitch;
			this.pan = pan;
		}
	}
}
