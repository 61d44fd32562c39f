// Stand-in for the Pixel3D engine's Animation: a list of timed frames.

using System.Collections.Generic;
using System.IO;
using Pixel3D.Animations.Serialization;

namespace Pixel3D.Animations
{
    public class Animation
    {
        /// <summary>What a missing name or TagSet answers: one empty frame of one tick, looped.</summary>
        public static readonly Animation Blank = new Animation();

        public string friendlyName;
        public bool isLooped;
        public string cue;
        public bool preventDropMotion;
        public readonly List<AnimationFrame> Frames = new List<AnimationFrame>();
        public Bounds cachedBounds;

        public Animation()
        {
            isLooped = true;
            Frames.Add(new AnimationFrame());
        }

        /// <summary>
        /// The package layout: friendlyName, cue (nullable strings), isLooped, preventDropMotion
        /// (Boolean), then an Int32 count of frames, each an AnimationFrame.
        /// </summary>
        public Animation(AnimationDeserializeContext context)
        {
            BinaryReader br = context.br;
            friendlyName = br.ReadNullableString();
            cue = br.ReadNullableString();
            isLooped = br.ReadBoolean();
            preventDropMotion = br.ReadBoolean();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Frames.Add(new AnimationFrame(context));
            }
            if (Frames.Count == 0)
            {
                Frames.Add(new AnimationFrame());
            }
            RecalculateCachedBounds();
        }

        public void Serialize(AnimationSerializeContext context)
        {
            BinaryWriter bw = context.bw;
            bw.WriteNullableString(friendlyName);
            bw.WriteNullableString(cue);
            bw.Write(isLooped);
            bw.Write(preventDropMotion);
            bw.Write(Frames.Count);
            foreach (AnimationFrame frame in Frames)
            {
                frame.Serialize(context);
            }
        }

        public int FrameCount
        {
            get { return Frames.Count; }
        }

        /// <summary>With no art, the bounds are the union of the frames' masks.</summary>
        public void RecalculateCachedBounds()
        {
            Bounds bounds = new Bounds();
            bool first = true;
            foreach (AnimationFrame frame in Frames)
            {
                foreach (Mask mask in frame.masks.Values)
                {
                    if (!mask.maskData.Valid)
                    {
                        continue;
                    }
                    Bounds maskBounds = new Bounds(mask.maskData.Bounds);
                    bounds = first ? maskBounds : bounds.Combine(maskBounds);
                    first = false;
                }
            }
            cachedBounds = bounds;
        }

        public Bounds GetBoundsInWorld(Position position, bool facingLeft)
        {
            return cachedBounds.MaybeFlipX(facingLeft) + position.ToWorldZero;
        }
    }
}
