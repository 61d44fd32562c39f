// Stand-in for the Pixel3D engine's AnimationSet: a character's or object's named animations and physics box.

using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations.Serialization;

namespace Pixel3D.Animations
{
    public class AnimationSet
    {
        public string friendlyName;
        /// <summary>The name of the game class that acts this set out.</summary>
        public string behaviour;
        public string cue;

        public int physicsStartX;
        public int physicsEndX;
        public int physicsStartZ;
        public int physicsEndZ;
        public int physicsHeight;

        public Heightmap Heightmap;
        public List<ShadowLayer> shadowLayers;
        public Bounds cachedShadowBounds;

        public readonly TagLookup<Animation> animations = new TagLookup<Animation>();

        public AnimationSet()
        {
        }

        /// <summary>
        /// The package layout: friendlyName, behaviour, cue (strings), physicsStartX, physicsEndX,
        /// physicsStartZ, physicsEndZ, physicsHeight (Int32), then an Int32 count of animations,
        /// each a TagSet (Int32 count, then strings) followed by an Animation.
        /// </summary>
        public AnimationSet(AnimationDeserializeContext context)
        {
            BinaryReader br = context.br;
            friendlyName = br.ReadString();
            behaviour = br.ReadString();
            cue = br.ReadString();
            physicsStartX = br.ReadInt32();
            physicsEndX = br.ReadInt32();
            physicsStartZ = br.ReadInt32();
            physicsEndZ = br.ReadInt32();
            physicsHeight = br.ReadInt32();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                TagSet tags = context.ReadTagSet();
                animations.Add(tags, new Animation(context));
            }
        }

        public static AnimationSet ReadFromFile(string path, GraphicsDevice graphicsDevice)
        {
            using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
            {
                return new AnimationSet(new AnimationDeserializeContext(br, null, graphicsDevice));
            }
        }

        /// <summary>The animation under the empty TagSet, or a blank one when there is none.</summary>
        public Animation DefaultAnimation
        {
            get { return this[TagSet.Empty]; }
        }

        /// <summary>The best match for tags; a blank one-frame animation when nothing matches.</summary>
        public Animation this[TagSet tags]
        {
            get
            {
                Animation animation;
                return animations.TryGetBestValue(tags, out animation) ? animation : Animation.Blank;
            }
        }

        /// <summary>Recomputes the animations' cached bounds after their frames changed.</summary>
        public void RegenerateDepthBounds()
        {
            foreach (Animation animation in animations.Values)
            {
                animation.RecalculateCachedBounds();
            }
        }
    }
}
