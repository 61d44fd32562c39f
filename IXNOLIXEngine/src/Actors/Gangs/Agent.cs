/*
 * Defines the Agent enemy, whose special feature is cloning itself once when low on health, plus
 * its move set, attacks and a multi-stage death sequence. When an AI-controlled Agent on the
 * ground falls to 15% of its maximum power, FlashTick starts a timer and blinks red, Update swaps
 * its controller to the "Agent Preclone" personality, and after 600 frames it is forced into
 * CloneCloneState. That state restores its stamina and spawns a second Agent beside it. Death is
 * routed through downed, get-up, crouching and death states before the base death handling runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using Common;
using NetworkXNA;

namespace IXNOLIX.Engine.Actors.Gangs {
    public sealed class Agent : Character {
        /// <summary>
        /// Both percentages are of GetMaxPower: 15 is the stamina threshold that triggers cloning,
        /// and 50 sets the stamina restored once the clone animation finishes.
        /// </summary>
        private const int HealthPercentBeforeCloning = 15;
        private const int HealthPercentAfterCloning = 50;

        /// <summary>
        /// Shared by every Agent and returned by GetMoveTable; SetupMoveTable fills it through the
        /// builder's out parameter.
        /// </summary>
        private static MoveTable moveTable;
        /// <summary>
        /// Frame counter value recorded on the first entry to AgentDeathDownedState; -1 means no
        /// death sequence has started. Both the downed and get-up waits measure from this single
        /// timestamp.
        /// </summary>
        private int agentDeathStartedAt = -1;

        public override CharacterType Type {
            get { return CharacterType.Agent; }
        }

        /// <summary>
        /// Set on entering CloneCloneState; ShouldClone checks it so the AI-driven clone happens at
        /// most once per Agent.
        /// </summary>
        public bool hasCloned;

        /// <summary>
        /// True only for clones.
        /// </summary>
        public bool isAClone;

        /// <summary>
        /// These four states make up the death sequence: downed, then get-up, then crouching, then
        /// AgentDeathState. Each one blocks outside input, hits and grabs.
        /// </summary>
        private class AgentDeathDownedState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, ICantBeGrabbed { }

        private class AgentDeathGetUpState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, ICantBeGrabbed { }

        private class AgentDeathCrouchingState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, ICantBeGrabbed { }

        public class AgentDeathState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, ICantBeGrabbed, INeedToResetAfterRespawning { }

        /// <summary>
        /// Clears any clone-warning red flash left over from FlashTick.
        /// </summary>
        private void State_DefeatedCleanup_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            redFlashFrames = 0;
        }

        /// <summary>
        /// Replaces the base death handling with the death sequence; base.AfterDeath only runs
        /// later from State_AgentDeath_Update. A clone defeated by a damage source credits the
        /// achievement to that source's player index.
        /// </summary>
        protected override void AfterDeath(UpdateContext updateContext) {
            SetState<AgentDeathDownedState>(updateContext);
            if(isAClone && lastDamageSource != null && updateContext.achievementTracker != null) {
                updateContext.achievementTracker.RegisterAgentCloneDefeated(lastDamageSource.GetPlayerIndex());
            }
        }

        #region actor
        public Agent(AnimationSet animationSet)
            : base(animationSet) {
        }

        public Agent(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext) {
            this.SetState<Ambulator.IdleState>(updateContext, false);
        }

        /// <summary>
        /// Both overloads build a randomly named Agent through CharacterFactory. This one takes an
        /// explicit animation set, which is how clones reuse their original's set; the other uses
        /// the definitions' agent skins.
        /// </summary>
        public static Agent Create(UpdateContext updateContext, Position position, AnimationSet animationSet, ControllerType controllerType, Team team) {
            Agent agent = CharacterFactory.Character<Agent>(updateContext, position, NamingType.Random, controllerType, team, animationSet);
            return agent;
        }

        public static Agent Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team) {
            Agent agent = CharacterFactory.Character<Agent>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.agentSkins);
            return agent;
        }
        #endregion

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp) {
            // Frame 16 onward of the AgentDeath animation draws no shadow.
            if(this.CurrentState is AgentDeathState && this.currentAnimation.frame >= 16) {
                //so that he doesn't cast a shadow before dying on screen
                return;
            }
            base.RegisterShadow(shadowCasterList, definitions, sp);
        }

        /// <summary>
        /// Frame at which the clone warning began, or -1 when no warning is running. FlashTick sets
        /// it, and Update resets it if the Agent is about to die.
        /// </summary>
        private int cloneStarted = -1;

        public override void Update(UpdateContext updateContext) {
            // A dying Agent abandons a pending clone, so the warning timer and flash are cleared.
            if(this.cloneStarted != -1 && WillDie) {
                this.cloneStarted = -1;
                this.redFlashFrames = 0;
            }
            CombatController controller = this.controller as CombatController;
            if(controller != null) {
                // Keeps the AI personality in step with the clone warning. While the timer runs
                // and no clone has happened, a controller not on "Agent Preclone" is switched to
                // it. Once the condition ends, for example after cloning, a controller still on it
                // gets a random personality again.
                bool shouldBePrecloneFighter = controller.personality.name == "Agent Preclone";
                bool isPrecloneFighter = this.cloneStarted != -1 && !this.hasCloned;
                if(isPrecloneFighter != shouldBePrecloneFighter) {
                    if(!shouldBePrecloneFighter) {
                        PersonalityCollection collection = updateContext.GameState.allPersonalities.GetPersonalityCollection(moveTable.ownerName);
                        Personality personality = collection.GetNamedPersonality(updateContext, "Agent Preclone");
                        // If the collection has no personality with that name, the controller
                        // keeps its current one.
                        if(personality != null) {
                            controller.personality = personality;
                            controller.InitFromPersonality(updateContext, this);
                        }
                    } else {
                        controller.SetRandomPersonality(updateContext, this);
                    }
                }
            }
            base.Update(updateContext);
        }

        /// <summary>
        /// 90 frames, matching the hold time given to the CloneKick charge move in SetupMoveTable.
        /// </summary>
        protected override int ChargeKickTime { get { return 3 * 30; } }

        protected override void FlashTick(UpdateContext updateContext) {
            // Replaces the normal flash while cloning is due and the Agent is grounded; otherwise
            // the base flash logic runs.
            if(this.OnGround && ShouldClone(updateContext)) {
                if(this.cloneStarted == -1) {
                    this.cloneStarted = updateContext.GameState.frameCounter;
                }

                // After 600 frames the state is set directly, without going through the move
                // table. This is the only path for AI, since State_CloneClone_MoveCondition admits
                // only players.
                if(updateContext.TimeElapsed(this.cloneStarted, 10 * 60)) {
                    _DirectlySetState(GetState<CloneCloneState>(), updateContext, false);
                }
                {
                    // Despite its name this is a frame count. Up to 420 frames it blinks 8 frames
                    // on and 8 off; beyond that it blinks faster, 4 on and 4 off. For example,
                    // frame 10 hides (10 % 16 = 10 ≥ 8), while frame 424 shows (424 % 8 = 0).
                    // Hidden frames return before setting redFlashFrames.
                    int msElapsed = updateContext.GameState.frameCounter - this.cloneStarted;
                    if(msElapsed > 7 * 60) {
                        if(msElapsed % 8 >= 4) {
                            // don't display for a few frames
                            return;
                        }
                    } else {
                        if(msElapsed % 16 >= 8) {
                            // don't display for several frames
                            return;
                        }
                    }
                }
                this.redFlashFrames = 1;
            } else {
                base.FlashTick(updateContext);
            }
        }

        public override MoveTable GetMoveTable() {
            return moveTable;
        }

        /// <summary>
        /// Adds the standard moves, then the Agent-specific ones. A front grapple with punch is the
        /// clobber throw. Grounded kick is the Agent kick, and right plus special fires the gun.
        /// Grounded punch chains punch, punch, then the combo haymaker. Running punch gives the
        /// haymaker, and airborne kick or punch gives the jump kick.
        /// </summary>
        private static MoveTable SetupMoveTable() {
            MoveTableBuilder<Agent> builder = new MoveTableBuilder<Agent>(out moveTable);
            MoveTableAddStandardMoves<Agent>(builder);
            builder.Add<CloneClobberState>(MoveFlags.GrappleFront, PlayerButton.Punch);

            MoveSequencer<Agent> grounded = builder.CreateSequencer(MoveFlags.Grounded, 255);
            grounded.Sequence<AgentKickState>(PlayerButton.Kick);
            grounded.Sequence<Cga1GunState>(Combine(PlayerButton.Right, PlayerButton.Special));
            MoveSequencer<Agent> punch = grounded.Sequence<AgentPunchState>(PlayerButton.Punch);
            punch.Sequence<AgentPunchState>(PlayerButton.Punch).Sequence<AgentComboHaymakerState>(PlayerButton.Punch);

            // Punch plus kick plus grab triggers a manual clone; AiSkip together with the move
            // condition keeps AI from choosing it.
            builder.Add<CloneCloneState>(MoveFlags.Grounded | MoveFlags.AiSkip, Combine(PlayerButton.Punch, PlayerButton.Kick, PlayerButton.Grab));

            MoveSequencer<Agent> running = builder.CreateSequencer(MoveFlags.Running, 255);
            running.Sequence<AgentHaymakerState>(PlayerButton.Punch);
            running.Sequence<AgentHaymakerState>(Combine(PlayerButton.Right, PlayerButton.Punch));

            MoveSequencer<Agent> airborne = builder.CreateSequencer(MoveFlags.Airborne, 255);
            airborne.Sequence<JumpKickState>(PlayerButton.Kick);
            airborne.Sequence<JumpKickState>(PlayerButton.Punch);

            // Holding kick for 90 frames while grounded releases the CloneKick.
            builder.AddChargeMove<CloneKickState>(MoveFlags.Grounded, PlayerButton.Kick, 3 * 30);
            return moveTable;
        }

        #region "Body" states

        /// <summary>
        /// agentDeathStartedAt is only set if it is still -1, so re-entering this state does not
        /// restart the 120-frame wait.
        /// </summary>
        private void State_AgentDeathDowned_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.redFlashFrames = 0;
            if(agentDeathStartedAt == -1) {
                agentDeathStartedAt = updateContext.GameState.frameCounter;
            }
        }

        private void State_AgentDeathDowned_Update(UpdateContext updateContext) {
            if(this.currentAnimation.Done && updateContext.TimeElapsed(agentDeathStartedAt, 2 * 60)) {
                SetState<AgentDeathGetUpState>(updateContext);
            }
        }

        private void State_AgentDeathGetUp_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.SetAnimation(new TagSet(Symbols.GetUp), updateContext);
        }

        private void State_AgentDeathGetUp_Update(UpdateContext updateContext) {
            // This uses the same start time as the downed wait, so once the downed state has
            // passed, only the get-up animation still needs to finish.
            if(this.currentAnimation.Done && updateContext.TimeElapsed(agentDeathStartedAt, 2 * 60)) {
                SetState<AgentDeathCrouchingState>(updateContext);
            }
        }

        private void State_AgentDeathCrouching_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.SetAnimation(new TagSet(Symbols.Land), updateContext);
        }

        private void State_AgentDeathCrouching_Update(UpdateContext updateContext) {
            if(this.currentAnimation.Done) {
                SetState<AgentDeathState>(updateContext);
            }
        }

        private void State_AgentDeath_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.SetAnimation(new TagSet(Symbols.AgentDeath), updateContext);
        }

        /// <summary>
        /// Only after the full death animation is the defeat awarded and the base death handling
        /// run.
        /// </summary>
        private void State_AgentDeath_Update(UpdateContext updateContext) {
            if(this.currentAnimation.Done) {
                AwardDefeat(updateContext);
                base.AfterDeath(updateContext);
            }
        }

        private class AgentPunchState : AttackState {
            public override string Symbol {
                get { return Symbols.AgentPunch; }
            }

            public override byte BaseDamage {
                get { return 2; }
            }
        }

        private class AgentKickState : AttackState {
            public override string Symbol {
                get { return Symbols.AgentKick; }
            }

            public override byte BaseDamage {
                get { return 10; }
            }
        }

        private class AgentComboHaymakerState : AttackState {
            public override string Symbol {
                get { return Symbols.AgentHaymaker; }
            }

            public override byte BaseDamage {
                get { return 5; }
            }
        }

        private class AgentHaymakerState : RunningAttackState {
            public override string Symbol {
                get { return Symbols.AgentHaymaker; }
            }

            public override byte BaseDamage {
                get { return 5; }
            }
        }

        private void State_AgentPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.AgentPunch);
        }

        private void State_AgentKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.AgentKick);
        }

        private class JumpKickState : AirAttackState {
            public override string Symbol {
                get { return Symbols.JumpKick; }
            }

            public override byte BaseDamage {
                get { return 5; }
            }
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.JumpKick);
        }

        private class CloneClobberState : GrappleAttackState {
            public override string Symbol {
                get { return Symbols.CloneClobber; }
            }
            public override byte BaseDamage {
                get { return 10; }
            }

            /// <summary>
            /// The victim is let go when the animation ends, and an explicit ThrowRelease trigger
            /// can release them earlier. The attack keeps playing even if the hold ends early or
            /// the victim is defeated.
            /// </summary>
            public override bool ReleaseWhenDone {
                get { return true; }
            }

            public override bool InterruptedByRelease {
                get {
                    // because it would look weird otherwise
                    return false;
                }
            }

            public override bool InterruptedByVictimDefeat {
                get {
                    return false;
                }
            }
        }

        private void State_CloneClobber_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ExecuteGrapple<CloneClobberVictimState>(updateContext, new TagSet(Symbols.CloneClobber));
        }

        /// <summary>
        /// Lets go of the held character at the ThrowRelease frame, if it is still a Character.
        /// </summary>
        private void State_CloneClobber_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
            if(triggers.Contains(Symbols.ThrowRelease)) {
                Character victim = this.HeldActor as Character;
                if(victim != null) {
                    ReleaseHoldOn(updateContext, victim);
                }
            }
        }

        private class CloneKickState : SpecialAttackState {
            public override string Symbol {
                get { return Symbols.CloneKick; }
            }

            public override byte Points {
                get { return 31; }
            }

            public override byte BaseDamage {
                get { return 10; }
            }

            public override bool CanCancel {
                get { return true; }
            }
        }

        public class Cga1GunState : SpecialAttackState, Ambulator.ICantRespondToOutsideInput {
            public override byte Points {
                get { return HealthPercentBeforeCloning; }
            }

            public override byte BaseDamage {
                get { return 5; }
            }

            public override string Symbol {
                get { return Symbols.Cga1Gun; }
            }

            public override bool CanCancel {
                get { return true; }
            }
        }

        private void State_Cga1Gun_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.Cga1Gun);
        }

        /// <summary>
        /// When the shot animation ends, the Agent returns to a general state, or a jump if one
        /// applies.
        /// </summary>
        private void State_Cga1Gun_Update(UpdateContext updateContext) {
            if(this.currentAnimation.Done) {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        private void State_Cga1Gun_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
            if(triggers.Contains(Symbols.ThrowRelease)) {
                // The bullet spawns at the current frame's ThrowRelease attachment point, offset
                // from the Agent.
                Position throwPosition = currentAnimation.CurrentFrame.outgoingAttachments[Symbols.ThrowRelease].position;
                updateContext.Spawn(new LaserBulletFromCloneGun(
                    updateContext, this, this.GetState<Cga1GunState>(),
                    throwPosition.X, throwPosition.Y));
            }
        }

        /// <summary>
        /// Used for AI danger and aim prediction. On the predicted frame carrying ThrowRelease, it
        /// projects the clone-gun bullet's default animation from the same attachment offset used
        /// when firing.
        /// </summary>
        private unsafe void State_Cga1Gun_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim) {
            if(triggers != null && triggers.Contains(Symbols.ThrowRelease)) {
                Position throwPosition = animation.Frames[frameNumber].outgoingAttachments[Symbols.ThrowRelease].position;
                Projectile.GetPredictionForProjectile(definitions.laserBulletFromCloneGun.DefaultAnimation, start.Offset(throwPosition.X, throwPosition.Y, 0), dangerBuffer, aim, 45);
            }
        }

        /// <summary>
        /// True while the Agent is dying or in any defeat or death-sequence state; ShouldClone uses
        /// it to rule out cloning then.
        /// </summary>
        private bool InCloningState {
            get {
                return this.WillDie ||
                    this.CurrentState is DefeatedCleanupState ||
                    this.CurrentState is AgentDeathState ||
                    this.CurrentState is AgentDeathCrouchingState ||
                    this.CurrentState is AgentDeathGetUpState ||
                    this.CurrentState is AgentDeathDownedState;
            }
        }

        /// <summary>
        /// Fifteen percent of max power, rounded up. For example, a max power of 110 gives 16.5,
        /// which rounds to 17, so cloning triggers at stamina 17 or below.
        /// </summary>
        public short GetStaminaToClone(UpdateContext updateContext) {
            return (short)(
                Fixed65536.FromPercentage(HealthPercentBeforeCloning)
                * GetMaxPower(updateContext.GameState)
            ).WholePartRoundedUp;
        }

        /// <summary>
        /// Players never clone automatically; their only route is the Punch+Kick+Grab move.
        /// </summary>
        private bool ShouldClone(UpdateContext updateContext) {
            if(this.IsPlayer) {
                return false;
            }
            if(hasCloned || InCloningState) {
                return false;
            }
            return this.stamina <= GetStaminaToClone(updateContext);
        }

        /// <summary>
        /// Cannot be hit or grabbed, so the cloning animation plays out uninterrupted.
        /// </summary>
        private class CloneCloneState : SpecialAttackState, Ambulator.ICantBeHit, ICantBeGrabbed {
            public override byte Points {
                get { return 255; }
            }

            public override string Symbol {
                get { return Symbols.CloneClone; }
            }
        }

        private bool State_CloneClone_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection) {
            return IsPlayer;
        }

        private void State_CloneClone_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            ResetAnimation(updateContext, Symbols.CloneClone);
            hasCloned = true;
        }

        /// <summary>
        /// Stamina becomes the larger of stamina minus half of max power, and half of max power
        /// itself. When cloning from the low-stamina trigger, that is effectively half of max
        /// power. For example, with a max of 100 and stamina 12: Max(12 − 50, 50) = 50.
        /// </summary>
        private void State_CloneClone_Update(UpdateContext updateContext) {
            if(this.currentAnimation.Done) {
                short maxPower = GetMaxPower(updateContext.GameState);
                Fixed65536 difference = Fixed65536.FromPercentage(HealthPercentAfterCloning) * maxPower;
                byte amountToDecrement = (byte)difference.WholePart;

                this.stamina = (short)Math.Max(this.stamina - amountToDecrement, amountToDecrement);
                Position newPosition = this.position;
                // The clone appears 29 units ahead in the facing direction, on the same team, with
                // a combat controller and the same facing. Its starting stamina is then halved.
                newPosition.X += 29 * this.DirectionX;
                Agent clone = Create(updateContext, newPosition, this.animationSet, ControllerType.Combat, this.team);
                clone.isAClone = true;
                updateContext.Spawn(clone);
                clone.facingLeft = this.facingLeft;
                clone.stamina /= 2;
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }
        #endregion
    }
}
