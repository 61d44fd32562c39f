/*
 * Defines the Slick boss character: its constructors and boss factory, defeat dialogue, charge
 * timing, and a static move table that maps buttons and move flags to nested attack state classes.
 * Each attack is a small nested state class giving damage, points and animation symbol, paired
 * with State_<Name>_* methods on the character that start animations, react to animation triggers,
 * spawn projectiles and feed AI move prediction. Chain Reaction repeats through a counter and a
 * cue flag shared by the move table's stateless action and the state's begin, update and end
 * methods. Gang Up spawns its projectiles across its throw and fall states, tracking position and
 * index in fields that are reset each time the move starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Bosses {
    public sealed class Slick : Character {

        /// <summary>
        /// Shared by every Slick; SetupMoveTable fills it through the builder's out parameter, and
        /// until that has run GetMoveTable returns null.
        /// </summary>
        private static MoveTable moveTable;

        /// <summary>
        /// Counts Chain Reaction executions in the current chain: BeginState adds one per execution
        /// and EndState clears it to 0 when the chain ends, while the repeat condition allows
        /// another press only while it is below 5.
        /// </summary>
        private byte chainReactionCount = 5;
        /// <summary>
        /// Set by the stateless Punch action during a Chain Reaction and consumed when the
        /// animation finishes; cleared on every begin and end so a press can never carry over to a
        /// later grapple.
        /// </summary>
        private bool chainReactionCued;

        /// <summary>
        /// Index of the next Gang Up projectile; it selects the one-off X adjustments in
        /// TrySpawnGangUp, is passed to the projectile, and caps the fall-state spawns at three.
        /// </summary>
        private byte gangUpIndex;
        /// <summary>
        /// Running spawn point for Gang Up projectiles, captured from the actor's position when the
        /// move starts and advanced after each spawn.
        /// </summary>
        private Position gangUpStartPosition;

        public override CharacterType Type => CharacterType.Slick;

        public Slick(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Constructor for an actor built from level data; it starts in IdleState, whereas the
        /// AnimationSet constructor sets no state.
        /// </summary>
        public Slick(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
            this.SetState<IdleState>(updateContext);
        }

        /// <summary>
        /// Builds a boss-flagged Slick through the shared character factory with the single slick
        /// animation set from the game definitions.
        /// </summary>
        public static Slick CreateBoss(UpdateContext updateContext, Position position, Team team) {
            var actor = CharacterFactory.Boss<Slick>(updateContext, position, team, new AnimationSet[] {
                updateContext.GameState.definitions.slick
            });

            return actor;
        }

        private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.SetAnimation(new TagSet(new[] { Symbols.Idle }), updateContext);
        }

        /// <summary>
        /// Non-boss Slicks use the default defeat dialogue. With no player present nothing is cued.
        /// In act 3 the defeat is recorded in story progress and a single Redux line plays;
        /// otherwise five lines alternate Slick, player, Slick, player, Slick, tagged One, Two and
        /// Three in order.
        /// </summary>
        protected override void CueDefeatedDialogue(UpdateContext updateContext) {
            if (!this.IsBoss) {
                base.CueDefeatedDialogue(updateContext);
                return;
            }
            var player = LevelBehaviour.GetFirstPlayer(updateContext);
            if (player == null) {
                return;
            }
            if (updateContext.GameState.storyProgress.Act == 3) {
                updateContext.GameState.storyProgress.slickDefeatedAtFrontGate = true;
                LevelBehaviour.CueLines<Slick>(updateContext, this, new TagSet(new[] { Symbols.SlickRedux, Symbols.Hurt }), player, true);
                return;
            }
            LevelBehaviour.CueLines<Slick>(updateContext, this, new TagSet(new[] { Symbols.Slick, Symbols.Hurt, Symbols.One }), player, true);
            LevelBehaviour.CueLines<Character>(updateContext, player, new TagSet(new[] { Symbols.Slick, Symbols.Hurt, Symbols.One, Symbols.Player }), this, true);
            LevelBehaviour.CueLines<Slick>(updateContext, this, new TagSet(new[] { Symbols.Slick, Symbols.Hurt, Symbols.Two }), player, true);
            LevelBehaviour.CueLines<Character>(updateContext, player, new TagSet(new[] { Symbols.Slick, Symbols.Hurt, Symbols.Two, Symbols.Player }), this, true);
            LevelBehaviour.CueLines<Slick>(updateContext, this, new TagSet(new[] { Symbols.Slick, Symbols.Hurt, Symbols.Three }), player, true);
        }

        /// <summary>
        /// 90 frames, matching the 90 given to the Punch and Kick charge moves registered in
        /// SetupMoveTable.
        /// </summary>
        protected override int ChargePunchTime => 90;

        protected override int ChargeKickTime => 90;

        /// <summary>
        /// On top of the base flash handling, the frame a punch or a kick becomes charged sets a
        /// 6-frame white flash as a visual cue; both checks write the same value, so both charging
        /// on one frame still gives 6.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext) {
            base.FlashTick(updateContext);

            if (DidPunchBecomeCharged(updateContext)) {
                whiteFlashFrames = 6;
            } 
            
            if (DidKickBecomeCharged(updateContext)) {
                whiteFlashFrames = 6;
            }
        }

        public override MoveTable GetMoveTable() => moveTable;

        /// <summary>
        /// Registers all of Slick's moves on the builder, which hands back the table through its
        /// out parameter; the filled static table is also returned.
        /// </summary>
        private static MoveTable SetupMoveTable() {
            var builder = new MoveTableBuilder<Slick>(out moveTable);

            MoveTableAddStandardMoves<Slick>(builder);

            #region Grappling
            // From a front grapple, Kick selects the knee smash and Punch starts Chain Reaction.
            builder.Add<GrappleKneeSmashState>(MoveFlags.GrappleFront, PlayerButton.Kick, priorMoveIndex: byte.MaxValue);
            builder.Add<ChainReactionState>(MoveFlags.GrappleFront, PlayerButton.Punch, priorMoveIndex: byte.MaxValue);
            #endregion 

            #region Standing
            // Standing moves. Punch, Punch, Kick chains Punch into DoublePunch into BackKick; Kick
            // alone is BackKick, Special is DemonSphere, and combined presses give Backhand
            // (Punch+Kick) or EvilEvolution (Punch+Kick+Grab).
            var standingSequencer = builder.CreateSequencer(MoveFlags.Grounded, priorMoveIndex: byte.MaxValue);

            standingSequencer.Sequence<DemonSphereState>(PlayerButton.Special);
            standingSequencer.Sequence<BackKickState>(PlayerButton.Kick);

            var punchSequencer = standingSequencer.Sequence<PunchState>(PlayerButton.Punch);
            punchSequencer.Sequence<DoublePunchState>(PlayerButton.Punch).Sequence<BackKickState>(PlayerButton.Kick);

            standingSequencer.Sequence<BackhandState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            standingSequencer.Sequence<EvilEvolutionState>(Combine(PlayerButton.Punch, PlayerButton.Kick, PlayerButton.Grab));
            #endregion 

            MoveTableAddGroundPound<Slick>(builder);

            // Registered under every move flag, but fromState limits it to ChainReactionState. A
            // Punch press during a Chain Reaction queues one more repeat while the count condition
            // holds.
            builder.AddStatelessAction(ChainReactionRepeatAction, MoveFlags.State|MoveFlags.Grounded|MoveFlags.Airborne|
                MoveFlags.Weapon|MoveFlags.Running|MoveFlags.GrappleFront|MoveFlags.GrappleBack|MoveFlags.FullNelson|
                MoveFlags.AiRepeatAction, InputState.None, PlayerButton.Punch.AsInput(), priorMoveIndex: byte.MaxValue, 
                fromState: typeof(ChainReactionState), moveCondition: ChainReactionRepeatMoveCondition);

            #region Running 
            // While running, Punch starts the split Agro Circus attack and Kick the Crescent Kick.
            var runningSequnecer = builder.CreateSequencer(MoveFlags.Running, priorMoveIndex: byte.MaxValue);
            runningSequnecer.Sequence<AgroCircusState>(PlayerButton.Punch);
            runningSequnecer.Sequence<CrescentKickState>(PlayerButton.Kick);
            #endregion 

            #region Air 
            // In the air both Punch and Kick map to JumpStomp, and Special starts the Gang Up
            // projectile move.
            var airSequencer = builder.CreateSequencer(MoveFlags.Airborne, priorMoveIndex: byte.MaxValue);
            airSequencer.Sequence<JumpStompState>(PlayerButton.Punch);
            airSequencer.Sequence<JumpStompState>(PlayerButton.Kick);
            airSequencer.Sequence<GangUpState>(PlayerButton.Special);
            #endregion 

            #region Standing Charge 
            // Holding Punch or Kick for 90 frames on the ground releases Demon Chain Hammer or
            // Psychokinesis.
            builder.AddChargeMove<DemonChainHammerState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
            builder.AddChargeMove<PsychokinesisState>(MoveFlags.Grounded, PlayerButton.Kick, 90);
            #endregion  

            return moveTable;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        #region Standard Attacks
        #region Punch
        private class PunchState : AttackState {

            /// <summary>
            /// Opening hit of the Punch, DoublePunch, BackKick chain; the weakest standing hit at 2
            /// damage.
            /// </summary>
            public override byte BaseDamage => 2;
            public override string Symbol => Symbols.Punch;
        }

        /// <summary>
        /// Each simple attack restarts the animation named by its symbol on entry.
        /// </summary>
        private void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.Punch);
        #endregion 

        #region Double Punch 
        private class DoublePunchState : AttackState {
            public override byte BaseDamage => 5;
            public override string Symbol => Symbols.DoublePunch;
        }
        
        private void State_DoublePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.DoublePunch);
        #endregion 

        #region Back Kick
        private class BackKickState : AttackState {
            public override byte BaseDamage => 5;
            public override string Symbol => Symbols.SlickBackKick;
        }

        private void State_BackKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.SlickBackKick);
        #endregion 

        #region Backhand 
        /// <summary>
        /// Uses the SecondaryAttackState base and adds a points value of 7, which the other
        /// standard attacks here leave to their bases.
        /// </summary>
        private class BackhandState : SecondaryAttackState {
            public override byte BaseDamage => 5;
            public override byte Points => 7;
            public override string Symbol => Symbols.Backhand;
        }
        #endregion 
        #endregion 
        
        ///////////////////////////////////////////////////////////////////////////////////////////
        #region Running Attacks 
        #region Crescent Kick
        private class CrescentKickState : RunningAttackState {
            
            public override byte BaseDamage => 5;
            public override string Symbol => Symbols.CrescentKick;
        }
        #endregion 

        #region Agro Circus
        /// <summary>
        /// Rising part of Agro Circus with gravity off; FallingSymbol names the follow-up fall
        /// state, which turns gravity back on and then lands into AgroCircusLandState through its
        /// LandingSymbol.
        /// </summary>
        private class AgroCircusState : SplitRunningAttackState {

            public override byte BaseDamage => 5;
            public override bool ApplyGravity => false;
            public override string Symbol => Symbols.AgroCircus;
            public override string FallingSymbol => Symbols.AgroCircusFall;
        }

        private class AgroCircusFallState : SplitFallAttackState {

            public override string Symbol => Symbols.AgroCircusFall;
            public override string LandingSymbol => Symbols.AgroCircusLand;
            public override bool ApplyGravity => true;
        }

        private class AgroCircusLandState : SplitLandAttackState {

            public override string Symbol => Symbols.AgroCircusLand;
        }
        #endregion 
        #endregion 

        ///////////////////////////////////////////////////////////////////////////////////////////
        #region Air Attacks 
        #region Jump Stomp 
        private class JumpStompState : AirAttackState {
            public override byte BaseDamage => 5;
            public override string Symbol => Symbols.JumpStomp;
        }
        #endregion 
        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////
        #region Grapple Attacks 
        #region Grapple Knee Smash
        private class GrappleKneeSmashState : GrappleAttackState {
            public override byte BaseDamage => 2;
            public override string Symbol => Symbols.GrappleKneeSmash;
        }

        /// <summary>
        /// Starts the grapple with the knee smash tag, putting the held character into
        /// GrappleKneeSmashVictimState.
        /// </summary>
        private void State_GrappleKneeSmash_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ExecuteGrapple<GrappleKneeSmashVictimState>(updateContext, new TagSet(new[] { Symbols.GrappleKneeSmash }));

        #endregion 

        #region Chain Reaction
        /// <summary>
        /// ReleaseWhenDone lets the grapple end release the victim, and InterruptedByVictimDefeat
        /// false keeps the grapple running when the victim is defeated mid-move.
        /// </summary>
        private class ChainReactionState : GrappleAttackState {

            public override byte BaseDamage => 5;
            public override string Symbol => Symbols.ChainReaction;
            public override bool ReleaseWhenDone => true;
            public override bool InterruptedByVictimDefeat => false;
        }

        /// <summary>
        /// Allows a repeat press only while the chain has fewer than 5 executions; the state and
        /// moveCondition parameters are not read.
        /// </summary>
        private static bool ChainReactionRepeatMoveCondition(Character self, StateProvider.State unused,
            UpdateContext updateContext, bool moveCondition) {
            Slick slick = (Slick) self;

            return slick.chainReactionCount < 5;
        }

        /// <summary>
        /// Only records the press; the actual re-entry waits until the current Chain Reaction
        /// animation finishes.
        /// </summary>
        private static void ChainReactionRepeatAction(Character self, UpdateContext updateContext) {
            Slick slick = (Slick) self;
            slick.chainReactionCued = true;
        }

        /// <summary>
        /// Example: after a reset the count is 0, so the first grapple makes it 1 and the repeat
        /// condition (below 5) still holds; repeats raise it to 2, 3, 4 and 5, after which no
        /// further press is accepted, giving at most five executions per chain.
        /// </summary>
        private void State_ChainReaction_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.chainReactionCount++;
            this.chainReactionCued = false;
            this.ExecuteGrapple<ChainReactionVictimState>(updateContext, new TagSet(new[] { Symbols.ChainReaction }));
        }

        /// <summary>
        /// When the animation finishes, any held character leaves rag doll first; if a repeat was
        /// cued the state is re-entered and the normal grapple update is skipped for this frame.
        /// Otherwise control falls through to the shared grapple attack update.
        /// </summary>
        private void State_ChainReaction_Update(UpdateContext updateContext) {
            if (currentAnimation.Done) {
                Character heldCharacter = this.HeldActor as Character;
                if (heldCharacter != null) {
                    heldCharacter.EndRagDoll();
                }
                if (this.chainReactionCued) {
                    this.SetState<ChainReactionState>(updateContext, true);
                    return;
                }
            
            }

            State_GrappleAttack_Update(updateContext);
        }

        /// <summary>
        /// Runs the shared grapple end first; the count survives only when the next state is
        /// another Chain Reaction, so any other exit starts the next chain from 0.
        /// </summary>
        private void State_ChainReaction_EndState(UpdateContext updateContext, StateProvider.State nextState) {
            State_GrappleAttack_EndState(updateContext, nextState);
            if (!(nextState is ChainReactionState)) {
                this.chainReactionCount = 0;
            }
            this.chainReactionCued = false;
        }
        #endregion
        #endregion 

        ///////////////////////////////////////////////////////////////////////////////////////////
        #region Special Attack 
        #region Demon Chain Hammer
        private class DemonChainHammerState : SpecialAttackState {
            public override byte BaseDamage => 10;
            public override byte Points => 31;
            public override string Symbol => Symbols.DemonChainHammer;
        }

        private void State_DemonChainHammer_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.DemonChainHammer);
        #endregion 

        #region Demon Sphere 
        public class DemonSphereState : SpecialAttackState {
            public override byte BaseDamage => 10;
            public override byte Points => 31;
            public override string Symbol => Symbols.DemonSphere;
        }

        /// <summary>
        /// Clears the inherited didWalk flag before starting the Demon Sphere animation.
        /// </summary>
        private void State_DemonSphere_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            didWalk = false;
            this.ResetAnimation(updateContext, Symbols.DemonSphere);
        }

        /// <summary>
        /// The projectile is spawned on the ThrowRelease trigger at offset (55, -1) from Slick,
        /// with the state passed as its attack source.
        /// </summary>
        private void State_DemonSphere_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
            if (triggers.Contains(Symbols.ThrowRelease)) {
                updateContext.Spawn(new DemonSphere(updateContext, this, this.GetState<DemonSphereState>(), 55, -1));
            }
        }

        /// <summary>
        /// AI danger prediction for Demon Sphere: on the ThrowRelease frame it adds the sphere's
        /// default effect animation at offset (55, -1, 0), matching the spawn offset used in the
        /// trigger handler. A null trigger list adds nothing.
        /// </summary>
        private unsafe void State_DemonSphere_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim) {
            if (triggers != null) {
                if (triggers.Contains(Symbols.ThrowRelease)) {
                    MovePrediction.GetPredictionForEffectAnimation(definitions.demonSphere.DefaultAnimation, start.Offset(55, -1, 0), dangerBuffer, aim, 0, 0);
                }
            }
        }

        #endregion 

        #region Gang Up Projectile
        /// <summary>
        /// Deals no damage itself (BaseDamage 0), can be cancelled, and has gravity off until the
        /// fall state takes over.
        /// </summary>
        public class GangUpState : SplitSpecialAttackState {

            public override byte Points => 15;
            public override byte BaseDamage => 0;
            public override string Symbol => Symbols.GangUp;
            public override string FallingSymbol => Symbols.GangUpFall;
            public override bool CanCancel => true;
            public override bool ApplyGravity => false;
        }

        /// <summary>
        /// Both the fall and land states allow hits on downed targets without limiting hits to
        /// them.
        /// </summary>
        private class GangUpFallState : SplitSpecialAttackFallState {

            public override string Symbol => Symbols.GangUpFall;
            public override string LandingSymbol => Symbols.GangUpLand;
            public override bool ApplyGravity => true;
            public override bool AllowDownedHits => true;
            public override bool DownedHitsOnly => false;
        }

        private class GangUpLandState : SplitSpecialAttackLandState {

            public override string Symbol => Symbols.GangUpLand;
            public override bool AllowDownedHits => true;
            public override bool DownedHitsOnly => false;
        }

        /// <summary>
        /// Resets the projectile index and captures the start point before the shared special
        /// attack begin runs, so every use of the move starts from Slick's current position.
        /// </summary>
        private void State_GangUp_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.gangUpIndex = 0;
            this.gangUpStartPosition = this.position;
            this.State_SpecialAttack_BeginState(updateContext, previousState);
        }

        private void State_GangUp_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
            if (triggers.Contains(Symbols.ThrowRelease)) {
                this.TrySpawnGangUp(updateContext);
            }
        }

        /// <summary>
        /// X relative to the captured start, with d = DirectionX: index 0 shifts +30d and spawns at
        /// 30d, then advances to 70d; index 1 shifts -10d and spawns at 60d, then advances to 100d;
        /// index 2 spawns at 100d. The method itself has no limit on how many it spawns.
        /// </summary>
        private void TrySpawnGangUp(UpdateContext updateContext) {
            if (this.gangUpIndex == 0) {
                this.gangUpStartPosition.X += 30 * this.DirectionX;
            }
            if (this.gangUpIndex == 1) {
                this.gangUpStartPosition.X -= 10 * this.DirectionX;
            }
            updateContext.Spawn(GangUpProjectile.Create(updateContext, this, this.GetState<GangUpState>(), this.gangUpStartPosition, this.gangUpIndex));
            this.gangUpStartPosition.X += 40 * this.DirectionX; 
            this.gangUpIndex++;
        }

        /// <summary>
        /// Entering the fall spawns one projectile before the shared split fall begin runs.
        /// </summary>
        private void State_GangUpFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
            this.TrySpawnGangUp(updateContext);
            this.State_SplitFallAttack_BeginState(updateContext, previousState);
        }

        /// <summary>
        /// Further projectiles appear only while the index is below 3 and DutyCycle(6) holds for
        /// the frame, so together with the earlier spawns at most three come from this update path.
        /// </summary>
        private void State_GangUpFall_Update(UpdateContext updateContext) {
            if (this.gangUpIndex < 3 && updateContext.DutyCycle(6)) {
                this.TrySpawnGangUp(updateContext);
            }
            this.State_SplitFallAttack_Update(updateContext);
        }
        #endregion 

        #region Psychokinesis 
        public class PsychokinesisState : SpecialAttackState {
            public override byte BaseDamage => 10;
            public override byte Points => 31;
            public override string Symbol => Symbols.Psychokinesis;
        }

        private void State_Psychokinesis_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.Psychokinesis);

        /// <summary>
        /// On ThrowRelease a slab is tried 45 units to each side, its Y placed by the slab's ground
        /// height at that X; a slab spawns only when the returned height is not 10000. The left
        /// slab passes true and the right false. The Psychokinesis trigger spawns the splash effect
        /// and shakes the screen.
        /// </summary>
        private void State_Psychokinesis_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
            if (triggers.Contains(Symbols.ThrowRelease)) {
                var characterPhysicsInfo = new CharacterPhysicsInfo(updateContext.Definitions.slab, this);
                var position = this.position;
                position.X -= 45;
                position.Y = CharacterPhysics.GroundHeight(ref characterPhysicsInfo, updateContext.physics, position, true);
                if (position.Y != 10000) {
                    updateContext.Spawn(new Slab(updateContext, this, this.GetState<PsychokinesisState>(), true, position));
                }
                position = this.position;
                position.X += 45;
                position.Y = CharacterPhysics.GroundHeight(ref characterPhysicsInfo, updateContext.physics, position, true);
                if (position.Y != 10000) {
                    updateContext.Spawn(new Slab(updateContext, this, this.GetState<PsychokinesisState>(), false, position));
                }
            }
            if (triggers.Contains(Symbols.Psychokinesis)) {
                updateContext.Spawn(PsychokinesisSplash.Create(updateContext, this, 0, 0, false));
                updateContext.ScreenShake();
            }
        }

        /// <summary>
        /// Prediction mirrors the spawn: the Left slab animation at -45 and the default slab
        /// animation at +45, both at the start's own height since no ground lookup is done here.
        /// </summary>
        private unsafe void State_Psychokinesis_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim) {
            if (triggers != null) {
                if (triggers.Contains(Symbols.ThrowRelease)) {
                    MovePrediction.GetPredictionForEffectAnimation(definitions.slab[Symbols.Left], start.Offset(-45, 0, 0), dangerBuffer, aim, 0, 0);
                    MovePrediction.GetPredictionForEffectAnimation(definitions.slab.DefaultAnimation, start.Offset(45, 0, 0), dangerBuffer, aim, 0, 0);
                }
            }
        }
        #endregion

        #region Evil Evolution 
        private class EvilEvolutionState : SpecialAttackState {
            public override byte BaseDamage => 10;
            public override byte Points => 31;
            public override string Symbol => Symbols.EvilEvolution;
        }

        /// <summary>
        /// Evil Evolution is selectable only for an arena team or when story progress says Slick
        /// should use it.
        /// </summary>
        private bool State_EvilEvolution_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection) {
            return TeamHelpers.IsArena(this.team) || updateContext.GameState.storyProgress.ShouldSlickUseEvilEvolution;
        }

        private void State_EvilEvolution_BeginState(UpdateContext updateContext, StateProvider.State previousState) => this.ResetAnimation(updateContext, Symbols.EvilEvolution);

        /// <summary>
        /// When the animation finishes, energy drops to 0 and Slick becomes fatigued; the return
        /// skips the special attack update for that frame.
        /// </summary>
        private void State_EvilEvolution_Update(UpdateContext updateContext) {
            if (this.currentAnimation.Done) {
                this.energy = 0;
                this.SetState<FatiguedState>(updateContext);
                return;
            }
            State_SpecialAttack_Update(updateContext);
        }

        /// <summary>
        /// Ends through the general attack end state rather than a special-attack-specific one.
        /// </summary>
        private void State_EvilEvolution_EndState(UpdateContext updateContext, StateProvider.State nextState) => State_Attack_EndState(updateContext, nextState);
        #endregion 
        #endregion
    }
}
