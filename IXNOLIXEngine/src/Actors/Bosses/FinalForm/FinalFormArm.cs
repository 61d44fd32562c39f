/*
 * Short-lived boss attack actor that plays one attack animation and then destroys itself. Ground
 * pound spawns a FinalFormGroundPound effect at the arm's position on entry. Left punch tries to
 * hit targets every frame and remembers who it struck. When either animation finishes, a
 * successful attack with a linked body asks that body to maybe fire lasers before the arm is
 * removed. The State_ methods are reached through the state machine rather than called here.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using Pixel3D.Animations;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Bosses.FinalForm
{
    public sealed class FinalFormArm : Actor
    {
        public FinalFormArm(AnimationSet animationSet) : base(animationSet)
        {
        }

        public FinalFormArm(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public bool successful;
        /// <summary>
        /// Actors already struck during the current punch; passed to TryHitSomething each frame,
        /// and a non-empty list at animation end marks the punch successful.
        /// </summary>
        private readonly List<Actor> hitByContinousEffect = new List<Actor>();


        public FinalFormBody body;

        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // Z distance must be strictly under 50: a gap of 49 counts, a gap of 50 does not.
            return Math.Abs(actor.position.Z - this.position.Z) < 50;
        }

        #region State_GroundPound

        public class GroundPoundState : StateProvider.State, StateProvider.IHaveSymbol
        {
            #region Implementation of IHaveSymbol

            public string Symbol { get { return Symbols.GroundPound; } }

            #endregion

        }

        static short GetFinalFormDamage()
        {
            return 30;
        }

        void State_GroundPound_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.ResetAnimation(new TagSet(Symbols.GroundPound), updateContext);
            FinalFormGroundPound effect = FinalFormGroundPound.Create(updateContext, this, this.CurrentState, 0, 0, this.facingLeft);
            effect.position = this.position;
            updateContext.Spawn(effect);
        }

        void State_GroundPound_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Ground pound only reads successful; nothing in this state sets it.
                if (this.successful && this.body != null)
                {
                    this.body.MaybeFireLasers(updateContext);
                }

                updateContext.Destroy(this);
            }
        }

        #endregion

        #region Symbol_LeftPunch

        public class LeftPunchState : StateProvider.State, StateProvider.IHaveSymbol
        {
            #region Implementation of IHaveSymbol

            public string Symbol { get { return Symbols.LeftPunch; } }

            #endregion

        }

        void State_LeftPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.ResetAnimation(new TagSet(Symbols.LeftPunch), updateContext);
        }

        void State_LeftPunch_Update(UpdateContext updateContext)
        {
            short damage = GetFinalFormDamage();
            

            CombatFunctions.TryHitSomething(this, updateContext, null, damage, this.hitByContinousEffect, false, false,
                true);
            if (this.currentAnimation.Done)
            {
                // Successful is only ever set to true here, so an earlier true value survives even
                // if this punch hit nothing.
                if (this.hitByContinousEffect.Count > 0)
                {
                    this.successful = true;
                }

                if (this.successful && this.body != null)
                {
                    this.body.MaybeFireLasers(updateContext);
                }

                updateContext.Destroy(this);
            }
        }


        #endregion
    }
}
