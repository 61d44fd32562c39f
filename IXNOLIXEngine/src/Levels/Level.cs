using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Common.Collections;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AssetManagement;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// One level as authored: its own animation set (art, walkable heightmap and ceiling), shims,
	/// placed things, teleporters, named regions, positions and paths, player spawns, free-form
	/// properties, and the navigation data generated from its ground. The level behaviour named
	/// by behaviourName runs it.
	/// </summary>
	public class Level
	{
		public string friendlyName;
		public string behaviourName;

		/// <summary>
		/// Ground at height 0 is a pit here: falling to it hurts, and navigation avoids it.
		/// </summary>
		public bool isAPitLevel;

		/// <summary>
		/// The area the camera may show, in world-zero coordinates: Y points up and a position's Y
		/// there is its height plus its depth.
		/// </summary>
		public Rectangle cameraBounds;

		public AnimationSet levelAnimation;

		public readonly OrderedDictionary<string, string> properties = new OrderedDictionary<string, string>();

		/// <summary>
		/// Drawn in order. Shims before backgroundShimsEndIndex are background, shims from
		/// foregroundShimsStartIndex on are foreground, and -1 means that group is absent.
		/// </summary>
		public List<Shim> shims = new List<Shim>();
		public int backgroundShimsEndIndex = -1;
		public int foregroundShimsStartIndex = -1;

		/// <summary>
		/// Shims whose default animation has more than one frame, each with its own animationNumber.
		/// </summary>
		public int animatedShimCount;

		public List<Thing> things = new List<Thing>();
		public List<Teleporter> teleporters = new List<Teleporter>();
		public readonly MultiDictionary<string, Region> regions = new MultiDictionary<string, Region>();
		public readonly MultiDictionary<string, LevelPosition> positions = new MultiDictionary<string, LevelPosition>();
		public readonly OrderedDictionary<string, Path> paths = new OrderedDictionary<string, Path>();
		public readonly OrderedDictionary<string, List<Position>> playerSpawns = new OrderedDictionary<string, List<Position>>();

		public LevelNavigation navigation;

		public Level()
		{
		}

		public string EditorName { get { return friendlyName; } }

		public Heightmap Walkable { get { return levelAnimation.Heightmap; } }

		public Heightmap Ceiling { get { return levelAnimation.Ceiling; } }

		/// <summary>
		/// The highest height still inside the camera bounds, at the front of the walkable area
		/// where the most height fits under the top edge.
		/// </summary>
		public int MaxVisibleHeight
		{
			get { return cameraBounds.Y + cameraBounds.Height - Walkable.StartZ; }
		}

		public bool IsDefinedAsAnArena { get { return properties.GetBoolean(Symbols.Arena); } }

		/// <summary>
		/// Teleporters and regions share one index space.
		/// </summary>
		public int RegionCount { get { return teleporters.Count + regions.Values.Count(); } }

		/// <summary>
		/// An unknown or null spawn name falls back to the default spawn. Returns null when that is
		/// missing too.
		/// </summary>
		public List<Position> GetPlayerSpawns(string targetSpawn)
		{
			List<Position> spawns;
			if (targetSpawn != null && playerSpawns.TryGetValue(targetSpawn, out spawns))
				return spawns;
			playerSpawns.TryGetValue(Symbols.DefaultSpawn, out spawns);
			return spawns;
		}

		/// <summary>
		/// The first teleporter leading to targetLevel, or null.
		/// </summary>
		public Teleporter GetTeleporterByTargetLevel(string targetLevel)
		{
			foreach (Teleporter teleporter in teleporters)
			{
				if (teleporter.TargetLevel == targetLevel)
					return teleporter;
			}
			return null;
		}

		/// <summary>
		/// Reads one level file outside the levels package, with no image bundle and inline masks.
		/// </summary>
		public static Level ReadFromFile(string path, IAssetProvider assetProvider, GraphicsDevice graphicsDevice)
		{
			using (var br = new BinaryReader(File.OpenRead(path)))
			{
				return new Level(new LevelDeserializeContext(br, null, assetProvider, graphicsDevice));
			}
		}

		/// <summary>
		/// The write order must match Level(LevelDeserializeContext). Teleporters come before the
		/// regions and the navigation comes last, because reading numbers the regions in order and
		/// older navigation data sizes its targets by that count.
		/// </summary>
		public void Serialize(LevelSerializeContext context)
		{
			context.bw.Write(friendlyName ?? string.Empty);
			context.bw.Write(behaviourName ?? string.Empty);
			context.bw.Write(isAPitLevel);
			context.bw.Write(cameraBounds.X);
			context.bw.Write(cameraBounds.Y);
			context.bw.Write(cameraBounds.Width);
			context.bw.Write(cameraBounds.Height);
			LevelProperties.Write(context, properties);

			context.WriteAnimationSet(levelAnimation);

			context.bw.Write(shims.Count);
			foreach (Shim shim in shims)
				shim.Serialize(context);
			context.bw.Write(backgroundShimsEndIndex);
			context.bw.Write(foregroundShimsStartIndex);

			context.bw.Write(things.Count);
			foreach (Thing thing in things)
				thing.Serialize(context);

			context.bw.Write(teleporters.Count);
			foreach (Teleporter teleporter in teleporters)
				teleporter.Serialize(context);

			context.bw.Write(regions.Count);
			foreach (IGrouping<string, Region> group in regions)
			{
				context.bw.Write(group.Key);
				context.bw.Write(regions[group.Key].Count);
				foreach (Region region in group)
					region.Serialize(context);
			}

			context.bw.Write(positions.Count);
			foreach (IGrouping<string, LevelPosition> group in positions)
			{
				context.bw.Write(group.Key);
				context.bw.Write(positions[group.Key].Count);
				foreach (LevelPosition position in group)
					position.Serialize(context);
			}

			context.bw.Write(paths.Count);
			foreach (var path in paths)
			{
				context.bw.Write(path.Key);
				path.Value.Serialize(context);
			}

			context.bw.Write(playerSpawns.Count);
			foreach (var spawn in playerSpawns)
			{
				context.bw.Write(spawn.Key);
				context.bw.Write(spawn.Value.Count);
				foreach (Position position in spawn.Value)
					context.bw.Write(position);
			}

			context.bw.Write(navigation != null);
			if (navigation != null)
				navigation.Serialize(context);
		}

		/// <summary>
		/// A level saved without navigation has it generated from its ground here.
		/// </summary>
		public Level(LevelDeserializeContext context)
		{
			friendlyName = context.br.ReadString();
			behaviourName = context.br.ReadString();
			isAPitLevel = context.br.ReadBoolean();
			cameraBounds = new Rectangle(context.br.ReadInt32(), context.br.ReadInt32(), context.br.ReadInt32(), context.br.ReadInt32());
			LevelProperties.Read(context, properties);

			levelAnimation = context.ReadAnimationSet();

			int count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Shim shim = new Shim(context);
				shim.animationNumber = shim.AnimationSet.DefaultAnimation.FrameCount > 1 ? animatedShimCount++ : -1;
				shims.Add(shim);
			}
			backgroundShimsEndIndex = context.br.ReadInt32();
			foregroundShimsStartIndex = context.br.ReadInt32();

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
				things.Add(new Thing(context));

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
				teleporters.Add(new Teleporter(context));

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = context.br.ReadString();
				int regionCount = context.br.ReadInt32();
				for (int j = 0; j < regionCount; j++)
					regions.Add(key, new Region(context));
			}

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = context.br.ReadString();
				int positionCount = context.br.ReadInt32();
				for (int j = 0; j < positionCount; j++)
					positions.Add(key, new LevelPosition(context));
			}

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
				paths.Add(context.br.ReadString(), new Path(context));

			count = context.br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = context.br.ReadString();
				int spawnCount = context.br.ReadInt32();
				var spawns = new List<Position>(spawnCount);
				for (int j = 0; j < spawnCount; j++)
					spawns.Add(context.br.ReadPosition());
				playerSpawns.Add(key, spawns);
			}

			navigation = context.br.ReadBoolean() ? new LevelNavigation(context) : new LevelNavigation(this);
		}
	}
}
