using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.OG;
using Pixel3D;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class StateMachineTests
    {
        readonly GameFixture fixture;
        public StateMachineTests(GameFixture fixture) { this.fixture = fixture; }

        static int Peak(GameStateManager gsm, Character player, bool restartAfterThreeFrames)
        {
            var uc = gsm.updateContext;
            gsm.GameState.FillUpdateContextNoInput(uc, true);
            player.SetState<Ambulator.JumpingState>(uc);
            int peak = 0;
            for (int i = 0; i < 80; i++)
            {
                if (i == 3)
                {
                    Assert.IsType<Ambulator.JumpingState>(player.CurrentState);
                    gsm.GameState.FillUpdateContextNoInput(uc, true);
                    player.SetState<Ambulator.JumpingState>(uc, restartAfterThreeFrames);
                }
                GameFixture.Run(gsm, 1);
                peak = System.Math.Max(peak, player.position.Y);
            }
            return peak;
        }

        /// <summary>
        /// State_Jumping_BeginState gives the jump its speed, State_X_Update methods carry it on
        /// through falling and landing back to idle; setting the state it is already in does
        /// nothing unless a restart is asked for.
        /// </summary>
        [Fact]
        public void StateMethodsRunAsTheActorEntersUpdatesAndLeavesItsStates()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            GameFixture.Run(gsm, 60);
            var player = gsm.updateContext.players[0];
            int ground = player.position.Y;

            int peak = Peak(gsm, player, restartAfterThreeFrames: false);
            Assert.True(peak > ground + 16, "peak " + peak);
            Assert.Equal(ground, player.position.Y);
            Assert.IsType<Ambulator.IdleState>(player.CurrentState);

            Assert.True(Peak(gsm, player, restartAfterThreeFrames: true) > peak);

            // One state instance per actor type and state, whose methods are that type's own.
            var uc = gsm.updateContext;
            var a = Thug.Create(uc, player.position + new Position(40, 0, 0), ControllerType.None, Team.Evil);
            var b = Thug.Create(uc, player.position + new Position(60, 0, 0), ControllerType.None, Team.Evil);
            Assert.Same(a.CurrentState, b.CurrentState);
            Assert.IsType<Ambulator.IdleState>(a.CurrentState);
            Assert.NotSame(player.CurrentState, a.CurrentState);
        }
    }
}
