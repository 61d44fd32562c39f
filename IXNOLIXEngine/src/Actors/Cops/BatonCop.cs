/*
 * Defines a police character whose punch button swings a baton and whose held punch, once charged,
 * becomes a stunner attack. Spawning goes through Create, which passes the baton-cop skin list to
 * the character factory; the spawn constructor then puts the new cop in IdleState. SetupMoveTable
 * fills the static move table through the builder's out parameter, and GetMoveTable returns that
 * one table for every instance. Each attack state class supplies a Symbol, and the
 * State_*_BeginState method of the same name restarts the animation tagged with that symbol.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Cops
{
    public sealed class BatonCop : Cop
    {
        private static MoveTable moveTable;

        public override CharacterType Type
        {
            get { return CharacterType.BatonCop; }
        }


        /// <summary>
        /// Allow the added fields on this class to be deserialized.
        /// </summary>
        public BatonCop(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Called when spawned (not when deserialized).
        /// </summary>
        public BatonCop(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }

        public static BatonCop Create(
            UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            BatonCop cop = CharacterFactory.Character<BatonCop>(
                updateContext,
                position,
                NamingType.Random,
                controllerType,
                team,
                updateContext.GameState.definitions.batonCopSkins);
            return cop;
        }

        /// <summary>
        /// Charge time of 2 * 60 = 120, the same value given to AddChargeMove for the stunner in
        /// SetupMoveTable.
        /// </summary>
        protected override int ChargePunchTime { get { return 2 * 60; } }

        protected override void FlashTick(UpdateContext updateContext)
        {
            base.FlashTick(updateContext);
            // The flash is set after the base tick has run: 6 white frames are shown when
            // DidPunchBecomeCharged reports that the punch has just become charged.
            if (DidPunchBecomeCharged(updateContext)) whiteFlashFrames = 6;
        }
        
        protected override void GrabWeaponOrCharacter(UpdateContext updateContext)
        {
            // Overrides the combined grab so that this cop only grabs characters and never
            // weapons.
            GrabCharacter(updateContext);
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            // The builder assigns the static moveTable through its out parameter, and the standard
            // moves are added before the punch-bound attacks.
            MoveTableBuilder<BatonCop> builder = new MoveTableBuilder<BatonCop>(out moveTable);
            MoveTableAddStandardMoves(builder);

            builder.Add<SwingBatonState>(MoveFlags.Grounded, PlayerButton.Punch, 255, null, null);
            builder.AddChargeMove<BatonStunnerState>(MoveFlags.Grounded, PlayerButton.Punch, 2 * 60);

            return moveTable;
        }

        private class SwingBatonState : AttackState
        {
            public override string Symbol { get { return Symbols.SwingWeapon; } }
        }

        private class BatonStunnerState : AttackState
        {
            public override string Symbol { get { return Symbols.Stunner; } }
        }

        #region SwingBaton state

        private void State_SwingBaton_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.SwingWeapon);
        }

        #endregion

        #region BatonStunner state

        void State_BatonStunner_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(updateContext, Symbols.Stunner);
        }

        #endregion
    }
}
