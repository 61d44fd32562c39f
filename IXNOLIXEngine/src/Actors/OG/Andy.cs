/*
 * Defines Andy, a Twin-based character. Its boss creation builds it from the shared twin
 * definitions and sets an uppercase name looked up by the Andy and Name tags. Defeating Andy
 * always pays a fixed money reward of 1800.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.OG {
    public sealed class Andy : Twin {
        public override CharacterType Type => CharacterType.Andy;

        public Andy(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
        public Andy(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public static Andy CreateBoss(UpdateContext updateContext, Position position, Team team) {

            var andy = CharacterFactory.Boss<Andy>(updateContext,
                    position, team, updateContext.GameState.definitions.twin);

            andy.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Andy, Symbols.Name));

            return andy;
        }
        public override int GetMoneyReward(UpdateContext updateContext) {
            return 1800;
        }
    }
}
