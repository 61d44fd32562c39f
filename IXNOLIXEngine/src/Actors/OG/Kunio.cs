/*
 * Kunio is a concrete playable character built on Original and reporting CharacterType.Kunio. Its
 * two constructors pass straight to the base class. Create spawns it through the character factory
 * under canonical naming, using the skin set taken from the game state's definitions.
 */
using System;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Kunio : Original
    {
        public override CharacterType Type
        {
            get
            {
                return CharacterType.Kunio;
            }
        }

        public Kunio(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Kunio(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public static Kunio Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            return CharacterFactory.Character<Kunio>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.ogAlexSkins);
        }
    }
}
