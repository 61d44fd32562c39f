/*
 * Defines a fighter, used as a playable character or a boss, whose attacks are nested state
 * classes. Each state supplies damage, points, an animation symbol and an unlock index, and split
 * attacks link their start, fall and land states by matching symbol strings. SetupMoveTable binds
 * those states to buttons and movement flags in a static table that every instance reads through
 * GetMoveTable. Per-state handlers start grapples, spawn projectiles on animation triggers and
 * give the AI the same projectile offsets for move prediction, while the downed state and the
 * death path add their own character-specific behaviour.
 */
namespace IXNOLIX.Engine.Actors.Heroes
{
    public sealed class Wes : Character, Gangs.ICanBeCloned
    {
        /// <summary>
        /// Shared by all instances. It is only assigned through the out parameter in
        /// SetupMoveTable, so it stays null, and GetMoveTable returns null, until that method has
        /// run.
        /// </summary>
        private static MoveTable moveTable;

        /// <summary>
        /// Counts Kick presses made while downed. Only State_Downed_Update touches it, and it is
        /// reset to zero only when it reaches five, so taps made during one downing carry over into
        /// the next.
        /// </summary>
        private byte kickTaps;

        /// <summary>
        /// Supplies the values that each state's UnlockIndex casts to int; split attacks use the
        /// same member for all of their parts.
        /// </summary>
        public enum Move
        {
            Elbow = -1,
            ElbowLeft = -1,
            Roundhouse = -1,
            HighKick = -1,
            TrickKick = -1,
            JumpingKnee = -1,
            JumpingKick = -1,
            JumpingElbow = -1,
            RunningKick = -1,
            ElbowLunge = -1,
            ElbowDrop = -1,
            GrappleKnee = -1,
            GrappleElbow = -1,
            SpinningKick = -1,
            ElbowBladeA = -1,
            ElbowBladeB = -1,
            ElbowBladeC = -1,
            KneeBladeA = -1,
            KneeBladeB = -1,
            CheetahKick = -1,
            PumaKnee = -1,
            ElephantTusk = -1,
            ElephantStomp = -1,
        }

