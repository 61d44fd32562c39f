/*
 * Defines the character Paul: nested state classes give each move its damage, points, animation
 * symbol and unlock index, and the static SetupMoveTable binds those states to buttons for
 * grounded, running, airborne, grapple and charge situations. Create and CreateClone build
 * instances through CharacterFactory; the clone variant uses the single clone animation set and
 * flags itself through ICanBeCloned. Per-state behaviour lives in private methods following the
 * State_<name>_BeginState, _Update, _EndState, _MoveCondition, _AnimationTriggers and
 * _MovePrediction pattern. These methods restart animations, run hit checks, chain downed punches,
 * flip facing around grapple throws and spawn the RocketCut projectile. Unlock indices from the
 * Move enum gate the charge flashes and ComboPunchesAreUnlocked.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Heroes
{
    /// <summary>
    /// Implements ICanBeCloned so an instance built by CreateClone can be marked as a clone.
    /// </summary>
    public class Paul : Character, ICanBeCloned
    {
        public override CharacterType Type { get { return CharacterType.Paul; } }

        /// <summary>
        /// True only when every listed move passes IsMoveUnlocked, and the &amp;&amp; chain stops
        /// at the first locked one. LeftJab, RightCross and LeftBodyBlow all cast to -1, so those
        /// three calls pass the same index.
        /// </summary>
        public bool ComboPunchesAreUnlocked()
        {
            return IsMoveUnlocked((int)Move.LeftJab)
                && IsMoveUnlocked((int)Move.RightCross)
                && IsMoveUnlocked((int)Move.LeftBodyBlow)
                && IsMoveUnlocked((int)Move.LeftUppercut)
                && IsMoveUnlocked((int)Move.LeftHook)
                && IsMoveUnlocked((int)Move.RightUppercut)
                && IsMoveUnlocked((int)Move.LeftSidecutter)
                && IsMoveUnlocked((int)Move.RightHook)
                && IsMoveUnlocked((int)Move.LeftGutPunch)
                && IsMoveUnlocked((int)Move.RightStraight);
        }
        #region managing character creation and cloning
        /// <summary>
        /// Builds a regular Paul with canonical naming and the full skin list from the game
        /// definitions. Position, controller type and team are passed on to CharacterFactory
        /// unchanged.
        /// </summary>
        public static Paul Create(
            UpdateContext updateContext,
            Position position,
            ControllerType controllerType,
            Team team
        )
        {
            var paul = CharacterFactory.Character<Paul>(
                updateContext,
                position,
                NamingType.Canonical,
                controllerType,
                team,
                updateContext.GameState.definitions.paulSkins
            );

            return paul;
        }

        /// <summary>
        /// Builds a copy of Paul with no naming and a one-element animation set that holds only the
        /// clone definition. It then sets IsClone through an interface cast, because the property
        /// is an explicit implementation and can't be reached through the Paul type.
        /// </summary>
        public static Paul CreateClone(
            UpdateContext updateContext,
            Position position,
            ControllerType controllerType,
            Team team
        )
        {
            var paul = CharacterFactory.Character<Paul>(
                updateContext,
                position,
                NamingType.None,
                controllerType,
                team,
                new AnimationSet[] { updateContext.GameState.definitions.paulClone }
            );
            ((ICanBeCloned)paul).IsClone = true;

            return paul;
        }

        /// <summary>
        /// Explicit interface implementation, read and written only through an ICanBeCloned
        /// reference. It starts false, and in this class only CreateClone sets it.
        /// </summary>
        bool ICanBeCloned.IsClone { get; set; }
        #endregion
        /// <summary>
        /// Taunting is allowed in every case; the update context is not consulted.
        /// </summary>
        public override bool CanTaunt(UpdateContext updateContext) { return true; }
        #region construction / building the move table
        public Paul(AnimationSet animationSet) : base(animationSet) { }
        /// <summary>
        /// Both charge times are 90 frames, the same value passed as chargeFrames to the two
        /// AddChargeMove calls in SetupMoveTable. Change them together or the two settings no
        /// longer match.
        /// </summary>
        protected override int ChargePunchTime { get { return 90; } }
        protected override int ChargeKickTime { get { return 90; } }

        /// <summary>
        /// Each charge flash is gated by the unlock of the charge move bound to that button.
        /// SneakDodge is the Punch charge move and SnakeStraight the Kick one, so either flash can
        /// run without the other.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            if (IsMoveUnlocked((int)Move.SneakDodge))
            {
                FlashTickPunch(updateContext);
            }

            if (IsMoveUnlocked((int)Move.SnakeStraight))
            {
                FlashTickKick(updateContext);
            }
        }
        #endregion
        #region creation of the move table
        /// <summary>
        /// Unlock indices for the move states. Seven members share -1, and since enum members with
        /// equal values compare equal, casting any of them gives -1. The remaining members are
        /// distinct indices from 0 through 20.
        /// </summary>
        public enum Move
        {
            LeftJab = -1,
            RightCross = -1,
            LeftBodyBlow = -1,
            JumpJab = -1,
            JumpHeavyPunch = -1,
            GazellePunch = -1,
            ClinchPunch = -1,
            LeftUppercut = 0,
            LeftHook = 1,
            RightUppercut = 2,
            LeftSidecutter = 3,
            RightHook = 4,
            LeftGutPunch = 5,
            RightStraight = 6,
            JumpCross = 7,
            JumpUppercut = 8,
            KidneyPunch = 9,
            ClinchThrow = 10,
            DownedPunch = 11,
            SneakDodge = 12,
            CockyDodge = 13,
            SnakeStraight = 14,
            DodgeCounter = 15,
            DragonFishBlow = 16,
            ViperBite = 17,
            ViperFang = 18,
            ViperAir = 19,
            RocketCut = 20,
        }
        /// <summary>
        /// Each nested state fixes one move's base damage, animation symbol and unlock index. Among
        /// the plain attack states, RightStraight, JumpHeavyPunch and KidneyPunch deal 5, and the
        /// others that set damage deal 2.
        /// </summary>
        private class LeftJabState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftJab; } }
            public override int UnlockIndex { get { return (int)Move.LeftJab; } }
        }
        private class RightCrossState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RightCross; } }
            public override int UnlockIndex { get { return (int)Move.RightCross; } }
        }
        private class LeftUppercutState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftUppercut; } }
            public override int UnlockIndex { get { return (int)Move.LeftUppercut; } }
        }
        private class LeftHookState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftHook; } }
            public override int UnlockIndex { get { return (int)Move.LeftHook; } }
        }
        private class RightUppercutState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RightUppercut; } }
            public override int UnlockIndex { get { return (int)Move.RightUppercut; } }
        }
        private class LeftSidecutterState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftSidecutter; } }
            public override int UnlockIndex { get { return (int)Move.LeftSidecutter; } }
        }
        private class RightHookState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RightHook; } }
            public override int UnlockIndex { get { return (int)Move.RightHook; } }
        }
        private class LeftBodyBlowState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftBodyBlow; } }
            public override int UnlockIndex { get { return (int)Move.LeftBodyBlow; } }
        }
        private class LeftGutPunchState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.LeftGutPunch; } }
            public override int UnlockIndex { get { return (int)Move.LeftGutPunch; } }
        }
        private class RightStraightState : AttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RightStraight; } }
            public override int UnlockIndex { get { return (int)Move.RightStraight; } }
        }
        /// <summary>
        /// Inherits RightStraight's damage of 5 and its symbol for the Kick follow-up in a grapple.
        /// It reports unlock index -1 instead of 6 and carries the IIgnoreMoveList marker, which
        /// keeps it a type distinct from the combo RightStraight.
        /// </summary>
        private class GrappleRightStraightState : RightStraightState, IIgnoreMoveList
        {
            public override int UnlockIndex { get { return -1; } }
        }
        private class JumpJabState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpJab; } }
            public override int UnlockIndex { get { return (int)Move.JumpJab; } }
        }
        private class JumpCrossState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpCross; } }
            public override int UnlockIndex { get { return (int)Move.JumpCross; } }
        }
        private class JumpUppercutState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpUppercut; } }
            public override int UnlockIndex { get { return (int)Move.JumpUppercut; } }
        }
        private class JumpHeavyPunchState : AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.JumpHeavyPunch; } }
            public override int UnlockIndex { get { return (int)Move.JumpHeavyPunch; } }
        }
        /// <summary>
        /// The running Gazelle Punch spans three states: this attack, GazellePunchFallState once
        /// its animation finishes, and GazellePunchLandState on touchdown. FallingSymbol and the
        /// fall state's BeginState both name the GazellePunchFall animation.
        /// </summary>
        private class GazellePunchState : SplitRunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return (int)Move.GazellePunch; } }
            public override string Symbol { get { return Symbols.GazellePunch; } }
            public override string FallingSymbol { get { return Symbols.GazellePunchFall; } }
        }
        private class GazellePunchFallState : FallingState { }

        /// <summary>
        /// Reports GazellePunch's unlock index rather than one of its own, tying the landing to the
        /// attack that leads into it.
        /// </summary>
        private class GazellePunchLandState : SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.GazellePunchLand; } }
            public override int UnlockIndex { get { return (int)Move.GazellePunch; } }
        }
        private class KidneyPunchState : RunningAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.KidneyPunch; } }
            public override int UnlockIndex { get { return (int)Move.KidneyPunch; } }
        }
        private class ClinchPunchState : GrappleAttackState, IProtoAttack
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.ClinchPunch; } }
            public override int UnlockIndex { get { return (int)Move.ClinchPunch; } }
        }
        /// <summary>
        /// Marked as a throwing attack and set to release the held character when done. It sets no
        /// BaseDamage of its own.
        /// </summary>
        private class ClinchThrowForwardsState : GrappleAttackState, IAmAThrowingAttack
        {
            public override string Symbol { get { return Symbols.ClinchThrow; } }
            public override int UnlockIndex { get { return (int)Move.ClinchThrow; } }
            public override bool ReleaseWhenDone { get { return true; } }
        }
        /// <summary>
        /// Adds nothing to the forwards throw. As a separate type it can be bound to Kick+Left and
        /// get its own ClinchThrowBackwards Begin and End handlers, whose facing handling differs
        /// from the forwards ones.
        /// </summary>
        private class ClinchThrowBackwardsState : ClinchThrowForwardsState { }
        /// <summary>
        /// Public, unlike most states here. Its three flag overrides match the allowDownedHit and
        /// downedHitOnly arguments that State_DownedPunch_Update passes to TryHitSomething.
        /// </summary>
        public class DownedPunchState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DownedPunch; } }
            public override int UnlockIndex { get { return (int)Move.DownedPunch; } }
            public override bool NoNudge { get { return true; } }
            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }
        /// <summary>
        /// SneakDodge and SnakeStraight are the Punch and Kick charge moves, and their unlock
        /// indices also gate the flashes in FlashTick.
        /// </summary>
        private class SneakDodgeState : SecondaryAttackState
        {
            public override byte Points { get { return 7; } }
            public override string Symbol { get { return Symbols.SneakDodge; } }
            public override int UnlockIndex { get { return (int)Move.SneakDodge; } }
            public override bool ReverseAfterCompleting { get { return false; } }
            public override bool CanCancel { get { return true; } }
        }
        /// <summary>
        /// Gravity is applied during the dodge, but falling does not interrupt it.
        /// </summary>
        private class CockyDodgeState : SecondaryAttackState
        {
            public override byte Points { get { return 7; } }
            public override string Symbol { get { return Symbols.CockyDodge; } }
            public override int UnlockIndex { get { return (int)Move.CockyDodge; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return true; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        private class SnakeStraightState : SpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.SnakeStraight; } }
            public override int UnlockIndex { get { return (int)Move.SnakeStraight; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return true; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        /// <summary>
        /// Added with Special and typeof(BlockState), and selectable only while
        /// State_DodgeCounter_MoveCondition sees a BlockState.
        /// </summary>
        private class DodgeCounterState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DodgeCounter; } }
            public override int UnlockIndex { get { return (int)Move.DodgeCounter; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        private class DragonFishBlowState : SpecialAttackState
        {
            public override byte Points { get { return 31; } }
            public override byte BaseDamage { get { return 10; } }
            public override string Symbol { get { return Symbols.DragonFishBlow; } }
            public override int UnlockIndex { get { return (int)Move.DragonFishBlow; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        /// <summary>
        /// Its unlock index is -1 rather than Move.ViperBite's 17. Plain Special binds it both on
        /// the ground and while running.
        /// </summary>
        private class ViperBiteState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.ViperBite; } }
            public override int UnlockIndex { get { return -1; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        private class ViperFangState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.ViperFang; } }
            public override int UnlockIndex { get { return (int)Move.ViperFang; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool InterruptedByGravity { get { return true; } }
        }
        /// <summary>
        /// Airborne special bound to Special in the air sequencer. It is cancellable and does not
        /// apply gravity.
        /// </summary>
        private class ViperAirState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.ViperAir; } }
            public override int UnlockIndex { get { return (int)Move.ViperAir; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }
        /// <summary>
        /// Public like DownedPunchState. Points is 255, the largest byte value, and its damage of
        /// 20 is the highest of any state here. The animation trigger handler passes this state to
        /// the projectile it spawns.
        /// </summary>
        public class RocketCutState : SpecialAttackState
        {
            public override byte Points { get { return 255; } }
            public override byte BaseDamage { get { return 20; } }
            public override string Symbol { get { return Symbols.RocketCut; } }
            public override int UnlockIndex { get { return (int)Move.RocketCut; } }
            public override bool CanCancel { get { return true; } }
        }
        #endregion
        #region the move table instance
        /// <summary>
        /// Shared by every Paul instance. It stays null until SetupMoveTable runs, and GetMoveTable
        /// returns it as it is.
        /// </summary>
        static MoveTable moveTable;
        public override MoveTable GetMoveTable() { return moveTable; }
        static MoveTable SetupMoveTable()
        {
            // The builder's constructor assigns moveTable through its out parameter, so the static
            // field already refers to the table that the Add and Sequence calls below fill in.
            MoveTableBuilder<Paul> mtb = new MoveTableBuilder<Paul>(out moveTable);
            // Standard moves are registered first, and Paul's own entries follow.
            MoveTableAddStandardMoves(mtb);
            // Grapple bindings: Punch applies in a front grapple only. Kick alone gives the
            // straight, and Kick with Right or Left picks the forwards or backwards throw.
            mtb.Add<ClinchPunchState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            mtb.Add<GrappleRightStraightState>(MoveFlags.GrappleBoth, PlayerButton.Kick);
            mtb.Add<ClinchThrowForwardsState>(MoveFlags.GrappleBoth, PlayerButton.Kick | PlayerButton.Right);
            mtb.Add<ClinchThrowBackwardsState>(MoveFlags.GrappleBoth, PlayerButton.Kick | PlayerButton.Left);

            // Grounded sequencer. A bare Sequence call binds a button to a starting move, and
            // chained calls add follow-ups. For example, Punch, Punch, Kick, Punch, Punch, Kick,
            // Punch, Kick walks through LeftJab, LeftJab, RightCross, LeftBodyBlow, LeftUppercut,
            // RightUppercut, LeftSidecutter and RightStraight.
            MoveSequencer<Paul> mtbg = mtb.CreateSequencer(MoveFlags.Grounded);
            // Plain Special gives ViperBite. Special combined with Down, Right or Up picks
            // DragonFishBlow, ViperFang or RocketCut further down.
            mtbg.Sequence<ViperBiteState>(PlayerButton.Special);
            mtbg.Sequence<RightCrossState>(PlayerButton.Kick);
            mtbg.Sequence<LeftJabState>(PlayerButton.Punch).Sequence<LeftJabState>(PlayerButton.Punch).Sequence<RightCrossState>(PlayerButton.Kick).Sequence<LeftBodyBlowState>(PlayerButton.Punch).Sequence<LeftUppercutState>(PlayerButton.Punch).Sequence<RightUppercutState>(PlayerButton.Kick).Sequence<LeftSidecutterState>(PlayerButton.Punch).
                Sequence<RightStraightState>(PlayerButton.Kick);
            // Several chains open with the same move and button: LeftJab on Punch here and in the
            // chain above, and RightCross on Kick in the next two.
            mtbg.Sequence<LeftJabState>(PlayerButton.Punch).Sequence<RightCrossState>(PlayerButton.Kick).Sequence<LeftBodyBlowState>(PlayerButton.Punch).Sequence<RightUppercutState>(PlayerButton.Kick).Sequence<LeftUppercutState>(PlayerButton.Punch).Sequence<RightUppercutState>(PlayerButton.Kick).Sequence<LeftSidecutterState>(PlayerButton.Punch);
            mtbg.Sequence<RightCrossState>(PlayerButton.Kick).Sequence<RightUppercutState>(PlayerButton.Kick).Sequence<LeftJabState>(PlayerButton.Punch).Sequence<LeftHookState>(PlayerButton.Punch).Sequence<RightHookState>(PlayerButton.Kick);
            mtbg.Sequence<RightCrossState>(PlayerButton.Kick).Sequence<LeftJabState>(PlayerButton.Punch).Sequence<LeftGutPunchState>(PlayerButton.Punch).Sequence<RightStraightState>(PlayerButton.Kick);
            mtbg.Sequence<DragonFishBlowState>(PlayerButton.Down | PlayerButton.Special);
            mtbg.Sequence<ViperFangState>(PlayerButton.Right | PlayerButton.Special);
            mtbg.Sequence<RocketCutState>(PlayerButton.Up | PlayerButton.Special);
            // Punch and Kick pressed together give CockyDodge. The downed punch and the block
            // counter are then added directly on the builder rather than through the sequencer.
            mtbg.Sequence<CockyDodgeState>(PlayerButton.Punch | PlayerButton.Kick);

            // down
            mtb.Add<DownedPunchState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Punch);
            // dodge / counter
            mtb.Add<DodgeCounterState>(MoveFlags.Grounded, PlayerButton.Special, 255, typeof(BlockState));

            // Running sequencer: Kick starts the Gazelle Punch, Punch the KidneyPunch and Special
            // the ViperBite.
            MoveSequencer<Paul> mtbr = mtb.CreateSequencer(MoveFlags.Running);
            mtbr.Sequence<GazellePunchState>(PlayerButton.Kick);
            mtbr.Sequence<KidneyPunchState>(PlayerButton.Punch);

            mtbr.Sequence<ViperBiteState>(PlayerButton.Special);

            // Airborne sequencer: Punch alone is the heavy punch, and Special gives ViperAir. Kick
            // starts JumpJab, which ends in JumpHeavyPunch on Punch, either directly or after
            // JumpCross and JumpUppercut on further Kicks.
            MoveSequencer<Paul> mtba = mtb.CreateSequencer(MoveFlags.Airborne);
            mtba.Sequence<JumpHeavyPunchState>(PlayerButton.Punch);
            mtba.Sequence<ViperAirState>(PlayerButton.Special);
            mtba.Sequence<JumpJabState>(PlayerButton.Kick).Sequence<JumpHeavyPunchState>(PlayerButton.Punch);
            mtba.Sequence<JumpJabState>(PlayerButton.Kick).Sequence<JumpCrossState>(PlayerButton.Kick).Sequence<JumpUppercutState>(PlayerButton.Kick).
                Sequence<JumpHeavyPunchState>(PlayerButton.Punch);
            // Charge moves are added last. Both use 90 frames, the same value ChargePunchTime and
            // ChargeKickTime return.
            mtb.AddChargeMove<SneakDodgeState>(MoveFlags.Grounded, PlayerButton.Punch, chargeFrames: 90);
            mtb.AddChargeMove<SnakeStraightState>(MoveFlags.Grounded, PlayerButton.Kick, chargeFrames: 90);

            // Returns the same instance the builder stored in the static field.
            return moveTable;
        }
        #endregion
        #region BeginState methods
        /// <summary>
        /// Each of these restarts its move's animation from the symbol the matching state class
        /// reports.
        /// </summary>
        private void State_RightCross_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.RightCross); }
        private void State_LeftUppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.LeftUppercut); }
        private void State_LeftHook_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.LeftHook); }
        private void State_RightUppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.RightUppercut); }
        private void State_LeftSidecutter_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.LeftSidecutter); }
        private void State_RightHook_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.RightHook); }
        private void State_LeftBodyBlow_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.LeftBodyBlow); }
        private void State_LeftGutPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.LeftGutPunch); }
        private void State_JumpJab_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.JumpJab); }
        private void State_JumpCross_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.JumpCross); }
        private void State_JumpUppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.JumpUppercut); }
        private void State_JumpHeavyPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.JumpHeavyPunch); }
        #endregion
        #region Update methods
        /// <summary>
        /// Runs each tick of the running attack. Hits are tested against the current frame's
        /// triggers, with downed hits allowed only if the state allows them, and a landed hit is
        /// counted through TrackSpecialsLanded. Gravity is applied only when the state asks for it,
        /// and once the animation is done control passes to the fall state.
        /// </summary>
        protected void State_GazellePunch_Update(UpdateContext updateContext)
        {
            GazellePunchState state = (GazellePunchState)CurrentState;

            if (TryHitSomething(
                updateContext, CurrentFrame.triggers,
                allowDownedHit: state.AllowDownedHits))
            {
                TrackSpecialsLanded(updateContext);
            }
            if (state.ApplyGravity)
            {
                MoveTryFallToGround(updateContext);
            }
            if (currentAnimation.Done)
            {
                this.SetState<GazellePunchFallState>(updateContext);
            }
        }
        /// <summary>
        /// Switches to the dedicated fall animation; the attack's own animation has already
        /// finished at this point.
        /// </summary>
        private void State_GazellePunchFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.GazellePunchFall), updateContext);
        }

        /// <summary>
        /// Keeps falling each tick until MoveTryFallToGround reports true, then hands over to the
        /// landing state.
        /// </summary>
        private void State_GazellePunchFall_Update(UpdateContext updateContext)
        {
            if (MoveTryFallToGround(updateContext, -102))
            {
                this.SetState<GazellePunchLandState>(updateContext);
                fallingFromY = -1; // mark as inactive
            }
        }

        /// <summary>
        /// Starts the grapple with the held character put into ClinchPunchVictimState and the
        /// ClinchPunch animation tags.
        /// </summary>
        private void State_ClinchPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<ClinchPunchVictimState>(updateContext, new TagSet(Symbols.ClinchPunch));
        }
        /// <summary>
        /// Uses the same victim state and animation as the forwards throw; only the facing handling
        /// differs.
        /// </summary>
        private void State_ClinchThrowBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<ClinchThrowVictimState>(updateContext, new TagSet(Symbols.ClinchThrow));
        }
        /// <summary>
        /// Runs the shared grapple cleanup first, then flips facing. Unlike the forwards throw,
        /// nothing flips facing on entry, so this exit flip is the only one.
        /// </summary>
        private void State_ClinchThrowBackwards_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_GrappleAttack_EndState(updateContext, nextState);
            // undo the turn we made when throwing him
            facingLeft = !facingLeft;
        }
        /// <summary>
        /// HeldActor is dereferenced before ExecuteGrapple, so it must already be set when this
        /// state begins. Paul turns around, and the held character is made to face opposite Paul's
        /// new facing. Example: facingLeft false becomes true, and the held actor gets false.
        /// EndState flips Paul again, so his two flips cancel.
        /// </summary>
        private void State_ClinchThrowForwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // oh man, this is too dumb
            facingLeft = !facingLeft;
            HeldActor.facingLeft = !facingLeft;

            ExecuteGrapple<ClinchThrowVictimState>(updateContext, new TagSet(Symbols.ClinchThrow));
        }
        /// <summary>
        /// Grapple cleanup first, then the flip that reverses the one made in BeginState.
        /// </summary>
        private void State_ClinchThrowForwards_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_GrappleAttack_EndState(updateContext, nextState);
            facingLeft = !facingLeft;
        }
        private void State_DownedPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.DownedPunch);
        }

        /// <summary>
        /// Set when a downed hit lands. Cleared when a Punch press consumes it or when the state
        /// ends. While set, the next Punch press decides whether another downed punch follows.
        /// </summary>
        bool chainingDownedPunch = false;
        private void State_DownedPunch_Update(UpdateContext updateContext)
        {
            // Returns after this, so the input and hit checks below do not run once the state
            // has been left.
            if (currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }
            // The flag is cleared before branching, so each press is consumed once. If no downed
            // character could be hit, Paul goes back to a general state or a jump. Otherwise
            // DownedPunchState is set again with the extra true argument.
            if (chainingDownedPunch && updateContext.input.WentDown(PlayerButton.Punch))
            {
                chainingDownedPunch = false;
                if (!CouldAttackHitADownedCharacter(CurrentState, updateContext))
                {
                    ReplaceWithGeneralStateOrJump(updateContext);
                }
                else
                {
                    SetState<DownedPunchState>(updateContext, true);
                }
            }
            // A landed downed hit arms the chain and turns Paul around, so a chained punch starts
            // facing the other way.
            if (TryHitSomething(
                updateContext, CurrentFrame.triggers,
                allowDownedHit: true, downedHitOnly: true))
            {
                chainingDownedPunch = true;
                facingLeft = !facingLeft;
            }
        }
        /// <summary>
        /// Shared attack cleanup runs first. The flag is then reset, so a later DownedPunch entered
        /// from the move table does not start armed.
        /// </summary>
        private void State_DownedPunch_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_Attack_EndState(updateContext, nextState);
            chainingDownedPunch = false;
        }
        private void State_SnakeStraight_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.SnakeStraight); }
        /// <summary>
        /// The state and moveSelection arguments are ignored; the result depends only on
        /// CurrentState.
        /// </summary>
        private bool State_DodgeCounter_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            // check if we're currently blocking.
            return CurrentState is BlockState;
        }
        private void State_DodgeCounter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.DodgeCounter);
        }
        private void State_DragonFishBlow_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.DragonFishBlow); }
        private void State_ViperBite_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.ViperBite); }
        private void State_ViperFang_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.ViperFang); }
        private void State_ViperAir_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.ViperAir); }
        private void State_RocketCut_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.RocketCut); }
        #endregion
        #region Animation triggers
        /// <summary>
        /// On the frame that carries the ThrowRelease trigger, a RocketCut projectile is spawned
        /// with offsets -23 and 0 from Paul and given this character's RocketCutState.
        /// </summary>
        private void State_RocketCut_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                updateContext.Spawn(new RocketCut(updateContext, this, GetState<RocketCutState>(), -23, 0));
            }
        }
        /// <summary>
        /// Prediction counterpart of the trigger handler. On the same ThrowRelease trigger it
        /// projects the RocketCut effect's default animation from the start offset by -23, 0, 0,
        /// writing into the danger buffer and aim setup. This offset must stay equal to the spawn
        /// offset above for predictions to match real projectiles. The pointer parameters are why
        /// the method is unsafe.
        /// </summary>
        private unsafe void State_RocketCut_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber,
            List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            // A null trigger list means there is nothing to predict for this frame.
            if (triggers != null)
            {
                if (triggers.Contains(Symbols.ThrowRelease))
                {
                    MovePrediction.GetPredictionForEffectAnimation(definitions.rocketCut.DefaultAnimation,
                        start.Offset(-23, 0, 0), dangerBuffer, aim);
                }
            }
        }
        #endregion
    }
}
