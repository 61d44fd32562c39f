/*
 * Defines a boss character that is hard to hurt unless its attacker is using a double-jump combo,
 * plus its moves and that combo. Damage from an Original while this boss is on an evil team, and
 * not from a special attack, lands only if that attacker reports IsInAcroCircus. Otherwise the
 * boss flashes and a zero-damage event is logged. The boss's own combo is driven from its jump and
 * fall updates: while didDoubleJump is set, AcroCircusTick counts animation frame changes and
 * alternates hit trigger tags by frame parity. The jump begin and fall end hooks reset that
 * counter and the attack state.
 */
using System.Collections.Generic;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Otis : Character, ICanAcroCircus
    {
        /// <summary>
        /// Static and shared by every Otis; SetupMoveTable fills it through the builder's out
        /// parameter, and GetMoveTable returns it.
        /// </summary>
        private static MoveTable moveTable;

        public override CharacterType Type { get { return CharacterType.Otis; } }

        public Otis(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Otis(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public static Otis Create(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            // Spawns as a boss with a single animation set taken from the game state's
            // definitions.
            return CharacterFactory.Boss<Otis>(
                updateContext,
                position,
                team,
                new AnimationSet[] { updateContext.GameState.definitions.otis }
            );
        }

        public override int GetMoneyReward(UpdateContext updateContext)
        {
            // Fixed reward that ignores the update context.
            return 400;
        }

        public override void TakeDamage(UpdateContext updateContext, short damage, Actor attacker, bool knockDownOnDefeat)
        {
            // All three conditions must hold for the immunity branch; any other attacker, team or
            // special hit falls through to normal damage.
            if (attacker is Original && (this.team == Team.Evil || this.team == Team.EvilButLazy) && !this.WasHitBySpecialAttack())
            {
                // Relies on Original implementing ICanAcroCircus so it can be asked whether its
                // combo is active.
                ICanAcroCircus original = (ICanAcroCircus)attacker;
                if (original.IsInAcroCircus)
                {
                    // knockDownOnDefeat is replaced by whether the current state is IAmVulnerable,
                    // ignoring the caller's value.
                    base.TakeDamage(updateContext, damage, attacker, this.CurrentState is IAmVulnerable);
                }
                else
                {
                    // Blocked hit: no health is lost, but the boss flashes for 4 frames and a
                    // DamageEvent of 0 is still recorded.
                    this.whiteFlashFrames = 4;
                    updateContext.GameState.damageEvents.Add(new DamageEvent(this, 0));
                }
            }
            else
            {
                base.TakeDamage(updateContext, damage, attacker, this.CurrentState is IAmVulnerable);
            }
        }

        #region Moves

        public override bool CanDoubleJump { get { return true; } }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            // The builder writes the new table into the static field through its out parameter, so
            // the later return hands back that same field.
            var mtb = new MoveTableBuilder<Otis>(out moveTable);
            MoveTableAddStandardMoves<Otis>(mtb);
            
            // Grapple moves
            mtb.Add<GrapplePunchState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            mtb.Add<GrappleKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);

            // Each sequencer binds its buttons to moves only under its movement flag: grounded,
            // running, or airborne.
            var grounded = mtb.CreateSequencer(MoveFlags.Grounded, 255);
            grounded.Sequence<PunchState>(PlayerButton.Punch);
            grounded.Sequence<KickState>(PlayerButton.Kick);
            var running = mtb.CreateSequencer(MoveFlags.Running, 255);
            running.Sequence<RunningPunchState>(PlayerButton.Punch);
            running.Sequence<RunningKickState>(PlayerButton.Kick);
            var jumping = mtb.CreateSequencer(MoveFlags.Airborne, 255);
            jumping.Sequence<JumpPunchState>(PlayerButton.Punch);

            return moveTable;
        }

        private void State_GrapplePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Grapple attacks play the normal punch or kick animation and let go of the held actor
            // at once.
            ResetAnimation(updateContext, Symbols.Punch);
            ReleaseHoldOn(updateContext, HeldActor);
        }

        private void State_GrappleKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Kick);
            ReleaseHoldOn(updateContext, HeldActor);
        }

        private void State_JumpPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpPunch);
        }

        #endregion

        #region StateMachine

        protected void State_Jumping_BeginState(
            UpdateContext updateContext,
            StateProvider.State previousState)
        {
            // The base logic runs first. The counter is cleared only after a double jump, so each
            // combo starts counting from zero.
            base.State_Jumping_BeginState(updateContext, previousState);
            if (this.didDoubleJump)
            {
                this.acroCircusLastFrame = null;
                // With acroCircusLastFrame set to null, the first tick always sees a frame change.
                // That tick makes the count 1, which selects the odd trigger list.
                this.acroCircusFrameCount = 0;
            }
        }

        #region Attack Classes

        private class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            /// <summary>
            /// All ground, grapple and running attacks deal base damage 2; only the jump punch
            /// deals 5.
            /// </summary>
            public override byte BaseDamage { get { return 2; } }
        }

        private class KickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GrapplePunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GrappleKickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        #endregion

        #region Running Attack Classes

        private class RunningPunchState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class RunningKickState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        #endregion

        #region Air Attack Classes

        private class JumpPunchState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpPunch; } }
            public override byte BaseDamage { get { return 5; } }
        }

        #endregion

        #region Special Attacks

        /// <summary>
        /// Public because it is also the type argument used to look up the combo's special-move
        /// damage in AcroCircusTick.
        /// </summary>
        public class AcroCircusState : SpecialAttackState, Ambulator.ICanBeJumpedOn
        {
            public override string Symbol { get { return Symbols.Rolling; } }
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
        }

        #endregion

        protected void State_Jumping_Update(UpdateContext updateContext)
        {
            // The combo hit check runs before the base jumping update on every tick of this state.
            this.AcroCircusTick(updateContext);
            base.State_Jumping_Update(updateContext);
        }

        protected void State_JumpFalling_Update(UpdateContext updateContext)
        {
            this.AcroCircusTick(updateContext);
            base.State_JumpFalling_Update(updateContext);
        }

        protected void State_JumpFalling_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Delegates to the falling end hook. If the fall followed a double jump, the attack
            // state is also reset so the combo's hits do not carry over.
            this.State_Falling_EndState(updateContext, nextState);
            if (this.didDoubleJump)
            {
                this.ResetAttackState();
            }
        }

        #endregion

        #region ICanAcroCircus

        /// <summary>
        /// The combo is active exactly while didDoubleJump is set, which also governs the immunity
        /// test for other characters implementing ICanAcroCircus.
        /// </summary>
        public bool IsInAcroCircus { get { return this.didDoubleJump; } }

        private int acroCircusFrameCount;
        private AnimationFrame acroCircusLastFrame;
        private void AcroCircusTick(UpdateContext updateContext)
        {
            if (this.IsInAcroCircus)
            {
                // The count advances once per new animation frame, not once per update. A frame
                // held across three updates keeps the same parity and the same trigger list.
                if (this.CurrentFrame != this.acroCircusLastFrame)
                {
                    this.acroCircusFrameCount++;
                }
                this.acroCircusLastFrame = this.CurrentFrame;
                // Parity picks the tag list. For example, counts 1, 2 and 3 use odd, even and odd,
                // so the hit area alternates with each frame.
                List<string> triggerTags = this.acroCircusFrameCount % 2 == 0 ? Original.AcroCircusTriggersEven : Original.AcroCircusTriggersOdd;
                short damage = this.GetSpecialMoveDamage<AcroCircusState>(updateContext);
                if (this.TryHitSomething(updateContext, triggerTags, false, false, damage))
                {
                    // Counts as a landed special only when TryHitSomething reports a hit.
                    this.TrackSpecialsLanded(updateContext);
                }
            }
        }

        #endregion
    }
}
