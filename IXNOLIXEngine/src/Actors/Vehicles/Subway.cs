/*
 * A subway train actor whose timing comes from the shared storyProgress.lastSubwayArrivedAt frame
 * rather than from its own counters. It cycles through arrive, idle and depart states. Entering
 * idle spawns an open SubwayDoor at each incoming attachment point of the current frame. Update
 * closes the doors 600 ticks after arrival and departs at 720, and departing destroys every
 * SubwayDoor actor in the game. The HereSince, ArrivingFor, DepartedFor and ClosingDoorsFor
 * methods set a state and then tick animations forward a given number of times, to pick up partway
 * through a cycle.
 */
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Vehicles
{
    public class Subway : Actor
    {
        public Subway(AnimationSet animationSet) : base(animationSet)
        {
        }

        /// <summary>
        /// A train built from a level thing starts in the depart state with its animation jumped to
        /// the last frame.
        /// </summary>
        public Subway(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<DepartState>(updateContext);
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
        }

        /// <summary>
        /// True only in the idle state and when at least one spawned door is open.
        /// </summary>
        public bool IsTakingPassengers => CurrentState is IdleState && doors.Any(d => d.IsOpen);

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            // Ties each door's draw order to the train's, using draw tag 0 on both sides.
            foreach (var door in doors)
            {
                if (door != null)
                {
                    sortedDrawList.ForceDrawOrderDeferred(this, drawTag0, door, drawTag0);
                }
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        private readonly List<SubwayDoor> doors = new List<SubwayDoor>();

        protected class IdleState : State
        {
        }

        protected class ArriveState : State
        {
        }

        protected class DepartState : State
        {
        }

        public const int DurationFromArrivalToDoorsOpening = 153;
        public const int DurationFromArrivalToDeparture = 720;
        public const int DurationFromArrivalToDoorsClosing = 600;
        public const int DurationBetweenArrivals = 1800;

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // The 720-tick departure check is tested first, so between 600 and 720 ticks after
            // arrival the idle train re-checks its doors every tick. Once 720 has passed, the
            // closing branch is no longer reached.
            if (updateContext.TimeElapsed(updateContext.GameState.storyProgress.lastSubwayArrivedAt,
                                          DurationFromArrivalToDeparture))
            {
                if (CurrentState is IdleState)
                {
                    SetState<DepartState>(updateContext);
                }
            }
            else if (updateContext.TimeElapsed(updateContext.GameState.storyProgress.lastSubwayArrivedAt,
                                               DurationFromArrivalToDoorsClosing) &&
                     CurrentState is IdleState)
            {
                CloseDoors(updateContext);
            }
        }

        private void CloseDoors(UpdateContext updateContext)
        {
            foreach (var door in doors)
            {
                if (door != null && door.IsOpen)
                {
                    door.Close(updateContext);
                }
            }
        }

        public void HereSince(UpdateContext updateContext, int ticksSince)
        {
            SetState<IdleState>(updateContext);
            // Ticks only the doors, not the train, once per tick since arrival; zero or negative
            // counts tick nothing.
            for (int i = 0; i < ticksSince; i++)
            {
                foreach (var door in doors)
                {
                    door.currentAnimation.Tick();
                }
            }
        }

        public void ArrivingFor(UpdateContext updateContext, int ticksSince)
        {
            SetState<ArriveState>(updateContext);
            for (int i = 0; i < ticksSince; i++)
            {
                foreach (var door in doors)
                {
                    door.currentAnimation.Tick();
                }
            }
        }

        public void DepartedFor(UpdateContext updateContext, int ticksSince)
        {
            SetState<DepartState>(updateContext);
            // Here only the train's own animation is advanced, since departing removes the doors.
            for (int i = 0; i < ticksSince; i++)
            {
                this.currentAnimation.Tick();
            }
        }

        public void ClosingDoorsFor(UpdateContext updateContext, int ticksSince)
        {
            CloseDoors(updateContext);
            for (int i = 0; i < ticksSince; i++)
            {
                foreach (var door in doors)
                {
                    door.currentAnimation.Tick();
                }
            }
        }

        public void Depart(UpdateContext updateContext)
        {
            SetState<DepartState>(updateContext);
        }

        public void Arrive(UpdateContext updateContext)
        {
            SetState<ArriveState>(updateContext);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
            // Entering idle spawns a fresh set of doors each time, appended to the list.
            OpenDoors(updateContext);
        }

        private void OpenDoors(UpdateContext updateContext)
        {
            var attachments = currentAnimation.CurrentFrame.incomingAttachments.Values;
            foreach (var attachment in attachments)
            {
                // Door position is the train position minus the attachment offset, shifted 26
                // units along X.
                Position doorPosition = this.position - attachment + new Position(26, 0, 0);
                SubwayDoor door = SubwayDoor.Create(updateContext, doorPosition);
                updateContext.Spawn(door);
                door.Open(updateContext);
                doors.Add(door);
            }
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
        }

        private void State_Arrive_BeginState(UpdateContext updateContext, State previousState)
        {
            // The arrive animation plays from an offset position. Example: a train at (1000, 0) is
            // shown at (347, 145) while arriving and moved back to (1000, 0) when the animation is
            // done, just before it goes idle.
            position.X -= 653;
            position.Y += 145;
            SetAnimation(new TagSet(Symbols.Arrive), updateContext);
        }

        private void State_Arrive_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                position.X += 653;
                position.Y -= 145;

                SetState<IdleState>(updateContext);
            }
        }

        private void State_Depart_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Depart), updateContext);
            DoorsRemovedForDeparture(updateContext);
        }

        private void DoorsRemovedForDeparture(UpdateContext updateContext)
        {
            // Destroys every SubwayDoor in the game state, not just the ones in this train's list,
            // then empties the list.
            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor is SubwayDoor)
                {
                    updateContext.Destroy(actor);
                }
            }

            doors.Clear();
        }

        private void State_Depart_Update(UpdateContext updateContext)
        {
        }
    }
}
