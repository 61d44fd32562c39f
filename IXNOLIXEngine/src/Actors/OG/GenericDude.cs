/*
 * Abstract base for Evil-team characters. Instances built from a level Thing get a combat
 * controller from CharacterFactory. GenericDudeSetupMoveTableInternal builds a move table for a
 * subclass type: the standard moves, grapple punch and kick, ground and running punch and kick
 * sequencers, and an airborne jump kick. Every attack state here has a base damage of 2, except
 * the jump kick, which keeps the AirAttackState default. The grapple attacks release the held
 * actor as they begin.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Actors.OG;

namespace IXNOLIX.Engine.Actors.OG
{
    public abstract class GenericDude : Character
    {
        /// <summary>
        /// Sets neither controller nor team; only the Thing constructor below does.
        /// </summary>
        protected GenericDude(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        protected GenericDude(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.controller = CharacterFactory.BuildCombatController(updateContext, this);
            this.team = Team.Evil;
        }

        /// <summary>
        /// T ties the builder to the subclass's own type. The table comes back through both the out
        /// parameter and the return value.
        /// </summary>
        protected static MoveTable GenericDudeSetupMoveTableInternal<T>(out MoveTable moveTable) where T : GenericDude
        {
            MoveTableBuilder<T> mb;

            #region Normal moves.
            mb = new MoveTableBuilder<T>(out moveTable);

            // standard
            Character.MoveTableAddStandardMoves(mb);

            // CONTINUE HOLDING STATES - Do not put these into sequencers!
            mb.Add<GrapplePunchState>(MoveFlags.GrappleBoth, PlayerButton.Punch, 0xFF);
            mb.Add<GrappleKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick, 0xFF);

            // RT ground moves.
            var rt = mb.CreateSequencer(MoveFlags.Grounded, 0xFF);
            // Punch and Kick each get a state in the grounded sequencer; the running sequencer
            // mirrors this with running variants.
            rt.Sequence<PunchState>(PlayerButton.Punch);
            rt.Sequence<KickState>(PlayerButton.Kick);

            // RT running moves.
            var rtRun = mb.CreateSequencer(MoveFlags.Running, 0xFF);
            rtRun.Sequence<RunningPunchState>(PlayerButton.Punch);
            rtRun.Sequence<RunningKickState>(PlayerButton.Kick);

            // RT air moves.
            var rtAir = mb.CreateSequencer(MoveFlags.Airborne, 0xFF);
            // Airborne input has only a kick; no air punch is registered.
            rtAir.Sequence<JumpKickState>(PlayerButton.Kick);

            #endregion

            return moveTable;
        }

        private class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class KickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GrapplePunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class GrappleKickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }


        private class RunningPunchState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class RunningKickState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
            public override byte BaseDamage { get { return 2; } }
        }

        /// <summary>
        /// No BaseDamage override, so its damage comes from AirAttackState.
        /// </summary>
        private class JumpKickState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpKick; } }
        }

        /// <summary>
        /// A grapple attack resets to the Punch or Kick animation, then lets go of HeldActor, so
        /// starting it ends the hold.
        /// </summary>
        private void State_GrapplePunch_BeginState(UpdateContext updateContext, State previousState)
        {
            this.ResetAnimation(updateContext, Symbols.Punch);
            this.ReleaseHoldOn(updateContext, this.HeldActor);
        }

        private void State_GrappleKick_BeginState(UpdateContext updateContext, State previousState)
        {
            this.ResetAnimation(updateContext, Symbols.Kick);
            this.ReleaseHoldOn(updateContext, this.HeldActor);
        }

        private void State_JumpKick_BeginState(UpdateContext updateContext, State previousState)
        {
            // Only resets the JumpKick animation; it holds nothing to release.
            this.ResetAnimation(updateContext, Symbols.JumpKick);
        }
    }
}
