/*
 * Rudy is a hero built by CharacterFactory, either with its canonical name or as an unnamed clone.
 * All instances share one static move table that SetupMoveTable fills with the standard moves and
 * four attack states. Each attack state differs only in the Symbol it reports.
 */
namespace IXNOLIX.Engine.Actors.Heroes
{
    /// <summary>
    /// Rudy: a playable hero with the standard move set and the plain attacks (punch and kick on
    /// the ground, a running kick, a jump kick).
    /// </summary>
    public sealed class Rudy : Character, Gangs.ICanBeCloned
    {
        /// <summary>
        /// Shared by every Rudy; GetMoveTable returns null until SetupMoveTable has assigned it.
        /// </summary>
        private static MoveTable moveTable;

        public override CharacterType Type { get { return CharacterType.Rudy; } }

        public Rudy(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// A Rudy placed by a level starts in IdleState; the animation-set constructor sets no
        /// state.
        /// </summary>
        public Rudy(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { SetState<IdleState>(updateContext, false); }

        public static Rudy Create(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            // Canonical naming with the normal rudy animation set.
            return CharacterFactory.Character<Rudy>(updateContext, position, NamingType.Canonical, controllerType, team,
                new[] { updateContext.GameState.definitions.rudy });
        }

        public static Rudy CreateClone(UpdateContext updateContext, Pixel3D.Position position, ControllerType controllerType, Team team)
        {
            // A clone gets no name and the rudyClone animation set, and is then flagged through
            // the explicit ICanBeCloned property.
            Rudy rudy = CharacterFactory.Character<Rudy>(updateContext, position, NamingType.None, controllerType, team,
                new[] { updateContext.GameState.definitions.rudyClone });
            ((Gangs.ICanBeCloned)rudy).IsClone = true;
            return rudy;
        }

        /// <summary>
        /// Explicit implementation, so IsClone is reachable only through a cast to
        /// Gangs.ICanBeCloned.
        /// </summary>
        bool Gangs.ICanBeCloned.IsClone { get; set; }

        public override MoveTable GetMoveTable() { return moveTable; }

        private static MoveTable SetupMoveTable()
        {
            // The builder hands back the table through its out parameter, so moveTable is set
            // before any move is added.
            MoveTableBuilder<Rudy> builder = new MoveTableBuilder<Rudy>(out moveTable);
            MoveTableAddStandardMoves(builder);

            var ground = builder.CreateSequencer(MoveFlags.Grounded);
            ground.Sequence<PunchState>(PlayerButton.Punch);
            ground.Sequence<KickState>(PlayerButton.Kick);
            // RunningKickState reports the same Symbols.Kick as KickState, so GetStateBySymbol can
            // return only one of them for that symbol.
            builder.CreateSequencer(MoveFlags.Running).Sequence<RunningKickState>(PlayerButton.Kick);
            builder.CreateSequencer(MoveFlags.Airborne).Sequence<JumpKickState>(PlayerButton.Kick);
            return moveTable;
        }

        private class PunchState : AttackState
        {
            public override string Symbol { get { return Symbols.Punch; } }
        }

        private class KickState : AttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
        }

        private class RunningKickState : RunningAttackState
        {
            public override string Symbol { get { return Symbols.Kick; } }
        }

        private class JumpKickState : AirAttackState
        {
            public override string Symbol { get { return Symbols.JumpKick; } }
        }
    }
}
