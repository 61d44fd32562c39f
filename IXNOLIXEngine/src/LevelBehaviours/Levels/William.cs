/*
 * Defines a named NPC that idles and now and then drinks. A burp after drinking becomes possible
 * once the story reaches Cyndi's house, and the explode, talking and defeated states are entered
 * from outside. While easterEggActive is set, the actor accepts hits: each hit plays the impact
 * sound and starts a four-update red flash. When the flash runs out, the actor destroys itself and
 * spawns a Sentinel boss with the same position and facing. Drawing tints the current frame with
 * GetSelfColor, which is red during the flash.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class William : Actor, IHaveAName, IAmInterestingToTheCamera, IHittable
    {
        public string Name { get; set; }

        /// <summary>
        /// Gates the hit behaviour: while false, IsTargetFor returns false and TryTakeImpact
        /// refuses every hit.
        /// </summary>
        public bool easterEggActive;

        /// <summary>
        /// Remaining updates of red tint after a hit; Update counts it down.
        /// </summary>
        byte redFlashFrames;
        /// <summary>
        /// Set by an accepted hit and never cleared in this class; once the flash count reaches
        /// zero, it triggers the Sentinel swap.
        /// </summary>
        bool sentinelActive;

        public class IdleState : StateProvider.State { }

        public class BurpingState : StateProvider.State { }
        public class BurpState : StateProvider.State { }
        public class DrinkingState : StateProvider.State { }
        public class TalkingState : StateProvider.State { }
        public class ExplodeState : StateProvider.State { }

        public class DefeatedState : StateProvider.State { }

        /// <summary>
        /// GameState.frameCounter when the current idle interval began; -1 until IdleState is first
        /// entered.
        /// </summary>
        int idleStartedAt = -1;

        public William(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public William(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.Name = updateContext.Definitions.GetSingleStringUppercase(new TagSet(Symbols.William, Symbols.Name), updateContext.GameState.language);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {

            var rPos = GetRenderPosition(sp);
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX, animationSet.physicsEndX, rPos, this.CurrentFrame.shadowOffset, facingLeft);
        }

        public void Explode(UpdateContext updateContext)
        {
            this.SetState<ExplodeState>(updateContext);
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Idle), updateContext);

            idleStartedAt = updateContext.GameState.frameCounter;
        }
        private void State_Idle_Update(UpdateContext updateContext)
        {
            // Once TimeElapsed(idleStartedAt, 30) is true, a NextBoolean(20) roll may start
            // drinking; a failed roll restarts the interval instead of rolling again on every
            // update.
            var hasBeenTimeForSomethingElse = updateContext.TimeElapsed(idleStartedAt, 30);
            if (hasBeenTimeForSomethingElse)
            {
                if (updateContext.random.NextBoolean(20))
                {
                    SetState<DrinkingState>(updateContext);
                }
                else
                {
                    idleStartedAt = updateContext.GameState.frameCounter;
                }
            }
        }


        /// <summary>
        /// No state shown here enters BurpingState; it plays the Drinking-tagged animation and
        /// moves to BurpState when that is done.
        /// </summary>
        private void State_Burping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Drinking), updateContext);
        }
        private void State_Burping_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                SetState<BurpState>(updateContext);
            }
        }


        private void State_Burp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Burp), updateContext);
        }
        private void State_Burp_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

        private void State_Drinking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Drinking), updateContext);
        }
        private void State_Drinking_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                // Burping is possible only after storyProgress.arrivedAtCyndisHouse is set, and
                // then only when the NextBoolean(5) roll succeeds; otherwise drinking ends in
                // idle, which restarts the idle timer.
                if( updateContext.GameState.storyProgress.arrivedAtCyndisHouse && updateContext.random.NextBoolean(5))
                {
                    SetState<BurpState>(updateContext);
                }
                else
                {
                    SetState<IdleState>(updateContext);
                }
            }
        }
        private void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Talking), updateContext);
        }
        private void State_Talking_Update(UpdateContext updateContext)
        {

        }


        private void State_Explode_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Explode), updateContext);
        }
        private void State_Explode_Update(UpdateContext updateContext)
        {

        }
        /// <summary>
        /// Shake triggers in the explode animation cause a ground-thump screen shake.
        /// </summary>
        private void State_Explode_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.Shake))
            {
                updateContext.GroundThumpScreenShake();
            }
        }

        private void State_Defeated_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Defeated), updateContext);
        }
        private void State_Defeated_Update(UpdateContext updateContext)
        {

        }

        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            return easterEggActive;
        }

        /// <summary>
        /// Triggers, masks, attacker, damage and shouldBump are not used; a hit accepted while
        /// easterEggActive only plays the sound and starts the flash.
        /// </summary>
        public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            if (!easterEggActive)
            {
                return false;
            }

            updateContext.PlayCueWorld(CueName.DefaultImpactSound, this);

            // Another hit during the flash sets the count back to 4, which puts off the swap.
            this.redFlashFrames = 4;
            sentinelActive = true;

            return true;
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // The countdown runs after base.Update, and the check below follows it: a count of 4
            // reaches 0 on the fourth update that runs this code, and the swap happens in that
            // same update.
            if (this.redFlashFrames > 0)
            {
                this.redFlashFrames--;
            }

            if (sentinelActive && redFlashFrames == 0)
            {
                // The actor is removed and replaced by a Sentinel on Team.Evil with the same
                // facing; the position is assigned again after creation before the boss is
                // spawned.
                updateContext.Destroy(this);

                var boss = Sentinel.CreateBoss(updateContext, this.position, Team.Evil);
                boss.facingLeft = this.facingLeft;
                boss.position = this.position;

                updateContext.Spawn(boss);
            }
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            // Draws only the current frame at the smoothed render position, tinted by
            // GetSelfColor, instead of calling base.Draw.
            currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), facingLeft, GetSelfColor());
        }

        public virtual Color GetSelfColor()
        {
            // Any nonzero flash count gives the red colour; otherwise the frame is drawn with
            // Color.White.
            if (this.redFlashFrames != 0)
            {
                return new Color(255, 0, 0, 0);
            }
            return Color.White;
        }
    }
}
