using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI.Options;
using Xunit;

namespace Tests.Game
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture fixture;
        public MenuTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// Player 1's buttons reach the menus through the game state: they move the game setup
        /// menu's caret and pick the story, which starts the save's level; in a level, Start opens
        /// the player's pause menu, whose options change the music volume and save the settings,
        /// and Start closes it again.
        /// </summary>
        [Fact]
        public void PlayerInputMovesThroughTheMenus()
        {
            fixture.InNewDirectory(() =>
            {
                var gsm = fixture.NewGameState("uilevels\\game-setup");
                var state = gsm.GameState;
                var menu = ((MenuLevel)state.currentLevelBehaviour).gameMenu;
                GameFixture.Run(gsm, 10);
                int story = menu.itemIndex;

                GameFixture.Press(gsm, InputState.Up);
                Assert.Equal(story - 1, menu.itemIndex);
                GameFixture.Press(gsm, InputState.Down);
                Assert.Equal(story, menu.itemIndex);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.Same(fixture.Definitions.levels[SaveGame.DefaultSaveGameLevel], state.currentLevel);

                fixture.Enter(gsm, GameFixture.QuietLevel);
                GameFixture.Run(gsm, 60);
                GameFixture.Press(gsm, InputState.Start);
                Assert.True(state.IsPlayerPaused(0));
                var pause = state.GetPauseMenuControlledBy(state.GetPlayerController(0));
                for (int i = 0; i < 4; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.IsType<OptionsMenu>(pause.gameMenu.host);
                GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.IsType<AudioSettingsMenu>(pause.gameMenu.host);
                GameFixture.Press(gsm, InputState.Left);
                GameFixture.Press(gsm, InputState.Left);
                GameFixture.Press(gsm, InputState.Kick);
                Assert.IsType<OptionsMenu>(pause.gameMenu.host);
                Assert.Equal(LocalSettings.DefaultMusicVolume - 0.2f, LocalSettings.ReadFromFile(null).musicVolume, 3);

                GameFixture.Press(gsm, InputState.Kick);
                GameFixture.Press(gsm, InputState.Start);
                Assert.False(state.IsPlayerPaused(0));
            });
        }

        /// <summary>
        /// Backing out of a mapping editor puts the caret back on the row that opened it: the
        /// game pad 1P row and the keyboard row of the input profiles (below the rumble row), and
        /// the player's row of a new keyboard profile (below its delete row).
        /// </summary>
        [Fact]
        public void MappingEditorsReturnToTheirRows()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var state = gsm.GameState;
            GameFixture.Run(gsm, 60);
            GameFixture.Press(gsm, InputState.Start);
            var menu = state.GetPauseMenuControlledBy(state.GetPlayerController(0)).gameMenu;
            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            for (int i = 0; i < 3; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.IsType<InputProfilesMenu>(menu.host);

            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.IsType<EditGamePadMappingMenu>(menu.host);
            GameFixture.Press(gsm, InputState.Kick);
            Assert.IsType<InputProfilesMenu>(menu.host);
            Assert.Equal(1, menu.itemIndex);

            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Left);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.False(Assert.IsType<EditKeyboardMappingsMenu>(menu.host).IsReadOnly);
            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.IsType<EditKeyboardMappingMenu>(menu.host);
            GameFixture.Press(gsm, InputState.Kick);
            Assert.IsType<EditKeyboardMappingsMenu>(menu.host);
            Assert.Equal(2, menu.itemIndex);
            GameFixture.Press(gsm, InputState.Kick);
            Assert.IsType<InputProfilesMenu>(menu.host);
            Assert.Equal(5, menu.itemIndex);
        }

        /// <summary>
        /// Rumble, switched on the input profiles and applied, is saved with the settings.
        /// </summary>
        [Fact]
        public void AppliedRumbleIsSaved()
        {
            fixture.InNewDirectory(() =>
            {
                var gsm = fixture.NewGameState(GameFixture.QuietLevel);
                GameFixture.Run(gsm, 60);
                GameFixture.Press(gsm, InputState.Start);
                for (int i = 0; i < 4; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                for (int i = 0; i < 3; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                GameFixture.Press(gsm, InputState.Jump);
                for (int i = 0; i < 6; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.Equal(!LocalSettings.DefaultRumble, LocalSettings.ReadFromFile(null).rumble);
            });
        }
    }
}
