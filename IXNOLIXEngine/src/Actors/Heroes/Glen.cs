/*
 * Defines a playable fighter. It has factory methods for a normal or a clone instance, a static
 * move table that maps button input and movement flags to nested attack-state classes, and
 * per-state callbacks named State_<Name>_<Event>. The nested state classes supply per-move data:
 * symbol, unlock index, damage, points and physics flags. The callbacks supply the behaviour:
 * begin, update, end, animation triggers and move prediction. SetupMoveTable fills the static
 * moveTable that every instance reads through GetMoveTable. The Rocking Demon special runs as a
 * chain of states: a grab window, then an attack state that owns the game-wide fullScreenEffect
 * slot and releases the victim when it ends, then a recovery state.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;
using System;
using System.Collections.Generic;
using static IXNOLIX.Engine.MovePrediction;

namespace IXNOLIX.Engine.Actors.Heroes
{
    /// <summary>
    /// Besides the Character behaviour, implements ICanBeCloned so one type serves both the normal
    /// fighter and its clone, and IFullScreenEffect so the instance can be installed as the game's
    /// full-screen effect during the Rocking Demon attack.
    /// </summary>
    public class Glen : Character, ICanBeCloned, IFullScreenEffect
    {
        /// <summary>
        /// Builds the normal fighter through CharacterFactory with canonical naming and the full
        /// glenSkins set from the game definitions; IsClone keeps its default of false.
        /// </summary>
        public static Glen Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            var glen = CharacterFactory.Character<Glen>(
                updateContext, position,
                NamingType.Canonical, controllerType, team,
                updateContext.GameState.definitions.glenSkins);
            return glen;
        }

        /// <summary>
        /// Builds a clone through the same factory, but with NamingType.None and a one-element skin
        /// array holding only the glenClone definition, then flags it as a clone.
        /// </summary>
        public static Glen CreateClone(UpdateContext updateContext,
            Position position, ControllerType controllerType, Team team)
        {
            var glen = CharacterFactory.Character<Glen>(
                updateContext, position,
                NamingType.None, controllerType, team,
                new[] { updateContext.GameState.definitions.glenClone });
            ((ICanBeCloned)glen).IsClone = true;
            return glen;
        }

        /// <summary>
        /// Auto-property with no other backing state; it is set to true only in CreateClone and is
        /// false for every instance made through Create.
        /// </summary>
        bool ICanBeCloned.IsClone
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed identity used wherever the engine needs this fighter's CharacterType; it is the
        /// same for clones.
        /// </summary>
        public override CharacterType Type
        {
            get { return CharacterType.Glen; }
        }

        public Glen(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Taunting is always allowed; the update context is not consulted.
        /// </summary>
        public override bool CanTaunt(UpdateContext updateContext)
        {
            return true;
        }

        #region Move Table

        /// <summary>
        /// Shared by all instances. It is assigned only through the out parameter of the
        /// MoveTableBuilder constructor inside SetupMoveTable, so it stays null until that method
        /// has run.
        /// </summary>
        private static MoveTable moveTable;

        /// <summary>
        /// Returns the shared static table as it stands, with no lazy setup, so it depends on
        /// SetupMoveTable having been called first.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Numeric unlock indices for the moves, cast to int when checking unlocks, as FlashTick
        /// does with GuardBreaker (16, the same value as GuardBreakerState.UnlockIndex). Moves with
        /// no unlock slot all share -1.
        /// </summary>
        public enum Move
        {
            LeftJab = -1,
            FrontKick = -1,
            RunningHeadbutt = -1,
            JumpSidekick = -1,
            JumpJab = -1,
            GrabPunch = -1,
            CrossPunch = 0,
            PalmThrust = 1,
            GroggyPunch = 2,
            GutKick = 3,
            DoubleKick = 4,
            GoalKick = 5,
            SpinningBackFist = 6,
            PopUp = 7,
            CrowdSurfing = 8,
            SlideKick = 9,
            JumpRoundhouse = 10,
            JumpKnuckle = 11,
            GroggyKick = 12,
            HipToss = 13,
            KickToss = 14,
            FlipUp = 15,
            GuardBreaker = 16,
            AirGuitar = 17,
            DarkRainbow = 18,
            Hadouglen = 19,
            HadouglenEx = 20,
            BlusteryKick = 21,
            BlusteryKickEx = 22,
            BeardedDragon = 23,
            BeardedDragonEx = 24,
            RockingDemon = 25
        }

        /// <summary>
        /// Each nested state class is pure data. Symbol names the move, and the begin callbacks
        /// start an animation with that same symbol. UnlockIndex ties the move to its unlock slot,
        /// with -1 for the basic moves, and BaseDamage is the raw damage before any scaling
        /// elsewhere. The behaviour lives in the matching State_&lt;Name&gt;_* methods further
        /// down.
        /// </summary>
        private class LeftJabState : AttackState
        {
            public override string Symbol { get { return Symbols.LeftJab; } }
            public override int UnlockIndex { get { return -1; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class CrossPunchState : AttackState
        {
            public override string Symbol { get { return Symbols.CrossPunch; } }
            public override int UnlockIndex { get { return 0; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class PalmThrustState : AttackState
        {
            public override string Symbol { get { return Symbols.PalmThrust; } }
            public override int UnlockIndex { get { return 1; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GroggyPunchState : AttackState
        {
            public override string Symbol { get { return Symbols.GroggyPunch; } }
            public override int UnlockIndex { get { return 2; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class FrontKickState : AttackState
        {
            public override string Symbol { get { return Symbols.FrontKick; } }
            public override int UnlockIndex { get { return -1; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GutKickState : AttackState
        {
            public override string Symbol { get { return Symbols.GutKick; } }
            public override int UnlockIndex { get { return 3; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class DoubleKickState : AttackState
        {
            public override string Symbol { get { return Symbols.DoubleKick; } }
            public override int UnlockIndex { get { return 4; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GoalKickState : AttackState
        {
            public override string Symbol { get { return Symbols.GoalKick; } }
            public override int UnlockIndex { get { return 5; } }
            public override byte BaseDamage { get { return 2; } }
            /// <summary>
            /// Opts this kick into hitting characters that are already down. It pairs with the
            /// CouldAttackHitADownedCharacter flag it is registered under in SetupMoveTable.
            /// </summary>
            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Derives from SecondaryAttackState rather than AttackState and carries a Points value of
        /// 7, the same value as the cheaper specials.
        /// </summary>
        private class SpinningBackFistState : SecondaryAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.SpinningBackFist; } }
            public override int UnlockIndex { get { return 6; } }
        }

        private class PopUpState : AttackState
        {
            public override string Symbol { get { return Symbols.PopUp; } }
            public override int UnlockIndex { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
        }

        /// <summary>
        /// Entry state of a two-part running attack. When its animation finishes,
        /// State_CrowdSurfing_Update hands over to CrowdSurfingMiddleState.
        /// </summary>
        private class CrowdSurfingState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.CrowdSurfing; } }
            public override int UnlockIndex { get { return 8; } }
            public override byte BaseDamage { get { return 2; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Continuation of CrowdSurfing. It reuses unlock index 8 so it is tied to the same unlock
        /// as the state that leads into it, and it also allows hits on downed characters.
        /// </summary>
        private class CrowdSurfingMiddleState : AttackState, IIgnoreMoveList
        {
            public override string Symbol { get { return Symbols.CrowdSurfingMiddle; } }
            public override int UnlockIndex { get { return 8; } }
            public override byte BaseDamage { get { return 2; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        private class RunningHeadbuttState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.RunningHeadbutt; } }
            public override int UnlockIndex { get { return -1; } }
            public override byte BaseDamage { get { return 5; } }
        }

        /// <summary>
        /// Unlike the other running attacks, it overrides SlideStop to false and
        /// InterruptedByGravity to true.
        /// </summary>
        private class SlideKickState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.SlideKick; } }
            public override int UnlockIndex { get { return 9; } }
            public override bool SlideStop { get { return false; } }
            public override bool InterruptedByGravity { get { return true; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class JumpRoundhouseState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpRoundhouse; } }
            public override int UnlockIndex { get { return 10; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class JumpSidekickState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpSidekick; } }
            public override int UnlockIndex { get { return -1; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class JumpJabState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpJab; } }
            public override int UnlockIndex { get { return -1; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class JumpKnuckleState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpKnuckle; } }
            public override int UnlockIndex { get { return 11; } }
            public override byte BaseDamage { get { return 5; } }
        }

        /// <summary>
        /// The grapple punch for a front hold. Its begin callback drives the held victim into
        /// GlenGrabPunchVictimState.
        /// </summary>
        private class GlenGrabPunchState : GrappleAttackState
        {
            public override string Symbol { get { return Symbols.GlenGrabPunch; } }
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return -1; } }
        }

        private class GroggyKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.GlenGroggyKick; } }
            public override int UnlockIndex { get { return 12; } }
        }

        private class HipTossForwardsState : GrappleAttackState
        {
            public override string Symbol { get { return Symbols.HipToss; } }
            public override int UnlockIndex { get { return 13; } }
            public override byte BaseDamage { get { return 5; } }

            /// <summary>
            /// The three overrides make the throw release the victim when it finishes. The throw is
            /// not cut short if the hold is released early, and damage is forced on the attack
            /// frame.
            /// </summary>
            public override bool ReleaseWhenDone { get { return true; } }
            public override bool InterruptedByRelease { get { return false; } }
            public override bool ForceDamageOnAttackFrame { get { return true; } }
        }

        /// <summary>
        /// Adds no data of its own. It exists as a separate type so the State_HipTossBackwards_*
        /// callbacks, which flip facing, apply only to the backwards variant while it inherits all
        /// the throw settings.
        /// </summary>
        private class HipTossBackwardsState : HipTossForwardsState { }

        private class KickTossForwardsState : GrappleAttackState
        {
            public override string Symbol { get { return Symbols.KickToss; } }
            public override int UnlockIndex { get { return 14; } }
            public override byte BaseDamage { get { return 5; } }

            public override bool ReleaseWhenDone { get { return true; } }
            public override bool InterruptedByRelease { get { return false; } }
            public override bool ForceDamageOnAttackFrame { get { return true; } }
        }

        /// <summary>
        /// Same pattern as HipTossBackwardsState: an empty subclass that gives the backwards kick
        /// toss its own facing-flip callbacks.
        /// </summary>
        private class KickTossBackwardsState : KickTossForwardsState { }

        /// <summary>
        /// Marked IBreakBlocks and registered as a charge move on Kick with a 90-tick charge, the
        /// same value as ChargeKickTime.
        /// </summary>
        protected class GuardBreakerState : SpecialAttackState, IBreakBlocks
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.GuardBreaker; } }
            public override int UnlockIndex { get { return 16; } }
        }

        /// <summary>
        /// An airborne special that turns off gravity and horizontal motion while it plays and
        /// allows cancelling. It fires its projectile from State_AirGuitar_AnimationTriggers.
        /// </summary>
        public class AirGuitarState : SpecialAirAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.AirGuitar; } }
            public override int UnlockIndex { get { return 17; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool ApplyHorizontalMotion { get { return false; } }
        }

        /// <summary>
        /// First part of a three-state special. It rises with gravity off, then hands over to the
        /// state named by FallingSymbol (DarkRainbowFall), which in turn names DarkRainbowLand as
        /// its LandingSymbol. All three share unlock index 18.
        /// </summary>
        public class DarkRainbowState : SplitSpecialAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override int UnlockIndex { get { return 18; } }
            public override string Symbol { get { return Symbols.DarkRainbow; } }
            public override bool ApplyGravity { get { return false; } }
            public override string FallingSymbol { get { return Symbols.DarkRainbowFall; } }
        }

        /// <summary>
        /// The falling leg, with gravity turned back on; its LandingSymbol selects the landing
        /// state.
        /// </summary>
        private class DarkRainbowFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.DarkRainbowFall; } }
            public override int UnlockIndex { get { return 18; } }
            public override string LandingSymbol { get { return Symbols.DarkRainbowLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        /// <summary>
        /// The landing leg, where the rainbow projectile is spawned on the ThrowRelease trigger.
        /// </summary>
        private class DarkRainbowLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.DarkRainbowLand; } }
            public override int UnlockIndex { get { return 18; } }
        }

        /// <summary>
        /// Fires a projectile from its animation trigger and returns to a general state when the
        /// animation ends; cancelling is allowed.
        /// </summary>
        public class HadouglenState : SpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.Hadouglen; } }
            public override int UnlockIndex { get { return 19; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Inherits HadouglenState and raises the points to 31 and the damage to 10. It has its own
        /// begin, trigger and prediction callbacks, which spawn the Ex projectile type.
        /// </summary>
        public class HadouglenExState : HadouglenState
        {
            public override byte Points { get { return 31; } }
            public override byte BaseDamage { get { return 10; } }
            public override bool CanCancel { get { return true; } }
            public override string Symbol { get { return Symbols.HadouglenEx; } }
            public override int UnlockIndex { get { return 20; } }
        }

        /// <summary>
        /// Not a split special. Its own Update callback moves it to BlusteryKickFallState, so the
        /// fall and land legs are chained by hand rather than through FallingSymbol and
        /// LandingSymbol. It has no unlock index of its own, while its land state uses 21.
        /// </summary>
        private class BlusteryKickState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return -1; } }
            public override string Symbol { get { return Symbols.BlusteryKick; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Reuses the engine's generic falling state with no overrides. The
        /// State_BlusteryKickFall_* callbacks give it its own animation and landing check.
        /// </summary>
        private class BlusteryKickFallState : Ambulator.FallingState { }

        private class BlusteryKickLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.BlusteryKickLand; } }
            public override int UnlockIndex { get { return 21; } }
        }

        /// <summary>
        /// Split-special version of Blustery Kick, chained through BlusteryKickExFall to
        /// BlusteryKickExLand by symbol. Its fall and land legs carry unlock index 21 while this
        /// state carries 22.
        /// </summary>
        private class BlusteryKickExState : SplitSpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override int UnlockIndex { get { return 22; } }
            public override string Symbol { get { return Symbols.BlusteryKickEx; } }
            public override string FallingSymbol { get { return Symbols.BlusteryKickExFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class BlusteryKickExFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.BlusteryKickExFall; } }
            public override int UnlockIndex { get { return 21; } }
            public override string LandingSymbol { get { return Symbols.BlusteryKickExLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        private class BlusteryKickExLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.BlusteryKickExLand; } }
            public override int UnlockIndex { get { return 21; } }
        }

        /// <summary>
        /// Pinned split special (IAmAPinnedAttack) with gravity off while rising. Each of its fall
        /// and land states also implements the pinned interface, so the marker holds for the whole
        /// move.
        /// </summary>
        protected class BeardedDragonState : SplitSpecialAttackState, IAmAPinnedAttack
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.BeardedDragon; } }
            public override int UnlockIndex { get { return 23; } }
            public override string FallingSymbol { get { return Symbols.BeardedDragonFall; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class BeardedDragonFallState : SplitSpecialAttackFallState, IAmAPinnedAttack
        {
            public override string Symbol { get { return Symbols.BeardedDragonFall; } }
            public override int UnlockIndex { get { return 23; } }
            public override string LandingSymbol { get { return Symbols.BeardedDragonLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        private class BeardedDragonLandState : SplitSpecialAttackLandState, IAmAPinnedAttack
        {
            public override string Symbol { get { return Symbols.BeardedDragonLand; } }
            public override int UnlockIndex { get { return 23; } }
        }

        /// <summary>
        /// The stronger pinned variant, with 31 points and 10 damage, chained to its own Ex fall
        /// and land states under unlock index 24.
        /// </summary>
        protected class BeardedDragonExState : SplitSpecialAttackState, IAmAPinnedAttack
        {
            public override byte Points { get { return 31; } }
            public override byte BaseDamage { get { return 10; } }
            public override int UnlockIndex { get { return 24; } }
            public override string Symbol { get { return Symbols.BeardedDragonEx; } }
            public override string FallingSymbol { get { return Symbols.BeardedDragonExFall; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class BeardedDragonExFallState : SplitSpecialAttackFallState, IAmAPinnedAttack
        {
            public override string Symbol { get { return Symbols.BeardedDragonExFall; } }
            public override int UnlockIndex { get { return 24; } }
            public override string LandingSymbol { get { return Symbols.BeardedDragonExLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        private class BeardedDragonExLandState : SplitSpecialAttackLandState, IAmAPinnedAttack
        {
            public override string Symbol { get { return Symbols.BeardedDragonExLand; } }
            public override int UnlockIndex { get { return 24; } }
        }

        /// <summary>
        /// Super move: Points is 255, the largest value a byte holds, and the base damage is 20.
        /// This state is only the grab window; the hit happens in RockingDemonAttackState.
        /// </summary>
        public class RockingDemonState : SpecialAttackState
        {
            public override byte Points { get { return 255; } }
            public override byte BaseDamage { get { return 20; } }
            public override string Symbol { get { return Symbols.RockingDemon; } }
            public override int UnlockIndex { get { return 25; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Plain state with no attack data. Its callbacks hold the victim, run the full-screen
        /// effect and apply the finishing damage.
        /// </summary>
        public class RockingDemonAttackState : StateProvider.State { }

        /// <summary>
        /// Plain recovery state that plays the end animation after the attack state releases the
        /// victim.
        /// </summary>
        private class RockingDemonEndState : StateProvider.State { }

        /// <summary>
        /// Fills the shared move table. The builder writes the table into moveTable through its out
        /// parameter as soon as it is constructed, and the same table object is returned at the
        /// end.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Glen> builder = new MoveTableBuilder<Glen>(out moveTable);

            // The moves registered for characters in general go in first, before any of this
            // fighter's entries.
            MoveTableAddStandardMoves(builder);

            // Grapple inputs: a front hold maps Punch to the grab punch and Kick to the groggy
            // kick, while a back hold maps Punch to the left jab.
            builder.Add<GlenGrabPunchState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            builder.Add<LeftJabState>(MoveFlags.GrappleBack, PlayerButton.Punch);
            builder.Add<GroggyKickState>(MoveFlags.GrappleFront, PlayerButton.Kick);
            // Both Right and Left with Punch are registered for the same forward toss, so either
            // horizontal direction throws forwards from a front hold; Kick works the same way for
            // the kick toss.
            builder.Add<HipTossForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Punch));
            builder.Add<HipTossForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Punch));
            builder.Add<KickTossForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Kick));
            builder.Add<KickTossForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Kick));
            // From a back hold, the same direction-plus-button inputs give the backwards tosses,
            // which flip facing in their begin and end callbacks.
            builder.Add<HipTossBackwardsState>(MoveFlags.GrappleBack, Combine(PlayerButton.Right, PlayerButton.Punch));
            builder.Add<HipTossBackwardsState>(MoveFlags.GrappleBack, Combine(PlayerButton.Left, PlayerButton.Punch));
            builder.Add<KickTossBackwardsState>(MoveFlags.GrappleBack, Combine(PlayerButton.Right, PlayerButton.Kick));
            builder.Add<KickTossBackwardsState>(MoveFlags.GrappleBack, Combine(PlayerButton.Left, PlayerButton.Kick));
            // Grounded sequences. Each chain lists the button for each step, and chains that start
            // the same way share their opening steps. For example, Punch, Punch, Punch, Punch runs
            // LeftJab, LeftJab, CrossPunch, GroggyPunch, while Punch, Punch, Kick ends on
            // DoubleKick instead.
            MoveSequencer<Glen> grounded = builder.CreateSequencer(MoveFlags.Grounded);
            // Special on its own starts Blustery Kick; Kick on its own starts the FrontKick chains
            // registered below.
            grounded.Sequence<BlusteryKickState>(PlayerButton.Special);
            grounded.Sequence<FrontKickState>(PlayerButton.Kick);
            grounded.Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<CrossPunchState>(PlayerButton.Punch)
                .Sequence<GroggyPunchState>(PlayerButton.Punch);
            // Branches from the first two jabs: a Kick in third place ends the combo on DoubleKick
            // rather than continuing to CrossPunch.
            grounded.Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<DoubleKickState>(PlayerButton.Kick);
            // Kick-led chains: Kick, Kick, Punch, Punch ends on GroggyPunch by way of GutKick and
            // PalmThrust, and Kick, Kick, Kick ends on DoubleKick.
            grounded.Sequence<FrontKickState>(PlayerButton.Kick)
                .Sequence<GutKickState>(PlayerButton.Kick)
                .Sequence<PalmThrustState>(PlayerButton.Punch)
                .Sequence<GroggyPunchState>(PlayerButton.Punch);
            grounded.Sequence<FrontKickState>(PlayerButton.Kick)
                .Sequence<GutKickState>(PlayerButton.Kick)
                .Sequence<DoubleKickState>(PlayerButton.Kick);
            // Longer mixed chains that reach DoubleKick after a punch opener, one with three
            // punches first and one that alternates Punch and Kick.
            grounded.Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<CrossPunchState>(PlayerButton.Punch)
                .Sequence<FrontKickState>(PlayerButton.Kick)
                .Sequence<DoubleKickState>(PlayerButton.Kick);
            // Six-step chain: Punch, Kick, Punch, Punch, Kick, Kick.
            grounded.Sequence<LeftJabState>(PlayerButton.Punch)
                .Sequence<FrontKickState>(PlayerButton.Kick)
                .Sequence<CrossPunchState>(PlayerButton.Punch)
                .Sequence<PalmThrustState>(PlayerButton.Punch)
                .Sequence<FrontKickState>(PlayerButton.Kick)
                .Sequence<DoubleKickState>(PlayerButton.Kick);
            // The super needs Punch, Jump and Special combined in one input.
            grounded.Sequence<RockingDemonState>(
                Combine(PlayerButton.Punch, PlayerButton.Jump, PlayerButton.Special));
            // Combined-button specials. Where two entries share a direction and Special, such as
            // Up+Special and Up+Punch+Special, the extra Punch selects the Ex variant.
            grounded.Sequence<PopUpState>(Combine(PlayerButton.Up, PlayerButton.Kick));
            grounded.Sequence<SpinningBackFistState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            grounded.Sequence<DarkRainbowState>(Combine(PlayerButton.Down, PlayerButton.Special));
            grounded.Sequence<BlusteryKickExState>(Combine(PlayerButton.Kick, PlayerButton.Special));
            grounded.Sequence<BeardedDragonState>(Combine(PlayerButton.Up, PlayerButton.Special));
            grounded.Sequence<BeardedDragonExState>(Combine(PlayerButton.Up, PlayerButton.Punch, PlayerButton.Special));
            grounded.Sequence<HadouglenState>(Combine(PlayerButton.Right, PlayerButton.Special));
            grounded.Sequence<HadouglenExState>(Combine(PlayerButton.Right, PlayerButton.Punch, PlayerButton.Special));
            // Goal Kick is added straight to the builder with the CouldAttackHitADownedCharacter
            // flag rather than through the grounded sequencer. It shares the Kick button with
            // FrontKick and is told apart by that flag.
            builder.Add<GoalKickState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Kick);
            // Running moves: Special gives Crowd Surfing, Kick gives the slide kick and Punch
            // gives the headbutt.
            MoveSequencer<Glen> running = builder.CreateSequencer(MoveFlags.Running);
            running.Sequence<CrowdSurfingState>(PlayerButton.Special);
            running.Sequence<SlideKickState>(PlayerButton.Kick);
            running.Sequence<RunningHeadbuttState>(PlayerButton.Punch);
            // Airborne moves: Special gives Air Guitar, and the Punch- and Kick-led chains end on
            // JumpRoundhouse or JumpKnuckle.
            MoveSequencer<Glen> airborne = builder.CreateSequencer(MoveFlags.Airborne);
            airborne.Sequence<AirGuitarState>(PlayerButton.Special);
            airborne.Sequence<JumpJabState>(PlayerButton.Punch);
            // The three air chains share their openers: Kick, Punch, Kick; Punch, Punch, Kick,
            // Kick; and Punch, Kick, Punch, which ends on JumpKnuckle.
            airborne.Sequence<JumpSidekickState>(PlayerButton.Kick)
                .Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpRoundhouseState>(PlayerButton.Kick);
            airborne.Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpSidekickState>(PlayerButton.Kick)
                .Sequence<JumpRoundhouseState>(PlayerButton.Kick);
            airborne.Sequence<JumpJabState>(PlayerButton.Punch)
                .Sequence<JumpSidekickState>(PlayerButton.Kick)
                .Sequence<JumpKnuckleState>(PlayerButton.Punch);
            // Holding Kick for 90 ticks on the ground gives Guard Breaker. ChargeKickTime returns
            // the same 90.
            builder.AddChargeMove<GuardBreakerState>(MoveFlags.Grounded, PlayerButton.Kick, 90);

            // Returns the table the builder wrote into moveTable through its out parameter.
            return moveTable;
        }

        /// <summary>
        /// Kick charge time reported to the base class. It matches the 90 passed to AddChargeMove
        /// for Guard Breaker.
        /// </summary>
        protected override int ChargeKickTime { get { return 90; } }

        /// <summary>
        /// Runs the kick-charge flash only once Guard Breaker (unlock index 16) is unlocked, so a
        /// fighter without that move shows no charge flash.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            if (IsMoveUnlocked((int)Move.GuardBreaker))
            {
                FlashTickKick(updateContext);
            }
        }

        #endregion Move Table

        #region State Table

        #region Attacks

        /// <summary>
        /// The simple attack begin callbacks each restart the animation named by the move's symbol.
        /// Damage and hit handling are left to the shared attack update.
        /// </summary>
        private void State_CrossPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.CrossPunch);
        }

        private void State_PalmThrust_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.PalmThrust);
        }

        private void State_GroggyPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.GroggyPunch);
        }

        private void State_FrontKick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.FrontKick);
        }

        private void State_GutKick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.GutKick);
        }

        private void State_DoubleKick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.DoubleKick);
        }

        private void State_GoalKick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.GoalKick);
        }

        private void State_PopUp_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.PopUp);
        }

        /// <summary>
        /// Gate used at move selection: Crowd Surfing is offered only when
        /// CouldAttackHitADownedCharacter holds for its middle state, which is the part that
        /// carries on moving forward.
        /// </summary>
        private bool State_CrowdSurfing_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
        {
            return CouldAttackHitADownedCharacter(GetState<CrowdSurfingMiddleState>(), updateContext);
        }

        /// <summary>
        /// While the opening animation plays, this runs the normal attack update. On the tick the
        /// animation is done it switches to the middle state and returns without running the attack
        /// update for the old state.
        /// </summary>
        private void State_CrowdSurfing_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // The early return keeps the finished opening state from processing hits after the
                // switch.
                SetState<CrowdSurfingMiddleState>(updateContext);
                return;
            }
            State_Attack_Update(updateContext);
        }

        /// <summary>
        /// Restarts the middle animation by symbol; this state is entered only from
        /// State_CrowdSurfing_Update.
        /// </summary>
        private void State_CrowdSurfingMiddle_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.CrowdSurfingMiddle);
        }

        /// <summary>
        /// Runs the attack update first and then pushes the fighter forward. The horizontal step is
        /// DirectionX times 3 with no vertical change, tried each update against collision.
        /// </summary>
        private void State_CrowdSurfingMiddle_Update(UpdateContext updateContext)
        {
            State_Attack_Update(updateContext);
            MoveTryHorizontal(updateContext, DirectionX * 3, 0);
        }

        private void State_JumpRoundhouse_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpRoundhouse);
        }

        private void State_JumpSidekick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpSidekick);
        }

        private void State_JumpJab_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpJab);
        }

        private void State_JumpKnuckle_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKnuckle);
        }

        /// <summary>
        /// Starts the grab punch. ExecuteGrapple puts the held victim into
        /// GlenGrabPunchVictimState, and the tag set carries the GlenGrabPunch symbol.
        /// </summary>
        protected void State_GlenGrabPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ExecuteGrapple<GlenGrabPunchVictimState>(updateContext,
                new TagSet(new[] { Symbols.GlenGrabPunch }));
        }

        /// <summary>
        /// Turns the held victim around before the grapple animation starts, so the shared
        /// HipTossVictimState plays facing the other way than in the forward toss. It needs a held
        /// actor to be present when the state begins.
        /// </summary>
        private void State_HipTossBackwards_BeginState(UpdateContext updateContext, State previousState)
        {
            HeldActor.facingLeft = !HeldActor.facingLeft;

            ExecuteGrapple<HipTossVictimState>(updateContext, new TagSet(new[] { Symbols.HipToss }));
        }

        /// <summary>
        /// Runs the shared grapple end logic first and then reverses this fighter's own facing, so
        /// the fighter ends facing the direction the victim was thrown.
        /// </summary>
        private void State_HipTossBackwards_EndState(UpdateContext updateContext, State nextState)
        {
            State_GrappleAttack_EndState(updateContext, nextState);

            facingLeft = !facingLeft;
        }

        /// <summary>
        /// Forward toss: the victim is driven into HipTossVictimState with the HipToss tag and no
        /// facing changes.
        /// </summary>
        protected void State_HipTossForwards_BeginState(UpdateContext updateContext, State previousState)
        {
            ExecuteGrapple<HipTossVictimState>(updateContext,
                new TagSet(new[] { Symbols.HipToss }));
        }

        /// <summary>
        /// On the ThrowRelease trigger, applies the grapple hit to the held character and then lets
        /// go. The cast assumes the current state is a HipTossForwardsState or a subclass of it, as
        /// the backwards toss is.
        /// </summary>
        private void State_HipTossForwards_AnimationTriggers(
            List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                var character = HeldActor as Character;
                if (character != null)
                {
                    // Applies the toss damage at the release frame, using the current state's
                    // data.
                    GrappleAttackTick(
                        updateContext, (HipTossForwardsState)CurrentState, character);
                    // Releases only if HeldActor still refers to the same character after the hit
                    // tick, so a victim that is no longer held is not released again.
                    if (HeldActor == character)
                    {
                        ReleaseHoldOn(updateContext, character);
                    }
                }
            }
        }

        /// <summary>
        /// Same facing swap as the backwards hip toss, before the victim enters
        /// KickTossVictimState.
        /// </summary>
        private void State_KickTossBackwards_BeginState(UpdateContext updateContext, State previousState)
        {
            HeldActor.facingLeft = !HeldActor.facingLeft;

            ExecuteGrapple<KickTossVictimState>(updateContext, new TagSet(new[] { Symbols.KickToss }));
        }

        /// <summary>
        /// Shared grapple end first, then this fighter turns around, as in the backwards hip toss.
        /// </summary>
        private void State_KickTossBackwards_EndState(UpdateContext updateContext, State nextState)
        {
            State_GrappleAttack_EndState(updateContext, nextState);

            facingLeft = !facingLeft;
        }

        private void State_KickTossForwards_BeginState(UpdateContext updateContext, State previousState)
        {
            ExecuteGrapple<KickTossVictimState>(updateContext,
                new TagSet(new[] { Symbols.KickToss }));
        }

        /// <summary>
        /// Same release sequence as the hip toss: hit tick on ThrowRelease, then release only if
        /// the same character is still held. The cast needs the current state to be a
        /// KickTossForwardsState or a subclass.
        /// </summary>
        private void State_KickTossForwards_AnimationTriggers(
            List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                var character = HeldActor as Character;
                if (character != null)
                {
                    GrappleAttackTick(
                        updateContext, (KickTossForwardsState)CurrentState, character);
                    if (HeldActor == character)
                    {
                        ReleaseHoldOn(updateContext, character);
                    }
                }
            }
        }

        private void State_GuardBreaker_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.GuardBreaker);
        }

        /// <summary>
        /// Spawns a Shred projectile on the ThrowRelease trigger at offset (10, -1) from the
        /// fighter, with the AirGuitarState instance as its attack data.
        /// </summary>
        private void State_AirGuitar_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                updateContext.Spawn(new Projectiles.Shred(updateContext, this,
                    GetState<AirGuitarState>(), 10, -1));
            }
        }

        /// <summary>
        /// Prediction counterpart of the Air Guitar trigger. It writes the shred's danger area into
        /// the buffer at the same (10, -1) offset the real spawn uses, so the prediction matches
        /// the real projectile. triggers may be null here, hence the check.
        /// </summary>
        private unsafe void State_AirGuitar_MovePrediction(PredictionStart start,
            int groundY, Animation animation, int frameNumber, List<string> triggers,
            Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                GetPredictionForEffectAnimation(definitions.shred.DefaultAnimation,
                    start.Offset(10, -1, 0), dangerBuffer, aim);
            }
        }

        /// <summary>
        /// Spawns the rainbow on ThrowRelease during the landing leg, at offset (20, 6), using
        /// DarkRainbowState as the attack data, since the land state carries no damage of its own.
        /// </summary>
        private void State_DarkRainbowLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Projectiles.DarkRainbow rainbow = new Projectiles.DarkRainbow(updateContext, this,
                    GetState<DarkRainbowState>(), 20, 6);
                // Puts this fighter in the projectile's hitByContinuousEffect collection before it
                // is spawned, so its thrower starts out listed there.
                rainbow.hitByContinuousEffect.Add(this);
                updateContext.Spawn(rainbow);
            }
        }

        /// <summary>
        /// Mirrors the landing spawn for prediction using the darkRainbow effect animation at the
        /// same (20, 6) offset; it skips frames with no trigger list.
        /// </summary>
        private unsafe void State_DarkRainbowLand_MovePrediction(PredictionStart start,
            int groundY, Animation animation, int frameNumber, List<string> triggers,
            Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                GetPredictionForEffectAnimation(definitions.darkRainbow.DefaultAnimation,
                    start.Offset(20, 6, 0), dangerBuffer, aim);
            }
        }

        /// <summary>
        /// Restarts the Hadouglen animation; the projectile comes from the trigger callback and the
        /// exit from the update callback.
        /// </summary>
        private void State_Hadouglen_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.Hadouglen);
        }

        /// <summary>
        /// Returns to a general state, or a jump, once the animation finishes; until then the state
        /// only waits for the trigger.
        /// </summary>
        private void State_Hadouglen_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        /// <summary>
        /// The projectile spawns on a trigger named Hadouglen, not on ThrowRelease, at offset (15,
        /// 12) with the Regular type.
        /// </summary>
        private void State_Hadouglen_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.Hadouglen))
            {
                updateContext.Spawn(new Projectiles.Hadouglen(updateContext, this,
                    GetState<HadouglenState>(), Projectiles.HadouglenType.Regular, 15, 12));
            }
        }

        /// <summary>
        /// Predicts the regular projectile from the Hadouglen entry of the definitions at the same
        /// (15, 12) offset, passing 45 as the last argument.
        /// </summary>
        private unsafe void State_Hadouglen_MovePrediction(PredictionStart start,
            int groundY, Animation animation, int frameNumber, List<string> triggers,
            Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.Hadouglen))
            {
                Projectiles.Projectile.GetPredictionForProjectile(
                    definitions.hadouglen[Symbols.Hadouglen],
                    start.Offset(15, 12, 0), dangerBuffer, aim, 45);
            }
        }

        private void State_HadouglenEx_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.HadouglenEx);
        }

        /// <summary>
        /// The Ex variant listens for the same Hadouglen trigger symbol but spawns the Ex
        /// projectile type with HadouglenExState data. The offset is the same (15, 12).
        /// </summary>
        private void State_HadouglenEx_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.Hadouglen))
            {
                updateContext.Spawn(new Projectiles.Hadouglen(updateContext, this,
                    GetState<HadouglenExState>(), Projectiles.HadouglenType.Ex, 15, 12));
            }
        }

        /// <summary>
        /// Prediction for the Ex projectile: the same offset and trailing 45 as the regular one,
        /// but it looks up the HadouglenEx entry.
        /// </summary>
        private unsafe void State_HadouglenEx_MovePrediction(PredictionStart start,
            int groundY, Animation animation, int frameNumber, List<string> triggers,
            Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.Hadouglen))
            {
                Projectiles.Projectile.GetPredictionForProjectile(
                    definitions.hadouglen[Symbols.HadouglenEx],
                    start.Offset(15, 12, 0), dangerBuffer, aim, 45);
            }
        }

        /// <summary>
        /// Hand-written update for the non-split Blustery Kick: hit detection on the current
        /// frame's triggers, then a switch to the fall state when the animation ends.
        /// </summary>
        protected void State_BlusteryKick_Update(UpdateContext updateContext)
        {
            AttackState attack = (AttackState)CurrentState;
            // TryHitSomething uses the current frame's triggers and the state's AllowDownedHits
            // value. A successful hit is counted with TrackSpecialsLanded.
            if (TryHitSomething(
                updateContext, CurrentFrame.triggers, attack.AllowDownedHits))
            {
                TrackSpecialsLanded(updateContext);
            }

            // There is no landing check here; the fall state owns the descent and the switch to
            // landing.
            if (currentAnimation.Done)
            {
                SetState<BlusteryKickFallState>(updateContext);
            }
        }

        /// <summary>
        /// Uses SetAnimation with a tag set rather than ResetAnimation, since this state derives
        /// from the generic falling state rather than an attack state.
        /// </summary>
        private void State_BlusteryKickFall_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.BlusteryKickFall }), updateContext);
        }

        /// <summary>
        /// Each update tries to fall toward the ground, passing -102 to MoveTryFallToGround. When
        /// that call reports a landing, the fighter switches to the land state.
        /// </summary>
        private void State_BlusteryKickFall_Update(UpdateContext updateContext)
        {
            if (MoveTryFallToGround(updateContext, -102))
            {
                SetState<BlusteryKickLandState>(updateContext);
                // Clears fallingFromY to -1 after switching to the land state.
                fallingFromY = -1;
            }
        }

        #endregion Attacks

        #region Specials

        /// <summary>
        /// Used only while the fighter is installed as the game's fullScreenEffect, during the
        /// Rocking Demon attack. It blacks out the whole camera display rectangle, then draws every
        /// RockingDemonHits actor on top, so those hits are the only actors visible.
        /// </summary>
        public void DrawFullScreenEffect(Camera camera, CustomDrawContext context,
            IXNOLIXGameState readOnlyGameState, IDrawSmoothProvider sp)
        {
            Rectangle displayBounds = camera.DisplayBounds;
            // The rectangle covers the camera's full display bounds, from its X and Y position
            // across its width and height.
            context.DrawFilledRectangle(
                new Vector2(displayBounds.X, displayBounds.Y),
                new Vector2(displayBounds.Width, displayBounds.Height),
                Color.Black);

            // Draws every RockingDemonHits actor in the read-only state, not only the one this
            // fighter spawned.
            foreach (Actor actor in readOnlyGameState.actors)
            {
                if (actor is Effects.RockingDemonHits)
                {
                    actor.Draw(context, 0, sp);
                }
            }
        }

        /// <summary>
        /// Starts the grab-window animation; the update callback decides between grab, fall and
        /// fail.
        /// </summary>
        private void State_RockingDemon_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.RockingDemon);
        }

        /// <summary>
        /// Grab window. It looks for the closest viable target; if that target is not in a state
        /// that can't be grabbed and is within 20 units horizontally, it takes hold and moves to
        /// the attack state. For example, the fighter at X=100 grabs a target at X=118 (distance
        /// 18) but not one at X=120 (distance 20). Leaving the ground switches to FallingState, and
        /// an animation that finishes switches to GrabFailState.
        /// </summary>
        private void State_RockingDemon_Update(UpdateContext updateContext)
        {
            // The two boolean arguments are passed to GetClosestViableTarget as they stand.
            Character closestVictim = NavigationHelpers.GetClosestViableTarget(this, updateContext, true, false);
            if (closestVictim != null && !(closestVictim.CurrentState is ICantBeGrabbed))
            {
                // Only the X axis is compared, so depth and height differences do not affect the
                // range check.
                int closestVictimDistance = Math.Abs(closestVictim.position.X - this.position.X);
                if (closestVictimDistance < 20)
                {
                    AcquireHoldOn(updateContext, closestVictim);

                    SetState<RockingDemonAttackState>(updateContext);
                }
            }

            // The ground check runs after the grab attempt on every update.
            if (!OnGround)
            {
                SetState<FallingState>(updateContext);
            }

            // An animation that runs out ends the window with a failed grab.
            if (currentAnimation.Done)
            {
                SetState<GrabFailState>(updateContext);
            }
        }

        /// <summary>
        /// Installs this fighter as the game-wide full-screen effect, spawns the RockingDemonHits
        /// effect on the held victim with the fighter's facing, and shakes the screen. It needs
        /// HeldActor to have been set by the grab in State_RockingDemon_Update.
        /// </summary>
        private void State_RockingDemonAttack_BeginState(
            UpdateContext updateContext, State previousState)
        {
            // Whatever fullScreenEffect held before is overwritten; the end callback sets it back
            // to null.
            updateContext.GameState.fullScreenEffect = this;

            // The hits effect is placed at zero offset on the held actor and faces the same way as
            // the fighter.
            updateContext.Spawn(RockingDemonHits.Create(updateContext, HeldActor,
                0, 0, facingLeft));
            updateContext.GroundThumpScreenShake();
        }

        /// <summary>
        /// The attack lasts as long as any RockingDemonHits actor is present in the game state. On
        /// the first update with none left it moves to the end state.
        /// </summary>
        private void State_RockingDemonAttack_Update(UpdateContext updateContext)
        {
            // Finding any RockingDemonHits actor keeps the state going, so another fighter's hits
            // effect would also keep this one running.
            foreach (Actor actor in updateContext.GameState.actors)
            {
                if (actor is Effects.RockingDemonHits)
                {
                    return;
                }
            }

            // Leaving this state runs its EndState callback, which applies the damage and releases
            // the victim.
            SetState<RockingDemonEndState>(updateContext);
        }

        /// <summary>
        /// Clears the full-screen effect, then leaves the victim face up or face down at random.
        /// Damage comes from GetSpecialMoveDamage for RockingDemonState rather than from a fixed
        /// number.
        /// </summary>
        private void State_RockingDemonAttack_EndState(UpdateContext updateContext, State nextState)
        {
            updateContext.GameState.fullScreenEffect = null;

            // Determine finishing hitstun.
            // This is a workaround because there is no post-grapple finishing move function.
            Character victim = HeldActor as Character;
            // The finishing state and damage apply only when the held actor is a Character; the
            // release below runs in either case.
            if (victim != null)
            {
                if (updateContext.random.NextBoolean())
                {
                    victim.SetState<FaceUpState>(updateContext);
                }
                else
                {
                    victim.SetState<FaceDownState>(updateContext);
                }

                // The damage value is computed here at the end of the attack, not when the hit
                // effect was spawned.
                short damage = GetSpecialMoveDamage<RockingDemonState>(updateContext);
                victim.TakeDamage(updateContext, damage, this, true);
            }

            // It would be awkward to leave this to RockingDemonEndState to detect the hold-on.
            ReleaseHoldOn(updateContext, HeldActor);
        }

        /// <summary>
        /// Plays the recovery animation after the attack has already released the victim.
        /// </summary>
        private void State_RockingDemonEnd_BeginState(
            UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.RockingDemonEnd }), updateContext);
        }

        /// <summary>
        /// Returns to a general state, or a jump, once the recovery animation finishes.
        /// </summary>
        private void State_RockingDemonEnd_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        /// <summary>
        /// Has nothing to undo, since the attack state's EndState has already cleared the effect
        /// and released the hold.
        /// </summary>
        private void State_RockingDemonEnd_EndState(UpdateContext updateContext, State nextState)
        {
        }

        #endregion Specials

        #endregion State Table
    }
}
