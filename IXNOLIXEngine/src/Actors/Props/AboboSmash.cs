/*
 * A breakable wall that spawns an Abobo. It stays idle and undrawn until the closest alive
 * opponent found for Team.Evil comes near. It then plays a start animation that throws rubble and
 * shakes the screen, spawns an Abobo or a boss, and switches to EndState to show the broken wall.
 * Update then watches the actors list: once the spawned Abobo is gone, active is cleared and the
 * reference is dropped. AlreadyHappened skips straight to the broken look with its rubble.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Props
{
    public class AboboSmash : Actor
    {
        /// <summary>
        /// Null until the start animation spawns one, and null again after the spawned Abobo leaves
        /// the actors list.
        /// </summary>
        public Abobo abobo;
        /// <summary>
        /// State_Idle_Update does nothing while this is false.
        /// </summary>
        public bool active = true;
        private readonly bool concrete;
        private readonly bool cropped;
        private readonly AboboType type;
        /// <summary>
        /// Not set by either constructor. When true, the boss is created at this prop's own
        /// position instead of the offset one.
        /// </summary>
        public bool createBoss;

        public AboboSmash(AnimationSet animationSet) : base(animationSet)
        {
        }

        public AboboSmash(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.cropped = thing.properties.GetBoolean(Symbols.Cropped);
            this.concrete = thing.properties.GetBoolean(Symbols.Concrete);
            // A missing Type reads as 0. Any value outside White, Green and Black passes this cast
            // and throws only when the start tags are built.
            this.type = (AboboType)thing.properties.GetByte(Symbols.Type).GetValueOrDefault(0);

            SetState<IdleState>(updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // The check runs only after spawning, while in EndState, and only while abobo is still
            // set.
            if (this.abobo != null && this.CurrentState is EndState)
            {
                bool desotryMyself = true;
                // Scans the whole actors list, because the spawned Abobo is tracked only by this
                // reference.
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    if (actor == this.abobo)
                    {
                        desotryMyself = false;
                        break;
                    }
                }

                if (desotryMyself)
                {
                    this.active = false;
                    this.abobo = null;
                }
            }
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, this.animationSet, true, false, false, false);
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            // Nothing is drawn before the wall breaks.
            if (this.CurrentState is IdleState)
            {
                return;
            }

            Position renderPosition = this.GetRenderPosition(sp);
            // Draws 29 units lower in Y than the render position.
            Position pos = new Position(renderPosition.X, renderPosition.Y - 29, renderPosition.Z);

            this.currentAnimation.CurrentFrame.Draw(drawContext, pos, facingLeft);
        }

        public class IdleState : StateProvider.State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            // A peaceful game or an inactive prop never triggers.
            if (updateContext.GameState.peaceful || !this.active)
            {
                return;
            }

            Character player = NavigationHelpers.GetClosestAliveOpponent(this, this.position, Team.Evil,
                updateContext, false);
            if (player != null)
            {
                // In AboboGallery the trigger ignores Z and allows 50 in X. Elsewhere it needs X
                // within 20 and Z within 50. Y must be within 10 in both cases. Example: a player
                // 30 away in X triggers the wall only in the gallery.
                if (updateContext.GameState.currentLevelBehaviour is AboboGallery)
                {
                    if (Math.Abs(player.position.X - this.position.X) < 50 &&
                        Math.Abs(player.position.Y - this.position.Y) < 10)
                    {
                        this.SetState<StartState>(updateContext);
                    }
                }
                else
                {
                    if (Math.Abs(player.position.X - this.position.X) < 20 &&
                        Math.Abs(player.position.Z - this.position.Z) < 50 &&
                        Math.Abs(player.position.Y - this.position.Y) < 10)
                    {
                        this.SetState<StartState>(updateContext);
                    }
                }
            }
        }

        public class StartState : StateProvider.State
        {
        }

        private void State_Start_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Records for the story that the empty classroom wall was broken.
            if (updateContext.GameState.currentLevelBehaviour is RiverCityHighEmptyClass)
            {
                updateContext.GameState.storyProgress.aboboBrokeThroughEmptyClassroom = true;
            }

            this.SetAnimation(
                this.cropped ? this.GetCroppedStartTags() : this.GetStartTags(),
                updateContext);
        }

        private TagSet GetStartTags()
        {
            switch (this.type)
            {
                case AboboType.White:
                    return new TagSet(Symbols.Start);
                case AboboType.Green:
                    return new TagSet(Symbols.Start, Symbols.Abogreen);
                case AboboType.Black:
                    return new TagSet(Symbols.Start, Symbols.Abobro);
                default:
                    // Reached only for a type value outside the three handled ones.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private TagSet GetCroppedStartTags()
        {
            switch (this.type)
            {
                case AboboType.White:
                    return new TagSet(Symbols.StartCropped);
                case AboboType.Green:
                    return new TagSet(Symbols.StartCropped, Symbols.Abogreen);
                case AboboType.Black:
                    return new TagSet(Symbols.StartCropped, Symbols.Abobro);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void State_Start_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                // Example: at X 200 with DirectionX 1 the Abobo appears at X 196, and at Z 3 less
                // than the prop.
                Position aboboPosition = new Position(this.position.X - 3 - DirectionX, this.position.Y, this.position.Z - 3);
                
                if (this.createBoss)
                {
                    this.abobo = Abobo.CreateBoss(updateContext, this.position, Team.Evil);
                }
                else
                {
                    this.abobo = Abobo.Create(
                    updateContext,
                    aboboPosition,
                    this.type,
                    ControllerType.Combat,
                    Team.Evil);
                }

                this.abobo.facingLeft = this.facingLeft;

                // Added straight to GameState.actors, the same list Update scans for it.
                updateContext.GameState.actors.Add(abobo);
                this.SetState<EndState>(updateContext);
            }
        }

        private void State_Start_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // These triggers come from the start animation's frames, so rubble and shake follow
            // the animation's timing.
            if (triggers.Contains(Symbols.Bricks))
            {
                // Rubble is placed at Y 15 from the wall during the live break, but at
                // -1·DirectionX, -11 in AlreadyHappened.
                PermanentEffect rubble = this.CreateRubble(updateContext, 0, 15);
                updateContext.Spawn(rubble);
            }
            if (triggers.Contains(Symbols.GroundSmash))
            {
                updateContext.GroundThumpScreenShake();
            }
        }

        public class EndState : StateProvider.State
        {
        }

        private void State_End_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Shifts by DirectionX in X and by 26 in Y every time the state begins. Both the live
            // break and AlreadyHappened enter it once.
            this.position.X += this.DirectionX;
            this.position.Y += 26;

            this.SetAnimation(
                this.cropped
                    ? new TagSet(Symbols.EndCropped)
                    : new TagSet(Symbols.End),
                updateContext);
        }

        private void State_End_Update(UpdateContext updateContext)
        {
        }

        /// <summary>
        /// No Abobo is created on this path, so abobo stays null and Update never clears active.
        /// </summary>
        public void AlreadyHappened(UpdateContext updateContext)
        {
            this.SetState<EndState>(updateContext);

            PermanentEffect rubble = this.CreateRubble(updateContext, -1 * DirectionX, -11);

            // The rubble is marked as already happened before it is spawned, so it appears
            // settled.
            rubble.AlreadyHappened(updateContext);
            updateContext.Spawn(rubble);
        }

        private PermanentEffect CreateRubble(UpdateContext updateContext, int deltaX, int deltaY)
        {
            PermanentEffect rubble;
            // The concrete property picks concrete rubble over bricks for both the live break and
            // AlreadyHappened.
            if (!this.concrete)
            {
                rubble = Bricks.Create(updateContext, this, deltaX, deltaY);
            }
            else
            {
                rubble = Engine.Actors.Effects.Concrete.Create(updateContext, this, deltaX, deltaY);
            }
            return rubble;
        }
    }
}
