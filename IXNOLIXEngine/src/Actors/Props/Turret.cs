/*
 * A breakable turret that hides, pops up when a player stands on the side it faces away from, and
 * fires laser bullets. Nothing is drawn in Idle and it has no physics there. On DutyCycle(60)
 * ticks it may turn around and, if a player qualifies under ShouldAppear, move to Appear. From
 * Appear it may start Firing, which returns to Appear after three bullets, or go to Disappear once
 * no player qualifies; Disappear returns to Idle. Running out of health or a forced break sets
 * defeated, after which it never leaves Idle.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Props
{
    public class Turret : Prop
    {
        private bool defeated;
        /// <summary>
        /// Counts bullets in the current volley. Only Appear resets it to 0, when it starts a
        /// volley, and State_Firing_Update compares it with 3.
        /// </summary>
        private byte bulletsFired;
        public sealed override short StartingStamina
        {
            get
            {
                return 40;
            }
        }

        public Turret(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Turret(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }

        public override bool IsBreakable
        {
            get
            {
                return true;
            }
        }

        public override bool DisappearsWhenBroken
        {
            get
            {
                return true;
            }
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // The turret is solid only while firing or once its appear animation has finished, so
            // a hidden or still-rising turret cannot be collided with.
            if (CurrentState is FiringState || ((CurrentState is AppearState) && currentAnimation.Done))
                base.RegisterPhysics(updateContext);
        }

        public override void ForceBreak(UpdateContext updateContext)
        {
            base.ForceBreak(updateContext);
            defeated = true;
            SetState<DisappearState>(updateContext);
        }
        
        public override bool JigglesWhenHit
        {
            get
            {
                return false;
            }
        }
        public override bool FlashesWhenHit
        {
            get
            {
                return true;
            }
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            if (CurrentState is IdleState)
                return;
            base.Draw(drawContext, tag, sp);
        }

        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {

            // A turret at zero health is marked defeated and hides. defeated is never reset, so
            // Idle will not bring it back.
            if (HasNoHealth)
            {
                defeated = true;
                SetState<DisappearState>(updateContext);

            }
            base.OnHit(updateContext, attacker);
        }

        public override bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            Ambulator a = actor as Ambulator;
            if (a == null || a.team != Team.Evil)
            {
                // Everything counts as a target except evil-team Ambulators, this turret's own
                // bullets and other turrets.
                return !(actor is LaserBulletFromTurret) && !(actor is Turret);
            }
            return false;
        }

        #region Idle

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
            
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            base.State_Idle_Update(updateContext);
            if (defeated)
                return;

            // On a DutyCycle(60) tick there is a one-in-two chance of acting. When it acts, a
            // second coin flip may reverse the facing before any player is checked.
            if (updateContext.DutyCycle(60))
            {
                if (updateContext.random.NextBoolean())
                {
                    if (updateContext.random.NextBoolean())
                        facingLeft = !facingLeft;
                    foreach (Character chr in updateContext.players)
                    {
                        if (ShouldAppear(updateContext, chr))
                        {
                            SetState<AppearState>(updateContext);
                        }
                    }
                }
            }
        }
        private bool ShouldAppear(UpdateContext updateContext, Character player)
        {
            // True when the player is on the side opposite the facing. A right-facing turret at X
            // = 100 appears for a player at X = 80, and a left-facing one appears for a player at
            // X = 120. A player at equal X never qualifies.
            return !facingLeft && player.position.X < position.X ||
                facingLeft && player.position.X > position.X;
        }
        #endregion

        #region Appear

        protected class AppearState : StateProvider.State
        {
        }

        private void State_Appear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Appear_Update(UpdateContext updateContext)
        {
            // On a DutyCycle(60) tick, a coin flip starts a new volley.
            if (updateContext.DutyCycle(60) && updateContext.random.NextBoolean())
            {
                bulletsFired = 0;
                SetState<FiringState>(updateContext);
            }
            // If no player qualifies, the turret hides again; one qualifying player is enough to
            // keep it up.
            bool allClear = true;
            foreach (Character player in updateContext.players)
            {
                if (ShouldAppear(updateContext, player))
                {
                    allClear = false;
                }
            }
            if (allClear)
            {
                SetState<DisappearState>(updateContext);
            }
        }

        #endregion

        #region Disappear

        protected class DisappearState : StateProvider.State
        {
        }

        private void State_Disappear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Disappear), updateContext);
        }

        private void State_Disappear_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

        #endregion

        #region Firing

        protected class FiringState : StateProvider.State, IDoDamage
        {
            /// <summary>
            /// FiringState is handed to each LaserBulletFromTurret in
            /// State_Firing_AnimationTriggers, and this is its IDoDamage base damage.
            /// </summary>
            public byte BaseDamage
            {
                get { return 10; }
            }
        }

        private void State_Firing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Firing), updateContext);

            // Nudges the turret by DirectionX while it fires. Each begin is paired with the
            // subtraction in State_Firing_EndState.
            position.X += DirectionX;
        }

        private void State_Firing_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done && updateContext.DutyCycle(10))
            {
                if (bulletsFired == 3)
                {
                    SetState<AppearState>(updateContext);
                    // Jumps the appear animation to its last frame so the turret stays raised
                    // rather than replaying its rise.
                    currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
                }
                else
                {
                    // Re-enters Firing for the next shot, and its BeginState resets the firing
                    // animation.
                    SetState<FiringState>(updateContext, true);
                }
            }
        }

        private void State_Firing_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            position.X -= DirectionX;
        }

        private void State_Firing_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                OutgoingAttachment attachment = CurrentFrame.outgoingAttachments.GetBaseFallback();
                Position pos = attachment.position;
                if (facingLeft)
                {
                    // For a left-facing turret, the attachment point is flipped and then corrected
                    // by +2/-3. The bullet spawns at the turret's position plus this offset.
                    pos = pos.FlipX;
                    pos.X += 2;
                    pos.Y -= 3;
                }

                LaserBulletFromTurret bullet = new LaserBulletFromTurret(updateContext, this, GetState<FiringState>(), position + pos, !facingLeft);
                updateContext.Spawn(bullet);

                bulletsFired++;
            }
        }
        #endregion
    }
}
