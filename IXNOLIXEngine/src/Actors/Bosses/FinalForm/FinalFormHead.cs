/*
 * Runs the final boss head: a hit-counting boss prop whose nested State classes each pair with
 * State_<Name>_ handler methods. Each update clamps every player's X between -205 and 160.
 * TryTakeImpact ignores hits during the laser-mouth states, blocks them during HitState, and
 * otherwise lets BossProp's counter decide. A non-final hit sends both head and FinalFormBody into
 * their hit states, and the head's hit animation then leads both into the laser-mouth attack. The
 * breaking hit records who won, saves a checkpoint and sets the body to its defeated state.
 * FireLasers starts a three-shot aimed laser sequence tracked by laserBursts and
 * laserBurstStartedAt.
 */
#region Using Statements

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Props;

#endregion

namespace IXNOLIX.Engine.Actors.Bosses.FinalForm
{
	public sealed class FinalFormHead : BossProp, IHittable, ICountTowardsCombos
    {
        private class IdleState : State
        {
            public IdleState() { }
        }

        public class HitState : State
        {
            public HitState() { }
        }
        
        public class LaserMouthState : State
        {
            public LaserMouthState() { }
        }

        /// <summary>
        /// Derives from LaserMouthState, so every `is LaserMouthState` test, including the one that
        /// ignores hits, also matches this state.
        /// </summary>
        public class LaserMouthHitState : LaserMouthState
        {
            public LaserMouthHitState() : base() { }
        }

        public class GroundPoundState : State
        {
            public GroundPoundState() { }
        }

        public class LeftPunchState : State
        {
            public LeftPunchState() { }
        }

        /// <summary>
        /// FireLaser hands CurrentState to each FinalFormLaser, so this BaseDamage of 10 is tied to
        /// the lasers fired in this state.
        /// </summary>
        public class LaserState : State, IDoDamage
        {
            public LaserState() { }

            public byte BaseDamage { get { return 10; } }
        }

        /// <summary>
        /// Extra shots still owed after the first. The ThrowRelease trigger sets it to 2, and each
        /// shot fired from State_Laser_Update takes one off.
        /// </summary>
        byte laserBursts;
        /// <summary>
        /// frameCounter value at the last shot; -1 means no shot has been fired in the current
        /// sequence.
        /// </summary>
        int laserBurstStartedAt = -1;
        
        /// <summary>
        /// With SetHealth this gives 15 + 5 per player, e.g. two players → 25 accepted hits.
        /// </summary>
        public override byte BaseHits { get { return 15; } }
        public override byte HitsPerPlayer { get { return 5; } }

        public FinalFormHead(AnimationSet animationSet) : base(animationSet) { }

        public FinalFormHead(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            foreach (var player in updateContext.players)
            {
                // The left test is strict and the right test inclusive, but both snap the player
                // to the boundary value. PositionWasSetExternally is called after each correction.
                if (player.position.X < -205)
                {
                    player.position.X = -205;
                    player.PositionWasSetExternally(updateContext, true);
                }

                if (player.position.X >= 160)
                {
                    player.position.X = 160;
                    player.PositionWasSetExternally(updateContext, true);
                }
            }
        }

        public void FireLasers(UpdateContext updateContext)
        {
            // Clears any counters left from an earlier sequence, so entering LaserState cannot
            // start with leftover bursts.
            laserBursts = 0;
            laserBurstStartedAt = -1;

            SetState<LaserState>(updateContext, true);
        }

		void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
        }

		void State_Idle_Update(UpdateContext updateContext) 
        {
        }
        
        void State_Hit_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // The head moves to LaserMouthHitState while the body switches to its own
                // LaserMouthState, so both play the laser-mouth attack together.
                SetState<LaserMouthHitState>(updateContext);

