/*
 * Defines the Bruno fighter: his move numbering, how normal and clone instances are built, his
 * charge timing, and a static move table. That table binds button input in each stance (grapple,
 * grounded, running, airborne, charge, and during Acrotactics) to nested state classes. Most state
 * classes only supply constants such as damage, points, animation symbol and unlock index, while
 * handler methods named State_<Name>_<Event> carry the per-state behaviour. Multi-part moves are
 * chained through symbols: a start state names its fall state through FallingSymbol, the fall
 * state names its landing state through LandingSymbol, and update handlers switch between them
 * when an animation ends or Bruno reaches the ground. Several grapple moves collect a victim in a
 * MoveFindVictims handler, take hold of it when the state begins, and let go on a ThrowRelease
 * animation trigger.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.Actors.Heroes
{
    public partial class Bruno : Character, ICanBeCloned
    {
        /// <summary>
        /// Values 0 to 23 are set explicitly. Evade and Haymaker have no initializer, so C# gives
        /// them one more than the member before: Evade is 24 (CitizensElbow is 23) and Haymaker is
        /// 25. The five members at the end all hold -1, the value that UnlockIndex returns for
        /// moves without a slot of their own, such as PunchState returning (int)MjPunch.
        /// </summary>
        public enum Move
        {
            ThroatCut = 0,
            ElbowStrike = 1,
            /// <summary>
            /// No state class in this file reports index 2.
            /// </summary>
            DeadSlotDoNotUse = 2,
            HeelKick = 3,
            GravityKick = 4,
            BackElbow = 5,
            Hellbow = 6,
            AtomicDrop = 7,
            PoisonMist = 8,
            PoofKick = 9,
            ShootingStar = 10,
            LegTwist = 11,
            Hurricanrana = 12,
            Moonstalker = 13,
            MjSpinningThrust = 14,
            FrogSplash = 15,
            LegDrop = 16,
            Bbt = 17,
            Suplex = 18,
            Acrotactics = 19,
            BladeKick = 20,
            BusterDriver = 21,
            Moonsault = 22,
            CitizensElbow = 23,
            /// <summary>
            /// Implicitly 24; EvadeForwards and EvadeBackwards both report it as their unlock
            /// index.
            /// </summary>
            Evade,
            /// <summary>
            /// Implicitly 25; HaymakerState reports it.
            /// </summary>
            Haymaker,

            // Not assigned a MoveIndex.  Only Done For building the Move List.
            MjPunch = -1,
            /// <summary>
            /// C# allows several members to share a value. Converting -1 back to Move may therefore
            /// produce any of these five names, so code must compare numbers rather than rely on
            /// the name of the value.
            /// </summary>
            MjKick = -1,
            Dropkick = -1,
            JumpElbow = -1,
            JumpDropkick = -1
        }

        public override CharacterType Type
        {
            get { return CharacterType.Bruno; }
        }


        public override bool CanDoubleJump
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a clone from a one-element array holding only the brunoClone animation set, with
        /// NamingType.None. It then sets IsClone through a cast, because the property is an
        /// explicit interface implementation and is not reachable on a Bruno reference. Create
        /// below never sets it, so regular instances keep the default false.
        /// </summary>
        public static Bruno CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Bruno bruno = CharacterFactory.Character<Bruno>(updateContext, position, NamingType.None, controllerType, team, new AnimationSet[] { updateContext.GameState.definitions.brunoClone });
            ((ICanBeCloned)bruno).IsClone = true;
            return bruno;
        }

        /// <summary>
        /// Builds a regular Bruno with NamingType.Canonical and the whole brunoSkins set of
        /// animation sets. The choice between those sets is made inside CharacterFactory.
        /// </summary>
        public static Bruno Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Bruno bruno = CharacterFactory.Character<Bruno>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.brunoSkins);
            return bruno;
        }

        /// <summary>
        /// Explicit interface property: callers must cast to ICanBeCloned to read or write it, as
        /// CreateClone does. It starts false.
        /// </summary>
        bool ICanBeCloned.IsClone { get; set; }

        /// <summary>
        /// Taunting is permitted unconditionally; updateContext is not consulted.
        /// </summary>
        public override bool CanTaunt(UpdateContext updateContext)
        {
            return true;
        }

        public Bruno(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        /// <summary>
        /// Both charge times are 90, the same number that SetupMoveTable passes as the last
        /// argument of AddChargeMove for Hellbow and Moonsault. Changing one side without the other
        /// leaves the two values apart.
        /// </summary>
        protected override int ChargePunchTime
        {
            get { return 90; }
        }

        protected override int ChargeKickTime
        {
            get { return 90; }
        }

        /// <summary>
        /// The two flashes are gated separately. FlashTickPunch runs once Hellbow (index 6) is
        /// unlocked, and FlashTickKick runs once Moonsault (index 22) is unlocked. These are the
        /// two charge moves on Punch and Kick. When both are unlocked, both run on the same tick.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            if (IsMoveUnlocked((int)Move.Hellbow))
                FlashTickPunch(updateContext);
            if (IsMoveUnlocked((int)Move.Moonsault))
                FlashTickKick(updateContext);
        }

        #region Move Lists

        /// <summary>
        /// Shared by every Bruno instance. SetupMoveTable writes it through the out parameter of
        /// the MoveTableBuilder constructor. Until something writes it, it holds null, the static
        /// default.
        /// </summary>
        static MoveTable moveTable;

        /// <summary>
        /// Returns the static field, so every Bruno reports the same table object.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Registers every input binding, grouped by stance, and returns the table the builder
        /// wrote into moveTable. Each Add call pairs MoveFlags, which describe when a move applies,
        /// with a button or a Combine of buttons. Each chained Sequence call adds the next press of
        /// a combo, so one statement spells out one full combo path.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            // An out argument must be assigned before the constructor returns. The static field
            // therefore already refers to the table here, before any move is added.
            MoveTableBuilder<Bruno> builder = new MoveTableBuilder<Bruno>(out moveTable);

            // The standard moves used by each character.
            MoveTableAddStandardMoves(builder);

            // Grapple Range Attacks.
            builder.Add<GrappleHeelKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);
            // In a front grapple, Punch alone gives ElbowStrike, while Left or Right combined with
            // Punch or Kick picks a forward or backward Bbt or Suplex. In a back grapple, Punch
            // gives AtomicDrop. GrappleHeelKickState, on the line above, applies in both grapple
            // positions.
            builder.Add<ElbowStrikeState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            // Right selects the Backwards variants; their begin handlers flip facingLeft before
            // executing the grapple.
            builder.Add<SuplexBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Kick));
            builder.Add<SuplexState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Kick));
            builder.Add<BbtBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Right, PlayerButton.Punch));
            builder.Add<BbtState>(MoveFlags.GrappleFront, Combine(PlayerButton.Left, PlayerButton.Punch));
            builder.Add<AtomicDropState>(MoveFlags.GrappleBack, PlayerButton.Punch);

            // Grounded moves.
            MoveSequencer<Bruno> grounded = builder.CreateSequencer(MoveFlags.Grounded);

            // Special sequences.
            grounded.Sequence<PunchState>(PlayerButton.Punch)
                .Sequence<ThroatCutState>(PlayerButton.Punch)
                .Sequence<SpinningThrustState>(PlayerButton.Punch);
            // Shares its Punch, ThroatCut opening with the chain above, and the third press
            // decides the path: Punch gives SpinningThrust, while Kick continues to Kick,
            // ElbowStrike and HeelKick. Trace: Punch, Punch, Kick, Punch, Kick plays Punch,
            // ThroatCut, Kick, ElbowStrike, HeelKick.
            grounded.Sequence<PunchState>(PlayerButton.Punch)
                .Sequence<ThroatCutState>(PlayerButton.Punch)
                .Sequence<KickState>(PlayerButton.Kick)
                .Sequence<ElbowStrikeState>(PlayerButton.Punch)
                .Sequence<HeelKickState>(PlayerButton.Kick);
            // Punch, Kick, Kick reaches GravityKick straight from KickState, so
            // State_GravityKick_BeginState applies no position shift on this path.
            grounded.Sequence<PunchState>(PlayerButton.Punch)
                .Sequence<KickState>(PlayerButton.Kick)
                .Sequence<GravityKickState>(PlayerButton.Kick);
            // Kick, Kick, Kick plays Kick, HeelKick, GravityKick. This is the grounded path where
            // GravityKick follows HeelKickState and receives the 4-unit shift in its begin
            // handler.
            grounded.Sequence<KickState>(PlayerButton.Kick)
                .Sequence<HeelKickState>(PlayerButton.Kick)
                .Sequence<GravityKickState>(PlayerButton.Kick);
            // Five-press chain that ends in GravityKick after ElbowStrike, so again no shift is
            // applied.
            grounded.Sequence<KickState>(PlayerButton.Kick)
                .Sequence<PunchState>(PlayerButton.Punch)
                .Sequence<KickState>(PlayerButton.Kick)
                .Sequence<ElbowStrikeState>(PlayerButton.Punch)
                .Sequence<GravityKickState>(PlayerButton.Kick);

            // Single grounded moves.
            grounded.Sequence<HaymakerState>(PlayerButton.Special);
            // Single moves: one press or one combination starts the state directly, with nothing
            // chained after it.
            grounded.Sequence<CitizensElbowState>(Combine(PlayerButton.Grab, PlayerButton.Special));
            grounded.Sequence<BackElbowState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            grounded.Sequence<PoisonMistState>(Combine(PlayerButton.Up, PlayerButton.Special));
            // Right plus Special starts MoonwalkState. MoonstalkerState has no entry of its own in
            // this table; State_Moonwalk_Update switches to it.
            grounded.Sequence<MoonwalkState>(Combine(PlayerButton.Right, PlayerButton.Special));
            grounded.Sequence<PoofKickState>(Combine(PlayerButton.Down, PlayerButton.Special));
            // Plain Kick also opens the Kick chains. This entry's flags add IsOverADownedCharacter
            // to Grounded.
            builder.Add<LegTwistState>(MoveFlags.Grounded | MoveFlags.IsOverADownedCharacter, PlayerButton.Kick);
            // Down plus Special is also PoofKick's input above. The evade entries differ by adding
            // MoveFlags.AiDodge, the value 255 and typeof(BlockState), so the same buttons are
            // listed twice with different extra conditions.
            builder.Add<EvadeBackwards>(MoveFlags.Grounded | MoveFlags.AiDodge, Combine(PlayerButton.Down, PlayerButton.Special), 255, typeof(BlockState));
            // Plain Special likewise matches HaymakerState's input, with the same three extra
            // arguments as the backward evade.
            builder.Add<EvadeForwards>(MoveFlags.Grounded | MoveFlags.AiDodge, PlayerButton.Special, 255, typeof(BlockState));
            
            // Running moves.
            MoveSequencer<Bruno> running = builder.CreateSequencer(MoveFlags.Running);
            // Running moves: each button starts a split move whose start state keeps ApplyGravity
            // false and hands off to its fall state by symbol.
            running.Sequence<FrogSplashState>(PlayerButton.Punch);
            running.Sequence<DropkickState>(PlayerButton.Kick);
            // Special while running starts AcrotacticsState, which implements IAcrotacticsStates;
            // the sub-state entries at the end of this method name that marker type.
            running.Sequence<AcrotacticsState>(PlayerButton.Special);

            // Airborne moves.
            MoveSequencer<Bruno> airborne = builder.CreateSequencer(MoveFlags.Airborne);
            // Airborne Grab gives Hurricanrana; the same state is added again below as an
            // Acrotactics sub-state.
            airborne.Sequence<HurricanranaState>(PlayerButton.Grab);
            airborne.Sequence<JumpDropkickState>(PlayerButton.Kick);
            // Airborne chains: Punch, Kick, Punch plays JumpElbow, JumpDropkick, ShootingStar.
            // Punch, Punch or Kick, Punch reaches ShootingStar in two presses.
            airborne.Sequence<JumpElbowState>(PlayerButton.Punch).Sequence<JumpDropkickState>(PlayerButton.Kick)
                .Sequence<ShootingStarState>(PlayerButton.Punch);
            airborne.Sequence<JumpElbowState>(PlayerButton.Punch).Sequence<ShootingStarState>(PlayerButton.Punch);
            airborne.Sequence<JumpDropkickState>(PlayerButton.Kick).Sequence<ShootingStarState>(PlayerButton.Punch);
            // Down plus Kick in the air starts the three-stage LegDrop.
            airborne.Sequence<LegDropState>(Combine(PlayerButton.Down, PlayerButton.Kick));

            // Charge moves.
            builder.AddChargeMove<HellbowState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
            // Charge moves on the grounded flag: a charged Punch gives Hellbow and a charged Kick
            // gives Moonsault, both passing 90, the same figure as ChargePunchTime and
            // ChargeKickTime.
            builder.AddChargeMove<MoonsaultState>(MoveFlags.Grounded, PlayerButton.Kick, 90);

            // Acrotactic Sub-States.
            builder.Add<BladeKickState>(MoveFlags.State | MoveFlags.Airborne, PlayerButton.Kick, 255, typeof(IAcrotacticsStates));
            builder.Add<BusterDriverState>(MoveFlags.State | MoveFlags.Airborne, PlayerButton.Punch, 255, typeof(IAcrotacticsStates));
            builder.Add<HurricanranaState>(MoveFlags.State | MoveFlags.Airborne, PlayerButton.Grab, 255, typeof(IAcrotacticsStates));
            // Same object the builder stored in moveTable through the out parameter.
            return moveTable;
        }

        #region Move States

        #region Range

        /// <summary>
        /// Appears first in three grounded chains and second in the Kick, Punch chain. Its unlock
        /// index is -1, through MjPunch.
        /// </summary>
        private class PunchState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.Punch; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.MjPunch; }
            }
        }
        /// <summary>
        /// Second hit of both chains that open with Punch, Punch; unlock slot 0.
        /// </summary>
        private class ThroatCutState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.ThroatCut; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.ThroatCut; }
            }
        }
        /// <summary>
        /// One class serves both the front-grapple Punch entry and the grounded chains. It deals 5
        /// and carries IProtoAttack, while the other basic chain hits deal 2.
        /// </summary>
        private class ElbowStrikeState : AttackState, IProtoAttack
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.ElbowStrike; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.ElbowStrike; }
            }
        }
        /// <summary>
        /// Third press of Punch, Punch, Punch. It reports slot 14 through MjSpinningThrust, which
        /// has a real slot despite its Mj prefix, unlike MjPunch and MjKick.
        /// </summary>
        private class SpinningThrustState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.SpinningThrust; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.MjSpinningThrust; }
            }
        }
        /// <summary>
        /// Basic kick used throughout the grounded chains; unlock index -1 through MjKick.
        /// </summary>
        private class KickState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.Kick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.MjKick; }
            }
        }

        /// <summary>
        /// State_GravityKick_BeginState tests for this type. The as cast also matches subclasses
        /// such as GrappleHeelKickState.
        /// </summary>
        private class HeelKickState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.HeelKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.HeelKick; }
            }
        }

        /// <summary>
        /// Reuses HeelKick's damage and symbol for the grapple Kick entry, but reports -1 instead
        /// of HeelKick's slot 3 and carries IIgnoreMoveList.
        /// </summary>
        private class GrappleHeelKickState : HeelKickState, IIgnoreMoveList
        {
            public override int UnlockIndex
            {
                get { return (int)Move.MjKick; }
            }
        }

        /// <summary>
        /// Each of these begin handlers calls ResetAnimation with its own symbol; the Punch,
        /// ThroatCut and Kick handlers share this shape.
        /// </summary>
        private void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Punch);
        }

        private void State_ThroatCut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.ThroatCut);
        }

        private void State_Kick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Kick);
        }

        /// <summary>
        /// Finisher of three grounded chains: 5 damage, slot 4.
        /// </summary>
        private class GravityKickState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.GravityKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.GravityKick; }
            }
        }

        /// <summary>
        /// When entered from a HeelKickState, Bruno moves 4 units along his facing and 4 units on Y
        /// before the animation restarts. Example: with DirectionX at 1 and position (10, 0),
        /// GravityKick starts at (14, 4); with DirectionX at -1, it starts at (6, 4). Entered from
        /// KickState or ElbowStrikeState, the position is left as it is.
        /// </summary>
        private void State_GravityKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            if ((previousState as HeelKickState) != null)
            {
                this.position.X += 4 * DirectionX;
                this.position.Y += 4;
            }
            ResetAnimation(updateContext, Symbols.GravityKick);
        }

        #endregion

        #region Air

        /// <summary>
        /// Air hits: JumpElbow and JumpDropkick deal 2 each and report -1 as their unlock index.
        /// </summary>
        private class JumpElbowState : AirAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpElbow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.JumpElbow; }
            }
        }

        private class JumpDropkickState : AirAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override string Symbol
            {
                get { return Symbols.JumpDropkick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.JumpDropkick; }
            }
        }

        /// <summary>
        /// Final hit of each airborne chain: 5 damage, slot 10.
        /// </summary>
        private class ShootingStarState : AirAttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.ShootingStar; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.ShootingStar; }
            }
        }

        #endregion

        #region Leg Drop

        /// <summary>
        /// Start of a three-state split move. This state keeps ApplyGravity false and names
        /// LegDropFall as its falling symbol. LegDropFallState turns gravity on and names
        /// LegDropLand, the symbol of LegDropLandState. All three allow downed hits and share
        /// unlock index 16.
        /// </summary>
        private class LegDropState : SplitRunningAttackState
        {
            public override int UnlockIndex
            {
                get { return (int)Move.LegDrop; }
            }

            public override string Symbol
            {
                get { return Symbols.LegDrop; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.LegDropFall; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Middle stage and the only one of the three with ApplyGravity true.
        /// </summary>
        private class LegDropFallState : SplitFallAttackState
        {
            public override string Symbol
            {
                get { return Symbols.LegDropFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.LegDrop; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.LegDropLand; }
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

        /// <summary>
        /// Landing stage; still allows downed hits.
        /// </summary>
        private class LegDropLandState : SplitLandAttackState
        {
            public override string Symbol
            {
                get { return Symbols.LegDropLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.LegDrop; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        #endregion

        #region Dropkick

        /// <summary>
        /// Same three-stage layout as LegDrop, but no stage overrides AllowDownedHits, and every
        /// stage reports -1 through Move.Dropkick.
        /// </summary>
        private class DropkickState : SplitRunningAttackState
        {
            public override int UnlockIndex
            {
                get { return (int)Move.Dropkick; }
            }

            public override string Symbol
            {
                get { return Symbols.Dropkick; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.DropkickFall; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Gravity stage of the dropkick; names DropkickLand as the landing symbol.
        /// </summary>
        private class DropkickFallState : SplitFallAttackState
        {
            public override string Symbol
            {
                get { return Symbols.DropkickFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Dropkick; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.DropkickLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }
        }

        private class DropkickLandState : SplitLandAttackState
        {
            public override string Symbol
            {
                get { return Symbols.DropkickLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Dropkick; }
            }
        }

        #endregion

        #region Frog Splash

        /// <summary>
        /// Running Punch move with the LegDrop layout: start without gravity, fall with gravity,
        /// then land. Every stage allows downed hits and uses slot 15.
        /// </summary>
        private class FrogSplashState : SplitRunningAttackState
        {
            public override int UnlockIndex
            {
                get { return (int)Move.FrogSplash; }
            }

            public override string Symbol
            {
                get { return Symbols.FrogSplash; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.FrogSplashFall; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Gravity stage; its landing symbol leads to FrogSplashLandState.
        /// </summary>
        private class FrogSplashFallState : SplitFallAttackState
        {
            public override string Symbol
            {
                get { return Symbols.FrogSplashFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.FrogSplash; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.FrogSplashLand; }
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

        private class FrogSplashLandState : SplitLandAttackState
        {
            public override string Symbol
            {
                get { return Symbols.FrogSplashLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.FrogSplash; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        #endregion

        #region Back Elbow

        /// <summary>
        /// Split special started by Punch plus Kick on the ground, 2 damage and Points 7. Its
        /// stages allow downed hits with DownedHitsOnly false, so hits are not limited to downed
        /// targets. ReverseAfterCompleting here is false, while the Moonsault states set it true.
        /// </summary>
        private class BackElbowState : SplitSpecialAttackState, IAmASecondaryAttack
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
                get { return (int)Move.BackElbow; }
            }

            public override string Symbol
            {
                get { return Symbols.BackElbow; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.BackElbowFall; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }

            public bool ReverseAfterCompleting
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Gravity stage of the back elbow; names BackElbowLand as its landing symbol.
        /// </summary>
        private class BackElbowFallState : SplitSpecialAttackFallState
        {
            public override string Symbol
            {
                get { return Symbols.BackElbowFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BackElbow; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.BackElbowLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Landing stage with the same downed-hit settings as the two stages before it.
        /// </summary>
        private class BackElbowLandState : SplitSpecialAttackLandState
        {
            public override string Symbol
            {
                get { return Symbols.BackElbowLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BackElbow; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }
        }

        #endregion

        #region Leg Twist

        /// <summary>
        /// Added through the grounded table with IsOverADownedCharacter, yet it derives from
        /// SplitRunningAttackState and follows the same start, fall and land layout. Slot 11.
        /// </summary>
        private class LegTwistState : SplitRunningAttackState
        {
            public override int UnlockIndex
            {
                get { return (int)Move.LegTwist; }
            }

            public override string Symbol
            {
                get { return Symbols.LegTwist; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.LegTwistFall; }
            }

            public override bool SlideStop
            {
                get { return false; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Gravity stage; lands on LegTwistLand.
        /// </summary>
        private class LegTwistFallState : SplitFallAttackState
        {
            public override string Symbol
            {
                get { return Symbols.LegTwistFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.LegTwist; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.LegTwistLand; }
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

        private class LegTwistLandState : SplitLandAttackState
        {
            public override string Symbol
            {
                get { return Symbols.LegTwistLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.LegTwist; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        #endregion

        #region MeterMove - Hellbow

        /// <summary>
        /// Charge-punch state, 5 damage, slot 6; State_Hellbow_Update drives it instead of a split
        /// chain.
        /// </summary>
        private class HellbowState : AttackState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.Hellbow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Hellbow; }
            }
        }

        private void State_Hellbow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Hellbow);
        }

        /// <summary>
        /// Sets lastPunchButtonTime to -1 on every tick of the Hellbow, including the final one.
        /// While the animation runs, it tests the current frame's triggers for hits. Once the
        /// animation is done, it leaves through ReplaceWithGeneralStateOrJump.
        /// </summary>
        private void State_Hellbow_Update(UpdateContext updateContext)
        {
            lastPunchButtonTime = -1;
            if (currentAnimation.Done)
            {
                // the animation has finished
                ReplaceWithGeneralStateOrJump(updateContext);
            }
            else
            {
                // Attack things...
                TryHitSomething(updateContext, CurrentFrame.triggers);
            }
        }

        #endregion

        #region Grapple - Ground Base Throws

        #region Bbt

        /// <summary>
        /// Front-grapple throw: 2 damage, slot 17, ReleaseWhenDone true, and not interrupted by a
        /// release.
        /// </summary>
        private class BbtState : GrappleAttackState
        {
            public override string Symbol
            {
                get { return Symbols.Bbt; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Bbt; }
            }

            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            public override bool InterruptedByRelease
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Adds nothing to BbtState. As a separate type it takes the Right plus Punch binding and
        /// its own BbtBackwards begin handler.
        /// </summary>
        private class BbtBackwardsState : BbtState
        {
        }

        /// <summary>
        /// Flips facingLeft first, so the grapple executes with Bruno turned around. The rest
        /// matches State_Bbt_BeginState, with BbtVictimState as the victim state and the Bbt tag.
        /// </summary>
        private void State_BbtBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            facingLeft = !facingLeft;
            ExecuteGrapple<BbtVictimState>(updateContext, new TagSet(new[] { Symbols.Bbt }));
        }

        private void State_Bbt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<BbtVictimState>(updateContext, new TagSet(new[] { Symbols.Bbt }));
        }

        /// <summary>
        /// Runs the shared grapple update, then MoveTryFallToGround, so Bruno keeps falling under
        /// gravity during the throw.
        /// </summary>
        private void State_Bbt_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            // Throws are affected by gravity
            MoveTryFallToGround(updateContext);
        }

        /// <summary>
        /// On the ThrowRelease trigger: if HeldActor is not a Character, Bruno leaves for the
        /// general state or a jump. This includes null, because is returns false for null.
        /// Otherwise the hold is released and the state carries on.
        /// </summary>
        protected void State_Bbt_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // release!
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                if (!(HeldActor is Character)) // is null
                    ReplaceWithGeneralStateOrJump(updateContext);
                else
                    ReleaseHoldOn(updateContext, HeldActor);
            }
        }

        #endregion

        #region Suplex
        /// <summary>
        /// Front-grapple throw: 5 damage, slot 18, ApplyGravity true, ReleaseWhenDone true, and not
        /// interrupted by a release.
        /// </summary>
        private class SuplexState : GrappleAttackState
        {
            public override string Symbol
            {
                get { return Symbols.Suplex; }
            }

            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Suplex; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public override bool InterruptedByRelease
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Empty subclass that takes the Right plus Kick binding; its begin handler turns Bruno
        /// around before the grapple.
        /// </summary>
        private class SuplexBackwardsState : SuplexState
        {
        }

        private void State_SuplexBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            facingLeft = !facingLeft;
            ExecuteGrapple<SuplexVictimState>(updateContext, new TagSet(new[] { Symbols.Suplex }));
        }

        /// <summary>
        /// Executes the grapple directly on the held victim, with SuplexVictimState and the Suplex
        /// tag.
        /// </summary>
        private void State_Suplex_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<SuplexVictimState>(updateContext, new TagSet(new[] { Symbols.Suplex }));
        }
        #endregion

        #region Atomic Drop
        /// <summary>
        /// Back-grapple Punch throw: 5 damage, slot 7, released when done.
        /// </summary>
        private class AtomicDropState : GrappleAttackState
        {
            public override string Symbol
            {
                get { return Symbols.AtomicDrop; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.AtomicDrop; }
            }

            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override bool ReleaseWhenDone
            {
                get { return true; }
            }
        }

        private void State_AtomicDrop_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<AtomicDropVictimState>(updateContext, new TagSet(new[] { Symbols.AtomicDrop }));
        }

        /// <summary>
        /// Same shape as State_Bbt_Update: the shared grapple update, then gravity.
        /// </summary>
        private void State_AtomicDrop_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            // Throws are affected by gravity... as you can see here.
            MoveTryFallToGround(updateContext);
        }

        /// <summary>
        /// Same release rule as the Bbt handler: a null or non-Character HeldActor ends the move,
        /// while a Character is released.
        /// </summary>
        protected void State_AtomicDrop_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // release!
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                if (!(HeldActor is Character)) // is null
                    ReplaceWithGeneralStateOrJump(updateContext);
                else
                    ReleaseHoldOn(updateContext, HeldActor);
            }
        }

        #endregion

        #region Hurricanrana

        /// <summary>
        /// Throw used both as an airborne Grab and as an Acrotactics sub-state; a defeated victim
        /// does not interrupt it.
        /// </summary>
        private class HurricanranaState : GrappleAttackState, IAmAThrowingAttack
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override byte Points
            {
                get { return 7; }
            }

            public override string Symbol
            {
                get { return Symbols.Hurricanrana; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Hurricanrana; }
            }

            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Collects at most one victim: FindGrabCharacter's result is added only when it is not
        /// null. The begin handler reads element 0 of updateContext.moveVictimList, so it depends
        /// on a victim having been added here.
        /// </summary>
        private void State_Hurricanrana_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            var foundCharacter = FindGrabCharacter(updateContext, Symbols.Hurricanrana, null);

            if (foundCharacter != null)
                moveVictimList.Add(foundCharacter);
        }

        /// <summary>
        /// Takes hold of the victim before ExecuteGrapple, so the grapple starts with HeldActor
        /// already set.
        /// </summary>
        private void State_Hurricanrana_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // we've been granted the victims from the above
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);

            ExecuteGrapple<HurricanranaVictimState>(updateContext, new TagSet(new[] { Symbols.Hurricanrana }));
        }

        /// <summary>
        /// If nothing is held when ThrowRelease fires, Bruno switches to GrabFailState and stops
        /// handling the trigger. Otherwise the victim is released first, then repositioned, then
        /// thrown.
        /// </summary>
        private void State_Hurricanrana_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // release!
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                var heldCharacter = HeldActor as Character;
                if (heldCharacter == null)
                {
                    SetState<GrabFailState>(updateContext, false);
                    return;
                }

                ReleaseHoldOn(updateContext, heldCharacter);
                // The victim moves 15 on Y and 20 against Bruno's facing. Example: with DirectionX
                // at 1 and the victim at (100, 0), it ends up at (80, 15) before the throw.
                heldCharacter.position.Y += 15;
                heldCharacter.position.X += -20 * DirectionX;
                // The throw passes -6 * 256 = -1536 as its second numeric argument, with the
                // others 0, and forces a rolling animation without a bounce.
                ThrowCharacter(updateContext, heldCharacter, 0, -6 * 256, 0, 0, ThrowFlags.UseRollingAnimation | ThrowFlags.NoBounce | ThrowFlags.ForceRolling);
            }
        }
        #endregion

        #region Buster Driver

        /// <summary>
        /// Acrotactics Punch sub-state and start of a three-stage grapple: BusterDriverState, then
        /// BusterDriverFallState, then BusterDriverLandState. Each stage deals 10, only the fall
        /// stage applies gravity, and Points is 31 on the start stage.
        /// </summary>
        private class BusterDriverState : GrappleAttackState, IAmASplitMoveStart, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override byte Points
            {
                get { return 31; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BusterDriver; }
            }

            public override string Symbol
            {
                get { return Symbols.BusterDriver; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public string FallingSymbol
            {
                get { return Symbols.BusterDriverFall; }
            }
        }

        /// <summary>
        /// Names BusterDriverLand as its landing symbol. The switch to the land stage is made when
        /// its update handler sees OnGround.
        /// </summary>
        private class BusterDriverFallState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMoveFall, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return Symbols.BusterDriverFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BusterDriver; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public string LandingSymbol
            {
                get { return Symbols.BusterDriverLand; }
            }
        }

        /// <summary>
        /// Land stage; a release does not interrupt it, so it runs until its animation ends.
        /// </summary>
        private class BusterDriverLandState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return Symbols.BusterDriverLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.BusterDriver; }
            }

            public override bool InterruptedByRelease
            {
                get { return false; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Same single-victim search as Hurricanrana, keyed on the BusterDriver symbol; the begin
        /// handler again reads element 0.
        /// </summary>
        private void State_BusterDriver_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            var foundCharacter = FindGrabCharacter(updateContext, Symbols.BusterDriver, null);

            if (foundCharacter != null)
                moveVictimList.Add(foundCharacter);
        }

        protected void State_BusterDriver_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // we've been granted the victims from the above
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);

            ExecuteGrapple<BusterDriverVictimState>(updateContext, new TagSet(new[] { Symbols.BusterDriver }));
        }

        /// <summary>
        /// Runs the grapple update on every tick, including the tick on which the animation is
        /// done, before switching to the fall stage. The Moonstalker start handler orders these two
        /// steps the other way.
        /// </summary>
        private void State_BusterDriver_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            if (currentAnimation.Done)
                SetState<BusterDriverFallState>(updateContext);
        }

        private void State_BusterDriverFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.BusterDriverFall }), updateContext);
        }

        /// <summary>
        /// Stays in the fall stage until OnGround is true. In this handler, reaching the ground
        /// ends the stage; the animation finishing does not.
        /// </summary>
        private void State_BusterDriverFall_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            if (OnGround)
                SetState<BusterDriverLandState>(updateContext);
        }

        private void State_BusterDriverLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.BusterDriverLand }), updateContext);
        }

        /// <summary>
        /// Ends the move once the landing animation completes.
        /// </summary>
        private void State_BusterDriverLand_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            if (currentAnimation.Done)
                ReplaceWithGeneralStateOrJump(updateContext);
        }

        /// <summary>
        /// Releases the victim on ThrowRelease and turns it to face the other way. With nothing
        /// held, the trigger is ignored and the state continues until its animation ends.
        /// </summary>
        private void State_BusterDriverLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // release!
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                var heldCharacter = HeldActor as Character;
                if (heldCharacter != null)
                {
                    ReleaseHoldOn(updateContext, heldCharacter);
                    heldCharacter.facingLeft = !heldCharacter.facingLeft;
                }
            }
        }

        #endregion

        #region Moonwalk & Moonstalker

        /// <summary>
        /// Zero-damage approach state with Points 31. It reports the Moonstalker slot 13 and
        /// carries IIgnoreMoveList. InterruptedByGravity true lets the update hand off to a fall.
        /// </summary>
        private class MoonwalkState : SpecialAttackState, IIgnoreMoveList
        {
            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override byte Points
            {
                get { return 31; }
            }

            public override string Symbol
            {
                get { return Symbols.Moonwalk; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonstalker; }
            }

            public override bool InterruptedByGravity
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Entered when the moonwalk touches a Character without registering a hit. It deals zero
        /// damage and does not override UnlockIndex.
        /// </summary>
        private class MoonwalkEndState : AttackState, IIgnoreMoveList
        {
            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override string Symbol
            {
                get { return Symbols.MoonwalkEnd; }
            }
        }

        /// <summary>
        /// Runs the normal attack update while its animation plays, then ends the move.
        /// </summary>
        protected void State_MoonwalkEnd_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
                ReplaceWithGeneralStateOrJump(updateContext);
            else
                State_Attack_Update(updateContext);
        }

        /// <summary>
        /// Each tick, the move ends if the animation is done. Otherwise it moves under gravity if
        /// the state asks for it, hands off to a fall if TryReplaceWithFall succeeds, then tests
        /// for hits. On a hit, the first Character in hitByContinuousEffect is grabbed and the
        /// state becomes MoonstalkerState. Without a hit, any Character in that list sends Bruno to
        /// MoonwalkEndState. Both loops skip entries that are not Characters.
        /// </summary>
        protected void State_Moonwalk_Update(UpdateContext updateContext)
        {
            // The cast requires the current state to be an AttackState.
            var currentState = (AttackState)CurrentState;

            if (currentAnimation.Done)
                ReplaceWithGeneralStateOrJump(updateContext);
            else
            {
                // Move me and detect if I hit a wall, 
                if (currentState.ApplyGravity)
                {
                    MoveTryFallToGround(updateContext);
                }

                // If I just hit a deep pit etc
                if (currentState.InterruptedByGravity && TryReplaceWithFall(updateContext))
                {
                    return;
                }

                // Attack things...
                var hitSomething = TryHitSomething(updateContext, CurrentFrame.triggers, currentState.AllowDownedHits, false, null, true, false);
                if (hitSomething)
                {
                    foreach (var actor in hitByContinuousEffect)
                    {
                        if (actor is Character)
                        {
                            // A player's comboHitCounter drops by 1 here; the cast requires that
                            // player's controller to be a PlayerController.
                            if (IsPlayer)
                            {
                                ((PlayerController)controller).comboHitCounter -= 1;
                            }

                            // The hold is taken before the state change, so the ExecuteGrapple
                            // call in the Moonstalker begin handler runs with the victim already
                            // held.
                            AcquireHoldOn(updateContext, actor);

                            SetState<MoonstalkerState>(updateContext);

                            TrackSpecialsLanded(updateContext);

                            // Returning here means only the first Character in the list is
                            // grabbed.
                            return;
                        }
                    }
                }
                else
                {
                    foreach (var actor in hitByContinuousEffect)
                    {
                        if (actor is Character)
                        {
                            // A Character in the list without a registered hit ends the walk in
                            // MoonwalkEndState.
                            SetState<MoonwalkEndState>(updateContext);
                            return;
                        }
                    }
                }
            }
        }

        #region Moonstalker
        /// <summary>
        /// Not bound in the move table; State_Moonwalk_Update enters it. Start of a three-stage
        /// grapple with 10 damage per stage. Points is 0 here, while MoonwalkState reports 31.
        /// </summary>
        private class MoonstalkerState : GrappleAttackState, IAmASplitMoveStart, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override byte Points
            {
                get { return 0; }
            }

            public override string Symbol
            {
                get { return Symbols.Moonstalker; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonstalker; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public string FallingSymbol
            {
                get { return Symbols.MoonstalkerFall; }
            }
        }

        /// <summary>
        /// Gravity stage; names MoonstalkerLand as its landing symbol.
        /// </summary>
        private class MoonstalkerFallState : GrappleAttackState, IAmASplitMoveFall, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return Symbols.MoonstalkerFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonstalker; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public string LandingSymbol
            {
                get { return Symbols.MoonstalkerLand; }
            }
        }

        /// <summary>
        /// Land stage: not interrupted by a release, and the only state in this file with
        /// ForceDamageOnAttackFrame set.
        /// </summary>
        private class MoonstalkerLandState : GrappleAttackState, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return Symbols.MoonstalkerLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonstalker; }
            }

            public override bool InterruptedByRelease
            {
                get { return false; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool ForceDamageOnAttackFrame
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Executes the grapple on the victim already held from State_Moonwalk_Update; no hold is
        /// taken here.
        /// </summary>
        private void State_Moonstalker_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<MoonstalkerVictimState>(updateContext, new TagSet(new[] { Symbols.Moonstalker }));
        }

        /// <summary>
        /// The done check comes first, so on the finishing tick the grapple update is skipped and
        /// the fall stage begins.
        /// </summary>
        private void State_Moonstalker_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
                SetState<MoonstalkerFallState>(updateContext);
            else
                State_GrappleAttack_Update(updateContext);
        }

        private void State_MoonstalkerFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.MoonstalkerFall }), updateContext);
        }

        /// <summary>
        /// Mirrors the Buster Driver fall: the grapple update runs every tick, and landing follows
        /// OnGround.
        /// </summary>
        private void State_MoonstalkerFall_Update(UpdateContext updateContext)
        {
            State_GrappleAttack_Update(updateContext);

            if (OnGround)
            {
                SetState<MoonstalkerLandState>(updateContext);
            }
        }

        /// <summary>
        /// Same release as Buster Driver: the victim is released and turned to face the other way.
        /// </summary>
        private void State_MoonstalkerLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // release!
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                var heldCharacter = HeldActor as Character;
                if (heldCharacter != null)
                {
                    ReleaseHoldOn(updateContext, heldCharacter);
                    heldCharacter.facingLeft = !heldCharacter.facingLeft;
                }
            }
        }

        private void State_MoonstalkerLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(new[] { Symbols.MoonstalkerLand }), updateContext);
        }

        /// <summary>
        /// Grapple update while the landing plays, then the hand-off to the general state.
        /// </summary>
        private void State_MoonstalkerLand_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
            else
            {
                State_GrappleAttack_Update(updateContext);
            }
        }
        #endregion

        #region PoofKick

        /// <summary>
        /// Grounded Down plus Special split special: 5 damage, Points 15, slot 9. Its update
        /// handlers below send Bruno into PoofKickHitState as soon as the kick connects.
        /// </summary>
        private class PoofKickState : SplitSpecialAttackState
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
                get { return Symbols.PoofKick; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.PoofKick; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.PoofKickFall; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Gravity stage; it keeps 5 damage and names PoofKickLand as its landing symbol.
        /// </summary>
        private class PoofKickFallState : SplitSpecialAttackFallState
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override string Symbol
            {
                get { return Symbols.PoofKickFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.PoofKick; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.PoofKickLand; }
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

        /// <summary>
        /// The landing stage deals 0 damage and uses the shared Land symbol.
        /// </summary>
        private class PoofKickLandState : SplitSpecialAttackLandState
        {
            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override string Symbol
            {
                get { return Symbols.Land; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.PoofKick; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Bruno's own state after the kick connects. It carries IAmBeingHurt and
        /// ICantRespondToOutsideInput, and names PoofKickHitFall as its falling symbol.
        /// </summary>
        public class PoofKickHitState : SplitState, IAmBeingHurt, ICantRespondToOutsideInput
        {
            public override string FallingSymbol
            {
                get { return Symbols.PoofKickHitFall; }
            }
        }

        /// <summary>
        /// Gravity stage after a hit; names PoofKickHitLand as its landing symbol.
        /// </summary>
        private class PoofKickHitFallState : SplitFallState
        {
            public override string Symbol
            {
                get { return Symbols.PoofKickHitFall; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.PoofKickHitLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }
        }

        /// <summary>
        /// The landing after a hit plays the shared Land symbol.
        /// </summary>
        private class PoofKickHitLandState : SplitLandState
        {
            public override string Symbol
            {
                get { return Symbols.Land; }
            }
        }

        /// <summary>
        /// The hit test runs before any movement, so a connecting frame goes straight to
        /// PoofKickHitState without moving. Otherwise the state moves if it applies gravity, may be
        /// replaced by a fall, and switches directly to the state found under FallingSymbol once
        /// its animation finishes. The cast requires the current state to implement
        /// IAmASplitAttackStart.
        /// </summary>
        protected void State_PoofKick_Update(UpdateContext updateContext)
        {
            var currentState = (IAmASplitAttackStart)CurrentState;

            // Attack things...
            if (TryHitSomething(updateContext, CurrentFrame.triggers, currentState.AllowDownedHits, false))
            {
                TrackSpecialsLanded(updateContext);
                SetState<PoofKickHitState>(updateContext);
            }
            else
            {
                // Move me and detect if I hit a wall, 
                if (currentState.ApplyGravity)
                {
                    MoveTryFallToGround(updateContext);
                }

                // If I just hit a deep pit etc
                if (currentState.InterruptedByGravity && TryReplaceWithFall(updateContext))
                {
                    return;
                }

                if (currentAnimation.Done)
                {
                    // I'm still hanging in the air, no problem.  Just go to the Fall version.
                    var nextState = GetStateBySymbol(currentState.FallingSymbol);
                    _DirectlySetState(nextState, updateContext);
                }
            }
        }

        /// <summary>
        /// Fall stage: a hit again goes to PoofKickHitState, counting a landed special only when
        /// the current state is an IAmASpecialAttack. Without a hit, landing is detected by
        /// MoveTryFallToGround returning true when gravity applies, or by OnGround when it does
        /// not. In both branches the next state is looked up by LandingSymbol. The cast requires a
        /// SplitFallAttackState.
        /// </summary>
        protected void State_PoofKickFall_Update(UpdateContext updateContext)
        {
            var currentState = (SplitFallAttackState)CurrentState;

            // Attack things...
            if (TryHitSomething(updateContext, CurrentFrame.triggers, currentState.AllowDownedHits, currentState.DownedHitsOnly))
            {
                // If the new state is one with a few extra rules, allow those rules to take over.
                // And we can't revert at that point.
                if (CurrentState is IAmASpecialAttack)
                {
                    TrackSpecialsLanded(updateContext);
                }
                SetState<PoofKickHitState>(updateContext);
            }
            else
            {
                // Move me and detect if I hit a wall, 
                if (currentState.ApplyGravity)
                {
                    if (MoveTryFallToGround(updateContext, currentState.Gravity))
                    {
                        // I hit the ground.
                        // Just assume I hit something, and go to the "Hit Something" State
                        var nextState = GetStateBySymbol(currentState.LandingSymbol);
                        // When no state is registered under LandingSymbol, LandingState is used
                        // instead.
                        if (nextState == null)
                            SetState<LandingState>(updateContext); // default
                        else
                            _DirectlySetState(nextState, updateContext);
                    }
                }
                else if (OnGround)
                {
                    // I hit the ground.
                    // Just assume I hit something, and go to the "Hit Something" State
                    var nextState = GetStateBySymbol(currentState.LandingSymbol);
                    _DirectlySetState(nextState, updateContext);
                }
            }
        }

        /// <summary>
        /// Starts the hit animation with ResetAnimation on the PoofKickHit tag.
        /// </summary>
        protected void State_PoofKickHit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(new[] { Symbols.PoofKickHit }), updateContext);
        }
        #endregion

        #endregion

        #region Citizen's Elbow

        /// <summary>
        /// Grab plus Special finisher: 20 damage and Points 255, the byte maximum. It is a pinned
        /// attack with NoNudge, and neither victim defeat nor a release interrupts it.
        /// </summary>
        private class CitizensElbowState : GrappleAttackState, IAmAPinnedAttack, IAmASplitMove
        {
            public override byte BaseDamage
            {
                get { return 20; }
            }

            public override byte Points
            {
                get { return 255; }
            }

            public override string Symbol
            {
                get { return Symbols.CitizensElbow; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.CitizensElbow; }
            }

            public override bool NoNudge
            {
                get { return true; }
            }

            public override bool InterruptedByVictimDefeat
            {
                get { return false; }
            }

            public override bool InterruptedByRelease
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Unlike the other grab searches, it passes true, true and GrabRangeFlags.All to
        /// FindGrabCharacter. At most one victim is still added.
        /// </summary>
        private void State_CitizensElbow_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
        {
            var foundCharacter = FindGrabCharacter(updateContext, Symbols.CitizensElbow, null, true, true, GrabRangeFlags.All);

            if (foundCharacter != null)
                moveVictimList.Add(foundCharacter);
        }

        /// <summary>
        /// Takes hold of the victim found above before executing the grapple.
        /// </summary>
        private void State_CitizensElbow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // we've been granted the victims from the above
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);

            ExecuteGrapple<CitizensElbowVictimState>(updateContext, new TagSet(new[] { Symbols.CitizensElbow }));
        }

        /// <summary>
        /// When the animation ends, Bruno turns around before the hand-off, so he leaves the move
        /// facing the other way. Until then the grapple update runs every tick.
        /// </summary>
        private void State_CitizensElbow_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                facingLeft = !facingLeft;
                ReplaceWithGeneralStateOrJump(updateContext);
            }
            else
                State_GrappleAttack_Update(updateContext);
        }

        #endregion

        #region Acrotactics

        /// <summary>
        /// Running Special start state with zero damage and zero points, and unlock index -1
        /// written as a literal. It implements IAcrotacticsStates, which the three sub-state
        /// entries in the move table name.
        /// </summary>
        private class AcrotacticsState : SplitSpecialAttackState, IAcrotacticsStates
        {
            public override byte Points
            {
                get { return 0; }
            }

            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
            }

            public override string Symbol
            {
                get { return Symbols.Acrotactics; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.AcrotacticsFall; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Also carries IAcrotacticsStates, and reports slot 19 through Move.Acrotactics.
        /// </summary>
        private class AcrotacticsFallState : SplitSpecialAttackFallState, IAcrotacticsStates
        {
            public override string Symbol
            {
                get { return Symbols.AcrotacticsFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Acrotactics; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.AcrotacticsLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Landing stage without the IAcrotacticsStates marker; ReverseAfterCompleting is true.
        /// </summary>
        private class AcrotacticsLandState : SplitSpecialAttackLandState
        {
            public override string Symbol
            {
                get { return Symbols.AcrotacticsLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Acrotactics; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }

            public override bool ReverseAfterCompleting
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Acrotactics Kick sub-state: an air attack with both gravity and horizontal motion turned
        /// off and unlock index -1. It is declared protected, unlike the private states around it.
        /// </summary>
        protected class BladeKickState : SpecialAirAttackState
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
                get { return Symbols.BladeKick; }
            }

            public override int UnlockIndex
            {
                get { return -1; }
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

        #endregion

        #region Moonsault

        /// <summary>
        /// Charge-kick split special: 2 damage, Points 7, slot 22. The start and land states both
        /// report ReverseAfterCompleting true. On the start state it is declared without override,
        /// while the land state overrides the base member.
        /// </summary>
        private class MoonsaultState : SplitSpecialAttackState, IAmASecondaryAttack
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
                get { return (int)Move.Moonsault; }
            }

            public override string Symbol
            {
                get { return Symbols.Moonsault; }
            }

            public override string FallingSymbol
            {
                get { return Symbols.MoonsaultFall; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool ApplyGravity
            {
                get { return false; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }

            public bool ReverseAfterCompleting
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Gravity stage; names MoonsaultLand as its landing symbol.
        /// </summary>
        private class MoonsaultFallState : SplitSpecialAttackFallState
        {
            public override string Symbol
            {
                get { return Symbols.MoonsaultFall; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonsault; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.MoonsaultLand; }
            }

            public override bool ApplyGravity
            {
                get { return true; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Landing stage that also reverses after completing.
        /// </summary>
        private class MoonsaultLandState : SplitSpecialAttackLandState
        {
            public override string Symbol
            {
                get { return Symbols.MoonsaultLand; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Moonsault; }
            }

            public override bool AllowDownedHits
            {
                get { return true; }
            }

            public override bool DownedHitsOnly
            {
                get { return false; }
            }

            public override bool ReverseAfterCompleting
            {
                get { return true; }
            }
        }

        #endregion

        #region Haymaker

        /// <summary>
        /// Plain Special on the ground: 5 damage, Points 15, slot 25. It carries IBreakBlocks and
        /// uses the BrunoHaymaker symbol.
        /// </summary>
        private class HaymakerState : SpecialAttackState, IBreakBlocks
        {
            public override byte BaseDamage
            {
                get { return 5; }
            }

            public override byte Points
            {
                get { return 15; }
            }

            public override string Symbol
            {
                get { return Symbols.BrunoHaymaker; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Haymaker; }
            }
        }

        #endregion

        #region Evade

        /// <summary>
        /// Zero-damage evade with Points 7. It shares slot 24 with EvadeBackwards, and the two
        /// differ only in symbol and move-table input.
        /// </summary>
        private class EvadeForwards : SpecialAttackState
        {
            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override byte Points
            {
                get { return 7; }
            }

            public override string Symbol
            {
                get { return Symbols.EvadeForward; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Evade; }
            }
        }

        /// <summary>
        /// Backward counterpart, bound to Down plus Special with the BlockState argument.
        /// </summary>
        private class EvadeBackwards : SpecialAttackState
        {
            public override byte BaseDamage
            {
                get { return 0; }
            }

            public override byte Points
            {
                get { return 7; }
            }

            public override string Symbol
            {
                get { return Symbols.EvadeBack; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.Evade; }
            }
        }
        #endregion

        #region Poison Mist

        /// <summary>
        /// Up plus Special: 2 damage, Points 7, slot 8. It is a pinned attack with NoNudge and
        /// CanCancel set.
        /// </summary>
        private class PoisonMistState : SpecialAttackState, IAmAPinnedAttack
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override byte Points
            {
                get { return 7; }
            }

            public override string Symbol
            {
                get { return Symbols.PoisonMist; }
            }

            public override int UnlockIndex
            {
                get { return (int)Move.PoisonMist; }
            }

            public override bool CanCancel
            {
                get { return true; }
            }

            public override bool NoNudge
            {
                get { return true; }
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
