/*
 * Defines the Plague gang fighter as a sealed GenericDude. Create delegates to CharacterFactory
 * with random naming and the plague skins. The move table lives in one static field shared by all
 * Plague instances: SetupMoveTable fills it through an out parameter, and GetMoveTable only
 * returns it.
 */
using System;
using Pixel3D.Animations;
using XnaColor = Microsoft.Xna.Framework.Color;
using SerializeXNATypes;
using Pixel3D;
using IXNOLIX.Engine.Actors.Gangs;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Plague : GenericDude
    {
        public override CharacterType Type { get { return CharacterType.Plague; } }

        public Plague(AnimationSet animationSet) : base(animationSet) { }
        
        public Plague(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public static Plague Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            return CharacterFactory.Character<Plague>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.plagueSkins);
        }

        public override int GetMoneyReward(UpdateContext updateContext)
        {
            // A fixed reward that does not depend on the context.
            return 125;
        }

        private static MoveTable moveTable;
  
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            return GenericDudeSetupMoveTableInternal<Plague>(out moveTable);
        }
    }
}
