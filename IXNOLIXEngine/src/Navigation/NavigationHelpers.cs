/*
 * Spatial and targeting queries shared by actors, all read from the current game state, its actor
 * list and the current level. The closest-character searches share one shape: skip non-characters
 * and the subject, apply filters for team, depth, defeat or downed state, and keep the survivor
 * that Position.Closer reports as nearer. Teleporter selection (nearest, furthest, random)
 * considers only teleporters that pass TeleporterIsAvailableForGeneralUse. That check calls
 * TeleporterHasClosedGate, which in turn calls GetGateForTeleporter to find a nearby gate actor.
 * Navigation targets come from the level's regionTargets, indexed by each teleporter's
 * regionIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Navigation
{
    /// <summary>
    /// Steering result of a driving decision; Empty signals no preference by setting
    /// preferredDirection to DirectionNumber.Count instead of a real direction, leaving
    /// allowableDirections and shouldJump at their defaults.
    /// </summary>
    public struct DriveResult
    {
        public DirectionNumber preferredDirection;
        public DirectionFlags allowableDirections;
        public bool shouldJump;

        public static DriveResult Empty
        {
            get { return new DriveResult { preferredDirection = DirectionNumber.Count }; }
        }
    }

    static class NavigationHelpers
    {
        /// <summary>
        /// Only world X is compared, with a strict bound: for distanceX 10, a player exactly 10
        /// away does not count. With no players it returns false.
        /// </summary>
        public static bool IsAnyPlayerWithinXRangeOf(UpdateContext updateContext, Position position, int distanceX)
        {
            int ourX = position.ToWorldZero.X;
            foreach (Character player in updateContext.players)
            {
                Point theirPoint = player.position.ToWorldZero;
                int dxBetween = Math.Abs(theirPoint.X - ourX);
                if (dxBetween < distanceX)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Both bounds are inclusive and Y is ignored: with r.X 10 and slop 3, l.X from 7 to 13 is
        /// in range and 14 is not.
        /// </summary>
        public static bool IsWithinXZRangeOf(this Position l, Position r, int slopX = 3, int slopZ = 3)
        {
            bool xInRange = l.X >= r.X - slopX && l.X <= r.X + slopX;
            bool zInRange = l.Z >= r.Z - slopZ && l.Z <= r.Z + slopZ;
            return xInRange && zInRange;
        }

        public static bool IsWithinXRangeOf(this Position l, Position r, int slop = 3)
        {
            return l.X >= r.X - slop && l.X <= r.X + slop;
        }

        /// <summary>
        /// Returns null when no character passes the filters; closestTargetDistance is updated by
        /// Position.Closer so each later candidate must beat the best so far.
        /// </summary>
        public static Character GetClosestViableTarget(this Character subject, UpdateContext updateContext, bool excludeDownedTargets = false, bool allowAnyDepth = false)
        {
            int closestTargetDistance = int.MaxValue;
            Character closestTarget = null;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == subject) continue;
                if (!character.IsTargetFor(subject, updateContext)) continue;
                if (!allowAnyDepth && !character.IsInAttackZRangeOf(subject)) continue;
                if (excludeDownedTargets && character.CurrentState is Character.IAmDowned) continue;
                if (Position.Closer(ref character.position, ref subject.position, ref closestTargetDistance))
                {
                    closestTarget = character;
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// Candidates are appended to the caller's workingBuffer, which must be empty on entry,
        /// since any entries already there join the pick pool. The buffer is cleared only after a
        /// pick. Example: three candidates and random.Next() returning 7 give index 7 % 3 = 1.
        /// </summary>
        public static Character GetRandomViableTarget(this Character subject, UpdateContext updateContext, List<Character> workingBuffer, bool excludeDownedTargets = false, bool allowAnyDepth = false)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == subject) continue;
                if (!character.IsTargetFor(subject, updateContext)) continue;
                if (!allowAnyDepth && !character.IsInAttackZRangeOf(subject)) continue;
                if (excludeDownedTargets && character.CurrentState is Character.IAmDowned) continue;
                workingBuffer.Add(character);
            }
            if (workingBuffer.Count == 0)
                return null;
            int index = updateContext.random.Next() % workingBuffer.Count;
            Character target = workingBuffer[index];
            workingBuffer.Clear();
            return target;
        }

        /// <summary>
        /// Unlike GetClosestViableTarget, no target or depth filter applies, so any other
        /// character, teammate or not, can be returned.
        /// </summary>
        public static Character GetClosestCharacter(this Actor subject, UpdateContext updateContext, bool excludeDownedTargets = false)
        {
            int closestTargetDistance = Int32.MaxValue;
            Character closestTarget = null;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == subject) continue;
                if (excludeDownedTargets && actor.CurrentState is Character.IAmDowned) continue;
                if (Position.Closer(ref character.position, ref subject.position, ref closestTargetDistance))
                {
                    closestTarget = character;
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// Same search as GetClosestCharacter, but defeated characters are skipped.
        /// </summary>
        public static Character GetClosestAliveCharacter(this Actor subject, UpdateContext updateContext, bool excludeDownedTargets = false)
        {
            int closestTargetDistance = Int32.MaxValue;
            Character closestTarget = null;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == subject) continue;
                if (character.IsDefeated) continue;
                if (excludeDownedTargets && actor.CurrentState is Character.IAmDowned) continue;
                if (Position.Closer(ref character.position, ref subject.position, ref closestTargetDistance))
                {
                    closestTarget = character;
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// A null actorToSkip returns null at once, because its position is the origin for every
        /// distance.
        /// </summary>
        public static Character GetClosestAliveHumanPlayer(this Actor actorToSkip, UpdateContext updateContext, bool excludeDownedTargets = false)
        {
            if (actorToSkip == null)
                return null;

            int closestTargetDistance = Int32.MaxValue;
            Character closestTarget = null;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == actorToSkip) continue;
                if (!character.IsPlayer) continue;
                if (character.IsDefeated) continue;
                if (excludeDownedTargets && actor.CurrentState is Character.IAmDowned) continue;
                if (Position.Closer(ref character.position, ref actorToSkip.position, ref closestTargetDistance))
                {
                    closestTarget = character;
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// Measures from the ambulator's own position and uses its own team.
        /// </summary>
        public static Character GetClosestAliveOpponent(this Ambulator ambulatorToSkip, UpdateContext updateContext, bool excludeDownedTargets = false)
        {
            return GetClosestAliveOpponent(ambulatorToSkip, ambulatorToSkip.position, ambulatorToSkip.team, updateContext, excludeDownedTargets);
        }

        /// <summary>
        /// Distances are measured from fromPosition, which need not be actorToSkip's position;
        /// opponents are characters that TeamHelpers.WillTarget accepts for fromTeam.
        /// </summary>
        public static Character GetClosestAliveOpponent(this Actor actorToSkip, Position fromPosition, Team fromTeam, UpdateContext updateContext, bool excludeDownedTargets = false)
        {
            int closestTargetDistance = Int32.MaxValue;
            Character closestTarget = null;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character == null) continue;
                if (character == actorToSkip) continue;
                if (character.IsDefeated) continue;
                if (!TeamHelpers.WillTarget(fromTeam, character.team)) continue;
                if (excludeDownedTargets && actor.CurrentState is Character.IAmDowned) continue;
                if (Position.Closer(ref character.position, ref fromPosition, ref closestTargetDistance))
                {
                    closestTarget = character;
                }
            }
            return closestTarget;
        }

        /// <summary>
        /// A null other leaves facing unchanged; equal X sets facingLeft to false.
        /// </summary>
        public static void Face(this Actor subject, Actor other)
        {
            if (other == null)
                return;
            subject.facingLeft = other.position.X < subject.position.X;
        }

        public static void Face(this Actor subject, Position position)
        {
            subject.facingLeft = position.X < subject.position.X;
        }

        /// <summary>
        /// An actor at exactly the same X is never considered faced, whichever way the subject
        /// looks.
        /// </summary>
        public static bool IsFacing(Actor subject, Actor other)
        {
            if (other == null)
                return false;
            return subject.facingLeft ? other.position.X < subject.position.X : other.position.X > subject.position.X;
        }

        public static bool IsInTeleporter(this Actor subject, UpdateContext updateContext)
        {
            foreach (Teleporter teleporter in updateContext.GameState.currentLevel.teleporters)
            {
                if (teleporter.Contains(subject))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only Ambulators are tested. An unknown region symbol makes every lookup fail, so the
        /// result is false.
        /// </summary>
        public static bool IsAnyOpponentInRegion(UpdateContext updateContext, Team fromTeam, string symbol)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Ambulator ambulator = actor as Ambulator;
                if (ambulator == null)
                    continue;
                if (TeamHelpers.WillTarget(fromTeam, ambulator.team))
                {
                    List<Region> regions;
                    if (updateContext.GameState.currentLevel.regions.TryGetValue(symbol, out regions))
                    {
                        foreach (Region region in regions)
                        {
                            if (region.Contains(actor))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Regions are tried in list order and the first containing the position wins; null means
        /// none matches or the symbol is absent.
        /// </summary>
        public static Region GetFirstRegionBySymbol(Position position, UpdateContext updateContext, string symbol)
        {
            List<Region> regions;
            if (updateContext.GameState.currentLevel.regions.TryGetValue(symbol, out regions))
            {
                foreach (Region region in regions)
                {
                    if (region.Contains(position))
                        return region;
                }
            }
            return null;
        }

        public static bool IsInRegion(this Actor subject, UpdateContext updateContext, string symbol)
        {
            return GetFirstRegionBySymbol(subject.position, updateContext, symbol) != null;
        }

        /// <summary>
        /// Returns Position.Zero when no teleporter in the current level leads to targetLevel.
        /// </summary>
        public static Position GetTeleporterNavigationTarget(UpdateContext updateContext, string targetLevel)
        {
            Teleporter teleporter = updateContext.GameState.currentLevel.GetTeleporterByTargetLevel(targetLevel);
            if (teleporter == null)
                return Position.Zero;
            return updateContext.GameState.currentLevel.navigation.regionTargets[teleporter.regionIndex];
        }

        public static Position GetTeleporterNavigationTarget(UpdateContext updateContext, Teleporter teleporter)
        {
            return updateContext.GameState.currentLevel.navigation.regionTargets[teleporter.regionIndex];
        }

        /// <summary>
        /// True only when a teleporter was chosen; on false, target holds start here and in the
        /// furthest variant, but Position.Zero in the random one.
        /// </summary>
        public static bool TryGetNearestTeleporterNavigationTarget(UpdateContext updateContext, Position start, out Position target)
        {
            return GetNearestTeleporterWithNavigationTarget(updateContext, start, out target) != null;
        }

        public static bool TryGetFurthestTeleporterNavigationTarget(UpdateContext updateContext, Position start, out Position target)
        {
            return GetFurthestTeleporterWithNavigationTarget(updateContext, start, out target) != null;
        }

        public static bool TryGetRandomTeleporterNavigationTarget(UpdateContext updateContext, out Position target)
        {
            return GetRandomTeleporterWithNavigationTarget(updateContext, out target) != null;
        }

        /// <summary>
        /// Short-circuit order: the teleporter's own flag, then the level behaviour, and only then
        /// the gate check, which scans every actor.
        /// </summary>
        public static bool TeleporterIsAvailableForGeneralUse(UpdateContext updateContext, Teleporter teleporter, bool spawning=false)
        {
            return !teleporter.neverSelectAtRandom
                && updateContext.GameState.currentLevelBehaviour.IsTeleporterAvailable(updateContext, teleporter)
                && !TeleporterHasClosedGate(teleporter, updateContext, spawning);
        }

        /// <summary>
        /// target defaults to start and stays there when no teleporter is available; distance is
        /// taken from start to each teleporter's region target.
        /// </summary>
        public static Teleporter GetNearestTeleporterWithNavigationTarget(UpdateContext updateContext, Position start, out Position target, bool spawning=false)
        {
            Teleporter closestTeleporter = null;
            target = start;
            int shortestDistance = Int32.MaxValue;
            List<Teleporter> teleporters = updateContext.GameState.currentLevel.teleporters;
            for (int i = 0; i < teleporters.Count; i++)
            {
                if (TeleporterIsAvailableForGeneralUse(updateContext, teleporters[i], spawning))
                {
                    int regionIndex = teleporters[i].regionIndex;
                    Position tempTarget = updateContext.GameState.currentLevel.navigation.regionTargets[regionIndex];
                    if (Position.Closer(ref start, ref tempTarget, ref shortestDistance))
                    {
                        target = tempTarget;
                        closestTeleporter = teleporters[i];
                    }
                }
            }
            return closestTeleporter;
        }

        /// <summary>
        /// farthestDistance starts at Int32.MinValue so an available teleporter can become the
        /// first pick.
        /// </summary>
        public static Teleporter GetFurthestTeleporterWithNavigationTarget(UpdateContext updateContext, Position start, out Position target, bool spawning=false)
        {
            Teleporter teleporter = null;
            target = start;
            int farthestDistance = Int32.MinValue;
            List<Teleporter> teleporters = updateContext.GameState.currentLevel.teleporters;
            for (int i = 0; i < teleporters.Count; i++)
            {
                if (TeleporterIsAvailableForGeneralUse(updateContext, teleporters[i], spawning))
                {
                    int regionIndex = teleporters[i].regionIndex;
                    Position tempTarget = updateContext.GameState.currentLevel.navigation.regionTargets[regionIndex];
                    if (Position.Further(ref start, ref tempTarget, ref farthestDistance))
                    {
                        target = tempTarget;
                        teleporter = teleporters[i];
                    }
                }
            }
            return teleporter;
        }

        /// <summary>
        /// Two passes: count available teleporters, pick r below that count, then walk the list
        /// again and return the r-th available one. Example: available at indices 1, 3 and 4 with r
        /// = 2 returns index 4. Both passes must agree on availability; the trailing null only
        /// arises if they differ.
        /// </summary>
        public static Teleporter GetRandomTeleporterWithNavigationTarget(UpdateContext updateContext, out Position target, bool spawning=false)
        {
            List<Teleporter> teleporters = updateContext.GameState.currentLevel.teleporters;

            int numAvailable = 0;
            for (int i = 0; i < teleporters.Count; i++)
            {
                if (TeleporterIsAvailableForGeneralUse(updateContext, teleporters[i], spawning))
                {
                    numAvailable++;
                }
            }

            if (numAvailable > 0)
            {
                int r = updateContext.random.Next(numAvailable);
                for (int i = 0; i < teleporters.Count; i++)
                {
                    if (TeleporterIsAvailableForGeneralUse(updateContext, teleporters[i], spawning))
                    {
                        if (r == 0)
                        {
                            int regionIndex = teleporters[i].regionIndex;
                            target = updateContext.GameState.currentLevel.navigation.regionTargets[regionIndex];
                            return teleporters[i];
                        }
                        r--;
                    }
                }
                target = Position.Zero;
                return null;
            }
            else
            {
                target = Position.Zero;
                return null;
            }
        }

        /// <summary>
        /// Finds the IGate actor whose squared distance to the teleporter's region target is lowest
        /// and below 1601, i.e. within 40 units. Integer weighting favours some gates: Rubble
        /// distance is halved, so rubble at squared distance 3000 scores 1500 and qualifies.
        /// SubwayRubble is divided by 5 when the target level name contains "subway".
        /// </summary>
        public static Actor GetGateForTeleporter(this Teleporter teleporter, IXNOLIXGameState gameState)
        {
            Actor gateActor = null;
            int leastDistance = 1601;
            foreach (Actor actor in gameState.actors)
            {
                if (actor is IXNOLIX.Engine.Actors.IGate)
                {
                    int regionIndex = teleporter.regionIndex;
                    Position tempTarget = gameState.currentLevel.navigation.regionTargets[regionIndex];
                    int distance = Position.DistanceSquared(tempTarget, actor.position);
                    if (actor is Rubble)
                        distance /= 2;
                    else if (actor is SubwayRubble && teleporter.TargetLevel.Contains("subway"))
                    {
                        distance /= 5;
                    }
                    if (distance < leastDistance)
                    {
                        leastDistance = distance;
                        gateActor = actor;
                    }
                }
            }
            return gateActor;
        }

        /// <summary>
        /// No gate means open. A Door counts as open when it can open, demands to open, or is a
        /// KrugerOfficeDoor while spawning. Any other gate, or a Door failing all three tests,
        /// counts as closed.
        /// </summary>
        public static bool TeleporterHasClosedGate(Teleporter teleporter, UpdateContext updateContext, bool spawning = false)
        {
            Actor gateActor = GetGateForTeleporter(teleporter, updateContext.GameState);
            if (gateActor == null)
            {
                return false;
            }
            Door door = gateActor as Door;
            if (door != null)
            {
                if (door.CanOpen(updateContext) || door.DemandOpen(updateContext) || ( spawning && door is KrugerOfficeDoor ) )
                {
                    return false;
                }
            }
            return true;
        }
    }
}
