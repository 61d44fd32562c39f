// Stand-in for the Pixel3D engine's AssetManager: assets by name, inserted while loading and read-only after Lock.

using System;
using System.Collections.Generic;

namespace Pixel3D.Animations
{
    public class AssetManager
    {
        public readonly IServiceProvider services;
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
            {
                throw new InvalidOperationException("AssetManager is locked");
            }
            assets[name] = asset;
        }

        public void Lock()
        {
            locked = true;
        }

        /// <summary>An asset not inserted answers null.</summary>
        public T Load<T>(string name) where T : class
        {
            object asset;
            assets.TryGetValue(name, out asset);
            return asset as T;
        }
    }
}
