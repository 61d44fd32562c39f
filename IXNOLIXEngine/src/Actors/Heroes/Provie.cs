/*
 * Defines the playable hero Provie: a move enum whose values serve as unlock indices, one nested
 * state class per attack, a static move table mapping button input to those states, and per-state
 * handlers that run when a state begins, updates or ends. Each state class only overrides attack
 * properties (damage, points, animation symbol, unlock index, gravity and cancel flags) and
 * inherits its behaviour from a base state type. SetupMoveTable wires the states into grounded,
 * running and airborne input sequences plus a loop of dance moves that chain from one another. The
 * canChainPropeller field is shared between the Broken Propeller move condition and the Broken
 * Propeller begin and land-end handlers, allowing one propeller to chain into another before
 * landing.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Pixel3D;

using Common;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.Actors.Heroes
{
    public partial class Provie : Character, ICanBeCloned, IAmFemale
    {
        /// <summary>
        /// Values cast to int become the UnlockIndex of the state classes below and are the
        /// arguments to IsMoveUnlocked; the numbered members run 0 through 23 without gaps.
        /// </summary>
        public enum Move
        {
            /// <summary>
            /// These seven members all share -1, so every state that reports one of them gets the
            /// same UnlockIndex and the enum cannot tell them apart by value.
            /// </summary>
            TricepSlash = -1,
            ShinKick = -1,
            Slidewayz = -1,
            ProvieEscape = -1,
            JumpJab = -1,
            JumpTwistKick = -1,
            GrappleKnee = -1,
            SplitsPunch = 0,
            HopSpinKick = 1,
            HandstandSideKick = 2,
            SpinCycle = 3,
            Gainer = 4,
            BackKick = 5,
            WallRebound = 6,
            WoundedKnee = 7,
            JumpSplits = 8,
            JumpSpinKick = 9,
            DonkeyLauncher = 10,
            Flare = 11,
            Corkscrew = 12,
            DoubleKneeDrop = 13,
            Windmill = 14,
            SpringKick = 15,
            BackSpin = 16,
            PopUp = 17,
            BrokenPropeller = 18,
            Frizzle = 19,
            BoomBox = 20,
            SuburbBlaster = 21,
            FreezeFrame = 22,
            AirFlare = 23,
        }

        private class TricepSlashState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.TricepSlash; } }

            public override int UnlockIndex { get { return (int)Move.TricepSlash; } }
        }
        private class SplitsPunchState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.SplitsPunch; } }

            public override int UnlockIndex { get { return (int)Move.SplitsPunch; } }
        }
        /// <summary>
        /// Reuses all of SplitsPunchState's properties but reports the TricepSlash index (-1)
        /// instead of SplitsPunch's 0, so unlocking it does not depend on index 0; it is the
        /// version bound to Punch while grappling.
        /// </summary>
        private class GrappleSplitsPunchState : SplitsPunchState, IIgnoreMoveList
        {
            public override int UnlockIndex { get { return (int)Move.TricepSlash; } }
        }
        private class ShinKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.ShinKick; } }

            public override int UnlockIndex { get { return (int)Move.ShinKick; } }
        }
        private class HopSpinKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.HopSpinKick; } }

            public override int UnlockIndex { get { return (int)Move.HopSpinKick; } }
        }
        private class HandstandSideKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.HandstandSideKick; } }

            public override int UnlockIndex { get { return (int)Move.HandstandSideKick; } }
        }
        private class SpinCycleState : AttackState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.SpinCycle; } }

            public override int UnlockIndex { get { return (int)Move.SpinCycle; } }
        }
        /// <summary>
        /// Added to the running sequence on Kick; it neither slide-stops nor is cut short by
        /// gravity, unlike the running-attack defaults these flags override.
        /// </summary>
        private class SlidewayzState : RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.Slidewayz; } }

            public override int UnlockIndex { get { return (int)Move.Slidewayz; } }

            public override bool SlideStop { get { return false; } }
            public override bool InterruptedByGravity { get { return false; } }
        }
        /// <summary>
        /// Running Punch attack; with gravity switched off the character is not pulled down while
        /// it plays.
        /// </summary>
        private class GainerState : RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.Gainer; } }

            public override int UnlockIndex { get { return (int)Move.Gainer; } }

            public override bool SlideStop { get { return false; } }
            public override bool ApplyGravity { get { return false; } }
        }
        /// <summary>
        /// Grounded Punch+Kick attack; ReverseAfterCompleting is false, so the character keeps its
        /// facing once the move ends.
        /// </summary>
        private class BackKickState : SecondaryAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }

            public override string Symbol { get { return Symbols.BackKick; } }

            public override int UnlockIndex { get { return (int)Move.BackKick; } }

            public override bool ReverseAfterCompleting { get { return false; } }
        }
        /// <summary>
        /// Only offered from a run when State_WallRebound_MoveCondition finds a wall; gravity is
        /// off while it plays.
        /// </summary>
        private class WallReboundState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.WallRebound; } }

            public override int UnlockIndex { get { return (int)Move.WallRebound; } }

            public override bool ApplyGravity { get { return false; } }
        }

        protected class BackSpinState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }

            public override string Symbol { get { return Symbols.BackSpin; } }

            public override int UnlockIndex { get { return (int)Move.BackSpin; } }
        }
        /// <summary>
        /// Deals no damage; it is one of the dance states, reached on Grab from Windmill or Flare
        /// and left on Special or Punch.
        /// </summary>
        private class FreezeFrameState : AttackState
        {
            public override byte BaseDamage { get { return 0; } }

            public override string Symbol { get { return Symbols.FreezeFrame; } }

            public override int UnlockIndex { get { return (int)Move.FreezeFrame; } }
        }
        private class FlareState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.Flare; } }

            public override int UnlockIndex { get { return (int)Move.Flare; } }

            public override bool CanCancel { get { return true; } }
        }
        /// <summary>
        /// Inherits CanCancel from FlareState but lowers BaseDamage from 5 to 2 and uses its own
        /// symbol and unlock index (23).
        /// </summary>
        private class AirFlareState : FlareState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
            public override string Symbol { get { return Symbols.AirFlare; } }

            public override int UnlockIndex { get { return (int)Move.AirFlare; } }
        }

        /// <summary>
        /// First link of a four-state chain tied by symbols: its FallingSymbol is CorkscrewState's
        /// Symbol, whose FallingSymbol is CorkscrewFallState's Symbol, whose LandingSymbol is
        /// CorkscrewLandState's Symbol.
        /// </summary>
        private class CorkscrewStartState : SplitSpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.CorkscrewStart; } }

            public override int UnlockIndex { get { return (int)Move.Corkscrew; } }

            public override string FallingSymbol { get { return Symbols.Corkscrew; } }
        }
        /// <summary>
        /// Middle airborne stage of the Corkscrew chain; it shares index 12 with the start state
        /// and is marked IIgnoreMoveList, while gravity stays off until the fall stage turns it
        /// back on.
        /// </summary>
        protected class CorkscrewState : SplitSpecialAttackState, IIgnoreMoveList
        {
            public override string Symbol { get { return Symbols.Corkscrew; } }

            public override int UnlockIndex { get { return (int)Move.Corkscrew; } }

            public override byte Points { get { return 7; } }

            public override bool ApplyGravity { get { return false; } }

            public override string FallingSymbol { get { return Symbols.CorkscrewFall; } }
        }
        /// <summary>
        /// Turns gravity back on so the character comes down, then hands over to the landing
        /// symbol.
        /// </summary>
        protected class CorkscrewFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.CorkscrewFall; } }

            public override string LandingSymbol { get { return Symbols.CorkscrewLand; } }

            public override bool ApplyGravity { get { return true; } }
        }
        protected class CorkscrewLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.CorkscrewLand; } }
        }

        /// <summary>
        /// Scores no points itself (Points is 0), but its fall and landing stages deal 5 damage
        /// each; all three stages allow hits on downed characters, and only this first one can be
        /// cancelled.
        /// </summary>
        protected class DoubleKneeDropState : SplitSpecialAttackState
        {
            public override byte Points { get { return 0; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.DoubleKneeDrop; } }

            public override int UnlockIndex { get { return (int)Move.DoubleKneeDrop; } }

            public override string FallingSymbol { get { return Symbols.DoubleKneeDropFall; } }

            public override bool ApplyGravity { get { return false; } }

            public override bool AllowDownedHits { get { return true; } }
            public override bool CanCancel { get { return true; } }
        }
        private class DoubleKneeDropFallState : SplitSpecialAttackFallState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.DoubleKneeDropFall; } }

            public override int UnlockIndex { get { return (int)Move.DoubleKneeDrop; } }

            public override string LandingSymbol { get { return Symbols.DoubleKneeDropLand; } }

            public override bool ApplyGravity { get { return true; } }

            public override bool AllowDownedHits { get { return true; } }
        }
        private class DoubleKneeDropLandState : SplitSpecialAttackLandState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.DoubleKneeDropLand; } }

            public override int UnlockIndex { get { return (int)Move.DoubleKneeDrop; } }

            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Jump attack that keeps horizontal motion; its begin handler captures the stick direction
        /// into movement so the jab drifts with the input.
        /// </summary>
        private class JumpJabState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.JumpJab; } }

            public override int UnlockIndex { get { return (int)Move.JumpJab; } }

            public override bool ApplyHorizontalMotion { get { return true; } }
        }
        private class JumpSplitsState : AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.JumpSplits; } }

            public override int UnlockIndex { get { return (int)Move.JumpSplits; } }
        }
        private class JumpSpinKickState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.JumpSpinKick; } }

            public override int UnlockIndex { get { return (int)Move.JumpSpinKick; } }
        }
        private class JumpTwistKickState : AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.JumpTwistKick; } }

            public override int UnlockIndex { get { return (int)Move.JumpTwistKick; } }
        }

        /// <summary>
        /// Grapple Kick attack; ReleaseWhenDone is false, so the held character is still held after
        /// the knee finishes.
        /// </summary>
        private class GrappleKneeState : GrappleAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.GrappleKnee; } }

            public override int UnlockIndex { get { return (int)Move.GrappleKnee; } }

            public override bool ReleaseWhenDone { get { return false; } }
        }

        /// <summary>
        /// Throwing grapple; because it is not interrupted by the victim's defeat, the throw plays
        /// on and the hold is released only by the ThrowRelease trigger handled in
        /// State_DonkeyLauncher_AnimationTriggers.
        /// </summary>
        private class DonkeyLauncherState : GrappleAttackState, IAmAThrowingAttack
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.DonkeyLauncher; } }

            public override int UnlockIndex { get { return (int)Move.DonkeyLauncher; } }

            public override bool InterruptedByVictimDefeat { get { return false; } }
        }
        /// <summary>
        /// Empty subtypes give the backward and forward throws distinct state types, so the move
        /// table can bind them to Left+Kick and Right+Kick and each can have its own begin handler
        /// while sharing every property above.
        /// </summary>
        private class DonkeyLauncherBackwardsState : DonkeyLauncherState
        {
        }
        private class DonkeyLauncherForwardsState : DonkeyLauncherState
        {
        }

        /// <summary>
        /// Hub of the dance loop: from this state Punch leads to BackSpin, Kick to SpringKick and
        /// Grab to FreezeFrame, and the state can be cancelled.
        /// </summary>
        private class WindmillState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.Windmill; } }

            public override int UnlockIndex { get { return (int)Move.Windmill; } }

            public override bool CanCancel { get { return true; } }
        }
        private class SpringKickState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.SpringKick; } }

            public override int UnlockIndex { get { return (int)Move.SpringKick; } }
        }
        /// <summary>
        /// Opening propeller stage; it returns the literal -1 as UnlockIndex while its fall and
        /// landing stages use Move.BrokenPropeller (18), and it and the fall stage carry
        /// IBrokenPropeller, which the chaining move entry and begin handler test for.
        /// </summary>
        private class BrokenPropellerState : SplitSpecialAttackState, IProtoAttack, IBrokenPropeller
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.BrokenPropeller; } }

            public override int UnlockIndex { get { return -1; } }

            public override string FallingSymbol { get { return Symbols.BrokenPropellerFall; } }

            public override bool ApplyGravity { get { return false; } }
            public override bool CanCancel { get { return true; } }
        }
        private class BrokenPropellerFallState : SplitSpecialAttackFallState, IProtoAttack, IBrokenPropeller
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.BrokenPropellerFall; } }

            public override int UnlockIndex { get { return (int)Move.BrokenPropeller; } }

            public override string LandingSymbol { get { return Symbols.BrokenPropellerLand; } }

            public override bool ApplyGravity { get { return true; } }

            public override bool CanCancel { get { return true; } }
        }
        /// <summary>
        /// This landing stage does not implement IBrokenPropeller, so entering it ends the chain,
        /// and its end handler re-arms chaining.
        /// </summary>
        private class BrokenPropellerLandState : SplitSpecialAttackLandState, IProtoAttack
        {
            public override byte BaseDamage { get { return 2; } }

            public override int UnlockIndex { get { return (int)Move.BrokenPropeller; } }

            public override string Symbol { get { return Symbols.BrokenPropellerLand; } }
        }
        private class FrizzleState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.Frizzle; } }

            public override int UnlockIndex { get { return (int)Move.Frizzle; } }

            public override bool CanCancel { get { return true; } }
        }
        /// <summary>
        /// Charge move bound to holding Punch for 90 on the ground; it gives 31 points and 10
        /// damage, and its unlock also gates FlashTick.
        /// </summary>
        private class BoomBoxState : SpecialAttackState
        {
            public override byte Points { get { return 31; } }
            public override byte BaseDamage { get { return 10; } }

            public override string Symbol { get { return Symbols.BoomBox; } }

            public override int UnlockIndex { get { return (int)Move.BoomBox; } }

            public override bool CanCancel { get { return true; } } 
        }
        /// <summary>
        /// Strongest listed attack: 20 damage and the largest byte value (255) for Points; bound to
        /// Punch+Special on the ground.
        /// </summary>
        private class SuburbBlasterState : SpecialAttackState
        {
            public override byte Points { get { return byte.MaxValue; } }
            public override byte BaseDamage { get { return 20; } }

            public override string Symbol { get { return Symbols.SuburbBlaster; } }

            public override int UnlockIndex { get { return (int)Move.SuburbBlaster; } }
        }

        /// <summary>
        /// Marker state with no overrides; ICantRespondToOutsideInput marks it as not responding to
        /// outside input, and its handlers play the Barf animation then move to
        /// StunnedAfterBarfState.
        /// </summary>
        public class BarfState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
        {
        }
        /// <summary>
        /// Distinct type so GetStunnedDuration can give this stun its own fixed length of 60.
        /// </summary>
        public class StunnedAfterBarfState : StunnedState
        {
        }

        /// <summary>
        /// Grounded escape bound to Down then Up with BlockState as the listed state; it floats
        /// with gravity off, can be cancelled, and hands over to the fall and landing stages by
        /// symbol.
        /// </summary>
        private class ProvieEscapeState : SplitAttackState
        {
            public override int UnlockIndex { get { return (int)Move.ProvieEscape; } }

            public override string Symbol { get { return Symbols.ProvieEscape; } }

            public override byte BaseDamage { get { return 5; } }

            public override bool ApplyGravity { get { return false; } }

            public override string FallingSymbol { get { return Symbols.ProvieEscapeFall; } }

            public override bool AllowCancelling { get { return true; } }
        }

        private class ProvieEscapeFallState : SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.ProvieEscapeFall; } }

            public override int UnlockIndex { get { return (int)Move.ProvieEscape; } }

            public override string LandingSymbol { get { return Symbols.ProvieEscapeLand; } }

            public override bool ApplyGravity { get { return true; } }
        }

        private class ProvieEscapeLandState : SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.ProvieEscapeLand; } }

            public override int UnlockIndex { get { return (int)Move.ProvieEscape; } }
        }

        /// <summary>
        /// Airborne Down+Kick attack that needs a downed character below; it shares that input with
        /// JumpSplits, differing only by the IsOverADownedCharacter flag, and all three stages
        /// allow downed hits.
        /// </summary>
        private class WoundedKneeState : SplitAttackState
        {
            public override int UnlockIndex { get { return (int)Move.WoundedKnee; } }

            public override string Symbol { get { return Symbols.WoundedKnee; } }

            public override byte BaseDamage { get { return 2; } }

            public override bool ApplyGravity { get { return false; } }

            public override string FallingSymbol { get { return Symbols.WoundedKneeFall; } }

            public override bool AllowCancelling { get { return true; } }

            public override bool AllowDownedHits { get { return true; } }
        }

        private class WoundedKneeFallState : SplitFallAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.WoundedKneeFall; } }

            public override int UnlockIndex { get { return (int)Move.WoundedKnee; } }

            public override string LandingSymbol { get { return Symbols.WoundedKneeLand; } }

            public override bool ApplyGravity { get { return true; } }

            public override bool AllowDownedHits { get { return true; } }
        }

        private class WoundedKneeLandState : SplitLandAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.WoundedKneeLand; } }

            public override int UnlockIndex { get { return (int)Move.WoundedKnee; } }

            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Shared by every Provie; SetupMoveTable fills it through the builder's out parameter, and
        /// until that runs GetMoveTable returns null.
        /// </summary>
        private static MoveTable moveTable;

        public override CharacterType Type { get { return CharacterType.Provie; } }

        public Provie(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// True only when all six listed dance moves are unlocked; FreezeFrame, also a dance state,
        /// is not part of the check.
        /// </summary>
        public bool DanceMovesAreUnlocked()
        {
            return IsMoveUnlocked((int)Move.Flare) &&
                IsMoveUnlocked((int)Move.AirFlare) &&
                IsMoveUnlocked((int)Move.BackSpin) &&
                IsMoveUnlocked((int)Move.Windmill) &&
                IsMoveUnlocked((int)Move.DoubleKneeDrop) &&
                IsMoveUnlocked((int)Move.SpringKick);
        }

        public override bool CanDoubleJump { get { return true; } }

        /// <summary>
        /// Builds a Provie from the clone definitions with no naming; IsClone is an explicit
        /// interface member, so the cast is needed to set it.
        /// </summary>
        public static Provie CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Provie provie = CharacterFactory.Character<Provie>(updateContext, position, NamingType.None, controllerType, team, updateContext.GameState.definitions.provieClone);
            ((ICanBeCloned)provie).IsClone = true;
            return provie;
        }

        /// <summary>
        /// Builds a Provie with canonical naming from the skin definitions; IsClone keeps its
        /// default false.
        /// </summary>
        public static Provie Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Provie provie = CharacterFactory.Character<Provie>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.provieSkins);
            return provie;
        }

        bool ICanBeCloned.IsClone { get; set; }

        public override bool CanTaunt(UpdateContext updateContext)
        {
            return true;
        }

        /// <summary>
        /// Starts true; cleared when a Broken Propeller begins from another propeller stage and set
        /// back only in State_BrokenPropellerLand_EndState, so one propeller-into-propeller chain
        /// is allowed per landing.
        /// </summary>
        private bool canChainPropeller = true;

        /// <summary>
        /// For example, a stun entered through a barf lasts 60, while any other stun uses the base
        /// duration.
        /// </summary>
        public override int GetStunnedDuration(UpdateContext updateContext)
        {
            return CurrentState is StunnedAfterBarfState ? 60 : base.GetStunnedDuration(updateContext);
        }

        /// <summary>
        /// Matches the 90 passed to AddChargeMove for BoomBoxState below.
        /// </summary>
        protected override int ChargePunchTime { get { return 90; } }


        /// <summary>
        /// The base flash only runs once Boom Box (index 20) is unlocked; before that the flash is
        /// skipped entirely.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            if (IsMoveUnlocked((int)Move.BoomBox))
                base.FlashTick(updateContext);
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Builds the shared table once: standard moves first, then grapple moves, the escape, the
        /// grounded, running and airborne sequences, the charge move, and last the entries that
        /// chain from a named state type.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            // The constructor's out parameter assigns moveTable here, so the sequences below add
            // to the same table that is returned at the end.
            MoveTableBuilder<Provie> builder = new MoveTableBuilder<Provie>(out moveTable);

            MoveTableAddStandardMoves<Provie>(builder);

            // Grapple moves: Kick in front gives the knee, Punch from either side the splits
            // punch, and Right or Left with Kick picks the forward or backward Donkey Launcher.
            builder.Add<GrappleKneeState>(MoveFlags.GrappleFront, PlayerButton.Kick);
            builder.Add<GrappleSplitsPunchState>(MoveFlags.GrappleBoth, PlayerButton.Punch);

            builder.Add<DonkeyLauncherForwardsState>(MoveFlags.GrappleBoth, Combine(PlayerButton.Right, PlayerButton.Kick));
            builder.Add<DonkeyLauncherBackwardsState>(MoveFlags.GrappleBoth, Combine(PlayerButton.Left, PlayerButton.Kick));

            builder.Add<ProvieEscapeState>(MoveFlags.Grounded, PlayerButton.Down, PlayerButton.Up, 255, typeof(BlockState));

            // Each Sequence call on the sequencer starts a chain from its first input, and each
            // chained call adds the next step; several chains begin with the same button, e.g.
            // Kick, Kick, Kick, Punch runs ShinKick, ShinKick, HopSpinKick, SplitsPunch.
            MoveSequencer<Provie> punchSeq = builder.CreateSequencer(MoveFlags.Grounded);
            punchSeq.Sequence<TricepSlashState>(PlayerButton.Punch);
            punchSeq.Sequence<WindmillState>(PlayerButton.Special);
            punchSeq.Sequence<TricepSlashState>(PlayerButton.Punch);
            punchSeq.Sequence<ShinKickState>(PlayerButton.Kick)
                .Sequence<ShinKickState>(PlayerButton.Kick)
                .Sequence<HopSpinKickState>(PlayerButton.Kick)
                .Sequence<SplitsPunchState>(PlayerButton.Punch);
            punchSeq.Sequence<ShinKickState>(PlayerButton.Kick)
                .Sequence<TricepSlashState>(PlayerButton.Punch)
                .Sequence<HopSpinKickState>(PlayerButton.Kick)
                .Sequence<HandstandSideKickState>(PlayerButton.Kick)
                .Sequence<SpinCycleState>(PlayerButton.Kick);
            punchSeq.Sequence<TricepSlashState>(PlayerButton.Punch)
                .Sequence<ShinKickState>(PlayerButton.Kick)
                .Sequence<TricepSlashState>(PlayerButton.Punch)
                .Sequence<HopSpinKickState>(PlayerButton.Kick)
                .Sequence<SpinCycleState>(PlayerButton.Kick);
            punchSeq.Sequence<TricepSlashState>(PlayerButton.Punch)
                .Sequence<TricepSlashState>(PlayerButton.Punch)
                .Sequence<HandstandSideKickState>(PlayerButton.Kick)
                .Sequence<HopSpinKickState>(PlayerButton.Kick)
                .Sequence<HopSpinKickState>(PlayerButton.Kick)
                .Sequence<SplitsPunchState>(PlayerButton.Punch);

            // Combined-button openers: Punch+Kick gives BackKick, Punch+Special SuburbBlaster,
            // Right+Special Flare and Up+Special the Corkscrew start.
            punchSeq.Sequence<BackKickState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            punchSeq.Sequence<SuburbBlasterState>(Combine(PlayerButton.Punch, PlayerButton.Special));
            punchSeq.Sequence<FlareState>(Combine(PlayerButton.Right, PlayerButton.Special));
            punchSeq.Sequence<CorkscrewStartState>(Combine(PlayerButton.Up, PlayerButton.Special));

            // Running Kick is added twice, once for Slidewayz and once for WallRebound, the latter
            // guarded by its wall test.
            MoveSequencer<Provie> runningSeq = builder.CreateSequencer(MoveFlags.Running);
            runningSeq.Sequence<GainerState>(PlayerButton.Punch);
            runningSeq.Sequence<SlidewayzState>(PlayerButton.Kick);
            runningSeq.Sequence<WallReboundState>(PlayerButton.Kick);

            // Airborne chains; for example Punch, Kick, Kick gives JumpJab, JumpSpinKick,
            // JumpTwistKick, while Kick, Kick, Kick ends in JumpSplits.
            MoveSequencer<Provie> aerialSeq = builder.CreateSequencer(MoveFlags.Airborne);
            aerialSeq.Sequence<BrokenPropellerState>(PlayerButton.Special);
            aerialSeq.Sequence<JumpTwistKickState>(PlayerButton.Kick);
            aerialSeq.Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpSpinKickState>(PlayerButton.Kick)
                .Sequence<JumpTwistKickState>(PlayerButton.Kick);
            aerialSeq.Sequence<JumpTwistKickState>(PlayerButton.Kick)
                .Sequence<JumpSpinKickState>(PlayerButton.Kick)
                .Sequence<JumpSplitsState>(PlayerButton.Kick);
            aerialSeq.Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpSpinKickState>(PlayerButton.Kick)
                .Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpTwistKickState>(PlayerButton.Kick);

            aerialSeq.Sequence<FrizzleState>(Combine(PlayerButton.Down, PlayerButton.Special));
            // Both moves use Down+Kick in the air; the second adds the requirement of being over a
            // downed character.
            builder.Add<JumpSplitsState>(MoveFlags.Airborne, Combine(PlayerButton.Down, PlayerButton.Kick));
            builder.Add<WoundedKneeState>(MoveFlags.Airborne | MoveFlags.IsOverADownedCharacter, Combine(PlayerButton.Down, PlayerButton.Kick));

            // Holding Punch on the ground for 90 triggers Boom Box, the same value as
            // ChargePunchTime.
            builder.AddChargeMove<BoomBoxState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
            // Lets Special start another propeller while already in an IBrokenPropeller state, but
            // only while canChainPropeller is true.
            builder.Add<BrokenPropellerState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Special, 255, typeof(IBrokenPropeller),
                delegate(Character self, StateProvider.State state, UpdateContext updateContext, bool moveSelection)
                {
                    return ((Provie)self).canChainPropeller;
                });
            // Dance loop: from Windmill, Punch, Kick and Grab lead to BackSpin, SpringKick and
            // FreezeFrame; from BackSpin, Punch and Kick lead to AirFlare and Flare; from
            // FreezeFrame, Special and Punch lead to Windmill and Flare; from Flare, Punch,
            // Special and Grab lead to DoubleKneeDrop, Windmill and FreezeFrame.
            builder.Add<BackSpinState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Punch, 255, typeof(WindmillState));
            builder.Add<SpringKickState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Kick, 255, typeof(WindmillState));
            builder.Add<FreezeFrameState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Grab, 255, typeof(WindmillState));
            builder.Add<AirFlareState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Punch, 255, typeof(BackSpinState));
            builder.Add<FlareState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Kick, 255, typeof(BackSpinState));
            builder.Add<WindmillState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Special, 255, typeof(FreezeFrameState));
            builder.Add<FlareState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Punch, 255, typeof(FreezeFrameState));
            builder.Add<DoubleKneeDropState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Punch, 255, typeof(FlareState));
            builder.Add<WindmillState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Special, 255, typeof(FlareState));
            builder.Add<FreezeFrameState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Grab, 255, typeof(FlareState));

            // Same instance the out parameter assigned at the start, now filled.
            return moveTable;
        }

        /// <summary>
        /// These handlers restart their attack animation from the first frame when the state
        /// begins.
        /// </summary>
        private void State_TricepSlash_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.TricepSlash);
        }
        private void State_ShinKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.ShinKick);
        }
        private void State_HopSpinKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.HopSpinKick);
        }
        private void State_HandstandSideKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.HandstandSideKick);
        }
        private void State_SpinCycle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.SpinCycle);
        }

        /// <summary>
        /// Probes for a wall 15 units along the facing direction (the sign follows DirectionX); the
        /// snapped position is discarded here, only the hit result gates the move.
        /// </summary>
        private bool State_WallRebound_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            Position position;
            return TestSnapToWall(updateContext, 15 * DirectionX, out position);
        }
        private void State_WallRebound_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Repeats the same probe, this time writing the snapped result into the character's
            // position so the rebound starts against the wall.
            TestSnapToWall(updateContext, 15 * DirectionX, out position);

            ResetAnimation(updateContext, Symbols.WallRebound);

            // Marks the run direction as reversed so the character moves away from the wall it
            // rebounds from.
            this.runXReversed = true;
        }

        /// <summary>
        /// Sets the animation rather than resetting it, then reports the barf for the player's
        /// index only when an achievement tracker is present.
        /// </summary>
        private void State_Barf_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(Symbols.Barf, updateContext);

            if (updateContext.achievementTracker != null)
                updateContext.achievementTracker.RegisterProvieBarf(this.GetPlayerIndex());
        }

        /// <summary>
        /// Once the barf animation finishes, switches to StunnedAfterBarfState, whose stun lasts 60
        /// through GetStunnedDuration.
        /// </summary>
        private void State_Barf_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
                SetState<StunnedAfterBarfState>(updateContext, false);
        }

        /// <summary>
        /// Stores the input's simple movement at the start so JumpJab's horizontal motion follows
        /// the direction held when it began.
        /// </summary>
        private void State_JumpJab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.movement = updateContext.input.GetSimpleMovement();
            ResetAnimation(updateContext, Symbols.JumpJab);
        }

        /// <summary>
        /// Each grapple begin handler starts the grapple with its own victim state; both Donkey
        /// Launcher directions play the same animation and differ only in victim state and facing.
        /// </summary>
        private void State_GrappleKnee_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<ProvieGrappleKneeVictimState>(updateContext, Symbols.GrappleKnee);
        }
        private void State_DonkeyLauncherBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<DonkeyLauncherBackwardsVictimState>(updateContext, Symbols.DonkeyLauncher);
        }
        private void State_DonkeyLauncherForwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.facingLeft = !facingLeft; // donkey is almost backwards
            ExecuteGrapple<DonkeyLauncherForwardsVictimState>(updateContext, Symbols.DonkeyLauncher);
        }

        /// <summary>
        /// Acts only on the ThrowRelease trigger; if what is held is not a Character (including
        /// nothing), the state is replaced with a general or jump state instead of releasing.
        /// </summary>
        protected void State_DonkeyLauncher_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character character = HeldActor as Character;
                if (character == null)
                {
                    ReplaceWithGeneralStateOrJump(updateContext);
                    return;
                }

                // Releases the held character at the throw frame, which is how the hold ends since
                // the throw is not interrupted by victim defeat.
                ReleaseHoldOn(updateContext, HeldActor);
            }
        }

        private void State_Windmill_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Windmill);
        }
        private void State_AirFlare_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.AirFlare);
        }
        private void State_Flare_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Flare);
        }
        /// <summary>
        /// Runs the shared attack end logic first, then flips facing.
        /// </summary>
        private void State_Flare_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_Attack_EndState(updateContext, nextState);
            this.facingLeft = !facingLeft; // Both flares face forwards.
        }
        private void State_SpringKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.SpringKick);
        }

        /// <summary>
        /// Clearing the flag when coming from another propeller stage means the chaining entry's
        /// condition fails for any further propeller until the landing end resets it; the shared
        /// special-attack begin logic runs afterwards.
        /// </summary>
        private void State_BrokenPropeller_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            if (previousState is IBrokenPropeller)
                canChainPropeller = false;

            State_SpecialAttack_BeginState(updateContext, previousState);
        }
        /// <summary>
        /// Runs the shared split-landing end first, then re-arms propeller chaining for the next
        /// airborne attempt.
        /// </summary>
        private void State_BrokenPropellerLand_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_SplitLandAttack_EndState(updateContext, nextState);

            canChainPropeller = true;
        }
        private void State_Frizzle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Frizzle);
        }
    }
}
