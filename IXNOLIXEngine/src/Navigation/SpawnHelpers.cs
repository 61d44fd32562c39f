/*
 * Finds places to spawn actors in the current level. TryGetRandomSpawnPosition samples random
 * points, within a region's mask when one applies, and rejects points that are not navigable, that
 * fall in an avoid rectangle or that straddle missing ground on pit levels. GetSpawnHeight picks
 * the Y for a point according to a height preference. GetSpawnPositionFailSafe goes through random
 * sampling, a scan of sector centres, the same scan without the region, and finally an exhaustive
 * scan that always returns a position. Throughout, a height of 10000 or more means no usable
 * ground.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using YamlDotNet.Serialization;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Navigation
{
    public static class SpawnHelpers
    {
        /// <summary>
        /// True as soon as one region's mask has both width and height above zero; an empty list
        /// gives false.
        /// </summary>
        static bool ValidateSpawnRegions(List<Region> spawnRegions)
        {
            for (int i = 0; i < spawnRegions.Count; i++)
            {
                if (spawnRegions[i].mask.Width > 0 && spawnRegions[i].mask.Height > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds physics info from the animation set when one is given, otherwise uses the shared
        /// Pathfinding.commonCPI, then passes it by ref to the main overload.
        /// </summary>
        public static bool TryGetRandomSpawnPosition(UpdateContext updateContext, out Position position, PreferSpawnHeight preferSpawnHeight = PreferSpawnHeight.Low, string spawnRegionSymbol = null, Rectangle? avoidRectangle = null, AnimationSet animationSet = null, bool staticOnly = false)
        {
            CharacterPhysicsInfo cpi = animationSet != null ?
                new CharacterPhysicsInfo(animationSet) :
                Pathfinding.commonCPI;
            return TryGetRandomSpawnPosition(updateContext, out position, ref cpi, preferSpawnHeight, spawnRegionSymbol, avoidRectangle, staticOnly);
        }

        public static bool TryGetRandomSpawnPosition(UpdateContext updateContext, out Position position, ref CharacterPhysicsInfo cpi, PreferSpawnHeight preferSpawnHeight = PreferSpawnHeight.Low, string spawnRegionSymbol = null, Rectangle? avoidRectangle = null, bool staticOnly = false)
        {
            Level level = updateContext.GameState.currentLevel;
            LevelNavigation navigation = level.navigation;

            Rectangle levelBounds = navigation.sectorMap.Bounds;
            // An empty sector map leaves nowhere to sample, so the call fails at once with
            // Position.Zero.
            if (levelBounds.IsEmpty)
            {
                position = Position.Zero;
                return false;
            }

            //	Default to a valid spawn region if any exists in the stage:
            if (spawnRegionSymbol == null)
            {
                // Applies only when the caller named no region: a level that defines SpawnRegion
                // entries limits sampling to them, and otherwise the whole sector map is used.
                if (level.regions.ContainsKey(Symbols.SpawnRegion))
                {
                    spawnRegionSymbol = Symbols.SpawnRegion;
                }
            }

            List<Region> spawnRegions = null;
            if (spawnRegionSymbol != null)
            {
                // A named region that is missing or empty fails the whole call instead of falling
                // back to the whole level.
                if (!level.regions.TryGetValue(spawnRegionSymbol, out spawnRegions) || spawnRegions.Count == 0)
                {
                    position = Position.Zero;
                    return false;
                }
            }

            int failures = 0;
            // A fixed budget of 60 attempts. Every rejected sample uses one up, so the call can
            // fail even on a level that has valid spots.
            for (int i = 0; i < 60; i++)
            {
                int x, z;
                if (spawnRegions != null)
                {
                    // Each attempt picks a region at random, then a point inside the overlap of
                    // that region's mask bounds and the sector map bounds. The mask test then
                    // rejects points that are inside the bounding box but outside the region's
                    // shape.
                    Region spawnRegion = spawnRegions[updateContext.random.Next(spawnRegions.Count)];
                    Rectangle bounds = Rectangle.Intersect(spawnRegion.mask.Bounds, navigation.sectorMap.Bounds);
                    if (bounds.IsEmpty)
                        continue;
                    x = updateContext.random.Next(bounds.Left, bounds.Right);
                    z = updateContext.random.Next(bounds.WorldBottom(), bounds.WorldTop());
                    if (!spawnRegion.mask[x, z])
                        continue;
                }
                else
                {
                    Rectangle bounds = navigation.sectorMap.Bounds;
                    x = updateContext.random.Next(bounds.Left, bounds.Right);
                    z = updateContext.random.Next(bounds.WorldBottom(), bounds.WorldTop());
                }

                //	mustn't be in the ultra-avoidance zone:
                if (avoidRectangle.HasValue)
                {
                    // Points inside the avoid rectangle are retried. On the 20th such rejection
                    // the rectangle is dropped for the remaining attempts, so avoidance is a
                    // preference, not a hard rule. The attempt that drops it is still skipped.
                    if (avoidRectangle.Value.Contains(x, z))
                    {
                        if (++failures < 20)
                            continue;
                        avoidRectangle = null;
                        continue;
                    }
                }

                //	mustn't be a MUST_AVOID area:
                byte sectorFlags = navigation.sectorMap[x, z];
                // A zero cell is not navigable. Only non-zero cells go on to the ground checks; a
                // zero cell simply uses up an attempt.
                if (sectorFlags != 0)
                {
                    // On pit levels every Walkable cell across the character's width at this z
                    // must be non-zero. For example, with startX -5 and endX 5 at x 100, cells 95
                    // through 104 are checked.
                    if (level.isAPitLevel)
                    {
                        int startX = x + cpi.startX;
                        int endX = x + cpi.endX;
                        bool groundOK = true;
                        for (int i2 = startX; i2 < endX; i2++)
                        {
                            bool groundTileOK = level.Walkable[i2, z] != 0;
                            if (groundTileOK == false)
                            {
                                groundOK = false;
                                break;
                            }
                        }
                        if (!groundOK)
                            continue;
                    }

                    int y = GetSpawnHeight(updateContext, x, z, ref cpi, preferSpawnHeight, staticOnly);
                    // A height of 10000 or more is refused on every level, and on pit levels a
                    // height of exactly 0 is refused too.
                    if ((!level.isAPitLevel || y != 0) && y < 10000)
                    {
                        position = new Position(x, y, z);
                        return true;
                    }
                }
            }

            position = Position.Zero;
            return false;
        }

        /// <summary>
        /// Low and any unlisted value give the lowest valid ground between 0 and 10000. High gives
        /// the topmost ground. RandomLowHigh picks one of those two at random. Sky and
        /// FlatGroundLevelOnly are described below. A result of 10000 or more tells callers there
        /// is no usable ground.
        /// </summary>
        public static int GetSpawnHeight(UpdateContext updateContext, int x, int z, ref CharacterPhysicsInfo cpi, PreferSpawnHeight preferSpawnHeight, bool staticOnly)
        {
            Level level = updateContext.GameState.currentLevel;

            switch (preferSpawnHeight)
            {
                default:
                case PreferSpawnHeight.Low:
                    break;
                case PreferSpawnHeight.High:
                    return CharacterPhysics.TopmostGroundHeight(ref cpi, updateContext.physics, x, z, staticOnly);
                case PreferSpawnHeight.RandomLowHigh:
                    if (!updateContext.random.NextBoolean())
                        return CharacterPhysics.TopmostGroundHeight(ref cpi, updateContext.physics, x, z, staticOnly);
                    break;
                case PreferSpawnHeight.Sky:
                {
                    int sky = level.MaxVisibleHeight;
                    // Takes the larger of the level's maximum visible height and the ground found
                    // when searching from that height, so the actor starts at the top of the view
                    // unless the ground there is higher.
                    return Math.Max(sky, CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, new Position(x, sky, z), staticOnly));
                }
                case PreferSpawnHeight.FlatGroundLevelOnly:
                {
                    int levelOnlyFlatGround = CharacterPhysics.LevelOnlyFlatGround(ref cpi, updateContext.physics, x, z);
                    int ground = CharacterPhysics.LowestValidGroundHeight(ref cpi, updateContext.physics, x, z, 0, 10000, staticOnly);
                    // The flat level ground is accepted only when it is also the lowest valid
                    // ground at this point. Otherwise 10000 is returned so callers reject the
                    // point.
                    if (ground == levelOnlyFlatGround)
                        return levelOnlyFlatGround;
                    return 10000;
                }
            }

            return CharacterPhysics.LowestValidGroundHeight(ref cpi, updateContext.physics, x, z, 0, 10000, staticOnly);
        }

        /// <summary>
        /// Chooses physics info like the other overload. Its spawnRegionSymbol parameter comes
        /// before preferSpawnHeight, the opposite order to TryGetRandomSpawnPosition, so positional
        /// arguments do not carry over between the two.
        /// </summary>
        public static Position GetSpawnPositionFailSafe(UpdateContext updateContext, string spawnRegionSymbol = null, PreferSpawnHeight preferSpawnHeight = PreferSpawnHeight.Low, Rectangle? avoidRectangle = null, AnimationSet animationSet = null, bool staticOnly = false)
        {
            CharacterPhysicsInfo cpi = animationSet != null ?
                new CharacterPhysicsInfo(animationSet) :
                Pathfinding.commonCPI;
            return GetSpawnPositionFailSafe(updateContext, ref cpi, spawnRegionSymbol, preferSpawnHeight, avoidRectangle, staticOnly);
        }

        /// <summary>
        /// Always returns a position. Each later stage runs only when the earlier ones found
        /// nothing, and the final exhaustive search cannot fail.
        /// </summary>
        public static Position GetSpawnPositionFailSafe(UpdateContext updateContext, ref CharacterPhysicsInfo cpi, string spawnRegionSymbol = null, PreferSpawnHeight preferSpawnHeight = PreferSpawnHeight.Low, Rectangle? avoidRectangle = null, bool staticOnly = false)
        {
            //	Try a random spawn point:
            Position position;
            if (TryGetRandomSpawnPosition(updateContext, out position, ref cpi, preferSpawnHeight, spawnRegionSymbol, avoidRectangle, staticOnly))
                return position;

            //	Default to a valid spawn region if any exists in the stage:
            Level level = updateContext.GameState.currentLevel;
            // Repeats the default-region choice that the random search makes internally, so the
            // sector scan keeps to the same region.
            if (spawnRegionSymbol == null)
            {
                if (level.regions.ContainsKey(Symbols.SpawnRegion))
                {
                    spawnRegionSymbol = Symbols.SpawnRegion;
                }
            }

            //	Check each navigation sector:
            if (GetSpawnPositionByNavigationSectors(updateContext, out position, ref cpi, spawnRegionSymbol, preferSpawnHeight, staticOnly))
                return position;

            //	Try for a spawn point anywhere, ignoring the region:
            if (spawnRegionSymbol != null)
            {
                // Runs only when a region was in effect, since without one the first scan has
                // already covered every sector.
                if (GetSpawnPositionByNavigationSectors(updateContext, out position, ref cpi, null, preferSpawnHeight, staticOnly))
                    return position;
            }

            //	Guarantee we'll find something somewhere:
            return GetSpawnPositionExhaustiveSearch(updateContext, ref cpi, preferSpawnHeight, staticOnly);
        }

        /// <summary>
        /// Visits each sector once, starting at a random index and wrapping; for example, with 5
        /// sectors and offset 3 the order is 3, 4, 0, 1, 2. It tests only one point per sector: the
        /// sector's centre, or the centre of its overlap with each region's mask bounds. It can
        /// therefore miss valid spots that the exhaustive search would find.
        /// </summary>
        static bool GetSpawnPositionByNavigationSectors(UpdateContext updateContext, out Position position, ref CharacterPhysicsInfo cpi, string spawnRegionSymbol, PreferSpawnHeight preferSpawnHeight = PreferSpawnHeight.Low, bool staticOnly = false)
        {
            Level level = updateContext.GameState.currentLevel;
            LevelNavigation navigation = level.navigation;

            List<Region> spawnRegions = null;
            if (spawnRegionSymbol != null)
            {
                if (!level.regions.TryGetValue(spawnRegionSymbol, out spawnRegions) || spawnRegions.Count == 0)
                {
                    position = Position.Zero;
                    return false;
                }
            }

            int randomOffset = updateContext.random.Next(navigation.sectorCount);
            for (int i = 0; i < navigation.sectorCount; i++)
            {
                int sectorIndex = (randomOffset + i) % navigation.sectorCount;
                NavRegion bounds = navigation.sectorBounds[sectorIndex];
                // Rectangle's Y axis holds Z here, so center.Y below is a Z coordinate.
                Rectangle sectorRect = new Rectangle(bounds.startX, bounds.startZ, bounds.endX - bounds.startX, bounds.endZ - bounds.startZ);

                if (spawnRegions != null)
                {
                    for (int r = 0; r < spawnRegions.Count; r++)
                    {
                        Region spawnRegion = spawnRegions[r];

                        Rectangle bounds2 = Rectangle.Intersect(sectorRect, spawnRegion.mask.Bounds);
                        if (bounds2.IsEmpty)
                            continue;

                        Point center = bounds2.Center;

                        // The centre can fall outside the navigable area, for example in an
                        // L-shaped sector or region. It is skipped if its sector map cell is zero
                        // or off the map, since GetOrDefault returns 0 there. Only the region's
                        // mask bounds are used, not its mask cells.
                        if (navigation.sectorMap.GetOrDefault(center.X, center.Y, 0) == 0)
                            continue;

                        int y = GetSpawnHeight(updateContext, center.X, center.Y, ref cpi, preferSpawnHeight, staticOnly);
                        if (level.isAPitLevel && y == 0)
                            continue;
                        // Same height rules as the random search: 10000 or more always fails, and
                        // 0 fails on pit levels.
                        if (y >= 10000)
                            continue;

                        position = new Position(center.X, y, center.Y);

                        //	We've found a spawn point:
                        return true;
                    }
                }
                else
                {

                    Point center = sectorRect.Center;

                    if (navigation.sectorMap.GetOrDefault(center.X, center.Y, 0) == 0)
                        continue;

                    int y = GetSpawnHeight(updateContext, center.X, center.Y, ref cpi, preferSpawnHeight, staticOnly);
                    if (level.isAPitLevel && y == 0)
                        continue;
                    if (y >= 10000)
                        continue;

                    position = new Position(center.X, y, center.Y);

                    //	We've found a spawn point:
                    return true;
                }
            }

            position = Position.Zero;
            return false;
        }

        /// <summary>
        /// Scans the sector map row by row from the lowest z and x and returns the first navigable
        /// cell whose height passes the usual rules. If no cell qualifies, it returns the fixed
        /// position (0, 180, 0) without any checks.
        /// </summary>
        static Position GetSpawnPositionExhaustiveSearch(UpdateContext updateContext, ref CharacterPhysicsInfo cpi, PreferSpawnHeight preferSpawnHeight, bool staticOnly)
        {
            Level level = updateContext.GameState.currentLevel;
            LevelNavigation navigation = level.navigation;

            Data2D<byte> sectorMap = navigation.sectorMap;
            for (int z = sectorMap.StartY; z < sectorMap.EndY; z++)
            {
                for (int x = sectorMap.StartX; x < sectorMap.EndX; x++)
                {
                    if (sectorMap[x, z] == 0)
                        continue;

                    int y = GetSpawnHeight(updateContext, x, z, ref cpi, preferSpawnHeight, staticOnly);
                    if (level.isAPitLevel && y == 0)
                        continue;
                    if (y >= 10000)
                        continue;

                    return new Position(x, y, z);
                }
            }

            return new Position(0, 180, 0);
        }

        /// <summary>
        /// Steps from around toward around plus the offset one cell at a time, moving X and Z
        /// together until each runs out; for example, offset (3, -1) steps (+1, -1), (+1, 0), (+1,
        /// 0). Stops before any step that would leave the navigable sector map.
        /// </summary>
        static Position GetOffsetSpawnPosition(UpdateContext updateContext, ref CharacterPhysicsInfo cpi, Position around, int offsetX, int offsetZ)
        {
            Level level = updateContext.GameState.currentLevel;
            LevelNavigation navigation = level.navigation;

            Data2D<byte> sectorMap = navigation.sectorMap;

            Position position = around;
            int absX = Math.Abs(offsetX);
            int absZ = Math.Abs(offsetZ);
            int stepX = Math.Sign(offsetX);
            int stepZ = Math.Sign(offsetZ);
            while (absX > 0 || absZ > 0)
            {
                int tryX = position.X;
                int tryZ = position.Z;

                if (absX > 0)
                {
                    tryX += stepX;
                    absX--;
                }
                if (absZ > 0)
                {
                    tryZ += stepZ;
                    absZ--;
                }

                if (sectorMap.GetOrDefault(tryX, tryZ, 0) == 0)
                    break;

                position.X = tryX;
                position.Z = tryZ;
            }

            // Drops Y to the ground found using static geometry only. If that result is 10000 or
            // more, the starting Y is kept.
            int y = CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, position, true);
            if (y < 10000)
                position.Y = y;

            return position;
        }
    }
}
