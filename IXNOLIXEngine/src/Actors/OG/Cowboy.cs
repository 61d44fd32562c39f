/*
 * Defines the Cowboy gang fighter as a sealed GenericDude. Create delegates to CharacterFactory
 * with random naming and the cowboy skins. The move table lives in one static field shared by all
 * Cowboys: SetupMoveTable fills it through an out parameter, and GetMoveTable only returns it.
 */
using System;
using Pixel3D.Animations;
using XnaColor = Microsoft.Xna.Framework.Color;
using SerializeXNATypes;
using Pixel3D;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Cowboy : GenericDude
    {
        public override CharacterType Type { get { return CharacterType.Cowboy; } }

        public Cowboy(AnimationSet animationSet) : base(animationSet) { }
        
        public Cowboy(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public static Cowboy Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            return CharacterFactory.Character<Cowboy>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.cowboySkins);
        }

        public override int GetMoneyReward(UpdateContext updateContext)
        {
            // A fixed reward that does not depend on the context.
            return 120;
        }

        private static MoveTable moveTable;

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            return GenericDudeSetupMoveTableInternal<Cowboy>(out moveTable);
        }
    }
}
