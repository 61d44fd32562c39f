using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// Static level art drawn with the level: a background, walkable or foreground piece with an
	/// animation set of its own. Shims may loop an animation, scroll with parallax and play an
	/// ambient cue.
	/// </summary>
	public class Shim : IAmbientSoundSource, IDrawObject
	{
		public AnimationSet AnimationSet { get; set; }
		public Position Position { get; set; }
		public bool FacingLeft { get; set; }

		/// <summary>
		/// Fraction of the camera's movement the shim follows when drawn; 0 is fixed to the world.
		/// </summary>
		public float parallaxX, parallaxY;

		/// <summary>
		/// Selects the shim in level behaviours; 1 shows only by day, 2 only by night.
		/// </summary>
		public int tag;

		/// <summary>
		/// Name of the cue Definitions turns into AmbientSound. Empty for none.
		/// </summary>
		public string ambientSoundSource;

		public AmbientSound AmbientSound { get; set; }

		/// <summary>
		/// Slot in the game state's shim animation tables, or -1 when the default animation has a
		/// single frame. The level assigns it on reading.
		/// </summary>
		public int animationNumber = -1;

		public readonly OrderedDictionary<string, string> properties = new OrderedDictionary<string, string>();

		public Shim(AnimationSet animationSet, Position position, bool facingLeft)
		{
			this.AnimationSet = animationSet;
			this.Position = position;
			this.FacingLeft = facingLeft;
		}

		/// <summary>
		/// The untagged mask of the first frame of the default animation, placed at the shim.
		/// </summary>
		public TransformedMaskData GetAlphaMask()
		{
			return AnimationSet.DefaultAnimation.Frames[0].masks[TagSet.Empty].GetTransformedMaskData(Position, FacingLeft);
		}

		/// <summary>
		/// The game state adds a shim to the draw list with its current frame as the tag.
		/// </summary>
		public void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			AnimationSet.DefaultAnimation.Frames[tag].Draw(drawContext, Position, FacingLeft);
		}

		/// <summary>
		/// The write order must match Shim(LevelDeserializeContext).
		/// </summary>
		public void Serialize(LevelSerializeContext context)
		{
			context.WriteAnimationSet(AnimationSet);
			context.bw.Write(Position);
			context.bw.Write(FacingLeft);
			context.bw.Write(parallaxX);
			context.bw.Write(parallaxY);
			context.bw.Write(tag);
			context.bw.Write(ambientSoundSource ?? string.Empty);
			LevelProperties.Write(context, properties);
		}

		public Shim(LevelDeserializeContext context)
		{
			AnimationSet = context.ReadAnimationSet();
			Position = context.br.ReadPosition();
			FacingLeft = context.br.ReadBoolean();
			parallaxX = context.br.ReadSingle();
			parallaxY = context.br.ReadSingle();
			tag = context.br.ReadInt32();
			ambientSoundSource = context.br.ReadString();
			LevelProperties.Read(context, properties);
		}
	}
}
