/*
 * Adam is a boss-capable character whose melee, throw and special attacks are small state classes
 * wired into a static move table, with hook methods for the states that need custom behaviour. Its
 * two charge moves start a satellite sequence: the begin hook spawns three beams into pendingBeams
 * and registers Adam as the game state's full-screen effect. Each Update then drives a
 * cursor-and-click UI over those beams through UpdateSatMagicUi, and beams leave the list through
 * BeamIsFinished. Once the list is empty, the UI plays its reversed animations for about 25 ticks,
 * then the effect and sequence state are cleared.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Bosses
{
    /// <summary>
    /// Character that also implements IFullScreenEffect, so it can be stored as the game state's
    /// fullScreenEffect while a satellite sequence runs.
    /// </summary>
    public sealed class Adam : Character, IFullScreenEffect
    {
        public override CharacterType Type
        {
            get { return CharacterType.Adam; }
        }

        /// <summary>
        /// Like the other UI players below, this stays null until ResetSatMagicUi first runs, so
        /// UpdateSatMagicUi and DrawSatMagicUi rely on a sequence begin hook having run first.
        /// </summary>
        private AnimationPlayer satellitePlayer;

        private AnimationPlayer topUiPlayer;
        private AnimationPlayer bottomUiPlayer;
        private AnimationPlayer topSlatPlayer;
        private AnimationPlayer bottomSlatPlayer;

        /// <summary>
        /// The two click players are shared by all beams and are recreated in their forward form
        /// each time a beam's click finishes.
        /// </summary>
        private AnimationPlayer targetClickPlayer;
        private AnimationPlayer mouseClickPlayer;
        private AnimationPlayer mousePlayer;

        /// <summary>
        /// Advanced once per UpdateSatMagicUi call and reset to 0 in several places; it measures
        /// cursor easing progress toward the next beam and, after the last beam finishes, times the
        /// reversed UI animation.
        /// </summary>
        public int tweenTime;
        /// <summary>
        /// Cursor position for the UI; it jumps to a beam's position while that beam is being
        /// clicked and otherwise eases toward the next unclicked beam.
        /// </summary>
        public Position mousePosition;

        /// <summary>
        /// Non-None only while a sequence's UI is active; Update checks it, and ResetSatMagicUi
        /// uses it to pick the A or B appear animation.
        /// </summary>
        public SatMagicSequenceState satMagicSequenceState;
        public enum SatMagicSequenceState
        {
            None,
            A,
            B,
        }

        public byte totalClicks;

        /// <summary>
        /// Beams spawned by the current sequence that have not yet been removed through
        /// BeamIsFinished; both sequence moves are refused while any remain.
        /// </summary>
        public List<SatMagicBeam> pendingBeams = new List<SatMagicBeam>();
        /// <summary>
        /// Reused scratch list handed to the random-target search in GetBeamTarget.
        /// </summary>
        private readonly List<Character> workingBuffer = new List<Character>();

        public Adam(AnimationSet animationSet)
            : base(animationSet)
        {
        }
        /// <summary>
        /// Runtime constructor; unlike the AnimationSet overload, it puts the character straight
        /// into IdleState.
        /// </summary>
        public Adam(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }

        /// <summary>
        /// Builds Adam through the boss factory path using the adam definition from the game state.
        /// </summary>
        public static Adam CreateBoss(UpdateContext updateContext,
            Position position, Team team)
        {
            Adam instance = CharacterFactory.Boss<Adam>(updateContext,
                position, team, updateContext.GameState.definitions.adam);

            return instance;
        }

        /// <summary>
        /// The base dialogue always runs; a boss additionally cues its hurt lines toward the first
        /// player, but only while the story flag for Adam's defeat is still unset.
        /// </summary>
        protected override void CueDefeatedDialogue(UpdateContext updateContext)
        {
            if (!IsBoss)
            {
                base.CueDefeatedDialogue(updateContext);
                return;
            }

            base.CueDefeatedDialogue(updateContext);

            if (updateContext.GameState.storyProgress.adamDefeated)
                return;

            LevelBehaviour.CueLines(updateContext,
                this, new TagSet(Symbols.Adam, Symbols.Hurt, Symbols.Two),
                LevelBehaviour.GetFirstPlayer(updateContext), false);
        }

        #region State: Entrance
        /// <summary>
        /// Entrance only switches to the idle animation; it adds no movement of its own.
        /// </summary>
        private void State_Entrance_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }
        #endregion

        #region Attacks
        /// <summary>
        /// Plain ground attacks differ only in damage and the animation symbol they play.
        /// </summary>
        private class ChopState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.Chop; } }
        }
        private class SideKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.SideKick; } }
        }
        private class RightHighKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RightHighKick; } }
        }
        private class FrontPunchState : AttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.FrontPunch; } }
        }

        /// <summary>
        /// Air attacks; the jump punch carries the highest damage of the basic set at 10.
        /// </summary>
        private class JumpKickState : AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.JumpKick; } }
        }
        private class JumpPunchState : AirAttackState
        {
            public override byte BaseDamage { get { return 10; } }
            public override string Symbol { get { return Symbols.JumpPunch; } }
        }

        /// <summary>
        /// The running kick ends if gravity takes over, for example when running off a ledge.
        /// </summary>
        private class RunningKickState : RunningAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.RunningKick; } }
            public override bool InterruptedByGravity { get { return true; } }
        }
        #endregion

        #region Primary Attacks
        /// <summary>
        /// Throw that grabs a victim through ExecuteGrapple and releases it on the ThrowRelease
        /// trigger handled below.
        /// </summary>
        private class JudoThrowState : GrappleAttackState, IAmAThrowingAttack
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JudoThrow; } }
        }
        /// <summary>
        /// Both variants share every property of JudoThrowState; the move table binds them to
        /// Punch+Right and Punch+Left, and each has its own begin hook.
        /// </summary>
        private class JudoThrowForwardsState : JudoThrowState
        {
        }
        private class JudoThrowBackwardsState : JudoThrowState
        {
        }

        /// <summary>
        /// Hits only downed characters and skips the nudge; the move table registers it with the
        /// CouldAttackHitADownedCharacter flag.
        /// </summary>
        public class DownChopState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DownChop; } }
            public override bool NoNudge { get { return true; } }
            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }
        #endregion

        #region Secondary Attacks
        /// <summary>
        /// Zero-damage secondary move costing 7 points; the move table also flags it for AI
        /// dodging.
        /// </summary>
        private class RewindState : SecondaryAttackState
        {
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 0; } }
            public override string Symbol { get { return Symbols.Rewind; } }
            public override bool ReverseAfterCompleting { get { return false; } }
        }
        #endregion

        #region Special Attacks
        /// <summary>
        /// Grounded special with gravity off; its update hook decides from which frame it starts
        /// falling.
        /// </summary>
        private class TechFrontStrikeState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 10; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.TechFrontStrike; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class TimelineState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
            public override string Symbol { get { return Symbols.Timeline; } }
        }

        /// <summary>
        /// Summons a McMan actor once its animation completes, instead of hitting directly.
        /// </summary>
        public class McManCallingState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 10; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.McMan; } }
        }

        /// <summary>
        /// Rising pinned special; its update hook snaps it back to the ground and hands over to
        /// TimeUppercutLandState.
        /// </summary>
        private class TimeUppercutState : SpecialAttackState, IAmAPinnedAttack
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.TimeUppercut; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }
        private class TimeUppercutLandState : AttackState, IAmAPinnedAttack
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.TimeUppercutLand; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }

        /// <summary>
        /// Special that can break blocks and hits downed characters; gravity is off, and the last
        /// frames snap to the ground.
        /// </summary>
        private class TimeFluxState : SpecialAttackState, IBreakBlocks
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.TimeFlux; } }
            public override bool ApplyGravity { get { return false; } }
            public override bool AllowDownedHits { get { return true; } }
        }
        #endregion

        #region Special Attack Sequences
        /// <summary>
        /// Charge-triggered sequence states; their damage value is passed to each beam through
        /// GetState in the begin hooks.
        /// </summary>
        public class SatMagicSequenceAState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 20; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.SatMagicSequenceA; } }
        }

        public class SatMagicSequenceBState : SpecialAttackState
        {
            public override byte BaseDamage { get { return 20; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.SatMagicSequenceB; } }
        }
        #endregion

        #region State: Judo Throw
        private void State_JudoThrowForwards_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            // Flipping facing first makes the forwards throw play the same JudoThrow animation
            // pointed the other way from the backwards throw.
            facingLeft = !facingLeft;
            ExecuteGrapple<JudoThrowVictimState>(updateContext, new TagSet(Symbols.JudoThrow));
        }
        private void State_JudoThrowBackwards_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ExecuteGrapple<JudoThrowVictimState>(updateContext, new TagSet(Symbols.JudoThrow));
        }
        private void State_JudoThrow_AnimationTriggers(List<string> triggers,
            UpdateContext updateContext)
        {
            // Only the release trigger matters; other triggers from the throw animation are
            // ignored here.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Character enemy = HeldActor as Character;

                // If nothing Character-typed is held at release, the throw is abandoned and the
                // character returns to a general or jump state instead of releasing.
                if (enemy == null)
                {
                    ReplaceWithGeneralStateOrJump(updateContext);
                    return;
                }

                ReleaseHoldOn(updateContext, HeldActor);
            }
        }
        #endregion

        #region State: Tech Front Strike
        private void State_TechFrontStrike_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.TechFrontStrike);
        }
        private void State_TechFrontStrike_Update(UpdateContext updateContext)
        {
            // The shared special-attack update runs first, then the fall check.
            State_SpecialAttack_Update(updateContext);

            // Make sure you're still in the air when you jab.
            if (currentAnimation.frame >= 15) // Good enough to space the jab.
            {
                // From frame 15 onward each tick tries to drop toward the ground; earlier frames
                // keep their height.
                MoveTryFallToGround(updateContext);
            }
        }
        #endregion

        #region State: Timeline
        private void State_Timeline_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Timeline);
        }
        #endregion

        #region State: McMan Calling
        private void State_McManCalling_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.McManCalling);
        }
        private void State_McManCalling_Update(UpdateContext updateContext)
        {
            // Waits for the whole animation, so the summon happens exactly once before the state
            // is left on the same tick.
            if (currentAnimation.Done)
            {
                // Spawn point is 85 units above Adam on Y at the same X and Z, facing the same
                // way.
                Position spawnPosition = new Position(position.X, position.Y + 85, position.Z);

                McMan man = McMan.Create(updateContext, this,
                    GetState<McManCallingState>(), spawnPosition, facingLeft);
                updateContext.Spawn(man);

                // Leaving immediately keeps a second McMan from spawning on the next tick.
                GoToGeneralState(updateContext);
            }
        }
        #endregion

        #region State: Time Uppercut
        private void State_TimeUppercut_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.TimeUppercut);
        }
        private void State_TimeUppercut_Update(UpdateContext updateContext)
        {
            // While the animation plays, the normal special-attack update runs; on the tick it
            // completes, the character lands instead.
            if (currentAnimation.Done)
            {
                // Snap to ground.
                Position snappedPosition = position;
                // Ground search starts at the current Y, ignores Adam's own physics object and is
                // capped at 10000.
                snappedPosition.Y = updateContext.physics.GetGroundHeightAt(
                    snappedPosition.X, snappedPosition.Z, snappedPosition.Y,
                    max: 10000,
                    ignoredPhysicsObject: this);
                // The snap sets Y directly, so there is no falling phase between the uppercut and
                // the land state.
                position = snappedPosition;

                SetState<TimeUppercutLandState>(updateContext);
            }
            else
            {
                State_SpecialAttack_Update(updateContext);
            }
        }
        private void State_TimeUppercutLand_AnimationTriggers(List<string> triggers,
            UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.GroundSmash))
            {
                // Screen shake is tied to the GroundSmash trigger, not to entering the land state.
                updateContext.GroundThumpScreenShake();
            }
        }
        #endregion

        #region State: Time Flux
        private void State_TimeFlux_Update(UpdateContext updateContext)
        {
            // Snap to ground.
            if (currentAnimation.frame >= currentAnimation.animation.FrameCount - 3)
            {
                // Applies over the last three frames only; with a 20-frame animation that is
                // frames 17, 18 and 19, each snapped to the ground below.
                Position snappedPosition = position;
                snappedPosition.Y = updateContext.physics.GetGroundHeightAt(
                    snappedPosition.X, snappedPosition.Z, snappedPosition.Y,
                    max: 10000,
                    ignoredPhysicsObject: this);
                position = snappedPosition;
            }

            // The special-attack update runs on every frame, whether or not a snap happened.
            State_SpecialAttack_Update(updateContext);
        }
        #endregion

        #region State: Sat Magic Sequence A
        /// <summary>
        /// Sequence A may be chosen only when no beams remain from an earlier sequence, since both
        /// sequences share pendingBeams and the UI state.
        /// </summary>
        private bool State_SatMagicSequenceA_MoveCondition(
            StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            return pendingBeams.Count == 0;
        }
        private void State_SatMagicSequenceA_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            // Reuses the McManCalling animation rather than one of its own.
            ResetAnimation(updateContext, Symbols.McManCalling);

            // The state must be set before ResetSatMagicUi, which reads it to choose the A appear
            // animation.
            satMagicSequenceState = SatMagicSequenceState.A;
            ResetSatMagicUi(updateContext, false);

            // Three beams are created, each with its own random target; the last constructor
            // argument is 0, 60 and 120, and UpdateSatMagicUi handles a beam only once its delay
            // field reads 0.
            pendingBeams.Add(new SatMagicBeamA(updateContext, this, GetState<SatMagicSequenceAState>(),
                GetBeamTarget(updateContext), facingLeft, 0));
            pendingBeams.Add(new SatMagicBeamA(updateContext, this, GetState<SatMagicSequenceAState>(),
                GetBeamTarget(updateContext), facingLeft, 60));
            pendingBeams.Add(new SatMagicBeamA(updateContext, this, GetState<SatMagicSequenceAState>(),
                GetBeamTarget(updateContext), facingLeft, 120));

            // Spawning is done after all three are listed, so pendingBeams holds the full set
            // before any beam runs.
            foreach (var pendingBeam in pendingBeams)
                updateContext.Spawn(pendingBeam);

            tweenTime = 0;
            // Registering as full-screen effect marks the sequence UI as active until Update
            // clears it.
            updateContext.GameState.fullScreenEffect = this;
        }

        private void State_SatMagicSequenceA_Update(UpdateContext updateContext)
        {
            State_Attack_Update(updateContext);
        }
        private void State_SatMagicSequenceA_EndState(UpdateContext updateContext,
            StateProvider.State nextState)
        {
            State_Attack_EndState(updateContext, nextState);
        }

        /// <summary>
        /// Returns a ground point under a random viable target, or, if there is none, an aerial
        /// point found through the spawn helpers.
        /// </summary>
        private Position GetBeamTarget(UpdateContext updateContext)
        {
            Position targetPosition;
            Character randomTarget = NavigationHelpers.GetRandomViableTarget(this, updateContext,
                workingBuffer, true, false);

            // No target: search for a spawn position as if the character were 75 units taller,
            // then lift the result by 75 so the beam aims in the air.
            if (randomTarget == null)
            {
                // Get aerial position.
                CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, null);
                physicsInfo.height += 75;

                if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext,
                    out targetPosition, ref physicsInfo, PreferSpawnHeight.Low))
                {
                    // Restores the normal height before falling back on the fail-safe spawn
                    // position.
                    physicsInfo.height -= 75;

                    targetPosition = SpawnHelpers.GetSpawnPositionFailSafe(updateContext,
                        preferSpawnHeight: PreferSpawnHeight.Low);

                    // Ground height is probed 75 units above the fail-safe point; the lift is
                    // applied only if that probe stays below the same 10000 used as the max in the
                    // ground queries here.
                    int targetHeight = CharacterPhysics.GroundHeight(ref physicsInfo,
                        updateContext.physics, targetPosition + new Position(0, 75, 0));

                    if (targetHeight < 10000)
                    {
                        targetPosition.Y += 75;
                    }
                }
                else
                {
                    // Successful spawn search: lift by the same 75 units that were added to the
                    // physics height.
                    targetPosition.Y += 75;
                }

                return targetPosition;
            }
            else
            {
                // Target found: aim at the target's X and Z but at the ground height beneath it,
                // so an airborne target is aimed at on the floor below it.
                int targetHeight = updateContext.physics.GetGroundHeightAt(
                    randomTarget.position.X, randomTarget.position.Z, randomTarget.position.Y,
                    max: 10000,
                    ignoredPhysicsObject: this);

                return new Position(randomTarget.position.X, targetHeight, randomTarget.position.Z);
            }
        }
        #endregion

        #region State: Sat Magic Sequence B
        /// <summary>
        /// Sequence B mirrors A with SatMagicBeamB beams and the B appear animation, and the same
        /// check on leftover beams.
        /// </summary>
        private bool State_SatMagicSequenceB_MoveCondition(
            StateProvider.State state, UpdateContext updateContext, bool moveSelection)
        {
            return pendingBeams.Count == 0;
        }
        private void State_SatMagicSequenceB_BeginState(UpdateContext updateContext,
            StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.McManCalling);

            satMagicSequenceState = SatMagicSequenceState.B;
            ResetSatMagicUi(updateContext, false);

            pendingBeams.Add(new SatMagicBeamB(updateContext, this, GetState<SatMagicSequenceBState>(),
                GetBeamTarget(updateContext), facingLeft, 0));
            pendingBeams.Add(new SatMagicBeamB(updateContext, this, GetState<SatMagicSequenceBState>(),
                GetBeamTarget(updateContext), facingLeft, 60));
            pendingBeams.Add(new SatMagicBeamB(updateContext, this, GetState<SatMagicSequenceBState>(),
                GetBeamTarget(updateContext), facingLeft, 120));

            foreach (var pendingBeam in pendingBeams)
                updateContext.Spawn(pendingBeam);

            tweenTime = 0;
            updateContext.GameState.fullScreenEffect = this;
        }

        private void State_SatMagicSequenceB_Update(UpdateContext updateContext)
        {
            State_Attack_Update(updateContext);
        }
        private void State_SatMagicSequenceB_EndState(UpdateContext updateContext,
            StateProvider.State nextState)
        {
            State_Attack_EndState(updateContext, nextState);
        }
        #endregion

        /// <summary>
        /// After the base update, an active sequence first checks for completion and then advances
        /// the UI, so the UI still ticks on the tick the sequence is cleared.
        /// </summary>
        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            switch (satMagicSequenceState)
            {
                case SatMagicSequenceState.A:
                case SatMagicSequenceState.B:
                    // Completion phase: BeamIsFinished zeroes tweenTime when the last beam leaves,
                    // so the first Update after that loads the reversed UI.
                    if (pendingBeams.Count == 0)
                    {
                        if (tweenTime == 0)
                            ResetSatMagicUi(updateContext, true);

                        // UpdateSatMagicUi adds 1 per tick, so the check sees 25 on the 25th tick
                        // after the reversed reset and ends the sequence.
                        if (tweenTime > 24)
                        {
                            updateContext.GameState.fullScreenEffect = null;
                            satMagicSequenceState = SatMagicSequenceState.None;
                        }
                    }

                    UpdateSatMagicUi(updateContext);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Recreates every UI player; reversed selects the Reverse-tagged variant of each animation
        /// except the mouse and satellite window, which always use their forward form.
        /// </summary>
        private void ResetSatMagicUi(UpdateContext updateContext, bool reversed)
        {
            mousePlayer = new AnimationPlayer(updateContext.Definitions.satMagicUi[Symbols.SatMagicMouse]);
            satellitePlayer = new AnimationPlayer(updateContext.Definitions.satMagicUi[Symbols.SatMagicWindow]);

            topSlatPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(Symbols.Top, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[Symbols.Top]);
            bottomSlatPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(Symbols.Bottom, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[Symbols.Bottom]);

            mouseClickPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(Symbols.SatMagicMouseClick, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[Symbols.SatMagicMouseClick]);
            targetClickPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(Symbols.SatMagicTargetClick, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[Symbols.SatMagicTargetClick]);

            bottomUiPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(Symbols.SatMagicAppearBottom, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[Symbols.SatMagicAppearBottom]);

            // The top appear animation follows the current sequence, which the begin hooks set
            // before calling this.
            string appearSymbol = satMagicSequenceState == SatMagicSequenceState.A ?
                Symbols.SatMagicAppearA :
                Symbols.SatMagicAppearB;

            topUiPlayer = new AnimationPlayer(reversed ?
                updateContext.Definitions.satMagicUi[new TagSet(appearSymbol, Symbols.Reverse)] :
                updateContext.Definitions.satMagicUi[appearSymbol]);
        }

        /// <summary>
        /// Removes the beam; when that empties the list, zeroing tweenTime starts the closing
        /// countdown that Update watches.
        /// </summary>
        public void BeamIsFinished(SatMagicBeam satMagicBeam)
        {
            pendingBeams.Remove(satMagicBeam);

            if (pendingBeams.Count == 0)
                tweenTime = 0;
        }

        /// <summary>
        /// Advances the always-running UI players, runs the click animation for ready beams and
        /// eases the cursor toward the next unclicked beam.
        /// </summary>
        private void UpdateSatMagicUi(UpdateContext updateContext)
        {
            satellitePlayer.Tick();
            bottomUiPlayer.Tick();
            topSlatPlayer.Tick();
            bottomSlatPlayer.Tick();
            topUiPlayer.Tick();

            // nextBeam ends up as the last unclicked beam in list order, because each unclicked
            // entry overwrites it.
            SatMagicBeam nextBeam = null;

            for (int i = 0; i < pendingBeams.Count; i++)
            {
                SatMagicBeam pendingBeam = pendingBeams[i];

                if (pendingBeam.clicked == false)
                    nextBeam = pendingBeam;

                // A ready beam is one whose delay has reached 0 and which has not been clicked;
                // the cursor is moved onto it and tweenTime restarts so easing begins from this
                // spot later.
                if (pendingBeam.delay == 0 && pendingBeam.clicked == false)
                {
                    tweenTime = 0;
                    mousePosition = pendingBeam.position;
                    targetClickPlayer.Tick();
                    // CueThisTick yields a sound cue name on the ticks the animation defines one;
                    // blank results are skipped and real cues play at the beam's world position.
                    string targetClickCue = targetClickPlayer.CueThisTick();
                    if (String.IsNullOrWhiteSpace(targetClickCue) == false)
                        updateContext.PlayCueWorld(targetClickCue, pendingBeam);

                    mouseClickPlayer.Tick();
                    targetClickCue = mouseClickPlayer.CueThisTick();
                    if (String.IsNullOrWhiteSpace(targetClickCue) == false)
                        updateContext.PlayCueWorld(targetClickCue, pendingBeam);

                    // The target click animation decides when the click is over; the beam is then
                    // marked clicked and both click players are rebuilt for the next beam.
                    if (targetClickPlayer.Done)
                    {
                        pendingBeam.clicked = true;
                        mouseClickPlayer = new AnimationPlayer(updateContext.Definitions.satMagicUi[Symbols.SatMagicMouseClick]);
                        targetClickPlayer = new AnimationPlayer(updateContext.Definitions.satMagicUi[Symbols.SatMagicTargetClick]);
                    }
                }
            }

            // Incremented after the loop, so a tick that reset tweenTime for a click leaves it at
            // 1.
            tweenTime += 1;
            if (nextBeam != null && nextBeam.clicked == false)
            {
                Vector2 mouseP = this.mousePosition.ToDisplay;
                Vector2 beamPosition = nextBeam.position.ToDisplay;

                // The easing span grows with the beam's place in the list: index 1 gives 255
                // ticks, index 2 gives 510, and index 0 gives 0, which skips easing and avoids
                // dividing by zero.
                int frameTime = 255 * pendingBeams.IndexOf(nextBeam);

                // Example: nextBeam at index 2 with tweenTime 51 gives t = 51 / 510 = 0.1,
                // smoothstepped between the current cursor and the beam in display space.
                if (tweenTime < frameTime)
                {
                    var tweened = Vector2.SmoothStep(mouseP,
                        beamPosition, (float)(tweenTime) / frameTime);
                    // Start point is the cursor's current position each tick, so the step is
                    // relative to wherever the cursor has already moved.
                    Vector2 delta = tweened - mouseP;

                    // The display-space delta is truncated to whole units and added to the
                    // cursor's X and Y.
                    mousePosition.X += (int)delta.X;
                    mousePosition.Y += (int)delta.Y;
                }
            }
        }

        /// <summary>
        /// Draws the current frame of each UI player; the caller supplies the screen layout through
        /// topRight, the bar rectangles and the two Y values.
        /// </summary>
        public void DrawSatMagicUi(CustomDrawContext drawContext, Position topRight, 
            int satelliteWidth, Rectangle topBar, int topY, Rectangle bottomBar, int bottomY)
        {
            // Satellite window sits satelliteWidth to the left of topRight, with Y flipped and
            // raised by the top bar height plus 20.
            satellitePlayer.CurrentFrame.Draw(drawContext, new Position(
                topRight.X - satelliteWidth, 
                -topRight.Y - topBar.Height - 20,
                topRight.Z));

            // Top slats and the top UI share one row: 77 above topY, pushed down by the top bar
            // height.
            int topBarY = topY - 77 + topBar.Height;
            // The slat frame is drawn once per unit column; the two loops split at 0 and together
            // cover from the smaller of Left and 0 up to Right - 1, so Left -160 and Right 160
            // give 320 draws.
            for (int x = topBar.Left; x < 0; x++)
                topSlatPlayer.CurrentFrame.Draw(drawContext,
                    new Position(x, topBarY, 0));
            for (int x = 0; x < topBar.Right; x++)
                topSlatPlayer.CurrentFrame.Draw(drawContext,
                    new Position(x, topBarY, 0));

            topUiPlayer.CurrentFrame.Draw(drawContext,
                new Position(0, topBarY, 0));

            // The bottom UI is placed one unit above the bottom slats.
            int botUiY = bottomY - 8;
            int botBarY = bottomY - 7;

            for (int x = bottomBar.Left; x < 0; x++)
                bottomSlatPlayer.CurrentFrame.Draw(drawContext, 
                    new Position(x, botBarY, 0));
            for (int x = 0; x < bottomBar.Right; x++)
                bottomSlatPlayer.CurrentFrame.Draw(drawContext, 
                    new Position(x, botBarY, 0));

            bottomUiPlayer.CurrentFrame.Draw(drawContext,
                new Position(0, botUiY, 0));

            bool shouldDrawMouse = true;
            SatMagicBeam nextBeam = null;

            // Here nextBeam is the first pending beam, used only to tell whether any beams remain.
            foreach (var pendingBeam in this.pendingBeams)
            {
                if (nextBeam == null)
                    nextBeam = pendingBeam;

                // Each ready beam gets the target and mouse click overlays, drawn relative to the
                // beam's X and Z, and the idle cursor is hidden.
                if (pendingBeam.delay == 0 && pendingBeam.clicked == false)
                {
                    shouldDrawMouse = false;

                    targetClickPlayer.CurrentFrame.Draw(drawContext,
                        new Position(pendingBeam.position.X + 1, pendingBeam.position.Z - 40, 0));
                    mouseClickPlayer.CurrentFrame.Draw(drawContext,
                        new Position(pendingBeam.position.X + 2, pendingBeam.position.Z - 50, 0));
                }
            }

            // The idle cursor is drawn only while beams remain and none of them is mid-click, at
            // the same offset as the mouse click overlay.
            if (nextBeam != null)
            {
                if (shouldDrawMouse)
                    mousePlayer.CurrentFrame.Draw(drawContext, new Position(
                        mousePosition.X + 2,
                        mousePosition.Z - 50,
                        0));
          }
        }

        /// <summary>
        /// Empty body: being registered as the full-screen effect draws nothing through this
        /// method.
        /// </summary>
        public void DrawFullScreenEffect(Camera camera, CustomDrawContext context,
            IXNOLIXGameState readOnlyGameState, IDrawSmoothProvider sp)
        {

        }

        /// <summary>
        /// Both charge times are 90, the same value passed as the hold time of the two charge moves
        /// in the move table.
        /// </summary>
        protected override int ChargeKickTime { get { return 90; } }
        protected override int ChargePunchTime { get { return 90; } }

        #region Move Table
        /// <summary>
        /// Returns the shared static table, which is filled by SetupMoveTable.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable moveTable;
        private static MoveTable SetupMoveTable()
        {
            // The builder writes the new table into moveTable through its out parameter; the
            // standard moves are added before Adam's own.
            MoveTableBuilder<Adam> builder = new MoveTableBuilder<Adam>(out moveTable);
            MoveTableAddStandardMoves(builder);

            // Moves available while holding an opponent in front: punch, kick, and the two
            // directional judo throws.
            builder.Add<ChopState>(MoveFlags.GrappleFront, PlayerButton.Punch);
            builder.Add<SideKickState>(MoveFlags.GrappleFront, PlayerButton.Kick);
            builder.Add<JudoThrowForwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Punch, PlayerButton.Right));
            builder.Add<JudoThrowBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Punch, PlayerButton.Left));

            // Grounded sequencer: single presses open chains, and the chained calls below list the
            // follow-up presses allowed after each step.
            MoveSequencer<Adam> grounded;
            grounded = builder.CreateSequencer(MoveFlags.Grounded);
            grounded.Sequence<TechFrontStrikeState>(PlayerButton.Special);
            grounded.Sequence<ChopState>(PlayerButton.Punch);
            grounded.Sequence<SideKickState>(PlayerButton.Kick);
            // Punch
            grounded
                .Sequence<ChopState>(PlayerButton.Punch)
                .Sequence<SideKickState>(PlayerButton.Kick)
                .Sequence<RightHighKickState>(PlayerButton.Kick);
            // A chop followed by a second punch continues into the front punch instead of the side
            // kick.
            grounded
                .Sequence<ChopState>(PlayerButton.Punch)
                .Sequence<FrontPunchState>(PlayerButton.Punch)
                .Sequence<SideKickState>(PlayerButton.Kick)
                .Sequence<RightHighKickState>(PlayerButton.Kick);
            grounded
                .Sequence<ChopState>(PlayerButton.Punch)
                .Sequence<SideKickState>(PlayerButton.Kick)
                .Sequence<ChopState>(PlayerButton.Punch)
                .Sequence<FrontPunchState>(PlayerButton.Punch)
                .Sequence<RightHighKickState>(PlayerButton.Kick);
            // Kick
            grounded
                .Sequence<SideKickState>(PlayerButton.Kick)
                .Sequence<RightHighKickState>(PlayerButton.Kick);
            grounded
                .Sequence<SideKickState>(PlayerButton.Kick)
                .Sequence<ChopState>(PlayerButton.Punch)
                .Sequence<FrontPunchState>(PlayerButton.Punch);
            // Special
            grounded.Sequence<TimeFluxState>(Combine(PlayerButton.Special, PlayerButton.Punch));
            // Direction plus Special selects which special fires: Up for the uppercut, Right for
            // the timeline, Down for the McMan summon.
            grounded.Sequence<TimeUppercutState>(Combine(PlayerButton.Up, PlayerButton.Special));
            grounded.Sequence<TimelineState>(Combine(PlayerButton.Right, PlayerButton.Special));
            grounded.Sequence<McManCallingState>(Combine(PlayerButton.Down, PlayerButton.Special));

            // Punch and Kick together trigger Rewind, which is also flagged for AI dodging.
            builder.Add<RewindState>(MoveFlags.Grounded | MoveFlags.AiDodge, Combine(PlayerButton.Punch, PlayerButton.Kick));
            // A grounded punch toward a downed character maps to DownChop.
            builder.Add<DownChopState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Punch);

            MoveSequencer<Adam> running;
            // Both buttons give the same running kick.
            running = builder.CreateSequencer(MoveFlags.Running);
            running.Sequence<RunningKickState>(PlayerButton.Punch);
            running.Sequence<RunningKickState>(PlayerButton.Kick);

            MoveSequencer<Adam> jumping;
            // Airborne punch and kick map to the two jump attacks.
            jumping = builder.CreateSequencer(MoveFlags.Airborne);
            jumping.Sequence<JumpPunchState>(PlayerButton.Punch);
            jumping.Sequence<JumpKickState>(PlayerButton.Kick);

            // Holding Punch or Kick for 90 on the ground starts satellite sequence A or B, each
            // blocked by its move condition while beams are pending.
            builder.AddChargeMove<SatMagicSequenceAState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
            builder.AddChargeMove<SatMagicSequenceBState>(MoveFlags.Grounded, PlayerButton.Kick, 90);

            return moveTable;
        }
        #endregion
    }
}
