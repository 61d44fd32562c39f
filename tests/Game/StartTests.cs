using System.Linq;
using IXNOLIX.Engine;
using IXNOLIX.Engine.LevelBehaviours.Cutscenes;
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

        /// <summary>
        /// The fixture started the program in a folder with no settings and no saves: the
        /// definitions come from the shipped packages, a new game starts at its first level and
        /// the frames update and draw the world and the screens.
        /// </summary>
        [Fact]
        public void TheProgramStartsANewGameOnTheShippedPackages()
        {
            var game = fixture.Game;
            Definitions definitions = game.definitions;
            Assert.True(game.DidFinishLoading);
            Assert.Equal(definitions.levels.Count, definitions.levelsList.Count);
            Assert.All(new[] { "uilevels\\game-setup", "uilevels\\character-select", "uilevels\\arena-select", "levels\\versus\\trial" },
                key => Assert.True(definitions.levels.ContainsKey(key), key));

            var state = game.gameStateManager.GameState;
            Level start = definitions.levels[SaveGame.DefaultSaveGameLevel];
            Assert.Same(start, state.currentLevel);
            Assert.IsType<FlashbackStartCutscene>(state.currentLevelBehaviour);

            // The opening scene ends by itself and leads to the level it names.
            for (int i = 0; i < 300 && state.currentLevel == start; i++)
                game.RunOneFrame();
            Assert.Same(definitions.levels[start.properties["NextLevel"]], state.currentLevel);
            for (int i = 0; i < 60; i++)
                game.RunOneFrame();
            Assert.Contains(game.gameStateManager.updateContext.players[0], state.actors);
        }
    }
}
