/*
 * Runs a delayed damaging effect that stays hidden until its countdown ends. It then plays Appear
 * followed by either Charge or the Tackle, TackleFall and TackleLand sequence, hitting whatever it
 * touches in each attack state and destroying itself when the last animation ends. Movement
 * follows the animation's per-tick position deltas through physics, and Appear and Charge also
 * apply gravity through MoveTryFallToGround. Predict replays the same sequence from animation data
 * alone to fill the AI's danger buffer, and GetMovePrediction feeds it the live state, frame and
 * tick.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.Actors
{
    public class Croc : CombatEffect, IDamageSource
    {
        /// <summary>
        /// Fixed at construction, this picks the path after Appear: true leads to Tackle,
        /// TackleFall and TackleLand, and false leads to Charge.
        /// </summary>
        bool tackle;

        /// <summary>
        /// Ticks left before the croc appears; while it is nonzero, Update, drawing and shadow
        /// registration all do nothing, and prediction shifts its start by this many ticks.
        /// </summary>
        byte delay;

        public Croc(UpdateContext updateContext, Character owner, StateProvider.State damageSource, Pixel3D.Position position, bool facingLeft, byte delay, bool tackle)
            : base(updateContext.GameState.definitions.croc, owner, damageSource)
        {
            this.position = position;
            this.facingLeft = facingLeft;
            this.delay = delay;

            this.tackle = tackle;

            // With no delay the croc enters Appear at once; otherwise Update sets Appear when the
            // countdown reaches zero.
            if (delay == 0)
                this.SetState<AppearState>(updateContext);
        }

        /// <summary>
        /// Vertical speed used by MoveTryFallToGround. It is reset on landing or on hitting a
        /// ceiling, and cleared when TackleFall begins.
        /// </summary>
        public PackedVelocity velocityY;

        public override void Update(UpdateContext updateContext)
        {
            // Example: a delay of 3 goes to 2, then 1, then 0 on the third call, which sets Appear
            // and returns; the animation starts ticking on the fourth call.
            if (this.delay > 0)
            {
                this.delay--;
                if (this.delay == 0)
                {
                    // This must be done immediately after the igniter animation
                    // so Update and Draw agree on the state:
                    this.SetState<AppearState>(updateContext);
                }

                // DO NOT TICK ANY ANIMATIONS!
                return;
            }

            this.TickAnimation(updateContext);

            // move like a moving platform:
            this.StateMethods.Update(this, updateContext);

            // The animation's own per-tick delta is mirrored on X when facing left and passed
            // through TryMove, so level geometry can block it; ground snapping follows the current
            // frame's flag.
            Pixel3D.Position delta = this.currentAnimation.PositionDeltaThisTick();
            if (delta != Pixel3D.Position.Zero)
            {
                if (facingLeft)
                    delta.X = -delta.X;
                CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);
                CharacterPhysics.TryMove(ref cpi, updateContext.physics, delta, this.currentAnimation.CurrentFrame.SnapToGround, ref position);
            }
        }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            if (this.delay > 0)
            {
                // don't draw
                return;
            }

            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, Pixel3D.Animations.IDrawSmoothProvider sp)
        {
            if (this.delay > 0)
            {
                // don't draw
                return;
            }

            // The shadow uses the shared character shadow, spans the animation set's physics X
            // range and flips with facing.
            shadowCasterList.AddShadowCaster(
                definitions.characterShadow.shadowLayers,
                definitions.characterShadow.cachedShadowBounds,
                this.animationSet.physicsStartX,
                this.animationSet.physicsEndX,
                GetRenderPosition(sp),
                this.CurrentFrame.shadowOffset,
                facingLeft);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // Registered as a mover with its animation set rather than as static geometry.
            updateContext.physics.AddMover(this, this.animationSet);
        }

        private void TryHitSomething(UpdateContext updateContext)
        {
            // Called every tick from Charge, Tackle, TackleFall and TackleLand; damage is
            // recomputed from GetDamage each time and hits are attributed to Owner.
            short damage = GetDamage(updateContext);

            CombatFunctions.TryHitSomething(
                @this: this,
                updateContext: updateContext,
                owner: Owner,
                damage: damage,
                hitByContinuousEffect: hitByContinuousEffect);
        }

        /// <summary>
        /// Applies one tick of vertical motion and returns true only when the croc ends the tick
        /// resting on the ground. A positive velocity moves it up with a ceiling check and never
        /// lands. Otherwise it falls toward the ground height, or stops at once if it is already at
        /// or below that height. Appear and Charge call this with -40.
        /// </summary>
        public bool MoveTryFallToGround(UpdateContext updateContext, int gravity256) // _256 !!!
        {
            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);

            if (velocityY.Velocity256 > 0)
            {
                // preY and postY are the top edge before and after the move; a ceiling between
                // them clamps the top to the ceiling and stops the rise.
                int preY = position.Y + cpi.height;
                position.Y = velocityY.Update(position.Y, gravity256);

                int postY = position.Y + cpi.height;
                if (postY > preY) // moving up
                {

                    // not snapping to the ground, because we're moving upwards
                    int ceilingY = updateContext.physics.GetCeilingHeightInXRange(position.X + cpi.startX, position.X + cpi.endX, position.Z, preY, postY, this);
                    if (ceilingY < postY) // ceiling on the way up? :O
                    {
                        position.Y = ceilingY - cpi.height;
                        velocityY.Reset();
                    }
                }

                // no ground snapping
            }
            else
            {
                int groundY = CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, position);
                // Example: at Y 20 over ground 0, a step that reaches -3 is clamped to 0, the
                // velocity is cleared and true is returned; a step that reaches 5 returns false.
                if (position.Y > groundY)
                {
                    position.Y = velocityY.Update(position.Y, gravity256);
                    if (position.Y <= groundY)
                    {
                        position.Y = groundY;
                        velocityY.Reset();
                        return true;
                    }
                }
                else
                {
                    velocityY.Reset();
                    return true;
                }
            }
            return false;
        }

        // prediction:
        public static unsafe void Predict(Definitions definitions, PredictionStart start, byte* dangerBuffer, IXNOLIX.Engine.AI.AimSetup* aim, int groundHeight, bool tackle, StateProvider.State fromState = null, int fromAnimationFrame = 0, int fromAnimationTick = 0)
        {
            // Chains one GetPredictionForEffectAnimation call per stage, each starting from the
            // previous result. fromState is mapped to a stage number, and any other state,
            // including null, means stage 0, which is Appear.
            AnimationSet asc = definitions.croc;

            int stage = 0;
            if (fromState is ChargeState)
                stage = 1;
            else if (fromState is TackleState)
                stage = 2;
            else if (fromState is TackleFallState)
                stage = 3;
            else if (fromState is TackleLandState)
                stage = 4;

            // The given frame and tick apply only to the first animation predicted; later stages
            // restart at frame 0, tick 0.
            if (stage == 0)
            {
                start = MovePrediction.GetPredictionForEffectAnimation(asc[Symbols.Appear], start, dangerBuffer, aim, fromAnimationFrame, fromAnimationTick);
                fromAnimationFrame = 0;
                fromAnimationTick = 0;

                // Example: from null with tackle true, the chain is Appear, Tackle, TackleFall
                // repeated, then TackleLand; with tackle false it is Appear then Charge, which
                // returns early.
                stage = tackle ? 2 : 1;
            }

            if (stage == 1)
            {
                start = MovePrediction.GetPredictionForEffectAnimation(asc[Symbols.Charge], start, dangerBuffer, aim, fromAnimationFrame, fromAnimationTick);
                return;
            }

            if (stage == 2)
            {
                start = MovePrediction.GetPredictionForEffectAnimation(asc[Symbols.Tackle], start, dangerBuffer, aim, fromAnimationFrame, fromAnimationTick);
                fromAnimationFrame = 0;
                fromAnimationTick = 0;

                stage = 3;
            }

            if (stage == 3)
            {
                Animation fallA = asc[Symbols.TackleFall];
                // The fall animation is repeated only while the predicted Y is above groundHeight
                // and less than 200 above it; Y is then set to ground height either way.
                while (start.position.Y > groundHeight && start.position.Y < groundHeight + 200)
                    start = MovePrediction.GetPredictionForEffectAnimation(fallA, start, dangerBuffer, aim, fromAnimationFrame, fromAnimationTick);
                start.position.Y = groundHeight; // snap to ground
                fromAnimationFrame = 0;
                fromAnimationTick = 0;
            }

            // Stage 4 arrives here directly and keeps the given frame and tick.
            start = MovePrediction.GetPredictionForEffectAnimation(asc[Symbols.TackleLand], start, dangerBuffer, aim, fromAnimationFrame, fromAnimationTick);
        }

        public override unsafe void GetMovePrediction(UpdateContext updateContext, int tickOffset, byte* dangerBuffer, AimSetup* aim)
        {
            var cpi = new CharacterPhysicsInfo(animationSet, this);

            // A ground height of 10000 or more is not used, and the croc's own Y serves as ground
            // instead. The delay is added to tickOffset so the prediction starts when the croc
            // actually appears.
            int groundHeight = CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, position);
            if (groundHeight >= 10000)
                groundHeight = position.Y; // don't go flying

            Predict(updateContext.Definitions, new PredictionStart(this.position, this.facingLeft, tickOffset + this.delay), dangerBuffer, aim, groundHeight, tackle, CurrentState, currentAnimation.frame, currentAnimation.tick);
        }

        #region States

        private class AppearState : StateProvider.State { }
        private void State_Appear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Puts the croc on the ground beneath it when a height under 10000 is found, before
            // the Appear animation starts.
            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);
            int groundY = CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, position);

            if (groundY < 10000)
                position.Y = groundY;

            SetAnimation(new Pixel3D.TagSet(Symbols.Appear), updateContext);
        }

        private void State_Appear_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext, -40);
            // When Appear finishes, the tackle flag chooses between the two attack paths.
            if (this.currentAnimation.Done)
            {
                if (this.tackle)
                    SetState<TackleState>(updateContext);
                else
                    SetState<ChargeState>(updateContext);
            }
        }

        private class ChargeState : StateProvider.State { }
        private void State_Charge_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.Charge), updateContext);
        }

        private void State_Charge_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext, -40);
            // Charge keeps hitting every tick while its animation plays and destroys the croc when
            // the animation ends.
            TryHitSomething(updateContext);

            if (this.currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        private class TackleState : StateProvider.State { }
        private void State_Tackle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.Tackle), updateContext);
        }

        private void State_Tackle_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            if (this.currentAnimation.Done)
            {
                SetState<TackleFallState>(updateContext);
            }
        }

        private class TackleFallState : StateProvider.State { }
        private void State_TackleFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.TackleFall), updateContext);
            // Descent in this state comes from the animation delta applied in Update; the state
            // ends as soon as OnGround reports contact.
            velocityY = new PackedVelocity();
        }

        private void State_TackleFall_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet, this);
            if (CharacterPhysics.OnGround(ref cpi, updateContext.physics, position))
            {
                SetState<TackleLandState>(updateContext);
            }
        }

        private class TackleLandState : StateProvider.State { }
        private void State_TackleLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.TackleLand), updateContext);
        }

        private void State_TackleLand_Update(UpdateContext updateContext)
        {
            // Landing keeps hitting until its animation ends, and then the croc is destroyed.
            TryHitSomething(updateContext);
            if (this.currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }
        #endregion
    }
}
