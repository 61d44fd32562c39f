using System;
using System.Collections.Generic;
using System.IO;

namespace IXNOLIX.Engine.AssetManagement
{
	/// <summary>
	/// Assets by name: inserted while the packages load, read-only after Lock. A name that was not
	/// inserted is read from its file under the root directory, when there is one.
	/// </summary>
	public class AssetManager : IAssetProvider
	{
		readonly IServiceProvider services;
		readonly string rootDirectory;
		readonly Dictionary<string, object> assets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		bool locked;

		public AssetManager(IServiceProvider services, string rootDirectory)
		{
			this.services = services;
			this.rootDirectory = rootDirectory;
		}

		public void Insert(string name, object asset)
		{
			if (locked)
				throw new InvalidOperationException("AssetManager is locked");
			assets[name] = asset;
		}

		public void Lock()
		{
			locked = true;
		}

		/// <summary>An asset that was neither inserted nor found under the root directory answers null.</summary>
		public T Load<T>(string assetPath) where T : class
		{
			object asset;
			if (!assets.TryGetValue(assetPath, out asset) && rootDirectory != null)
			{
				string fullPath = Path.Combine(rootDirectory, assetPath.Replace('\\', Path.DirectorySeparatorChar) + AssetReader.Extension<T>());
				if (File.Exists(fullPath))
					asset = AssetReader.Read<T>(this, services, fullPath);
			}
			return asset as T;
		}
	}
}
