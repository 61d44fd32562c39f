/*
 * Defines Tex, a boss who spawns holding a stick, ignores hits from anything but weapons while on
 * an evil team, and fights with two-damage punches and kicks plus a five-damage stick tornado. All
 * instances share one static move table, which SetupMoveTable fills and GetMoveTable returns. The
 * tornado update replays its animation, counting down walkFrameCounter as the number of repeats.
 */
using System;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Tex : Character
    {
        public override CharacterType Type => CharacterType.Tex;

        public Tex(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet)
        {
        }

        public Tex(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        /// <summary>
        /// Builds the boss from the tex definition through the factory, then equips a stick so
        /// every boss created here starts armed.
        /// </summary>
        public static Tex CreateBoss(UpdateContext updateContext, Position position, Team team)
        {
            var character = CharacterFactory.Boss
                <Tex>(updateContext, position, team, updateContext.GameState.definitions.tex);

            character.EquipWeapon(updateContext, WeaponType.Stick, true);
            return character;
        }

        public override int GetMoneyReward(UpdateContext updateContext)
        {
            return 950;
        }

        /// <summary>
        /// The caller's knockDownOnDefeat is ignored; the base call passes whether the current
        /// state implements IAmVulnerable instead.
        /// </summary>
        public override void TakeDamage(UpdateContext updateContext, short damage, Actor attacker, bool knockDownOnDefeat)
        {
            if (team == Team.Evil || team == Team.EvilButLazy)
            {
                // On either evil team, an attacker that is not a Weapons.Weapon only causes a
                // 4-frame white flash and a zero-damage event. Returning here skips the base call,
                // so a 2-damage punch leaves health unchanged.
                if (!(attacker is Weapons.Weapon))
                {
                    whiteFlashFrames = 4;
                    updateContext.GameState.damageEvents.Add(new DamageEvent(this, 0));
                    return;
                }
            }

            base.TakeDamage(updateContext, damage, attacker, CurrentState is IAmVulnerable);
        }

        #region Move table

        /// <summary>
        /// Stays null until SetupMoveTable assigns it through the builder's out parameter.
        /// </summary>
        private static MoveTable moveTable;

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            var builder = new MoveTableBuilder<Tex>(out moveTable);
            moveTable.boringLimit = 0;
            MoveTableAddStandardMoves(builder);

            builder.Add<GrapplePunchState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            builder.Add<GrappleKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);

            // Each sequencer is scoped by a movement flag, so the same Punch or Kick button picks
            // a different state on the ground, while running or in the air; the air sequence has
            // only a kick.
            var groundAttackSequencer = builder.CreateSequencer(MoveFlags.Grounded);
            groundAttackSequencer.Sequence<PunchState>(PlayerButton.Punch);
            groundAttackSequencer.Sequence<KickState>(PlayerButton.Kick);

            var runningAttackSequencer = builder.CreateSequencer(MoveFlags.Running);
            runningAttackSequencer.Sequence<RunningPunchState>(PlayerButton.Punch);
            runningAttackSequencer.Sequence<RunningKickState>(PlayerButton.Kick);

            var airAttackSequencer = builder.CreateSequencer(MoveFlags.Airborne);
            airAttackSequencer.Sequence<JumpKickState>(PlayerButton.Kick);

            // Special is only bound under the Weapon flag, and the move condition below also
            // requires the held actor to be a Stick.
            builder.Add<WeaponTornadoState>(MoveFlags.Weapon, PlayerButton.Special);

            return moveTable;
        }

        private class PunchState : AttackState
        {
            public override string Symbol => Symbols.Punch;

            public override byte BaseDamage => 2;
        }

        private class KickState : AttackState
        {
            public override string Symbol => Symbols.Kick;

            public override byte BaseDamage => 2;
        }

        private class GrapplePunchState : AttackState
        {
            public override string Symbol => Symbols.Punch;

            public override byte BaseDamage => 2;
        }

        private class GrappleKickState : AttackState
        {
            public override string Symbol => Symbols.Kick;

            public override byte BaseDamage => 2;
        }

        private class RunningPunchState : RunningAttackState
        {
            public override string Symbol => Symbols.Punch;

            public override byte BaseDamage => 2;
        }

        private class RunningKickState : RunningAttackState
        {
            public override string Symbol => Symbols.Kick;

            public override byte BaseDamage => 2;
        }

        private class JumpKickState : AirAttackState
        {
            public override string Symbol => Symbols.JumpKick;

            public override byte BaseDamage => 2;
        }

        private class WeaponTornadoState : SpecialAttackState
        {
            public override string Symbol => Symbols.WeaponTornado;

            /// <summary>
            /// Every other attack does 2 damage, and this is the only state here that overrides
            /// Points.
            /// </summary>
            public override byte BaseDamage => 5;

            public override byte Points => 15;
        }

        private void State_GrappleKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Kick);
            // The kick starts and then whatever HeldActor is at that moment is released, which
            // ends the grapple.
            ReleaseHoldOn(updateContext, HeldActor);
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }

        private bool State_WeaponTornado_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            // CreateBoss equips a Stick, so a newly created boss passes this check until it stops
            // holding one.
            return HeldActor is Weapons.Stick;
        }

        private void State_WeaponTornado_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Reset each time the state begins, so every tornado gets the same repeat count that
            // the update counts down.
            walkFrameCounter = 2;
            ResetAnimation(updateContext, Symbols.WeaponTornado);
        }

        private void State_WeaponTornado_Update(UpdateContext updateContext)
        {
            // Hits are checked against the current frame's triggers on every update, through all
            // three plays, not only the first.
            TryHitSomething(updateContext, CurrentFrame.triggers);

            // walkFrameCounter is reused as a repeat count: starting from 2, the first two plays
            // restart the animation as they end and the end of the third leaves for a general or
            // jump state.
            if (currentAnimation.Done && walkFrameCounter > 0)
            {
                walkFrameCounter--;
                this.ResetAnimation(new TagSet(Symbols.WeaponTornado), updateContext);
            }
            else if (currentAnimation.Done)
            {
                // Reached only once the counter is 0 and the animation is done; while the
                // animation is still playing, neither branch runs.
                this.ReplaceWithGeneralStateOrJump(updateContext);
            }
        }
        #endregion Move table
    }
}
