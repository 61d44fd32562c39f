/*
 * Civilian AI that turns the world state into one input per update. The civilian wanders between
 * random spawn points and teleporter targets, steers wander goals away from fighting, and runs to
 * a teleporter when a fight is close. Update is the entry point, and the fields fleeing,
 * recalculateTimer and ignoreCombatBounds decide which mode it is in. GetPerceivedCombatBounds
 * builds a box around hurt or hit actors. SelectWanderTarget and StartFlee then set the navigator
 * goal, and navigator.Update turns that goal into walk or run input.
 */
using System.Collections.Generic;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Controllers
{
    class CivilianController : MortalController, IHasNavigator
    {
        public Navigator GetNavigator()
        {
            return navigator;
        }

        readonly Navigator navigator = new Navigator();

        public bool CanDoSpecialAction(UpdateContext updateContext, Ambulator ambulator)
        {
            // Special actions are allowed only after arriving, and never while fleeing.
            return navigator.HasReachedGoal(updateContext, ambulator) && !fleeing;
        }

        /// <summary>
        /// Set only when the last teleporter attempt is taken regardless of combat. It stops Update
        /// from re-planning around combat until the next SelectWanderTarget clears it.
        /// </summary>
        bool ignoreCombatBounds;

        bool fleeing;

        /// <summary>
        /// Countdown in updates. While wandering it is the wait before picking a new target once
        /// the navigator is idle. While fleeing it is the time before the flee target is
        /// re-planned.
        /// </summary>
        byte recalculateTimer;

        /// <summary>
        /// Cheap checks on the straight segment from the owner to the goal come first. Then, if a
        /// path exists, the test is whether the start sector or any sector the path enters fully
        /// contains the combat box.
        /// </summary>
        bool PathIntersectsBounds(UpdateContext updateContext, Ambulator owner, Bounds bounds)
        {
            if (navigator.Idle)
                return false;

            var startX = owner.position.X;
            var startZ = owner.position.Z;

            var goal = navigator.Goal;
            var endX = goal.X;
            var endZ = goal.Z;

            // A goal inside the box counts even when the civilian already stands inside it.
            if (bounds.Contains(endX, endZ))
                return true;

            // The start is inside but the goal is outside, so the civilian is leaving the box.
            if (bounds.Contains(startX, startZ))
                return false;

            // The four checks that follow reject segments lying wholly on one side of the box. The
            // box's Y extent holds world Z.
            if ((startX < bounds.startX) && (endX < bounds.startX))
                return false;

            if ((startX >= bounds.endX) && (endX >= bounds.endX))
                return false;

            if ((startZ < bounds.startY) && (endZ < bounds.startY))
                return false;

            if ((startZ >= bounds.endY) && (endZ >= bounds.endY))
                return false;

            // With no path but an overlapping segment, a crossing is assumed.
            if (navigator.path == null)
                return true;

            var navigation = updateContext.GameState.currentLevel.navigation;
            var startSector = navigation.sectorMap.GetOrDefault(startX, startZ);
            var sectorMap = navigation.sectorBounds;
            var region = sectorMap[startSector];

            // Full containment is required, so a box that spans two sectors does not match here.
            if (region.Contains(bounds))
                return true;

            var navEdges = navigation.navEdges;
            foreach (var pathEdge in navigator.path)
            {
                var navEdgeIndex = pathEdge.navEdgeIndex;
                var nextSector = navEdges[navEdgeIndex].nextSector;
                if (sectorMap[nextSector].Contains(bounds))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// From inside the box, a target counts only if it lies across the center on X or Z. With
        /// bounds X 0 to 100 (center 50) and from X 30, a target at X 80 returns true and one at X
        /// -20 returns false. From outside, a target inside returns true, and any segment not
        /// wholly on one side is treated as crossing.
        /// </summary>
        static bool TargetGoesInsideOrCrossesBounds(Bounds bounds, Position from, Position to)
        {
            if (bounds.Contains(from.X, from.Z))
            {
                var center = bounds.Center;
                if ((from.X < center.X) && (to.X > center.X))
                    return true;
                if ((from.X > center.X) && (to.X < center.X))
                    return true;
                if ((from.Z < center.Y) && (to.Z > center.Y))
                    return true;
                if ((from.Z > center.Y) && (to.Z < center.Y))
                    return true;
                return false;
            }

            if (bounds.Contains(to.X, to.Z))
                return true;

            if ((from.X < bounds.startX) && (to.X < bounds.startX))
                return false;

            if ((from.X >= bounds.endX) && (to.X >= bounds.endX))
                return false;

            if ((from.Z < bounds.startY) && (to.Z < bounds.startY))
                return false;

            if ((from.Z >= bounds.endY) && (to.Z >= bounds.endY))
                return false;

            return true;
        }

        public void SelectWanderTarget(UpdateContext updateContext, Ambulator owner, Bounds? avoidBounds = null)
        {
            // A chosen target gets a 60-update wait after arrival before the next choice.
            recalculateTimer = 60;
            ignoreCombatBounds = false;
            fleeing = false;

            // NextBool255(52) chooses between a teleporter target and a spawn-point target.
            var attemptTeleporterReturn = updateContext.random.NextBool255(52);

            if (attemptTeleporterReturn)
            {
                // There are five tries, counting 4 down to 0. On the last one, combat bounds are
                // ignored so any teleporter target found is accepted. This branch has no
                // spawn-point fallback.
                for (var attemptCount = 4; attemptCount >= 0; attemptCount--)
                {
                    Position teleporterTarget;
                    if (NavigationHelpers.TryGetRandomTeleporterNavigationTarget(updateContext, out teleporterTarget))
                    {
                        if (attemptCount == 0) // we've tried 4 times...how likely is it that any combat bounds will fit?
                            ignoreCombatBounds = true;
                        if (ignoreCombatBounds || !avoidBounds.HasValue || !TargetGoesInsideOrCrossesBounds(avoidBounds.Value, owner.position, teleporterTarget))
                        {
                            navigator.SetGoal(updateContext, owner, teleporterTarget);
                            return;
                        }
                    }
                }
            }
            else
            {
                var level = updateContext.GameState.currentLevel;
                var navigation = level.navigation;
                var startSector = navigation.sectorMap.GetOrDefault(owner.position.X, owner.position.Z);
                // Sector 0 means the owner is off the navigation sectors, so pathfinding is
                // skipped and only the unchecked fallback below remains.
                if (startSector != 0)
                {
                    for (var attemptCount = 4; attemptCount >= 0; attemptCount--)
                    {
                        Position target;
                        // A candidate needs a position that avoids the combat box, a nonzero
                        // sector and a found path. There are up to five tries.
                        if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out target, PreferSpawnHeight.Low))
                        {
                            if (!avoidBounds.HasValue || !TargetGoesInsideOrCrossesBounds(avoidBounds.Value, owner.position, target))
                            {
                                var endSector = navigation.sectorMap.GetOrDefault(target.X, target.Z);
                                if (endSector != 0)
                                {
                                    byte perpTargetRegion;
                                    List<PathEdge> path;
                                    Pathfinding.FindPath(
                                        new NavRegion(owner.position.X, owner.position.Z),
                                        startSector,
                                        endSector,
                                        Pathfinding.GetGoalNavRegion(target),
                                        level.navigation.sectorEdgeRanges,
                                        level.navigation.navEdges,
                                        level.navigation.floydWarshallEdgeToSectorDistances,
                                        false,
                                        false,
                                        false,
                                        out perpTargetRegion,
                                        out path);
                                    // A null path means the target is unreachable from here, so
                                    // another try follows.
                                    if (path != null)
                                    {
                                        navigator.SetGoal(updateContext, owner, target);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Fallback: any random spawn position, with no bounds or path check.
                Position position;
                if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out position, PreferSpawnHeight.Low))
                {
                    navigator.SetGoal(updateContext, owner, position);
                    return;
                }
            }

            // Nothing was chosen, so a longer wait of 180 passes before the next attempt.
            recalculateTimer = 180;
        }

        /// <summary>
        /// Returns a box in X/Z around every other Character being hurt or knocked down and every
        /// Citizen in HitState, grown by 24. It returns null when the box has no positive area.
        /// nearCombat is set independently, whenever one of those actors is within 48 units
        /// (squared distance below 2304).
        /// </summary>
        public static Bounds? GetPerceivedCombatBounds(UpdateContext updateContext, Ambulator owner, out bool nearCombat)
        {
            // The inverse-infinite start lets the first ExpandToContain define the box.
            var bounds = Bounds.InfiniteInverse;
            nearCombat = false;

            foreach (var actor in updateContext.GameState.actors)
            {
                if (ReferenceEquals(actor, owner)) continue;
                var character = actor as Character;
                if (character != null)
                {
                    var state = character.CurrentState;
                    if ((state is IAmBeingHurt) || (state is IAmBeingKnockedDown))
                    {
                        bounds.ExpandToContain(new Point(character.position.X, character.position.Z));
                        if (Position.DistanceSquared(character.position, owner.position) < (48 * 48))
                            nearCombat = true;
                    }
                }
                else
                {
                    // Citizens are not Characters, so they are checked separately.
                    var citizen = actor as IXNOLIX.Engine.Actors.NPCs.Citizen;
                    if (citizen != null)
                    {
                        var state = citizen.CurrentState;
                        if (state is IXNOLIX.Engine.Actors.NPCs.Citizen.HitState)
                        {
                            bounds.ExpandToContain(new Point(citizen.position.X, citizen.position.Z));
                            if (Position.DistanceSquared(citizen.position, owner.position) < (48 * 48))
                                nearCombat = true;
                        }
                    }
                }
            }
            if (bounds.HasPositiveArea)
                return bounds.Grow(24);

            return null;
        }

        public void Flee(UpdateContext updateContext, Ambulator owner)
        {
            // An active flee keeps its target until its timer runs out.
            if (fleeing && (recalculateTimer != 0))
                return;

            bool nearCombat;
            var combatBounds = GetPerceivedCombatBounds(updateContext, owner, out nearCombat);

            StartFlee(updateContext, owner, combatBounds);
        }

        void StartFlee(UpdateContext updateContext, Ambulator owner, Bounds? combatBounds)
        {
            // Repeated here because Update calls StartFlee directly.
            if (fleeing && (recalculateTimer != 0))
                return;

            fleeing = false;
            var fleeDest = Position.Zero;
            if (combatBounds.HasValue)
            {
                // Picks a destination among available teleporters. The nearest one whose straight
                // line avoids the combat box wins. If every one crosses the box, the nearest
                // crossing one is used. Once a safe one is found, crossing ones are skipped and
                // later safe ones compete through Position.Closer against fleeDistance.
                var first = true;
                var fleeDistance = int.MaxValue;
                var teleporters = updateContext.GameState.currentLevel.teleporters;
                for (var i = 0; i < teleporters.Count; i++)
                {
                    if(!NavigationHelpers.TeleporterIsAvailableForGeneralUse(updateContext, teleporters[i], false))
                        continue;

                    var region = teleporters[i].regionIndex;
                    var destination = updateContext.GameState.currentLevel.navigation.regionTargets[region];
                    if (TargetGoesInsideOrCrossesBounds(combatBounds.Value, owner.position, destination))
                    {
                        if(!first)
                            continue;
                    }
                    else
                    {
                        if (first)
                        {
                            fleeDest = destination;
                            first = false;
                            fleeDistance = Position.DistanceSquared(owner.position, destination);
                            continue;
                        }
                    }

                    if (Position.Closer(ref owner.position, ref destination, ref fleeDistance))
                        fleeDest = destination;
                }
                // fleeDistance stays at int.MaxValue only when no candidate was ever recorded, and
                // then no flee starts.
                if (fleeDistance != int.MaxValue)
                    fleeing = true;
            }
            else if (fleeing)
            {
                fleeing = NavigationHelpers.TryGetRandomTeleporterNavigationTarget(updateContext, out fleeDest);
            }
            else
            {
                // With no combat box, the civilian heads for the nearest teleporter target.
                fleeing = NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, owner.position, out fleeDest);
            }

            if (fleeing)
            {
                // Re-planning happens after this countdown. Update lowers it only on updates where
                // DutyCycle(4) holds.
                recalculateTimer = 240;
                navigator.SetGoal(updateContext, owner, fleeDest);
            }
        }

        /// <summary>
        /// Order matters. Fleeing skips wandering and the combat scan. The idle countdown runs
        /// next, then the scan. Nearby combat switches to running. Otherwise a wander path that
        /// crosses the combat box is re-chosen.
        /// </summary>
        public override InputState Update(UpdateContext updateContext, IXNOLIX.Engine.Actors.Ambulator owner, InputState lastInput)
        {
            if (fleeing)
            {
                // When the flee timer ends, StartFlee runs without combat bounds.
                if ((recalculateTimer > 0) && updateContext.DutyCycle(4))
                    recalculateTimer--;
                else
                    StartFlee(updateContext, owner, null);

                return navigator.Update(updateContext, owner, lastInput, MovePreference.Run);
            }
            
            if (navigator.Idle) // but not fleeing
            {
                if (recalculateTimer > 0)
                    recalculateTimer--;
                else
                    SelectWanderTarget(updateContext, owner);
            }

            bool nearCombat;
            var combatBounds = GetPerceivedCombatBounds(updateContext, owner, out nearCombat);
            if(nearCombat)
            {
                StartFlee(updateContext, owner, combatBounds);
                return navigator.Update(updateContext, owner, lastInput, MovePreference.Run);
            }

            // Re-planning is skipped after a forced teleporter target, so the civilian does not
            // keep re-choosing.
            if (combatBounds.HasValue && !ignoreCombatBounds && PathIntersectsBounds(updateContext, owner, combatBounds.Value))
                SelectWanderTarget(updateContext, owner, combatBounds);

            return navigator.Update(updateContext, owner, lastInput, MovePreference.Walk);
        }
    }
}
