using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// An object placed in a level. SpawnThing turns it into an Actor of the type named by
	/// Behaviour, whose (Thing, UpdateContext) constructor reads it.
	/// </summary>
	public class Thing
	{
		public AnimationSet AnimationSet { get; set; }
		public Position Position { get; set; }
		public bool FacingLeft { get; set; }

		/// <summary>
		/// Overrides the animation set's behaviour when not null or empty.
		/// </summary>
		public string behaviour;

		/// <summary>
		/// Adds the thing's heightmap to the ground that level navigation is generated from.
		/// </summary>
		public bool includeInNavigation;

		public readonly OrderedDictionary<string, string> properties = new OrderedDictionary<string, string>();

		public Thing(AnimationSet animationSet, Position position, bool facingLeft)
		{
			this.AnimationSet = animationSet;
			this.Position = position;
			this.FacingLeft = facingLeft;
		}

		/// <summary>
		/// The Actor type name CreateThingCache builds.
		/// </summary>
		public string Behaviour
		{
			get { return string.IsNullOrEmpty(behaviour) ? AnimationSet.behaviour : behaviour; }
		}

		/// <summary>
		/// The animation set is stored by its friendlyName and looked up through the asset provider
		/// on reading, so it must be the set's asset name. The write order must match
		/// Thing(LevelDeserializeContext).
		/// </summary>
		public void Serialize(LevelSerializeContext context)
		{
			context.bw.Write(AnimationSet.friendlyName);
			context.bw.Write(Position);
			context.bw.Write(FacingLeft);
			context.bw.Write(behaviour ?? string.Empty);
			context.bw.Write(includeInNavigation);
			LevelProperties.Write(context, properties);
		}

		public Thing(LevelDeserializeContext context)
		{
			AnimationSet = context.assetProvider.Load<AnimationSet>(context.br.ReadString());
			Position = context.br.ReadPosition();
			FacingLeft = context.br.ReadBoolean();
			behaviour = context.br.ReadString();
			includeInNavigation = context.br.ReadBoolean();
			LevelProperties.Read(context, properties);
		}
	}

	/// <summary>
	/// The count-then-pairs layout LevelPosition and Path use for their properties.
	/// </summary>
	static class LevelProperties
	{
		/// <summary>
		/// Null values are written as empty strings, so they read back as empty.
		/// </summary>
		public static void Write(LevelSerializeContext context, OrderedDictionary<string, string> properties)
		{
			context.bw.Write(properties.Count);
			foreach (var item in properties)
			{
				context.bw.Write(item.Key);
				context.bw.Write(item.Value ?? string.Empty);
			}
		}

		/// <summary>
		/// Adds to the existing properties rather than replacing them.
		/// </summary>
		public static void Read(LevelDeserializeContext context, OrderedDictionary<string, string> properties)
		{
			int count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
				properties.Add(context.br.ReadString(), context.br.ReadString());
		}
	}
}
