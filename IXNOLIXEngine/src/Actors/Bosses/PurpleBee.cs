/*
 * Defines the purple bee, a Bee variant that its factories build from the purpleBee definition
 * either as an ordinary controlled character or as a boss. Every instance shares one static move
 * table, which is filled through the shared bee setup helper and returned by GetMoveTable. The
 * nested states describe a three-part Megaton Kick: the kick state names its falling phase through
 * FallingSymbol, and the falling phase names its landing phase through LandingSymbol.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Bosses
{
    public class PurpleBee : Bee
    {
        // The type of this character
        public override CharacterType Type
        {
            get { return CharacterType.PurpleBee; }
        }

        /// <summary>
        /// Shared by every PurpleBee; only SetupMoveTable assigns it, so it stays null until that
        /// method runs.
        /// </summary>
        private static MoveTable moveTable;

        public PurpleBee(AnimationSet animationSet)
            : base(animationSet)
        { }

        public PurpleBee(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Runs after the base Bee constructor, so a bee built from a level thing starts in the
            // idle state.
            SetState<Ambulator.IdleState>(updateContext);
        }

        public static new PurpleBee Create(UpdateContext updateContext, Position position,
            ControllerType controllerType, Team team)
        {
            PurpleBee bee = CharacterFactory.Character<PurpleBee>(
                updateContext, position,
                NamingType.Canonical, controllerType, team,
                updateContext.GameState.definitions.purpleBee);

            return bee;
        }

        public static new PurpleBee CreateBoss(UpdateContext updateContext, Position position,
                Team team)
        {
            // Unlike Create, this passes no controller type and goes through the boss factory
            // instead of the canonical-named character factory.
            PurpleBee bee = CharacterFactory.Boss<PurpleBee>(
                updateContext, position, team,
                updateContext.GameState.definitions.purpleBee);

            return bee;
        }

        public override MoveTable GetMoveTable()
        {
            return PurpleBee.moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            // Fills moveTable through the out parameter; the returned value comes from the same
            // helper call.
            return BeeSetupMoveTableInternal<PurpleBee>(out moveTable);
        }

        public class MegatonKickState : Character.SplitSpecialAttackState
        {
            public override byte BaseDamage
            { get { return 10; } }

            public override byte Points
            { get { return 31; } }

            public override string Symbol
            {
                get { return Symbols.MegatonKick; }
            }

            /// <summary>
            /// Gravity is off while kicking and on in MegatonKickFallState, whose Symbol matches
            /// this state's FallingSymbol.
            /// </summary>
            public override bool ApplyGravity
            { get { return false; } }

            public override string FallingSymbol
            { get { return Symbols.MegatonKickFall; } }

            public override bool CanCancel
            { get { return true; } }
        }

        public class MegatonKickFallState : Character.SplitFallAttackState
        {
            public override string Symbol
            {
                get { return Symbols.MegatonKickFall; }
            }

            public override string LandingSymbol
            {
                get { return Symbols.MegatonKickLand; }
            }

            public override bool ApplyGravity
            { get { return true; } }
        }

        public class MegatonKickLandState : Character.SplitLandAttackState
        {
            public override string Symbol
            {
                get { return Symbols.MegatonKickLand; }
            }
        }
    }
}
