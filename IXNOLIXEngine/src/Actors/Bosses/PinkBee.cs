/*
 * Defines a bee character variant that takes its animations from the pinkBee definitions and
 * shares one static move table across all its instances. It can be spawned as a regular character
 * through Create or as a boss through CreateBoss. An instance built from a level thing starts in
 * the idle state. Its special running attack state overrides points, base damage, animation symbol
 * and cancel permission.
 */
using System;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Bosses
{
    public sealed class PinkBee : Bee
    {
        /// <summary>
        /// Shared by every instance; GetMoveTable returns whatever SetupMoveTable stored here
        /// through the out parameter.
        /// </summary>
        private static MoveTable moveTable;

        public override CharacterType Type => CharacterType.PinkBee;

        public PinkBee(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public PinkBee(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.SetState<Ambulator.IdleState>(updateContext);
        }

        public static PinkBee Create(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            PinkBee minion = CharacterFactory.Character<PinkBee>(
                updateContext, position, NamingType.Canonical, controllerType, team,
                updateContext.GameState.definitions.pinkBee);

            return minion;
        }

        public static PinkBee CreateBoss(UpdateContext updateContext, Pixel3D.Position position, Team team)
        {
            PinkBee minion = CharacterFactory.Boss<PinkBee>(
                updateContext, position, team,
                updateContext.GameState.definitions.pinkBee);

            return minion;
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            return BeeSetupMoveTableInternal<PinkBee>(out moveTable);
        }

        #region States
        /// <summary>
        /// Overrides the inherited running attack with 31 points, base damage 10 and the
        /// MegatonClothesline animation, and allows it to be cancelled.
        /// </summary>
        public class MegatonClotheslineState : SpecialRunningAttackState
        {
            public override byte Points => 31;

            public override byte BaseDamage => 10;

            public override string Symbol => Symbols.MegatonClothesline;

            public override bool CanCancel => true;
        }

        #endregion
    }
}
