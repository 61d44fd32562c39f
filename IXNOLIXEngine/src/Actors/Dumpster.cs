/*
 * A dumpster prop that players can hide in. It opens when a player comes near while the wanted
 * level is above zero and the level allows hiding. Once fully open it hides any player standing on
 * it, and it closes again 120 frames later. Two empty state classes drive the lid: Opening and
 * Closing play their animations, and the dumpster counts as open or closed only once the matching
 * animation reaches its last frame. An indicator is drawn above it while at least one player could
 * still hide.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
    public class Dumpster : Prop
    {
        WantedLevel wantedLevel;
        AnimationPlayer indicatorPlayer;

        bool shouldOpen;
        bool shouldShowIndicator;
        public Dumpster(AnimationSet animationSet) : base(animationSet)
        {
            var animation = animationSet[new TagSet(Symbols.HidingPlaceIn)];
            indicatorPlayer = new AnimationPlayer(animation);
        }

        public Dumpster(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            var animation = animationSet[new TagSet(Symbols.HidingPlaceIn)];
            indicatorPlayer = new AnimationPlayer(animation);

            // Dumpsters placed in a level start shut, with the close animation already on its last
            // frame so IsClosed is true at once.
            SetAsClosed(updateContext);
        }

        public void Open(UpdateContext updateContext)
        {
            // Entering Opening again would restart the open animation, so repeat calls while
            // opening are ignored.
            if (!(CurrentState is OpeningState))
            {
                SetState<OpeningState>(updateContext, false);
            }
        }
        public void Close(UpdateContext updateContext)
        {
            if (!(CurrentState is ClosingState))
            {
                openedAt = -1;
                SetState<ClosingState>(updateContext, false);
            }
        }
        protected class OpeningState : StateProvider.State
        { }
        protected class ClosingState : StateProvider.State
        { }
        public bool IsOpen
        {
            get
            {
                // This is true only once the opening animation reaches its last frame; a dumpster
                // still mid-animation counts as neither open nor closed.
                return CurrentState is OpeningState && this.currentAnimation.OnLastFrame;
            }
        }
        public bool IsClosed
        {
            get
            {
                return CurrentState is ClosingState && this.currentAnimation.OnLastFrame;
            }
        }
        private void SetAsClosed(UpdateContext updateContext)
        {
            SetState<ClosingState>(updateContext, false);
            SetAnimationSingleTag(Symbols.Close, updateContext);
            // Jumping to the final frame skips the closing motion.
            currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
        }
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            // Hits are ignored while the lid is fully open.
            if (IsOpen) return;
            base.OnHit(updateContext, attacker);
        }
        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            base.Draw(drawContext, tag, sp);
            if (shouldShowIndicator)
            {
                var renderPosition = GetRenderPosition(sp);
                // The indicator floats 70 units above the dumpster's smoothed render position.
                var indicatorPosition = new Position(renderPosition.X, renderPosition.Y + 70, renderPosition.Z);
                indicatorPlayer.CurrentFrame.Draw(drawContext, indicatorPosition, false);
            }
        }
        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            // Opening is allowed only while the wanted level is above zero and the current level
            // lets players hide. Otherwise the indicator is hidden and stops ticking.
            shouldOpen = (byte) updateContext.GameState.storyProgress.wantedLevel>0 && updateContext.GameState.currentLevelBehaviour.PlayersCanHide(updateContext);

            if (shouldOpen)
            {
                indicatorPlayer.Tick();
            }
            else
            {
                shouldShowIndicator = false;
            }
            if (IsOpen)
            {
                // While fully open, every player stacked on top of the dumpster is hidden inside
                // it.
                foreach (var actor in updateContext.physics.GetStackChildren(this))
                {
                    var p = actor.AsPlayer;
                    if (p != null)
                    {
                        p.BecomeHidden(updateContext,this);
                    }
                }
            }
            if (shouldOpen)
            {
                shouldShowIndicator = false;
                foreach (var player in updateContext.players)
                {
                    if (!(player.CurrentState is Character.HidingState))
                    {
                        shouldShowIndicator = true;
                        break;
                    }
                }

                foreach (var player in updateContext.players)
                {
                    if (!(player.CurrentState is Character.HidingState))
                    {
                        // A player who is not already hiding opens the lid when their physics X
                        // extent overlaps the dumpster's extent widened by 5 on each side, and
                        // their Z lies within its Z extent widened by 5. For example, a dumpster
                        // at X 100 with extent -20 to 20 accepts player extents that touch 75 to
                        // 125.
                        if (player.position.X + player.animationSet.physicsEndX >= this.position.X + animationSet.physicsStartX - 5 &&
                            player.position.X + player.animationSet.physicsStartX <= position.X + animationSet.physicsEndX + 5 &&
                            player.position.Z >= position.Z + animationSet.physicsStartZ - 5 &&
                            player.position.Z <= position.Z + animationSet.physicsEndZ + 5)
                        {
                            Open(updateContext);
                            break;
                        }
                    }
                }
            }
         
            // openedAt is -1 while no timer runs. Opening stamps it once fully open, and Close
            // resets it when closing starts. Close ignores repeat calls while closing, so calling it
            // every tick after 120 frames does not restart the animation.
            if (openedAt > -1)
            {
                if (updateContext.TimeElapsed(openedAt, 120))
                {
                    Close(updateContext);
                }
            }
        }

        private int openedAt = -1;

        protected void State_Opening_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Open), updateContext);
        }
        protected void State_Opening_Update(UpdateContext updateContext)
        {
            // The open time is stamped only on the first tick the lid is fully open, so the
            // 120-frame countdown starts then and not when opening began.
            if (IsOpen && openedAt == -1)
            {
                openedAt = updateContext.GameState.frameCounter;
            }
        }

        protected void State_Closing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Close), updateContext);
        }
        protected void State_Closing_Update(UpdateContext updateContext)
        {
            // Finishing the close also clears the timer.
            if (IsClosed)
            {
                openedAt = -1;
            }
        }

        /// <summary>
        /// The head variants swap the animation without changing state, so IsOpen and IsClosed
        /// still follow the state that was last set.
        /// </summary>
        public void NoHeads(UpdateContext updateContext)
        {
            SetAsClosed(updateContext);
        }

        public void OneHead(UpdateContext updateContext)
        {
            ResetAnimation(new TagSet(Symbols.One, Symbols.Idle), updateContext);
        }

        public void TwoHeads(UpdateContext updateContext)
        {
            ResetAnimation(new TagSet(Symbols.Two, Symbols.Idle), updateContext);
        }
    }
}
