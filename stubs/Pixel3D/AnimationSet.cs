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
        /// <summary>The undersides of what hangs overhead, as heights; null when nothing does.</summary>
        public Heightmap Ceiling;
        public List<ShadowLayer> shadowLayers;
        public Bounds cachedShadowBounds;

        public readonly TagLookup<Animation> animations = new TagLookup<Animation>();

        public AnimationSet()
        {
        }

        /// <summary>
        /// The package layout: friendlyName, behaviour, cue (nullable strings: a Boolean "present",
        /// then the string), physicsStartX, physicsEndX, physicsStartZ, physicsEndZ, physicsHeight
        /// (Int32), Heightmap and Ceiling (each a Boolean "present", then the heightmap), the shadow
        /// layers (a Boolean "present", then an Int32 count of start heights as Int32; their sprites
        /// are blank), then an Int32 count of animations, each a TagSet (Int32 count, then strings)
        /// followed by an Animation.
        /// </summary>
        public AnimationSet(AnimationDeserializeContext context)
        {
            BinaryReader br = context.br;
            friendlyName = br.ReadNullableString();
            behaviour = br.ReadNullableString();
            cue = br.ReadNullableString();
            physicsStartX = br.ReadInt32();
            physicsEndX = br.ReadInt32();
            physicsStartZ = br.ReadInt32();
            physicsEndZ = br.ReadInt32();
            physicsHeight = br.ReadInt32();
            Heightmap = context.ReadNullableHeightmap();
            Ceiling = context.ReadNullableHeightmap();
            if (br.ReadBoolean())
            {
                shadowLayers = new List<ShadowLayer>();
                for (int i = br.ReadInt32(); i > 0; i--)
                {
                    shadowLayers.Add(new ShadowLayer(br.ReadInt32(), new SpriteRef()));
                }
            }
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                TagSet tags = context.ReadTagSet();
                animations.Add(tags, new Animation(context));
            }
        }

        /// <summary>Writes what the deserializing constructor reads.</summary>
        public void Serialize(AnimationSerializeContext context)
        {
            BinaryWriter bw = context.bw;
            bw.WriteNullableString(friendlyName);
            bw.WriteNullableString(behaviour);
            bw.WriteNullableString(cue);
            bw.Write(physicsStartX);
            bw.Write(physicsEndX);
            bw.Write(physicsStartZ);
            bw.Write(physicsEndZ);
            bw.Write(physicsHeight);
            context.WriteNullableHeightmap(Heightmap);
            context.WriteNullableHeightmap(Ceiling);
            bw.Write(shadowLayers != null);
            if (shadowLayers != null)
            {
                bw.Write(shadowLayers.Count);
                foreach (ShadowLayer layer in shadowLayers)
                {
                    bw.Write(layer.startHeight);
                }
            }
            bw.Write(animations.Count);
            foreach (KeyValuePair<TagSet, Animation> entry in animations)
            {
                context.WriteTagSet(entry.Key);
                entry.Value.Serialize(context);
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
