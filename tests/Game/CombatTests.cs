using System;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Controllers;
using Pixel3D;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class CombatTests
    {
        readonly GameFixture fixture;
        public CombatTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// A fighter the game makes with a combat controller takes the player as its target and
        /// closes in on them, facing them; one made without a controller stands still.
        /// </summary>
        [Fact]
        public void CombatControllerDrivesAComputerFighterAtThePlayer()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var uc = gsm.updateContext;
            GameFixture.Run(gsm, 60);
            var player = uc.players[0];

            gsm.GameState.FillUpdateContextNoInput(uc, true);
            var fighter = Thug.Create(uc, player.position + new Position(90, 0, 0), ControllerType.Combat, Team.Evil);
            var idle = Thug.Create(uc, player.position + new Position(150, 0, 10), ControllerType.None, Team.Evil);
            gsm.GameState.actors.Add(fighter);
            gsm.GameState.actors.Add(idle);
            var controller = Assert.IsType<CombatController>(fighter.controller);
            Position idleStart = idle.position;

            // It comes at the player (and, within reach, strikes and steps back).
            for (int i = 0; i < 90 && Math.Abs(fighter.position.X - player.position.X) >= 40; i++)
                GameFixture.Run(gsm, 1);
            Assert.Same(player, controller.Target);
            Assert.True(Math.Abs(fighter.position.X - player.position.X) < 40, "fighter at " + fighter.position + ", player at " + player.position);
            Assert.True(fighter.facingLeft);
            Assert.Equal(idleStart, idle.position);
        }
    }
}
