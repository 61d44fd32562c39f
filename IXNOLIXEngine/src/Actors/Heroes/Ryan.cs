/*
 * Defines the hero Ryan. Nested state classes each fix an attack's damage, points, animation
 * symbol, unlock index and flags such as gravity or downed-only hits. SetupMoveTable builds one
 * static move table that binds those state classes to buttons, button sequences and movement flags
 * such as grounded, running, airborne, grapple and weapon. The State_ methods are named for a
 * state and a step such as BeginState, Update, AnimationTriggers, MoveCondition or EndState. They
 * restart animations, start grapples, spawn a javelin, steer a slam and re-enter states. The
 * instance fields glitchKicks and grandSlamsLeft carry repeat counts across re-entries of one
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D.Animations;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.Actors.Heroes
{
    public partial class Ryan : Character, ICanBeCloned, IAmHeroAlly
    {
        #region Static Variables

        /// <summary>
        /// Shared by every Ryan instance and handed out by GetMoveTable. In this file it is
        /// assigned only through the out parameter of the MoveTableBuilder constructor in
        /// SetupMoveTable.
        /// </summary>
        static MoveTable moveTable;

        #endregion

        #region Enums

        /// <summary>
        /// The numeric values serve as unlock indices: each state's UnlockIndex returns either -1
        /// or one of these values cast to int. Unlockable moves run from 0 to 21 with no gaps.
        /// </summary>
        public enum Move
        {
            #region Unlocked by Default

            /// <summary>
            /// All six names share the value -1, so as enum values they are equal and cannot be
            /// told apart; -1 is the same number the default states return from UnlockIndex.
            /// </summary>
            Jab = -1, QuickKick = -1, JumpKick = -1, JumpPunch = -1, RunningPunch = -1, GrapplePunch = -1,

            #endregion

            #region Unlocked from Beginning (after tutorial)

            RightJab = 0, Uppercut = 1, ShoveKick = 2, HighKick = 3, SomersaultKick = 4, Backhand = 5, FatalSteps = 6,

            #endregion

            #region Unlocked from Progress

            JumpBackhand = 7, BirdKick = 8, GlitchKick = 9, JavelinMan = 10, AcornBreaker = 11, RollingToss = 12, BackGrappleKick = 13, StoneHands = 14,
            DragonFeet = 15, AcroCircus = 16, AcroVertical = 17, AcroFestival = 18, MongolianChop = 19, GrandSlam = 20, Acroroid = 21

            #endregion
        }

        #endregion

        #region Move State Classes

        /// <summary>
        /// A plain grounded attack with base damage 2 and unlock index -1. It is the root of the
        /// Punch chains in the grounded sequencer, and a second Punch can lead to another Jab.
        /// </summary>
        class JabState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.Jab; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// Third hit of the Punch-Punch-Punch chain and a follow-up to QuickKick. It unlocks at
        /// index 0.
        /// </summary>
        class RightJabState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.RightJab; } }
            public override int UnlockIndex { get { return (int)Move.RightJab; } }
        }

        /// <summary>
        /// Ends two grounded chains, after RightJab and after ShoveKick. Its symbol is
        /// RyanUppercut, not a plain Uppercut symbol.
        /// </summary>
        class UppercutState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.RyanUppercut; } }
            public override int UnlockIndex { get { return (int)Move.Uppercut; } }
        }

        /// <summary>
        /// Default kick with base damage 2. It starts every grounded Kick chain and also appears in
        /// the middle of the long mixed chain.
        /// </summary>
        class QuickKickState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.QuickKick; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// Reached only as Kick, Punch, Kick in the grounded sequencer, and followed by Uppercut on
        /// Punch.
        /// </summary>
        class ShoveKickState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.ShoveKick; } }
            public override int UnlockIndex { get { return (int)Move.ShoveKick; } }
        }

        /// <summary>
        /// Second step of the kick chains, reached from QuickKick on Kick. It leads to
        /// SomersaultKick on another Kick.
        /// </summary>
        class HighKickState : Character.AttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.HighKick; } }
            public override int UnlockIndex { get { return (int)Move.HighKick; } }
        }

        /// <summary>
        /// Finisher with base damage 5. It turns ApplyGravity off, unlike the plain melee states
        /// that keep the base value.
        /// </summary>
        class SomersaultKickState : Character.AttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.SomersaultKick; } }
            public override int UnlockIndex { get { return (int)Move.SomersaultKick; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Inherits damage 5, symbol and gravity setting from SomersaultKickState, but returns
        /// unlock index -1 and carries IIgnoreMoveList. The table binds it to Kick in either
        /// grapple direction.
        /// </summary>
        class GrappleSomersaultKickState : SomersaultKickState, IIgnoreMoveList
        {
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// A secondary attack worth 7 points, bound to Punch and Kick pressed together while
        /// grounded.
        /// </summary>
        class BackhandState : Character.SecondaryAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }

            public override string Symbol { get { return Symbols.Backhand; } }
            public override int UnlockIndex { get { return (int)Move.Backhand; } }
        }

        /// <summary>
        /// First part of a three-part move. FallingSymbol leads to FatalStepsFall, whose
        /// LandingSymbol leads to FatalStepsLand. All three parts share the FatalSteps unlock index
        /// and only hit downed characters.
        /// </summary>
        class FatalStepsState : Character.SplitSpecialAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
            public override int UnlockIndex { get { return (int)Move.FatalSteps; } }

            public override string Symbol { get { return Symbols.FatalSteps; } }
            public override bool ApplyGravity { get { return false; } }
            public override string FallingSymbol { get { return Symbols.FatalStepsFall; } }

            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }

        /// <summary>
        /// Middle part of Fatal Steps. It is the only one of the three with gravity on, and it
        /// hands over to FatalStepsLand through LandingSymbol.
        /// </summary>
        class FatalStepsFallState : Character.SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.FatalStepsFall; } }
            public override int UnlockIndex { get { return (int)Move.FatalSteps; } }

            public override string LandingSymbol { get { return Symbols.FatalStepsLand; } }
            public override bool ApplyGravity { get { return true; } }

            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }

        /// <summary>
        /// Last part of Fatal Steps. It keeps the downed-only hit rule of the two earlier parts.
        /// </summary>
        class FatalStepsLandState : Character.SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.FatalStepsLand; } }
            public override int UnlockIndex { get { return (int)Move.FatalSteps; } }

            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }

        /// <summary>
        /// Default air kick. It is bound directly to Kick in the air sequencer and also appears as
        /// the second step of the Punch, Kick, Punch air chain.
        /// </summary>
        class JumpKickState : Character.AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.JumpKick; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// Default air punch that starts the Punch, Kick, Punch air chain.
        /// </summary>
        class JumpPunchState : Character.AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.JumpPunch; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// Air finisher with base damage 5. It is reached after JumpKick in both air chains.
        /// </summary>
        class JumpBackhandState : Character.AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.JumpBackhand; } }
            public override int UnlockIndex { get { return (int)Move.JumpBackhand; } }
        }

        /// <summary>
        /// Running attack on Kick. It starts with gravity off and SlideStop false, then passes to
        /// BirdKickFall and BirdKickLand through the falling and landing symbols.
        /// </summary>
        class BirdKickState : Character.SplitRunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return -1; } }

            public override string Symbol { get { return Symbols.BirdKick; } }
            public override string FallingSymbol { get { return Symbols.BirdKickFall; } }

            public override bool ApplyGravity { get { return false; } }
            public override bool SlideStop { get { return false; } }
        }

        /// <summary>
        /// Gravity-driven middle part of the Bird Kick chain. It leads to BirdKickLand.
        /// </summary>
        class BirdKickFallState : Character.SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.BirdKickFall; } }
            public override int UnlockIndex { get { return (int)Move.BirdKick; } }

            public override string LandingSymbol { get { return Symbols.BirdKickLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        /// <summary>
        /// Landing part of the Bird Kick chain. It adds only a symbol and an unlock index to the
        /// base landing state.
        /// </summary>
        class BirdKickLandState : Character.SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.BirdKickLand; } }
            public override int UnlockIndex { get { return (int)Move.BirdKick; } }
        }

        /// <summary>
        /// Default running attack on Punch in the running sequencer.
        /// </summary>
        class RunningPunchState : Character.RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.RunningPunch; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// A running-attack state with SlideStop off, registered in the air sequencer on Kick. Its
        /// MoveCondition and Update below limit it to near the ground and to three kicks in a row.
        /// </summary>
        class GlitchKickState : Character.RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.GlitchKick; } }
            public override int UnlockIndex { get { return (int)Move.GlitchKick; } }

            public override bool SlideStop { get { return false; } }
        }

        /// <summary>
        /// Throwing attack bound to Special while grappling from the front. Its begin and trigger
        /// handlers turn the victim around and launch the victim along with a spawned javelin.
        /// </summary>
        class JavelinManState : Character.AttackState, Character.IAmAThrowingAttack
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.JavelinMan; } }
            public override int UnlockIndex { get { return (int)Move.JavelinMan; } }
        }

        /// <summary>
        /// Grapple attack on downed characters with ReleaseWhenDone false. The hold is dropped
        /// instead in its AnimationTriggers handler on the ThrowRelease trigger.
        /// </summary>
        class AcornBreakerState : Character.GrappleAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.AcornBreaker; } }
            public override int UnlockIndex { get { return (int)Move.AcornBreaker; } }
            public override bool ReleaseWhenDone { get { return false; } }
        }

        /// <summary>
        /// Grapple throw with damage 5 and ReleaseWhenDone true. Its trigger handler also releases
        /// the held character on ThrowRelease.
        /// </summary>
        class RollingTossState : Character.GrappleAttackState, Character.IAmAThrowingAttack
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RollingToss; } }
            public override int UnlockIndex { get { return (int)Move.RollingToss; } }
            public override bool ReleaseWhenDone { get { return true; } }
        }

        /// <summary>
        /// Empty subclass so that Kick plus Right gets its own table entry and its own BeginState
        /// handler.
        /// </summary>
        class RollingTossForwardsState : RollingTossState { }

        /// <summary>
        /// Empty subclass for Kick plus Left. Its BeginState flips Ryan's facing before the shared
        /// grapple starts.
        /// </summary>
        class RollingTossBackwardsState : RollingTossState { }

        /// <summary>
        /// Default front-grapple attack on Punch. Its BeginState starts the grapple with
        /// GrapplePunchVictimState.
        /// </summary>
        class GrapplePunchState : Character.GrappleAttackState
        {
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.GrapplePunch; } }
            public override int UnlockIndex { get { return -1; } }
        }

        /// <summary>
        /// Grapple attack from behind on Punch, with base damage 5.
        /// </summary>
        class BackGrappleKickState : Character.GrappleAttackState
        {
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.BackGrappleKick; } }
            public override int UnlockIndex { get { return (int)Move.BackGrappleKick; } }
        }


        /// <summary>
        /// Special worth 15 points with unlock index -1 and CanCancel on. It is bound to Down plus
        /// Special while grounded.
        /// </summary>
        protected class StoneHandsState : Character.SpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.RyanStoneHands; } }
            public override int UnlockIndex { get { return -1; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Special on plain Special while grounded. It also carries the IProtoAttack marker.
        /// </summary>
        protected class DragonFeetState : Character.SpecialAttackState, IProtoAttack
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.RyanDragonFeet; } }
            public override int UnlockIndex { get { return (int)Move.DragonFeet; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Special on Right plus Special with gravity off. Its Update drops into FallingState at
        /// frame 12 if Ryan is no longer on the ground.
        /// </summary>
        protected class AcroCircusState : Character.SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.RyanAcroCircus; } }
            public override int UnlockIndex { get { return (int)Move.AcroCircus; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Split special on Up plus Special. The IAcroVertical marker it shares with its fall part
        /// is the interface type passed in the AcroFestival table entry that uses MoveFlags.State.
        /// </summary>
        class AcroVerticalState : Character.SplitSpecialAttackState, IAmAPinnedAttack, IAcroVertical
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return (int)Move.AcroVertical; } }

            public override string Symbol { get { return Symbols.AcroVertical; } }
            public override string FallingSymbol { get { return Symbols.AcroVerticalFall; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Falling part of Acro Vertical, with gravity on and CanCancel on. It leads to
        /// AcroVerticalLand through LandingSymbol.
        /// </summary>
        class AcroVerticalFallState : Character.SplitSpecialAttackFallState, IAcroVertical
        {
            public override string Symbol { get { return Symbols.AcroVerticalFall; } }
            public override int UnlockIndex { get { return (int)Move.AcroVertical; } }

            public override string LandingSymbol { get { return Symbols.AcroVerticalLand; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return true; } }
        }

        /// <summary>
        /// Landing part of Acro Vertical.
        /// </summary>
        class AcroVerticalLandState : Character.SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.AcroVerticalLand; } }
            public override int UnlockIndex { get { return (int)Move.AcroVertical; } }
        }

        /// <summary>
        /// Special with gravity off. It is registered twice: on Special in the air sequencer, and
        /// in a separate airborne entry tied to IAcroVertical.
        /// </summary>
        class AcroFestivalState : Character.SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.AcroFestival; } }
            public override int UnlockIndex { get { return (int)Move.AcroFestival; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Airborne charge move worth 31 points with damage 10. It turns off both gravity and
        /// horizontal motion.
        /// </summary>
        class MongolianChopState : Character.SpecialAirAttackState
        {
            public override byte Points { get { return 31; } }
            public override byte BaseDamage { get { return 10; } }

            public override string Symbol { get { return Symbols.MongolianChop; } }
            public override int UnlockIndex { get { return (int)Move.MongolianChop; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool ApplyHorizontalMotion { get { return false; } }
        }

        /// <summary>
        /// Charge move on Weapon plus Punch worth 15 points. State_GrandSlam_MoveCondition allows
        /// it only while a Bat is held.
        /// </summary>
        class GrandSlamState : Character.SpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 2; } }

            public override string Symbol { get { return Symbols.GrandSlam; } }
            public override int UnlockIndex { get { return (int)Move.GrandSlam; } }
        }

        /// <summary>
        /// Weapon-swing version of Grand Slam. It implements IAmASpecialAttack, so Points is a
        /// plain property rather than an override. Its handlers repeat the swing up to three times
        /// using grandSlamsLeft.
        /// </summary>
        class GrandSlamClassicState : Character.SwingWeaponState, Character.IAmASpecialAttack, Character.IIgnoreMoveList
        {
            public byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }

            public override string Symbol { get { return Symbols.GrandSlamClassic; } }
            public override int UnlockIndex { get { return (int)Move.GrandSlam; } }
        }

        /// <summary>
        /// Points 255, the largest byte value, and damage 0. The hit damage comes from
        /// AcroroidSlamState, which Update enters after moving Ryan up to the ceiling.
        /// </summary>
        class AcroroidState : Character.SpecialAttackState
        {
            public override byte Points { get { return 255; } }
            public override byte BaseDamage { get { return 0; } }

            public override string Symbol { get { return Symbols.Acroroid; } }
            public override int UnlockIndex { get { return (int)Move.Acroroid; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Damage 20 with downed-only hits, marked IIgnoreMoveList so it is reached only from
        /// Acroroid. The player can steer it sideways in its Update.
        /// </summary>
        class AcroroidSlamState : Character.SplitAttackState, Character.IIgnoreMoveList
        {
            public override byte BaseDamage { get { return 20; } }

            public override string Symbol { get { return Symbols.AcroroidSlam; } }
            public override int UnlockIndex { get { return (int)Move.Acroroid; } }

            public override string FallingSymbol { get { return Symbols.AcroroidSlamFall; } }
            public override bool ApplyGravity { get { return true; } }

            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }

        /// <summary>
        /// Falling part of the Acroroid slam, also steerable. It leads to AcroroidSlamLand.
        /// </summary>
        class AcroroidSlamFallState : Character.SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.AcroroidSlamFall; } }
            public override int UnlockIndex { get { return (int)Move.Acroroid; } }

            public override string LandingSymbol { get { return Symbols.AcroroidSlamLand; } }
        }

        /// <summary>
        /// Landing part of the Acroroid slam.
        /// </summary>
        class AcroroidSlamLandState : Character.SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.AcroroidSlamLand; } }
            public override int UnlockIndex { get { return (int)Move.Acroroid; } }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Identifies this character as CharacterType.Ryan.
        /// </summary>
        public override CharacterType Type { get { return CharacterType.Ryan; } }
        /// <summary>
        /// Counts GlitchKick entries in a row. BeginState increments it, Update allows a new kick
        /// only while it is below 3, and EndState resets it to 0 when the next state is a different
        /// one.
        /// </summary>
        byte glitchKicks = 0;
        /// <summary>
        /// Extra swings still due in GrandSlamClassic. The first entry sets it to 2 and each
        /// re-entry from Update decrements it, so a full run is 3 swings.
        /// </summary>
        byte grandSlamsLeft;

        #endregion Properties

        #region GameConstruction

        /// <summary>
        /// A function that constructs the Ryan character object.
        /// </summary>
        public static Ryan Create(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            // Builds Ryan from the ryan definitions with canonical naming.
            return CharacterFactory.Character<Ryan>(updateContext, position, NamingType.Canonical, controllerType, team,
                updateContext.GameState.definitions.ryan);
        }

        /// <summary>
        /// Builds a clone from the ryanClone definitions with no naming, then marks it as a clone.
        /// </summary>
        public static Ryan CreateClone(UpdateContext updateContext, Pixel3D.Position position,
            ControllerType controllerType, Team team)
        {
            // The cast to ICanBeCloned is needed to set IsClone, because the property is
            // implemented explicitly.
            Ryan r = CharacterFactory.Character<Ryan>(updateContext, position, NamingType.None, controllerType, team,
                updateContext.GameState.definitions.ryanClone);
            ((ICanBeCloned)r).IsClone = true;
            return r;
        }

        /// <summary>
        /// Explicit interface property. It is reachable only through an ICanBeCloned reference and
        /// defaults to false.
        /// </summary>
        bool ICanBeCloned.IsClone { get; set; }

        #endregion GameConstruction

        #region Universal Methods

        /// <summary>
        /// Ryan may taunt in any context; the update context is not consulted.
        /// </summary>
        public override bool CanTaunt(UpdateContext updateContext)
        {
            return true;
        }

        /// <summary>
        /// When Ryan holds a Weapon, returns a new tag set that adds the InAir symbol to the given
        /// set. Otherwise the original set is returned unchanged.
        /// </summary>
        private TagSet State_GrandSlam_AddVictimContextTo(TagSet tagSet, UpdateContext updateContext) 
        {
            Weapon w = HeldActor as Weapon;
            if (w != null) { return new TagSet(tagSet, Symbols.InAir); }
            return tagSet;
        }

        #endregion

        #region Animation Stuff

        public Ryan(AnimationSet animationSet) : base(animationSet) { }
        /// <summary>
        /// 120, the same charge count passed to the three AddChargeMove calls in SetupMoveTable.
        /// </summary>
        protected override int ChargePunchTime
        {
            get
            {
                return 120;
            }
        }

        /// <summary>
        /// Plays the punch flash only when a charge move is available. That means Grand Slam
        /// unlocked with a Weapon in hand, or otherwise Mongolian Chop unlocked. With Grand Slam
        /// unlocked but no weapon held, the Mongolian Chop check still applies.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            if (IsMoveUnlocked((int)Move.GrandSlam) && HeldActor is Weapon)
            {
                FlashTickPunch(updateContext);
            }
            else if (IsMoveUnlocked((int)Move.MongolianChop))
            {
                FlashTickPunch(updateContext);
            }
        }

        #endregion

        #region MoveTable Methods

        /// <summary>
        /// Returns the shared static table, or null if SetupMoveTable has never run.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Fills moveTable through the builder's out parameter, then returns it. The standard moves
        /// go in first, then Ryan's grapple, weapon, grounded, running and airborne entries.
        /// </summary>
        static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Ryan> table = new MoveTableBuilder<Ryan>(out moveTable);
            Ryan.MoveTableAddStandardMoves(table);

            #region Default Actions

            // Grapple Defaults
            table.Add<GrapplePunchState>(MoveFlags.GrappleFront, PlayerButton.Punch);

            #endregion

            #region Base Actions

            // Specials
            table.Add<JavelinManState>(MoveFlags.GrappleFront, PlayerButton.Special);
            // Grapple entries use MoveFlags to tell directions apart. GrappleFront binds Punch to
            // GrapplePunch and Special to JavelinMan, while GrappleBack binds Punch to
            // BackGrappleKick.
            table.Add<BackGrappleKickState>(MoveFlags.GrappleBack, PlayerButton.Punch);
            // GrappleBoth applies in either grapple direction. A plain Kick gives the somersault
            // kick, and Kick combined with Right or Left gives the matching Rolling Toss subclass.
            table.Add<GrappleSomersaultKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);
            table.Add<RollingTossForwardsState>(MoveFlags.GrappleBoth, Character.Combine(PlayerButton.Kick, PlayerButton.Right));
            table.Add<RollingTossBackwardsState>(MoveFlags.GrappleBoth, Character.Combine(PlayerButton.Kick, PlayerButton.Left));

            // Weapon
            table.AddChargeMove<GrandSlamClassicState>(MoveFlags.Weapon, PlayerButton.Punch, 120);
            // GrandSlamClassicState and GrandSlamState share the same Weapon plus Punch charge of
            // 120. State_GrandSlam_MoveCondition further requires a Bat.
            table.AddChargeMove<GrandSlamState>(MoveFlags.Weapon, PlayerButton.Punch, 120);

            #endregion

            #region Sequence Actions

            {
                // Each Sequence call returns a node that can take further Sequence calls, building
                // combo trees. Several blocks below start again from the same root, such as Jab on
                // Punch or QuickKick on Kick, to add more follow-ups.
                MoveSequencer<Ryan> groundedSequencer = table.CreateSequencer(MoveFlags.Grounded);
                groundedSequencer.Sequence<DragonFeetState>(PlayerButton.Special);
                groundedSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
                {
                    // Punch four times gives Jab, Jab, RightJab, Uppercut.
                    var punch = groundedSequencer.Sequence<JabState>(PlayerButton.Punch);
                    var jab = punch.Sequence<JabState>(PlayerButton.Punch);
                    var rightJab = jab.Sequence<RightJabState>(PlayerButton.Punch);
                    rightJab.Sequence<UppercutState>(PlayerButton.Punch);
                }
                {
                    // Kick three times gives QuickKick, HighKick, SomersaultKick.
                    var quickKick = groundedSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
                    var highKick = quickKick.Sequence<HighKickState>(PlayerButton.Kick);
                    highKick.Sequence<SomersaultKickState>(PlayerButton.Kick);
                }

                {
                    // Punch, Punch, Kick gives Jab, Jab, SomersaultKick.
                    var punch = groundedSequencer.Sequence<JabState>(PlayerButton.Punch);
                    var jab = punch.Sequence<JabState>(PlayerButton.Punch);
                    jab.Sequence<SomersaultKickState>(PlayerButton.Kick);
                }
                {
                    // Kick, Punch, Kick, Punch gives QuickKick, RightJab, ShoveKick, Uppercut.
                    var quickKick = groundedSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
                    var rightJab = quickKick.Sequence<RightJabState>(PlayerButton.Punch);
                    var shoveKick = rightJab.Sequence<ShoveKickState>(PlayerButton.Kick);
                    shoveKick.Sequence<UppercutState>(PlayerButton.Punch);
                }
                {
                    // Punch, Kick, Punch, Kick, Kick, Kick gives Jab, QuickKick, RightJab,
                    // QuickKick, HighKick, SomersaultKick.
                    var punch = groundedSequencer.Sequence<JabState>(PlayerButton.Punch);
                    var quickKick = punch.Sequence<QuickKickState>(PlayerButton.Kick);
                    var rightJab = quickKick.Sequence<RightJabState>(PlayerButton.Punch);
                    var kick = rightJab.Sequence<QuickKickState>(PlayerButton.Kick);
                    var highKick = kick.Sequence<HighKickState>(PlayerButton.Kick);
                    highKick.Sequence<SomersaultKickState>(PlayerButton.Kick);
                }
                // Secondary Actions
                groundedSequencer.Sequence<BackhandState>(Character.Combine(PlayerButton.Punch, PlayerButton.Kick));
                // Combined inputs pick single grounded specials. Down and Special give StoneHands,
                // Right and Special give AcroCircus, Up and Special give AcroVertical, and Punch
                // and Special give Acroroid.
                groundedSequencer.Sequence<StoneHandsState>(Character.Combine(PlayerButton.Down, PlayerButton.Special));
                groundedSequencer.Sequence<AcroCircusState>(Character.Combine(PlayerButton.Right, PlayerButton.Special));
                groundedSequencer.Sequence<AcroVerticalState>(Character.Combine(PlayerButton.Up, PlayerButton.Special));
                groundedSequencer.Sequence<AcroroidState>(Character.Combine(PlayerButton.Punch, PlayerButton.Special));


                // directional special action
                table.Add<FatalStepsState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Kick);
                // Down plus Kick with a hint that a downed character is needed.
                // State_AcornBreaker_MoveFindVictims looks for one only at downed head or feet
                // range.
                table.Add<AcornBreakerState>(MoveFlags.Grounded | MoveFlags.HintRequireDownedCharacter, Character.Combine(PlayerButton.Down, PlayerButton.Kick));

                {
                    // While running, Punch gives RunningPunch and Kick gives BirdKick.
                    MoveSequencer<Ryan> runningSequencer = table.CreateSequencer(MoveFlags.Running);
                    runningSequencer.Sequence<RunningPunchState>(PlayerButton.Punch);
                    runningSequencer.Sequence<BirdKickState>(PlayerButton.Kick);
                }
            }
            // Airborne Chargeable
            table.AddChargeMove<MongolianChopState>(MoveFlags.Airborne, PlayerButton.Punch, 120);
            {
                #region Air Actions

                // In the air, Punch, Kick, Punch gives JumpPunch, JumpKick, JumpBackhand, and
                // Kick, Punch gives JumpKick, JumpBackhand. GlitchKick is also on Kick and is
                // limited by its MoveCondition.
                MoveSequencer<Ryan> airSequencer = table.CreateSequencer(MoveFlags.Airborne);
                airSequencer.Sequence<JumpKickState>(PlayerButton.Kick);
                {
                    var punch = airSequencer.Sequence<JumpPunchState>(PlayerButton.Punch);
                    var kick = punch.Sequence<JumpKickState>(PlayerButton.Kick);
                    kick.Sequence<JumpBackhandState>(PlayerButton.Punch);
                }
                airSequencer.Sequence<JumpKickState>(PlayerButton.Kick).Sequence<JumpBackhandState>(PlayerButton.Punch);
                airSequencer.Sequence<GlitchKickState>(PlayerButton.Kick);
                airSequencer.Sequence<AcroFestivalState>(PlayerButton.Special);

                #endregion

                // A separate airborne AcroFestival entry on Special, with a value of 255 and the
                // IAcroVertical type passed alongside MoveFlags.State.
                table.Add<AcroFestivalState>(MoveFlags.Airborne | MoveFlags.State, PlayerButton.Special, 255, typeof(IAcroVertical));
            }
            #endregion

            // Returns the same table the builder wrote into the static field.
            return moveTable;
        }

        #region Grounded Attacks

        #region Melee

        /// <summary>
        /// From here to JumpBackhand, each begin handler only passes its state's symbol to
        /// ResetAnimation on entry.
        /// </summary>
        void State_Jab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Jab);
        }

        void State_RightJab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.RightJab);
        }

        void State_Uppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.RyanUppercut);
        }

        void State_QuickKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.QuickKick);
        }

        void State_ShoveKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.ShoveKick);
        }

        void State_HighKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.HighKick);
        }

        void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }

        void State_JumpPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpPunch);
        }

        void State_JumpBackhand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpBackhand);
        }
        #endregion

        #region Special/Directional

        /// <summary>
        /// Allows GlitchKick only within 20 units above the ground. For example, with ground height
        /// 100, Y of 115 gives 15 and passes, while Y of 130 gives 30 and fails. The moveSelection
        /// flag is not used.
        /// </summary>
        private bool State_GlitchKick_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            CharacterPhysicsInfo info = new CharacterPhysicsInfo(animationSet, this);
            int groundHeight = CharacterPhysics.GroundHeight(ref info, updateContext.physics, position, false);
            return (position.Y - groundHeight <= 20);
        }

        /// <summary>
        /// Counts this kick before running the shared running-attack start, so the first GlitchKick
        /// leaves the count at 1.
        /// </summary>
        void State_GlitchKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.glitchKicks++;
            State_RunningAttack_BeginState(updateContext, previousState);
        }

        void State_GlitchKick_Update(UpdateContext updateContext)
        {
            // Re-enters GlitchKick when fewer than three kicks have run, the animation is past
            // frame 4 and Kick was just pressed; otherwise the normal attack update runs. The
            // counter goes 1, 2, 3, and after that further presses fall through to the normal
            // update.
            if (this.glitchKicks < 3 && currentAnimation.frame>4 && updateContext.input.WentDown(
                PlayerButton.Kick))
            {
                this.SetState<GlitchKickState>(updateContext, true);
            } else this.State_Attack_Update(updateContext);
        }

        void State_GlitchKick_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // A re-entry ends with a next state equal to the current one, so the count survives.
            // Leaving for any other state clears it, and the next GlitchKick starts again at 1.
            if (nextState != this.CurrentState) this.glitchKicks = 0;
            this.State_RunningAttack_EndState(updateContext, nextState);
        }

        void State_JavelinMan_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Restarts the JavelinMan animation. When the current state is JavelinManState, turns
            // the held character to face the other way, or switches to GrabFailState if no
            // Character is held. It then starts the grapple with JavelinManVictimState tagged
            // JavelinMan.
            ResetAnimation(updateContext, Symbols.JavelinMan);
            //Code to flip the character around if the state is JavelinManState
            if (CurrentState is JavelinManState)
            {
                Character heldChar = HeldActor as Character;
                if (heldChar != null)
                {
                    heldChar.facingLeft = !heldChar.facingLeft;
                }
                else
                {
                    SetState<GrabFailState>(updateContext);
                }
                ExecuteGrapple<JavelinManVictimState>(updateContext, new TagSet(Symbols.JavelinMan));
            }
        }

        void State_JavelinMan_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // On the ThrowRelease trigger with a Character held, spawns a JavelinMan effect at
            // offset (-30, 8) in Ryan's facing. It then releases the victim and places it at X
            // minus 30, Y plus 15 and the same Z. For example, Ryan at (500, 0, 200) puts the
            // victim at (470, 15, 200). Finally it throws the victim with this attack's damage and
            // sets JavelinManVictimFlyingState.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character heldChar = HeldActor as Character;
                if (heldChar != null)
                {
                    #region Character Javelin
                    JavelinMan javelin = JavelinMan.Create(updateContext, this, -30, 8, facingLeft);
                    updateContext.Spawn(javelin);
                    ReleaseHoldOn(updateContext, heldChar);
                    heldChar.position.X = position.X - 30;
                    heldChar.position.Y = position.Y + 15;
                    heldChar.position.Z = position.Z;
                    ThrowCharacterLikeJavelin(updateContext, heldChar, GetDamage(updateContext), true);
                    heldChar.SetState<JavelinManVictimFlyingState>(updateContext);
                    #endregion
                }
                else
                {
                    // No Character held when the trigger fires, so the attack turns into a failed
                    // grab.
                    SetState<GrabFailState>(updateContext);
                }

            }
        }

        void State_AcornBreaker_MoveFindVictims(StateProvider.State state, UpdateContext updateContext,
            List<Actor> moveVictimList)
        {
            // Searches for one grabbable character, accepting only the downed head or downed feet
            // grab ranges. It adds at most that one to the list and leaves the list empty when
            // none is found.
            Character c = FindGrabCharacterWithFacing(updateContext, Symbols.AcornBreaker, null, false, false, true,
                true, GrabRangeFlags.DownedHead | GrabRangeFlags.DownedFeet);
            if (c != null) moveVictimList.Add(c);
        }

        void State_AcornBreaker_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Expects MoveFindVictims to have put a character in the victim list and takes hold of
            // index 0 before starting the grapple.
            AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
            ExecuteGrapple<AcornBreakerVictimState>(updateContext, new TagSet(Symbols.AcornBreaker));
        }

        protected void State_AcornBreaker_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // If the held actor is no longer a Character by the release trigger, Ryan leaves
                // the move for a general state or a jump, and nothing is released.
                if (HeldActor as Character == null)
                {
                    ReplaceWithGeneralStateOrJump(updateContext);
                    return;
                }
                // The AcornBreaker generally drops the held character here.
                ReleaseHoldOn(updateContext, HeldActor);
            }
        }

        /// <summary>
        /// Starts the toss grapple in Ryan's current facing.
        /// </summary>
        protected void State_RollingTossForwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<RollingTossVictimState>(updateContext, new TagSet(Symbols.RollingToss));
        }

        protected void State_RollingTossBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Facing flips before the grapple starts, so the same victim state runs with Ryan
            // turned around.
            facingLeft = !facingLeft;
            ExecuteGrapple<RollingTossVictimState>(updateContext, new TagSet(Symbols.RollingToss));
        }

        void State_RollingToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // Releases only when a Character is held on ThrowRelease; otherwise the trigger does
            // nothing here.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character heldChar = HeldActor as Character;
                if (heldChar != null)
                {
                    ReleaseHoldOn(updateContext, heldChar);
                }
            }
        }

        void State_GrapplePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Starts the front-grapple punch with GrapplePunchVictimState and the GrapplePunch
            // tag.
            ExecuteGrapple<GrapplePunchVictimState>(updateContext, new TagSet(Symbols.GrapplePunch));
        }

        void State_BackGrappleKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Starts the back-grapple kick with BackGrappleKickVictimState and the BackGrappleKick
            // tag.
            ExecuteGrapple<BackGrappleKickVictimState>(updateContext, new TagSet(Symbols.BackGrappleKick));
        }

        void State_StoneHands_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.RyanStoneHands);
        }

        void State_DragonFeet_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.RyanDragonFeet);
        }

        void State_AcroCircus_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.RyanAcroCircus);
        }
        void State_AcroCircus_Update(UpdateContext updateContext)
        {
            // At frame 12, if Ryan has left the ground, switches to FallingState and skips the
            // special-attack update for this tick. The check runs on every tick spent on frame 12.
            if (currentAnimation.frame == 12 && !this.OnGround)
            {
                SetState<FallingState>(updateContext);
                return;
            }
            this.State_SpecialAttack_Update(updateContext);
        }

        void State_AcroFestival_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.AcroFestival);
        }

        /// <summary>
        /// Grand Slam is offered only while the held actor is a Bat.
        /// </summary>
        bool State_GrandSlam_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            return HeldActor is Bat;
        }

        void State_GrandSlamClassic_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // On the first entry, from any other state, sets two extra swings. With a Weapon held,
            // it restarts the weapon's SwingWeapon animation and Ryan's own GrandSlamClassic
            // animation. With a Character held, it switches to ThrowWeaponState if that character
            // is on someone or getting up, or otherwise plays the current special attack's symbol.
            // With nothing held, nothing is restarted.
            if (!(previousState is GrandSlamClassicState))
            {
                grandSlamsLeft = 2;
                Weapon w = HeldActor as Weapon;
                if (w != null)
                {
                    HeldActor.ResetAnimation(new TagSet(Symbols.SwingWeapon), updateContext);
                    ResetAnimation(updateContext, Symbols.GrandSlamClassic);
                }
                else
                {
                    Character c = HeldActor as Character;
                    if (c != null)
                    {
                        if (c.CurrentState is IAmOnSomeone || c.CurrentState is IAmGettingUp)
                        {
                            SetState<ThrowWeaponState>(updateContext);
                        }
                        else
                        {
                            ResetAnimation(updateContext, ((IAmASpecialAttack)CurrentState).Symbol);
                        }
                    }
                }
            }
            else
            {
                // A re-entry from Update restarts only Ryan's animation, not the weapon's.
                ResetAnimation(new TagSet(Symbols.GrandSlamClassic), updateContext);
            }
        }
        void State_GrandSlamClassic_Update(UpdateContext updateContext)
        {
            // After each finished swing, re-enters the state while swings remain and then
            // decrements the count. The count goes 2, 1, 0, giving three swings; after that the
            // regular swing-weapon update takes over.
            if (currentAnimation.Done && grandSlamsLeft > 0)
            {
                SetState<GrandSlamClassicState>(updateContext, true);
                grandSlamsLeft--;
            }
            else State_SwingWeapon_Update(updateContext);
        }

        void State_Acroroid_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Acroroid);
        }

        void State_Acroroid_Update(UpdateContext updateContext)
        {
            // Sets six white-flash frames once, on tick 0 of frame 5.
            if (currentAnimation.tick == 0 && currentAnimation.frame == 5)
            {
                whiteFlashFrames = 6;
            }
            // When the animation ends, searches for a ceiling between Y plus the character height
            // and 3000 above that, over Ryan's X extent at his Z. Ryan is moved up toward it, then
            // switches to the slam. For example, Y of 0 and height 60 search from 60 to 3060. The
            // special-attack update below still runs in this same tick.
            if (currentAnimation.Done)
            {
                // Get cieling height and jump to it.
                CharacterPhysicsInfo state = new CharacterPhysicsInfo(animationSet, this);
                int groundHeight = position.Y + state.height;
                int rangeMax = groundHeight + 3000;
                int ceilingHeight = updateContext.physics.GetCeilingHeightInXRange(position.X + state.startX,
                                                                                   position.X + state.endX,
                                                                                   position.Z, groundHeight,
                                                                                   rangeMax, state.owner, false);
                CharacterPhysics.TryMoveVertical(ref state, updateContext.physics, ceilingHeight, ref position, false);

                // When you hit the cieling, enter state AcroroidSlamState
                SetState<AcroroidSlamState>(updateContext);
            }
            State_SpecialAttack_Update(updateContext);
        }

        void State_AcroroidSlam_Update(UpdateContext updateContext)
        {
            // Lets the player steer Ryan horizontally during the slam, before the shared
            // split-attack update runs.
            Point simpleMovement = updateContext.input.GetSimpleMovement();
            MoveHorizontalByInput(updateContext, simpleMovement, true);
            State_SplitAttack_Update(updateContext);
        }

        void State_AcroroidSlamFall_Update(UpdateContext updateContext)
        {
            // Keeps the same horizontal steering during the falling part of the slam.
            Point simpleMovement = updateContext.input.GetSimpleMovement();
            MoveHorizontalByInput(updateContext, simpleMovement, true);
            State_SplitFallAttack_Update(updateContext);
        }

        #endregion

        #endregion

        #endregion
    }
}
