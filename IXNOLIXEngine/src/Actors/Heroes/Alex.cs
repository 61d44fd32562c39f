/*
 * Alex is a playable hero: the class defines his moves and the game states that carry them out.
 * SetupMoveTable fills one static MoveTable that links each situation and button combination to a
 * nested state class. Each state class holds the move's data: damage, points, animation symbol,
 * unlock index and motion flags. The State_<Name>_<Event> handlers supply the per-state begin,
 * update, end, trigger and victim-search logic. A few instance fields carry values from one
 * handler to another: the once-per-airtime HurricaneKick allowance and the two MindMeeting
 * victims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Heroes
{
    /// <summary>
    /// The state classes are nested private types so their handlers can use Alex's own fields. Each
    /// State_X_Event method pairs by name with the nested class XState.
    /// </summary>
    public class Alex : Character, ICanBeCloned, IAmHeroAlly
    {
        #region Enums
        /// <summary>
        /// Unlock indices for Alex's moves. State classes return these values, cast to int, from
        /// UnlockIndex, and FlashTick passes one to IsMoveUnlocked.
        /// </summary>
        public enum Move
        {
            /// <summary>
            /// All seven of these members share the value -1, the same number the matching state
            /// classes such as CrossPunchState and FrontKickState return from UnlockIndex. Because
            /// they share one value, converting -1 back to Move cannot tell them apart.
            /// </summary>
            CrossPunch = -1,
            FrontKick = -1,
            RunningLegClothesline = -1,
            JumpUppercut = -1,
            JumpKick = -1,
            KneeSmash = -1,
            ElbowSmash = -1,

            /// <summary>
            /// Numbering restarts at 0 here and counts up from it: Uppercut 0, Roundhouse 1,
            /// through HammerKnifeSlam 13 and PistonPress 15, to DodgeBallSpike 23.
            /// </summary>
            Uppercut = 0,
            Roundhouse,
            CrescentKick,
            RunningKo,
            Kickback,
            JumpDivePunch,
            JumpKnee,
            ShoulderThrow,
            TrashThrow,
            HammerThrow,
            SpartanKick,
            GrapplePopKick,
            GrappleKickback,
            HammerKnifeSlam,
            GroundPound,
            PistonPress,
            MindMeeting,
            HeadbuttStunner,
            RisingKnee,
            BicycleKick,
            DynamiteHead,
            HurricaneKick,
            RhinoCharge,
            DodgeBallSpike
        }
        #endregion
        // Static variables
        #region Static Variables
        private static MoveTable moveTable;
        #endregion
        // Variables
        #region Variables
        private bool canHurricaneKick = true;
        /// <summary>
        /// These hold the two MindMeeting victims. BeginState stores them from moveVictimList so
        /// that Update can drive both on each tick, and EndState clears them back to null.
        /// </summary>
        private Character mindMeetingLeft;
        private Character mindMeetingRight;
        #endregion
        // Properties
        #region Properties
        public override CharacterType Type
        {
            // Returns the same character kind for canonical and clone instances alike; the clone
            // difference lives only in IsClone and the definition used.
            get { return CharacterType.Alex; }
        }
        #endregion
        // Static methods
        #region Static Methods
        public static Alex Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            // Construction is delegated to the factory; this method only picks canonical naming
            // and the alex definition from the current game state.
            return CharacterFactory.Character<Alex>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.alex);
        }

        /// <summary>
        /// Follows the same factory path as Create, but passes NamingType.None and the alexClone
        /// definition instead.
        /// </summary>
        public static Alex CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            // The interface cast is needed because IsClone is an explicit implementation and
            // cannot be reached through an Alex reference.
            Alex alex = CharacterFactory.Character<Alex>(updateContext, position, NamingType.None, controllerType, team, updateContext.GameState.definitions.alexClone);
            ((ICanBeCloned)alex).IsClone = true;
            // IsClone is set only after the factory returns, so any code run during construction
            // still sees its default of false.
            return alex;
        }
        #endregion
        // Constructors
        #region Constructors
        public Alex(AnimationSet animationSet) : base(animationSet) { }
        #endregion
        // Properties
        #region Properties
        bool ICanBeCloned.IsClone
        {
            // An auto-property that is reachable only through ICanBeCloned; CreateClone is the
            // only place in this class that sets it.
            get;
            set;
        }

        /// <summary>
        /// The charge time is 90, the same number passed to AddChargeMove for HeadbuttStunner in
        /// SetupMoveTable, so the two values are kept equal.
        /// </summary>
        protected override int ChargePunchTime
        {
            get { return 90; }
        }
        #endregion
        // Methods
        #region Methods
        public override bool CanTaunt(UpdateContext updateContext)
        {
            // Taunting is always allowed for Alex, whatever the update context holds.
            return true;
        }

        protected override void FlashTick(UpdateContext updateContext)
        {
            // The punch charge flash ticks only once HeadbuttStunner, the charged punch move, is
            // unlocked; until then FlashTick does nothing.
            if (IsMoveUnlocked((int)Move.HeadbuttStunner))
                FlashTickPunch(updateContext);
        }

        protected override void State_Landing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The base landing setup runs first, and the HurricaneKick allowance is restored
            // afterwards.
            base.State_Landing_BeginState(updateContext, previousState);
            // canHurricaneKick is cleared when a HurricaneKick begins and set again only here.
            // State_HurricaneKick_MoveCondition therefore refuses a second kick until this landing
            // handler has run.
            canHurricaneKick = true;
        }
        #endregion
        #region Move Table
        public override MoveTable GetMoveTable()
        {
            // Every Alex instance, clone or not, returns the same static table, which is filled by
            // SetupMoveTable.
            return moveTable;
        }

        /// <summary>
        /// Each Add call pairs move flags (grapple side, grounded, airborne, running) and a button
        /// or Combine of buttons with a state class. A sequencer adds a root move for its flags,
        /// and each chained Sequence call adds a follow-up entered from the move before it.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            // The builder's out parameter assigns the static moveTable at construction, so every
            // later Add and Sequence call fills the same object this method returns and
            // GetMoveTable hands out.
            MoveTableBuilder<Alex> builder = new MoveTableBuilder<Alex>(out moveTable);
            // Moves common to characters are registered first, before Alex's own entries.
            MoveTableAddStandardMoves(builder);
            // Grappled
            builder.Add<KneeSmashState>(MoveFlags.GrappleFront, PlayerButton.Kick);
            // In a front grapple, Punch alone gives ElbowSmash. With Right or Left added, Kick
            // chooses between SpartanKickFromFront and GrappleKickback, and Grab chooses between
            // the forward and backward shoulder throws.
            builder.Add<ElbowSmashState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            builder.Add<SpartanKickFromFrontState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Kick));
            builder.Add<GrappleKickbackState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Kick));
            builder.Add<ShoulderThrowForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Grab));
            builder.Add<ShoulderThrowBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Grab));
            builder.Add<HammerThrowState>(MoveFlags.GrappleFront, Combine(PlayerButton.Down, PlayerButton.Grab));
            // From behind, only two moves are registered: Punch gives HammerKnifeSlam and Kick
            // gives the behind variant of SpartanKick.
            builder.Add<HammerKnifeSlamState>(MoveFlags.GrappleBack, PlayerButton.Punch);
            builder.Add<SpartanKickFromBehindState>(MoveFlags.GrappleBack, PlayerButton.Kick);
            // GrappleBoth lets Up plus Kick start GrapplePopKick from either grab side.
            builder.Add<GrapplePopKickState>(MoveFlags.GrappleBoth, Combine(PlayerButton.Up, PlayerButton.Kick));
            // General
            builder.Add<RisingKneeState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, Combine(PlayerButton.Special, PlayerButton.Kick), fromState: typeof(LandingState));
            // RisingKnee is registered twice with the same input. The first entry starts from
            // LandingState; this second one starts from RisingKnee's own landing state and adds
            // AiRepeatAction, so the knee can follow itself.
            builder.Add<RisingKneeState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running | MoveFlags.AiRepeatAction, Combine(PlayerButton.Special, PlayerButton.Kick), fromState: typeof(RisingKneeLandState));
            // TrashThrow and HammerThrow share Down plus Grab on the ground, both hinted to need a
            // downed character. Their MoveFindVictims handlers decide whom each takes: a downed
            // head for TrashThrow, and a held character or a downed character's feet for
            // HammerThrow.
            builder.Add<TrashThrowState>(MoveFlags.Grounded | MoveFlags.HintRequireDownedCharacter, Combine(PlayerButton.Down, PlayerButton.Grab));
            builder.Add<HammerThrowState>(MoveFlags.Grounded | MoveFlags.HintRequireDownedCharacter, Combine(PlayerButton.Down, PlayerButton.Grab));
            // Grab alone on the ground starts MindMeeting, which only proceeds when its victim
            // search finds two characters.
            builder.Add<MindMeetingState>(MoveFlags.Grounded, PlayerButton.Grab);
            // This sequencer holds the grounded roots; the local variable is reused for the
            // airborne sequencer further down.
            MoveSequencer<Alex> moveSequencer = builder.CreateSequencer(MoveFlags.Grounded);
            // Roots that need two buttons are registered before the single-button combo chains.
            moveSequencer.Sequence<KickbackState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            moveSequencer.Sequence<BicycleKickState>(Combine(PlayerButton.Up, PlayerButton.Special));
            moveSequencer.Sequence<PistonPressState>(Combine(PlayerButton.Grab, PlayerButton.Punch));
            // Trace: Kick, Punch, Punch, Punch, Kick runs FrontKick, CrossPunch, CrossPunch,
            // Uppercut, Roundhouse. The next line starts with the same two steps and then takes
            // Kick into CrescentKick.
            moveSequencer.Sequence<FrontKickState>(PlayerButton.Kick).Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<UppercutState>(PlayerButton.Punch).Sequence<RoundhouseState>(PlayerButton.Kick);
            moveSequencer.Sequence<FrontKickState>(PlayerButton.Kick).Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<CrescentKickState>(PlayerButton.Kick).Sequence<RoundhouseState>(PlayerButton.Kick);
            // This third branch after FrontKick and CrossPunch also maps Punch, here to RunningKo,
            // while the first branch maps Punch at that step to CrossPunch.
            moveSequencer.Sequence<FrontKickState>(PlayerButton.Kick).Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<RunningKoState>(PlayerButton.Punch);
            moveSequencer.Sequence<FrontKickState>(PlayerButton.Kick).Sequence<CrescentKickState>(PlayerButton.Kick).Sequence<RoundhouseState>(PlayerButton.Kick);
            // The longest chain starts from Punch: Punch, Kick, Punch, Kick, Punch, Kick gives
            // CrossPunch, FrontKick, CrossPunch, CrescentKick, Uppercut, Roundhouse.
            moveSequencer.Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<FrontKickState>(PlayerButton.Kick).Sequence<CrossPunchState>(PlayerButton.Punch).Sequence<CrescentKickState>(PlayerButton.Kick).Sequence<UppercutState>(PlayerButton.Punch).Sequence<RoundhouseState>(PlayerButton.Kick);
            // Special alone on the ground starts RhinoCharge.
            moveSequencer.Sequence<RhinoChargeState>(PlayerButton.Special);
            // The ground pound entry comes from a shared helper and is added after the grounded
            // chains.
            MoveTableAddGroundPound(builder);
            // While running, Punch gives RunningKo, and a Kick pressed during it continues into
            // RunningLegClothesline.
            builder.CreateSequencer(MoveFlags.Running).Sequence<RunningKoState>(PlayerButton.Punch).Sequence<RunningLegClotheslineState>(PlayerButton.Kick);
            moveSequencer = builder.CreateSequencer(MoveFlags.Airborne);
            // Down plus Kick or Down plus Punch give the downward air attacks. JumpDivePunch is
            // also gated by its height MoveCondition.
            moveSequencer.Sequence<JumpKneeState>(Combine(PlayerButton.Down, PlayerButton.Kick));
            moveSequencer.Sequence<JumpDivePunchState>(Combine(PlayerButton.Down, PlayerButton.Punch));
            // Punch plus Kick in the air gives HurricaneKick, gated by canHurricaneKick so it
            // works once per landing.
            moveSequencer.Sequence<HurricaneKickState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            moveSequencer.Sequence<DynamiteHeadState>(PlayerButton.Special);
            moveSequencer.Sequence<DodgeBallSpikeState>(Combine(PlayerButton.Punch, PlayerButton.Special));
            // Air chains: Punch, Punch gives JumpUppercut then JumpDivePunch, and Kick, Punch
            // gives JumpKick then JumpUppercut.
            moveSequencer.Sequence<JumpUppercutState>(PlayerButton.Punch).Sequence<JumpDivePunchState>(PlayerButton.Punch);
            moveSequencer.Sequence<JumpKickState>(PlayerButton.Kick).Sequence<JumpUppercutState>(PlayerButton.Punch);
            // Charged moves
            builder.AddChargeMove<HeadbuttStunnerState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
            // HeadbuttStunner's charge move, registered just above with a charge of 90 to match
            // ChargePunchTime, is the last entry before the finished table is returned.
            return moveTable;
        }
        #endregion
        #region Attacking States
        /// <summary>
        /// Like most basic attacks here, this only overrides BaseDamage, Symbol and UnlockIndex.
        /// Its -1 index matches the CrossPunch enum member.
        /// </summary>
        private class CrossPunchState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.CrossPunch; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }
        }

        void State_CrossPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // ResetAnimation is used rather than SetAnimation, so a CrossPunch that follows
            // another CrossPunch in a chain replays its animation instead of continuing the
            // running one.
            ResetAnimation(updateContext, Symbols.CrossPunch);
        }

        private class UppercutState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.AlexUppercut; }
            }

            public override int UnlockIndex
            {
                // This is (int)Move.Uppercut, which is 0.
                get { return (int)Move.Uppercut; }
            }
        }

        void State_Uppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // This uses Alex's own uppercut symbol, the same one the Symbol property returns.
            ResetAnimation(updateContext, Symbols.AlexUppercut);
        }

        private class FrontKickState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.FrontKick; }
            }

            public override int UnlockIndex
            {
                // FrontKick has index -1, like its enum member, and starts three of the grounded
                // chains.
                get { return -1; }
            }
        }

        void State_FrontKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.FrontKick);
        }

        private class RoundhouseState : AttackState
        {
            public override byte BaseDamage
            {
                // Roundhouse ends every grounded chain and deals 5 base damage, against 2 for the
                // steps that lead to it.
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.Roundhouse; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Roundhouse; }
            }
        }

        void State_Roundhouse_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Roundhouse);
        }

        private class CrescentKickState : AttackState
        {
            public override byte BaseDamage
            {
                // CrescentKick appears mid-chain in three grounded branches, each time followed by
                // Roundhouse or Uppercut.
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.CrescentKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.CrescentKick; }
            }
        }

        void State_CrescentKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The begin handler only restarts this state's animation; damage and timing come from
            // the AttackState data above.
            ResetAnimation(updateContext, Symbols.CrescentKick);
        }
        #endregion
        // Running attack states
        #region Running Attack States
        private class RunningKoState : RunningAttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.RunningKo; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.RunningKo; }
            }

            /// <summary>
            /// RunningKo overrides SlideStop to false. It is also the only running attack in this
            /// class that sets InterruptedByGravity to true.
            /// </summary>
            public override bool SlideStop
            {
                get { return false; }
            }

            public override bool InterruptedByGravity
            {
                // InterruptedByGravity is true only for RunningKo; RunningLegClothesline and
                // RhinoCharge leave it unset.
                get { return true; }
            }
        }

        private class RunningLegClotheslineState : RunningAttackState
        {
            /// <summary>
            /// This is the Kick follow-up to RunningKo in the running sequencer, with 2 base
            /// damage.
            /// </summary>
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.RunningLegClothesline; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Hits are tested from the current frame's triggers on every tick. When the animation
        /// finishes, the next state depends on footing: airborne leads to the fall state and
        /// grounded goes straight to the land state.
        /// </summary>
        private void State_RunningLegClothesline_Update(UpdateContext updateContext)
        {
            // TryHitSomething runs before the Done check, so the last frame can still land a hit.
            TryHitSomething(updateContext, CurrentFrame.triggers);
            if (currentAnimation.Done)
            {
                if (OnGround == false)
                    SetState<RunningLegClotheslineFallState>(updateContext);
                else
                    SetState<RunningLegClotheslineLandState>(updateContext);
            }
        }

        /// <summary>
        /// Carries no data of its own. It exists as a separate state so its own begin and update
        /// handlers run while the character drops.
        /// </summary>
        private class RunningLegClotheslineFallState : State, ICantRespondToOutsideInput {}

        private void State_RunningLegClotheslineFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // SetAnimation with a TagSet is used here, instead of the ResetAnimation helper used
            // by the attack states.
            SetAnimation(new TagSet(Symbols.RunningLegClotheslineFall), updateContext);
            // Vertical velocity is cleared and didUserJump is set, the same pair JumpDivePunchFall
            // uses before falling; didUserJump also picks the fall argument in JumpKnee's update.
            velocityY.Reset();
            didUserJump = true;
        }

        private void State_RunningLegClotheslineFall_Update(UpdateContext updateContext)
        {
            // Ground contact is checked before the fall step, and the fall step still runs on the
            // tick the state changes.
            if (OnGround)
                SetState<RunningLegClotheslineLandState>(updateContext);
            MoveTryFallToGround(updateContext);
        }

        /// <summary>
        /// A LandingState subclass that only changes the animation shown on landing.
        /// </summary>
        private class RunningLegClotheslineLandState : LandingState {}

        private void State_RunningLegClotheslineLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.RunningLegClotheslineLand), updateContext);
        }

        private void State_RunningLegClotheslineLand_Update(UpdateContext updateContext)
        {
            // Until the landing animation finishes, the character keeps settling toward the
            // ground; afterwards it hands over to a general state or a jump.
            if (currentAnimation.Done)
                ReplaceWithGeneralStateOrJump(updateContext);
            else
                MoveTryFallToGround(updateContext);
        }
        #endregion
        // Secondary states
        #region Secondary Attack States
        private class KickbackState : SecondaryAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            /// <summary>
            /// Kickback gives 7 points, more than the plain attacks, which do not override Points.
            /// </summary>
            public override byte Points
            {
                get { return 7; }
            }

            public override string Symbol
            {
                get { return Symbols.Kickback; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Kickback; }
            }

            /// <summary>
            /// Kickback does not reverse after completing; GrappleKickbackState declares the same
            /// false value.
            /// </summary>
            public override bool ReverseAfterCompleting
            {
                get { return false; }
            }
        }
        #endregion
        // Air attack states
        #region Air Attack States
        private class JumpDivePunchState : AirAttackState
        {
            public override byte BaseDamage
            {
                // The dive punch is entered from Down plus Punch, or as the follow-up to
                // JumpUppercut, and only above the height that State_JumpDivePunch_MoveCondition
                // checks.
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpDivePunch; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.JumpDivePunch; }
            }
        }

        private class JumpUppercutState : AirAttackState
        {
            public override byte BaseDamage
            {
                // JumpUppercut deals 5 base damage, against 2 for the other basic air attacks.
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpUppercut; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }
        }

        private class JumpKickState : AirAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpKick; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }
        }

        private class JumpKneeState : AirAttackState
        {
            /// <summary>
            /// Horizontal motion is turned off, so the knee drops without drifting sideways;
            /// State_JumpKnee_Update handles the vertical fall itself.
            /// </summary>
            public override bool ApplyHorizontalMotion
            {
                get { return false; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpKnee; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.JumpKnee; }
            }
        }

        /// <summary>
        /// Allows the dive punch only when Alex is more than 20 above the ground beneath him.
        /// </summary>
        private bool State_JumpDivePunch_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
        {
            // The height above the floor is position.Y minus the ground height at the current X
            // and Z. For example, Y 50 over ground 25 gives 25, which passes, while Y 40 over the
            // same ground gives 15 and the move is refused.
            int distanceFromGround = position.Y - updateContext.physics.GetGroundHeightAt(position.X, position.Z, position.Y, position.Y + 1, this);
            return distanceFromGround > 20;
        }

        private void State_JumpDivePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpDivePunch);
        }

        /// <summary>
        /// The dive punch hits during its animation. When the animation ends in the air it
        /// continues into the dive; if Alex is already on the ground, it goes straight to
        /// LandingState.
        /// </summary>
        private void State_JumpDivePunch_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext, CurrentFrame.triggers);
            if (currentAnimation.Done)
            {
                if (OnGround == false)
                    SetState<JumpDivePunchDiveState>(updateContext);
                else
                    SetState<LandingState>(updateContext);
            }
        }

        /// <summary>
        /// The dive keeps the JumpDivePunch unlock index and, as an AttackState, keeps hitting
        /// until ground is reached. IIgnoreMoveList is implemented here as well.
        /// </summary>
        private class JumpDivePunchDiveState : AttackState, IIgnoreMoveList
        {
            public override string Symbol
            {
                get { return Symbols.JumpDivePunchDive; }
            }
            public override int UnlockIndex
            {
                get { return (int)Move.JumpDivePunch; }
            }
        }

        /// <summary>
        /// Carries no data of its own; it is a separate state only so the fall handlers below run.
        /// </summary>
        private class JumpDivePunchFallState : State {}

        private void State_JumpDivePunchDive_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.JumpDivePunchDive), updateContext);
        }

        private void State_JumpDivePunchDive_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext, CurrentFrame.triggers);
            // Touching the ground switches to the fall state, but the hit check above has already
            // run on that tick, and the fall step still runs after the switch.
            if (OnGround)
                SetState<JumpDivePunchFallState>(updateContext);
            MoveTryFallToGround(updateContext);
        }

        private void State_JumpDivePunchFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.JumpDivePunchFall), updateContext);
            // Clears vertical velocity and sets didUserJump before falling, matching
            // RunningLegClotheslineFall.
            velocityY.Reset();
            didUserJump = true;
        }

        private void State_JumpDivePunchFall_Update(UpdateContext updateContext)
        {
            // Landing waits on MoveTryFallToGround: LandingState is entered on the tick that call
            // returns true.
            if (MoveTryFallToGround(updateContext))
                SetState<LandingState>(updateContext);
        }

        private void State_JumpUppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpUppercut);
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }

        private void State_JumpKnee_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKnee);
        }

        private void State_JumpKnee_Update(UpdateContext updateContext)
        {
            // The knee uses TryHitSomethingInAir rather than the trigger-based TryHitSomething
            // used by the other air attacks' handlers in this class.
            TryHitSomethingInAir(updateContext);
            // Ground ends the knee at once. Otherwise falling waits until the animation is past
            // frame 1, so frames 0 and 1 hold position, and the fall argument depends on whether
            // didUserJump is set.
            if (OnGround)
                SetState<LandingState>(updateContext);
            else if (this.currentAnimation.frame > 1)
                MoveTryFallToGround(updateContext, didUserJump ? -46 : -40);
        }
        #endregion
        // Grapple states
        #region Grapple States
        private class KneeSmashState : GrappleAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.KneeSmash; }
            }

            public override int UnlockIndex
            {
                // KneeSmash leaves ReleaseWhenDone at its base value, while ElbowSmash below sets
                // it to true.
                get { return -1; }
            }
        }

        private class ElbowSmashState : GrappleAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.ElbowSmash; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }

            /// <summary>
            /// ElbowSmash ends the grapple when it finishes, so Punch in a front grab is a
            /// finisher.
            /// </summary>
            public override bool ReleaseWhenDone
            {
                get { return true; }
            }
        }

        void State_KneeSmash_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // ExecuteGrapple's type argument picks the state the victim enters, and the TagSet
            // picks Alex's animation.
            ExecuteGrapple<KneeSmashVictimState>(updateContext, new TagSet(Symbols.KneeSmash));
        }

        void State_ElbowSmash_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<ElbowSmashVictimState>(updateContext, new TagSet(Symbols.ElbowSmash));
        }

        protected class ShoulderThrowForwardsState : GrappleAttackState, IAmAThrowingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
        {
            /// <summary>
            /// The forward and backward throws share the same data, symbol and
            /// ShoulderThrowVictimState; only their facing handling differs.
            /// </summary>
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.ShoulderThrow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.ShoulderThrow; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            public override bool InterruptedByVictimDefeat
            {
                // Both shoulder throws override InterruptedByVictimDefeat to false.
                get { return false; }
            }
        }

        protected class ShoulderThrowBackwardsState : GrappleAttackState, IAmAThrowingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.ShoulderThrow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.ShoulderThrow; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }
        }

        /// <summary>
        /// The backward throw plays in Alex's current facing, and only EndState turns him around.
        /// </summary>
        void State_ShoulderThrowBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<ShoulderThrowVictimState>(updateContext, new TagSet(Symbols.ShoulderThrow));
        }

        void State_ShoulderThrowBackwards_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Trace, starting facing right: the backward throw plays facing right and ends facing
            // left, while the forward throw turns him left at begin and back to right at end.
            facingLeft = !facingLeft;
        }

        void State_ShoulderThrowForwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Turning before ExecuteGrapple sets the shared throw animation and victim state up in
            // the reversed facing; EndState turns him back, so a forward throw leaves his facing
            // unchanged.
            facingLeft = !facingLeft;
            ExecuteGrapple<ShoulderThrowVictimState>(updateContext, new TagSet(Symbols.ShoulderThrow));
        }

        void State_ShoulderThrowForwards_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            facingLeft = !facingLeft;
        }

        protected class TrashThrowState : GrappleAttackState, IAmAThrowingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.TrashThrow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.TrashThrow; }
            }

            public override bool ReleaseWhenDone
            {
                // TrashThrow sets ReleaseWhenDone to false, unlike the other throws, which set it
                // to true.
                get { return false; }
            }

            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }
        }

        void State_TrashThrow_MoveFindVictims(State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            // The search asks for a downed character in head range; at most one victim is added.
            Character character = FindGrabCharacter(updateContext, Symbols.HammerThrow, null, true, true, GrabRangeFlags.DownedHead);
            if (character != null)
                moveVictimList.Add(character);
        }

        void State_TrashThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // moveVictimList[0] is read without a count check, so this relies on MoveFindVictims
            // having added a victim before the move starts.
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
            ExecuteGrapple<TrashThrowVictimState>(updateContext, new TagSet(Symbols.TrashThrow));
        }

        void State_TrashThrow_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // The shared GrappleAttack end handler is called here explicitly.
            State_GrappleAttack_EndState(updateContext, nextState);
        }

        private class HammerThrowState : GrappleAttackState, IAmAThrowingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.HammerThrow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.HammerThrow; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }
        }

        void State_HammerThrow_MoveFindVictims(State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            // A character that is already held is reused as the victim, so HammerThrow works from
            // a front grab as well as on a downed foe.
            if (HeldActor is Character)
                moveVictimList.Add(HeldActor);
            else
            {
                // With nothing held, the search looks for a downed character in feet range
                // instead.
                Character character = FindGrabCharacter(updateContext, Symbols.TrashThrow, null, true, true, GrabRangeFlags.DownedFeet);
                if (character != null)
                    moveVictimList.Add(character);
            }
        }

        void State_HammerThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // AcquireHoldOn runs before ExecuteGrapple so the grapple starts with the victim
            // already held, whether that victim came from the existing hold or from the search.
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
            ExecuteGrapple<HammerThrowVictimState>(updateContext, new TagSet(Symbols.HammerThrow));
        }

        private class SpartanKickState : GrappleAttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.SpartanKick; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            /// <summary>
            /// The spartan kicks force damage on the attack frame and release when done; the front
            /// and behind variants share this data.
            /// </summary>
            public override bool ForceDamageOnAttackFrame
            {
                get { return true; }
            }
        }

        /// <summary>
        /// These two empty subclasses give the front and behind versions separate table entries and
        /// separate trigger handlers while sharing the SpartanKickState data.
        /// </summary>
        private class SpartanKickFromFrontState : SpartanKickState {}

        private class SpartanKickFromBehindState : SpartanKickState {}

        void State_SpartanKickFromBehind_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // All work happens on the ThrowRelease trigger; frames without that trigger do nothing
            // here.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character victim = HeldActor as Character;
                if (victim == null)
                {
                    // If no Character is held at the release, Alex falls back to a general state
                    // and the victim is left alone.
                    ReplaceWithGeneralStateOrJump(updateContext);
                    return;
                }
                // Before BlownBackState starts, the victim is turned around and marked as hit from
                // behind.
                victim.facingLeft = !victim.facingLeft;
                victim.pendingHitBehind = true;
                victim.SetState<BlownBackState>(updateContext);
            }
        }

        void State_SpartanKickFromFront_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                if (HeldActor == null)
                {
                    ReplaceWithGeneralStateOrJump(updateContext);
                    return;
                }
                // The front variant sends the held actor straight into BlownBackState without
                // requiring it to be a Character or changing its facing.
                HeldActor.SetState<BlownBackState>(updateContext);
            }
        }

        private class GrapplePopKickState : GrappleAttackState
        {

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.GrapplePopKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.GrapplePopKick; }
            }

            public override bool ReleaseWhenDone
            {
                // GrapplePopKick releases when done and is reachable from either grab side through
                // GrappleBoth.
                get { return true; }
            }
        }

        void State_GrapplePopKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<GrapplePopKickVictimState>(updateContext, new TagSet(Symbols.GrapplePopKick));
        }

        private class GrappleKickbackState : GrappleAttackState, IAmASecondaryAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.GrappleKickback; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }

            /// <summary>
            /// This is a plain property, not an override; its value matches KickbackState's
            /// ReverseAfterCompleting.
            /// </summary>
            public bool ReverseAfterCompleting
            {
                get { return false; }
            }
        }

        void State_GrappleKickback_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<GrappleKickbackVictimState>(updateContext, new TagSet(Symbols.GrappleKickback));
        }

        void State_GrappleKickback_Update(UpdateContext updateContext)
        {
            // On every tick, the kick continues only while a Character is held; without one, Alex
            // leaves for a general state before any hit check.
            Character victim = HeldActor as Character;
            if (victim == null)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }

            TryHitSomething(updateContext, CurrentFrame.triggers);

            // When the kick finishes, both return to the passive grab pair, so Alex keeps holding
            // the victim instead of releasing.
            if (currentAnimation.Done)
            {
                victim.SetState<PassiveGrabbedState>(updateContext);
                SetState<PassiveGrabCharacterState>(updateContext);
            }
        }

        private class HammerKnifeSlamState : GrappleAttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.HammerKnifeSlam; }
            }

            public override int UnlockIndex
            {
                // The literal 13 equals (int)Move.HammerKnifeSlam when counted from Uppercut at 0.
                get { return 13; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            /// <summary>
            /// HammerKnifeSlam turns gravity on during the grapple.
            /// </summary>
            public override bool ApplyGravity
            {
                get { return true; }
            }
        }

        void State_HammerKnifeSlam_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<HammerKnifeSlamVictimState>(updateContext, new TagSet(Symbols.HammerKnifeSlam));
        }

        void State_HammerKnifeSlam_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // The hold is released at the ThrowRelease trigger, not only when the state ends; a
            // null or non-Character hold is skipped.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character victim = HeldActor as Character;
                if (victim != null)
                    ReleaseHoldOn(updateContext, victim);
            }
        }

        private class PistonPressState : GrappleAttackState
        {
            public override byte Points
            {
                // PistonPress gives 15 points and 5 base damage.
                get { return 15; }
            }

            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.PistonPress; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.PistonPress; }
            }
        }

        bool State_PistonPress_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
        {
            Position goal;
            // The move is allowed only where TestSnapToWall succeeds 15 times DirectionX away; the
            // goal found here is discarded.
            return TestSnapToWall(updateContext, 15*DirectionX, out goal);
        }

        void State_PistonPress_MoveFindVictims(State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            // The search uses the PistonPress symbol, no side symbol, both flags false and the
            // default grab range.
            Character character = FindGrabCharacter(updateContext, Symbols.PistonPress, null, false, false, GrabRangeFlags.Default);
            if (character != null)
                moveVictimList.Add(character);
        }

        void State_PistonPress_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // AcquireHoldOn reads moveVictimList[0] without a count check, relying on the victim
            // search having found someone.
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
            // The wall test is repeated, this time writing the snapped result straight into
            // position, so Alex is moved to the wall before the grapple animation starts.
            TestSnapToWall(updateContext, 15*DirectionX, out position);
            ExecuteGrapple<PistonPressVictimState>(updateContext, new TagSet(Symbols.PistonPress));
        }

        private class MindMeetingState : GrappleAttackState
        {
            public override byte Points
            {
                get { return 7; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.MindMeeting; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.MindMeeting; }
            }

            /// <summary>
            /// MindMeeting overrides InterruptedByVictimDefeat to false.
            /// </summary>
            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }
        }

        void State_MindMeeting_MoveFindVictims(State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            // The side symbols swap with facing: facing right, leftSymbol is Left and rightSymbol
            // is Right; facing left, they are reversed.
            string leftSymbol = (facingLeft ? Symbols.Right : Symbols.Left), rightSymbol = (facingLeft ? Symbols.Left : Symbols.Right);
            Character characterLeft = FindGrabCharacter(updateContext, Symbols.MindMeeting, leftSymbol, false, false);
            // The second search runs only when the first one succeeds, and the victims are added
            // only as a pair, so the list ends with either zero or two entries.
            if (characterLeft != null)
            {
                Character characterRight = FindGrabCharacter(updateContext, Symbols.MindMeeting, rightSymbol, false, false);
                if (characterRight != null)
                {
                    moveVictimList.Add(characterLeft);
                    moveVictimList.Add(characterRight);
                }
            }
        }

        void State_MindMeeting_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The casts rely on the pair added by MoveFindVictims, in order: index 0 is the left
            // victim and index 1 the right.
            mindMeetingLeft = (Character)updateContext.moveVictimList[0];
            mindMeetingRight = (Character)updateContext.moveVictimList[1];
            // Damage is computed once and given to both victims as pending hit damage before they
            // enter the victim state.
            short damage = GetDamage(updateContext);
            ResetAnimation(new TagSet(Symbols.MindMeeting), updateContext);
            mindMeetingLeft.pendingHitDamage = damage;
            mindMeetingRight.pendingHitDamage = damage;
            // Whichever way Alex faces, this expression is false (true gives !true, and false
            // gives false), and the next line is true. The left victim therefore ends with
            // facingLeft false and the right victim with true.
            mindMeetingLeft.facingLeft = (facingLeft ? !facingLeft : facingLeft);
            mindMeetingRight.facingLeft = !(facingLeft ? !facingLeft : facingLeft);
            // Both victims enter MindMeetingVictimState only after their damage and facing are
            // set.
            mindMeetingLeft.SetState<MindMeetingVictimState>(updateContext);
            mindMeetingRight.SetState<MindMeetingVictimState>(updateContext);
        }

        void State_MindMeeting_Update(UpdateContext updateContext)
        {
            // The cast holds because this handler runs only while MindMeetingState, a
            // GrappleAttackState, is current. Each tick both stored victims are ticked with that
            // one state.
            GrappleAttackState state = (GrappleAttackState)CurrentState;
            GrappleAttackTick(updateContext, state, mindMeetingLeft);
            GrappleAttackTick(updateContext, state, mindMeetingRight);
        }

        void State_MindMeeting_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Attack bookkeeping is reset and both victim references are dropped, so the next
            // MindMeeting starts from fresh fields.
            ResetAttackState();
            mindMeetingLeft = null;
            mindMeetingRight = null;
        }
        #endregion
        // Special Attack States
        #region Other States
        private class HeadbuttStunnerState : SpecialAttackState
        {
            public override byte Points
            {
                // HeadbuttStunner is registered as a charge move, and FlashTick starts showing the
                // punch flash once it is unlocked.
                get { return 7; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.HeadbuttStunner; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.HeadbuttStunner; }
            }

            /// <summary>
            /// HeadbuttStunner overrides CanCancel to true.
            /// </summary>
            public override bool CanCancel
            {
                get { return true; }
            }
        }

        void State_HeadbuttStunner_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.HeadbuttStunner);
        }

        void State_HeadbuttStunner_Update(UpdateContext updateContext)
        {
            // lastPunchButtonTime is set to -1 on every tick of the headbutt, discarding any punch
            // timing recorded before or during it.
            lastPunchButtonTime = -1;
            // Hits are tested only while the animation runs; on the tick it finishes, control goes
            // to a general state with no hit check.
            if (currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
            else
                TryHitSomething(updateContext, CurrentFrame.triggers);
        }

        /// <summary>
        /// RisingKnee is split into a rise, a fall and a land state, linked through FallingSymbol
        /// and LandingSymbol. Gravity is off for the rise and on for the fall.
        /// </summary>
        private class RisingKneeState : SplitSpecialAttackState, IProtoAttack
        {
            public override byte Points
            {
                get { return 15; }
            }

            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override int UnlockIndex
            {
                // Only the rise part returns -1. Its fall and land parts return
                // (int)Move.RisingKnee, which is 18.
                get { return -1; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override string Symbol
            {
                get { return Symbols.RisingKnee; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.RisingKneeFall; }
            }
        }

        private class RisingKneeFallState : SplitSpecialAttackFallState, IProtoAttack
        {
            public override string Symbol
            {
                get { return Symbols.RisingKneeFall; }
            }
            public override int UnlockIndex
            {
                get { return (int)Move.RisingKnee; }
            }
            /// <summary>
            /// The landing symbol names RisingKneeLandState's animation, the state the second
            /// RisingKnee table entry can start from.
            /// </summary>
            public override string LandingSymbol
            {
                get { return Symbols.RisingKneeLand; }
            }
            public override bool ApplyGravity
            {
                get { return true; }
            }
        }

        private class RisingKneeLandState : SplitSpecialAttackLandState, IProtoAttack
        {
            public override string Symbol
            {
                get { return Symbols.RisingKneeLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.RisingKnee; }
            }
        }

        bool State_RisingKnee_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
        {
            // This parses as (CurrentState is IAmBeingKnockedDown) == false, so RisingKnee is
            // refused while the current state is a knockdown.
            return CurrentState is IAmBeingKnockedDown == false;
        }

        private class BicycleKickState : SplitSpecialAttackState
        {
            public override byte Points
            {
                get { return 7; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BicycleKick; }
            }

            public override string Symbol
            {
                get { return Symbols.BicycleKick; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.BicycleKickFall; }
            }

            /// <summary>
            /// BicycleKick can be cancelled, and like RisingKnee it rises without gravity before
            /// its fall part turns gravity back on.
            /// </summary>
            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }
        }

        private class BicycleKickFallState : SplitSpecialAttackFallState
        {
            public override string Symbol
            {
                get { return Symbols.BicycleKickFall; }
            }
            public override int UnlockIndex
            {
                get { return (int)Move.BicycleKick; }
            }
            public override string LandingSymbol
            {
                get { return Symbols.BicycleKickLand; }
            }
            /// <summary>
            /// Gravity is turned on for the fall part, after the rise part had it off.
            /// </summary>
            public override bool ApplyGravity
            {
                get { return true; }
            }
        }

        private class BicycleKickLandState : SplitSpecialAttackLandState
        {
            public override string Symbol
            {
                get { return Symbols.BicycleKickLand; }
            }

            public override int UnlockIndex
            {
                // All three BicycleKick parts report (int)Move.BicycleKick, which is 19.
                get { return (int)Move.BicycleKick; }
            }
        }

        private class DynamiteHeadState : SplitSpecialAttackState
        {
            public override byte Points
            {
                get { return 15; }
            }

            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.DynamiteHead; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.DynamiteHead; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.DynamiteHeadFall; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            /// <summary>
            /// AllowDownedHits is true in all three DynamiteHead parts, so downed characters can be
            /// hit during the rise, fall and landing.
            /// </summary>
            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        private class DynamiteHeadFallState : SplitSpecialAttackFallState
        {
            /// <summary>
            /// The fall and land parts repeat the 5 base damage, unlike the BicycleKick and
            /// RisingKnee fall and land parts, which do not override BaseDamage.
            /// </summary>
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.DynamiteHeadFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.DynamiteHead; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.DynamiteHeadLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        private class DynamiteHeadLandState : SplitSpecialAttackLandState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.DynamiteHeadLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.DynamiteHead; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        private class HurricaneKickState : SpecialAirAttackState
        {
            public override byte Points
            {
                get { return 7; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.HurricaneKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.HurricaneKick; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            /// <summary>
            /// Gravity and horizontal motion are both off, so the kick hangs in place; BeginState
            /// also clears vertical velocity.
            /// </summary>
            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool ApplyHorizontalMotion
            {
                get { return false; }
            }
        }

        bool State_HurricaneKick_MoveCondition(State state, UpdateContext updateContext, bool moveSelection)
        {
            // Returns false from the moment a HurricaneKick begins until a landing handler runs.
            return canHurricaneKick;
        }

        void State_HurricaneKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.HurricaneKick);
            // walkFrameCounter serves here as a repeat count: 2 allows two restarts, so the kick
            // animation can play three times in all.
            walkFrameCounter = 2;
            canHurricaneKick = false;
            // Clearing vertical velocity stops any jump motion, so with gravity off Alex stays at
            // his current height.
            velocityY.Reset();
        }

        void State_HurricaneKick_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext, CurrentFrame.triggers);

            // Trace: when the first run ends, the counter goes from 2 to 1 and the animation
            // restarts. When the second ends, it goes to 0 and restarts again. When the third
            // ends, only the check below fires and the state ends.
            if (currentAnimation.Done && walkFrameCounter > 0)
            {
                walkFrameCounter--;
                ResetAnimation(new TagSet(Symbols.HurricaneKick), updateContext);
            }

            if (currentAnimation.Done)
                ReplaceWithGeneralStateOrJump(updateContext);
        }

        private class RhinoChargeState : SpecialRunningAttackState
        {
            public override byte Points
            {
                // RhinoCharge gives 31 points and 10 base damage, and both CanCancel and SlideStop
                // are overridden.
                get { return 31; }
            }

            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return Symbols.RhinoCharge; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.RhinoCharge; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }
        }

        public class DodgeBallSpikeState : SpecialAirAttackState
        {
            public override byte Points
            {
                // 255 is the largest value a byte can hold, and 20 is the highest BaseDamage in
                // this class.
                get { return 255; }
            }

            public override byte BaseDamage
            {
                get { return 20; }
            }

            public override string Symbol
            {
                get { return Symbols.DodgeBallSpike; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.DodgeBallSpike; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool ApplyHorizontalMotion
            {
                get { return false; }
            }
        }

        void State_DodgeBallSpike_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // The projectile is spawned only on the ThrowRelease trigger, at offset 36, -21, and
            // receives this state.
            if (triggers.Contains(Symbols.ThrowRelease))
                updateContext.Spawn(new DodgeBallSpike(updateContext, this, GetState<DodgeBallSpikeState>(), 36, -21));
        }

        unsafe void State_DodgeBallSpike_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AI.AimSetup* aim)
        {
            // Prediction mirrors the spawn: it uses the same trigger and the same 36, -21 offset,
            // so changing one without the other would make the AI's danger estimate miss the real
            // projectile. Triggers may be null here, so they are checked first.
            if ((triggers != null) && triggers.Contains(Symbols.ThrowRelease))
                DodgeBallSpike.Predict(definitions, start.Offset(36, -21), groundY, dangerBuffer, aim);
        }
        #endregion
    }
}
