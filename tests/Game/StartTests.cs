using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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

        /// <summary>What the window system sends the game's window: focus, a key down or up.</summary>
        void Send(uint type, byte stateOrWindowEvent, int keySym = 0)
        {
            var e = new SdlEvent { type = type, windowID = SDL_GetWindowID(fixture.Game.Window.Handle), stateOrWindowEvent = stateOrWindowEvent, keySym = keySym };
            Assert.Equal(1, SDL_PushEvent(ref e));
        }

        /// <summary>
        /// One turn of MonoGame's run loop, which RunOneFrame leaves out: the window's events
        /// first, then the frame.
        /// </summary>
        void Frame()
        {
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            fixture.Game.RunOneFrame();
        }

        /// <summary>
        /// The fixture started the program in a folder with no settings and no saves: the
        /// definitions come from the shipped packages, a new game starts at its first level, the
        /// frames update and draw the world and the screens, and keys pressed in the window reach
        /// player 1 through InputMapping and the default bindings (arrows walk, Enter pauses); the
        /// game stands still while the window has lost the focus.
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
            for (int i = 0; i < 3600 && state.currentLevel == start; i++)
                game.RunOneFrame();
            Assert.Same(definitions.levels[start.properties["NextLevel"]], state.currentLevel);
            for (int i = 0; i < 60; i++)
                game.RunOneFrame();
            var player = game.gameStateManager.updateContext.players[0];
            Assert.Contains(player, state.actors);

            const uint WindowEvent = 0x200, KeyDown = 0x300, KeyUp = 0x301;
            const byte FocusGained = 12, FocusLost = 13;
            const int Right = 0x4000004F, Return = 13;
            Send(WindowEvent, FocusGained);
            Frame();
            int x = player.position.X;
            Send(KeyDown, 1, Right);
            for (int i = 0; i < 20; i++)
                Frame();
            Send(KeyUp, 0, Right);
            Frame();
            Assert.True(player.position.X > x + 10, "from " + x + " to " + player.position.X);

            // The game stands still while its window has lost the focus.
            Send(WindowEvent, FocusLost);
            Frame();
            int frozen = state.frameCounter;
            Frame();
            Frame();
            Assert.Equal(frozen, state.frameCounter);
            Send(WindowEvent, FocusGained);
            Frame();
            Frame();
            Assert.True(state.frameCounter > frozen);

            Send(KeyDown, 1, Return);
            Frame();
            Send(KeyUp, 0, Return);
            Frame();
            Assert.True(state.IsPlayerPaused(0));
        }
    }
}
