/*
 * Places a lifter actor that copies a Calvin's animation set, facing and position and sits in
 * Idle. Every frame, Update looks for Calvin actors near it. Once a Calvin has been outside a
 * small box around the lifter, coming back onto the ground inside that box at a similar height
 * mounts him: he takes the lifter's place and facing, enters MountState, and the lifter is
 * destroyed. Hits never hurt it. TryTakeImpact spawns a block spark, plays the block sound,
 * records a small bump on the lifter and pushes a Character attacker back. In arena levels, Draw
 * adds an indicator frame once the current animation is done.
 */
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Bosses
{
    public sealed class MightyLifter : Actor, IHittable, ICountTowardsCombos
    {
        /// <summary>
        /// BumpX accumulates a pending bump here.
        /// </summary>
        private int bumpXPending;
        /// <summary>
        /// Plays the HidingPlaceIn animation from the lifter's set. Update ticks it and Draw shows
        /// its current frame.
        /// </summary>
        private AnimationPlayer indicatorPlayer;
        private bool inArena = false;
        /// <summary>
        /// Starts false so that a lifter created right at Calvin's position can't remount him at
        /// once. It becomes true the first time a Calvin is seen outside the box, and nothing shown
        /// resets it.
        /// </summary>
        private bool calvinLeftArea = false;

        #region Constructors
        /// <summary>
        /// Used only by Create. The Thing constructor below serves level-placed lifters.
        /// </summary>
        private MightyLifter(AnimationSet animationSet)
            : base(animationSet)
        {
            Animation animation = animationSet[new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.HidingPlaceIn)];
            this.indicatorPlayer = new AnimationPlayer(animation);
        }

        public MightyLifter(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            Animation animation = animationSet[new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.HidingPlaceIn)];
            this.indicatorPlayer = new AnimationPlayer(animation);
        }

        public static MightyLifter Create(UpdateContext updateContext, Calvin calvin)
        {
            MightyLifter mightyLifter = new MightyLifter(calvin.animationSet);
            mightyLifter.SetState<IdleState>(updateContext);
            mightyLifter.facingLeft = calvin.facingLeft;
            mightyLifter.position = calvin.position;
            return mightyLifter;
        }
        #endregion Constructors


        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            var offset = this.CurrentFrame.shadowOffset;
            // The shadow is shifted 3 in Y from the frame's shadow offset before it is registered.
            offset.Y -= 3;
            shadowCasterList.AddShadowCaster(this.animationSet.shadowLayers, this.animationSet.cachedShadowBounds, this.animationSet.physicsStartX, this.animationSet.physicsEndX,
                this.GetRenderPosition(sp), offset, this.facingLeft);
        }

        /// <summary>
        /// A push in the opposite direction, or a zero amount, discards what is pending instead of
        /// netting against it. For example, pending 2 plus 1 gives 3, but pending 2 with -1 gives
        /// -1. Because Math.Sign(0) is 0, a first push from 0 still starts from 0.
        /// </summary>
        public void BumpX(UpdateContext updateContext, int xAmount)
        {
            // Don't just add to bumpXAmount because we could have balancing forces
            // that actually cancel it out for a frame.
            if (Math.Sign(bumpXPending) != Math.Sign(xAmount))
            {
                this.bumpXPending = 0;
            }
            this.bumpXPending += xAmount;
        }


        #region Draw
        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            base.Draw(drawContext, tag, sp);

            // Check if we can draw somewhere
            if (this.currentAnimation.Done && this.inArena)
            {
                // The indicator sits at the render position offset in Y by the animation's bounds
                // height minus 10; a height of 40 gives +30.
                int verticalOffset = this.currentAnimation.animation.cachedBounds.Height - 10;
                Pixel3D.Position renderPosition = this.GetRenderPosition(sp);
                Pixel3D.Position renderIndicatorPosition = new Pixel3D.Position(renderPosition.X, renderPosition.Y + verticalOffset, renderPosition.Z);
                this.indicatorPlayer.CurrentFrame.Draw(drawContext, renderIndicatorPosition, false);
            }
        }
        #endregion Draw

        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            return true;
        }

        #region TakeImpact
        public bool TryTakeImpact(UpdateContext updateContext, System.Collections.Generic.List<string> triggers,
            Pixel3D.TransformedMaskData attackMask, Pixel3D.TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // Visual
            Microsoft.Xna.Framework.Rectangle bounds = attackMask.Bounds;
            // The spark point is the attack mask's leading edge on the side the attacker faces, at
            // its vertical middle. Subtracting the world zero makes it relative to the lifter.
            int attackX = (attacker.facingLeft) ? bounds.Left : bounds.Right - 1;
            int attackY = (bounds.Top + bounds.Bottom) / 2;
            Microsoft.Xna.Framework.Point zero = this.position.ToWorldZero;

            BlockSpark blockSpark = BlockSpark.Create(updateContext, this, attackX - zero.X, attackY - zero.Y);
            updateContext.Spawn(blockSpark);

            updateContext.PlayCueWorld(CueName.BlockSound, this);

            // The lifter itself is nudged by only 1: -1 when it faces the same way as the
            // attacker, +1 otherwise.
            int xAmount = (this.facingLeft == attacker.facingLeft) ? -1 : 1;
            this.BumpX(updateContext, xAmount);

            Character character = attacker as Character;
            if (character != null)
            {
                // The push equals the width of the overlap between the attack and hit bounds,
                // directed away from the lifter. An attacker on the left with a 6-pixel overlap
                // gets -6; with no overlap the width is 0.
                Microsoft.Xna.Framework.Rectangle intersect = Microsoft.Xna.Framework.Rectangle.Intersect(attackMask.Bounds, hitMask.Bounds);
                int amountToBump = Math.Abs(intersect.Width);
                if (attacker.position.X < this.position.X)
                {
                    amountToBump = -amountToBump;
                }
                //If the attack has reverse after completing, then
                //we should flip the amount to bump, so that the attack will bump back in the right direction.
                Character.SecondaryAttackState  attackState = attacker.CurrentState as Character.SecondaryAttackState;
                if (attackState != null && attackState.ReverseAfterCompleting)
                {
                    amountToBump = -amountToBump;
                }

                character.BumpX(updateContext, amountToBump);
            }

            // Every impact is reported as taken, even though it deals no damage.
            return true;
        }
        #endregion TakeImpact

        #region Update
        public override void Update(UpdateContext updateContext)
        {
            // Refreshed each frame, because the level behaviour can change.
            this.inArena = updateContext.GameState.currentLevelBehaviour.IsArena;

            this.indicatorPlayer.Tick();
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Calvin calvin = actor as Calvin;
                if (calvin != null)
                {
                    // Only Calvins that are not already in a lifter and can respond to input are
                    // checked.
                    if (!calvin.inLifter && !(calvin.CurrentState is Ambulator.ICantRespondToOutsideInput) )
                    {
                        // Check intersections
                        if (Math.Abs(calvin.position.X - this.position.X) < 14 && calvin.position.Z >= this.position.Z - 2 && calvin.position.Z <= this.position.Z)
                        {
                            // Mounting also needs Calvin on the ground within 10 in Y, and a prior
                            // exit from the box.
                            if (calvin.OnGround && Math.Abs(calvin.position.Y - this.position.Y) <= 10 && this.calvinLeftArea)
                            {
                                // Just put it on the mighty lifter...
                                calvin.facingLeft = this.facingLeft;
                                calvin.position = this.position;
                                calvin.SetState<Calvin.MountState>(updateContext);
                                // The lifter is destroyed once Calvin has taken its place.
                                updateContext.Destroy(this);
                            }
                        }
                        else
                        {
                            // Any Calvin outside the box sets this, even if it is not the one that
                            // later mounts.
                            this.calvinLeftArea = true;
                        }
                    }
                }
            }
            base.Update(updateContext);
        }
        #endregion Update

        #region Idle State
        class IdleState : StateProvider.State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The idle look is chosen by the Empty, Idle and Lifter tags together.
            this.SetAnimation(new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.Empty, IXNOLIX.Engine.Symbols.Idle, IXNOLIX.Engine.Symbols.Lifter), updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
        }
        #endregion Idle State
    }
}
