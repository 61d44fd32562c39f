/*
 * Defines a shield-carrying cop whose whole behaviour branches on the hasShield flag. While the
 * shield is held, the begin hooks of the ordinary movement states swap in shield animations, and
 * the alternate move table replaces punching with shove, stalk and block moves. Jumping and
 * climbing are also disabled. Frontal hits are absorbed into a block response that leads into a
 * stalk, and a stalk shoves anyone touching the shield. A hit from behind, a knockdown or a grab
 * ends with hasShield cleared, so the cop falls back to the standard Cop behaviour and move table.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Cops
{
    public class FistCop : Cop
    {
        /// <summary>
        /// Filled through the out parameter of the MoveTableBuilder in SetupMoveTable and shared by
        /// every FistCop instance.
        /// </summary>
        static MoveTable moveTable;
        /// <summary>
        /// Read by almost every override below, so clearing it switches the cop to its base
        /// behaviour from the next state change onward.
        /// </summary>
        public bool hasShield;
        public override CharacterType Type { get { return CharacterType.FistCop; } }

        /// <summary>
        /// A shielded cop never enters the base knockdown here; it loses the shield instead, and
        /// only a shieldless cop can be knocked down.
        /// </summary>
        protected void State_KnockDown_BeginState(UpdateContext updateContext, State previousState)
        {
            if (hasShield)
            {
                SetState<FistCop.ShieldLostState>(updateContext);
            }
            else
            {
                base.State_KnockDown_BeginState(updateContext, previousState);
            }
        }

        protected void State_Jumping_BeginState(UpdateContext updateContext, State previousState)
        {
            // The base hook runs first, so the shield animation reset afterwards is the one left
            // playing; the same order is kept in the other movement hooks.
            base.State_Jumping_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldFreeFall), updateContext);
        }

        protected void State_Landing_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Landing_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldLand), updateContext);
        }

        protected void State_JumpFalling_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_JumpFalling_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldFreeFall), updateContext);
        }

        protected void State_Falling_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Falling_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldFreeFall), updateContext);
        }

        protected void State_Block_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Block_BeginState(updateContext, previousState);

            if (hasShield)
            {
                // The cop is forced into walking before the shield block animation is applied.
                ForceWalk();
                ResetAnimation(new TagSet(Symbols.ShieldBlock), updateContext);
            }
        }

        protected void State_Walking_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Walking_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldWalk), updateContext);
        }

        protected void State_Running_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Running_BeginState(updateContext, previousState);

            // Running reuses the shield walk animation, so a shielded cop shows no separate run.
            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldWalk), updateContext);
        }

        protected void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Idle_BeginState(updateContext, previousState);

            if (hasShield)
                ResetAnimation(new TagSet(Symbols.ShieldIdle), updateContext);
        }

        protected void State_Grabbed_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Grabbed_BeginState(updateContext, previousState);
            // Being grabbed strips the shield without going through ShieldLostState: a
            // flying-shield effect is spawned at the cop's position and facing, and the flag is
            // cleared at once.
            if (hasShield)
            {
                updateContext.Spawn(new MovingSimpleEffect(animationSet, updateContext, Symbols.ShieldFlyAway, position, facingLeft));
                hasShield = false;
            }
        }

        public FistCop(AnimationSet animationSet) : base(animationSet)
        {
        }

        public FistCop(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Cops placed from level data start idle; those made through Create are set up by the
            // factory instead.
            SetState<IdleState>(updateContext);
        }

        public static FistCop Create(UpdateContext updateContext, Position position, 
            ControllerType controllerType, Team team, bool hasShield = false)
        {
            FistCop fistCop = CharacterFactory.Character<FistCop>(updateContext, position, 
                NamingType.Random, controllerType, team, updateContext.GameState.definitions.fistCopSkins);

            // On Easy or lower difficulty without hard mode, the caller's request is overridden;
            // for example, Create(..., hasShield: true) on Easy returns a cop without a shield.
            if(updateContext.GameState.Difficulty <= Difficulty.Easy && !updateContext.GameState.HardMode)
                hasShield = false;
            
            fistCop.hasShield = hasShield;

            return fistCop;
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        public override bool UseAltMoves()
        {
            // The alternate move table from SetupMoveTable is used exactly while the shield is
            // held.
            return hasShield;
        }

        static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<FistCop> moveTableBuilder = new MoveTableBuilder<FistCop>(out moveTable);

            MoveTableAddStandardMoves(moveTableBuilder);

            moveTableBuilder.Add<PunchState>(MoveFlags.Grounded, PlayerButton.Punch);

            // Alternate moves: Punch shoves, Kick starts the stalk and Block blocks, all only on
            // the ground.
            MoveTableBuilder<FistCop> altMoveTableBuilder = moveTableBuilder.CreateAltMoveBuilder();
            altMoveTableBuilder.Add<ShieldShoveState>(MoveFlags.Grounded, PlayerButton.Punch);
            altMoveTableBuilder.Add<ShieldStalkState>(MoveFlags.Grounded, PlayerButton.Kick);
            altMoveTableBuilder.Add<BlockState>(MoveFlags.Grounded, PlayerButton.Block);


            return moveTable;
        }

        void State_Punch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.Punch);
        }

        public override bool CanClimb { get { return !hasShield && base.CanClimb; } }

        /// <summary>
        /// Unlike CanClimb, this does not consult the base rule, so a shieldless FistCop can always
        /// jump.
        /// </summary>
        public override bool CanJump { get { return !hasShield; } }

        public override void ReplaceWithGeneralStateOrJump(UpdateContext updateContext)
        {
            if (!hasShield)
            {
                base.ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }

            // A shielded cop cannot jump, so it goes straight to its general state, and that
            // state's update is run in the same call rather than waiting for the next frame.
            GoToGeneralState(updateContext);

            StateMethods.Update(this, updateContext);
        }

        public override bool TryTakeDamage(UpdateContext updateContext, bool hitHead,
            bool hitHeavy, short damage, int bumpX, Actor hitBy, List<string> triggers = null)
        {
            if (!hasShield)
            {
                return base.TryTakeDamage(updateContext, hitHead,
                    hitHeavy, damage, bumpX, hitBy, triggers);
            }

            // Facing the same way as the attacker means the attacker is at the cop's back.
            // Example: cop facing left, attacker facing right, so they face each other and the hit
            // is frontal.
            bool hitFromBehind = hitBy.facingLeft == facingLeft;

            // Attacks implementing IAmASecondaryAttack invert the test, so a frontal secondary
            // attack counts as coming from behind, and the reverse.
            if (hitBy.CurrentState is IAmASecondaryAttack)
                hitFromBehind = !hitFromBehind;

            // While shielded, damage and bumpX are ignored. A frontal hit plays the block response
            // and returns false, while a hit from behind starts the shield-loss sequence and
            // returns true.
            if (!hitFromBehind)
            {
                SetState<BlockResponseState>(updateContext);
                return false;
            }
            else
            {
                SetState<ShieldLostState>(updateContext);
                return true;
            }
        }

        void TryShoveSomeone(UpdateContext updateContext)
        {
            // Compares the cop's Shield mask with each candidate's Hit mask. A candidate must be a
            // hittable, non-invincible, damageable opponent that is not downed and is within
            // attack Z range. It must also not be attacking or being knocked down. Any such
            // overlap switches the cop into ShieldShoveState.
            TransformedMaskData shieldData = GetOwnMask(Symbols.Shield);

            foreach (Actor actor in updateContext.GameState.actors)
            {
                var character = actor as Character;
                if (character != null && this != character && !(character.CurrentState is ICantBeHit)
                    && !character.IsInvincible(updateContext, 180) && TeamHelpers.WillDamage(team, character.team)
                    && !(character.CurrentState is IAmDowned) && character.IsInAttackZRangeOf(this))
                {
                    TransformedMaskData hitData = actor.GetMask(Symbols.Hit);
                    if (shieldData.CollidesWith(hitData) && !(character.CurrentState is IAmAttacking)
                        && !(character.CurrentState is IAmBeingKnockedDown))
                    {
                        SetState<ShieldShoveState>(updateContext);
                    }
                }
            }
        }

        sealed class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
        }

        sealed class BlockResponseState : State
        {
        }

        public sealed class ShieldStalkState : AttackState
        {
            public override string Symbol { get { return Symbols.ShieldStalk; } }
        }

        sealed class ShieldShoveState : AttackState
        {
            public override string Symbol { get { return Symbols.ShieldShove; } }
        }

        /// <summary>
        /// Implements ICantBeHit, so the cop cannot be hit while the shield-loss animation plays.
        /// </summary>
        sealed class ShieldLostState : State, ICantBeHit
        {
        }

        void State_BlockResponse_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.Block);
        }

        void State_BlockResponse_Update(UpdateContext updateContext)
        {
            // After the block animation finishes, the cop counters by stalking forward.
            if (currentAnimation.Done)
            {
                SetState<ShieldStalkState>(updateContext);
            }
        }

        void State_ShieldStalk_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.ShieldStalk);
        }

        void State_ShieldStalk_Update(UpdateContext updateContext)
        {
            // The shove check runs on every stalk frame, so contact at any point interrupts the
            // stalk with a shove.
            TryShoveSomeone(updateContext);

            if (currentAnimation.Done)
            {
                // Holding Kick when the animation ends restarts the stalk, so it continues for as
                // long as the button stays down.
                if (updateContext.input.IsDown(PlayerButton.Kick))
                {
                    ResetAnimation(new TagSet(Symbols.ShieldStalk), updateContext);
                }
                else
                {
                    GoToGeneralState(updateContext);
                }
            }
        }

        void State_ShieldShove_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.ShieldShove);
        }

        void State_ShieldShove_Update(UpdateContext updateContext)
        {
            // Damage comes from the triggers on the current animation frame, checked every frame
            // of the shove.
            TryHitSomething(updateContext, CurrentFrame.triggers);

            if (currentAnimation.Done)
                GoToGeneralState(updateContext);
        }

        void State_ShieldLost_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.ShieldLost);
        }

        void State_ShieldLost_Update(UpdateContext updateContext)
        {
            // The shield is cleared only at the end of the animation, so the shield-specific
            // overrides stay in effect until then.
            if (currentAnimation.Done)
            {
                hasShield = false;
                ForceWinded(updateContext);
                // After the cop is winded it is shifted 19 units against DirectionX; with
                // DirectionX of 1, X drops by 19.
                position.X -= 19 * DirectionX;
            }
        }
    }
}
