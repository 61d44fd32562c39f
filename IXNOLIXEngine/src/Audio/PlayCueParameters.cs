using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// The sound a cue plays this time and how: chosen during simulation, from the simulation's
	/// random numbers and cue states, so every machine picks the same.
	/// </summary>
	public struct PlayCueParameters
	{
		public const int NoSound = -1;

		public int soundIndex;
		public float volume;
		public float pitch;
		public float pan;

		/// <summary>
		/// A null or empty cue gives NoSound and draws nothing from random. cueStates holds one
		/// slot per cue id: the next sound for Cycle, the bits of the sounds already played for
		/// RandomCycle.
		/// </summary>
		public static PlayCueParameters GetParameters(Definitions definitions, Cue cue, XorShift random, ushort[] cueStates)
		{
			var result = new PlayCueParameters { soundIndex = NoSound };
			if (cue == null || cue.SoundCount == 0)
				return result;

			int count = cue.SoundCount;
			switch (cue.type)
			{
				case CueType.Cycle:
					result.soundIndex = cueStates[cue.id] % count;
					cueStates[cue.id] = (ushort)((result.soundIndex + 1) % count);
					break;

				case CueType.RandomCycle:
					// Up to 16 sounds are tracked; when all have played the set starts over.
					int tracked = count < 16 ? count : 16;
					ushort allPlayed = (ushort)((1 << tracked) - 1);
					if ((cueStates[cue.id] & allPlayed) == allPlayed)
						cueStates[cue.id] = 0;
					int choice = random.Next(tracked - CountBits(cueStates[cue.id]));
					for (int i = 0; i < tracked; i++)
					{
						if ((cueStates[cue.id] & (1 << i)) != 0)
							continue;
						if (choice-- == 0)
						{
							result.soundIndex = i;
							break;
						}
					}
					cueStates[cue.id] |= (ushort)(1 << result.soundIndex);
					break;

				default:
					result.soundIndex = count == 1 ? 0 : random.Next(count);
					break;
			}

			Sound sound = cue.sounds[result.soundIndex];
			result.volume = cue.volume * (sound.volume ?? 1f);
			result.pitch = cue.pitch + (sound.pitch ?? 0f);
			result.pan = cue.pan + (sound.pan ?? 0f);
			return result;
		}

		private static int CountBits(ushort bits)
		{
			int count = 0;
			for (; bits != 0; bits &= (ushort)(bits - 1))
				count++;
			return count;
		}
	}
}
