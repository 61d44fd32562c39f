/*
 * Gives ambient animals a small state machine driven by what is nearby. Idle animals look for the
 * closest character. One within 5 X units sends the animal into Love if it is attracted to that
 * character, or into Danger if not. Both states spawn a charm, then pick a new goal position and
 * return to the general state. Hits go through RegisterAnimalImpact, which records a punch in
 * story progress. That shared flag makes every animal stop being attracted to players, so a single
 * punch changes how later animals react.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.NPCs.Animals
{
    public static class AnimalExtensions
    {
        /// <summary>
        /// Runs on every hit attempt, even ones the animal ignores because it is invincible. A
        /// player hit sets punchedAnAnimal. A whip counts toward the achievement only while it is
        /// held, has an owner, and an achievement tracker exists.
        /// </summary>
        public static void RegisterAnimalImpact(this IAmAnAnimal animal, UpdateContext updateContext, Actor attacker)
        {
            if (attacker.IsPlayer)
            {
                updateContext.GameState.storyProgress.punchedAnAnimal=true;
            }
            
            if (attacker is Weapons.Whip)
            {
                Weapons.Whip whip = (Weapons.Whip) attacker;
                if(whip.IsHeld && whip.owner!=null && updateContext.achievementTracker!=null)
                    updateContext.achievementTracker.RegisterWhippedAnAnimal(whip.owner.GetPlayerIndex());
            }
        }
    }
    public abstract class FuzzyAnimal : MortalHost, IHittable, IAmAnAnimal
    {
        /// <summary>
        /// Target spot chosen by SetGoalPosition. This class only writes it; the controller is what
        /// moves the animal.
        /// </summary>
        public Position goalPosition;

        protected FuzzyAnimal(AnimationSet animationSet) : base(animationSet)
        {
            controller=new FuzzyAnimalController();
        }

        protected FuzzyAnimal(Thing thing, UpdateContext updateContext) : base(thing,updateContext)
        {
            controller=new FuzzyAnimalController();
            SetState<Ambulator.IdleState>(updateContext);
        }

        public class LoveState : StateProvider.State { }
        public class DangerState : StateProvider.State { }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            // Blinking is switched off once IsInvincible with 180 returns false.
            if (!IsInvincible(updateContext, 180)) { StopBlinking(); }
        }

        protected virtual bool IsAttractedTo(UpdateContext updateContext, Actor actor)
        {
            // An animal whisperer always attracts, whatever the story flags say.
            if (actor is Bosses.IAnimalWhisperer) { return true; }
            // A player attracts only while the story marks animals as friendly and no animal has
            // been punched.
            return actor.IsPlayer &&
                   updateContext.GameState.storyProgress.animalFriendly &&
                   !updateContext.GameState.storyProgress.punchedAnAnimal;
        }

        public bool IsTargetFor(Actor actor, UpdateContext updateContext) { return true; }

        public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask,Actor attacker, short damage, bool shouldBump)
        {
            this.RegisterAnimalImpact(updateContext, attacker);
            
            // The impact has already been registered above, so a blocked hit still counts as a
            // punch.
            if (IsInvincible(updateContext, 180)){ return false; }
            updateContext.PlayCueWorld(CueName.DefaultImpactSound,this);
            // Sets a 4-frame red flash and sends the animal into Danger. This returns true, while
            // the invincible branch above returns false.
            redFlashFrames = 4;
            SetState<DangerState>(updateContext);
            return true;
        }

        public void SetGoalPosition(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                // Actors are checked in list order. Each attractive one wins on a coin flip, so
                // earlier actors are more likely to be chosen.
                if ((IsAttractedTo(updateContext, actor)) && updateContext.random.NextBoolean())
                {
                    // The offset is the width of the actor's physics span. If the actor is at
                    // X=100, the animal at X=40, and the span runs from -10 to 10, the offset is
                    // 20 and the goal is X=80, on the side facing the animal.
                    int animationOffset = Math.Abs(actor.animationSet.physicsStartX - actor.animationSet.physicsEndX);
                    goalPosition = actor.position.X > position.X
                        ? new Position(actor.position.X - animationOffset, actor.position.Y, actor.position.Z)
                        : new Position(actor.position.X + animationOffset, actor.position.Y, actor.position.Z);
                    return;
                }
            }

            // If no attractive actor is picked, a random low spawn position is used. If that also
            // fails, the goal becomes the current position and the animal stays put.
            if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out goalPosition, PreferSpawnHeight.Low)) { goalPosition = position; }
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        { SetAnimation(new TagSet(Symbols.Idle), updateContext); }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            base.State_Idle_Update(updateContext);
            Character closestCharacter = NavigationHelpers.GetClosestCharacter(this, updateContext, false);
            // Only the X distance is checked, so Y and Z distance do not matter for this reaction.
            if (closestCharacter != null && Math.Abs(closestCharacter.position.X - position.X) < 5)
            {
                if(IsAttractedTo(updateContext,closestCharacter))
                    SetState<LoveState>(updateContext);
                else
                    SetState<DangerState>(updateContext);
            }
            // The goal is refreshed on a 300-frame duty cycle. This can happen in the same update
            // that triggered Love or Danger above.
            if (updateContext.DutyCycle(300)) { SetGoalPosition(updateContext); }
        }

        private void State_Running_Update(UpdateContext updateContext)
        {
            base.State_Running_Update(updateContext);
            // On each 120-frame duty cycle, a running animal has a one-in-two chance of jumping.
            if (updateContext.DutyCycle(120) && updateContext.random.NextBoolean()) { SetState<Ambulator.JumpingState>(updateContext); }
        }

        private void State_Falling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            base.State_Falling_BeginState(updateContext, previousState);
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        private void State_JumpFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            base.State_JumpFalling_BeginState(updateContext, previousState);
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        private void State_Landing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // ResetAnimation restarts the Danger animation even if it was already playing, and it
            // does so before LandingSetups.
            ResetAnimation(new TagSet(Symbols.Danger), updateContext);
            LandingSetups(updateContext);
        }

        protected void State_Danger_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SpawnCharm(updateContext,CharmType.Fear);
            SetAnimation(new TagSet(Symbols.Danger), updateContext);
        }

        private void State_Danger_Update(UpdateContext updateContext)
        {
            // If the Danger animation loops it never reaches Done, so the animal leaves Danger on
            // its first update.
            if (currentAnimation.Done || currentAnimation.animation.isLooped)
            {
                SetGoalPosition(updateContext);
                GoToGeneralState(updateContext);
            }
        }

        private void State_Love_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Love reuses the Danger animation. Only the charm, Love or Happy at even odds, sets
            // it apart from Danger.
            SpawnCharm(updateContext, updateContext.random.NextBoolean() ? CharmType.Love : CharmType.Happy);
            SetAnimation(new TagSet(Symbols.Danger), updateContext);

        }

        private void State_Love_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Leaving Love waits until no Charm owned by this animal is left among the actors,
                // even after the animation has finished.
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    Charm charm = actor as Charm;
                    if (charm != null && charm.owner == this)
                        return;
                }
                SetGoalPosition(updateContext);
                GoToGeneralState(updateContext);
            }
        }
    }
}
