/*
 * Builds a family of playable fighters: a static move table maps buttons and movement flags to
 * attack states, nested state classes give each attack its damage, point cost and unlock index,
 * and begin and update handlers play the animations. Ground punch and kick handlers switch to an
 * uppercut or groggy kick when a vulnerable target is in reach. The AcroCircus double jump starts
 * in TryReplaceWithDoubleJump, which charges special power and sets didDoubleJump. After that, the
 * jumping and falling update handlers call AcroCircusTick every frame, and it hits targets with a
 * trigger list chosen by frame parity.
 */
using System.Collections.Generic;
using Pixel3D.Animations;
using Pixel3D;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.Actors.OG
{
    public abstract class Original : Character, ICanAcroCircus
    {
        protected Original(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        protected Original(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        /// <summary>
        /// Non-negative values are unlock indices passed to IsMoveUnlocked, and the attack states
        /// return them as UnlockIndex; every -1 entry marks an always-unlocked move, so those names
        /// share one value.
        /// </summary>
        public enum Move
        {
            Punch = -1,
            Kick = -1,
            Uppercut = -1,
            GroggyKick = -1,
            GrapplePunch = -1,
            GrappleKick = -1,
            RunningPunch = -1,
            RunningKick = -1,
            JumpPunch = -1,
            JumpKick = -1,
            StoneHands = 0,
            DragonFeet = 1,
            AcroCircus = 2,
            FatalSteps = 3,
        }

        /// <summary>
        /// The double jump is only available once the AcroCircus move (unlock index 2) is unlocked.
        /// </summary>
        public override bool CanDoubleJump
        {
            get
            {
                return IsMoveUnlocked((int)Original.Move.AcroCircus);
            }
        }

        /// <summary>
        /// Shared by every Original instance; GetMoveTable hands back this single static table.
        /// </summary>
        private static MoveTable moveTable;

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Fills the static moveTable through the builder, which receives it as an out parameter,
        /// and returns that same table. Grapple entries and grounded entries here use the same
        /// Punch and Kick buttons, separated only by their MoveFlags.
        /// </summary>
        static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Original> move = new MoveTableBuilder<Original>(out moveTable);
            moveTable.boringLimit = 1;

            MoveTableAddStandardMoves(move);

            move.Add<UppercutState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            move.Add<GroggyKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);

            move.Add<PunchState>(MoveFlags.Grounded, PlayerButton.Punch);
            move.Add<KickState>(MoveFlags.Grounded, PlayerButton.Kick);
            move.Add<StoneHandsState>(MoveFlags.Grounded, PlayerButton.Special);
            // FatalSteps shares the Kick button with KickState, but its flag limits it to cases
            // where a downed character could be hit.
            move.Add<FatalStepsState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Kick);
            // DragonFeet is registered twice: once as Right followed by Special, and once as both
            // pressed together.
            move.Add<DragonFeetState>(MoveFlags.Grounded, PlayerButton.Right, PlayerButton.Special);
            move.Add<DragonFeetState>(MoveFlags.Grounded, Combine(PlayerButton.Right, PlayerButton.Special));

            var running = move.CreateSequencer(MoveFlags.Running);
            running.Sequence<DragonFeetState>(PlayerButton.Special);
            running.Sequence<RunningPunchState>(PlayerButton.Punch);
            running.Sequence<RunningKickState>(PlayerButton.Kick);

            var fall = move.CreateSequencer(MoveFlags.Airborne);
            fall.Sequence<JumpPunchState>(PlayerButton.Punch);
            fall.Sequence<JumpKickState>(PlayerButton.Kick);

            return moveTable;
        }

        /// <summary>
        /// AcroCircusTick uses this list on even frame counts; the odd list also contains
        /// ClearEffect.
        /// </summary>
        public static readonly List<string> AcroCircusTriggersEven = new List<string>()
        {
            Symbols.Punch,
            Symbols.Attack,
        };

        public static readonly List<string> AcroCircusTriggersOdd = new List<string>()
        {
            Symbols.Punch,
            Symbols.Attack,
            Symbols.ClearEffect,
        };

        /// <summary>
        /// The punch animation is reset before the check, and a character adjacent to a grappled
        /// target becomes an uppercut instead, returning early so the punch setup stops there.
        /// </summary>
        void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.ResetAnimation(updateContext, Symbols.Punch);

            // if adjacent to grappling
            if (this.CouldAttackHitAVulnerableCharacter(this.CurrentState, updateContext))
            {
                this.SetState<UppercutState>(updateContext, false);
                return;
            }

            this.ResetAnimation(updateContext, Symbols.Punch);
        }

        /// <summary>
        /// Unlike the punch handler, this checks for a vulnerable target before any animation
        /// reset, so a redirect to GroggyKick never plays the kick animation.
        /// </summary>
        void State_Kick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            if (this.CouldAttackHitAVulnerableCharacter(this.CurrentState, updateContext))
            {
                this.SetState<GroggyKickState>(updateContext, false);
                return;
            }

            this.ResetAnimation(updateContext, Symbols.Kick);
        }

        void State_Uppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Uppercut);
        }

        void State_GroggyKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.GroggyKick);
        }

        public class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 2; } }
        }

        class KickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 2; } }
        }

        class UppercutState : AttackState
        {
            public override string Symbol { get { return Symbols.Uppercut; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 5; } }
        }

        class GroggyKickState : AttackState
        {
            public override string Symbol { get { return Symbols.GroggyKick; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 5; } }
        }

        void State_FatalSteps_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.FatalSteps);
        }

        /// <summary>
        /// This special can only connect with downed characters, because both AllowDownedHits and
        /// DownedHitsOnly return true.
        /// </summary>
        class FatalStepsState : SpecialAttackState
        {
            public override string Symbol { get { return Symbols.FatalSteps; } }
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
            public override int UnlockIndex
            {
                get
                {
                    return (int)Original.Move.FatalSteps;
                }
            }

            public override bool AllowDownedHits
            {
                get
                {
                    return true;
                }
            }

            public override bool DownedHitsOnly
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the AcroCircus jump actually starts. It requires the move to be
        /// unlocked, no earlier double jump, a pending jump button, Jump pressed this frame, and
        /// the character off the ground.
        /// </summary>
        protected override bool TryReplaceWithDoubleJump(UpdateContext updateContext)
        {
            if (!this.CanDoubleJump || this.didDoubleJump)
            {
                return false;
            }

            if (!this.IsMoveUnlocked((int)Original.Move.AcroCircus))
            {
                return false;
            }

            if (this.pendingJumpButton && updateContext.input.WentDown(PlayerButton.Jump) && !this.OnGround)
            {
                var acroCircus = this.GetState<AcroCircusState>();

                // Only player controllers pay the cost, so other controllers double jump for free.
                var player = this.controller as PlayerController;
                if (player != null)
                {
                    byte requiredPoints = acroCircus.Points;
                    // For example, with a special power of 5 against the 7 points of
                    // AcroCircusState, the jump is refused and the character falls as in a normal
                    // midair jump.
                    if (player.specialPower < requiredPoints)
                    {
                        NotEnoughSpecialPower(updateContext, this);
                        this.SetState<JumpFallingState>(updateContext, false); // treat as a normal midair jump
                        return false;
                    }

                    player.specialPower -= requiredPoints;
                }

                this.pendingJumpButton = false;
                // This must be set before SetState, so that State_Jumping_BeginState sees the
                // double jump and resets the AcroCircus frame counters.
                this.didDoubleJump = true;
                this.SetState<JumpingState>(updateContext, true);
                // update the new state this frame (it would normally be state 1 frame later)
                State_Jumping_Update(updateContext);

                updateContext.PlayCueWorld(CueName.JumpSound, this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the base handler first, then, for a double jump only, clears the frame tracking so
        /// AcroCircusTick starts counting from zero.
        /// </summary>
        protected void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            base.State_Jumping_BeginState(updateContext, previousState);

            if (this.didDoubleJump)
            {
                this.acroCircusLastFrame = null;
                this.acroCircusFrameCount = 0;
            }
        }

        protected void State_Jumping_Update(UpdateContext updateContext)
        {
            AcroCircusTick(updateContext);
            base.State_Jumping_Update(updateContext);
        }

        protected void State_JumpFalling_Update(UpdateContext updateContext)
        {
            AcroCircusTick(updateContext);
            base.State_JumpFalling_Update(updateContext);
        }

        /// <summary>
        /// After the normal falling cleanup, an AcroCircus jump also resets the attack state, so
        /// hits recorded during the somersault do not carry over.
        /// </summary>
        protected void State_JumpFalling_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_Falling_EndState(updateContext, nextState);

            if (this.didDoubleJump) this.ResetAttackState();
        }

        /// <summary>
        /// True for as long as didDoubleJump stays set; this file sets it only in
        /// TryReplaceWithDoubleJump.
        /// </summary>
        public bool IsInAcroCircus
        {
            get
            {
                return didDoubleJump;
            }
        }

        /// <summary>
        /// Counts distinct animation frames by reference, not ticks. After a reset the first frame
        /// moves the count from 0 to 1 and uses the odd list; repeated ticks on that frame keep it
        /// at 1; the next frame makes it 2 and uses the even list. Each tick tries a hit with
        /// AcroCircus special damage and records a landed special on success.
        /// </summary>
        void AcroCircusTick(UpdateContext updateContext)
        {
            if (IsInAcroCircus)
            {
                if (!object.ReferenceEquals(this.CurrentFrame, acroCircusLastFrame))
                    acroCircusFrameCount++;

                acroCircusLastFrame = CurrentFrame;

                var eligibleTargets = acroCircusFrameCount % 2 == 0 ? AcroCircusTriggersEven : AcroCircusTriggersOdd;
                
                var damage = GetSpecialMoveDamage<AcroCircusState>(updateContext);

                if (this.TryHitSomething(updateContext, eligibleTargets, damage: damage))
                {
                    TrackSpecialsLanded(updateContext);
                }
            }
        }

        void State_JumpPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpPunch);
        }

        void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }

        void State_DragonFeet_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.DragonFeet);
        }
    
        /// <summary>
        /// Once the animation has finished, each update moves the character three units in its
        /// facing direction, for example -3 when DirectionX is -1, before the shared special-attack
        /// update runs.
        /// </summary>
        void State_DragonFeet_Update(UpdateContext updateContext)
        {
            if(this.currentAnimation.Done)
            {
                this.MoveTryHorizontal(updateContext, 3 * this.DirectionX, 0);
            }

            State_SpecialAttack_Update(updateContext);
        }

        class DragonFeetState : SpecialAttackState, IProtoAttack
        {
            public override string Symbol { get { return Symbols.DragonFeet; } }
            public override int UnlockIndex
            {
                get
                {
                    return (int)Original.Move.DragonFeet;
                }
            }
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
        }

        void State_StoneHands_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.StoneHands);
        }

        class StoneHandsState : SpecialAttackState
        {
            public override string Symbol { get { return Symbols.StoneHands; } }
            public override int UnlockIndex
            {
                get
                {
                    return (int)Original.Move.StoneHands;
                }
            }
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
        }

        /// <summary>
        /// Symbol is Rolling rather than an AcroCircus symbol. Its 7 Points are the special power
        /// that TryReplaceWithDoubleJump deducts from a player.
        /// </summary>
        public class AcroCircusState : SpecialAttackState, Ambulator.ICanBeJumpedOn
        {
            public override int UnlockIndex
            {
                get
                {
                    return (int)Original.Move.AcroCircus;
                }
            }
            public override string Symbol { get { return Symbols.Rolling; } }
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
        }

        /// <summary>
        /// Number of distinct animation frames seen during the current AcroCircus; its parity
        /// selects the trigger list.
        /// </summary>
        private int acroCircusFrameCount;

        /// <summary>
        /// Frame seen on the previous tick, compared by reference so the count only advances when
        /// the frame changes.
        /// </summary>
        private AnimationFrame acroCircusLastFrame;

        class JumpPunchState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpPunch; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 5; } }
        }

        class JumpKickState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpKick; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 2; } }
        }

        class RunningPunchState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.RunningPunch; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            /// <summary>
            /// The running attacks in this file all return false for SlideStop.
            /// </summary>
            public override bool SlideStop { get { return false; } }
            public override byte BaseDamage { get { return 2; } }
        }

        class RunningKickState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.RunningKick; } }
            public override int UnlockIndex { get { return -1; } } // always unlocked
            public override byte BaseDamage { get { return 2; } }
            public override bool SlideStop { get { return false; } }
        }
    }
}