        #region Basic Attacks
        /// <summary>
        /// Grounded strikes chained by the ground combos in SetupMoveTable; the chain finishers
        /// ElbowLeftState and TrickKickState deal 5 where the openers deal 2.
        /// </summary>
        private class ElbowState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.Elbow; } }
            public override int UnlockIndex { get { return (int)Move.Elbow; } } 
        }

        /// <summary>
        /// Ends the Punch chains, and is also the throw bound to both Punch and Kick under
        /// GrappleBoth.
        /// </summary>
        private class ElbowLeftState : AttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.ElbowLeft; } }
            public override int UnlockIndex { get { return (int)Move.ElbowLeft; } }
        }

        private class RoundhouseState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.Roundhouse; } }
            public override int UnlockIndex { get { return (int)Move.Roundhouse; } } 
        }

        private class HighKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.HighKick; } }
            public override int UnlockIndex { get { return (int)Move.HighKick; } } 
        }

        private class TrickKickState : AttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.TrickKick; } }
            public override int UnlockIndex { get { return (int)Move.TrickKick; } }
        }
        #endregion
        #region Air Attacks
        /// <summary>
        /// Opens the airborne Kick chain that continues into JumpingKickState.
        /// </summary>
        private class JumpingKneeState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpingKnee; } }
            public override int UnlockIndex { get { return (int)Move.JumpingKnee; } }
        }

        private class JumpingKickState : AirAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.JumpingKick; } }
            public override int UnlockIndex { get { return (int)Move.JumpingKick; } }
        }

        private class JumpingElbowState : AirAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.JumpingElbow; } }
            public override int UnlockIndex { get { return (int)Move.JumpingElbow; } }
        }
        #endregion
        #region Running Attacks
        /// <summary>
        /// First of three parts. FallingSymbol matches RunningKickFallState's Symbol, and that
        /// state's LandingSymbol matches RunningKickLandState's Symbol, so renaming one symbol
        /// means changing its partner too. Gravity is off for this opening part.
        /// </summary>
        private class RunningKickState : SplitRunningAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.RunningKick; } }
            public override int UnlockIndex { get { return (int)Move.RunningKick; } }

            public override string FallingSymbol { get { return Symbols.RunningKickFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        /// <summary>
        /// All three parts report Move.RunningKick, so they share one unlock index.
        /// </summary>
        private class RunningKickFallState : SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.RunningKickFall; } }
            public override int UnlockIndex { get { return (int)Move.RunningKick; } }
            public override string LandingSymbol { get { return Symbols.RunningKickLand; } }
        }

        private class RunningKickLandState : SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.RunningKickLand; } }
            public override int UnlockIndex { get { return (int)Move.RunningKick; } }
        }

        /// <summary>
        /// The running Punch attack; unlike the defaults, SlideStop is turned off.
        /// </summary>
        private class ElbowLungeState : RunningAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.ElbowLunge; } }
            public override int UnlockIndex { get { return (int)Move.ElbowLunge; } }
            public override bool SlideStop { get { return false; } }
        }
        #endregion
        #region Grounded Attacks
        /// <summary>
        /// Front-grapple Kick. ReleaseWhenDone is false here and true on GrappleElbowState, whose
        /// trigger handler also releases the victim itself.
        /// </summary>
        private class GrappleKneeState : GrappleAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.GrappleKnee; } }
            public override int UnlockIndex { get { return (int)Move.GrappleKnee; } }
            public override bool ReleaseWhenDone { get { return false; } }
        }

        private class GrappleElbowState : GrappleAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override string Symbol { get { return Symbols.GrappleElbow; } }
            public override int UnlockIndex { get { return (int)Move.GrappleElbow; } }
            public override bool ReleaseWhenDone { get { return true; } }
        }

        /// <summary>
        /// Bound to Punch on the ground together with CouldAttackHitADownedCharacter.
        /// AllowDownedHits and DownedHitsOnly are both true, and unlike the other split starts in
        /// this class it keeps ApplyGravity on.
        /// </summary>
        private class ElbowDropState : SplitAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override int UnlockIndex { get { return (int)Move.ElbowDrop; } }
            public override string Symbol { get { return Symbols.ElbowDrop; } }
            public override string FallingSymbol { get { return Symbols.ElbowDropFall; } }
            public override bool ApplyGravity { get { return true; } }
            public override bool AllowDownedHits { get { return true; } }
            public override bool DownedHitsOnly { get { return true; } }
        }

        /// <summary>
        /// Links to the land part through LandingSymbol; keeps the ElbowDrop unlock index like its
        /// start state.
        /// </summary>
        private class ElbowDropStateFallState : SplitFallAttackState
        {
            public override string Symbol { get { return Symbols.ElbowDropFall; } }
            public override int UnlockIndex { get { return (int)Move.ElbowDrop; } }
            public override string LandingSymbol { get { return Symbols.ElbowDropLand; } }
        }

        private class ElbowDropStateLandState : SplitLandAttackState
        {
            public override string Symbol { get { return Symbols.ElbowDropLand; } }
            public override int UnlockIndex { get { return (int)Move.ElbowDrop; } }
        }

        /// <summary>
        /// Not bound in the move table; State_Downed_Update enters it after the fifth kick tap.
        /// </summary>
        private class SpinningKickState : AttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override string Symbol { get { return Symbols.SpinningKick; } }
            public override int UnlockIndex { get { return (int)Move.SpinningKick; } }
        }
        #endregion
        #region Special Attacks / Throws
        /// <summary>
        /// Special attacks that sit inside ground combo chains, with a Points value that each
        /// concrete state must supply.
        /// </summary>
        public abstract class SpecialComboAttackState : AttackState, IAmASpecialAttack
        {
            public abstract byte Points { get; }
        }

        /// <summary>
        /// Adds a FallingSymbol so a combo special can hand off to a separate fall state.
        /// </summary>
        public abstract class SplitSpecialComboAttackState : SpecialComboAttackState, IAmASplitAttackStart
        {
            public abstract string FallingSymbol { get; }
        }

        /// <summary>
        /// First step of the Special, Special, Special chain. Across the three steps, points rise
        /// 7, 15, 31 and damage 2, 5, 10. Of the three, only this step overrides CanCancel.
        /// </summary>
        private class ElbowBladeAState : SpecialComboAttackState
        {
            public override byte BaseDamage { get { return 2; } }
            public override byte Points { get { return 7; } }
            public override string Symbol { get { return Symbols.ElbowBladeA; } }
            public override int UnlockIndex { get { return (int)Move.ElbowBladeA; } }
            public override bool CanCancel { get { return true; } }
        }

        private class ElbowBladeBState : SpecialComboAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.ElbowBladeB; } }
            public override int UnlockIndex { get { return (int)Move.ElbowBladeB; } }
        }

        private class ElbowBladeCState : SpecialComboAttackState
        {
            public override byte BaseDamage { get { return 10; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.ElbowBladeC; } }
            public override int UnlockIndex { get { return (int)Move.ElbowBladeC; } }
        }

        /// <summary>
        /// Up plus Special on the ground; gravity is off for the start part and the fall part named
        /// by FallingSymbol takes over.
        /// </summary>
        private class KneeBladeAState : SplitSpecialComboAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.KneeBladeA; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeA; } }
            public override bool CanCancel { get { return true; } }
            public override string FallingSymbol { get { return Symbols.KneeBladeAFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class KneeBladeAFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.KneeBladeAFall; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeA; } }
            public override string LandingSymbol { get { return Symbols.KneeBladeALand; } }
        }

        private class KneeBladeALandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.KneeBladeALand; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeA; } }
        }

        /// <summary>
        /// Follow-up to KneeBladeAState in the same chain, added after the Airborne flag.
        /// </summary>
        private class KneeBladeBState : SplitSpecialComboAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.KneeBladeB; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeB; } }
            public override bool CanCancel { get { return true; } }
            public override string FallingSymbol { get { return Symbols.KneeBladeBFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class KneeBladeBFallState: SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.KneeBladeBFall; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeB; } }
            public override string LandingSymbol { get { return Symbols.KneeBladeBLand; } }
        }

        private class KneeBladeBLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.KneeBladeBLand; } }
            public override int UnlockIndex { get { return (int)Move.KneeBladeB; } }
        }

        /// <summary>
        /// Special while airborne. Gravity is off for the start part and PumaKneeFallState turns it
        /// back on; no other fall state here overrides ApplyGravity.
        /// </summary>
        private class PumaKneeState : SplitSpecialComboAttackState
        {
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
            public override string Symbol { get { return Symbols.PumaKnee; } }
            public override int UnlockIndex { get { return (int)Move.PumaKnee; } }
            public override bool CanCancel { get { return true; } }
            public override string FallingSymbol { get { return Symbols.PumaKneeFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class PumaKneeFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.PumaKneeFall; } }
            public override int UnlockIndex { get { return (int)Move.PumaKnee; } }
            public override string LandingSymbol { get { return Symbols.PumaKneeLand; } }
            public override bool ApplyGravity { get { return true; } }
        }

        private class PumaKneeLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.PumaKneeLand; } }
            public override int UnlockIndex { get { return (int)Move.PumaKnee; } }
        }

        /// <summary>
        /// Down plus Special in the air. It derives from SplitSpecialAttackState rather than the
        /// combo variants and is bound as a single airborne step.
        /// </summary>
        private class CheetahKickState : SplitSpecialAttackState
        {
            public override byte Points { get { return 15; } }
            public override byte BaseDamage { get { return 5; } }
            public override bool CanCancel { get { return true; } }
            public override int UnlockIndex { get { return (int)Move.CheetahKick; } }
            public override string Symbol { get { return Symbols.CheetahKick; } }
            public override string FallingSymbol { get { return Symbols.CheetahKickFall; } }
            public override bool ApplyGravity { get { return false; } }
        }

        private class CheetahKickFallState : SplitSpecialAttackFallState
        {
            public override string Symbol { get { return Symbols.CheetahKickFall; } }
            public override int UnlockIndex { get { return (int)Move.CheetahKick; } }
            public override string LandingSymbol { get { return Symbols.CheetahKickLand; } }
        }

        private class CheetahKickLandState : SplitSpecialAttackLandState
        {
            public override string Symbol { get { return Symbols.CheetahKickLand; } }
            public override int UnlockIndex { get { return (int)Move.CheetahKick; } }
        }

        /// <summary>
        /// Declares no members of its own; its handlers play the ElephantTusk animation and spawn a
        /// FakeElephantTusk projectile.
        /// </summary>
        public class FakeElephantTuskState : State
        {
        }

        /// <summary>
        /// Down plus Special on the ground. The projectile spawned in
        /// State_ElephantTusk_AnimationTriggers is given this state object through GetState.
        /// </summary>
        public class ElephantTuskState : SpecialAttackState, IAmAPinnedAttack
        {
            public override byte BaseDamage { get { return 10; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.ElephantTusk; } }
            public override int UnlockIndex { get { return (int)Move.ElephantTusk; } }
            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Right plus Special on the ground; it spawns its projectile the same way as
        /// ElephantTuskState.
        /// </summary>
        public class ElephantStompState : SpecialAttackState, IAmAPinnedAttack
        {
            public override byte BaseDamage { get { return 10; } }
            public override byte Points { get { return 31; } }
            public override string Symbol { get { return Symbols.ElephantStomp; } }
            public override int UnlockIndex { get { return (int)Move.ElephantStomp; } }
            public override bool CanCancel { get { return true; } }
        }
        #endregion
        public override CharacterType Type { get { return CharacterType.Wes; } }
        public override bool CanDoubleJump { get { return true; } }

        /// <summary>
        /// Takes only an animation set; the Thing constructor below also puts the character into
        /// IdleState.
        /// </summary>
        public Wes(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
        public Wes(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext){ SetState<IdleState>(updateContext, false); }

        /// <summary>
        /// Builds a boss from the wes definition. Create below uses the same definition, with
        /// canonical naming and a controller type.
        /// </summary>
        public static Wes CreateBoss(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            return CharacterFactory.Boss<Wes>(updateContext, position, team, 
                new[] {updateContext.GameState.definitions.wes});
        }
        public static Wes Create(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            return CharacterFactory.Character<Wes>(updateContext, position, NamingType.Canonical, controllerType, team,
                new[] {updateContext.GameState.definitions.wes});
        }
        /// <summary>
        /// Uses the wesClone definition and no naming. The clone mark is set through the explicit
        /// interface property after the factory returns.
        /// </summary>
        public static Wes CreateClone(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            Wes wes = CharacterFactory.Character<Wes>(updateContext, position, NamingType.None, controllerType, team,
                new[] {updateContext.GameState.definitions.wesClone});
            ((Gangs.ICanBeCloned)wes).IsClone = true;
            return wes;
        }

        /// <summary>
        /// Explicit implementation, so callers must cast to Gangs.ICanBeCloned to read or set it.
        /// </summary>
        bool Gangs.ICanBeCloned.IsClone { get; set; }

        /// <summary>
        /// Allows a taunt in every context.
        /// </summary>
        public override bool CanTaunt(UpdateContext updateContext)
        {
            return true;
        }

        public override MoveTable GetMoveTable() { return moveTable; }

        /// <summary>
        /// Builds the shared table. The builder constructor assigns moveTable through its out
        /// parameter, and each Add or Sequence call binds a state to movement flags and a button or
        /// button combination. Returns the same table it stored.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Wes> builder = new MoveTableBuilder<Wes>(out moveTable);
            
            // The standard moves are registered before the Wes-specific entries below.
            MoveTableAddStandardMoves(builder);

            #region Throws
            // On a front grapple, Kick and Punch give different throws, while GrappleBoth maps
            // both buttons to ElbowLeftState.
            const MoveFlags frontFlags = MoveFlags.GrappleFront;
            const MoveFlags bothFlags = MoveFlags.GrappleBoth;
            builder.Add<GrappleKneeState>(frontFlags, PlayerButton.Kick);
            builder.Add<GrappleElbowState>(frontFlags, PlayerButton.Punch);
            builder.Add<ElbowLeftState>(bothFlags, PlayerButton.Punch);
            builder.Add<ElbowLeftState>(bothFlags, PlayerButton.Kick);
            #endregion
            #region Ground Combos
            // All ground chains start from this one sequencer, so shared openings such as Punch,
            // Punch are written out again in each chain that uses them.
            MoveSequencer<Wes> ground = builder.CreateSequencer(MoveFlags.Grounded, 255);
            // Punch Punch Punch
            ground.Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<ElbowLeftState>(PlayerButton.Punch);
            // Kick Kick Kick
            ground.Sequence<RoundhouseState>(PlayerButton.Kick)
                    .Sequence<HighKickState>(PlayerButton.Kick)
                    .Sequence<TrickKickState>(PlayerButton.Kick);
            // Punch Punch Kick Kick Punch
            ground.Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<RoundhouseState>(PlayerButton.Kick)
                    .Sequence<HighKickState>(PlayerButton.Kick)
                    .Sequence<ElbowLeftState>(PlayerButton.Punch);
            // Kick Kick Punch Punch Kick Kick
            ground.Sequence<RoundhouseState>(PlayerButton.Kick)
                    .Sequence<HighKickState>(PlayerButton.Kick)
                    .Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<ElbowState>(PlayerButton.Punch)
                    .Sequence<HighKickState>(PlayerButton.Kick)
                    .Sequence<TrickKickState>(PlayerButton.Kick);
            #endregion
            #region Special Combos
            // Special, Special, Special runs ElbowBladeA, then B, then C.
            ground.Sequence<ElbowBladeAState>(PlayerButton.Special)
                    .Sequence<ElbowBladeBState>(PlayerButton.Special)
                    .Sequence<ElbowBladeCState>(PlayerButton.Special);
            // AddFlags puts Airborne on the chain before KneeBladeBState is added, so the second
            // Up plus Special step also carries the airborne flag.
            ground.Sequence<KneeBladeAState>(Combine(PlayerButton.Up, PlayerButton.Special))
                    .AddFlags(MoveFlags.Airborne)
                    .Sequence<KneeBladeBState>(Combine(PlayerButton.Up, PlayerButton.Special));
            #endregion
            #region Special Moves
            // The two ground projectile moves differ only by direction: Right gives the stomp and
            // Down gives the tusk.
            builder.Add<ElephantStompState>(MoveFlags.Grounded, Combine(PlayerButton.Right, PlayerButton.Special));
            builder.Add<ElephantTuskState>(MoveFlags.Grounded, Combine(PlayerButton.Down, PlayerButton.Special));
            // Uses the same Punch button as the ground combos; the extra flag ties this entry to a
            // downed target.
            builder.Add<ElbowDropState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Punch);
            #endregion
            #region Running Moves
            // Each running move is a single step: Punch lunges and Kick starts the split running
            // kick.
            MoveSequencer<Wes> run = builder.CreateSequencer(MoveFlags.Running, 255);
            run.Sequence<ElbowLungeState>(PlayerButton.Punch);
            run.Sequence<RunningKickState>(PlayerButton.Kick);
            #endregion
            #region Airborne Moves
            // Down plus Special is registered here, ahead of the plain Special that starts
            // PumaKnee.
            MoveSequencer<Wes> airborne = builder.CreateSequencer(MoveFlags.Airborne, 255);
            airborne.Sequence<CheetahKickState>(Combine(PlayerButton.Down, PlayerButton.Special));
            // Kick, Kick in the air goes from the jumping knee into the jumping kick.
            airborne.Sequence<JumpingKneeState>(PlayerButton.Kick)
                    .Sequence<JumpingKickState>(PlayerButton.Kick);
            airborne.Sequence<JumpingElbowState>(PlayerButton.Punch);
            airborne.Sequence<PumaKneeState>(PlayerButton.Special);
            #endregion

            return moveTable;
        }

        /// <summary>
        /// Starts the hold with the victim in GrappleKneeVictimState, tagged with the GrappleKnee
        /// symbol.
        /// </summary>
        private void State_GrappleKnee_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<GrappleKneeVictimState>(updateContext, new Pixel3D.TagSet(new[] { Symbols.GrappleKnee }));
        }

        /// <summary>
        /// Starts the hold with the victim only in GrabbedState; the blow itself comes later from
        /// the Attack trigger.
        /// </summary>
        private void State_GrappleElbow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ExecuteGrapple<GrabbedState>(updateContext, new Pixel3D.TagSet(new[] { Symbols.GrappleElbow }));
        }

        /// <summary>
        /// On the Attack trigger, the damage tick runs first, then the held character is put into
        /// FaceSmashedState and released. Nothing happens if the held actor isn't a Character.
        /// </summary>
        private void State_GrappleElbow_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            if(triggers.Contains(Symbols.Attack))
            {
                Character heldCharacter = HeldActor as Character;
                if(heldCharacter != null)
                {
                    GrappleAttackTick(updateContext, (GrappleElbowState)CurrentState, heldCharacter);
                    heldCharacter.SetState<FaceSmashedState>(updateContext, false);
                    ReleaseHoldOn(updateContext, heldCharacter);
                }
            }
        }

        /// <summary>
        /// Runs before the base downed logic, which still runs on the same update even when the
        /// spinning kick has just been entered. Example: Kick presses on five separate updates take
        /// kickTaps through 1 to 5, and on the fifth the state changes and the count goes back to
        /// zero.
        /// </summary>
        protected override void State_Downed_Update(UpdateContext updateContext)
        {
            if(IsMoveUnlocked(-1))
            {
                // Adds at most one per update and is checked right after, so the count reaches
                // exactly 5 rather than skipping past it.
                if(updateContext.input.WentDown(PlayerButton.Kick)) kickTaps++;
                if(kickTaps == 5)
                {
                    SetState<SpinningKickState>(updateContext, false);
                    kickTaps = 0;
                }
            }
            base.State_Downed_Update(updateContext);
        }

        /// <summary>
        /// The combo special states forward to the shared special attack handlers, so they begin
        /// and update like ordinary special attacks.
        /// </summary>
        private void State_SpecialComboAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            State_SpecialAttack_BeginState(updateContext, previousState);
        }

        private void State_SpecialComboAttack_Update(UpdateContext updateContext)
        {
            State_SpecialAttack_Update(updateContext);
        }

        /// <summary>
        /// Split combo specials likewise reuse the split special update and end handlers.
        /// </summary>
        private void State_SplitSpecialComboAttack_Update(UpdateContext updateContext)
        {
            State_SplitSpecialAttack_Update(updateContext);
        }

        private void State_SplitSpecialComboAttack_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
            State_SplitSpecialAttack_EndState(updateContext, nextState);
        }

        /// <summary>
        /// Clears didWalk and plays the real ElephantTusk animation, so the fake looks the same as
        /// the real tusk.
        /// </summary>
        private void State_FakeElephantTusk_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            didWalk = false;
            ResetAnimation(updateContext, Symbols.ElephantTusk);
        }

        private void State_FakeElephantTusk_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            if(triggers.Contains(Symbols.ThrowRelease))
            {
                // Spawned at offset 35, -1 from this character, the same offset as the real tusk.
                updateContext.Spawn(new Projectiles.FakeElephantTusk(updateContext, this, GetState<FakeElephantTuskState>(), 35, -1));
            }
        }

        private void State_FakeElephantTusk_Update(UpdateContext updateContext)
        {
            // Returns to a general or jump state once the animation has finished.
            if(currentAnimation.Done) ReplaceWithGeneralStateOrJump(updateContext);
        }

        /// <summary>
        /// Clears didWalk before restarting the tusk animation from its symbol.
        /// </summary>
        private void State_ElephantTusk_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            didWalk = false;
            ResetAnimation(updateContext, Symbols.ElephantTusk);
        }

        private void State_ElephantTusk_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            if(triggers.Contains(Symbols.ThrowRelease))
            {
                // The projectile is built with this character and its ElephantTuskState at offset
                // 35, -1.
                updateContext.Spawn(new Projectiles.ElephantTusk(updateContext, this, GetState<ElephantTuskState>(), 35, -1));
            }
        }

        /// <summary>
        /// Lets the AI predict where the tusk will be dangerous. On a frame whose triggers contain
        /// ThrowRelease, it projects the elephantTusk effect animation from the start offset by 35,
        /// -1, 0, which matches the spawn offset in the trigger handler, so change both together.
        /// Triggers may be null here.
        /// </summary>
        unsafe private void State_ElephantTusk_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, System.Collections.Generic.List<string> triggers, Definitions definitions, byte* dangerBuffer, Engine.AI.AimSetup* aim)
        {
            if(triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                MovePrediction.GetPredictionForEffectAnimation(definitions.elephantTusk.DefaultAnimation, start.Offset(35, -1, 0), dangerBuffer, aim);
            }
        }

        /// <summary>
        /// Same setup as the tusk, with the ElephantStomp animation.
        /// </summary>
        private void State_ElephantStomp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            didWalk = false;
            ResetAnimation(updateContext, Symbols.ElephantStomp);
        }

        private void State_ElephantStomp_AnimationTriggers(System.Collections.Generic.List<string> triggers, UpdateContext updateContext)
        {
            if(triggers.Contains(Symbols.ThrowRelease))
            {
                // Spawned at the same 35, -1 offset used by the prediction below.
                updateContext.Spawn(new Projectiles.ElephantStomp(updateContext, this, GetState<ElephantStompState>(), 35, -1));
            }
        }

        unsafe private void State_ElephantStomp_MovePrediction(PredictionStart start, int groundY, Pixel3D.Animations.Animation animation, int frameNumber, System.Collections.Generic.List<string> triggers, Definitions definitions, byte* dangerBuffer, Engine.AI.AimSetup* aim)
        {
            if(triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                // Projects the elephantStomp effect from the same 35, -1 offset used when the
                // stomp projectile is spawned.
                MovePrediction.GetPredictionForEffectAnimation(definitions.elephantStomp.DefaultAnimation, start.Offset(35, -1, 0), dangerBuffer, aim);
            }
        }

        /// <summary>
        /// On a HarrierLevel, the base death handling is replaced by a money payout and a story
        /// flag; every other level uses the base path.
        /// </summary>
        protected override void AfterDeath(UpdateContext updateContext)
        {
            if(updateContext.GameState.currentLevelBehaviour is Engine.LevelBehaviours.Levels.HarrierLevel)
            {
                // Checked before wesDefeated is set below, so the blinking for 1800 happens only
                // the first time he is defeated.
                if(!updateContext.GameState.storyProgress.wesDefeated) StartBlinking(1800);
                // The payout size comes from GetMoneyReward and spreads out from the current
                // position.
                Actors.Money.SpawnMoneyExplosion(GetMoneyReward(updateContext), updateContext, position, Engine.Story.WantedFor.NotWanted, false);
                allDead = false;
                // Set last, after the blink check has read the old value.
                updateContext.GameState.storyProgress.wesDefeated = true;
            }
            else
            {
                base.AfterDeath(updateContext);
            }
        }
    }
}
