using System.Collections.Generic;
using System.IO;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// How a cue with several sounds picks the one to play. Cycle and RandomCycle keep state per
	/// cue (see Cue.id), Single does not.
	/// </summary>
	public enum CueType : byte
	{
		/// <summary>Any one of the sounds, at random.</summary>
		Single,
		/// <summary>The sounds in order, starting over after the last.</summary>
		Cycle,
		/// <summary>At random, but no sound again until every sound has played.</summary>
		RandomCycle,
	}

	/// <summary>
	/// A named sound event: the sounds it can play and the volume, pitch and pan they play at.
	/// </summary>
	public class Cue
	{
		public string friendlyName;
		public CueType type;
		/// <summary>
		/// Index of this cue's slot in the per-cue state tables; given to Cycle and RandomCycle cues
		/// when the cues are loaded, -1 for the others.
		/// </summary>
		public int id = -1;
		public int radius;
		public float volume = 1f;
		public float pitch;
		public float pan;
		public List<Sound> sounds = new List<Sound>();

		public int SoundCount => sounds.Count;

		public Cue() { }

		public Cue(CueDeserializeContext context)
		{
			this.friendlyName = context.br.ReadString();
			this.type = (CueType)context.br.ReadByte();
			this.radius = context.br.ReadInt32();
			this.volume = context.br.ReadSingle();
			this.pitch = context.br.ReadSingle();
			this.pan = context.br.ReadSingle();
			int count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
				this.sounds.Add(context.ReadSound());
		}

		/// <summary>
		/// A single cue file (.cue): the cue format version, then the cue.
		/// </summary>
		public static Cue ReadFromFile(string path)
		{
			using (var br = new BinaryReader(File.OpenRead(path)))
				return new Cue(new CueDeserializeContext(br));
		}

		/// <summary>
		/// Field order must match the deserializing constructor.
		/// </summary>
		public void Serialize(CueSerializeContext context)
		{
			context.bw.Write(this.friendlyName ?? string.Empty);
			context.bw.Write((byte)this.type);
			context.bw.Write(this.radius);
			context.bw.Write(this.volume);
			context.bw.Write(this.pitch);
			context.bw.Write(this.pan);
			context.bw.Write(this.sounds.Count);
			foreach (Sound sound in this.sounds)
				context.WriteSound(sound);
		}
	}
}
