/*
 * Defines Ivan, a character created as a boss from Ivan's own definitions and always worth 875
 * money. Private nested attack states fix each move's animation symbol and base damage. A static
 * move table maps buttons to those states for each movement context: grappling, grounded, running
 * and airborne. The State_..._BeginState methods restart the matching animation when a state
 * begins, and the grapple ones also release the held actor.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.OG {
    public sealed class Ivan : Character {
        /// <summary>
        /// Static, so one table is shared by every Ivan; it is assigned through the builder's out
        /// parameter in SetupMoveTable and returned by GetMoveTable.
        /// </summary>
        private static MoveTable moveTable;
        public override CharacterType Type => CharacterType.Ivan;

        public Ivan(AnimationSet animationSet) : base(animationSet) { }
        public Ivan(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public static Ivan CreateBoss(UpdateContext updateContext, Position position, Team team) {

            Ivan ivan = CharacterFactory.Boss<Ivan>(updateContext,
                    position, team, updateContext.GameState.definitions.ivan);

            return ivan;
        }
        public override int GetMoneyReward(UpdateContext updateContext) {
            return 875;
        }

        #region Choreography

        private class PunchState : AttackState {
            public override string Symbol => Symbols.Punch;
            public override byte BaseDamage => 2;
        }
        private class KickState : AttackState {
            public override string Symbol => Symbols.Kick;
            public override byte BaseDamage => 2;
        }
        /// <summary>
        /// The grapple states reuse the Punch and Kick symbols, so they play the same animations as
        /// the standing attacks; their begin-state methods add the release of the held actor.
        /// </summary>
        private class GrapplePunchState : AttackState {
            public override string Symbol => Symbols.Punch;
            public override byte BaseDamage => 2;
        }
        private class GrappleKickState : AttackState {
            public override string Symbol => Symbols.Kick;
            public override byte BaseDamage => 2;
        }
        private class RunningPunchState : RunningAttackState {
            public override string Symbol => Symbols.Punch;
            public override byte BaseDamage => 2;
        }
        private class RunningKickState : RunningAttackState {
            public override string Symbol => Symbols.Kick;
            public override byte BaseDamage => 2;
        }
        private class JumpKickState : AirAttackState {
            public override string Symbol => Symbols.JumpKick;
            public override byte BaseDamage => 2;
        }
        /// <summary>
        /// The headbutt is the only move here above 2 damage, at 5, and the only one that sets
        /// Points, at 15.
        /// </summary>
        private class IvanHeadbuttState : SpecialAttackState {
            public override string Symbol => Symbols.IvanHeadbutt;
            public override byte BaseDamage => 5;
            public override byte Points => 15;
        }

        public override MoveTable GetMoveTable() {
            return moveTable;
        }
        private static MoveTable SetupMoveTable() {
            // The out parameter assigns the static moveTable before any moves are added, so the
            // return at the end yields that field.
            var builder = new MoveTableBuilder<Ivan>(out moveTable);

            MoveTableAddStandardMoves(builder);

            // The grapple moves are added after the standard moves, under GrappleBoth, so punch
            // and kick while holding an actor map to the grapple states.
            builder.Add<GrapplePunchState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            builder.Add<GrappleKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);

            var grounded = builder.CreateSequencer(MoveFlags.Grounded);

            grounded.Sequence<PunchState>(PlayerButton.Punch);
            grounded.Sequence<KickState>(PlayerButton.Kick);
            // Pressing Punch and Kick together on the ground starts the headbutt.
            grounded.Sequence<IvanHeadbuttState>(Combine(PlayerButton.Punch, PlayerButton.Kick));

            var running = builder.CreateSequencer(MoveFlags.Running);
            running.Sequence<RunningPunchState>(PlayerButton.Punch);
            running.Sequence<RunningKickState>(PlayerButton.Kick);

            var airborne = builder.CreateSequencer(MoveFlags.Airborne);
            // In the air both buttons lead to the same jump kick state.
            airborne.Sequence<JumpKickState>(PlayerButton.Punch);
            airborne.Sequence<JumpKickState>(PlayerButton.Kick);

            return moveTable;
        }

        #endregion

        /// <summary>
        /// The punch animation restarts first, then the hold on HeldActor is released, so a grapple
        /// punch always ends the grapple.
        /// </summary>
        private void State_GrapplePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.Punch);
            ReleaseHoldOn(updateContext, HeldActor);
        }

        private void State_GrappleKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.Kick);
            ReleaseHoldOn(updateContext, HeldActor);
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }
        private void State_IvanHeadbutt_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.IvanHeadbutt);
        }
    }
}
