using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using fwd.rollback;
using IXNOLIX;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;
using Microsoft.Xna.Framework;
using Serialization.Context;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Game
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// The program, started once as Program.Main starts it (under Xvfb), in an empty working
    /// directory: the settings, saves and stats it writes stay there.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>A flat room whose behaviour spawns nothing.</summary>
        public const string QuietLevel = "cutscenes\\connecting";

        public readonly string WorkingDirectory = Path.Combine(Path.GetTempPath(), "ixnolix-tests-" + Guid.NewGuid().ToString("N"));
        public readonly IXNOLIXGame Game;
        public Definitions Definitions { get { return Game.definitions; } }

        public GameFixture()
        {
            // As Program.Main does: the engine's memcpy and memset come from the C library.
            NativeLibrary.SetDllImportResolver(typeof(Definitions).Assembly,
                (name, assembly, searchPath) => name == "msvcrt.dll" ? NativeLibrary.Load("libc.so.6") : IntPtr.Zero);
            Directory.CreateDirectory(WorkingDirectory);
            Environment.CurrentDirectory = WorkingDirectory;
            Game = new IXNOLIXGame { IsFixedTimeStep = false };
            Game.RunOneFrame();
        }

        /// <summary>
        /// A game state made as IXNOLIXGame.LoadContent makes its own: a new game, with player 1
        /// joined as the character given, then moved to the level given.
        /// </summary>
        public GameStateManager NewGameState(string level, CharacterType character = CharacterType.Kunio, AchievementTracker tracker = null)
        {
            var localSettings = new LocalSettings((GraphicsDeviceManager)Game.Services.GetService(typeof(IGraphicsDeviceManager)));
            SaveGame saveGame = SaveGame.NewGame(Definitions, localSettings.language, beta: false, exclusiveKunioRiki: false);
            localSettings.currentSave = saveGame;
            var gsm = new GameStateManager(saveGame, Definitions, new DefinitionObjectTable(), new Camera(), localSettings, tracker);
            gsm.LoadSaveGame(saveGame);
            gsm.LocalAddPlayer(0, saveGame.unlocks, character, 0);
            if (level != null)
                Enter(gsm, level);
            return gsm;
        }

        public void Enter(GameStateManager gsm, string level)
        {
            gsm.GameState.FillUpdateContextNoInput(gsm.updateContext, true);
            gsm.GameState.SetAsCurrentLevel(Definitions.levels[level], Symbols.DefaultSpawn, gsm.updateContext);
        }

        /// <summary>
        /// Runs frames with player 1 holding the buttons given, each after the framework's own
        /// update, as MonoGame's loop runs them (it takes back the sounds that have ended).
        /// </summary>
        public static void Run(GameStateManager gsm, int frames, InputState player1 = 0)
        {
            for (int i = 0; i < frames; i++)
            {
                FrameworkDispatcher.Update();
                gsm.Update(new MultiInputState { Player1 = player1 }, true);
            }
        }

        /// <summary>Player 1 presses a button and lets go.</summary>
        public static void Press(GameStateManager gsm, InputState button)
        {
            Run(gsm, 1, button);
            Run(gsm, 1);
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
        /// One turn of the program's run loop: the window's events first (with the one given, if
        /// any: SDL's type and state or window event), then the frame.
        /// </summary>
        public void Frame(uint type = 0, byte stateOrWindowEvent = 0, int keySym = 0)
        {
            var e = new SdlEvent { type = type, windowID = SDL_GetWindowID(Game.Window.Handle), stateOrWindowEvent = stateOrWindowEvent, keySym = keySym };
            if (type != 0)
                Assert.Equal(1, SDL_PushEvent(ref e));
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            Game.RunOneFrame();
        }

        /// <summary>A key pressed and let go in the program's window, a frame each.</summary>
        public void Key(int keySym, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Frame(0x300, 1, keySym);
                Frame(0x301, 0, keySym);
            }
        }

        /// <summary>Runs a test in an empty working directory of its own.</summary>
        public void InNewDirectory(Action test)
        {
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory("ixnolix-tests-").FullName;
            try { test(); }
            finally { Environment.CurrentDirectory = WorkingDirectory; }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
