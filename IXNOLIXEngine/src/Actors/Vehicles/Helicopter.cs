/*
 * An ambient-sound vehicle actor that flies sideways at 3 units per tick and carries up to four
 * Character passengers, each pinned to an attachment point named One to Four on its current frame.
 * While it has passengers and has crossed a fixed X mark, it descends and drops them from the
 * fourth slot down, using a drop style that depends on its type. Once all passengers are gone, it
 * climbs back to patrol height and flies on until it leaves the camera bounds, where it is
 * destroyed. On each Update, passenger slots whose character has left the riding state are
 * cleared. Drawing merges the riding passengers into the helicopter's own sort bounds and draws
 * them between its before-attachment and after-attachment layers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Vehicles
{
    public class Helicopter : Actor, IAmbientSoundSource
    {
        private static readonly TagSet PoliceTags = new TagSet(Symbols.Cops);
        private static readonly TagSet MilitaryTags = new TagSet(Symbols.Military);
        private static readonly TagSet RichKidTags = new TagSet(Symbols.RichKid);

        /// <summary>
        /// Used as both a plain Y limit and a height above ground while descending to drop
        /// passengers.
        /// </summary>
        public const int ApproachHeightFromGround = 50;
        /// <summary>
        /// Height above ground the helicopter climbs back to after a drop-off.
        /// </summary>
        public const int PatrolHeightFromGround = 200;

        /// <summary>
        /// Both draw tags are 0, so the one switch case in Draw handles every draw.
        /// </summary>
        private const int drawTagOtherMain = 0;
        private const int drawTagSelf = 0;

        public Helicopter(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Helicopter(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public bool HasPassengers => passenger1 != null || passenger2 != null || passenger3 != null || passenger4 != null;

        /// <summary>
        /// List passed to TryHitSomething on every idle update. Each passenger is added once when
        /// boarding and is not removed when it leaves.
        /// </summary>
        private readonly List<Actor> hitByContinousEffect = new List<Actor>();

        private HelicopterType type;
        /// <summary>
        /// 1 while climbing after a drop-off, -1 while descending to drop passengers, 0 while
        /// flying level.
        /// </summary>
        private sbyte yDirection;

        /// <summary>
        /// Frame counter value of the latest passenger drop, or -1 when no drop-off is under way.
        /// It is reset to -1 once the helicopter resumes level flight after climbing.
        /// </summary>
        private int dropOffStartedAt = -1;

        public bool DroppingOff => dropOffStartedAt != -1 && HasPassengers;
        public bool DroppedOff => dropOffStartedAt != -1 && !HasPassengers;

        private Character passenger1;
        private Character passenger2;
        private Character passenger3;
        private Character passenger4;

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, true, true, true, true);
        }

        /// <summary>
        /// A new helicopter has no ambient sound yet, so the null check always builds the looping
        /// helicopter sound from the cue's volume, pitch and pan. Setting IdleState at the end
        /// picks the animation for the type.
        /// </summary>
        public static Helicopter Create(UpdateContext updateContext, HelicopterType type, Position position, bool facingLeft)
        {
            var helicopter = new Helicopter(updateContext.Definitions.helicopter) {type = type, position = position, facingLeft = facingLeft};

            if (helicopter.helicopterAmbientSound == null)
            {
                var cue = updateContext.Definitions.GetCue(CueName.HelicopterLoopSound, helicopter);
                var sound = updateContext.Definitions.GetSound(cue, 0);

                helicopter.helicopterAmbientSound = new AmbientSound(sound, 300, cue.volume, cue.pitch, cue.pan);
            }

            helicopter.SetState<IdleState>(updateContext);
            return helicopter;
        }

        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // The Z test is half-open: an actor exactly at position.Z + physicsEndZ is out of
            // range.
            return actor.position.Z >= this.position.Z + animationSet.physicsStartZ && actor.position.Z < this.position.Z + animationSet.physicsEndZ;
        }

        private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            TagSet tags;
            switch (type)
            {
                case HelicopterType.Police:
                    tags = PoliceTags;
                    break;

                case HelicopterType.Military:
                    tags = MilitaryTags;
                    break;

                case HelicopterType.RichKids:
                    tags = RichKidTags;
                    break;

                default:
                    // Any HelicopterType besides Police, Military and RichKids has no animation
                    // tags and throws.
                    throw new ArgumentOutOfRangeException();
            }

            SetAnimation(tags, updateContext);
        }

        public bool IsAscending => yDirection == 1;

        public bool IsDescending => yDirection == -1;

        protected class IdleState : State
        {
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            CombatFunctions.TryHitSomething(this, updateContext, null, 10,
                                            hitByContinousEffect);


            // 10000 is passed in and also tested for below; on a pit level, a result of 10000 is
            // treated as ground at 0.
            var groundHeight = updateContext.physics.GetGroundHeightAt(position.X, position.Z, 10000,
                                                                       10000, this);

            // Empty branch. After a drop-off, while the ground is known and the helicopter is
            // below ground + 200, it climbs 1 per tick. When that no longer holds, or when no
            // drop-off happened, it clears the drop-off marker and flies sideways. Example: ground
            // 0 and Y 50 gives 150 ticks of climbing before it moves on.
            if (!HasPassengers)
            {
                var ground = updateContext.GameState.currentLevel.isAPitLevel && groundHeight == 10000 ? 0 : groundHeight;
                var targetHeight = ground + PatrolHeightFromGround;

                if (dropOffStartedAt != -1 && ground < 10000 && position.Y < targetHeight)
                {
                    position.Y += 1;
                    yDirection = 1;
                }
                else
                {
                    yDirection = 0;
                    dropOffStartedAt = -1;
                    position.X += this.DirectionX * 3;
                    SetFacingFromMotion(DirectionX);
                }
            }
            else if (!facingLeft ? position.X >= -58 : position.X < 58)
            {
                // The descent stops when Y reaches groundHeight or 50, whichever is higher. Drops
                // start once Y is at or below groundHeight + 50, so with ground 0 both limits meet
                // at 50.
                if (position.Y > groundHeight && position.Y > ApproachHeightFromGround)
                {
                    position.Y -= 1;
                    yDirection = -1;
                }

                var height = groundHeight + ApproachHeightFromGround;

                if (position.Y <= height)
                {
                    if (dropOffStartedAt == -1)
                    {
                        // The first drop happens at once and stamps the frame. Each later drop
                        // waits on TimeElapsed measured from the latest stamp with a 10-frame
                        // span. Slots are tried from passenger4 down to passenger1.
                        var first = passenger4 ?? passenger3 ?? passenger2 ?? passenger1;
                        DropPassenger(updateContext, first);
                        dropOffStartedAt = updateContext.GameState.frameCounter;
                    }

                    while (HasPassengers && updateContext.TimeElapsed(dropOffStartedAt, 10))
                    {
                        var first = passenger4 ?? passenger3 ?? passenger2 ?? passenger1;
                        // DropPassenger only changes the passenger's state. The slot stays filled
                        // until UpdatePassengerState sees the character has left
                        // RidingHelicopterState.
                        DropPassenger(updateContext, first);
                        dropOffStartedAt = updateContext.GameState.frameCounter;
                    }
                }
            }
            else
            {
                yDirection = 0;
                position.X += this.DirectionX * 3;
                SetFacingFromMotion(DirectionX);
            }


            // The left exit allows twice the physics width past the camera edge and the right exit
            // allows one width. Example: width 40, bounds.Left 0, facing left: destroyed once X <
            // -80.
            var width = animationSet.physicsEndX - animationSet.physicsStartX;
            var bounds = updateContext.GameState.currentLevel.cameraBounds;
            if (facingLeft && position.X < bounds.Left - width * 2 ||
                !facingLeft && position.X > bounds.Right + width)
            {
                updateContext.Destroy(this);
            }
        }

        private void DropPassenger(UpdateContext updateContext, Character passenger)
        {
            switch (type)
            {
                case HelicopterType.Police:
                    passenger.SetState<Ambulator.FallingState>(updateContext);
                    // Raising the fall-start Y by lowering it 10 on top of the falling state gives
                    // police passengers a shorter recorded fall height.
                    passenger.fallingFromY -= 10;
                    break;

                case HelicopterType.Military:
                    // Military passengers get a fixed packed vertical velocity, lose any Z
                    // velocity, and roll out in a ballistic barrel roll.
                    passenger.velocityY = new PackedVelocity(1024);
                    passenger.velocityZ.Reset();
                    passenger.SetAnimation(new TagSet(Symbols.Rolling), updateContext);
                    passenger.SetState<Character.BallisticBarrelRollState>(updateContext);
                    break;

                case HelicopterType.RichKids:
                    passenger.SetState<Ambulator.JumpingState>(updateContext);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each AddPassenger method overwrites its slot without checking what was there.
        /// </summary>
        public void AddPassenger1(UpdateContext updateContext, Character passenger)
        {
            this.passenger1 = passenger;
            AddPassenger(updateContext, passenger, Symbols.One);
        }

        public void AddPassenger2(UpdateContext updateContext, Character passenger)
        {
            this.passenger2 = passenger;
            AddPassenger(updateContext, passenger, Symbols.Two);
        }

        public void AddPassenger3(UpdateContext updateContext, Character passenger)
        {
            this.passenger3 = passenger;
            AddPassenger(updateContext, passenger, Symbols.Three);
        }

        public void AddPassenger4(UpdateContext updateContext, Character passenger)
        {
            this.passenger4 = passenger;
            AddPassenger(updateContext, passenger, Symbols.Four);
        }

        private void AddPassenger(UpdateContext updateContext, Character passenger, string symbol)
        {
            // Puts the passenger in the riding state, makes it face the same way as the
            // helicopter, snaps it to the named attachment point, and adds it once to the
            // continuous-hit list.
            passenger.SetState<Ambulator.RidingHelicopterState>(updateContext);
            passenger.facingLeft = facingLeft;

            UpdatePassengerAttachment(updateContext, passenger, symbol);

            if (!hitByContinousEffect.Contains(passenger))
                hitByContinousEffect.Add(passenger);
        }

        public override void Update(UpdateContext updateContext)
        {
            // Order per tick: base update, then re-pin every passenger to its current attachment
            // point, then clear slots whose character is no longer riding.
            base.Update(updateContext);

            UpdateAttachmentState(updateContext);
            UpdatePassengerState(updateContext);
        }

        private void UpdatePassengerState(UpdateContext updateContext)
        {
            // Releasing a passenger breaks its incoming and outgoing connections, moves it 1 unit
            // down in Z and empties the slot, which is what makes HasPassengers turn false.
            if (passenger1 != null && (!(passenger1.CurrentState is Ambulator.RidingHelicopterState)))
            {
                passenger1.ExternalBreakIncomingConnection(updateContext);
                passenger1.ExternalBreakOutgoingConnection(updateContext);
                passenger1.position.Z -= 1;
                passenger1 = null;
            }

            if (passenger2 != null && (!(passenger2.CurrentState is Ambulator.RidingHelicopterState)))
            {
                passenger2.ExternalBreakIncomingConnection(updateContext);
                passenger2.ExternalBreakOutgoingConnection(updateContext);
                passenger2.position.Z -= 1;
                passenger2 = null;
            }

            if (passenger3 != null && (!(passenger3.CurrentState is Ambulator.RidingHelicopterState)))
            {
                passenger3.ExternalBreakIncomingConnection(updateContext);
                passenger3.ExternalBreakOutgoingConnection(updateContext);
                passenger3.position.Z -= 1;
                passenger3 = null;
            }

            if (passenger4 != null && (!(passenger4.CurrentState is Ambulator.RidingHelicopterState)))
            {
                passenger4.ExternalBreakIncomingConnection(updateContext);
                passenger4.ExternalBreakOutgoingConnection(updateContext);
                passenger4.position.Z -= 1;
                passenger4 = null;
            }
        }

        private void UpdateAttachmentState(UpdateContext updateContext)
        {
            UpdatePassengerAttachment(updateContext, passenger1, Symbols.One);
            UpdatePassengerAttachment(updateContext, passenger2, Symbols.Two);
            UpdatePassengerAttachment(updateContext, passenger3, Symbols.Three);
            UpdatePassengerAttachment(updateContext, passenger4, Symbols.Four);
        }

        public void UpdatePassengerAttachment(UpdateContext updateContext, Character passenger, string symbol)
        {
            if (passenger != null)
            {
                // Looks up the frame's outgoing attachment with the slot's symbol. If the frame
                // has no such attachment, the passenger is left where it is and no deferred
                // attachment is made.
                var attachment = currentAnimation.CurrentFrame.outgoingAttachments[symbol];
                if (attachment != null)
                {
                    passenger.SetAttachedPosition(this, attachment);
                    // A passenger that already has a deferred attachment in this update context
                    // keeps its first entry.
                    if (!updateContext.deferredAttachments.ContainsKey(passenger))
                        updateContext.deferredAttachments.Add(passenger,
                                                              new DeferredAttachment {owner = this, outgoingAttachment = attachment});
                }
            }
        }

        /// <summary>
        /// Registers a single sort entry whose bounds cover the helicopter and every riding
        /// passenger. The passengers are then drawn from inside Draw instead of through their own
        /// entries.
        /// </summary>
        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
        {
            var myBounds = currentAnimation.animation.GetBoundsInWorld(position, facingLeft);
            myBounds = RegisterToDrawPassenger(sortedDrawList, sp, myBounds, passenger1);
            myBounds = RegisterToDrawPassenger(sortedDrawList, sp, myBounds, passenger2);
            myBounds = RegisterToDrawPassenger(sortedDrawList, sp, myBounds, passenger3);
            myBounds = RegisterToDrawPassenger(sortedDrawList, sp, myBounds, passenger4);

            sortedDrawList.Add(this, drawTagSelf, GetRenderPosition(sp), facingLeft, animationSet, myBounds);
        }

        private static Bounds RegisterToDrawPassenger(SortedDrawList sortedDrawList, ISortSmoothProvider sp, Bounds myBounds, Character passenger)
        {
            // Only passengers still in the riding state widen the bounds, measured at their render
            // positions.
            if (passenger != null && (passenger.CurrentState is Ambulator.RidingHelicopterState))
            {
                var renderPosition = passenger.GetRenderPosition(sp);
                var passengerBounds = passenger.currentAnimation.animation.GetBoundsInWorld(renderPosition, passenger.facingLeft);

                myBounds = myBounds.Combine(passengerBounds);
            }

            return myBounds;
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            var renderPosition = GetRenderPosition(sp);

            switch (tag)
            {
                case drawTagSelf:
                    currentAnimation.CurrentFrame.DrawBeforeAttachment(drawContext, renderPosition, facingLeft, Color.White);
                    
                    this.DrawPassenger(drawContext, sp, renderPosition, passenger1);
                    this.DrawPassenger(drawContext, sp, renderPosition, passenger2);
                    this.DrawPassenger(drawContext, sp, renderPosition, passenger3);
                    this.DrawPassenger(drawContext, sp, renderPosition, passenger4);
                    break;
            }
        }

        private void DrawPassenger(DrawContext drawContext, IDrawSmoothProvider sp, Position renderPosition, Character passenger)
        {
            // Passengers without a heightmap are drawn here, between the helicopter's two layers.
            if (passenger != null && passenger.animationSet.Heightmap == null)
            {
                passenger.Draw(drawContext, 0, sp);
            }

            // The after-attachment layer is drawn for an empty slot, a passenger without a
            // heightmap, or a frame that can't draw layers above sorted attachees. Because this
            // runs once per slot, that layer can be drawn up to four times in one Draw.
            if (passenger == null || passenger.animationSet.Heightmap == null || !this.currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees)
            {
                currentAnimation.CurrentFrame.DrawAfterAttachment(drawContext, renderPosition, facingLeft, Color.White);
            }
        }

        AmbientSound IAmbientSoundSource.AmbientSound => helicopterAmbientSound;
        Position IAmbientSoundSource.Position => position;
        /// <summary>
        /// As a sound source it always reports facing right and supplies no animation set.
        /// </summary>
        bool IAmbientSoundSource.FacingLeft => false;
        AnimationSet IAmbientSoundSource.AnimationSet => null;

        private AmbientSound helicopterAmbientSound;
    }
}
