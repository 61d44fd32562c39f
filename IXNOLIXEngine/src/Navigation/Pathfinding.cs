using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Navigation
{
	public static class Pathfinding
	{
		// A hard-coded ignorance of the defaults for all characters.
		public static readonly Fraction DefaultSpeedX = Actors.Ambulator.DefaultCharacterMoveRate.walkSpeedX;
		public static readonly Fraction DefaultSpeedZ = Actors.Ambulator.DefaultCharacterMoveRate.walkSpeedZ;
		// Robots don't have the right height!
		// However, width and stair steps should still be about the same.
		public static CharacterPhysicsInfo commonCPI = new CharacterPhysicsInfo
		{
			startX = -8,
			endX = 9,
			height = 32,
			owner = null,
			stairStepMaxHeight = 6
		};

		/// <summary>
		/// These costs are added to GetWeightedDistanceAndClip distances. FindPath and
		/// CalculateFloydWarshallDistances both apply them, so estimates and search stay on the
		/// same scale.
		/// </summary>
		public const int costToTurn = 100;
		public const int costToJumpOrDrop = 30;
		public const int costToClimb = 100;
		public const int costToLongJump = 47;

		public const int NavDistanceFactor = 4;

		/// <summary>
		/// Rises above this height get no Jump edge from GetEdgeTypeFromHeightDifference.
		/// </summary>
		public const int maxJumpHeight = 52; // bumping into the ceiling is stopping it no matter what -- you basically can't jump higher than 7 steps, and not even that when you're running forward

		/// <summary>
		/// Returns the cheapest weighted distance from any edge entering sector to toRegion, or
		/// int.MaxValue when no edge enters it.
		/// </summary>
		public static int EstimateDistanceFromSectorEntranceToRegion(int sector, NavRegion toRegion, List<EdgeRange> sectorEdgeRanges, List<NavEdge> navEdges)
		{
			int distanceFromStartToRegion = int.MaxValue;
			// Find all the edges pointing into this goal's sector
			for (int i = 0; i < navEdges.Count; i++)
			{
				// Measure the distance from each edge into this goal's sector,
				// to our destination.
				if (navEdges[i].nextSector == sector)
				{
					NavRegion clippedOut;
					int distance = NavRegion.GetWeightedDistanceAndClip(navEdges[i].region, toRegion, DefaultSpeedX, DefaultSpeedZ, out clippedOut);
					//
					// Get the nearest one (as a "lower bound" estimation of the "best case").
					//
					if (distance < distanceFromStartToRegion)
						distanceFromStartToRegion = distance;
				}
			}
			return distanceFromStartToRegion;
		}

		/// <summary>
		/// cameFrom is a node index, -1 for the start. navEdgeIndex is -1 for the start and goal
		/// nodes. nextSector -1 marks a goal node. listNext links nodes made through the same edge:
		/// 0 ends the list and -1 marks a deleted node.
		/// </summary>
		public struct PathFindNode
		{
			public int cameFrom; // this is the index
			public NavRegion region;
			public int navEdgeIndex;
			public int nextSector;
			public int costSoFar;
			public int listNext;

			/// <summary>
			/// These are the directions taken since the last turn cost. They drive the
			/// opposite-direction test and the node comparisons.
			/// </summary>
			public DirectionFlags directionHistory;
		}

		public enum PathStatus
		{
			Failed,
			Completed,
			Active,
		}

		/// <summary>
		/// This is a best-first search over sectors joined by nav edges. It returns the path cost,
		/// or int.MaxValue on failure. On success path lists the edges to take from nextSector, and
		/// pathStartSector equals nextSector. floydWarshallEdgeToSectorDistances is indexed
		/// [sector][edge], as produced by ConvertFloydWarshallDistancesToSectors.
		/// </summary>
		public static int FindPath(NavRegion fromNavRegion, byte nextSector, byte goalSector, NavRegion goalNavRegion, List<EdgeRange> sectorEdgeRanges, List<NavEdge> navEdges, int[][] floydWarshallEdgeToSectorDistances, bool canJump, bool canClimb, bool canRun, out byte pathStartSector, out List<PathEdge> path, System.Text.StringBuilder output = null)
		{
			path = null;
			pathStartSector = 0;

			if (output != null)
				output.Clear();

			// Determine if there are any "impassable" edge types for us
			EdgeType impassableTypes = EdgeType.None;
			// A Run long jump carries both Run and LongJump, so either !canJump or !canRun blocks
			// it.
			if (!canJump)
				impassableTypes |= EdgeType.Jump | EdgeType.LongJump;
			if (!canClimb)
				impassableTypes |= EdgeType.Climb;
			if (!canRun)
				impassableTypes |= EdgeType.Run;
			// While other movement methods would be possible (e.g. wall-crawling, gravity gun teleporting like wall-crawling, or drill moving)
			// it would require a new pathing process (since those aren't going to go along NavRegions).

			if (nextSector == goalSector)
			{
				// We're already in the goal sector.
				pathStartSector = nextSector;
				path = new List<PathEdge>();
				NavRegion afterClip;
				return NavRegion.GetWeightedDistanceAndClip(fromNavRegion, goalNavRegion, DefaultSpeedX, DefaultSpeedZ, out afterClip);
			}

			int[] visited = new int[navEdges.Count];

			int estimateDistanceFromStartToGoal = EstimateDistanceFromSectorEntranceToRegion(goalSector, goalNavRegion, sectorEdgeRanges, navEdges);
			if (estimateDistanceFromStartToGoal == int.MaxValue)
			{
				if (output != null)
					output.Append("Not reachable! (No entrances)");
				// No edge enters the goal sector, so no search is attempted.
				return int.MaxValue;
			}

			int considered = 0, skipped = 0, walkbackCount = 0;

			PriorityQueue<int> p = new PriorityQueue<int>();

			List<PathFindNode> nodes = new List<PathFindNode>();
			PathFindNode start = new PathFindNode { cameFrom = -1, region = fromNavRegion, navEdgeIndex = -1, nextSector = (byte)nextSector, costSoFar = 0, listNext = 0, directionHistory = DirectionFlags.None };
			nodes.Add(start);

			p.Enqueue(0, 0); // so the first node is the 0th and the pathfinder starts from there

			int currentIndex = 0;
			while (p.Count > 0)
			{
				// Nodes are never removed from the queue. A node pruned later gets listNext -1 and
				// is ignored when it comes out here. Node 0 is the start and is never linked into
				// a visited list, so 0 also marks the end of a list in visited[] and listNext.
				currentIndex = p.Dequeue();

				// Check for ability to delete this (a deleted one will have listNext be -1, only the others can be active)
				if (nodes[currentIndex].listNext != -1)
				{
					// Only goal nodes carry nextSector -1. The queue orders them by their full
					// cost, so the first one dequeued ends the search, and currentIndex still
					// points at it for the result code below.
					if (nodes[currentIndex].nextSector == -1)
						break; // success!

					considered++;

					if (nodes[currentIndex].nextSector == goalSector)
					{
						// Nodes with the goal as their sector need an additional "goal node" in order to not have an infinite loop.
						// This basically gives a second destination node - we need both (at least after sectors - within a sector,
						// we're attempting to do things that make sense, HOPEFULLY!).

						int movementCost;
						NavRegion node;
						movementCost = NavRegion.GetWeightedDistanceAndClip(nodes[currentIndex].region, goalNavRegion, DefaultSpeedX, DefaultSpeedZ, out node);

						int heuristic = nodes[currentIndex].costSoFar + movementCost;

						p.Enqueue(nodes.Count, heuristic);
						// The goal node's costSoFar is the full path cost FindPath returns. Its
						// navEdgeIndex of -1 keeps it out of the edge list built below.
						nodes.Add(new PathFindNode { cameFrom = currentIndex, navEdgeIndex = -1, nextSector = -1, region = node, costSoFar = heuristic, listNext = 0, directionHistory = nodes[currentIndex].directionHistory });
					}
					else
					{
						// Visit the edges from this node.
						// They EMANATE from this sector, so we have to search it.
						EdgeRange edgeRange = sectorEdgeRanges[nodes[currentIndex].nextSector];
						for (int i = 0; i < edgeRange.count; i++)
						{
							int edgeIndex = edgeRange.index + i;
							// Visiting this edge's region.
							int toEdgeFlatCost = floydWarshallEdgeToSectorDistances[goalSector][edgeIndex];
							if (toEdgeFlatCost == int.MaxValue)
								continue;

							NavEdge edge = navEdges[edgeIndex];

							if ((edge.type & impassableTypes) != EdgeType.None)
								continue;

							// Edges leading back into the parent node's sector are dropped, so a
							// route never steps straight back where it came from. Overlapping
							// regions can still lead backwards to other sectors.
							int fromSector = nodes[currentIndex].cameFrom;
							if (fromSector >= 0)
							{
								walkbackCount++;

								// Even though I consider it 'bad', regions can actually be overlapping,
								// so it can take you backwards!
								// You may go BACKWARDS but you may not go back where you came from (so only one exit per sector).
								if (nodes[fromSector].nextSector == edge.nextSector)
									continue;

								fromSector = nodes[fromSector].cameFrom;
							}
							// Note the fact that we don't note regions.

							DirectionFlags directionHistory = nodes[currentIndex].directionHistory;

							int currentMovementCost = 0;
							DirectionFlags currentTurn = edge.direction.ToFlag();
							// Swapping the high and low nibbles moves each direction bit four
							// places, and this check counts that shifted bit as the opposite
							// direction. For example, a history holding only bit 0 becomes bit 4,
							// so an edge whose flag is bit 4 pays costToTurn and restarts the
							// history from that edge alone.
							DirectionFlags oppositeHistory = (DirectionFlags)(byte)(((byte)directionHistory << 4) | ((byte)directionHistory >> 4));
							if ((currentTurn & oppositeHistory) != 0)
							{
								currentMovementCost = costToTurn;
								directionHistory = DirectionFlags.None;
							}
							directionHistory |= currentTurn;

							if ((edge.type & EdgeType.JumpOrDrop) != EdgeType.None)
								currentMovementCost += costToJumpOrDrop;
							if ((edge.type & EdgeType.Climb) != EdgeType.None)
								currentMovementCost += costToClimb;

							if ((edge.type & EdgeType.LongJump) != EdgeType.None)
								currentMovementCost += costToLongJump;

							int movementCost;
							NavRegion node;
							movementCost = NavRegion.GetWeightedDistanceAndClip(nodes[currentIndex].region, edge.region, DefaultSpeedX, DefaultSpeedZ, out node);

							int directCurrentCost = nodes[currentIndex].costSoFar + movementCost + currentMovementCost;

							bool skip = false;

							// visited[edgeIndex] heads a linked list of every live node created
							// through this edge. Nodes are compared only when their direction
							// histories match, because the same region with a different history
							// can be charged a different turn cost later.
							int varSkip = visited[edgeIndex];
							int priorListNext = 0;
							while (varSkip != 0)
							{
								// We're doing this search through the singly linked list, checking every node already CREATED for the same node, and replacing (deleting) as needed.
								if (nodes[varSkip].directionHistory == directionHistory)
								{
									// An existing node whose region covers the new one at no
									// greater cost makes the new node redundant.
									NavRegion y = nodes[varSkip].region;
									// Skip CURRENT NODE if a sub-node of the current node leads to the same place more efficiently.
									if (y.Contains(node) && nodes[varSkip].costSoFar <= directCurrentCost)
									{
										skipped++;
										skip = true;
										break;
									}

									// Skip VARIANT NODE if the current node exactly leads to the same place more efficiently, rendering the other one useless!
									//
									// This is designed to make decent sense(?) for cases where a gap between two navedges is actually zero or very small,
									// which can result in any node between them being better than the other in nearness, but actually worse at following a path down the line.
									if (node.Contains(nodes[varSkip].region) && directCurrentCost <= nodes[varSkip].costSoFar)
									{
										// Here the new node covers the existing one at no greater
										// cost. The existing node is unlinked and marked deleted,
										// so it is dropped when dequeued. The walk resumes at its
										// successor without moving priorListNext.
										int goodLaterNode = nodes[varSkip].listNext;
										PathFindNode modifiedPathfind = nodes[varSkip];
										modifiedPathfind.listNext = -1; // aka delete it
										nodes[varSkip] = modifiedPathfind;

										// Note this will not delete compared REGIONS. That doesn't really matter as it only makes pathfinding a tad slower.
										if (priorListNext == 0)
										{
											visited[edgeIndex] = goodLaterNode;
										}
										else
										{
											PathFindNode modifiedPrior = nodes[priorListNext];
											modifiedPrior.listNext = goodLaterNode;
											nodes[priorListNext] = modifiedPrior;
										}

										varSkip = goodLaterNode;

										continue;
									}
								}
								priorListNext = varSkip;
								varSkip = nodes[varSkip].listNext;
							}
							if (skip)
								continue;

							int heuristic;
							NavRegion node2;
							int toGoalLowerBoundCost = NavRegion.GetWeightedDistanceAndClip(node, goalNavRegion, DefaultSpeedX, DefaultSpeedZ, out node2);
							// The heuristic adds whichever of the two remaining-cost estimates is
							// larger. Example: 120 straight to the goal region versus 80 + 60 =
							// 140 through the edge table gives directCurrentCost + 140.
							int safeLowerBoundCost = toEdgeFlatCost + estimateDistanceFromStartToGoal; // this is a lower bound estimate for how long the rest of the path will be
																						   // Our best route is the estimated length of the rest of the path given we grant the worst case available.
																						   // (If it doesn't need to be the worst case, it doesn't matter, we only care about relative comparisons.)
							heuristic = directCurrentCost + Math.Max(toGoalLowerBoundCost, safeLowerBoundCost);

							p.Enqueue(nodes.Count, heuristic);
							nodes.Add(new PathFindNode { cameFrom = currentIndex, navEdgeIndex = edgeIndex, nextSector = edge.nextSector, region = node, costSoFar = directCurrentCost, listNext = visited[edgeIndex], directionHistory = directionHistory });
							visited[edgeIndex] = nodes.Count - 1;
						}
					}

					// The search gives up once more than 2000 nodes exist and reports failure.
					if (nodes.Count > 2000)
					{
						if (output != null)
							output.Append("Took too long to find a path!");

						return int.MaxValue;
					}
				}
			}

			// compute
			{
				int deleted = 0;
				if (output != null)
				{
					foreach (PathFindNode node in nodes)
					{
						if (node.listNext == -1)
						{
							deleted++;
						}
					}
				}

				if (nodes[currentIndex].nextSector != -1)
				{
					if (output != null)
						output.Append("FAILED TO FIND A PATH! After considering " + considered + " nodes (visited=" + nodes.Count + ", deleted=" + deleted + ", skipped=" + skipped + ", queued=" + p.Count + ", walkbacks=" + walkbackCount + ").");

					return int.MaxValue;
				}
				else
				{
					int pathLength = nodes[currentIndex].costSoFar;
					if (output != null)
						output.Append("Found path after considering " + considered + " nodes (visited=" + nodes.Count + ", deleted=" + deleted + ", skipped=" + skipped + ", queued=" + p.Count + ", walkbacks=" + walkbackCount + "). Total path cost = " + pathLength);

					// This skips the goal node, then follows cameFrom back to the start node
					// (index 0), collecting one edge per node. If the goal node's parent is the
					// start, the path is empty but pathStartSector is still set.
					currentIndex = nodes[currentIndex].cameFrom;
					pathStartSector = nextSector;
					path = new List<PathEdge>();
					while (currentIndex != 0) // aka start
					{
						path.Add(new PathEdge() { navEdgeIndex = nodes[currentIndex].navEdgeIndex });
						currentIndex = nodes[currentIndex].cameFrom;
					}
					// Edges were collected from goal to start; reversing gives the order
					// AdvancePath consumes from index 0.
					path.Reverse();

					return pathLength;
				}
			}
		}

		/// <summary>
		/// Widens the goal point along X only. startX moves down by GOAL_WIDTH / 2 = 1 and endX up
		/// by (GOAL_WIDTH + 1) / 2 = 1. With an odd width such as 3 the extra pixel goes to endX (1
		/// and 2).
		/// </summary>
		public static NavRegion GetGoalNavRegion(Position goal)
		{
			const int GOAL_WIDTH = 2;

			NavRegion navigationRegion = new NavRegion(goal.X, goal.Z);

			// Extend a little bit EXTRA to be nice (so it has somewhere to walk to)
			navigationRegion.startX -= GOAL_WIDTH / 2;
			navigationRegion.endX += (GOAL_WIDTH + 1) / 2;

			return navigationRegion;
		}

		/// <summary>
		/// Any i at or beyond path.Count yields the small goal region, so loops running to
		/// path.Count inclusive end at the goal.
		/// </summary>
		public static NavRegion GetPathRegion(int i, List<NavEdge> navEdges, List<PathEdge> path, Position pathGoal)
		{
			if (i < path.Count)
				return navEdges[path[i].navEdgeIndex].region;
			else
				return GetGoalNavRegion(pathGoal);
		}

		/// <summary>
		/// Updates path and pathStartSector from the AI's current sector. Completed and Failed both
		/// set path to null, so callers must replan before using it again. path must be non-null
		/// whenever the AI is outside the goal and outside pathStartSector.
		/// </summary>
		public static PathStatus AdvancePath(LevelNavigation navigation, Position aiPosition, ref byte pathStartSector, ref List<PathEdge> path, Position pathGoal)
		{
			// Extend the goal a tiny bit, so that people can stop at the goals :P
			NavRegion goalRegion = GetGoalNavRegion(pathGoal);
			if (goalRegion.Contains(aiPosition.X, aiPosition.Z))
			{
				// Yeah...done!
				path = null;
				return PathStatus.Completed;
			}

			// Positions off the map read as sector 0.
			byte aiSector = navigation.sectorMap.GetOrDefault(aiPosition.X, aiPosition.Z, 0);

			// Don't even try advancing a path to an invalid state
			if (aiPosition.Y < navigation.sectorMinHeight[aiSector])
			{
				// We have fallen into some kind of void - nothing we can do here!
				path = null;
				return PathStatus.Failed;
			}

			// If Ai is already in the first target sector, then we're advancing it right away!
			if (aiSector == pathStartSector)
				return PathStatus.Active;

			// Only the next three edges are checked. Moving further ahead than that without
			// entering one of their sectors counts as failure.
			const int CHECK_ADVANCEMENT_LOOKAHEAD = 3;

			// Otherwise, check whether we've moved along the path
			int maxPathDestroyed = Math.Min(path.Count, CHECK_ADVANCEMENT_LOOKAHEAD);
			// We don't advance past the CHECK_ADVANCEMENT_LOOKAHEAD-th node without a replan, basically
			for (int i = 0; i < maxPathDestroyed; i++)
			{
				byte newSector = navigation.navEdges[path[i].navEdgeIndex].nextSector;
				if (aiSector == newSector)
				{
					// We destroy the one we're entered as the first sector!
					pathStartSector = newSector;
					// For i = 1 the first two edges are removed, and the sector entered becomes
					// the new start.
					path.RemoveRange(0, i + 1); // Remove things up to and including index i, AKA... the ones up to i+1.
					return PathStatus.Active;
				}
			}

			// We didn't get the path advancement for some reason.
			// Failed path! (and people should replan)
			path = null;
			return PathStatus.Failed;
		}

		/// <summary>
		/// Narrows the projection of the next path region by each later region in turn, so the
		/// direction chosen heads for the part that also lines up with what follows. travelX is how
		/// far X lies outside the narrowed X range.
		/// </summary>
		public static PathClipResult GetPathClipResult(LevelNavigation navigation, Position aiPosition, DirectionNumber aiLastDriveDirection, Fraction speedX, Fraction speedZ, List<PathEdge> path, Position pathGoal)
		{
			// Compute the goal -- the extended edge of the first region of our path
			// (or a stop at the goal region if no path currently exists)
			NavRegion goalRegion = GetPathRegion(0, navigation.navEdges, path, pathGoal);

			// In addition to being pretty standard, this hackifies a little movement for "no subpath found" cases:
			// sometimes the goal region is in the initial region. It's fine.
			bool inInitialRegion = goalRegion.Contains(aiPosition.X, aiPosition.Z);
			if (inInitialRegion)
				goalRegion = GetPathRegion(1, navigation.navEdges, path, pathGoal);

			// When the character already stands in region 0, region 1 became the target, so
			// narrowing starts one region later.
			int extra = inInitialRegion ? 2 : 1;

			NavRegionProjection goalRegionProjection;
			goalRegionProjection.positive = goalRegion.GetPositiveProjectionToXAlignedAxis(aiPosition.Z, speedX, speedZ);
			goalRegionProjection.negative = goalRegion.GetNegativeProjectionToXAlignedAxis(aiPosition.Z, speedX, speedZ);
			goalRegionProjection.x = goalRegion.GetXMinMax();
			goalRegionProjection.z = goalRegion.GetZMinMax();

			// Move closer towards trying to accomplish the goal.
			for (int i = extra; i <= path.Count; i++)
			{
				NavRegion region = GetPathRegion(i, navigation.navEdges, path, pathGoal);

				// Narrowing stops at the first later region that MinMax.Clip rejects; regions
				// after it are not considered.
				if (!MinMax.Clip(ref goalRegionProjection.positive, region.GetPositiveProjectionToXAlignedAxis(aiPosition.Z, speedX, speedZ)))
					break;
			}

			for (int i = extra; i <= path.Count; i++)
			{
				NavRegion region = GetPathRegion(i, navigation.navEdges, path, pathGoal);

				if (!MinMax.Clip(ref goalRegionProjection.negative, region.GetNegativeProjectionToXAlignedAxis(aiPosition.Z, speedX, speedZ)))
					break;
			}

			// Non-projected values too.
			for (int i = extra; i <= path.Count; i++)
			{
				NavRegion region = GetPathRegion(i, navigation.navEdges, path, pathGoal);

				if (!MinMax.Clip(ref goalRegionProjection.x, region.GetXMinMax()))
					break;
			}

			for (int i = extra; i <= path.Count; i++)
			{
				NavRegion region = GetPathRegion(i, navigation.navEdges, path, pathGoal);

				if (!MinMax.Clip(ref goalRegionProjection.z, region.GetZMinMax()))
					break;
			}

			PathClipResult answer;
			answer.direction = DirectionNumberExtensions.GetNextDirectionToProjection(aiPosition.X, aiPosition.Z, aiLastDriveDirection, goalRegionProjection);

			int xTravelA = goalRegionProjection.x.min - aiPosition.X;
			int xTravelB = aiPosition.X - goalRegionProjection.x.max;
			// This is the distance from X to the narrowed range, and 0 inside it. Example: a range
			// of 10 to 20 gives 5 at X 5, 5 at X 25 and 0 at X 15.
			answer.travelX = Math.Max(0, Math.Max(xTravelA, xTravelB));

			// Lad isn't guaranteed to make progress along the negative or positive path.
			if ((goalRegionProjection.negative.max < aiPosition.X && aiPosition.X < goalRegionProjection.positive.min) ||
				(goalRegionProjection.positive.max < aiPosition.X && aiPosition.X < goalRegionProjection.negative.min))
				answer.travelX = 0;

			return answer;
		}

		/// <summary>
		/// When the character stands in region 0, path[0] is read, so that case requires a
		/// non-empty path.
		/// </summary>
		public static DriveResult GetDriveForNextPathRegion(LevelNavigation navigation, Position aiPosition, DirectionNumber preferredDriveDirection, Fraction speedX, Fraction speedZ, List<PathEdge> path, Position pathGoal)
		{
			NavRegion goalRegion = GetPathRegion(0, navigation.navEdges, path, pathGoal);

			bool inInitialRegion = goalRegion.Contains(aiPosition.X, aiPosition.Z);

			DriveResult answer;
			if (inInitialRegion)
			{
				NavEdge edge = navigation.navEdges[path[0].navEdgeIndex];
				answer.shouldJump = (edge.type & EdgeType.Jump) != EdgeType.None;
				DirectionNumber possible = edge.direction;
				// Give some margin for diagonal movement in the first node to make things smooth-ish
				answer.preferredDirection = possible;
				// The edge direction and its two neighbouring directions are allowed.
				answer.allowableDirections = possible.ToFlag() | possible.RotateClockwise().ToFlag() | possible.RotateCounterClockwise().ToFlag();
			}
			else
			{
				// Outside region 0, the target box is shrunk on each side by one frame's ceiling
				// speed, so the character aims at least one frame inside the region. Narrow boxes
				// are left whole so the shrink never empties them. Example: a ceiling of 2 shrinks
				// a 10-wide range to 6, while a range of 5 or less stays as is.
				int xExtra = speedX.GetPositiveWholeCeiling();
				int zExtra = speedZ.GetPositiveWholeCeiling();
				NavRegion initialRegion = goalRegion;
				if (initialRegion.endX - initialRegion.startX > xExtra * 2 + 1)
				{
					initialRegion.startX += xExtra;
					initialRegion.endX -= xExtra;
				}
				if (initialRegion.endZ - initialRegion.startZ > zExtra * 2 + 1)
				{
					initialRegion.startZ += zExtra;
					initialRegion.endZ -= zExtra;
				}

				answer.allowableDirections = DirectionFlagsExtensions.GetFlagsTowardsRegion(aiPosition.X, aiPosition.Z, initialRegion.startX, initialRegion.endX, initialRegion.startZ, initialRegion.endZ);
				answer.preferredDirection = preferredDriveDirection;
				answer.shouldJump = false;
			}

			return answer;
		}

		[Obsolete]
		public static DriveResult GetDriveOnPath_OLD(LevelNavigation navigation, Position aiPosition, DirectionNumber aiLastDriveDirection, Fraction speedX, Fraction speedZ, List<PathEdge> path, Position pathGoal)
		{
			PathClipResult clipResult = GetPathClipResult(navigation, aiPosition, aiLastDriveDirection, speedX, speedZ, path, pathGoal);
			return GetDriveForNextPathRegion(navigation, aiPosition, clipResult.direction, speedX, speedZ, path, pathGoal);
		}

		/// <summary>
		/// Running starts only when the X gap to region 0 is at least 20. Example: a region from 10
		/// to 40 and X 70 give a gap of 30, so it runs.
		/// </summary>
		public static bool ShouldStartRunning(LevelNavigation navigation, Position aiPosition, DirectionNumber aiLastDriveDirection, CharacterMoveRate moveRates, List<PathEdge> path, Position pathGoal)
		{
			NavRegion goalRegion = GetPathRegion(0, navigation.navEdges, path, pathGoal);

			int xTravelA = aiPosition.X - goalRegion.endX;
			int xTravelB = goalRegion.startX - aiPosition.X;
			int xTravel = Math.Max(0, Math.Max(xTravelA, xTravelB));

			// Only run when we are far from the goal in the X direction
			if (xTravel < 20)
				return false;

			return true;
		}

		/// <summary>
		/// Walks the movement pixel by pixel, X before Z within each frame. Returns the first
		/// sector that differs from the starting one, including 0, or the starting sector if none
		/// is met.
		/// </summary>
		private static int NextSectorOfMovement(int x, int z, Fraction speedX, Fraction speedZ, int frameNumber, Data2D<byte> sectorMap, int moveX, int moveZ, int moveSteps)
		{
			int startSector = sectorMap.GetOrDefault(x, z, 0);
			for (int step = 0; step < moveSteps; step++)
			{
				if (moveX != 0)
				{
					int pixels = MoveSpeed.GetMoveSpeedForFrame(frameNumber, speedX);
					for (int i = 0; i < pixels; i++)
					{
						x += moveX;
						int sector = sectorMap.GetOrDefault(x, z, 0);
						if (sector != startSector)
							return sector;
					}
				}
				if (moveZ != 0)
				{
					int pixels = MoveSpeed.GetMoveSpeedForFrame(frameNumber, speedZ);
					for (int i = 0; i < pixels; i++)
					{
						z += moveZ;
						int sector = sectorMap.GetOrDefault(x, z, 0);
						if (sector != startSector)
							return sector;
					}
				}
				frameNumber++;
			}
			return startSector;
		}

		/// <summary>
		/// Steps a jump frame by frame with commonCPI and returns where it lands. With no landing
		/// within 500 frames it returns startPosition, whose sector is the jump's own, so
		/// AddJumpPointEdges adds no edge for it.
		/// </summary>
		private static Position SimulateJump(WorldPhysics world, Position startPosition, DirectionNumber moveDirection, bool run, Fraction speedX, Fraction speedZ)
		{
			const int JumpSpeed = 1189;
			const int Gravity = -46;
			const int FallGravity = -102;

			PackedVelocity zVelocity = new PackedVelocity(JumpSpeed);

			Position currentPosition = startPosition;

			Point movement = moveDirection.ToMovement();

			int frameNumber = 0;

			// The simulation starts two frames' worth of movement behind the jump point, using the
			// ceiling of each speed.
			currentPosition.X -= movement.X * speedX.GetPositiveWholeCeiling() * 2;
			currentPosition.Z -= movement.Y * speedZ.GetPositiveWholeCeiling() * 2;

			do
			{
				CharacterPhysics.DoLemmingsMotion(ref commonCPI, world, movement.X, movement.Y, movement.X * MoveSpeed.GetMoveSpeedForFrame(frameNumber, speedX), movement.Y * MoveSpeed.GetMoveSpeedForFrame(frameNumber, speedZ), false, false, ref currentPosition);

				// We're jumping, so do the Z-axis motions UNRELATED to the ground.
				if (zVelocity.Velocity256 > 0)
				{
					int oldHeadHeight = currentPosition.Y + commonCPI.height;
					currentPosition.Y = zVelocity.Update(currentPosition.Y, Gravity);
					int newHeadHeight = currentPosition.Y + commonCPI.height;
					if (newHeadHeight > oldHeadHeight)
					{
						int ceiling;
						ceiling = world.GetCeilingHeightInXRange(currentPosition.X + commonCPI.startX, currentPosition.X + commonCPI.endX, currentPosition.Z, oldHeadHeight, newHeadHeight, null, false);
						// Hitting a ceiling pins the head under it and resets the velocity, so the
						// rest of the jump is a fall.
						if (ceiling < newHeadHeight)
						{
							currentPosition.Y = ceiling - commonCPI.height;
							zVelocity.Reset();
						}
					}
				}
				else
				{
					// The ground logic takes effect when we're not jumping!
					int ground = CharacterPhysics.GroundHeight(ref commonCPI, world, currentPosition, false);
					if (currentPosition.Y > ground)
					{
						currentPosition.Y = zVelocity.Update(currentPosition.Y, FallGravity);
						if (currentPosition.Y <= ground)
						{
							// Landing is the first frame the position reaches or passes the ground
							// height.
							return currentPosition;
						}
					}
					else
					{
						return currentPosition;
					}
				}

			} while (++frameNumber < 500);

			// Something spun off the side of the screen etc. etc.
			return startPosition;
		}

		/// <summary>
		/// Flood-fills walkable ground into sectors numbered from 1. Sector 0 is left for ground
		/// that is missing or not filled. sectorBounds[0] spans the whole world, so sectorBounds
		/// stays indexed by sector id. On a normal finish sectorCount is one more than the highest
		/// id assigned.
		/// </summary>
		public static void GenerateSectorMap(WorldPhysics world, bool isAPitLevel, out int sectorCount, out Data2D<byte> sectorMap, out List<NavRegion> sectorBounds)
		{
			Rectangle levelBounds = world.levelHeightmap.Bounds;

			// We need a sector map - we can generate this from this LevelHeightmap!
			sectorCount = 1;
			sectorMap = new Data2D<byte> (levelBounds);
			sectorBounds = new List<NavRegion>();
			sectorBounds.Add(new NavRegion { startX = world.StartX, endX = world.EndX, startZ = world.StartZ, endZ = world.EndZ });

			// Actual ground computation
			// Edges totally act like ledges - we just take what the physics says when you try to go down them
			MaskData allowableMove = new MaskData(levelBounds);

			for (int z = levelBounds.Y; z < levelBounds.Y + levelBounds.Height; z++)
			{
				for (int x = levelBounds.X; x < levelBounds.X + levelBounds.Width; x++)
				{
					int groundHeight = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, x, z, false);
					// A TopmostGroundHeight of 10000 or more is read as no ground, here and in
					// CanWalk and GetHeightDifference. On a pit level, height 0 is excluded too.
					if (groundHeight >= 10000)
						continue;
					if (isAPitLevel && groundHeight == 0)
						continue;

					if (allowableMove[x, z])
						continue;

					NavRegion usedRegion;
					ScanlineFloodFillAt(x, z, (byte)sectorCount, world, isAPitLevel, allowableMove, sectorMap, out usedRegion);
					sectorBounds.Add(usedRegion);
					// Ids are bytes, so filling stops once the counter passes 255.
					if (sectorCount++ > 255)
					{
						return;
					}
				}
			}
		}

		private static bool CanWalk(WorldPhysics world, bool isAPitLevel, int aX, int aZ, int bX, int bZ)
		{
			int aGroundHeight = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, aX, aZ, false);
			int bGroundHeight = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, bX, bZ, false);
			if (aGroundHeight >= 10000 ||
				bGroundHeight >= 10000 ||
				isAPitLevel && (aGroundHeight == 0 || bGroundHeight == 0))
			{
				return false;
			}
			// The 6 matches commonCPI.stairStepMaxHeight and the None threshold in
			// GetEdgeTypeFromHeightDifference. Neighbouring cells in one sector therefore differ
			// by no more than a stair step.
			return Math.Abs(aGroundHeight - bGroundHeight) <= 6;
		}

		/// <summary>
		/// The order matters: each side of a sector only moves forward through these modes, and the
		/// &gt;= checks rely on it. Once a side stops widening freely it may widen by at most one
		/// per row. Once it contracts it may not widen. Once it contracts by more than one it must
		/// keep doing so.
		/// </summary>
		private enum ExpandMode
		{
			ExpandByOneOrMore,
			ExpandByOneOrFewer, // can't expand by more than one
			ContractByOneOrFewer, // can't contract by more than one
			ContractByMoreThanOne,
		}

		/// <summary>
		/// Grows one sector row by row in +Z from a horizontal run starting at startX. A row is
		/// marked only after every check passes, so an early return leaves that row for a later
		/// sector. bounds uses exclusive ends: a single row gives endZ = startZ + 1.
		/// </summary>
		private static void ScanlineFloodFillAt(int startX, int startZ, byte currentSector, WorldPhysics world, bool isAPitLevel, MaskData touched, Data2D<byte> sectorMap, out NavRegion bounds)
		{
			int middle = startX, middleEnd = startX;
			do
			{
				touched[middleEnd, startZ] = true;
				sectorMap[middleEnd, startZ] = currentSector;
				middleEnd++;
			} while (middleEnd < touched.EndX && !touched[middleEnd, startZ] && CanWalk(world, isAPitLevel, middleEnd - 1, startZ, middleEnd, startZ));

			int previousMiddle = middle, previousMiddleEnd = middleEnd;

			bounds.startX = middle;
			bounds.endX = middleEnd;
			bounds.startZ = startZ;
			bounds.endZ = startZ + 1;

			int middleMin = touched.StartX;
			int middleMax = touched.EndX;

			ExpandMode expandMode = ExpandMode.ExpandByOneOrMore;
			ExpandMode expandModeEnd = ExpandMode.ExpandByOneOrMore;

			for (int otherZ = startZ + 1; otherZ < touched.EndY; otherZ++)
			{
				// Shrink the range based on the left hand side
				while (touched[middle, otherZ] || !CanWalk(world, isAPitLevel, middle, otherZ - 1, middle, otherZ))
				{
					middle++;
					// The whole row was blocked, so the sector ends at the previous row.
					if (middle == middleEnd)
						return;
				}

				// Shrink the range based on the right hand side
				while (middleEnd > middle && (touched[middleEnd - 1, otherZ] || !CanWalk(world, isAPitLevel, middleEnd - 1, otherZ - 1, middleEnd - 1, otherZ)))
					middleEnd--;

				for (int otherX = middle + 1; otherX < middleEnd; otherX++)
				{
					// Every cell between the trimmed ends must join both its left neighbour and
					// the cell above. A single gap ends the sector rather than splitting it.
					if (touched[otherX, otherZ] ||
						!CanWalk(world, isAPitLevel, otherX - 1, otherZ, otherX, otherZ) ||
						!CanWalk(world, isAPitLevel, otherX, otherZ - 1, otherX, otherZ))
					{
						// *Something* in this row had trouble with the other row...
						return;
					}
				}

				// Expand to the left, until we reach ground that also connects to the row above
				if (middle == previousMiddle)
				{
					while (middle > middleMin && !touched[middle - 1, otherZ] && CanWalk(world, isAPitLevel, middle - 1, otherZ, middle, otherZ))
					{
						// Expansion stops before a cell that also joins the row above, and
						// middleMin is fixed here so later rows cannot widen past it.
						if (CanWalk(world, isAPitLevel, middle - 1, otherZ - 1, middle - 1, otherZ))
						{
							middleMin = middle;
							break;
						}
						middle--;
					}
				}

				// Expand to the right, until we reach ground that also connects to the row above
				if (middleEnd == previousMiddleEnd)
				{
					while (middleEnd < middleMax && !touched[middleEnd, otherZ] && CanWalk(world, isAPitLevel, middleEnd - 1, otherZ, middleEnd, otherZ))
					{
						if (CanWalk(world, isAPitLevel, middleEnd, otherZ - 1, middleEnd, otherZ))
						{
							middleMax = middleEnd;
							break;
						}
						middleEnd++;
					}
				}

				// Each side may not move in a way its earlier rows ruled out
				if (expandMode >= ExpandMode.ExpandByOneOrFewer && middle < previousMiddle - 1)
					return;
				if (expandMode >= ExpandMode.ContractByOneOrFewer && middle < previousMiddle)
					return;
				if (expandMode == ExpandMode.ContractByMoreThanOne && middle <= previousMiddle + 1)
					return;

				if (expandModeEnd >= ExpandMode.ExpandByOneOrFewer && middleEnd > previousMiddleEnd + 1)
					return;
				if (expandModeEnd >= ExpandMode.ContractByOneOrFewer && middleEnd > previousMiddleEnd)
					return;
				if (expandModeEnd == ExpandMode.ContractByMoreThanOne && middleEnd >= previousMiddleEnd - 1)
					return;

				if (expandMode == ExpandMode.ExpandByOneOrMore && middle == previousMiddle)
					expandMode = ExpandMode.ExpandByOneOrFewer;
				if (expandMode < ExpandMode.ExpandByOneOrFewer && middle == previousMiddle - 1)
					expandMode = ExpandMode.ExpandByOneOrFewer;
				if (expandMode < ExpandMode.ContractByOneOrFewer && middle == previousMiddle + 1)
					expandMode = ExpandMode.ContractByOneOrFewer;
				if (expandMode < ExpandMode.ContractByMoreThanOne && middle > previousMiddle + 1)
					expandMode = ExpandMode.ContractByMoreThanOne;

				if (expandModeEnd == ExpandMode.ExpandByOneOrMore && middleEnd == previousMiddleEnd)
					expandModeEnd = ExpandMode.ExpandByOneOrFewer;
				if (expandModeEnd < ExpandMode.ExpandByOneOrFewer && middleEnd == previousMiddleEnd + 1)
					expandModeEnd = ExpandMode.ExpandByOneOrFewer;
				if (expandModeEnd < ExpandMode.ContractByOneOrFewer && middleEnd == previousMiddleEnd - 1)
					expandModeEnd = ExpandMode.ContractByOneOrFewer;
				if (expandModeEnd < ExpandMode.ContractByMoreThanOne && middleEnd < previousMiddleEnd - 1)
					expandModeEnd = ExpandMode.ContractByMoreThanOne;

				// Look ahead at the next row on sides that are contracting quickly
				if (otherZ + 1 < touched.EndY)
				{
					// A side contracting by more than one ends the sector if its edge cell, or the
					// one just inside it, would still connect to the next row.
					if (expandMode == ExpandMode.ContractByMoreThanOne && CanWalk(world, isAPitLevel, middle, otherZ, middle, otherZ + 1))
						return;
					if (expandModeEnd == ExpandMode.ContractByMoreThanOne && CanWalk(world, isAPitLevel, middleEnd - 1, otherZ, middleEnd - 1, otherZ + 1))
						return;

					if (middle + 2 < middleEnd)
					{
						if (expandMode == ExpandMode.ContractByMoreThanOne && CanWalk(world, isAPitLevel, middle + 1, otherZ, middle + 1, otherZ + 1))
							return;
						if (expandModeEnd == ExpandMode.ContractByMoreThanOne && CanWalk(world, isAPitLevel, middleEnd - 2, otherZ, middleEnd - 2, otherZ + 1))
							return;
					}
				}

				for (int fromX = middle; fromX < middleEnd; fromX++)
				{
					touched[fromX, otherZ] = true;
					sectorMap[fromX, otherZ] = currentSector;
				}

				previousMiddle = middle;
				previousMiddleEnd = middleEnd;
				bounds.startX = Math.Min(bounds.startX, middle);
				bounds.endX = Math.Max(bounds.endX, middleEnd);
				bounds.endZ++;
			}
		}

		/// <summary>
		/// Stores the lowest ground height per sector as a byte. 255 stands for unset, and sector 0
		/// keeps that value.
		/// </summary>
		public static byte[] GenerateSectorMinHeights(WorldPhysics world, int sectorCount, Data2D<byte> sectorMap)
		{
			// We also need the extra data for the height of each sector...
			byte[] sectorMinHeight = new byte[sectorCount];

			// Initialize the sector min heights to infinity
			for (int i = 0; i < sectorCount; i++)
			{
				sectorMinHeight[i] = 255;
			}

			// Go through the sector map and find the min height of each one
			for (int z = sectorMap.StartY; z < sectorMap.EndY; z++)
			{
				for (int x = sectorMap.StartX; x < sectorMap.EndX; x++)
				{
					int s = sectorMap[x, z];

					if (s == 0)
						continue; // 0 has infinity height, by using 255
					if (sectorMinHeight[s] == 0)
						continue; // Already as low as it can go

					int gh = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, x, z, false);


					sectorMinHeight[s] = (byte)Math.Min(sectorMinHeight[s], gh);
				}
			}
			return sectorMinHeight;
		}

		/// <summary>
		/// Each climb region is narrowed by the character width of 17 from commonCPI. Example: a
		/// region at X 100 that is 40 wide becomes X 109, 23 wide; a region 17 wide or narrower
		/// adds nothing. An empty mask is returned when the level has no climb regions.
		/// </summary>
		public static MaskData GenerateClimbMap(Level level)
		{
			List<Region> climbRegion;
			level.regions.TryGetValue(Symbols.Climb, out climbRegion);
			if (climbRegion != null && climbRegion.Count > 0)
			{
				// Generate the mask!
				MaskData climbMap = new MaskData();

				for (int i = 0; i < climbRegion.Count; i++)
				{
					Rectangle mapBounds = climbRegion[i].mask.Bounds;
					mapBounds.X += commonCPI.endX;
					mapBounds.Width -= commonCPI.endX - commonCPI.startX;

					if (mapBounds.Width > 0)
					{
						MaskData sourceMask = climbRegion[i].mask.CopyWithNewBounds(mapBounds);

						climbMap = climbMap.LazyCopyExpandToContain(sourceMask.Bounds);
						climbMap.SetBitwiseOrFrom(sourceMask);
					}
				}

				return climbMap;
			}
			else
				return new MaskData();
		}

		/// <summary>
		/// The result is positive when b is higher than a. Missing ground on either side gives
		/// 10000, which GetEdgeTypeFromHeightDifference maps to Invalid because it exceeds
		/// maxJumpHeight.
		/// </summary>
		private static int GetHeightDifference(WorldPhysics world, int aX, int aZ, int bX, int bZ)
		{
			int a_groundHeight = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, aX, aZ, false);
			int b_groundHeight = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, bX, bZ, false);

			if (a_groundHeight >= 10000 ||
				b_groundHeight >= 10000)
			{
				return 10000;
			}
			int diff = b_groundHeight - a_groundHeight;
			return diff;
		}

		/// <summary>
		/// Slot 0 stays null, so every caller must skip sector 0, as AddDirectNavEdges,
		/// AddJumpPointEdges and PackNavEdges do.
		/// </summary>
		public static List<NavEdge>[] CreateNavEdgeGenerationStorage(int sectorCount)
		{
			List<NavEdge>[] buildEdges = new List<NavEdge>[sectorCount];
			for (int s = 1; s < buildEdges.Length; s++)
			{
				buildEdges[s] = new List<NavEdge>();
			}
			return buildEdges;
		}

		/// <summary>
		/// For each cell on a border between two non-zero sectors, adds an edge owned by the cell's
		/// sector that points to the neighbour, with that cell as its region. AddEdge merges
		/// matching cells into one box.
		/// </summary>
		public static void AddDirectNavEdges(WorldPhysics world, int sectorCount, Data2D<byte> sectorMap, MaskData climbMap, List<NavEdge>[] buildEdges)
		{
			for (int z = sectorMap.StartY; z < sectorMap.EndY; z++)
			{
				for (int x = sectorMap.StartX; x < sectorMap.EndX; x++)
				{
					int s = sectorMap[x, z];
					if (s == 0)
						continue;

					// Check if the neighbor is a border
					// If it is, BUILD EDGES for those borders
					int ns;
					// West - Check if the neighbor doesn't overflow and if it's different to us
					if (x > sectorMap.StartX)
					{
						if ((ns = sectorMap[x - 1, z]) != s && ns != 0)
						{
							// Get the height difference, from neighbor to us
							int heightDifference = GetHeightDifference(world, x, z, x - 1, z);
							// Build an edge of that type
							EdgeType edgeType = GetEdgeTypeFromHeightDifference(heightDifference);
							if (edgeType != EdgeType.Invalid)
							{
								AddEdge(buildEdges[s], ns, x, z, edgeType, DirectionNumber.West);
							}
						}
					}
					// East - Check if the neighbor doesn't overflow and if it's different to us
					if (x < sectorMap.EndX - 1)
					{
						if ((ns = sectorMap[x + 1, z]) != s && ns != 0)
						{
							// Get the height difference, from neighbor to us
							int heightDifference = GetHeightDifference(world, x, z, x + 1, z);
							// Build an edge of that type
							EdgeType edgeType = GetEdgeTypeFromHeightDifference(heightDifference);
							if (edgeType != EdgeType.Invalid)
							{
								AddEdge(buildEdges[s], ns, x, z, edgeType, DirectionNumber.East);
							}
						}
					}
					// North - Check if the neighbor doesn't underflow and if it's different to us
					if (z > sectorMap.StartY)
					{
						if ((ns = sectorMap[x, z - 1]) != s && ns != 0)
						{
							// Get the height difference, from neighbor to us
							int heightDifference = GetHeightDifference(world, x, z, x, z - 1);
							// Build an edge of that type
							EdgeType edgeType = GetEdgeTypeFromHeightDifference(heightDifference);
							if (edgeType != EdgeType.Invalid)
							{
								AddEdge(buildEdges[s], ns, x, z, edgeType, DirectionNumber.South);
							}
						}
					}
					// South - Check if the neighbor doesn't overflow and if it's different to us
					if (z < sectorMap.EndY - 1)
					{
						if ((ns = sectorMap[x, z + 1]) != s && ns != 0)
						{
							// Get the height difference, from neighbor to us
							int heightDifference = GetHeightDifference(world, x, z, x, z + 1);
							// Build an edge of that type
							EdgeType edgeType = GetEdgeTypeFromHeightDifference(heightDifference);
							if (edgeType != EdgeType.Invalid)
							{
								AddEdge(buildEdges[s], ns, x, z, edgeType, DirectionNumber.North);
							}

							// Climb edges are made only toward +Z, and they are added alongside
							// any height-based edge, even where that edge was Invalid.
							if (climbMap.GetOrDefault(x, z, false))
							{
								AddEdge(buildEdges[s], ns, x, z, EdgeType.Climb, DirectionNumber.North);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Lays all edges out in sector order. sectorEdgeRanges[s] gives the slice owned by sector
		/// s, and the empty entry for sector 0 keeps the index equal to the id.
		/// </summary>
		public static void PackNavEdges(List<NavEdge>[] buildEdges, out List<NavEdge> navEdges, out List<EdgeRange> sectorEdgeRanges)
		{
			// Sort the NavEdges into this list together
			navEdges = new List<NavEdge>();

			// And they have to be accessible per sector
			sectorEdgeRanges = new List<EdgeRange>();
			sectorEdgeRanges.Add(new EdgeRange
			{
				index = 0,
				count = 0
			});

			for (int i = 1; i < buildEdges.Length; i++)
			{
				sectorEdgeRanges.Add(new EdgeRange
				{
					index = navEdges.Count,
					count = buildEdges[i].Count

				});

				// Add all these edges into the big list
				navEdges.AddRange(buildEdges[i]);
			}
		}

		/// <summary>
		/// Examples: 4 gives None, 30 gives Jump, 60 gives Invalid and -80 gives Drop. Drops have
		/// no depth limit.
		/// </summary>
		private static EdgeType GetEdgeTypeFromHeightDifference(int heightDifference)
		{
			if (Math.Abs(heightDifference) <= 6)
			{
				return EdgeType.None;
			}
			if (heightDifference > 0 && heightDifference <= maxJumpHeight)
			{
				return EdgeType.Jump;
			}
			else if (heightDifference < 0)
			{
				return EdgeType.Drop;
			}
			else
			{
				return EdgeType.Invalid;
			}
		}

		/// <summary>
		/// An edge matching an existing one in direction, type and target grows that edge's region
		/// to the bounding box of both, which can cover cells not on the border. MustNotify types
		/// are always added as separate edges.
		/// </summary>
		private static void AddEdge(List<NavEdge> edges, int toSector, int x, int z, EdgeType edgeType, DirectionNumber edgeDirection)
		{
			// Push an edge into the sectors if we didn't see it already
			// (in which case we just expand it)
			if ((edgeType & EdgeType.MustNotify) == EdgeType.None)
			{
				for (int i = 0; i < edges.Count; i++)
				{
					NavEdge exist = edges[i];

					if (exist.direction == edgeDirection && exist.type == edgeType && exist.nextSector == toSector)
					{
						if (x < exist.region.startX)
							exist.region.startX = x;
						if (x >= exist.region.endX)
							exist.region.endX = x + 1;
						if (z < exist.region.startZ)
							exist.region.startZ = z;
						if (z >= exist.region.endZ)
							exist.region.endZ = z + 1;
						edges[i] = exist;
						return;
					}
				}
			}
			// Otherwise, push it
			edges.Add(new NavEdge
			{
				direction = edgeDirection,
				type = edgeType,
				nextSector = (byte)toSector,
				region = new NavRegion
				{
					startX = x,
					startZ = z,
					endX = x + 1,
					endZ = z + 1
				}
			});
		}

		/// <summary>
		/// For each Jump position in a non-zero sector, simulates jumps in every second direction
		/// from East. It adds an edge to the landing sector unless an edge without MustNotify
		/// already leads there. A "Move" property of "Run" disables walking long jumps and "Walk"
		/// disables running ones; any other value keeps both.
		/// </summary>
		public static void AddJumpPointEdges(Level level, WorldPhysics world, Data2D<byte> sectorMap, List<NavEdge>[] buildEdges)
		{
			// Pull up all the jump points (they are in the form of Pixel3D.Position) and add edges for reachability
			List<LevelPosition> jumpPosition;
			if (!level.positions.TryGetValue(Symbols.Jump, out jumpPosition))
				return;

			foreach (LevelPosition levelJump in jumpPosition)
			{
				Position jump = levelJump.position;
				// The marker's own height is replaced by the ground under it.
				jump.Y = CharacterPhysics.TopmostGroundHeight(ref commonCPI, world, jump.X, jump.Z, false);

				int fromSector = sectorMap[jump.X, jump.Z];
				if (fromSector == 0)
					continue;

				// Simulate jumps from this point to neighbors (and try them all)
				// (Note that jump destinations may share this sector - the jump just isn't worth making an edge).

				MovePreference inSectorMovePreference = MovePreference.None;
				if (levelJump.properties.ContainsKey("Move"))
				{
					if (levelJump.properties["Move"] == "Run")
						inSectorMovePreference = MovePreference.Run;
					else if (levelJump.properties["Move"] == "Walk")
						inSectorMovePreference = MovePreference.Walk;
				}


				if (inSectorMovePreference != MovePreference.Run)
				{
					// Long jumps
					{
						for (DirectionNumber dir = DirectionNumber.East; (int)dir < 8; dir += 2)
						{
							Position dest = SimulateJump(world, jump, dir, false, IXNOLIX.Engine.Actors.Ambulator.DefaultCharacterMoveRate.walkSpeedX, IXNOLIX.Engine.Actors.Ambulator.DefaultCharacterMoveRate.walkSpeedZ);
							int toSector = sectorMap[dest.X, dest.Z];
							if (toSector == 0)
								continue;
							if (toSector == fromSector)
								continue;
							// Check for overlapping edges in the other sector
							bool alreadyConnected = false;
							foreach (NavEdge edge in buildEdges[fromSector])
							{
								if (toSector == edge.nextSector && (edge.type & EdgeType.MustNotify) == EdgeType.None)
								{
									alreadyConnected = true;
									break;
								}
							}
							if (alreadyConnected)
								continue;

							// Add an edge from this sector to that one
							AddEdge(buildEdges[fromSector], toSector, jump.X, jump.Z, EdgeType.LongJump, dir);
						}
					}
				}

				if (inSectorMovePreference != MovePreference.Walk)
				{
					// Run jumps
					{
						for (DirectionNumber dir = DirectionNumber.East; (int)dir < 8; dir += 2)
						{
							switch (dir)
							{
								case DirectionNumber.North:
								case DirectionNumber.South:
									continue; // running only happens horizontally
							}

							Position dest = SimulateJump(world, jump, dir, false, IXNOLIX.Engine.Actors.Ambulator.DefaultCharacterMoveRate.runSpeedX, IXNOLIX.Engine.Actors.Ambulator.DefaultCharacterMoveRate.runSpeedZ);
							int toSector = sectorMap[dest.X, dest.Z];
							if (toSector == 0)
								continue;
							if (toSector == fromSector)
								continue;
							bool alreadyConnected = false;
							foreach (NavEdge edge in buildEdges[fromSector])
							{
								if (toSector == edge.nextSector && (edge.type & EdgeType.MustNotify) == EdgeType.None)
								{
									alreadyConnected = true;
									break;
								}
							}
							if (alreadyConnected)
								continue;

							// Add an edge from this sector to that one
							AddEdge(buildEdges[fromSector], toSector, jump.X, jump.Z, EdgeType.Run | EdgeType.LongJump, dir);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds an edge-by-edge cost table in O(n²) memory and O(n³) time. Entry [a][b] is seeded
		/// only when b leaves the sector a enters and does not lead straight back. Its cost is the
		/// region distance plus a's own transition costs, and the turn cost applies only to an
		/// exact reversal.
		/// </summary>
		public static int[][] CalculateFloydWarshallDistances(List<EdgeRange> sectorEdgeRanges, List<NavEdge> navEdges)
		{
			// Computing the FLOYD-WARSHALL DISTANCES (each computation goes between unpacked edge indices)
			// So that we can estimate things later

			int[][] floydWarshallEdgeToSectorDistances = new int[navEdges.Count][];
			for (int i = 0; i < floydWarshallEdgeToSectorDistances.Length; i++)
			{
				floydWarshallEdgeToSectorDistances[i] = new int[navEdges.Count];
				for (int j = 0; j < floydWarshallEdgeToSectorDistances[i].Length; j++)
				{
					floydWarshallEdgeToSectorDistances[i][j] = int.MaxValue;
				}
			}

			// Populate values (actually just the border directness)
			// We don't treat border-to-border values as being round trip, because that would apply the full (transition) cost.

			for (int nesA = 0; nesA < sectorEdgeRanges.Count; nesA++) // for each destination-sector source...
			{
				for (int sectorEdgeA = 0; sectorEdgeA < sectorEdgeRanges[nesA].count; sectorEdgeA++) // for each source sector node...
				{
					int indexA = sectorEdgeA + sectorEdgeRanges[nesA].index;
					NavEdge neA = navEdges[indexA];

					for (int sectorEdgeB = 0; sectorEdgeB < sectorEdgeRanges[neA.nextSector].count; sectorEdgeB++) // for each destination sector node...
					{
						int indexB = sectorEdgeB + sectorEdgeRanges[neA.nextSector].index;
						NavEdge neB = navEdges[indexB];

						// Don't use edges that lead straight back to the sector we came from
						if (neB.nextSector == nesA)
							continue;

						// Get me those two distances
						NavRegion clippedARegion;
						int xAToB = NavRegion.GetWeightedDistanceAndClip(neA.region, neB.region, DefaultSpeedX, DefaultSpeedZ, out clippedARegion);
						// Apply transition costs
						int cost = 0;
						if (neA.direction.Rotate180() == neB.direction)
						{
							cost = costToTurn;
						}
						if ((neA.type & EdgeType.JumpOrDrop) != EdgeType.None)
							cost += costToJumpOrDrop;
						if ((neA.type & EdgeType.Climb) != EdgeType.None)
							cost += costToClimb;

						if ((neA.type & EdgeType.LongJump) != EdgeType.None)
							cost += costToLongJump;

						xAToB += cost;

						// Store this value!
						// Don't store it the other way around - it's not equal since there's a transition cost
						floydWarshallEdgeToSectorDistances[indexA][indexB] = xAToB;
					}
				}
			}

			for (int k = 0; k < navEdges.Count; k++)
			{
				for (int i = 0; i < navEdges.Count; i++)
				{
					for (int j = 0; j < navEdges.Count; j++)
					{
						// Skipping int.MaxValue entries keeps the sum from overflowing.
						if (floydWarshallEdgeToSectorDistances[i][k] == int.MaxValue || floydWarshallEdgeToSectorDistances[k][j] == int.MaxValue)
							continue;
						int ikj = floydWarshallEdgeToSectorDistances[i][k] + floydWarshallEdgeToSectorDistances[k][j];

						if (floydWarshallEdgeToSectorDistances[i][j] > ikj)
							floydWarshallEdgeToSectorDistances[i][j] = ikj;
					}
				}
			}

			return floydWarshallEdgeToSectorDistances;
		}

		/// <summary>
		/// The result matrix from this "kind" of Floyd-Warshall should be more "cache friendly" for a given goal sector - this array indicates, for each index, how long it would take to reach that sector from there,
		/// or int.MaxValue if the target is unreachable.
		/// </summary>
		public static int[][] ConvertFloydWarshallDistancesToSectors(int sectorCount, List<NavEdge> navEdges, int[][] floydWarshallDistances)
		{
			int[][] array = new int[sectorCount][];
			for (int i = 0; i < sectorCount; i++)
			{
				array[i] = new int[navEdges.Count];
				for (int j = 0; j < array[i].Length; j++)
				{
					array[i][j] = int.MaxValue;
				}
			}
			for (int i = 0; i < navEdges.Count; i++)
			{
				for (int j = 0; j < navEdges.Count; j++)
				{
					// Entry [s][i] becomes the cheapest cost from edge i to any edge entering
					// sector s. Every nextSector must be below sectorCount.
					byte nextSector = navEdges[j].nextSector;
					int setDistance = floydWarshallDistances[i][j];
					if (array[nextSector][i] > setDistance)
						array[nextSector][i] = setDistance;
				}
				array[navEdges[i].nextSector][i] = 0; // Ensure that edges always reach their own destination sector, so that we don't say that "no paths exist" from our own initial edges.
			}
			return array;
		}
	}
}
