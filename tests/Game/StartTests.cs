using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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

        [StructLayout(LayoutKind.Explicit, Size = 56)]
        struct SdlEvent
        {
            [FieldOffset(0)] public uint type;
            [FieldOffset(8)] public uint windowID;
            [FieldOffset(12)] public byte stateOrWindowEvent;
            [FieldOffset(20)] public int keySym;
        }

        // SDL's event types, window events and key symbols.
        const uint WindowEvent = 0x200, KeyDown = 0x300, KeyUp = 0x301;
        const byte FocusGained = 12, FocusLost = 13;
        const int Right = 0x4000004F, Down = 0x40000051, Up = 0x40000052, Space = 32, Return = 13;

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

            Send(WindowEvent, FocusGained);
            Frame();
            int story = setup.gameMenu.itemIndex;
            Key(Up);
            Assert.Equal(story - 1, setup.gameMenu.itemIndex);
            Key(Down);
            Assert.Equal(story, setup.gameMenu.itemIndex);
            Key(Space);
            Level start = definitions.levels[SaveGame.DefaultSaveGameLevel];
            Assert.Same(start, state.currentLevel);

            // The opening scene ends by itself and leads to the level it names.
            for (int i = 0; i < 3600 && state.currentLevel == start; i++)
                Frame();
            Assert.Same(definitions.levels[start.properties["NextLevel"]], state.currentLevel);
            for (int i = 0; i < 60; i++)
                Frame();
            var player = game.gameStateManager.updateContext.players[0];
            Assert.Contains(player, state.actors);

            int x = player.position.X;
            Send(KeyDown, 1, Right);
            for (int i = 0; i < 20; i++)
                Frame();
            Send(KeyUp, 0, Right);
            Frame();
            Assert.True(player.position.X > x + 10, "from " + x + " to " + player.position.X);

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

            Key(Return);
            Assert.True(state.IsPlayerPaused(0));
        }

        /// <summary>A key pressed and let go, a frame each.</summary>
        void Key(int keySym)
        {
            Send(KeyDown, 1, keySym);
            Frame();
            Send(KeyUp, 0, keySym);
            Frame();
        }
    }
}
