// Stand-in for the Pixel3D engine's WorldPhysics: the level heightmap and the static heightmaps placed in it.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;

namespace Pixel3D
{
    /// <summary>
    /// Heights come from the level's heightmap, or flat ground at zero where the level has none,
    /// and from every static heightmap. Reset empties it for the next frame.
    /// </summary>
    public class WorldPhysics
    {
        public Heightmap levelHeightmap;
        protected readonly List<object> staticOwners = new List<object>();
        protected readonly List<HeightmapView> staticViews = new List<HeightmapView>();

        public void Reset()
        {
            levelHeightmap = null;
            staticOwners.Clear();
            staticViews.Clear();
        }

        public void SetLevel(AnimationSet levelAnimation)
        {
            levelHeightmap = levelAnimation == null ? null : levelAnimation.Heightmap;
        }

        public void AddStatic(object owner, HeightmapView view)
        {
            staticOwners.Add(owner);
            staticViews.Add(view);
        }

        Rectangle LevelBounds
        {
            get { return levelHeightmap == null ? Rectangle.Empty : levelHeightmap.Bounds; }
        }

        public int StartX
        {
            get { return LevelBounds.Left; }
        }

        public int EndX
        {
            get { return LevelBounds.Right; }
        }

        public int StartZ
        {
            get { return LevelBounds.Top; }
        }

        public int EndZ
        {
            get { return LevelBounds.Bottom; }
        }

        public int GetLevelHeightAt(int x, int z)
        {
            return levelHeightmap == null ? 0 : levelHeightmap.GetHeightAt(x, z);
        }

        /// <summary>
        /// The highest ground at (x, z) whose top is not above max: the level ground, or a static
        /// heightmap other than ignoredPhysicsObject's. Ground above max (a wall, seen from below) is
        /// skipped.
        /// </summary>
        public int GetGroundHeightAt(int x, int z, int min = int.MaxValue, int max = int.MaxValue, object ignoredPhysicsObject = null, bool staticOnly = false)
        {
            int best = GetLevelHeightAt(x, z);
            for (int i = 0; i < staticViews.Count; i++)
            {
                if (ignoredPhysicsObject != null && ReferenceEquals(staticOwners[i], ignoredPhysicsObject))
                {
                    continue;
                }
                int height = staticViews[i].GetHeightAt(x, z);
                if (height > best && height <= max)
                {
                    best = height;
                }
            }
            return best;
        }

        /// <summary>The highest ground under any column from startX to endX (exclusive).</summary>
        public int GetGroundHeightInXRange(int startX, int endX, int z, int min = int.MaxValue, int max = int.MaxValue, object ignoredPhysicsObject = null, bool staticOnly = false)
        {
            int best = int.MinValue;
            for (int x = startX; x < endX; x++)
            {
                best = Math.Max(best, GetGroundHeightAt(x, z, min, max, ignoredPhysicsObject, staticOnly));
            }
            return best == int.MinValue ? GetGroundHeightAt(startX, z, min, max, ignoredPhysicsObject, staticOnly) : best;
        }

        /// <summary>
        /// The lowest underside, at or above startY and below endY, of a static heightmap over the
        /// columns startX to endX; endY when nothing is in the way.
        /// </summary>
        public int GetCeilingHeightInXRange(int startX, int endX, int z, int startY, int endY, object ignoredPhysicsObject = null, bool staticOnly = false)
        {
            int ceiling = endY;
            for (int i = 0; i < staticViews.Count; i++)
            {
                HeightmapView view = staticViews[i];
                int bottom = view.position.Y;
                if ((ignoredPhysicsObject != null && ReferenceEquals(staticOwners[i], ignoredPhysicsObject)) || bottom < startY || bottom >= endY || bottom >= ceiling)
                {
                    continue;
                }
                for (int x = startX; x < endX; x++)
                {
                    if (view.GetHeightAt(x, z) > bottom)
                    {
                        ceiling = bottom;
                        break;
                    }
                }
            }
            return ceiling;
        }
    }
}
