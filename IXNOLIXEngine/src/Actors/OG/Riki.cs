/*
 * Declares a character that reports itself as Riki, with both constructors passed straight to the
 * base and a static method that spawns one through the shared factory.
 */
using System;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Riki : Original
    {
        public override CharacterType Type => CharacterType.Riki;

        public Riki(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet)
        {
        }

        public Riki(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public static Riki Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            // Uses canonical naming and the skin set from the game definitions; the caller chooses
            // the controller and team.
            return CharacterFactory.Character
                <Riki>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.ogRyanSkins);
        }
    }
}
