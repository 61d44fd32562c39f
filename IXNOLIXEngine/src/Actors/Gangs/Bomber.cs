/*
 * Defines a cloneable gang fighter whose moves come from button sequences on the ground, while
 * running and in the air. Create builds a randomly named, randomly skinned bomber, and CreateClone
 * builds an unnamed one from the clone animation set and marks it as a clone. A running punch
 * either drops through a fall state or lands directly, and both routes end face down. The dirty
 * trick spawns a projectile effect on its ThrowRelease trigger, and a matching prediction hook
 * reports the same effect at the same offset to the danger buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Effects;
using Pixel3D;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Gangs
{
    public sealed class Bomber : Character, ICanBeCloned
    {
        /// <summary>
        /// Filled through the out parameter of the MoveTableBuilder in SetupMoveTable and shared by
        /// all bombers.
        /// </summary>
        static MoveTable moveTable;
        public override CharacterType Type { get { return CharacterType.Bomber; } }
        /// <summary>
        /// Explicit interface property, so it is reachable only through a cast to ICanBeCloned, as
        /// in CreateClone.
        /// </summary>
        bool ICanBeCloned.IsClone { get; set; }


        public Bomber(AnimationSet animationSet) : base(animationSet)
        {
        }


        public Bomber(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }

        public static Bomber Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Bomber bomber = CharacterFactory.Character<Bomber>(updateContext, position, NamingType.Random,
                controllerType, team, updateContext.GameState.definitions.bomberSkins);
            return bomber;
        }

        public static Bomber CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            // Clones get no name and a single clone animation set in place of the skin list, so
            // every clone looks the same.
            Bomber bomber = CharacterFactory.Character<Bomber>(updateContext, position, NamingType.None,
                controllerType, team, new AnimationSet[] { updateContext.GameState.definitions.bomberClone });
            ((ICanBeCloned)bomber).IsClone = true;
            return bomber;
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Bomber> moveTableBuilder = new MoveTableBuilder<Bomber>(out moveTable);

            MoveTableAddStandardMoves(moveTableBuilder);

            moveTableBuilder.Add<BomberGrabPunchState>(
                MoveFlags.GrappleFront, PlayerButton.Punch);

            // Each Sequence call starts a chain from the grounded root, and chained calls add
            // follow-ups. For example, Punch, Punch, Kick gives a two-punch string finished by a
            // kick.
            MoveSequencer<Bomber> groundMoveBuilder = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);
            groundMoveBuilder.Sequence<KickState>(PlayerButton.Kick);
            groundMoveBuilder.Sequence<PunchState>(PlayerButton.Punch).Sequence<PunchState>(PlayerButton.Punch).Sequence<KickState>(PlayerButton.Kick);
            groundMoveBuilder.Sequence<DirtyTrickState>(PlayerButton.Special).Sequence<PunchState>(PlayerButton.Punch);
            // After the dirty trick, a Kick follow-up plays PunchState just as a Punch follow-up
            // does.
            groundMoveBuilder.Sequence<DirtyTrickState>(PlayerButton.Special).Sequence<PunchState>(PlayerButton.Kick);
            // Right plus Special starts the dirty knuckle.
            groundMoveBuilder.Sequence<DirtyKnuckleState>(Combine(PlayerButton.Right, PlayerButton.Special));

            // Added as a plain move rather than a sequence; the flag marks it as able to hit
            // downed characters, which FootStompState requires.
            moveTableBuilder.Add<FootStompState>(
                MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Kick);

            MoveSequencer<Bomber> runningMoveBuilder = moveTableBuilder.CreateSequencer(MoveFlags.Running);
            runningMoveBuilder.Sequence<RunningPunchState>(PlayerButton.Punch);
            // While running, Punch and Kick both give the same running punch, and in the air both
            // give the jump punch.
            runningMoveBuilder.Sequence<RunningPunchState>(PlayerButton.Kick);

            MoveSequencer<Bomber> jumpMoveBuilder = moveTableBuilder.CreateSequencer(MoveFlags.Airborne);
            jumpMoveBuilder.Sequence<JumpPunchState>(PlayerButton.Punch);
            jumpMoveBuilder.Sequence<JumpPunchState>(PlayerButton.Kick);

            return moveTable;
        }

        void State_Punch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.Punch);
        }

        void State_Kick_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.Kick);
        }

        void State_JumpPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.JumpPunch);
        }

        void State_FootStomp_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.FootStomp);
        }

        void State_RunningPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            // Clears didRun on entry to the running punch.
            didRun = false;
            ResetAnimation(updateContext, Symbols.RunningPunch);
        }

        void State_RunningPunch_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext, CurrentFrame.triggers);
            if (currentAnimation.Done)
            {
                // When the punch animation ends in the air, the bomber continues through the fall
                // state; otherwise it goes straight to landing.
                if (!OnGround)
                    SetState<RunningPunchFallState>(updateContext);
                else
                    SetState<RunningPunchLandState>(updateContext);
            }
        }

        void State_RunningPunch_EndState(UpdateContext updateContext, State nextState)
        {
            // Reuses the shared attack end handler, so leaving a running punch is cleaned up like
            // any other attack.
            State_Attack_EndState(updateContext, nextState);
        }

        void State_RunningPunchFall_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.RunningPunchFall), updateContext);
            // Vertical velocity is reset and the fall is flagged as user-initiated before falling
            // starts.
            velocityY.Reset();
            didUserJump = true;
        }

        void State_RunningPunchFall_Update(UpdateContext updateContext)
        {
            // The ground check comes before this frame's fall step, so the fall movement still
            // runs once on the frame the state switches.
            if (OnGround)
                SetState<RunningPunchLandState>(updateContext);

            MoveTryFallToGround(updateContext);
        }

        void State_RunningPunchLand_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.RunningPunchLand), updateContext);
        }

        void State_RunningPunchLand_Update(UpdateContext updateContext)
        {
            // A grabbed bomber is held by its grabber, so gravity is applied only when nobody
            // holds it.
            if (grabbedBy == null)
                MoveTryFallToGround(updateContext);

            // The frame check keeps the first landing frame on screen; after that, touching the
            // ground or being grabbed sends the bomber face down.
            if (currentAnimation.frame > 0 && (OnGround || grabbedBy != null))
            {
                SetState<FaceDownState>(updateContext);
            }
        }

        void State_RunningPunchLand_EndState(UpdateContext updateContext, State nextState)
        {
        }

        void State_BomberGrabPunch_BeginState(UpdateContext updateContext, State previousState)
        {
            ExecuteGrapple<BomberGrabPunchVictimState>(
                updateContext, new TagSet(Symbols.BomberGrabPunch));
        }

        void State_DirtyTrick_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // The effect is spawned only on the frame carrying ThrowRelease, offset 37 and 17 from
            // the bomber and linked to this bomber's DirtyTrickState instance.
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                updateContext.Spawn(new DirtyTrick(updateContext, this, GetState<DirtyTrickState>(), 37, 17));
            }
        }

        unsafe void State_DirtyTrick_MovePrediction(PredictionStart start, int groundY, Animation animation, 
            int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            // Mirrors the spawn in State_DirtyTrick_AnimationTriggers, including the 37 and 17
            // offset, so the predicted danger matches the real projectile. Triggers can be null
            // here, hence the check.
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                MovePrediction.GetPredictionForEffectAnimation(
                    definitions.effects[Symbols.DirtyTrickEffect], start.Offset(37, 17, 0),
                    dangerBuffer, aim);
            }
        }

        void State_DirtyKnuckle_BeginState(UpdateContext updateContext, State previousState)
        {
            ResetAnimation(updateContext, Symbols.DirtyKnuckle);
        }

        sealed class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }
        sealed class KickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }
        sealed class JumpPunchState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpPunch; } }
            public override byte BaseDamage { get { return 5; } }
        }
        public sealed class FootStompState : AttackState
        {
            public override string Symbol { get { return Symbols.FootStomp; } }
            public override byte BaseDamage { get { return 2; } }
            /// <summary>
            /// Together with DownedHitsOnly, the stomp can hit only characters who are down.
            /// </summary>
            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }
        sealed class RunningPunchState : AttackState
        {
            public override string Symbol { get { return Symbols.RunningPunch; } }
            public override byte BaseDamage { get { return 5; } }
        }
        sealed class RunningPunchFallState : State, ICantRespondToOutsideInput
        {
        }
        /// <summary>
        /// Downed, cannot be grabbed, and reported to the AI as a lower-priority target while
        /// landing.
        /// </summary>
        sealed class RunningPunchLandState : LandingState, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget
        {
        }
        sealed class BomberGrabPunchState : GrappleAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.BomberGrabPunch; } }
        }


        public sealed class DirtyTrickState : SpecialAttackState
        {
            /// <summary>
            /// DirtyTrick costs 7 points and DirtyKnuckle 15, and both can be cancelled.
            /// </summary>
            public override byte Points { get { return 7; } }
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.DirtyTrick; } }
            public override bool CanCancel { get { return true; } }
        }

        sealed class DirtyKnuckleState : SpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.DirtyKnuckle; } }
            public override bool CanCancel { get { return true; } }
        }
    }
}
