// Stand-in for the Pixel3D engine's SafeSoundEffect: a MonoGame SoundEffect that plays nothing when there is no audio device.

using Microsoft.Xna.Framework.Audio;

namespace Pixel3D
{
    public class SafeSoundEffect
    {
        /// <summary>Scales every sound effect, from 0 to 1.</summary>
        public static float SoundEffectVolume = 1f;

        /// <summary>Null until the sound is loaded; it plays nothing till then.</summary>
        public SoundEffect soundEffect;

        public SafeSoundEffect(SoundEffect soundEffect)
        {
            this.soundEffect = soundEffect;
        }

        public string Name
        {
            get { return soundEffect == null ? null : soundEffect.Name; }
        }

        public bool Play(float volume, float pitch, float pan)
        {
            try
            {
                return soundEffect != null && soundEffect.Play(volume * SoundEffectVolume, pitch, pan);
            }
            catch (NoAudioHardwareException)
            {
                return false;
            }
        }
    }
}
