/*
 * Builds a level's navigation data and answers reachability and distance queries from it. The
 * level constructor runs generation once, in this order: a static physics world from heightmapped
 * shims and navigation things, then a sector map of walkable floor, then per-sector minimum
 * heights. Next come direct and jump edges grouped per sector and packed into one list with
 * per-sector ranges, an edge-to-sector distance table, and a ground target for each region.
 * Serialize and the LevelDeserializeContext constructor handle the same fields in the same order,
 * so a change to one must be mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Navigation;
using Serialization;

namespace IXNOLIX.Engine.Levels
{
    public class LevelNavigation
    {
        public int sectorCount;
        /// <summary>
        /// Sector id per (x, z) cell; GetOrDefault returns 0 off the map, and the queries treat
        /// sector 0 as unusable ground.
        /// </summary>
        public Data2D<byte> sectorMap;
        /// <summary>
        /// Bounding region per sector, stored as four ints each.
        /// </summary>
        public List<NavRegion> sectorBounds;
        /// <summary>
        /// Lowest ground height per sector, indexed by sector id; stored as bytes, so heights range
        /// from 0 to 255.
        /// </summary>
        public byte[] sectorMinHeight;

        public List<NavEdge> navEdges;
        /// <summary>
        /// sectorEdgeRanges[s] gives the start index and count of sector s's contiguous slice of
        /// navEdges.
        /// </summary>
        public List<EdgeRange> sectorEdgeRanges;

        /// <summary>
        /// Indexed [targetSector][edgeIndex]: the precomputed travel cost from taking that edge to
        /// reaching the target sector, with int.MaxValue meaning no route.
        /// </summary>
        public int[][] floydWarshallEdgeToSectorDistances;

        /// <summary>
        /// Ground target per region index, filled from teleporters and regions.
        /// </summary>
        public Position[] regionTargets;

        /// <summary>
        /// Only shims between the background end index and the foreground start index add ground,
        /// plus things flagged includeInNavigation, and only when they carry a heightmap.
        /// </summary>
        public static WorldPhysics SetupWorldPhyicsForNavigationGeneration(Level level)
        {
            var worldPhysics = new WorldPhysics();
            worldPhysics.SetLevel(level.levelAnimation);

            // An index of -1 or below means there is no background range, so the scan starts at 0,
            // and a missing foreground start runs the scan to the end. Example: background end 3
            // and foreground start 10 add shims 3 to 9.
            int backgroundShimsStartIndex = level.backgroundShimsEndIndex <= -1 ? 0 : level.backgroundShimsEndIndex;
            int foregroundShimsStartIndex = level.foregroundShimsStartIndex > -1 ? level.foregroundShimsStartIndex : level.shims.Count;
            for (int i = backgroundShimsStartIndex; i < foregroundShimsStartIndex; i++)
            {
                var shim = level.shims[i];
                if (shim.AnimationSet != null && shim.AnimationSet.Heightmap != null)
                    worldPhysics.AddStatic(shim, new HeightmapView(shim.AnimationSet.Heightmap, shim.Position, shim.FacingLeft));
            }
            foreach (Thing thing in level.things)
            {
                if (thing.includeInNavigation && thing.AnimationSet != null && thing.AnimationSet.Heightmap != null)
                    worldPhysics.AddStatic(thing, new HeightmapView(thing.AnimationSet.Heightmap, thing.Position, thing.FacingLeft));
            }

            return worldPhysics;
        }

        public LevelNavigation(Level level)
        {
            // Order matters: every later step reads sectorMap, edges must be packed before
            // distances are computed, and region targets sample this same world.
            var world = SetupWorldPhyicsForNavigationGeneration(level);

            Pathfinding.GenerateSectorMap(world, level.isAPitLevel, out sectorCount, out sectorMap, out sectorBounds);
            sectorMinHeight = Pathfinding.GenerateSectorMinHeights(world, sectorCount, sectorMap);

            var navEdgesBySector = Pathfinding.CreateNavEdgeGenerationStorage(sectorCount);
            MaskData climbMap = Pathfinding.GenerateClimbMap(level);
            // Direct edges use the climb map; jump point edges are then added to the same
            // per-sector storage before packing.
            Pathfinding.AddDirectNavEdges(world, sectorCount, sectorMap, climbMap, navEdgesBySector);
            Pathfinding.AddJumpPointEdges(level, world, sectorMap, navEdgesBySector);

            Pathfinding.PackNavEdges(navEdgesBySector, out navEdges, out sectorEdgeRanges);

            // Distances are first computed between edges, then reduced to edge-to-sector form for
            // lookup in GetEstimatedNavDistance.
            var floydWarshallDistances = Pathfinding.CalculateFloydWarshallDistances(sectorEdgeRanges, navEdges);
            floydWarshallEdgeToSectorDistances = Pathfinding.ConvertFloydWarshallDistancesToSectors(sectorCount, navEdges, floydWarshallDistances);

            SetupRegionAndTeleporterTargets(level, world);
        }

        /// <summary>
        /// Both custom serializer hooks throw InvalidOperationException whenever called; the data
        /// is written by Serialize(LevelSerializeContext) and read by the LevelDeserializeContext
        /// constructor.
        /// </summary>
        [CustomSerializer]
        public static void Serialize(Serialization.Context.SerializeContext context, BinaryWriter bw, LevelNavigation value)
        {
            throw new InvalidOperationException();
        }

        [CustomSerializer]
        public static void Deserialize(Serialization.Context.DeserializeContext context, BinaryReader br, LevelNavigation value)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Rejects cells in sector 0 and positions more than 10 below the sector's minimum ground
        /// height. Example: with a minimum of 20, Y = 10 passes and Y = 9 fails.
        /// </summary>
        public bool AcceptableNavigationTarget(Position position)
        {
            int x = position.X;
            int z = position.Z;
            int sector = this.sectorMap.GetOrDefault(x, z, (byte)0);
            if(sector == 0)
                return false;

            if (position.Y < this.sectorMinHeight[sector] - 10)
                return false;

            return true;
        }

        /// <summary>
        /// Off-map cells read as sector 0 and return sectorMinHeight[0].
        /// </summary>
        public int SectorMinimumHeightForPosition(int x, int z)
        {
            int sector = this.sectorMap.GetOrDefault(x, z, (byte)0);
            return this.sectorMinHeight[sector];
        }

        /// <summary>
        /// Estimates the leg from a point to the edge it leaves its sector by. The first edge found
        /// that leads straight into endSector wins at once. Otherwise it picks the edge whose
        /// region is weighted-closest to the target point and returns the start point's distance to
        /// that edge. With no edges it returns 0.
        /// </summary>
        private int GetEstimateNavDistanceOutOfSectorTowardsTarget(int fromX, int fromZ, int toX, int toZ, EdgeRange startSectorEdgeRange, int endSector)
        {
            int closestDistance = int.MaxValue;
            int distanceToBestNextStep = 0;
            for (int i = 0; i < startSectorEdgeRange.count; i++)
            {
                int edgeIndex = startSectorEdgeRange.index + i;
                if (this.navEdges[edgeIndex].nextSector == endSector)
                {
                    // There's a direct connection between to and from, so just return that distance
                    return NavRegion.GetWeightedDistance(fromX, fromZ, this.navEdges[edgeIndex].region, Pathfinding.DefaultSpeedX, Pathfinding.DefaultSpeedZ);
                }

                // Only closeness to the target decides which edge is chosen; the start-side
                // distance is measured only when a new best is found.
                int distanceToTarget = NavRegion.GetWeightedDistance(toX, toZ, this.navEdges[edgeIndex].region, Pathfinding.DefaultSpeedX, Pathfinding.DefaultSpeedZ);
                if (distanceToTarget < closestDistance)
                {
                    closestDistance = distanceToTarget;
                    distanceToBestNextStep = NavRegion.GetWeightedDistance(fromX, fromZ, this.navEdges[edgeIndex].region, Pathfinding.DefaultSpeedX, Pathfinding.DefaultSpeedZ);
                }
            }

            return distanceToBestNextStep;
        }

        /// <summary>
        /// Sums three parts: the cheapest precomputed route from any edge of the start sector to
        /// the target sector, the leg out of the start sector, and the leg into the target sector
        /// measured back from the target. Example: table minimum 120, leg out 15 and leg in 30 give
        /// 165.
        /// </summary>
        public int GetEstimatedNavDistance(Position from, Position to)
        {
            byte fromSector = this.sectorMap.GetOrDefault(from.X, from.Z, (byte)0);
            byte toSector = this.sectorMap.GetOrDefault(to.X, to.Z, (byte)0);

            // Two positions in the same sector, including both in sector 0, get the straight
            // weighted distance with no sector routing.
            if (fromSector == toSector || this.sectorMap.Height <= 2) // at least two rows that are used for Z-force clamping
                return NavRegion.GetWeightedDistance(from.X, from.Z, to.X, to.Z, Pathfinding.DefaultSpeedX, Pathfinding.DefaultSpeedZ);

            // If either position is in an unused area, return unreachable
            if (fromSector == 0 || toSector == 0)
                return int.MaxValue;

            int bestDistanceBetweenSectors = int.MaxValue;

            EdgeRange fromSectorEdgeRange = this.sectorEdgeRanges[fromSector];
            for (int i = 0; i < fromSectorEdgeRange.count; i++)
            {
                int edgeIndex = fromSectorEdgeRange.index + i;
                // Only the start sector's own edges are tried; the table already holds the rest of
                // the route.
                int distance = this.floydWarshallEdgeToSectorDistances[toSector][edgeIndex];
                if (distance < bestDistanceBetweenSectors)
                {
                    bestDistanceBetweenSectors = distance;
                }
            }

            if (bestDistanceBetweenSectors == int.MaxValue)
                return int.MaxValue; // They're not connected

            int distanceToStart = GetEstimateNavDistanceOutOfSectorTowardsTarget(from.X, from.Z, to.X, to.Z, fromSectorEdgeRange, toSector);
            // An int.MaxValue leg counts as zero, so it cannot overflow the sum.
            if (distanceToStart == int.MaxValue)
                distanceToStart = 0;

            // Arguments are swapped so the edge is chosen from the target sector's side, looking
            // back towards the start sector.
            int distanceToEnd = GetEstimateNavDistanceOutOfSectorTowardsTarget(to.X, to.Z, from.X, from.Z, this.sectorEdgeRanges[toSector], fromSector);
            if (distanceToEnd == int.MaxValue)
                distanceToEnd = 0;

            return bestDistanceBetweenSectors + distanceToStart + distanceToEnd;
        }

        private void SetupRegionAndTeleporterTargets(Level level, WorldPhysics world)
        {
            // Sized by RegionCount and indexed by each region's regionIndex; teleporters are
            // filled first and are passed in as regions.
            this.regionTargets = new Position[level.RegionCount];

            foreach (Teleporter teleporter in level.teleporters)
            {
                this.regionTargets[teleporter.regionIndex] = CalculateRegionTarget(teleporter, world);
            }

            // Regions arrive grouped under a string key; each member writes its own slot.
            foreach (IGrouping<string, Region> layerRegions in level.regions)
            {
                foreach (Region region in layerRegions)
                {
                    this.regionTargets[region.regionIndex] = CalculateRegionTarget(region, world);
                }
            }
        }

        /// <summary>
        /// Picks a ground point for a region. It takes the overlap centre if that lies in the mask
        /// with ground in [startY, endY). Otherwise it takes the nearest mask cell with such
        /// ground, then recentres X along that cell's row.
        /// </summary>
        private Position CalculateRegionTarget(Region region, WorldPhysics world)
        {
            Rectangle levelBounds = world.levelHeightmap.Bounds;
            Rectangle regionBounds = region.mask.Bounds;

            // The scan is limited to the part of the region over the level heightmap; with no
            // overlap, the full region bounds are used instead.
            Rectangle overlapBounds = Rectangle.Intersect(levelBounds, regionBounds);
            if (overlapBounds.Width <= 0 || overlapBounds.Height <= 0)
            {
                // The region is entirely off level. Edge case left in for legacy reasons.
                overlapBounds = regionBounds;
            }

            Point centerPoint = overlapBounds.Center;
            Position target;
            // Ground is searched only within the region's vertical range, startY to endY.
            int centerHeight = CharacterPhysics.LowestValidGroundHeight(ref Pathfinding.commonCPI, world, centerPoint.X, centerPoint.Y, region.startY, region.endY);
            target.X = centerPoint.X;
            target.Y = centerHeight;
            target.Z = centerPoint.Y;

            if (region.mask.GetOrDefault(centerPoint.X, centerPoint.Y, false) && centerHeight >= region.startY && centerHeight < region.endY)
                return target;

            // If no mask cell has valid ground, the target keeps the centre point and its
            // unchecked height. Ground height is sampled only for cells closer than the current
            // best.
            int closestDistanceSquared = int.MaxValue;
            for (int j = overlapBounds.Y; j < overlapBounds.Y + overlapBounds.Height; j++)
            {
                for (int i = overlapBounds.X; i < overlapBounds.X + overlapBounds.Width; i++)
                {
                    if (region.mask[i, j])
                    {
                        int distanceSquared = (i - centerPoint.X) * (i - centerPoint.X) + (j - centerPoint.Y) * (j - centerPoint.Y);
                        if (distanceSquared < closestDistanceSquared)
                        {
                            int height = CharacterPhysics.LowestValidGroundHeight(ref Pathfinding.commonCPI, world, i, j, region.startY, region.endY);
                            if (height >= region.startY && height < region.endY)
                            {
                                target.X = i;
                                target.Y = height;
                                target.Z = j;
                                
                                closestDistanceSquared = distanceSquared;
                            }
                        }
                    }
                }
            }

            // Walks west and east along row target.Z while cells stay in the mask and keep valid
            // ground, then takes the midpoint. Example: a span from 4 to 11 gives 4 + 7 / 2 = 7.
            int westX = target.X;
            int eastX = target.X;
            while (westX - 1 >= region.mask.StartX && region.mask[westX - 1, target.Z])
            {
                int height = CharacterPhysics.LowestValidGroundHeight(ref Pathfinding.commonCPI, world, westX - 1, target.Z, region.startY, region.endY);
                if (height < region.startY || height >= region.endY)
                    break;

                westX--;
            }
            while (eastX + 1 < region.mask.EndX && region.mask[eastX + 1, target.Z])
            {
                int height = CharacterPhysics.LowestValidGroundHeight(ref Pathfinding.commonCPI, world, eastX + 1, target.Z, region.startY, region.endY);
                if (height < region.startY || height >= region.endY)
                    break;

                eastX++;
            }

            target.X = westX + (eastX - westX) / 2;

            return target;
        }

        /// <summary>
        /// Field order must match the LevelDeserializeContext constructor; region targets are
        /// written only for format version 18 and later.
        /// </summary>
        public void Serialize(LevelSerializeContext context)
        {
            context.bw.Write(sectorCount);
            context.bw.WriteData2DBytes(sectorMap);

            // The reader expects sectorCount entries here and again for sectorEdgeRanges.
            for (int i = 0; i < sectorBounds.Count; i++)
            {
                context.bw.Write(sectorBounds[i].startX);
                context.bw.Write(sectorBounds[i].startZ);
                context.bw.Write(sectorBounds[i].endX);
                context.bw.Write(sectorBounds[i].endZ);
            }

            context.bw.Write(sectorMinHeight);

            context.bw.Write(navEdges.Count);
            for (int i = 0; i < navEdges.Count; i++)
            {
                navEdges[i].Serialize(context);
            }

            for (int i = 0; i < sectorEdgeRanges.Count; i++)
            {
                context.bw.Write(sectorEdgeRanges[i].index);
                context.bw.Write(sectorEdgeRanges[i].count);
            }

            // Written as [sector][edge] rows, the shape the reader rebuilds from sectorCount and
            // navEdges.Count.
            for (int i = 0; i < floydWarshallEdgeToSectorDistances.Length; i++)
            {
                for (int j = 0; j < floydWarshallEdgeToSectorDistances[i].Length; j++)
                {
                    context.bw.Write(floydWarshallEdgeToSectorDistances[i][j]);
                }
            }

            if (context.Version >= 18)
            {
                context.bw.Write(regionTargets.Length);
                for (int i = 0; i < regionTargets.Length; i++)
                {
                    context.bw.Write(regionTargets[i]);
                }
            }
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them.
        /// </summary>
        public LevelNavigation(LevelDeserializeContext context)
        {
            sectorCount = context.br.ReadInt32();
            sectorMap = context.br.ReadData2DBytes();

            sectorBounds = new List<NavRegion>(sectorCount);
            for (int i = 0; i < sectorCount; i++)
            {
                sectorBounds.Add(new NavRegion
                {
                    startX = context.br.ReadInt32(),
                    startZ = context.br.ReadInt32(),
                    endX = context.br.ReadInt32(),
                    endZ = context.br.ReadInt32(),
                });
            }

            sectorMinHeight = context.br.ReadBytes(sectorCount);

            int navEdgeCount = context.br.ReadInt32();
            navEdges = new List<NavEdge>(navEdgeCount);
            for (int i = 0; i < navEdgeCount; i++)
            {
                navEdges.Add(new NavEdge(context));
            }

            sectorEdgeRanges = new List<EdgeRange>(sectorCount);
            for (int i = 0; i < sectorCount; i++)
            {
                sectorEdgeRanges.Add(new EdgeRange { index = context.br.ReadInt32(), count = context.br.ReadInt32() });
            }

            // In fast-read mode the distance table is skipped at 4 bytes per int, and the field
            // stays null.
            if (!context.FastReadHack)
            {
                floydWarshallEdgeToSectorDistances = new int[sectorCount][];
                for (int i = 0; i < floydWarshallEdgeToSectorDistances.Length; i++)
                {
                    floydWarshallEdgeToSectorDistances[i] = new int[navEdges.Count];
                    for (int j = 0; j < floydWarshallEdgeToSectorDistances[i].Length; j++)
                    {
                        floydWarshallEdgeToSectorDistances[i][j] = context.br.ReadInt32();
                    }
                }
            }
            else
            {
                // Example: 5 sectors and 40 edges skip 5 * 40 * 4 = 800 bytes.
                int distancesByteCount = sectorCount * navEdges.Count * 4;
                context.br.ReadBytes(distancesByteCount);
            }

            if (context.Version >= 18)
            {
                regionTargets = new Position[context.br.ReadInt32()];
                for (int i = 0; i < regionTargets.Length; i++)
                {
                    regionTargets[i] = context.br.ReadPosition();
                }
                return;
            }

            // Data older than version 18 holds no targets, so the array is sized from the
            // context's region counter and left at default positions.
            regionTargets = new Position[context.nextRegionIndex];
        }

        /// <summary>
        /// One pixel per sector map cell; sector 0 is transparent and other sectors get debug fill
        /// colours.
        /// </summary>
        public Data2D<Color> GenerateSectorMapVisualisationFlat()
        {
            var visualisation = new Data2D<Color>(sectorMap.Bounds);
            Color[] fillColors = DebugColors.GetFillColors(sectorCount);
            fillColors[0] = Color.Transparent;

            for (int z = sectorMap.StartY; z < sectorMap.EndY; z++)
            {
                for (int x = sectorMap.StartX; x < sectorMap.EndX; x++)
                {
                    visualisation[x, z] = fillColors[sectorMap[x, z]];
                }
            }

            return visualisation;
        }

        /// <summary>
        /// Shifts each cell down by its topmost ground height, so the image gets 256 extra rows;
        /// cells with a height of 256 or more are not drawn.
        /// </summary>
        public Data2D<Color> GenerateSectorMapVisualisation3D(WorldPhysics worldPhysics)
        {
            Rectangle bounds = sectorMap.Bounds;
            bounds.Height = bounds.Height + 256;
            var visualisation = new Data2D<Color>(bounds);
            Color[] fillColors = DebugColors.GetFillColors(sectorCount);
            fillColors[0] = Color.Transparent;

            // Rows run from the highest Z down, so lower Z rows drawn later overwrite any pixels
            // they share.
            for (int z = sectorMap.EndY - 1; z >= sectorMap.StartY; z--)
            {
                for (int x = sectorMap.StartX; x < sectorMap.EndX; x++)
                {
                    int height = CharacterPhysics.TopmostGroundHeight(ref Pathfinding.commonCPI, worldPhysics, x, z, false);
                    if (height < 256)
                        visualisation[x, z + height] = fillColors[sectorMap[x, z]];
                }
            }

            return visualisation;
        }
    }
}
