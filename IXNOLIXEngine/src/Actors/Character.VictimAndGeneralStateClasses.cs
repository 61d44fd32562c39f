/*
 * Declares, as nested types of the partial Character class, the StateProvider.State subclasses a
 * character can be in, plus the enums and interfaces those states use. Almost none of the states
 * has any logic. Each state's meaning is carried by the marker interfaces it implements (downed,
 * can't be hit, can't be grabbed, AI deprioritise and so on) and by the properties it overrides.
 * Inheritance builds families: victim states under GrappledState, lying states under DownedState,
 * attacks under AttackState, and split moves that pass from start to fall to land through symbol
 * properties. MethodTable adds delegate slots, each taking the Character explicitly as self.
 */
using System;
using System.Collections.Generic;
using Common;
using NLog;
using Pixel3D;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors {
    public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings {

        /// <summary>
        /// Has no members, so its role comes only from its interfaces. It carries the same four
        /// markers as DownedState but derives straight from StateProvider.State, so a type test for
        /// DownedState does not match it.
        /// </summary>
        protected class AboreStunnerVictimLandState : StateProvider.State, ICantRespondToOutsideInput, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            /// <summary>
            /// Passes false to the base constructor's bool. DownedState passes the same value by
            /// the name loopAnimation.
            /// </summary>
            public AboreStunnerVictimLandState()
                : base(false) {
            }
        }

        /// <summary>
        /// Overrides five GrappledState properties. Any GrappledState property not overridden here
        /// keeps its base value.
        /// </summary>
        protected class GigatonMegaBreakerDropVictimState : GrappledState {

            public override string Symbol => Symbols.GigatonMegaBreakerDropVictim;
            public override bool DeferSetState => true;
            public override bool FlipX => false;
            public override bool ReverseAfterCompleting => false;
            /// <summary>
            /// Gravity is off while this grapple plays, whereas GrappleSlamVictimState turns it on
            /// explicitly.
            /// </summary>
            public override bool ApplyGravity => false;

            public GigatonMegaBreakerDropVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Only blocks outside input. The downed, ungrabbable and AI-deprioritise markers are added
        /// only by the land state that follows in this sequence.
        /// </summary>
        protected class GigatonMegaBreakerDropVictimFallState : StateProvider.State, ICantRespondToOutsideInput {

            public GigatonMegaBreakerDropVictimFallState()
                : base(false) {
            }
        }

        /// <summary>
        /// Same marker set as DownedState and AboreStunnerVictimLandState, but not derived from
        /// DownedState.
        /// </summary>
        protected class GigatonMegaBreakerDropVictimLandState : StateProvider.State, ICantRespondToOutsideInput, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public GigatonMegaBreakerDropVictimLandState()
                : base(false) {
            }
        }

        /// <summary>
        /// Public, unlike most victim states here, and derives from plain StateProvider.State
        /// rather than GrappledState, so it gets none of the grapple property overrides.
        /// </summary>
        public class NexusThrowVictimState : StateProvider.State, ICantRespondToOutsideInput {

            public NexusThrowVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Overrides only Symbol, so every flag comes from GrappledState unchanged. ArmBarReversal,
        /// FlashpointSuplex and GrappleButt victim states follow the same pattern.
        /// </summary>
        protected class GrappleKneeSmashVictimState : GrappledState {

            public override string Symbol => Symbols.GrappleKneeSmashVictim;

            public GrappleKneeSmashVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Implements IAmDowned and IAmFaceUp on the grappled state itself, so it already counts as
        /// downed and face up while the grapple runs, not just once EndInDownedState takes effect.
        /// </summary>
        protected class ChainReactionVictimState : GrappledState, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public override string Symbol => Symbols.ChainReactionVictim;
            public override bool DeferSetState => true;
            public override bool FlipX => true;
            public override bool ReverseAfterCompleting => true;
            /// <summary>
            /// This state and AvengingGrabVictimState differ in FlipAfterDowned (true here, false
            /// there) and in DeferSetState, which this state sets and the other leaves at its base
            /// value.
            /// </summary>
            public override bool FlipAfterDowned => true;
            public override bool ActiveRagDoll => true;
            public override bool EndInDownedState => true;

            public ChainReactionVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Sets FlipX and ReverseAfterCompleting to true and leaves gravity, deferral and downed
        /// handling to GrappledState.
        /// </summary>
        protected class BackerClutchVictimState : GrappledState {

            public override string Symbol => Symbols.BackerClutchVictim;
            public override bool FlipX => true;
            public override bool ReverseAfterCompleting => true;

            public BackerClutchVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Symbol is the only override.
        /// </summary>
        protected class ArmBarReversalVictimState : GrappledState {

            public override string Symbol => Symbols.ArmBarReversalVictim;

            public ArmBarReversalVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Symbol is the only override.
        /// </summary>
        protected class FlashpointSuplexVictimState : GrappledState {

            public override string Symbol => Symbols.FlashpointSuplexVictim;

            public FlashpointSuplexVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Symbol is the only override.
        /// </summary>
        protected class GrappleButtVictimState : GrappledState {

            public override string Symbol => Symbols.GrappleButtVictim;

            public GrappleButtVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// One of two victim states here that set ApplyGravity. It turns it on, combined with a
        /// flip, deferred state change and reversal after completing.
        /// </summary>
        protected class GrappleSlamVictimState : GrappledState {

            public override string Symbol => Symbols.GrappleSlamVictim;
            public override bool ApplyGravity => true;
            public override bool FlipX => true;
            public override bool DeferSetState => true;
            public override bool ReverseAfterCompleting => true;

            public GrappleSlamVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Sets ResetDownedTimer but implements no downed marker, unlike HairThrowVictimState,
        /// which pairs ResetDownedTimer with IAmDowned.
        /// </summary>
        protected class GrappleTossVictimState : GrappledState {

            public override string Symbol => Symbols.GrappleTossVictim;
            public override bool ResetDownedTimer => true;

            public GrappleTossVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Face up and downed for the whole grapple, ends in the downed state with ragdoll active,
        /// and does not flip after being downed.
        /// </summary>
        protected class AvengingGrabVictimState : GrappledState, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public override string Symbol => Symbols.AvengingGrabVictim;
            public override bool ActiveRagDoll => true;
            public override bool FlipX => true;
            public override bool ReverseAfterCompleting => true;
            public override bool FlipAfterDowned => false;
            public override bool EndInDownedState => true;

            public AvengingGrabVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Implements the downed, ungrabbable and AI-deprioritise markers but not IAmFaceUp. It
        /// flips on X and resets the downed timer.
        /// </summary>
        protected class HairThrowVictimState : GrappledState, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public override string Symbol => Symbols.HurricanranaVictim;
            public override bool FlipX => true;
            public override bool ResetDownedTimer => true;

            public HairThrowVictimState()
                : base(false) {
            }
        }

        /// <summary>
        /// Extends Actor.MethodTable with four Character-specific delegate slots. Each delegate
        /// takes the Character as an explicit self argument, so one delegate instance can serve any
        /// character that shares the table.
        /// </summary>
        public class MethodTable : Actor.MethodTable {

            /// <summary>
            /// Receives a TagSet and returns a TagSet, so the caller must use the return value
            /// rather than expect the argument to change.
            /// </summary>
            public delegate Pixel3D.TagSet AddVictimContextDelegate(Character self, Pixel3D.TagSet tagSet, UpdateContext updateContext);
            /// <summary>
            /// The bool moveSelection argument lets one condition be evaluated in two modes. The
            /// bool result is the condition's answer.
            /// </summary>
            public delegate bool MoveConditionDelegate(Character self, StateProvider.State state, UpdateContext updateContext, bool moveSelection);
            /// <summary>
            /// Returns nothing. Victims are added to the caller-supplied moveVictimList, so the
            /// caller owns the list and decides whether to clear it first.
            /// </summary>
            public delegate void MoveFindVictimsDelegate(Character self, StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList);
            /// <summary>
            /// Declared unsafe because it takes raw pointers to a danger byte buffer and an
            /// AimSetup. Callers must be in an unsafe context and pass pointers that stay valid for
            /// the call.
            /// </summary>
            public unsafe delegate void MovePredictionDelegate(Character self, PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim);

            [AlwaysNullChecked]
            public AddVictimContextDelegate AddVictimContextTo;
            [AlwaysNullChecked]
            public MoveConditionDelegate MoveCondition;
            [AlwaysNullChecked]
            public MoveFindVictimsDelegate MoveFindVictims;
            [AlwaysNullChecked]
            public MovePredictionDelegate MovePrediction;

            /// <summary>
            /// Empty constructor, so all four delegate fields start null.
            /// </summary>
            public MethodTable() {
            }
        }

        /// <summary>
        /// Base of the lying-down family (face up, face down, hurt variants and BounceState).
        /// Subclasses inherit all five markers declared here.
        /// </summary>
        public class DownedState : StateProvider.State, ICantRespondToOutsideInput, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            /// <summary>
            /// Subclasses that call base() reach this constructor and so inherit loopAnimation
            /// false without passing it themselves.
            /// </summary>
            public DownedState()
                : base(loopAnimation: false) {
            }
        }

        /// <summary>
        /// Inherits IAmDowned from DownedState and also implements IAmBeingKnockedDown, so it
        /// matches checks for both being downed and being knocked down.
        /// </summary>
        protected class BounceState : DownedState, ICantRespondToOutsideInput, IAmBeingKnockedDown, IWhenAiDeprioritiseTarget {

            public BounceState()
                : base() {
            }
        }

        /// <summary>
        /// Its only marker is that outside input is ignored. It has no downed or ungrabbable
        /// markers.
        /// </summary>
        public class GrabbedState : StateProvider.State, ICantRespondToOutsideInput {

            public GrabbedState()
                : base(false) {
            }
        }

        /// <summary>
        /// Adds nothing. A type test for GrabbedState also matches this state.
        /// </summary>
        protected class PassiveGrabbedState : GrabbedState {

            public PassiveGrabbedState()
                : base() {
            }
        }

        /// <summary>
        /// Has the same single marker as PauseStunnedState, so the two are told apart only by their
        /// type.
        /// </summary>
        public class StunnedState : StateProvider.State, ICantRespondToOutsideInput {

            public StunnedState()
                : base(false) {
            }
        }

        public class PauseStunnedState : StateProvider.State, ICantRespondToOutsideInput {

            public PauseStunnedState()
                : base(false) {
            }
        }

        /// <summary>
        /// Derives from DownedState rather than FaceUpState, so it has no HeadOnLeft and does not
        /// match a FaceUpState test.
        /// </summary>
        protected class PassiveFaceUpState : DownedState, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public PassiveFaceUpState()
                : base() {
            }
        }

        /// <summary>
        /// The face-up lying state that reports a head direction via IHaveHeadDirection.
        /// </summary>
        public class FaceUpState : DownedState, IHaveHeadDirection, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            /// <summary>
            /// Fixed: face up means the head is on the left, and FaceUpHurtState inherits this true
            /// value.
            /// </summary>
            public bool HeadOnLeft => true;

            public FaceUpState()
                : base() {
            }
        }

        /// <summary>
        /// Like PassiveFaceUpState, it skips FaceDownState and so has no head direction.
        /// </summary>
        public class PassiveFaceDownState : DownedState, IAmFaceDown, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public PassiveFaceDownState()
                : base() {
            }
        }

        public class FaceDownState : DownedState, IAmFaceDown, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget, IHaveHeadDirection {

            /// <summary>
            /// Fixed false, the opposite of FaceUpState. FaceDownHurtState inherits it.
            /// </summary>
            public bool HeadOnLeft => false;

            public FaceDownState()
                : base() {
            }
        }

        /// <summary>
        /// Inherits HeadOnLeft true and every marker from FaceUpState, so a FaceUpState test
        /// matches it too.
        /// </summary>
        protected class FaceUpHurtState : FaceUpState {

            public FaceUpHurtState()
                : base() {
            }
        }

        protected class FaceDownHurtState : FaceDownState {

            public FaceDownHurtState()
                : base() {
            }
        }

        /// <summary>
        /// Carries DownedState's markers without deriving from it. Code that tests for IAmDowned
        /// sees it as downed, but a DownedState type test does not.
        /// </summary>
        protected class MountedState : StateProvider.State, ICantRespondToOutsideInput, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public MountedState()
                : base(false) {
            }
        }

        /// <summary>
        /// Adds face-up orientation to MountedState. The downed markers are already inherited and
        /// are only restated here.
        /// </summary>
        protected class MountedFaceUpState : MountedState, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public MountedFaceUpState()
                : base() {
            }
        }

        protected class MountedFaceDownState : MountedState, IAmFaceDown, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public MountedFaceDownState()
                : base() {
            }
        }

        /// <summary>
        /// Derives from MountedState, so a MountedState type test also matches this hit state. The
        /// same holds for HitFaceDownState.
        /// </summary>
        protected class HitFaceUpState : MountedState, IAmFaceUp, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public HitFaceUpState()
                : base() {
            }
        }

        protected class HitFaceDownState : MountedState, IAmFaceDown, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {

            public HitFaceDownState()
                : base() {
            }
        }

        /// <summary>
        /// Implements ICantBeHit as well as blocking input, so the character cannot be hit while
        /// rising. GetUpFromThrowState inherits all of this.
        /// </summary>
        protected class GetUpState : StateProvider.State, IAmGettingUp, ICantRespondToOutsideInput, ICantBeHit {

            public GetUpState()
                : base(false) {
            }
        }

        protected class GetUpFromThrowState : GetUpState {

            public GetUpFromThrowState()
                : base() {
            }
        }

        /// <summary>
        /// Blocks outside input only.
        /// </summary>
        public class GrabFailState : StateProvider.State, ICantRespondToOutsideInput {

            public GrabFailState()
                : base(false) {
            }
        }

        /// <summary>
        /// Implements StateProvider.IHaveSymbol directly with a non-virtual Symbol, so
        /// PassiveGrabCharacterState reports the same GrabCharacter symbol.
        /// </summary>
        public class GrabCharacterState : StateProvider.State, IAmGrabbing, StateProvider.IHaveSymbol {

            public string Symbol => Symbols.GrabCharacter;

            public GrabCharacterState()
                : base(false) {
            }
        }

        protected class PassiveGrabCharacterState : GrabCharacterState {

            public PassiveGrabCharacterState()
                : base() {
            }
        }

        /// <summary>
        /// Reuses Ambulator's jumping state, so checks for Ambulator.JumpingState also match a grab
        /// jump. GrabFallingState does the same for falling.
        /// </summary>
        protected class GrabJumpingState : Ambulator.JumpingState {

            public GrabJumpingState()
                : base() {
            }
        }

        protected class GrabFallingState : Ambulator.FallingState {

            public GrabFallingState()
                : base() {
            }
        }

        protected class SnatchWeaponState : StateProvider.State, ICantRespondToOutsideInput {

            public SnatchWeaponState()
                : base(false) {
            }
        }

        /// <summary>
        /// IBlockHits is the blocking marker. It is shared by RunningBlockState through inheritance
        /// and by BlockPushState directly.
        /// </summary>
        public class BlockState : StateProvider.State, IBlockHits {

            public BlockState()
                : base(false) {
            }
        }

        protected class RunningBlockState : BlockState {

            public RunningBlockState()
                : base() {
            }
        }

        /// <summary>
        /// Has no markers and calls the parameterless base constructor, unlike most states here,
        /// which pass false.
        /// </summary>
        public class StandingState : StateProvider.State {

            public StandingState()
                : base() {
            }
        }

        /// <summary>
        /// Can be jumped on and ignores outside input while on another character.
        /// </summary>
        public class StandingOnSomeoneState : StateProvider.State, IAmOnSomeone, ICantRespondToOutsideInput, ICanBeJumpedOn {

            public StandingOnSomeoneState()
                : base() {
            }
        }

        /// <summary>
        /// StandingHurtHeavyState derives from this, so a StandingHurtState test matches both the
        /// light and heavy hurt states.
        /// </summary>
        public class StandingHurtState : StateProvider.State, IAmBeingHurt, ICantRespondToOutsideInput {

            public StandingHurtState()
                : base(false) {
            }
        }

        public class StandingHurtHeavyState : StandingHurtState {

            public StandingHurtHeavyState()
                : base() {
            }
        }

        /// <summary>
        /// Same markers as StandingHurtState but a separate type, so a StandingHurtState test does
        /// not match it.
        /// </summary>
        public class InAirHurtState : StateProvider.State, IAmBeingHurt, ICantRespondToOutsideInput {

            public InAirHurtState()
                : base(false) {
            }
        }

        /// <summary>
        /// Start of a three-part split move. FallingSymbol names the state that follows, and
        /// ApplyGravity defaults to true for the start phase.
        /// </summary>
        public abstract class SplitState : StateProvider.State {

            public abstract string FallingSymbol { get; }
            public virtual bool ApplyGravity => true;

            protected SplitState()
                : base(false) {
            }
        }

        /// <summary>
        /// Worked chain: FallingSymbol is HitWallFall, which is HitWallFallState.Symbol. Its
        /// LandingSymbol is HitWallLand, which is HitWallLandState.Symbol.
        /// </summary>
        public class HitWallState : SplitState, IAmBeingHurt, ICantRespondToOutsideInput {

            public override string FallingSymbol => Symbols.HitWallFall;

            public HitWallState()
                : base() {
            }
        }

        /// <summary>
        /// Fall phase of a split move. LandingSymbol names the landing state. ApplyGravity defaults
        /// to false here, unlike the start and land phases.
        /// </summary>
        public abstract class SplitFallState : StateProvider.State, StateProvider.IHaveSymbol, ICantRespondToOutsideInput {

            public abstract string Symbol { get; }
            public abstract string LandingSymbol { get; }
            public virtual bool ApplyGravity => false;
            /// <summary>
            /// Overridable per fall state. SplitFallAttackState declares the same default.
            /// </summary>
            public virtual int Gravity => -102;

            protected SplitFallState()
                : base(false) {
            }
        }

        /// <summary>
        /// Private nested class (no modifier). It overrides ApplyGravity to true and keeps the
        /// inherited Gravity value.
        /// </summary>
        class HitWallFallState : SplitFallState, IAmBeingKnockedDown, ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget {

            public override string Symbol => Symbols.HitWallFall;
            public override string LandingSymbol => Symbols.HitWallLand;
            public override bool ApplyGravity => true;

            public HitWallFallState()
                : base() {
            }
        }

        /// <summary>
        /// Landing phase. It derives from Ambulator.LandingState, so landing checks for that type
        /// also match a split landing.
        /// </summary>
        public abstract class SplitLandState : Ambulator.LandingState, StateProvider.IHaveSymbol, ICantRespondToOutsideInput {

            public abstract string Symbol { get; }
            public virtual bool ApplyGravity => true;

            protected SplitLandState()
                : base() {
            }
        }

        class HitWallLandState : SplitLandState, IAmBeingKnockedDown, ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget {

            public override string Symbol => Symbols.HitWallLand;

            public HitWallLandState()
                : base() {
            }
        }

        /// <summary>
        /// Blocks outside input only. It is unrelated by inheritance to TiredState and WindedState.
        /// </summary>
        protected class FatiguedState : StateProvider.State, ICantRespondToOutsideInput {

            public FatiguedState()
                : base(false) {
            }
        }

        /// <summary>
        /// IAmVulnerable is shared with WindedState. TiredOnSomeoneState inherits it and adds
        /// IAmOnSomeone.
        /// </summary>
        public class TiredState : StateProvider.State, ICantRespondToOutsideInput, IAmVulnerable {

            public TiredState()
                : base() {
            }
        }

        class TiredOnSomeoneState : TiredState, IAmOnSomeone {

            public TiredOnSomeoneState()
                : base() {
            }
        }

        /// <summary>
        /// Same markers as TiredState but not derived from it.
        /// </summary>
        public class WindedState : StateProvider.State, ICantRespondToOutsideInput, IAmVulnerable {

            public WindedState()
                : base() {
            }
        }

        /// <summary>
        /// Combines can't be hit, downed, ungrabbable and AI deprioritise with
        /// INeedToResetAfterRespawning. Every Defeated* subclass below inherits the whole set.
        /// </summary>
        public class DefeatedState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget, INeedToResetAfterRespawning {

            public DefeatedState()
                : base(loopAnimation: false) {
            }
        }

        /// <summary>
        /// Private. It implements IDoDamage with a fixed BaseDamage of 2, the same as AttackState's
        /// default, but has no symbol.
        /// </summary>
        class CherubDamageState : StateProvider.State, IDoDamage {

            public byte BaseDamage => 2;

            public CherubDamageState()
                : base() {
            }
        }

        protected class DefeatedFaceDownState : DefeatedState {

            public DefeatedFaceDownState()
                : base() {
            }
        }

        public class DefeatedCleanupState : DefeatedState {

            public DefeatedCleanupState()
                : base() {
            }
        }

        public class DefeatedInPitState : DefeatedState {

            public DefeatedInPitState()
                : base() {
            }
        }

        /// <summary>
        /// Adds ICastNoShadow on top of the pit variant, so a DefeatedInPitState test also matches
        /// defeat in water.
        /// </summary>
        public class DefeatedInWaterState : DefeatedInPitState, ICastNoShadow {

            public DefeatedInWaterState()
                : base() {
            }
        }

        /// <summary>
        /// Root of every attack state. It supplies defaults for every property that
        /// IAmACancellingAttack, IAmAttacking and IDoDamage require, leaving Symbol abstract.
        /// </summary>
        public abstract class AttackState : StateProvider.State, IAmACancellingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            public abstract string Symbol { get; }
            /// <summary>
            /// -1 is the default for an attack with no unlock index.
            /// </summary>
            public virtual int UnlockIndex => -1;
            public virtual byte BaseDamage => 2;
            /// <summary>
            /// CanCancel (from IAmACancellingAttack) and AllowCancelling (from IAmAttacking) are
            /// separate properties, and both default to false.
            /// </summary>
            public virtual bool CanCancel => false;
            public virtual bool NoNudge => false;
            public virtual bool NoHurtStateChange => false;
            public virtual bool ApplyGravity => true;
            public virtual bool AllowDownedHits => false;
            public virtual bool DownedHitsOnly => false;
            public virtual bool InterruptedByGravity => false;
            public virtual bool AllowCancelling => false;

            protected AttackState()
                : base(false) {
            }
        }

        /// <summary>
        /// Running attacks ignore outside input and by default stop with a slide.
        /// SpecialRunningAttackState turns SlideStop off.
        /// </summary>
        public abstract class RunningAttackState : AttackState, ICantRespondToOutsideInput {

            public virtual bool SlideStop => true;
            public override bool ApplyGravity => true;

            protected RunningAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Unlike the running and special variants, it does not add ICantRespondToOutsideInput. It
        /// only adds horizontal motion, on by default.
        /// </summary>
        public abstract class AirAttackState : AttackState {

            public virtual bool ApplyHorizontalMotion => true;

            protected AirAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Points is abstract, so each concrete special attack must state its own value;
        /// BlockPushState gives 15. Input is blocked for ground specials.
        /// </summary>
        public abstract class SpecialAttackState : AttackState, IAmASpecialAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, ICantRespondToOutsideInput {

            public abstract byte Points { get; }

            protected SpecialAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Satisfies IAmASpecialAttack through an abstract Points but, unlike SpecialAttackState,
        /// does not block outside input.
        /// </summary>
        public abstract class SpecialAirAttackState : AirAttackState, IAmASpecialAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            public abstract byte Points { get; }

            protected SpecialAirAttackState()
                : base() {
            }
        }

        public abstract class SpecialRunningAttackState : RunningAttackState, IAmASpecialAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            public abstract byte Points { get; }
            /// <summary>
            /// Turns off the RunningAttackState default, so special running attacks do not slide to
            /// a stop unless a subclass turns it back on.
            /// </summary>
            public override bool SlideStop => false;

            protected SpecialRunningAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Inherits SpecialAttackState's abstract Points. ReverseAfterCompleting defaults to true
        /// to satisfy IAmASecondaryAttack.
        /// </summary>
        public abstract class SecondaryAttackState : SpecialAttackState, IAmASecondaryAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            public virtual bool ReverseAfterCompleting => true;

            protected SecondaryAttackState()
                : base() {
            }
        }

        /// <summary>
        /// The four Split*AttackState start classes differ only in base type (plain, running,
        /// special, special running). Each adds an abstract FallingSymbol naming its fall state.
        /// </summary>
        public abstract class SplitAttackState : AttackState, IAmASplitAttackStart, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, IAmASplitMoveStart, IAmASplitMove {

            public abstract string FallingSymbol { get; }

            protected SplitAttackState()
                : base() {
            }
        }

        public abstract class SplitRunningAttackState : RunningAttackState, IAmASplitAttackStart, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, IAmASplitMoveStart, IAmASplitMove {

            public abstract string FallingSymbol { get; }

            protected SplitRunningAttackState()
                : base() {
            }
        }

        public abstract class SplitSpecialAttackState : SpecialAttackState, IAmASplitAttackStart, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, IAmASplitMoveStart, IAmASplitMove {

            public abstract string FallingSymbol { get; }

            protected SplitSpecialAttackState()
                : base() {
            }
        }

        public abstract class SplitSpecialRunningAttackState : SpecialRunningAttackState, IAmASplitAttackStart, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, IAmASplitMoveStart, IAmASplitMove {

            public abstract string FallingSymbol { get; }

            protected SplitSpecialRunningAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Attack version of SplitFallState, with the same gravity defaults: ApplyGravity off and
        /// an overridable Gravity value.
        /// </summary>
        public abstract class SplitFallAttackState : AttackState, IAmASplitAttackFall, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage, IAmASplitMoveFall, IAmASplitMove {

            public abstract string LandingSymbol { get; }
            public override bool ApplyGravity => false;
            public virtual int Gravity => -102;

            protected SplitFallAttackState()
                : base() {
            }
        }

        /// <summary>
        /// Points is non-virtual and fixed at 0, so the fall and land phases of a special split
        /// move carry no points of their own, and subclasses cannot override it.
        /// </summary>
        public abstract class SplitSpecialAttackFallState : SplitFallAttackState, IAmASpecialAttack, IAmASplitAttackFall {

            public byte Points => 0;

            protected SplitSpecialAttackFallState()
                : base() {
            }
        }

        /// <summary>
        /// Implements Ambulator.IAmLanding rather than deriving from LandingState, because its base
        /// must stay AttackState.
        /// </summary>
        public abstract class SplitLandAttackState : AttackState, Ambulator.IAmLanding {

            public override bool ApplyGravity => true;
            public virtual bool ReverseAfterCompleting => false;

            protected SplitLandAttackState()
                : base() {
            }
        }

        public abstract class SplitSpecialAttackLandState : SplitLandAttackState, IAmASpecialAttack {

            public byte Points => 0;

            protected SplitSpecialAttackLandState()
                : base() {
            }
        }

        /// <summary>
        /// Can't be hit but still responds to outside input, as PummelEscapeState does. The downed,
        /// land and grapple escapes also block input.
        /// </summary>
        protected class MountEscapeState : StateProvider.State, ICantBeHit {

            public MountEscapeState()
                : base(false) {
            }
        }

        protected class DownedEscapeState : StateProvider.State, ICantBeHit, ICantRespondToOutsideInput {

            public DownedEscapeState()
                : base(false) {
            }
        }

        protected class DownedEscapeLandState : StateProvider.State, ICantBeHit, ICantRespondToOutsideInput {

            public DownedEscapeLandState()
                : base(false) {
            }
        }

        protected class GrappleEscapeState : StateProvider.State, ICantBeHit, ICantRespondToOutsideInput {

            public GrappleEscapeState()
                : base(false) {
            }
        }

        protected class PummelEscapeState : StateProvider.State, ICantBeHit {

            public PummelEscapeState()
                : base(false) {
            }
        }

        /// <summary>
        /// A special attack that also blocks hits, worth 15 points. It inherits input blocking from
        /// SpecialAttackState.
        /// </summary>
        public class BlockPushState : SpecialAttackState, IBlockHits {

            public override byte Points => 15;
            public override string Symbol => Symbols.BlockPush;

            public BlockPushState()
                : base() {
            }
        }

        /// <summary>
        /// Inherits every AttackState default, including BaseDamage 2 and non-cancellable.
        /// </summary>
        public class SwingWeaponState : AttackState, ICantRespondToOutsideInput {

            public override string Symbol => Symbols.SwingWeapon;

            public SwingWeaponState()
                : base() {
            }
        }

        /// <summary>
        /// Exposes a symbol without being an attack, so it does not implement IDoDamage.
        /// </summary>
        public class ThrowWeaponState : StateProvider.State, ICantRespondToOutsideInput, StateProvider.IHaveSymbol {

            public string Symbol => Symbols.Throw;

            public ThrowWeaponState()
                : base(false) {
            }
        }

        protected class PutDownWeaponState : StateProvider.State, ICantRespondToOutsideInput {

            public PutDownWeaponState()
                : base(false) {
            }
        }

        protected class PickUpWeaponState : StateProvider.State, ICantRespondToOutsideInput {

            public PickUpWeaponState()
                : base(false) {
            }
        }

        /// <summary>
        /// Parameterless base constructor like the other taunt states. Only the attempt, the real
        /// fail and TauntState block input.
        /// </summary>
        public class TauntAttemptState : StateProvider.State, ICantRespondToOutsideInput {

            public TauntAttemptState()
                : base() {
            }
        }

        /// <summary>
        /// Has no markers, so it neither blocks input nor can be jumped on, unlike TauntFailState.
        /// </summary>
        public class FakeTauntFailState : StateProvider.State {

            public FakeTauntFailState()
                : base() {
            }
        }

        public class TauntFailState : StateProvider.State, ICantRespondToOutsideInput, ICanBeJumpedOn {

            public TauntFailState()
                : base() {
            }
        }

        protected class TauntState : StateProvider.State, ICantRespondToOutsideInput {

            public TauntState()
                : base() {
            }
        }

        /// <summary>
        /// Shopping states cannot be hit, grabbed or recover special, and need resetting after
        /// respawning. Every subclass inherits this set.
        /// </summary>
        public class ShoppingState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed, ICantRecoverSpecial, INeedToResetAfterRespawning {

            public ShoppingState()
                : base(loopAnimation: false) {
            }
        }

        public class YesState : ShoppingState {

            public YesState()
                : base() {
            }
        }

        /// <summary>
        /// Private nested class, as is OrderReverseState. Both inherit every ShoppingState marker.
        /// </summary>
        class YesReverseState : ShoppingState {

            public YesReverseState()
                : base() {
            }
        }

        public class NoState : ShoppingState {

            public NoState()
                : base() {
            }
        }

        public class OrderState : ShoppingState {

            public OrderState()
                : base() {
            }
        }

        class OrderReverseState : ShoppingState {

            public OrderReverseState()
                : base() {
            }
        }

        public class TakeoutState : ShoppingState {

            public TakeoutState()
                : base() {
            }
        }

        /// <summary>
        /// Derives from TakeoutState, so a TakeoutState test also matches it.
        /// </summary>
        public class TakeoutBoxState : TakeoutState {

            public TakeoutBoxState()
                : base() {
            }
        }

        public class BeforeEatState : ShoppingState {

            public BeforeEatState()
                : base() {
            }
        }

        /// <summary>
        /// Not a ShoppingState, so it lacks the can't-be-hit and can't-be-grabbed markers. EatState
        /// below has the same single marker but is private.
        /// </summary>
        public class FakeEatState : StateProvider.State, ICantRespondToOutsideInput {

            public FakeEatState()
                : base() {
            }
        }

        class EatState : StateProvider.State, ICantRespondToOutsideInput {

            public EatState()
                : base() {
            }
        }

        /// <summary>
        /// Same three protections as SaunaState: can't be hit, can't be grabbed and no outside
        /// input.
        /// </summary>
        public class EntranceState : StateProvider.State, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput {

            public EntranceState()
                : base(loopAnimation: false) {
            }
        }

        public class SaunaState : StateProvider.State, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput {

            public SaunaState()
                : base(false) {
            }
        }

        /// <summary>
        /// Carries the widest marker set here. On top of the entrance protections it hides the
        /// shadow, blocks special recovery, and makes AI both lose and not see the character.
        /// </summary>
        public class HidingState : StateProvider.State, IAmHiding, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput, ICastNoShadow, ICantRecoverSpecial, IWhenAiLoseTarget, IAmInvisibleToAi {

            public HidingState()
                : base(false) {
            }
        }

        /// <summary>
        /// Can't be hit or grabbed but still responds to input. RoboAttackEndState has the same
        /// markers and is private.
        /// </summary>
        public class RoboAttackState : StateProvider.State, ICantBeHit, ICantBeGrabbed {

            public RoboAttackState()
                : base() {
            }
        }

        private class RoboAttackEndState : StateProvider.State, ICantBeHit, ICantBeGrabbed {

            public RoboAttackEndState()
                : base() {
            }
        }

        /// <summary>
        /// Walks via Ambulator's walking state but can't be hit, hurt or grabbed. It is the only
        /// state here that implements ICantBeHurt and IAiCanChangeFacing.
        /// </summary>
        public class StoryWalkingState : Ambulator.WalkingState, ICantBeHit, ICantBeHurt, ICantBeGrabbed, IAiCanChangeFacing {

            public StoryWalkingState()
                : base() {
            }
        }

        /// <summary>
        /// Values are implicit, so order matters: LightWeapon is 0 and Hat is 6. Inserting an entry
        /// shifts every later value.
        /// </summary>
        private enum GrabPriorities : int {

            LightWeapon,
            DownedEnemy,
            HeavyWeapon,
            Milk,
            Snow,
            Rubble,
            Hat,
            /// <summary>
            /// Equals 7, the count of priorities above it.
            /// </summary>
            Last
        }

        /// <summary>
        /// Bit flags meant to be combined. Each named range has its own bit.
        /// </summary>
        [Flags]
        public enum GrabRangeFlags : int {

            Attachment = 1,
            Physics = 2,
            DownedHead = 4,
            DownedFeet = 8,
            /// <summary>
            /// Attachment | Physics = 1 | 2 = 3.
            /// </summary>
            Default = Attachment | Physics,
            /// <summary>
            /// 1 | 2 | 4 | 8 = 15, every range bit set.
            /// </summary>
            All = Attachment | Physics | DownedHead | DownedFeet
        }

        /// <summary>
        /// Adds the CanCancel flag to the attacking contract. AttackState implements it with a
        /// false default.
        /// </summary>
        public interface IAmACancellingAttack : IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            bool CanCancel { get; }
        }

        /// <summary>
        /// Grapple attacks add four release and defeat flags on top of the attacking contract.
        /// </summary>
        public interface IAmAGrappleAttack : IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            bool InterruptedByRelease { get; }
            bool ReleaseWhenDone { get; }
            bool ForceDamageOnAttackFrame { get; }
            bool InterruptedByVictimDefeat { get; }
        }

        public interface IAmASecondaryAttack : IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            bool ReverseAfterCompleting { get; }
        }

        public interface IAmASpecialAttack : IAmAttacking, StateProvider.IHaveSymbol, IDoDamage {

            byte Points { get; }
        }

        /// <summary>
        /// Fall phase of a split move. LandingSymbol must match the Symbol of the landing state to
        /// use.
        /// </summary>
        public interface IAmASplitMoveFall : IAmASplitMove {

            string LandingSymbol { get; }
        }

        /// <summary>
        /// Start phase. FallingSymbol must match the Symbol of the fall state, as HitWallState's
        /// HitWallFall does.
        /// </summary>
        public interface IAmASplitMoveStart : IAmASplitMove {

            string FallingSymbol { get; }
        }

        /// <summary>
        /// The common attack contract. Every attack interface above extends it along with
        /// IHaveSymbol and IDoDamage.
        /// </summary>
        public interface IAmAttacking : StateProvider.IHaveSymbol, IDoDamage {

            bool NoNudge { get; }
            int UnlockIndex { get; }
            bool AllowCancelling { get; }
            bool ApplyGravity { get; }
            bool AllowDownedHits { get; }
            bool InterruptedByGravity { get; }
        }

        /// <summary>
        /// FaceUpState answers true and FaceDownState false. The passive face-up and face-down
        /// states do not implement it.
        /// </summary>
        public interface IHaveHeadDirection {

            bool HeadOnLeft { get; }
        }

        /// <summary>
        /// Bit flags. Default is 1, UseRollingAnimation alone.
        /// </summary>
        [Flags]
        public enum ThrowFlags : int {

            UseRollingAnimation = 1,
            UseJavelinAnimation = 2,
            NoBounce = 4,
            ForceRolling = 8,
            UseFlyingPhysics = 16,
            Default = UseRollingAnimation,
            /// <summary>
            /// 128 is a single bit, separate from the low flags 1 to 16, so it combines with any of
            /// them. For example, Default | CallerSetsState is 129.
            /// </summary>
            CallerSetsState = 128
        }
    }
}
