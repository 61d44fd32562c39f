/*
 * Defines the shared fighter behaviour of the twin characters Randy and Andy: their attack states,
 * one static move table, and boss defeat handling. When a boss twin is beaten, CueDefeatedDialogue
 * waits until no Twin in the game state has health left. It then finds or creates the partner and
 * queues three hurt lines, and it sets both story flags so the lines are queued only once. While
 * that dialogue plays, State_DefeatedCleanup_Update keeps the boss falling to the ground. It kills
 * the boss only after FinishedOurDialogue reports that both twins are done speaking.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs;

namespace IXNOLIX.Engine.Actors.OG
{
    public abstract class Twin : Character
    {
        #region Fields

        protected Twin(AnimationSet animationSet) : base(animationSet) { }
        protected Twin(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// Shared by every Twin. It is filled through the builder's out parameter in SetupMoveTable
        /// and returned by GetMoveTable.
        /// </summary>
        private static MoveTable moveTable;

        #endregion

        #region Moves

        /// <summary>
        /// Each nested state supplies the animation symbol and base damage for one move. Only
        /// SpinKickState also overrides Points, with 15.
        /// </summary>
        private class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        /// <summary>
        /// Reuses the Punch symbol, so a grapple punch plays the same animation as a standing
        /// punch.
        /// </summary>
        private class GrapplePunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
            public override byte BaseDamage { get { return 2; } }
        }

        private class KickState : AttackState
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

        private class JumpKickState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpKick; } }
            public override byte BaseDamage { get { return 5; } }
        }

        private class GroggyKickState : AttackState
        {
            public override string Symbol { get { return Symbols.GroggyKick; } }
            public override byte BaseDamage { get { return 5; } }
        }

        private class SpinKickState : SpecialAttackState
        {
            public override string Symbol { get { return Symbols.SpinKick; } }
            public override byte BaseDamage { get { return 5; } }
            public override byte Points { get { return 15; } }
        }

        #endregion

        /// <summary>
        /// Non-boss twins use the base cleanup. A boss keeps trying to fall to the ground each
        /// update and is killed, credited to lastHitBy, once FinishedOurDialogue returns true.
        /// </summary>
        private void State_DefeatedCleanup_Update(UpdateContext updateContext)
        {
            if (!this.IsBoss)
            {
                base.State_DefeatedCleanup_Update(updateContext);
                return;
            }

            this.MoveTryFallToGround(updateContext);

            if (FinishedOurDialogue(updateContext))
                this.Kill(updateContext, this.lastHitBy);
        }

        /// <summary>
        /// A twin that is not a dialogue actor counts as finished. If neither twin is found, the
        /// result is true at once; it is false while either one found still has lines pending.
        /// </summary>
        public bool FinishedOurDialogue(UpdateContext updateContext)
        {
            Randy randy = updateContext.GameState.dialogue.GetDialogueActor<Randy>();

            if (randy != null)
                if (!updateContext.GameState.dialogue.FinishedMyDialogue(randy))
                    return false;

            Andy andy = updateContext.GameState.dialogue.GetDialogueActor<Andy>();

            if (andy != null)
                if (!updateContext.GameState.dialogue.FinishedMyDialogue(andy))
                    return false;

            return true;
        }

        protected override void CueDefeatedDialogue(UpdateContext updateContext)
        {           
            if (!this.IsBoss)
            {
                base.CueDefeatedDialogue(updateContext);
                return;
            }

            // Both flags are set together at the end of this method, so once they are set the
            // defeat lines are never cued again.
            if (updateContext.GameState.storyProgress.andyDefeated && updateContext.GameState.storyProgress.randyDefeated)
                return;
                
            int living = 0;
            Twin t;

            // This twin is counted too, so the lines are cued only after the last living Twin
            // loses its health.
            foreach (Actor a in updateContext.GameState.actors)
            {
                t = a as Twin;

                if (t != null)
                    if (!t.HasNoHealth)
                        living++;
            }
            
            if (living > 0)
                return;

            Character player = Levels.LevelBehaviour.GetFirstPlayer(updateContext);

            if (player == null)
                return;            

            Randy randy = null;
            Andy andy = null;

            if (this is Randy)
            {
                randy = (Randy)this;
                // The partner is looked up in the current level. If none is found, it is created
                // at Position.Zero on Team.Evil: Andy through CreateBoss, Randy through Create.
                andy = updateContext.GameState.currentLevelBehaviour.GetActor<Andy>(updateContext, true);

                if (andy == null)
                    andy = Andy.CreateBoss(updateContext, Position.Zero, Team.Evil);
            }

            if (this is Andy)
            {
                andy = (Andy)this;
                randy = updateContext.GameState.currentLevelBehaviour.GetActor<Randy>(updateContext, true);

                if (randy == null)
                    randy = Randy.Create(updateContext, Position.Zero, Team.Evil);
            }

            // The lines are queued in order: Randy hurt one, Andy hurt one, then Randy hurt two,
            // each aimed at the first player.
            Levels.LevelBehaviour.CueLines(updateContext, randy, new TagSet(new string[] { Symbols.Randy, Symbols.Hurt, Symbols.One }), player, true);
            Levels.LevelBehaviour.CueLines(updateContext, andy, new TagSet(new string[] { Symbols.Andy, Symbols.Hurt, Symbols.One }), player, true);
            Levels.LevelBehaviour.CueLines(updateContext, randy, new TagSet(new string[] { Symbols.Randy, Symbols.Hurt, Symbols.Two }), player, true);

            updateContext.GameState.storyProgress.randyDefeated = true;
            updateContext.GameState.storyProgress.andyDefeated = true;
        }

        public override MoveTable GetMoveTable() { return moveTable; }

        private static MoveTable SetupMoveTable()
        {            
            // The builder writes the new table into the static moveTable, which the method then
            // returns.
            MoveTableBuilder<Twin> table = new MoveTableBuilder<Twin>(out moveTable);

            MoveTableAddStandardMoves(table);

            // The grapple moves are keyed to the current input while grappling: punch gives
            // GrapplePunchState and kick gives GroggyKickState.
            table.Add<GrapplePunchState>(MoveFlags.GrappleBoth, currentInput: PlayerButton.Punch);
            table.Add<GroggyKickState>(MoveFlags.GrappleBoth, currentInput: PlayerButton.Kick);
            
            // Separate sequencers cover grounded, running and airborne moves. Special maps only on
            // the ground, to SpinKickState, and in the air only Kick maps to anything.
            var sGround = table.CreateSequencer(MoveFlags.Grounded);
            sGround.Sequence<PunchState>(PlayerButton.Punch);
            sGround.Sequence<KickState>(PlayerButton.Kick);
            sGround.Sequence<SpinKickState>(PlayerButton.Special);

            var sRun = table.CreateSequencer(MoveFlags.Running);
            sRun.Sequence<RunningPunchState>(PlayerButton.Punch);
            sRun.Sequence<RunningKickState>(PlayerButton.Kick);
            
            var sAir = table.CreateSequencer(MoveFlags.Airborne);
            sAir.Sequence<JumpKickState>(PlayerButton.Kick);

            return moveTable;
        }
        #region State Functions
        

        /// <summary>
        /// Starts the punch animation and then lets go of HeldActor, so a grapple punch ends the
        /// hold.
        /// </summary>
        void State_GrapplePunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {            
            this.ResetAnimation(updateContext,Symbols.Punch);           
            this.ReleaseHoldOn(updateContext, this.HeldActor);
        }

        void State_Kick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // When the kick could hit a vulnerable character, the state switches to
            // GroggyKickState and returns before the kick animation is reset; GroggyKick's own
            // begin method then resets its animation.
            if (this.CouldAttackHitAVulnerableCharacter(this.CurrentState, updateContext))
            {
                this.SetState<GroggyKickState>(updateContext, false);
                return;
            }
            
            this.ResetAnimation(updateContext, Symbols.Kick);
        }

        void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {            
            this.ResetAnimation(updateContext, Symbols.JumpKick);
        }            

        void State_GroggyKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {            
            this.ResetAnimation(updateContext, Symbols.GroggyKick);
        }

        void State_SpinKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {            
            this.ResetAnimation(updateContext, Symbols.SpinKick);
        }

        #endregion
    }
}
