/*
 * Runs a bystander cyclist that rides across the level, flashes red and plays an impact sound when
 * struck, may spill money once, and reports a crime against whoever hits it. Create puts it into
 * IdleState, where Update moves it by DirectionX each frame and probes for something to hit.
 * TryTakeImpact sends every hit through RegisterAttack, which switches to HitState. HitState
 * starts a red flash that Update counts down and GetSelfColor reads, then returns to IdleState
 * once the hit animation finishes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using XnaColor = Microsoft.Xna.Framework.Color;
using IXNOLIX.Engine.Actors.Gangs;


namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Sam : Cyclist, IHittable
    {
        public Sam(AnimationSet animationSet) : base(animationSet) { }

        public Sam(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public static Sam Create(UpdateContext updateContext, Position position)
        {
            // Every Sam uses the shared citizenSam animation set, and the spawn position is set
            // before the first state is entered.
            Sam instance = new Sam(updateContext.Definitions.citizenSam)
            {
                position = position
            };

            instance.SetState<IdleState>(updateContext);

            return instance;
        }
        
        /// <summary>
        /// Set after the first money drop, so each Sam spills money at most once.
        /// </summary>
        private bool droppedCoins = false;
        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Only the right edge is checked, so a Sam moving left is never removed here.
            if (position.X > updateContext.GameState.currentLevel.cameraBounds.Right + 100)
            {
                updateContext.Destroy(this);
            }
            else if (CurrentState is IdleState)
            {
                // Movement and hit probing run only while idle, so the cyclist stops moving while
                // its hit animation plays.
                position.X += DirectionX;
                CombatFunctions.TryHitSomething(this, updateContext, null, 2, hitByContinousEffect);
            }
    
            // A hit sets this counter to 3, and later updates bring it to 2, 1 and 0, so the red
            // tint lasts about three updates.
            if (redFlashFrames > 0)
            {
                redFlashFrames--;
            }
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            Microsoft.Xna.Framework.Color color = GetSelfColor();

            currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), facingLeft, color);
        }

        protected byte redFlashFrames;
        public virtual Microsoft.Xna.Framework.Color GetSelfColor()
        {
            if (redFlashFrames != 0)
            {
                // Uses the Color(r, g, b, a) constructor, giving pure red with a zero alpha
                // component.
                return new Microsoft.Xna.Framework.Color(255, 0, 0, 0);
            }
            else
            {
                return Microsoft.Xna.Framework.Color.White;
            }
        }

        //
        // States:
        //

        public class IdleState : State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {

        }


        public class HitState : State
        {

        }

        private void State_Hit_BeginState(UpdateContext updateContext, State previousState)
        {
            // Starts the red flash that GetSelfColor shows until Update has counted it down.
            redFlashFrames = 3;

            // Play the impact sound:
            if (!string.IsNullOrWhiteSpace(animationSet.cue))
            {
                // Uses the animation set's own cue when one is set, and otherwise falls back to
                // the default impact sound.
                updateContext.PlayCueWorld(animationSet.cue, this);
            }
            else
            {
                updateContext.PlayCueWorld(CueName.DefaultImpactSound, this);
            }

            SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Refuses any actor that is a Cyclist, Sam included; every other actor is accepted.
            return !(actor is Cyclist);
        }

        private void State_Hit_Update(UpdateContext updateContext)
        {
            // Returns to IdleState, so movement resumes, only after the hit animation has
            // finished.
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

        public bool TryTakeImpact(
         UpdateContext updateContext,
         List<string> triggers,
         TransformedMaskData attackMask,
         TransformedMaskData hitMask,
         Actor attacker,
         short damage,
         bool shouldBump)
        {
            // Damage, masks, triggers and bump are ignored, and every impact is reported as taken.
            RegisterAttack(updateContext, attacker);

            return true;
        }

        void RegisterAttack(UpdateContext updateContext, Actor attacker)
        {
            // The money drop needs both conditions: no earlier drop, and a passed random check.
            if (droppedCoins == false && updateContext.random.NextBoolean(25))
            {
                // A second random check raises the cap on the amount from 100 to 1000.
                int randomValue = updateContext.random.NextBoolean(5) ? 1000 : 100;
                int rng = updateContext.random.Next(0, randomValue);
                Money.SpawnMoneyExplosion(rng, updateContext, position, IXNOLIX.Engine.Story.WantedFor.Mugging, false);
                droppedCoins = true;
            }
            // Unlike the money drop, the crime check runs on every hit.
            if (Citizen.ShouldRegisterCrime(attacker))
            {
                updateContext.GameState.RegisterCrime(updateContext, this, IXNOLIX.Engine.Story.WantedFor.Harassment);
            }

            SetState<HitState>(updateContext);
        }

       
    }
}
