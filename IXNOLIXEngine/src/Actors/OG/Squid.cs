/*
 * Defines a character that reuses the generic character behaviour and changes only its reported
 * type, its spawn skins, a fixed money reward and a move table kept for the whole class.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;


namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Squid : GenericDude
    {
        public override CharacterType Type { get { return CharacterType.Squid; } }

        public Squid(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Squid( Thing thing, UpdateContext updateContext )
            : base( thing, updateContext )
        {
        }

        /// <summary>
        /// Spawns through the shared character factory with random naming, using the squid skin
        /// list from the game state's definitions.
        /// </summary>
        public static Squid Create( UpdateContext updateContext, Position position, ControllerType controllerType, Team team )
        {
            return CharacterFactory.Character<Squid>( updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.squidSkins );
        }

        public override Int32 GetMoneyReward( UpdateContext updateContext )
        {
            // The reward is constant and ignores the update context.
            return 100;
        }

        /////////////////////////////////////////////////////////////////////////////////

        static MoveTable moveTable;

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Fills the static moveTable through the out parameter, so GetMoveTable returns null until
        /// this has run.
        /// </summary>
        static MoveTable SetupMoveTable()
        {
            return GenericDudeSetupMoveTableInternal<Squid>( out moveTable );
        }
    }
}
