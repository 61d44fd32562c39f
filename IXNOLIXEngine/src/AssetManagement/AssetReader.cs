/*
 * Maps the three known asset types to file extensions and loads an asset of a given type from a
 * file path. Read compares typeof(T) with each known type in turn. For animation sets and levels
 * it first gets the graphics device from the service provider, and levels also receive the asset
 * provider. Any other type throws InvalidOperationException, as Extension does.
 */
using System;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework.Graphics;

namespace IXNOLIX.Engine.AssetManagement
{
	public static class AssetReader
	{
		public static string Extension(Type type)
		{
			if (type == typeof(AnimationSet))
				return ".as";

			if (type == typeof(Level))
				return ".lvl";
			
			if (type == typeof(Cue))
				return ".cue";
				
			throw new InvalidOperationException("Unknown asset type");
		}

		public static string Extension<T>()
		{
			return Extension(typeof(T));
		}

		public static T Read<T>(IAssetProvider assetProvider, IServiceProvider services, string fullPath)
			where T : class
		{
			if (typeof(T) == typeof(AnimationSet))
			{
				GraphicsDevice graphicsDevice = ((IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
				// The cast goes through object because C# will not convert a concrete class
				// straight to an unconstrained type parameter T.
				return (T)(object)AnimationSet.ReadFromFile(fullPath, graphicsDevice);
			}

			if (typeof(T) == typeof(Level))
			{
				GraphicsDevice graphicsDevice = ((IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
				return (T)(object)Level.ReadFromFile(fullPath, assetProvider, graphicsDevice);
			}

			if (typeof(T) == typeof(Cue))
			{
				return (T)(object)Cue.ReadFromFile(fullPath);
			}

			throw new InvalidOperationException("Unknown asset type");
		}
	}
}
