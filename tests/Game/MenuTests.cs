using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using fwd.rollback;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.UI.Options;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
        /// The pause menu's moves list names a move that the strings package has no name for by
        /// the definitions' MissingMove text, drawn before its combo.
        /// </summary>
        [Fact]
        public void TheMovesListShowsMissingMoveNames()
        {
            var gsm = fixture.NewGameState(GameFixture.QuietLevel, CharacterType.Alex);
            var state = gsm.GameState;
            GameFixture.Run(gsm, 60);
            GameFixture.Press(gsm, InputState.Start);
            GameFixture.Press(gsm, InputState.Down);
            GameFixture.Press(gsm, InputState.Jump);
            var menu = state.GetPauseMenuControlledBy(state.GetPlayerController(0)).gameMenu;
            Assert.IsType<MovesListMenu>(menu.host);

            // Drawn as the screen manager's draw context draws, on a clear native-size target.
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            var white = new Texture2D(device, 1, 1);
            white.SetData(new[] { Color.White });
            gsm.updateContext.TryGetLocalSettings(out LocalSettings localSettings);
            var font = fixture.Game.Content.Load<SpriteFont>("DefaultFont");
            var dc = new CustomDrawContext(fixture.Definitions, localSettings, null, new SpriteBatch(device), null, null, null, null, font, font, white);
            var camera = new Camera { Viewport = new Viewport(0, 0, Camera.NativeWidth, Camera.NativeHeight) };
            byte[] Draw(Action draw)
            {
                using var target = new RenderTarget2D(device, Camera.NativeWidth, Camera.NativeHeight);
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                dc.Begin(camera);
                draw();
                dc.End();
                device.SetRenderTarget(null);
                var pixels = new Color[Camera.NativeWidth * Camera.NativeHeight];
                target.GetData(pixels);
                return pixels.Select(p => p.A).ToArray();
            }
            byte[] page = Draw(() => ((DrawableGameMenu)menu).Draw(dc));
            byte[] missing = Draw(() => dc.DrawString(font, fixture.Definitions.MissingMove, Vector2.Zero, Color.White));

            // The text's coverage (whatever its colour) is found somewhere on the page.
            const int w = Camera.NativeWidth;
            var ink = Enumerable.Range(0, missing.Length).Where(i => missing[i] != 0).ToArray();
            int left = ink.Min(i => i % w), top = ink.Min(i => i / w), right = ink.Max(i => i % w), bottom = ink.Max(i => i / w);
            bool At(int x, int y) => Enumerable.Range(top, bottom - top + 1).All(ty => Enumerable.Range(left, right - left + 1)
                .All(tx => page[(y + ty - top) * w + x + tx - left] == missing[ty * w + tx]));
            Assert.Contains(Enumerable.Range(0, Camera.NativeHeight - (bottom - top)).SelectMany(y => Enumerable.Range(0, w - (right - left)).Select(x => (x, y))),
                p => At(p.x, p.y));
        }

        [StructLayout(LayoutKind.Explicit, Size = 56)]
        struct SdlEvent
        {
            [FieldOffset(0)] public uint type;
            [FieldOffset(8)] public uint windowID;
            [FieldOffset(12)] public byte stateOrWindowEvent;
            [FieldOffset(20)] public int keySym;
        }

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(ref SdlEvent e);
        [DllImport("libSDL2-2.0.so.0")] static extern uint SDL_GetWindowID(IntPtr window);

        /// <summary>
        /// The window gets an event (SDL's type and state or window event) and the program runs a
        /// frame, its window's events first.
        /// </summary>
        void Frame(uint type, byte stateOrWindowEvent, int keySym = 0)
        {
            var e = new SdlEvent { type = type, windowID = SDL_GetWindowID(fixture.Game.Window.Handle), stateOrWindowEvent = stateOrWindowEvent, keySym = keySym };
            Assert.Equal(1, SDL_PushEvent(ref e));
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            fixture.Game.RunOneFrame();
        }

        void Key(int keySym, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Frame(0x300, 1, keySym);
                Frame(0x301, 0, keySym);
            }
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
                Frame(0x200, 12); // focus gained
                fixture.Enter(gsm, "uilevels\\game-setup");
                Key(Space);
                fixture.Enter(gsm, GameFixture.QuietLevel);
                for (int i = 0; i < 60; i++)
                    fixture.Game.RunOneFrame();
                // A pause left open by an earlier test closes first.
                if (gsm.GameState.IsPlayerPaused(0))
                {
                    Key(Return);
                    fixture.Game.RunOneFrame();
                }
                Key(Return);
                var menu = gsm.GameState.GetPauseMenuControlledBy(gsm.GameState.GetPlayerController(0)).gameMenu;
                Key(Down, 4);
                Key(Space);
                Key(Down);
                Key(Space);
                var audio = Assert.IsType<AudioSettingsMenu>(menu.host);
                Key(Left);
                float lowered = localSettings.musicVolume;
                Key(Down, 2);
                Key(Space);
                Assert.True(audio.IsWaitingToReset);
                Key(Right);
                Key(Space);
                Assert.False(audio.IsWaitingToReset);
                Assert.Equal(lowered, localSettings.musicVolume);

                Key(Space);
                Key(Space);
                Assert.False(audio.IsWaitingToReset);
                Assert.Equal(LocalSettings.DefaultMusicVolume, localSettings.musicVolume);
                Assert.Equal(LocalSettings.DefaultMusicVolume, LocalSettings.ReadFromFile(null).musicVolume);
                Key(Return);
                Key(Return);
                fixture.Enter(gsm, "uilevels\\game-setup");
            });
        }
    }
}
