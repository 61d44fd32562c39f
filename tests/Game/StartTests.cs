using System;
using System.Linq;
using IXNOLIX.Engine;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LocalData;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture fixture;
        public StartTests(GameFixture fixture) { this.fixture = fixture; }

        // SDL's event types, window events and key symbols.
        const uint WindowEvent = 0x200, KeyDown = 0x300, KeyUp = 0x301;
        const byte FocusGained = 12, FocusLost = 13;
        const int Right = 0x4000004F, Down = 0x40000051, Up = 0x40000052, Space = 32, Return = 13;

        /// <summary>
        /// The fixture started the program in a folder with no settings and no saves: the
        /// definitions come from the shipped packages and the game opens on its first menu, the
        /// game setup. Keys pressed in the window reach player 1 through InputMapping and the
        /// default bindings: the arrows move through the menu and Space starts the story, whose
        /// opening scene leads to its first level; there the arrows walk and Enter pauses. The
        /// game stands still while the window has lost the focus. The frames update and draw the
        /// world and the screens.
        /// </summary>
        [Fact]
        public void TheProgramOpensOnItsMenuAndPlaysFromTheKeyboard()
        {
            var game = fixture.Game;
            Definitions definitions = game.definitions;
            Assert.True(game.DidFinishLoading);
            Assert.Equal(definitions.levels.Count, definitions.levelsList.Count);
            var state = game.gameStateManager.GameState;
            var setup = Assert.IsType<GameSetupLevel>(state.currentLevelBehaviour);
            Assert.Same(definitions.levels["uilevels\\game-setup"], state.currentLevel);

            fixture.Frame(WindowEvent, FocusGained);
            int story = setup.gameMenu.itemIndex;
            fixture.Key(Up);
            Assert.Equal(story - 1, setup.gameMenu.itemIndex);
            fixture.Key(Down);
            Assert.Equal(story, setup.gameMenu.itemIndex);
            fixture.Key(Space);
            Level start = definitions.levels[SaveGame.DefaultSaveGameLevel];
            Assert.Same(start, state.currentLevel);

            // The opening scene ends by itself and leads to the level it names.
            for (int i = 0; i < 3600 && state.currentLevel == start; i++)
                fixture.Frame();
            Assert.Same(definitions.levels[start.properties["NextLevel"]], state.currentLevel);
            for (int i = 0; i < 60; i++)
                fixture.Frame();
            var player = game.gameStateManager.updateContext.players[0];
            Assert.Contains(player, state.actors);

            int x = player.position.X;
            fixture.Frame(KeyDown, 1, Right);
            for (int i = 0; i < 19; i++)
                fixture.Frame();
            fixture.Frame(KeyUp, 0, Right);
            Assert.True(player.position.X > x + 10, "from " + x + " to " + player.position.X);

            fixture.Frame(WindowEvent, FocusLost);
            int frozen = state.frameCounter;
            fixture.Frame();
            fixture.Frame();
            Assert.Equal(frozen, state.frameCounter);
            fixture.Frame(WindowEvent, FocusGained);
            fixture.Frame();
            Assert.True(state.frameCounter > frozen);

            fixture.Key(Return);
            Assert.True(state.IsPlayerPaused(0));
        }
    }
}
