using System;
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
            OpenInputProfiles(gsm);
            var menu = state.GetPauseMenuControlledBy(state.GetPlayerController(0)).gameMenu;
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

        /// <summary>Player 1 pauses and opens the options' input profiles page.</summary>
        static void OpenInputProfiles(GameStateManager gsm)
        {
            GameFixture.Press(gsm, InputState.Start);
            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            for (int i = 0; i < 3; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
        }

        /// <summary>
        /// In game, the gameplay settings' reset to defaults turns friendly fire (on in a new game)
        /// off for good: applying afterwards keeps it off.
        /// </summary>
        [Fact]
        public void GameplayResetToDefaultsKeepsFriendlyFireOff()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel);
            var state = gsm.GameState;
            GameFixture.Run(gsm, 60);
            GameFixture.Press(gsm, InputState.Start);
            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            var menu = state.GetPauseMenuControlledBy(state.GetPlayerController(0)).gameMenu;
            Assert.IsType<SimulationGameplaySettingsMenu>(menu.host);

            Assert.True(state.friendlyFire);
            for (int i = 0; i < 4; i++)
                GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.False(state.friendlyFire);
            GameFixture.Press(gsm, InputState.Up);
            GameFixture.Press(gsm, InputState.Jump);
            Assert.False(state.friendlyFire);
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
                OpenInputProfiles(gsm);
                GameFixture.Press(gsm, InputState.Jump);
                for (int i = 0; i < 6; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.Equal(!LocalSettings.DefaultRumble, LocalSettings.ReadFromFile(null).rumble);
            });
        }

        /// <summary>
        /// The pause menu's Save Game, in the hideout, writes the save.
        /// </summary>
        [Fact]
        public void SaveGameInTheHideoutWritesTheSave()
        {
            fixture.InNewDirectory(() =>
            {
                var gsm = fixture.NewGameState("levels\\hideout-garage");
                GameFixture.Run(gsm, 60);
                foreach (string save in System.IO.Directory.GetFiles(SaveGame.GetSavesDirectory()))
                    System.IO.File.Delete(save);
                GameFixture.Press(gsm, InputState.Start);
                for (int i = 0; i < 5; i++)
                    GameFixture.Press(gsm, InputState.Down);
                GameFixture.Press(gsm, InputState.Jump);
                Assert.NotEmpty(System.IO.Directory.GetFiles(SaveGame.GetSavesDirectory()));
            });
        }

        /// <summary>
        /// In the program, the audio settings' reset to defaults asks its player first, over the
        /// pause menu, from the keyboard: No keeps the volume, Yes resets it and saves it.
        /// </summary>
        [Fact]
        public void ResetToDefaultsAsksFirst()
        {
            const int Down = 0x40000051, Left = 0x40000050, Right = 0x4000004F, Space = 32, Return = 13;
            fixture.InNewDirectory(() =>
            {
                var gsm = fixture.Game.gameStateManager;
                gsm.updateContext.TryGetLocalSettings(out LocalSettings localSettings);
                fixture.Frame(0x200, 12); // focus gained
                fixture.Enter(gsm, "uilevels\\game-setup");
                fixture.Key(Space);
                fixture.Enter(gsm, GameFixture.QuietLevel);
                for (int i = 0; i < 60; i++)
                    fixture.Game.RunOneFrame();
                // A pause left open by an earlier test closes first.
                if (gsm.GameState.IsPlayerPaused(0))
                {
                    fixture.Key(Return);
                    fixture.Game.RunOneFrame();
                }
                fixture.Key(Return);
                var menu = gsm.GameState.GetPauseMenuControlledBy(gsm.GameState.GetPlayerController(0)).gameMenu;
                fixture.Key(Down, 4);
                fixture.Key(Space);
                fixture.Key(Down);
                fixture.Key(Space);
                var audio = Assert.IsType<AudioSettingsMenu>(menu.host);
                fixture.Key(Left);
                float lowered = localSettings.musicVolume;
                fixture.Key(Down, 2);
                fixture.Key(Space);
                Assert.True(audio.IsWaitingToReset);
                fixture.Key(Right);
                fixture.Key(Space);
                Assert.False(audio.IsWaitingToReset);
                Assert.Equal(lowered, localSettings.musicVolume);

                fixture.Key(Space);
                fixture.Key(Space);
                Assert.False(audio.IsWaitingToReset);
                Assert.Equal(LocalSettings.DefaultMusicVolume, localSettings.musicVolume);
                Assert.Equal(LocalSettings.DefaultMusicVolume, LocalSettings.ReadFromFile(null).musicVolume);
                fixture.Key(Return);
                fixture.Key(Return);
                fixture.Enter(gsm, "uilevels\\game-setup");
            });
        }
    }
}
