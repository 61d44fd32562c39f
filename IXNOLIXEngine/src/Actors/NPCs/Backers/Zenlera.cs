/*
 * Drives a hittable non-player character that climbs in, idles, and when struck flashes red, may
 * register a harassment crime, bounces up and falls, may shower money, and is destroyed.
 * Construction from a level thing starts ClimbUp, whose finished animation hands over to Idle, and
 * any impact through TryTakeImpact enters HitState. Each Update folds Z into Y, counts down the
 * red flash and applies the animation's per-tick movement through character physics. HitState
 * shares hitPositionY, velocityY, falling and droppedCoins with MoneyBomb; falling and
 * droppedCoins are set once and never cleared, so later hits skip both the falling switch and the
 * money drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D.Physics;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Zenlera : Actor, IHittable
    {
        /// <summary>
        /// Height above the hit start position at which money may drop; it also sizes the upward
        /// launch through PackedVelocity.ToReachHeight.
        /// </summary>
        const int HitHeight = 15;
        PackedVelocity velocityY;
        bool falling;
        int hitPositionY;
        bool droppedCoins;
        /// <summary>
        /// Ticks of red tint left: TryTakeImpact sets 2 and Update decrements it, so GetSelfColor
        /// returns red for about two ticks after each impact.
        /// </summary>
        byte redFlashFrames;

        public Zenlera(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Zenlera(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Actors placed from level data begin by playing their climb-up animation.
            this.SetState<ClimbUpState>(updateContext);
        }

        /// <summary>
        /// This override registers no physics body.
        /// </summary>
        public override void RegisterPhysics(UpdateContext updateContext)
        { }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Any Z is folded into Y and cleared each tick, so height lives in Y alone; HitState's
            // rise and fall and its Y <= 0 removal check depend on this.
            position.Y += position.Z;
            position.Z = 0;

            if (redFlashFrames > 0)
                redFlashFrames--;

            // Animation-authored movement is mirrored when facing left and routed through
            // CharacterPhysics.TryMove instead of being added to position directly.
            Position p = currentAnimation.PositionDeltaThisTick();
            if (p != Position.Zero)
            {
                if (facingLeft)
                    p.X = -p.X;
                CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, this);
                CharacterPhysics.TryMove(ref physicsInfo, updateContext.physics, p, currentAnimation.CurrentFrame.SnapToGround, ref position, false);
            }
        }

        protected class ClimbUpState : State, Ambulator.IAmClimbing
        {
        }

        void State_ClimbUp_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.ClimbUp), updateContext);
        }

        void State_ClimbUp_Update(UpdateContext updateContext)
        {
            // Hand-off to Idle happens once the climb animation finishes.
            if (currentAnimation.Done)
            {
                this.SetState<IdleState>(updateContext);
            }
        }

        protected class IdleState : State
        {
        }

        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {
        }

        protected class HitState : State
        {
        }

        void State_Hit_BeginState(UpdateContext updateContext, State previousState)
        {
            // The start Y lets the update tell when the actor has risen HitHeight above it and
            // when it has dropped back below it.
            hitPositionY = this.position.Y;

            // Launch velocity is computed from HitHeight and -46; the update then advances it with
            // -40 each tick.
            velocityY = PackedVelocity.ToReachHeight(HitHeight, -46);

            SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            // droppedCoins only becomes true when MoneyBomb's random check passes, so a failed
            // check is retried every tick while Y stays at or above hitPositionY + 15.
            if (!droppedCoins && this.position.Y >= hitPositionY + HitHeight)
            {
                MoneyBomb(updateContext);
            }

            // The falling flag makes the Falling animation start once instead of restarting on
            // each tick below the start height.
            if (!falling && this.position.Y < hitPositionY)
            {
                SetAnimationSingleTag(Symbols.Falling, updateContext);
                falling = true;
            }

            position.Y = velocityY.Update(position.Y, -40);

            // Removal happens once Y reaches or passes 0.
            if (position.Y <= 0)
                updateContext.Destroy(this);
        }

        /// <summary>
        /// Money burst: after the random checks pass, ten coins of value 10 are thrown from random
        /// points inside the alpha mask, then an explosion of a randomly chosen amount is spawned
        /// at the actor's position.
        /// </summary>
        void MoneyBomb(UpdateContext updateContext)
        {
            if (!droppedCoins && updateContext.random.NextBoolean(25))
            {
                int coinsTotal;
                // coinsTotal bounds the explosion amount: 1000 when a second random check with 5
                // passes, otherwise 100.
                if (updateContext.random.NextBoolean(5))
                    coinsTotal = 1000;
                else
                    coinsTotal = 100;

                int coinsPerSpawn = updateContext.random.Next(0, coinsTotal);

                // baseZ becomes each coin's Z and is subtracted from its Y.
                int baseZ = position.Z + animationSet.physicsStartZ - 1;

                TransformedMaskData mask = GetAlphaMask();

                Rectangle bounds = mask.Bounds;
                // The X range is the mask's horizontal bounds clipped to 5 units inside the
                // level's walkable span.
                int minX = Math.Max(updateContext.GameState.currentLevel.Walkable.StartX + 5, bounds.Left);
                int maxX = Math.Min(updateContext.GameState.currentLevel.Walkable.EndX - 5, bounds.Right);

                for (int i = 0; i < 10; i++)
                {
                    int x = updateContext.random.Next(minX, maxX);
                    // Y stays 10 units inside the top and bottom of the mask bounds; for example
                    // bounds.Y 40 and height 60 give 50 plus a random value bounded by 40.
                    int y = bounds.Y + 10 + updateContext.random.Next(bounds.Height - 20);

                    Position p = new Position(x, y - baseZ, baseZ);

                    Money m = Money.SpawnMoney(updateContext, 10, p, WantedFor.Harassment);
                    // Each coin gets a random velocity with X between -256 and 256, Y between 128
                    // and 1024 and Z between -320 and -64, each scaled by 3.
                    m.velocity.X = new PackedVelocity(updateContext.random.Next(-256, 256) * 3);
                    m.velocity.Y = new PackedVelocity(updateContext.random.Next(128, 1024) * 3);
                    m.velocity.Z = new PackedVelocity(updateContext.random.Next(-320, -64) * 3);
                }

                Money.SpawnMoneyExplosion(coinsPerSpawn, updateContext, position, WantedFor.Mugging, false);

                // Setting this ends the per-tick retries from State_Hit_Update.
                droppedCoins = true;
            }
        }

        #region IHittable
        public bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            // Any actor may target this one.
            return true;
        }

        public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // Every impact succeeds and the damage value is ignored; the effect is a red flash
            // plus the hit sequence.
            redFlashFrames = 2;

            RegisterAttack(updateContext, attacker);

            return true;
        }

        public void RegisterAttack(UpdateContext updateContext, Actor attacker)
        {
            // A crime is registered only when Citizen.ShouldRegisterCrime accepts the attacker,
            // but HitState is entered for every attack.
            if (Citizen.ShouldRegisterCrime(attacker))
                updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.Harassment);

            SetState<HitState>(updateContext);
        }
        #endregion

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            Color c = this.GetSelfColor();

            currentAnimation.CurrentFrame.Draw(
                drawContext,
                this.GetRenderPosition(sp), false,
                c);
        }

        public virtual Color GetSelfColor()
        {
            // Solid red while the flash counter is nonzero, otherwise untinted white.
            if (redFlashFrames != 0)
                return new Color(255, 0, 0, 0);

            return Color.White;
        }
    }
}
