/*
 * Defines Alexis, a character who can be spawned as a regular character or as a boss, and the rest
 * of what she does: her state handlers, her attack states and the move table that maps buttons to
 * those attacks. A `normal` flag switches idle and walking to separate animations and to marker
 * states that can't be hit, hurt or grabbed. Cat attacks spawn projectiles on the `ThrowRelease`
 * animation trigger, and each has a matching prediction method that must use the same offsets and
 * numbers. After a double jump, every jump and fall update also runs `AcroCircusTick`, which
 * attacks on every frame using a frame-parity trigger list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Bosses
{
    /// <summary>
    /// Alexis overrides the base character's state handlers, move table, charge times and
    /// double-jump ability.
    /// </summary>
    public sealed class Alexis : Character, IAmFemale
    {
        public override CharacterType Type { get { return CharacterType.Alexis; } }

        /// <summary>
        /// Shared by every Alexis and filled only by `SetupMoveTable`, through the builder's out
        /// parameter. Until that has run, `GetMoveTable` returns null.
        /// </summary>
        private static MoveTable moveTable;

        public Alexis(Pixel3D.Animations.AnimationSet animationSet)
            : base(animationSet)
        {
        }

        /// <summary>
        /// Unlike the animation-set constructor above, this one puts the new character straight
        /// into the ambulator idle state.
        /// </summary>
        public Alexis(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<Ambulator.IdleState>(updateContext, false);
        }

        /// <summary>
        /// Builds through the factory with canonical naming, then replaces the name with the
        /// definitions' unknown name, so she does not show under her canonical name.
        /// </summary>
        public static Alexis Create(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            Alexis alexis = CharacterFactory.Character<Alexis>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.alexis);
            alexis.Name = updateContext.Definitions.unknownName;

            return alexis;
        }

        /// <summary>
        /// Uses the boss factory, which takes no controller type, and applies the same unknown-name
        /// override as `Create`.
        /// </summary>
        public static Alexis CreateBoss(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            Alexis bossAlexis = CharacterFactory.Boss<Alexis>(updateContext, position, team, updateContext.GameState.definitions.alexis);
            bossAlexis.Name = updateContext.Definitions.unknownName;

            return bossAlexis;
        }

        #region Normal form
        /// <summary>
        /// Switches Alexis into her non-combat form. Wandering then uses the `NormalIdle`
        /// animation, walking goes to `NormalWalkState`, and move preference becomes `Walk`.
        /// </summary>
        public bool normal = false;

        // These states don't require a symbol and are used internally.

        public class NormalIdleState: StateProvider.State, Ambulator.ICantBeHit, Ambulator.ICantBeHurt, ICantBeGrabbed
        {
        }

        /// <summary>
        /// Has an empty body like the other marker states here. Its animation and update logic live
        /// in the `State_NormalWalk_*` handlers below.
        /// </summary>
        public class NormalWalkState : StateProvider.State, Ambulator.ICantBeHit, Ambulator.ICantBeHurt, ICantBeGrabbed
        {
        }

        /// <summary>
        /// When `normal` is false, the base preference is used unchanged.
        /// </summary>
        public override MovePreference GetMovePreference()
        {
            if (normal)
                return MovePreference.Walk;
            return base.GetMovePreference();
        }

        private void State_Wander_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Chooses between the normal-form and combat idle animations on each entry to
            // wandering.
            SetAnimationSingleTag(normal ? Symbols.NormalIdle : Symbols.Idle, updateContext);
        }

        private void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // In normal form, base walking setup is skipped entirely and control jumps to the
            // normal walk state. Otherwise the base walking start runs.
            if (normal)
                _DirectlySetState(GetState<NormalWalkState>(), updateContext, false);
            else
                base.State_Walking_BeginState(updateContext, previousState);
        }

        public class AngryState : StateProvider.State, Ambulator.ICantBeHit, Ambulator.ICantBeHurt, ICantBeGrabbed
        {
        }

        private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The entrance always uses the combat idle animation, whatever `normal` is set to.
            SetAnimation(new Pixel3D.TagSet(Symbols.Idle), updateContext);
        }
        #endregion

        /// <summary>
        /// Allows a second jump in the air. `IsInAcroCircus` and the jump handlers below key off
        /// `didDoubleJump`.
        /// </summary>
        public override bool CanDoubleJump
        {
            get
            {
                return true;
            }
        }

        private void State_NormalIdle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.NormalIdle), updateContext);
        }

        private void State_NormalIdle_Update(UpdateContext updateContext)
        {
        }

        private void State_NormalWalk_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.NormalWalk), updateContext);
        }

        private void State_NormalWalk_Update(UpdateContext updateContext)
        {
            // A jump replacement takes priority. Only when no jump happens does the general-state
            // transition run, and it runs on every update of this state.
            if (MotionTryReplaceWithJump(updateContext)) return;
            GoToGeneralState(updateContext);
        }

        private void State_NormalWalk_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }

        private void State_Angry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.Angry), updateContext);
        }

        private void State_Angry_Update(UpdateContext updateContext)
        {
        }

        public class SmileState : StateProvider.State, Ambulator.ICantBeHit, Ambulator.ICantBeHurt, ICantBeGrabbed
        {
        }

        private void State_Smile_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new Pixel3D.TagSet(Symbols.Smile), updateContext);
        }

        private void State_Smile_Update(UpdateContext updateContext)
        {
            // Once the smile animation finishes, Alexis drops into the normal-form idle marker
            // state instead of a combat state.
            if (currentAnimation.Done)
                SetState<NormalIdleState>(updateContext, false);
        }

        /// <summary>
        /// Matches the 90 passed to both `AddChargeMove` calls in `SetupMoveTable`. Keep them equal
        /// if either one changes.
        /// </summary>
        protected override int ChargeKickTime
        {
            get
            {
                return 90;
            }
        }

        protected override int ChargePunchTime
        {
            get
            {
                return 90;
            }
        }

        #region Moves

        /// <summary>
        /// Does not appear in the move table. `AcroCircusTick` uses it to read special-move damage
        /// (base 5) for hits made during a double jump.
        /// </summary>
        public class AcroCircusState : SpecialAttackState, Ambulator.ICanBeJumpedOn
        {
            public override string Symbol { get { return Symbols.Rolling; } }
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
        }

        private class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class HammerPunchState : AttackState
        {
            public override string Symbol { get { return Symbols.HammerPunch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class HighKickState : AttackState
        {
            public override string Symbol { get { return Symbols.HighKick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        /// <summary>
        /// Unlike the split kicks below, this running attack stays under gravity and does not slide
        /// to a stop.
        /// </summary>
        private class RunningFlipKickState : RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RunningFlipKick; } }
            public override bool ApplyGravity { get { return true; } }
            public override bool SlideStop { get { return false; } }
        }

        private class JumpKickState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpKick; } }
        }

        /// <summary>
        /// Rising part of a three-state chain. `FallingSymbol` leads to
        /// `RunningHighFlipKickFallState`, whose `LandingSymbol` leads to
        /// `RunningHighFlipKickLandState`. Gravity is off while rising and on while falling. Base
        /// damage is 5 in all three parts.
        /// </summary>
        private class RunningHighFlipKickState : SplitSpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RunningHighFlipKick; } }
            public override string FallingSymbol { get { return Symbols.RunningHighFlipKickFall; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        private class RunningHighFlipKickFallState : SplitSpecialAttackFallState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RunningHighFlipKickFall; } }
            public override string LandingSymbol { get { return Symbols.RunningHighFlipKickLand; } }
            public override bool ApplyGravity { get { return true; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        private class RunningHighFlipKickLandState : SplitSpecialAttackLandState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RunningHighFlipKickLand; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Same rise, fall and land chain as the running high flip kick, but with base damage 2.
        /// Gravity is off in both the rise and the fall states.
        /// </summary>
        private class DiveKickState : SplitSpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DiveKick; } }
            public override string FallingSymbol { get { return Symbols.DiveKickFall; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        private class DiveKickFallState : SplitSpecialAttackFallState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DiveKickFall; } }
            public override string LandingSymbol { get { return Symbols.DiveKickLand; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        private class DiveKickLandState : SplitSpecialAttackLandState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DiveKickLand; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// The `CanCancel` and `ApplyGravity` settings are shared by all the cat attack states
        /// below, except `CatTrapState`, which leaves gravity at the base default.
        /// </summary>
        public class CatStraightState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.CatStraight; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// The animation is restarted from its start on each entry. Vertical velocity is cleared
        /// only when the current state is a `CatStraightState`.
        /// </summary>
        private void State_CatStraight_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.CatStraight);

            if (this.CurrentState is CatStraightState)
                this.velocityY.Reset();
        }

        private void State_CatStraight_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // The offset 43, 9 must match the `start.Offset` used in
                // `State_CatStraight_MovePrediction`, or the AI danger prediction will be placed
                // away from the real projectile.
                updateContext.Spawn(new CatProjectile(updateContext, this, GetState<CatStraightState>(), 43, 9));
            }
        }

        /// <summary>
        /// Writes the predicted danger of the projectile into `dangerBuffer` and `aim` when the
        /// predicted frame has the release trigger. Unlike the spawning handler, it accepts a null
        /// trigger list and then adds nothing.
        /// </summary>
        private unsafe void State_CatStraight_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte *dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                Projectile.GetPredictionForProjectile(definitions.catProjectile.DefaultAnimation, start.Offset(43, 9, 0), dangerBuffer, aim, 45);
            }
        }

        private class CatStraightAirState : SpecialAirAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.CatStraightAir; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private void State_CatStraightAir_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // The air version spawns from offset 46, 13, which
                // `State_CatStraightAir_MovePrediction` repeats.
                updateContext.Spawn(new CatProjectile(updateContext, this, GetState<CatStraightAirState>(), 46, 13));
            }
        }

        private unsafe void State_CatStraightAir_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                // The final 45 is the same as in the grounded cat straight prediction.
                Projectile.GetPredictionForProjectile(definitions.catProjectile.DefaultAnimation, start.Offset(46, 13, 0), dangerBuffer, aim, 45);
            }
        }

        public class CatLobState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.CatLob; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private void State_CatLob_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.CatLob);
        }

        private void State_CatLob_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // The offset 23, 6 and the values 256 and 1536 are repeated in
                // `CatLobProjectile.Predict` below. Change both together.
                updateContext.Spawn(new CatLobProjectile(updateContext, this, GetState<CatLobState>(), 23, 6, 256, 1536));
            }
        }

        private unsafe void State_CatLob_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                CatLobProjectile.Predict(definitions, start.Offset(23, 6, 0), groundY, 256, 1536, dangerBuffer, aim);
            }
        }

        public class CatacularState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.Catacular; } }
            public override bool CanCancel { get { return true; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// Restarts the animation like cat straight does, and clears vertical velocity when the
        /// current state is a `CatacularState`. This move is only bound as an airborne charge move.
        /// </summary>
        private void State_Catacular_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Catacular);

            if (this.CurrentState is CatacularState)
                this.velocityY.Reset();
        }

        private void State_Catacular_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // One release spawns three balls. Each step moves the offset 2 to the right and 1
                // down, and each ball gets its own pair of launch values.
                updateContext.Spawn(new CatBall(updateContext, this, GetState<CatacularState>(), 23, 14, 512, -778));
                updateContext.Spawn(new CatBall(updateContext, this, GetState<CatacularState>(), 25, 15, 1152, -793));
                updateContext.Spawn(new CatBall(updateContext, this, GetState<CatacularState>(), 27, 16, 1792, -818));
            }
        }

        private unsafe void State_Catacular_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                // Predicts each of the three balls spawned above, with the same offsets and value
                // pairs in the same order, so the AI sees all three.
                CatBall.Predict(definitions, start.Offset(23, 14, 0), groundY, 512, -778, dangerBuffer, aim);
                CatBall.Predict(definitions, start.Offset(25, 15, 0), groundY, 1152, -793, dangerBuffer, aim);
                CatBall.Predict(definitions, start.Offset(27, 16, 0), groundY, 1792, -818, dangerBuffer, aim);
            }
        }

        private class CatTrapState : SpecialAttackState
        {
            public override byte Points { get { return 7; } }
            /// <summary>
            /// With base damage 0, the attack itself does nothing. Its effect comes from the
            /// `Tweeky` it places.
            /// </summary>
            public override byte BaseDamage { get { return 0; } }
            public override string Symbol { get { return Symbols.CatTrap; } }
            public override bool CanCancel { get { return true; } }
        }

        private void State_CatTrap_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // The trap goes 23 units ahead in the facing direction, at the same Y and Z. For
                // example, at X 100 with `DirectionX` -1 it lands at X 77.
                Pixel3D.Position trapPosition = new Pixel3D.Position(position.X + 23*DirectionX, position.Y, position.Z);
                Tweeky tweeky = Tweeky.Create(updateContext, this, trapPosition);
                updateContext.Spawn(tweeky);
            }
        }
        #endregion

        #region Movesets

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Adds the standard moves first, then the moves specific to Alexis. The builder writes
        /// into the static `moveTable` through its out parameter, and that same table is returned.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Alexis> tableBuilder = new MoveTableBuilder<Alexis>(out moveTable);

            MoveTableAddStandardMoves(tableBuilder);

            // From a front grapple, punch and kick both give a high kick.
            tableBuilder.Add<HighKickState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            tableBuilder.Add<HighKickState>(MoveFlags.GrappleFront, PlayerButton.Kick);

            {
                // Grounded normal attacks
                MoveSequencer<Alexis> groundSequencer = tableBuilder.CreateSequencer(MoveFlags.Grounded | MoveFlags.None);
                groundSequencer.Sequence<HighKickState>(PlayerButton.Kick);
                groundSequencer.Sequence<CatStraightState>(PlayerButton.Special);
                // Button combinations are built with `Character.Combine`. Up plus special gives
                // the dive kick, and right plus special gives the cat lob.
                groundSequencer.Sequence<DiveKickState>(Character.Combine(PlayerButton.Up, PlayerButton.Special));

                groundSequencer.Sequence<CatLobState>(Character.Combine(PlayerButton.Right, PlayerButton.Special));

                // Punch, punch, kick chains into punch, hammer punch, high kick. Each `Sequence`
                // call returns the node the next button continues from.
                var p = groundSequencer.Sequence<PunchState>(PlayerButton.Punch);
                var hp = p.Sequence<HammerPunchState>(PlayerButton.Punch);
                hp.Sequence<HighKickState>(PlayerButton.Kick);

                // Punch is sequenced from the root a second time, so that a kick straight after
                // the first punch also leads to a high kick.
                groundSequencer.Sequence<PunchState>(PlayerButton.Punch).Sequence<HighKickState>(PlayerButton.Kick);
            }

            {
                // Running normal attacks
                MoveSequencer<Alexis> groundSequencer = tableBuilder.CreateSequencer(MoveFlags.Running | MoveFlags.None);
                groundSequencer.Sequence<RunningHighFlipKickState>(PlayerButton.Punch);

                groundSequencer.Sequence<RunningFlipKickState>(PlayerButton.Kick);
            }

            {
                // Airborne normal attacks
                MoveSequencer<Alexis> airborneSequencer = tableBuilder.CreateSequencer(MoveFlags.Airborne | MoveFlags.None);
                // In the air, kick and punch both give the same jump kick, and special gives the
                // airborne cat straight.
                airborneSequencer.Sequence<JumpKickState>(PlayerButton.Kick);
                airborneSequencer.Sequence<JumpKickState>(PlayerButton.Punch);
                airborneSequencer.Sequence<CatStraightAirState>(PlayerButton.Special);
            }

            // Holding punch for 90 in the air gives the catacular. Holding kick for 90 on the
            // ground places the cat trap.
            tableBuilder.AddChargeMove<CatacularState>(MoveFlags.Airborne, PlayerButton.Punch, 90);
            tableBuilder.AddChargeMove<CatTrapState>(MoveFlags.Grounded, PlayerButton.Kick, 90);

            return moveTable;
        }
        #endregion

        #region AcroCircus
        /// <summary>
        /// The base handler runs first. If a double jump is flagged afterwards, acro-circus
        /// tracking is cleared, so the first tick counts the current frame as frame 1.
        /// </summary>
        private void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            base.State_Jumping_BeginState(updateContext, previousState);

            if (didDoubleJump)
            {
                acroCircusLastFrame = null;
                acroCircusFrameCount = 0;
            }
        }

        private void State_Jumping_Update(UpdateContext updateContext)
        {
            // The acro-circus attack is checked before the base jump update on every jumping
            // update, and again in `State_JumpFalling_Update`.
            AcroCircusTick(updateContext);
            base.State_Jumping_Update(updateContext);
        }

        private void State_JumpFalling_Update(UpdateContext updateContext)
        {
            AcroCircusTick(updateContext);
            base.State_JumpFalling_Update(updateContext);
        }

        private void State_JumpFalling_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            // Reuses the plain falling end logic, then, after a double jump, calls
            // `ResetAttackState` once the fall ends.
            State_Falling_EndState(updateContext, nextState);

            if (didDoubleJump)
                ResetAttackState();
        }

        /// <summary>
        /// Simply reports whether the base character has done a double jump. No separate
        /// acro-circus state is kept.
        /// </summary>
        public bool IsInAcroCircus
        {
            get
            {
                return didDoubleJump;
            }
        }

        /// <summary>
        /// Counts distinct animation frames seen since the last reset, together with the last frame
        /// seen. A frame that lasts several updates is counted only once.
        /// </summary>
        int acroCircusFrameCount;
        Pixel3D.Animations.AnimationFrame acroCircusLastFrame;
        /// <summary>
        /// Shared, read-only trigger lists passed to `TryHitSomething`. The odd-frame list adds
        /// `ClearEffect` to the punch and attack triggers of the even list.
        /// </summary>
        static readonly List<string> AcroCircusTriggersEven = new List<string> { Symbols.Punch, Symbols.Attack };
        static readonly List<string> AcroCircusTriggersOdd = new List<string> { Symbols.Punch, Symbols.Attack, Symbols.ClearEffect };
        /// <summary>
        /// Runs only after a double jump. It counts new frames, picks a trigger list by the parity
        /// of the count, and tries to hit with `AcroCircusState` damage. For example, after a
        /// reset, frames A, A, B give counts 1, 1, 2, so the odd list is used twice and then the
        /// even list once. Every successful hit is recorded by `TrackSpecialsLanded`.
        /// </summary>
        private void AcroCircusTick(UpdateContext updateContext)
        {
            if (IsInAcroCircus)
            {
                if (CurrentFrame != acroCircusLastFrame)
                {
                    acroCircusFrameCount++;
                }
                acroCircusLastFrame = CurrentFrame;

                List<string> triggers = acroCircusFrameCount % 2 == 0 ? AcroCircusTriggersEven : AcroCircusTriggersOdd;

                // Damage is computed on every tick during the acro circus, even when no hit lands.
                short damage = this.GetSpecialMoveDamage<AcroCircusState>(updateContext);
                if (TryHitSomething(updateContext, triggers, false, false, damage))
                {
                    TrackSpecialsLanded(updateContext);
                }
            }
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Restarts the jump kick animation on each entry to this state.
            this.ResetAnimation(updateContext, Symbols.JumpKick);
        }
        #endregion
    }
}
