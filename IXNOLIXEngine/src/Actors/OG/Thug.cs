/*
 * Defines the Thug gang fighter as a sealed GenericDude that can also be spawned as a clone.
 * Create delegates to CharacterFactory with random naming and the thug skins. The move table lives
 * in one static field shared by all Thugs: SetupMoveTable fills it through an out parameter, and
 * GetMoveTable only returns it.
 */
using System;
using Pixel3D.Animations;
using XnaColor = Microsoft.Xna.Framework.Color;
using SerializeXNATypes;
using Pixel3D;
using IXNOLIX.Engine.Actors.Gangs;


namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Thug : GenericDude, ICanBeCloned
    {
        public override CharacterType Type { get { return CharacterType.Thug; } }

        public Thug(AnimationSet animationSet) : base(animationSet) { }
        
        public Thug(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public static Thug CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            // A clone gets no name and a single-entry skin array holding the thugClone animation
            // set, in place of the usual thug skins.
            Thug _thug = CharacterFactory.Character<Thug>(updateContext,  position, NamingType.None, controllerType, team, new AnimationSet[] { updateContext.GameState.definitions.thugClone });
            ((ICanBeCloned)_thug).IsClone = true;
            return _thug;
        }
        public static Thug Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            return CharacterFactory.Character<Thug>(updateContext, position, NamingType.Random, controllerType, team, updateContext.GameState.definitions.thugSkins);
        }

        /// <summary>
        /// Readable and writable only through an ICanBeCloned reference; Create leaves it false.
        /// </summary>
        bool ICanBeCloned.IsClone { get; set; }

        private static MoveTable moveTable;

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            return GenericDudeSetupMoveTableInternal<Thug>(out moveTable);
        }
    }
}
