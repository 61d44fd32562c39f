/*
 * Moves a scripted actor either to a single position or along a named level path, feeding goals
 * one at a time into its navigator and returning the navigator's input each tick. A path is
 * tracked by an index into its positions and a saturating cycle counter. Reaching the end bumps
 * the counter, and looped paths wrap back to index zero. Arrival queries let cutscene code wait on
 * the actor, and some of them snap it onto the goal when navigation stalls.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;
using Level = IXNOLIX.Engine.Levels.Level;


namespace IXNOLIX.Engine.Controllers
{
    public class StoryController : IController, IHasNavigator
    {
        private readonly Navigator navigator = new Navigator();
        private Path currentPath = null;
        /// <summary>
        /// Index of the path position currently set as the navigator's goal; it equals
        /// positions.Count once a non-looped path is finished.
        /// </summary>
        private byte currentPathIndex;
        /// <summary>
        /// Number of times the end of the path has been reached, capped at 255 so the byte cannot
        /// wrap back to zero and make HasCompletedPath false again.
        /// </summary>
        private byte currentPathCycleCount;

        Navigator IHasNavigator.GetNavigator()
        {
            return this.navigator;
        }

        public InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
        {
            // The current level may have changed. If the level of our currentPath is
            // not present in the current level anymore, we need to quit this path immediately.
            if (currentPath != null && !updateContext.GameState.currentLevel.paths.ContainsValue(this.currentPath))
            {
                Stop(updateContext, owner);
            }

            // If we're currently following a path, we may need to navigate to the next point on
            // that path. This can happen before previousInput is generated.
            if (currentPath != null)
            {
                TryAdvancePath(updateContext, owner);
            }

            // Step 2: previousInput is generated
            InputState result = this.navigator.Update(updateContext, owner, lastInput, MovePreference.None);

            // Step 3: We may need to immediately move on to the next point on our path after an advance was successful.
            // This can happen when we're in the process of following a path.
            if (currentPath != null && this.navigator.LastNavigationSucceded)
            {
                TryAdvancePath(updateContext, owner);
            }

            return result;
        }

        public void Stop(UpdateContext updateContext, Ambulator owner)
        {
            this.currentPath = null;
            this.navigator.Reset(updateContext, owner);
        }

        public bool Idle
        {
            get { return this.navigator.Idle; }
        }

        /// <summary>
        /// Figures out whether or not we've arrived at our destination.
        /// If for some reason we can't go where we need to go, we "teleport" to the desired destination and return true.
        /// </summary>
        public bool DidArriveGuaranteed(UpdateContext updateContext, Ambulator owner)
        {
            // On a path, arrival means at least one full cycle. Otherwise a stalled navigator
            // counts as arrival after the owner is snapped onto the path's last position, or at
            // once if the path is empty.
            if (IsOnAPath)
            {
                if (HasCompletedPath)
                {
                    return true;
                }

                if (this.navigator.Idle || this.navigator.FailedToNavigate)
                {
                    if (this.currentPath.positions.Count > 0)
                    {
                        // NOTE: always settle exactly on a marker position in cutscenes!
                        owner.position = this.currentPath.positions[this.currentPath.positions.Count - 1].position;
                        owner.PositionWasSetExternally(updateContext);
                    }

                    return true;
                }
            }
            else
            {
                if (this.navigator.LastNavigationSucceded)
                {
                    return true;
                }

                if (this.navigator.Idle || this.navigator.FailedToNavigate)
                {
                    // Single-goal case: snap onto the navigator's goal, then report arrival.
                    owner.position = this.navigator.Goal;
                    owner.PositionWasSetExternally(updateContext);
                    return true;
                }
            }

            return false;
        }

        public bool DidArriveOrFail(UpdateContext updateContext, Ambulator owner)
        {
            if (IsOnAPath)
            {
                if (HasCompletedPath)
                {
                    return true;
                }
            }
            else
            {
                if (this.navigator.LastNavigationSucceded)
                {
                    return true;
                }
            }

            // Unlike DidArriveGuaranteed, a stall is reported as done without moving the owner;
            // the navigator is reset instead.
            if (this.navigator.Idle || this.navigator.FailedToNavigate)
            {
                this.navigator.Reset(updateContext, owner);
                return true;
            }

            return false;
        }

        public void ArriveAndTeleportGuaranteed(UpdateContext updateContext, Ambulator owner)
        {
            bool didArrive = DidArriveGuaranteed(updateContext, owner);

            if (didArrive)
            {
                // The owner is destroyed only once it has arrived and its teleport timer has
                // reached zero; otherwise the call does nothing and has to be repeated on later
                // ticks.
                if (owner.teleportTimer == 0)
                {
                    updateContext.Destroy(owner);
                }
            }
        }

        private void TryAdvancePath(UpdateContext updateContext, Ambulator owner)
        {
            // When the navigator reports it is probably lost, the owner is placed directly on the
            // current target position and the path advances anyway, so a blocked route cannot
            // stall the path. The index check guards a finished non-looped path.
            bool lost = this.navigator.ProbablyLost;
            if (lost && this.currentPathIndex < this.currentPath.positions.Count)
            {
                owner.position = this.currentPath.positions[this.currentPathIndex].position;
                owner.PositionWasSetExternally(updateContext);
            }

            if (lost || this.navigator.HasReachedGoal(updateContext, owner))
            {
                AdvancePath(updateContext, owner);
            }
        }

        private void AdvancePath(UpdateContext updateContext, Ambulator owner)
        {
            // Example with three positions, not looped: index 2 becomes 3, the cycle count rises
            // and no new goal is set. The index then stays at 3, because later calls do not
            // increment it past Count. If the path is looped, index 3 wraps to 0 and the first
            // position becomes the goal again.
            if (this.currentPathIndex < this.currentPath.positions.Count)
                this.currentPathIndex++;

            if (this.currentPathIndex >= this.currentPath.positions.Count)
            {
                if (this.currentPath.looped)
                {
                    this.currentPathIndex = 0;
                }

                if (this.currentPathCycleCount < 255)
                {
                    this.currentPathCycleCount++;
                }
            }

            if (this.currentPathIndex < this.currentPath.positions.Count)
            {
                this.navigator.SetGoal(updateContext, owner, this.currentPath.positions[this.currentPathIndex].position);
            }
        }

        public bool IsOnAPath
        {
            get
            {
                return this.currentPath != null;
            }
        }

        public bool HasCompletedPath
        {
            get
            {
                return this.currentPath != null && this.currentPathCycleCount >= 1;
            }
        }

        public void FollowPath(UpdateContext updateContext, Ambulator owner, string pathName)
        {
            // An empty path is marked complete at once, and the navigator is neither reset nor
            // given a goal.
            this.currentPath = updateContext.GameState.currentLevel.paths[pathName];

            if (this.currentPath.positions.Count > 0)
            {
                this.currentPathIndex = 0;
                this.currentPathCycleCount = 0;

                this.navigator.Reset(updateContext, owner);
                this.navigator.SetGoal(updateContext, owner, this.currentPath.positions[0].position);
            }
            else
            {
                this.currentPathCycleCount = 1;
            }
        }

        public void MoveTo(UpdateContext updateContext, Ambulator owner, string positionName)
        {
            // Uses the first position registered under that name.
            LevelPosition lp = updateContext.GameState.currentLevel.positions[positionName][0];
            Position pos = lp.position;
        
            MoveTo(updateContext, owner, pos);
        }

        public void MoveTo(UpdateContext updateContext, Ambulator owner, Position position)
        {
            // Clearing the path switches the arrival checks to single-goal mode.
            this.currentPath = null;
            this.navigator.SetGoal(updateContext, owner, position);
        }


    }
}