                // Unlike TryTakeImpact, this path does not check the returned body for null before
                // using it.
                var body = updateContext.GameState.currentLevelBehaviour.GetActor<FinalFormBody>(updateContext, true);
                body.SetState<FinalFormBody.LaserMouthState>(updateContext);
            }
        }
        
		void State_LaserMouthHit_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // Runs the depth column from the plain laser-mouth trigger first, then adds a
            // horizontal row on the same ThrowRelease trigger.
            State_LaserMouth_AnimationTriggers(triggers, updateContext);

            // The row's damage grows with distance from the centre: 0 at the centre, 7 at ±15, 14
            // at ±30, and so on up to 6 × 7 = 42 at ±90.
            byte laserDamage = 7;

            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // Uses the first entry of the level's LaserMouth position list as the centre of
                // the pattern.
                Position laserCentre = updateContext.GameState.currentLevel.positions[Symbols.LaserMouth][0].position;

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-90, 0, 0), (byte)(6 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-75, 0, 0), (byte)(5 * laserDamage)));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-60, 0, 0), (byte)(4 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-45, 0, 0), (byte)(3 * laserDamage)));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-30, 0, 0), (byte)(2 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(-15, 0, 0), laserDamage));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, 0), 0));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(15, 0, 0), laserDamage));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(30, 0, 0), (byte)(2 * laserDamage)));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(45, 0, 0), (byte)(3 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(60, 0, 0), (byte)(4 * laserDamage)));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(75, 0, 0), (byte)(5 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(90, 0, 0), (byte)(6 * laserDamage)));
            }
        }

		void State_LaserMouth_BeginState(UpdateContext updateContext, State previousState)
        {
            // Y is dropped to 0 for the attack and restored to 50 when State_LaserMouth_Update
            // returns to IdleState.
            position.Y = 0;
            SetAnimation(new TagSet(Symbols.LaserMouth), updateContext);
        }

		void State_LaserMouth_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
                // An empty tag set is applied together with the return to idle.
                SetAnimation(TagSet.Empty, updateContext);
                position.Y = 50;
            }
        }
        
		void State_LaserMouth_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            byte laserDamage = 7;

            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Position laserCentre = updateContext.GameState.currentLevel.positions[Symbols.LaserMouth][0].position;
              
                // A column of six explosions stepping -10 in Z from the centre, with damage 0, 7,
                // 14, 21, 28 and 35.
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, 0), 0));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, -10), laserDamage));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, -20), (byte)(2 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, -30), (byte)(3 * laserDamage)));

                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, -40), (byte)(4 * laserDamage)));
                updateContext.Spawn(new FinalFormExplosion(updateContext, laserCentre + new Position(0, 0, -50), (byte)(5 * laserDamage)));
            }
        }

		void State_GroundPound_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(new TagSet(Symbols.GroundPound), updateContext);
        }

		void State_GroundPound_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

		void State_LeftPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(new TagSet(Symbols.LeftPunch), updateContext);
        }

		void State_LeftPunch_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

		void State_Laser_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Laser), updateContext);
        }

		void State_Laser_Update(UpdateContext updateContext)
        {
            // A finished animation ends the attack even if shots remain, but while shots remain
            // the frame is held below, so this mainly fires after the last shot.
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
                return;
            }

            // The animation is pinned at frame 11, tick 0 while shots remain. The trigger fires
            // shot 1 and sets bursts to 2. Once TimeElapsed reports 15 frames since the last shot,
            // shot 2 fires and bursts drops to 1. Another 15 frames give shot 3 and bursts 0, and
            // the animation then resumes from frame 11.
            if (laserBursts > 0)
            {
                if (updateContext.TimeElapsed(laserBurstStartedAt, 15))
                {
                    FireLaser(updateContext);
                    laserBurstStartedAt = updateContext.GameState.frameCounter;
                    laserBursts--;
                }

                currentAnimation.frame = 11;
                currentAnimation.tick = 0;
            }
        }

		void State_Laser_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // The first shot of the sequence comes from the animation trigger itself, not from the
            // timed loop.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                FireLaser(updateContext);
                laserBursts = 2;
                laserBurstStartedAt = updateContext.GameState.frameCounter;
            }
        }

        void FireLaser(UpdateContext updateContext)
        {
            // With no opponent found, nothing spawns, but the caller still counts the shot and
            // resets its timer.
            var opponent = IXNOLIX.Engine.Navigation.NavigationHelpers.GetClosestAliveOpponent(this, this.position, Team.Good, updateContext, true);

            if (opponent != null)
            {
                var thrustPoint = CurrentFrame.outgoingAttachments.GetBaseFallback();
                var laserStartingPoint = this.position + thrustPoint.position;

                // Nudges the muzzle 5 back in Z and 5 up in Y from the attachment point.
                laserStartingPoint.Z -= 5;
                laserStartingPoint.Y += 5;

                // The attachment offset is stored for facing right, so it is mirrored about the
                // head's X when facing left.
                if (this.facingLeft)
                    laserStartingPoint.X = this.position.X - (laserStartingPoint.X - this.position.X);

                var v = Ballistics.GetVelocityToHit(laserStartingPoint, opponent.position, 0, -51);

                // The visual effect is positioned at the head plus the unmirrored attachment
                // offset, separately from the laser's starting point.
                var effect = FinalFormLaserEffect.Create(updateContext, this, 0, 0, this.facingLeft);
                effect.position = this.position + thrustPoint.position;
                updateContext.Spawn(effect);

                // The current state, LaserState during this attack, is passed as the laser's
                // damage source.
                var laser = new FinalFormLaser(updateContext, laserStartingPoint, v, this.CurrentState);
                updateContext.Spawn(laser);
            }
        }

        public override bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Replaces BossProp's Good-ambulator rule: every actor except the boss's own lasers
            // and arms counts as a target.
            return !(actor is FinalFormLaser) && !(actor is IXNOLIX.Engine.Actors.Bosses.FinalForm.FinalFormArm);
        }

        public override bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // Checked first: hits during either laser-mouth state are ignored outright, with no
            // spark.
            if (CurrentState is LaserMouthState)
                return false;

            // While the hit animation plays, further hits spark off instead of counting.
            if (this.CurrentState is HitState)
            {
                BlockAndSpark(updateContext, attackMask, attacker);
                return false;
            }

            // The base helper returns true on the hit that brings the counter to 0, so the zero
            // check below only passes on that breaking hit.
            if (!HitBasedTryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump))
            {
                return false;
            }

            if (hitsBeforeBreaking == 0)
            {
                // The winner is recorded before the checkpoint is saved.
                SetWhoWonTheGame(updateContext, attacker);

                Levels.LevelBehaviour.SaveLevelCheckpoint(updateContext, Symbols.Respawn);

                var body = updateContext.GameState.currentLevelBehaviour.GetActor<FinalFormBody>(updateContext, true);

                if (body != null)
                {
                    body.SetState<FinalFormBody.DefeatedState>(updateContext, false);
                    // The head is destroyed only when a body was found.
                    updateContext.Destroy(this);
                }

                // The base helper returns early on the breaking hit without recording a damage
                // event, so it is added here.
                updateContext.GameState.damageEvents.Add(new DamageEvent(this, damage));
            }
            else
            {
                // A non-final hit only starts the head and body hit states when the body exists.
                var body = updateContext.GameState.currentLevelBehaviour.GetActor<FinalFormBody>(updateContext, true);

                if (body != null)
                {
                    SetState<HitState>(updateContext);
                    body.SetState<FinalFormBody.HitState>(updateContext);
                }
            }
            
            return true;
        }

        static void SetWhoWonTheGame(UpdateContext updateContext, Actor attacker)
        {
            // The credited attacker is the attacking ambulator, or the owner of an attacking
            // weapon. When neither resolves, Symbols.Alex is stored; otherwise the ambulator's
            // type name is stored.
            var ambulator = attacker as Ambulator;
            if (ambulator == null)
            {
                var weapon = attacker as Weapons.Weapon;
                if (weapon != null)
                    ambulator = weapon.owner;
            }

            updateContext.GameState.storyProgress.doctorDFinalFormDefeatedBy = ambulator == null ? Symbols.Alex : ambulator.GetType().Name;
        }
    }
}
