/*
 * Defines a boss character whose attacks, besides melee moves, summon crocs in fixed formations or
 * hand itself a football. A static move table maps grounded, running, airborne and grapple button
 * input to the nested state classes. The private State_<name>_<hook> methods supply the begin,
 * update, trigger, condition and prediction behaviour for those states. The command states differ
 * only in their formation and in whether the summoned crocs tackle, which is read from the
 * IAmATackle marker on the current state. Each croc-spawning trigger handler has a matching
 * prediction handler that marks the same attack in the AI danger buffer. The move table lives in a
 * static field that only SetupMoveTable assigns, so SetupMoveTable must run before GetMoveTable
 * returns anything but null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using Symbols = IXNOLIX.Engine.Symbols;

namespace IXNOLIX.Engine.Actors.Bosses
{
    public sealed partial class Coach :Character
    {
        public override CharacterType Type
        {
            get { return CharacterType.Coach; }
        }

        public Coach(AnimationSet animationSet) : 
            base(animationSet)
        {
        }
		
        public Coach(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        /// <summary>
        /// Builds the boss through CharacterFactory at the given position and team, using the coach
        /// entry from the game state's definitions.
        /// </summary>
        public static Coach CreateBoss(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            return CharacterFactory.Boss<Coach>(updateContext, position, team, updateContext.GameState.definitions.coach);
        }

        /// <summary>
        /// Ninety, the same value that SetupMoveTable passes to AddChargeMove for Haterade.
        /// </summary>
        protected override int ChargePunchTime
        {
            get
            {
                return 90;
            }
        }

        /// <summary>
        /// Flash ticks reuse the punch flash behaviour.
        /// </summary>
        protected override void FlashTick(UpdateContext updateContext)
        {
            FlashTickPunch(updateContext);
        }

        private class ClipboardSlapState : AttackState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.ClipboardSlap; }
            }
        }

        private class ThrustKickState : AttackState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.ThrustKick; }
            }
        }

        private class JumpKickState : AirAttackState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.JumpKick; }
            }
        }

        private class RunningClipboardSlapState : RunningAttackState
        {
            public override string Symbol
            {
                get { return Symbols.RunningClipboardSlap; }
            }

            public override bool SlideStop { get { return true; } }
        }

        /// <summary>
        /// Shared base for the six summoning commands. Each gets 2 base damage and 7 points; a
        /// subclass sets only its animation symbol and, through IAmATackle, whether its crocs
        /// tackle.
        /// </summary>
        public abstract class CommandState : SpecialAttackState
        {
            public override byte BaseDamage
            {
                get { return 2; }
            }

            public override byte Points
            {
                get { return 7; }
            }
        }

        /// <summary>
        /// Groups the two commands whose ThrowRelease trigger places four crocs in a narrow column
        /// across depth; the State_Blitz_* handlers serve both of them.
        /// </summary>
        private abstract class BlitzState : CommandState
        {
        }

        /// <summary>
        /// Implementing IAmATackle is what makes the Blitz handlers pass tackle as true and what
        /// makes the command begin handler play YellingUp.
        /// </summary>
        private class TackleBlitzState : BlitzState, IAmATackle
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.YellingUp; }
            }
        }

        private class ChargeBlitzState : BlitzState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.Yelling; }
            }
        }

        /// <summary>
        /// Groups the two commands whose ThrowRelease trigger places five crocs in a wide column
        /// across depth; the State_Spread_* handlers serve both of them.
        /// </summary>
        private abstract class SpreadState : CommandState
        {
        }

        private class ChargeSpreadState : SpreadState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.Yelling; }
            }
        }

        private class TackleSpreadState : SpreadState, IAmATackle
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.YellingUp; }
            }
        }

        private class TackleStraightState : CommandState, IAmATackle
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.YellingUp; }
            }
        }

        private class ChargeStraightState : CommandState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.Yelling; }
            }
        }

        /// <summary>
        /// Heavier than the commands, at 10 base damage and 31 points. It can be reached only as
        /// the charged punch registered in SetupMoveTable.
        /// </summary>
        private class HateradeState : SpecialAttackState
        {
            public override byte Points
            {
                get { return 31; }
            }

            public override byte BaseDamage
            {
                get { return 10; }
            }

            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.Haterade; }
            }

            public override bool CanCancel { get { return true; } }
        }

        /// <summary>
        /// Borrows the ClipboardSlap symbol and overrides no damage; its begin handler leaves the
        /// state in the same call that equips the football.
        /// </summary>
        private class SpawnFootballState : SpecialAttackState
        {
            public override string Symbol
            {
                get { return IXNOLIX.Engine.Symbols.ClipboardSlap; }
            }

            public override byte Points
            {
                get { return 7; }
            }
        }

        /// <summary>
        /// Shared by all Coach instances and written only through the out parameter in
        /// SetupMoveTable.
        /// </summary>
        private static MoveTable moveTable;

        /// <summary>
        /// Returns the static table as it stands, which is null until SetupMoveTable has run.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            {
                return moveTable;
            }
        }

        private static MoveTable SetupMoveTable()
        {
            // The builder's constructor assigns moveTable through the out parameter, so the field
            // already refers to the table being filled, and that same reference is returned at the
            // end.
            MoveTableBuilder<Coach> builder = new MoveTableBuilder<Coach>(out moveTable);

            MoveTableAddStandardMoves(builder);

            // Either button while grappling gives a thrust kick.
            builder.Add<ThrustKickState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            builder.Add<ThrustKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);

            {
                // Ground input works as a small grammar. Special alone yells a blitz, adding Down
                // makes it a spread and adding Right makes it a straight line. Adding Kick to any
                // of these makes the crocs tackle. Punch together with Kick summons the football
                // instead.
                MoveSequencer<Coach> groundSequencer = builder.CreateSequencer(MoveFlags.Grounded);

                groundSequencer.Sequence<ClipboardSlapState>(PlayerButton.Punch);
                groundSequencer.Sequence<ThrustKickState>(PlayerButton.Kick);
                groundSequencer.Sequence<ChargeBlitzState>(PlayerButton.Special);
                groundSequencer.Sequence<TackleBlitzState>(Combine(PlayerButton.Kick, PlayerButton.Special));
                groundSequencer.Sequence<TackleSpreadState>(Combine(PlayerButton.Kick, PlayerButton.Down, PlayerButton.Special));
                groundSequencer.Sequence<TackleStraightState>(Combine(PlayerButton.Kick, PlayerButton.Right, PlayerButton.Special));
                groundSequencer.Sequence<ChargeSpreadState>(Combine(PlayerButton.Down, PlayerButton.Special));
                groundSequencer.Sequence<ChargeStraightState>(Combine(PlayerButton.Right, PlayerButton.Special));
                groundSequencer.Sequence<SpawnFootballState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
            }

            {
                MoveSequencer<Coach> runSequencer = builder.CreateSequencer(MoveFlags.Running);

                // Punch and Kick both give the same slap while running, just as both give the jump
                // kick in the air below.
                runSequencer.Sequence<RunningClipboardSlapState>(PlayerButton.Punch);
                runSequencer.Sequence<RunningClipboardSlapState>(PlayerButton.Kick);
            }

            {
                MoveSequencer<Coach> airSequencer = builder.CreateSequencer(MoveFlags.Airborne);

                airSequencer.Sequence<JumpKickState>(PlayerButton.Punch);
                airSequencer.Sequence<JumpKickState>(PlayerButton.Kick);
            }

            // Holding Punch on the ground with a charge time of 90 triggers Haterade, the only
            // charge move added here.
            builder.AddChargeMove<HateradeState>(MoveFlags.Grounded, PlayerButton.Punch, 90);

            return moveTable;
        }

        private void State_ClipboardSlap_BeginState(UpdateContext updateContext, State previousState)
        {
            this.ResetAnimation(updateContext, Symbols.ClipboardSlap);
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, State previousState)
        {
            this.ResetAnimation(updateContext, Symbols.JumpKick);
        }

        /// <summary>
        /// The common attack update runs before the fall check, so the slap's frame logic is
        /// applied even on a tick where the state may then be replaced by a fall.
        /// </summary>
        private void State_RunningClipboardSlap_Update(UpdateContext updateContext)
        {
            this.State_Attack_Update(updateContext);
            this.TryReplaceWithFall(updateContext);
        }

        /// <summary>
        /// Snaps the requested point to the ground height at its X and Z before spawning. Delay and
        /// tackle are passed to the Croc constructor, together with this actor, its current state
        /// and its facing.
        /// </summary>
        private void TrySpawnCroc(UpdateContext updateContext, Pixel3D.Position p,
            byte delay, bool tackle)
        {
            // The height lookup is given 10000 twice, and the result is compared against that same
            // value. When the lookup returns 10000, nothing is spawned, so a point where no height
            // is found yields no croc.
            p.Y = updateContext.physics.GetGroundHeightAt(p.X, p.Z, 10000, 10000);
            if (p.Y != 10000)
                updateContext.Spawn(new Croc(updateContext, this, this.CurrentState, p,
                    this.facingLeft, delay, tackle));
        }

        private void State_Command_BeginState(UpdateContext updateContext, State previousState)
        {
            // Mirrors the Symbol properties of the command classes: tackle variants play YellingUp
            // and the others play Yelling.
            this.ResetAnimation(updateContext, this.CurrentState is IAmATackle ?
                Symbols.YellingUp : Symbols.Yelling);
        }

        /// <summary>
        /// A command does nothing per tick except wait for its animation to finish, which ends the
        /// state; the crocs come from the trigger handlers.
        /// </summary>
        private void State_Command_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
                this.ReplaceWithGeneralStateOrJump(updateContext);
        }

        /// <summary>
        /// On the animation's ThrowRelease trigger, places four crocs at 40 times DirectionX on X
        /// and at depths +22, +7, -7 and -22 from the boss. They sit 15 apart and span 44 in all,
        /// each with no delay.
        /// </summary>
        private void State_Blitz_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                bool tackle = this.CurrentState is IAmATackle;
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z + 22), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z + 7), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z - 7), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z - 22), 0, tackle);
            }
        }

        /// <summary>
        /// When the frame's triggers include ThrowRelease, marks one grounded croc at offset 40 in
        /// the danger buffer. A null triggers list is skipped by the check.
        /// </summary>
        private unsafe void State_Blitz_MovePrediction(PredictionStart start, int groundY, Animation animation,
            int frameNumber, List<string> triggers, Definitions definitions,
            byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                bool tackle = this.CurrentState is IAmATackle;
                Croc.Predict(definitions, start.Grounded(groundY).Offset(40, 0, 0),
                    dangerBuffer, aim, groundY, tackle, null, 0, 0);
            }
        }

        /// <summary>
        /// Places five crocs at depth offsets +64, +32, 0, -32 and -64, which are 32 apart and
        /// cover 128 in depth. All are at 40 times DirectionX from the boss and have no delay.
        /// </summary>
        private void State_Spread_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                bool tackle = this.CurrentState is IAmATackle;
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z + 64), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z + 32), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z - 32), 0, tackle);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z - 64), 0, tackle);
            }
        }

        private unsafe void State_Spread_MovePrediction(PredictionStart start, int groundY, Animation animation,
            int frameNumber, List<string> triggers, Definitions definitions,
            byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
            {
                bool tackle = this.CurrentState is IAmATackle;
                Croc.Predict(definitions, start.Grounded(groundY).Offset(40, 0, 0),
                    dangerBuffer, aim, groundY, tackle, null, 0, 0);
            }
        }

        /// <summary>
        /// Lays four tackling crocs in a line along X at 40, 90, 140 and 190 times DirectionX, 50
        /// apart. The delays passed to the Croc are 0, 30, 60 and 90, rising by 30 for each step of
        /// 50.
        /// </summary>
        private void State_TackleStraight_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z), 0, true);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 90,
                    this.position.Y, this.position.Z), 30, true);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 140,
                    this.position.Y, this.position.Z), 60, true);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 190,
                    this.position.Y, this.position.Z), 90, true);
            }
        }

        /// <summary>
        /// Records one tackle prediction for each of the four crocs that the straight tackle
        /// spawns; nothing is recorded when triggers is null.
        /// </summary>
        private unsafe void State_TackleStraight_MovePrediction(PredictionStart start, int groundY,
            Animation animation, int frameNumber, List<string> triggers, Definitions definitions,
            byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null)
            {
                if (triggers.Contains(Symbols.ThrowRelease))
                {
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(40, 0, 0),
                        dangerBuffer, aim, groundY, true, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(90, 0, 30),
                        dangerBuffer, aim, groundY, true, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(140, 0, 60),
                        dangerBuffer, aim, groundY, true, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(190, 0, 90),
                        dangerBuffer, aim, groundY, true, null, 0, 0);
                }
            }
        }

        /// <summary>
        /// The non-tackle straight line is shorter and denser than the tackle line. It has four
        /// crocs at 40, 65, 90 and 115 times DirectionX, 25 apart, all at the boss's depth and with
        /// no delay.
        /// </summary>
        private void State_ChargeStraight_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 40,
                    this.position.Y, this.position.Z), 0, false);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 65,
                    this.position.Y, this.position.Z), 0, false);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 90,
                    this.position.Y, this.position.Z), 0, false);
                this.TrySpawnCroc(updateContext, new Pixel3D.Position(this.position.X + DirectionX * 115,
                    this.position.Y, this.position.Z), 0, false);
            }
        }

        /// <summary>
        /// Predicts non-tackle crocs at X offsets 40, 65, 90 and 115, matching the spawn distances
        /// in the trigger handler above.
        /// </summary>
        private unsafe void State_ChargeStraight_MovePrediction(PredictionStart start, int groundY,
            Animation animation, int frameNumber, List<string> triggers, Definitions definitions,
            byte* dangerBuffer, AimSetup* aim)
        {
            if (triggers != null)
            {
                if (triggers.Contains(Symbols.ThrowRelease))
                {
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(40, 0, 0),
                        dangerBuffer, aim, groundY, false, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(65, 0, 0),
                        dangerBuffer, aim, groundY, false, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(90, 0, 0),
                        dangerBuffer, aim, groundY, false, null, 0, 0);
                    Croc.Predict(definitions, start.Grounded(groundY).Offset(115, 0, 0),
                        dangerBuffer, aim, groundY, false, null, 0, 0);
                }
            }
        }

        private void State_Haterade_BeginState(UpdateContext updateContext, State previousState)
        {
            this.ResetAnimation(updateContext, IXNOLIX.Engine.Symbols.Haterade);
        }

        /// <summary>
        /// lastPunchButtonTime is cleared on every tick of this state, before the done check, so it
        /// stays -1 for the whole move, including the tick that leaves it.
        /// </summary>
        private void State_Haterade_Update(UpdateContext updateContext)
        {
            this.lastPunchButtonTime = -1;
            if (this.currentAnimation.Done)
            {
                this.ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }

            // Until the animation is done, hit detection is fed the current frame's triggers on
            // each tick.
            this.TryHitSomething(updateContext, this.CurrentFrame.triggers, false, false, null, false, false);
        }

        /// <summary>
        /// Allows the move only while nothing is held and the game has fewer than 200 actors; at
        /// 200 actors, for example, the football cannot be summoned.
        /// </summary>
        private bool State_SpawnFootball_MoveCondition(State state, UpdateContext updateContext,
            bool moveSelection)
        {
            return this.HeldActor == null && updateContext.GameState.actors.Count < 200;
        }

        /// <summary>
        /// No ResetAnimation is called here. The state is left in the same call that equips the
        /// football.
        /// </summary>
        private void State_SpawnFootball_BeginState(UpdateContext updateContext, State previousState)
        {
            this.EquipWeapon(updateContext, WeaponType.Football, true);
            this.ReplaceWithGeneralStateOrJump(updateContext);
        }

        private unsafe void State_SpawnFootball_MovePrediction(PredictionStart start,
            int groundY, Animation animation, int frameNumber, List<string> triggers,
            Definitions definitions, byte* dangerBuffer, AimSetup* aim)
        {
            // Adds SimulatePickUp to the aim flags rather than marking the danger buffer; this is
            // the only handler here that sets aim flags directly.
            aim->aim.flags |= AimFlags.SimulatePickUp;
        }
    }
}
