/*
 * Runs a door as a three-state machine: idle, opening (which includes fully open) and closing.
 * While idle with its animation done, the door opens when ShouldOpen holds: either a subclass
 * demands it, or CanOpen allows it and some Ambulator stands in one of the level regions named by
 * triggerRegion. Once open, it counts holdOpenCountdown down once per update and switches to
 * closing at zero. Presence in the trigger area, a teleporting player whose teleporter's gate is
 * this door, or WillUseDoor keep the countdown up. Closing returns to idle when its animation
 * finishes.
 */
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Physics;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors
{
    public class Door : Actor, IGate
    {
        protected class IdleState : State { }
        public class OpeningState : State { }
        public class ClosingState : State { }

        /// <summary>
        /// Ticks left before an open door may close. Set to 180 on entering the opening state,
        /// counted down only after the open animation is done, and never raised past 255 by
        /// WillUseDoor.
        /// </summary>
        public byte holdOpenCountdown;

        public string triggerRegion;

        /// <summary>
        /// Raises the hold-open countdown so the door stays open until a planned use plus 30 ticks
        /// of margin; it never lowers the countdown. Example: timeUntilUsed 100 with a countdown of
        /// 50 gives 130, which replaces 50; a countdown already at 150 is kept.
        /// </summary>
        internal void WillUseDoor(int timeUntilUsed)
        {
            timeUntilUsed += 30;
            // The unsigned cast rejects both totals above 255 and negative totals: 230 becomes 260
            // and is ignored, and -40 becomes -10, which as uint is huge and is also ignored, so
            // the byte cast below cannot wrap.
            if ((uint)timeUntilUsed > byte.MaxValue)
                return;

            if (timeUntilUsed > holdOpenCountdown)
                holdOpenCountdown = (byte)timeUntilUsed;
        }
        public bool IsOpening
        {
            get { return CurrentState is OpeningState; }
        }

        /// <summary>
        /// Fully open means in the opening state with its animation finished; IsOpening stays true
        /// as well.
        /// </summary>
        public bool IsOpen
        {
            get { return CurrentState is OpeningState && currentAnimation.Done; }
        }

        public bool IsClosing
        {
            get { return CurrentState is ClosingState; }
        }

        /// <summary>
        /// Counts as closed as soon as the close animation finishes, even before the switch to
        /// idle, so IsClosing and IsClosed can both be true for that window.
        /// </summary>
        public bool IsClosed
        {
            get { return CurrentState is IdleState || (CurrentState is ClosingState && currentAnimation.Done); }
        }

        public Door(AnimationSet animationSet) : base(animationSet) { }

        public Door(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Falls back to the default region name when the placed thing sets none; the name is
            // looked up in the level's regions on each check.
            triggerRegion = thing.properties.GetString(Symbols.TriggerRegion) ?? Symbols.DefaultTriggerRegion;
            SetState<IdleState>(updateContext);


        }

        public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
        {
            // While opening or open, a deferred draw order is forced between the door and every
            // Ambulator in the game state; other actor types are left to normal sorting.
            if (IsOpen || IsOpening)
            {
                foreach (Actor actor in readOnlyGameState.actors)
                {
                    if (actor as Ambulator != null)
                    {
                        sortedDrawList.ForceDrawOrderDeferred(this, 0, actor, 0);
                    }
                }
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // No physics is registered while the door is in the opening state, which includes
            // fully open; every other state registers through the base.
            if (CurrentState is OpeningState)
            {
              
            }
            else
            {
                base.RegisterPhysics(updateContext);
            }
        }

        public void Open(UpdateContext updateContext)
        {
            SetState<OpeningState>(updateContext);
        }

        public void Close(UpdateContext updateContext)
        {
            SetState<ClosingState>(updateContext);
        }

        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimationSingleTag(Symbols.Idle, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {
            // The idle animation must be done before ShouldOpen is even checked.
            if (currentAnimation.Done && ShouldOpen(updateContext))
            {
                SetState<OpeningState>(updateContext);
            }
        }

        void State_Opening_BeginState(UpdateContext updateContext, State previousState)
        {
            // Each opening restarts the hold-open time at 180 ticks, replacing any larger value
            // set earlier by WillUseDoor.
            holdOpenCountdown = 180;
            SetAnimationSingleTag(Symbols.Open, updateContext);
        }

        void State_Opening_Update(UpdateContext updateContext)
        {
            // Nothing happens until the open animation is done, so the countdown only starts once
            // the door is fully open.
            if (currentAnimation.Done)
            {
                // The decrement comes before the checks, so a countdown of 1 reaches 0 and can
                // close the door in the same update.
                if (holdOpenCountdown > 0)
                {
                    holdOpenCountdown--;
                }

                bool updateNoMatterWhat = ShouldOpen(updateContext);

                // Teleporters are only checked when nothing demands or triggers the door; the
                // search stops at the first teleporting player whose teleporter maps to this exact
                // door object.
                if (!updateNoMatterWhat)
                {
                    // Possibility of door being held open by teleporter
                    foreach (var teleportedPlayer in updateContext.GameState.teleportingPlayers)
                    {
                        Actor gate = teleportedPlayer.teleporter.GetGateForTeleporter(updateContext.GameState);
                        if (ReferenceEquals(this, gate))
                        {
                            updateNoMatterWhat = true;
                            break;
                        }
                    }
                }

                if (updateNoMatterWhat)
                {
                    // While something keeps the door open the countdown is held at a floor of 30,
                    // so the door closes at the earliest 30 ticks after the last reason goes away;
                    // larger values from WillUseDoor are left alone.
                    if (holdOpenCountdown < 30)
                    {
                        holdOpenCountdown = 30;
                    }
                }
                else if (holdOpenCountdown == 0)
                {
                    SetState<ClosingState>(updateContext);
                }
            }
        }

        void State_Closing_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimationSingleTag(Symbols.Close, updateContext);
        }

        void State_Closing_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Only after the close animation finishes does the door return to idle.
                SetState<IdleState>(updateContext);
            }
        }

        /// <summary>
        /// Hook for subclasses; the base door always allows opening by presence.
        /// </summary>
        public virtual bool CanOpen(UpdateContext updateContext)
        {
            return true;
        }

        /// <summary>
        /// Hook for subclasses; returning true opens the door regardless of CanOpen or who stands
        /// in the trigger area.
        /// </summary>
        public virtual bool DemandOpen(UpdateContext updateContext)
        {
            return false;
        }

        public bool ShouldOpen(UpdateContext updateContext)
        {
            if (DemandOpen(updateContext))
            {
                return true;
            }

            return CanOpen(updateContext) && AmbulatorsInTriggerArea(updateContext);
        }

        protected bool AmbulatorsInTriggerArea(UpdateContext updateContext)
        {
            List<Region> regions;
            // If the level has no regions under triggerRegion, TryGetValue leaves regions null and
            // the method returns false; an empty region list also gives false.
            updateContext.GameState.currentLevel.regions.TryGetValue(triggerRegion, out regions);

            foreach (Actor actor in updateContext.GameState.actors)
            {
                Ambulator amb = actor as Ambulator;
                if (amb != null && regions != null)
                {
                    foreach (Region region in regions)
                    {
                        if (region.Contains(amb))
                            return true;
                    }
                }
            }
            return false;
        }

        protected Character PlayerInTriggerArea(UpdateContext updateContext)
        {
            List<Region> regions;
            updateContext.GameState.currentLevel.regions.TryGetValue(triggerRegion, out regions);

            // Same region lookup as AmbulatorsInTriggerArea, but only updateContext.players are
            // checked, and the first one found in any trigger region, in list order, is returned,
            // or null.
            foreach (Character player in updateContext.players)
            {
                if (regions != null)
                {
                    foreach (Region region in regions)
                    {
                        if (region.Contains(player))
                            return player;
                    }
                }
            }
            return null;
        }
        public void SetAsOpened(UpdateContext updateContext)
        {
            SetState<Door.OpeningState>(updateContext);
            // Jumping to the last frame of the open animation puts the door straight into its open
            // pose instead of playing the opening through.
            this.currentAnimation.frame = this.currentAnimation.animation.FrameCount - 1;
        }
    }
}
