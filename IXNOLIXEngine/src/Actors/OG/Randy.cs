/*
 * Randy is a boss variant of Twin reporting CharacterType.Randy. Create spawns it through the
 * factory's Boss path with the twin definitions from the game state, and defeating it gives a
 * fixed money reward.
 */
using System;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.OG
{
    public sealed class Randy : Twin
    {
        public override CharacterType Type { get { return CharacterType.Randy; } }

        public Randy(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public Randy(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public static Randy Create(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            return CharacterFactory.Boss<Randy>(updateContext, position, team, updateContext.GameState.definitions.twin);
        }

        /// <summary>
        /// Returns a constant 1800; the update context does not affect the reward.
        /// </summary>
        public override int GetMoneyReward(UpdateContext updateContext)
        {
            return 1800;
        }
    }
}
