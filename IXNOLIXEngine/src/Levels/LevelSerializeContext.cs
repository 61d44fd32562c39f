using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Animations.Serialization;
using IXNOLIX.Engine.AssetManagement;

namespace IXNOLIX.Engine.Levels
{
	public class LevelSerializeContext
	{
		/// <summary>
		/// Raise this whenever the written layout changes, since readers reject anything newer.
		/// Version 18 added region targets to the navigation, 19 gave nav edges a byte per field.
		/// </summary>
		public const int formatVersion = 19;

		public readonly BinaryWriter bw;

		public LevelSerializeContext(BinaryWriter bw, int version = formatVersion)
		{
			this.bw = bw;
			this.Version = version;
			// Written immediately, so every level stream starts with its version.
			bw.Write(this.Version);
		}

		public int Version { get; private set; }

		/// <summary>
		/// Animation sets owned by the level (its own and its shims') are stored inline.
		/// </summary>
		public void WriteAnimationSet(AnimationSet animationSet)
		{
			animationSet.Serialize(new AnimationSerializeContext(bw));
		}
	}

	public class LevelDeserializeContext
	{
		public readonly BinaryReader br;
		public readonly ImageBundle imageBundle;
		public readonly IAssetProvider assetProvider;
		public readonly GraphicsDevice graphicsDevice;

		public LevelDeserializeContext(BinaryReader br, ImageBundle imageBundle, IAssetProvider assetProvider, GraphicsDevice graphicsDevice)
		{
			this.br = br;
			this.imageBundle = imageBundle;
			this.assetProvider = assetProvider;
			this.graphicsDevice = graphicsDevice;

			// The version header comes first in the stream. Older versions are accepted; only
			// versions newer than formatVersion are rejected.
			this.Version = br.ReadInt32();
			if (this.Version > LevelSerializeContext.formatVersion)
				throw new Exception("Tried to load Level with a version that is too new");
		}

		public int Version { get; private set; }

		/// <summary>
		/// Set by the levels package so mask data inside level animation sets resolves to the masks
		/// package. Null reads mask data inline.
		/// </summary>
		public ICustomMaskDataReader CustomMaskDataReader { get; set; }

		/// <summary>
		/// Skips the navigation distance table, for tools that never path-find.
		/// </summary>
		public bool FastReadHack { get; set; }

		/// <summary>
		/// Regions (teleporters included) take their index from here in reading order, so after
		/// reading it is the number of regions.
		/// </summary>
		public int nextRegionIndex;

		public AnimationSet ReadAnimationSet()
		{
			var context = new AnimationDeserializeContext(br, imageBundle, graphicsDevice);
			context.customMaskDataReader = CustomMaskDataReader;
			return new AnimationSet(context);
		}
	}
}
