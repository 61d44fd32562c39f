// Stand-in for the Pixel3D engine's ImageBundleManager and ImageBundle: the sprite sheets of each asset (none are shipped).

using System.Collections.Generic;

namespace Pixel3D.Animations
{
    public class ImageBundle
    {
    }

    public class ImageBundleManager
    {
        readonly Dictionary<string, ImageBundle> bundles = new Dictionary<string, ImageBundle>();

        /// <summary>The bundle for an asset; an empty one is made for a name not seen before.</summary>
        public ImageBundle GetBundle(string name)
        {
            ImageBundle bundle;
            if (!bundles.TryGetValue(name, out bundle))
            {
                bundles[name] = bundle = new ImageBundle();
            }
            return bundle;
        }
    }
}
