using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using Serialization;
using Serialization.Context;
using Common.GlobalInput;
using IXNOLIX.Engine;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.UI;
using IXNOLIX.Screens;
using IXNOLIX.Screens.Modals;

namespace IXNOLIX
{
    /// <summary>
    /// Local play: loads the settings, the definitions and the save game, then each frame feeds
    /// this machine's input to the game state (simulated once per frame) and draws the world and
    /// the screens over it.
    /// </summary>
    public class IXNOLIXGame : Game
    {
        readonly GraphicsDeviceManager graphics;
        LocalSettings localSettings;
        AchievementTracker achievementTracker;
        RollbackDriver rollbackDriver;
        ScreenManager screenManager;
        readonly Camera camera = new Camera();
        // The menus and screens are laid out with world zero at the bottom centre of the screen.
        readonly Camera screenCamera = new Camera { ContentTargetInPixels = new Point(Camera.NativeWidth / 2, Camera.NativeHeight) };
        readonly Camera tvCamera = new Camera { ContentTargetInPixels = new Point(Camera.NativeWidth / 2, Camera.NativeHeight) };
        CameraDirector cameraDirector;
        // Rain and snow run here, beside the game state: the level behaviour only says which weather it has.
        RainDrops rainDrops;
        readonly SnowFlakes snowFlakes = new SnowFlakes();
        readonly XorShift weatherRandom = new XorShift();
        // Music plays here too, as the weather does: the game state only says which it has. This is
        // what was last handed to the music manager.
        Cue music;

        public Definitions definitions;
        public GameStateManager gameStateManager;
        public Value128 DefinitionHash { get; private set; }
        public bool DidFinishLoading { get; private set; }

        /// <summary>
        /// No build step stamps a commit hash into this program.
        /// </summary>
        public readonly string gitHash = null;

        public bool IsNetworkGame { get { return false; } }
        public bool IsBeta { get { return gameStateManager != null && gameStateManager.GameState.beta; } }

        public IXNOLIXGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        public string GetTextureStats()
        {
            return GraphicsDevice.Metrics.TextureCount + " textures set in the last frame";
        }

        protected override void Initialize()
        {
            // Steam first: the settings take the system language from it when it runs.
            SteamIntegration.Init();
            GalaxyIntegration.Init();

            try
            {
                localSettings = LocalSettings.ReadFromFile(graphics);
            }
            catch (Exception e)
            {
                LocalSettings.WriteBadFile(e);
            }
            if (localSettings == null)
            {
                localSettings = new LocalSettings(graphics);
                localSettings.SetFirstRunDefaultGraphicsSettings();
            }
            localSettings.inputBindings = InputBindings.ReadFromFileAndSync();
            // The window takes the settings' size before it goes full screen: without a window
            // manager (as under Xvfb) going full screen does not resize it.
            graphics.PreferredBackBufferWidth = localSettings.screenWidth;
            graphics.PreferredBackBufferHeight = localSettings.screenHeight;
            graphics.ApplyChanges();
            localSettings.ApplyGraphicsSettings();
            Engine.Audio.MusicManager.Volume = localSettings.musicVolume;
            SafeSoundEffect.SoundEffectVolume = localSettings.sfxVolume;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            Assembly[] assemblies = { typeof(Definitions).Assembly };
            // States are made on first use; making them all here has them ready before the move
            // tables, which refer to them.
            Task stateSetupTask = Task.Run(() => StateProvider.AllStateInstances);
            Task moveTableSetupTask = stateSetupTask.ContinueWith(t => MoveTable.SetupCharacterMoveTables(assemblies), TaskContinuationOptions.OnlyOnRanToCompletion);
            Task<AllPersonalities> personalityTask = moveTableSetupTask.ContinueWith(t => AllPersonalities.LoadPackage(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "traits.ixnolix"), MoveTable.AllMoveTables), TaskContinuationOptions.OnlyOnRanToCompletion);
            Task<ImageBundleManager> imageBundleManagerTask = Task.Run(() => new ImageBundleManager());
            definitions = Definitions.Create(Services, GraphicsDevice, stateSetupTask, moveTableSetupTask, imageBundleManagerTask, personalityTask,
                out Task<Engine.AssetManagement.AssetManager> assetManagerTask, out Task<Engine.OggVorbis.ReadAudioPackage.Result> readAudioPackageTask).Result;
            // Only the audio package's header is read so far: the sounds decode in the background and
            // each plays once it is ready.
            Task.Run(() => Engine.OggVorbis.ReadAudioPackage.ReadSounds(readAudioPackageTask.Result));

            // Writing the definitions once fills the table that game states refer to them by; the
            // hash of what was written tells definitions apart.
            var definitionTable = new DefinitionObjectTable();
            var definitionStream = new MemoryStream();
            var definitionWriter = new BinaryWriter(definitionStream);
            GameStateManager.SerializeDefinitionFields(new SerializeContext(definitionWriter, true, definitionTable), definitionWriter, definitions);
            byte[] hash = MD5.HashData(definitionStream.ToArray());
            DefinitionHash = new Value128 { v1 = BitConverter.ToUInt32(hash, 0), v2 = BitConverter.ToUInt32(hash, 4), v3 = BitConverter.ToUInt32(hash, 8), v4 = BitConverter.ToUInt32(hash, 12) };

            SaveGame saveGame = SaveGame.LoadSaveGamePreviews(definitions).LastOrDefault()
                ?? SaveGame.NewGame(definitions, localSettings.language, beta: false, exclusiveKunioRiki: false);
            localSettings.currentSave = saveGame;

            achievementTracker = new AchievementTracker(developerMode: false);
            gameStateManager = new GameStateManager(saveGame, definitions, definitionTable, camera, localSettings, achievementTracker);
            gameStateManager.LoadSaveGame(saveGame);
            SelectedCharacter player1 = saveGame.FirstSelectedCharacterOrDefault;
            gameStateManager.LocalAddPlayer(0, saveGame.unlocks, player1.characterType, player1.skinIndex);
            EnterFirstMenu();
            rollbackDriver = new RollbackDriver(gameStateManager);
            cameraDirector = new CameraDirector { camera = camera };
            rainDrops = new RainDrops(definitions.effects, definitions.GetSound(definitions.GetCue(CueName.Rain, null)));

            SpriteFont defaultFont = Content.Load<SpriteFont>("DefaultFont");
            screenManager = new ScreenManager(this, new UIContext(definitions, localSettings, new LocalAudioPlayer(definitions), defaultFont), definitions, localSettings);
            screenManager.LoadContent(new FadeEffect(Content.Load<Effect>("FadeEffect")), defaultFont, Content.Load<SpriteFont>("ThinFontJP"), achievementTracker.storage);
            screenManager.AddScreen(new HUD());

            DidFinishLoading = true;
        }

        /// <summary>
        /// The first menu, the game setup, from which a story or arena game starts; exit to title
        /// comes back to it.
        /// </summary>
        void EnterFirstMenu()
        {
            gameStateManager.GameState.FillUpdateContextNoInput(gameStateManager.updateContext, firstTimeSimulated: true);
            gameStateManager.GameState.SetAsCurrentLevel(definitions.levels["uilevels\\game-setup"], Symbols.DefaultSpawn, gameStateManager.updateContext);
        }

        /// <summary>
        /// What the simulation leaves to this machine: a player pressing to join on a menu level
        /// that takes drop-ins joins in their own slot as the character saved for it, and exit to
        /// title (the pause menu's last item, or the options' last), once its yes/no question is
        /// answered yes, goes back to the first menu. A settings page waiting to reset to its
        /// defaults, or left with changes not applied, asks its player first.
        /// </summary>
        void HandOnMenuRequests()
        {
            IXNOLIXGameState gameState = gameStateManager.GameState;
            if (gameState.currentLevelBehaviour is MenuLevel menuLevel && menuLevel.SupportsDropIns)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (menuLevel.dropInStates[i] != (byte)RefreshPlayerDropInState.NoJoin && gameState.GetAllPlayers(true)[i] == null)
                    {
                        SelectedCharacter selected = localSettings.currentSave.selectedCharacters[i];
                        gameStateManager.LocalAddPlayer(i, localSettings.currentSave.unlocks, selected.characterType, selected.skinIndex);
                    }
                }
            }

            foreach (PauseMenu pauseMenu in gameState.pauseMenus)
            {
                IGameMenuHost host = pauseMenu.gameMenu?.host;
                var player = (PlayerIndex)pauseMenu.playerInControl.playerIndex;
                if (!screenManager.HasModal && host is IResetToDefaults reset && reset.IsWaitingToReset)
                {
                    screenManager.AddScreen(new ConfirmModalScreen(gameStateManager.updateContext, Symbols.ResetToDefaults, yes =>
                    {
                        reset.IsWaitingToReset = false;
                        if (yes)
                            reset.ResetToDefaults(gameStateManager.updateContext);
                    }), player);
                }
                else if (!screenManager.HasModal && host is IAbandonChanges abandon && abandon.IsDirty)
                {
                    screenManager.AddScreen(new ConfirmModalScreen(gameStateManager.updateContext, Symbols.AbandonChanges, yes =>
                    {
                        if (yes)
                            abandon.AbandonChanges();
                        else
                            abandon.PreserveChanges();
                    }), player);
                }

                if (pauseMenu.IsModalDismissed && pauseMenu.gameMenu != null && pauseMenu.gameMenu.host == pauseMenu && pauseMenu.gameMenu.selectedItemIndex == pauseMenu.ItemsPerPage - 1)
                {
                    // Asked first, as the options' exit to title and the arena's exit do.
                    pauseMenu.gameMenu.ResetSelectedItemIndex();
                    pauseMenu.SetModalToNo();
                }
                else if (pauseMenu.IsModalConfirmed)
                {
                    gameState.FillUpdateContextNoInput(gameStateManager.updateContext, firstTimeSimulated: true);
                    gameState.UnpausePlayer(gameStateManager.updateContext, pauseMenu.playerInControl.playerIndex);
                    EnterFirstMenu();
                    break;
                }
            }
        }

        protected override void Update(GameTime gameTime)
        {
            Input.Update();
            DevKey.StartFrame();
            GalaxyIntegration.Update();
            achievementTracker.storage.Update();

            screenManager.Update(null, gameTime, screenCamera);
            rollbackDriver.Update(InputMapping.GetMultiInputState(localSettings, !IsActive, screenManager.GetPureLocalScreen()));
            HandOnMenuRequests();
            UpdateWeather(gameStateManager.GameState);
            UpdateAudio(gameStateManager.GameState);
            gameStateManager.UpdateSmoothing();
            // The camera follows the players automatically.
            cameraDirector.Update(gameStateManager.GameState, -1);

            base.Update(gameTime);
        }

        void UpdateWeather(IXNOLIXGameState gameState)
        {
            WeatherType weather = gameState.currentLevelBehaviour.weatherType;
            if (weather == WeatherType.Raining)
                rainDrops.Update(gameState, gameStateManager.updateContext.physics, weatherRandom);
            else
                rainDrops.Reset();
            if (weather == WeatherType.Snowing)
                snowFlakes.Update(gameState, gameStateManager.updateContext.physics, weatherRandom);
            else
                snowFlakes.Reset();
        }

        /// <summary>
        /// The game state's music plays as it changes, but not on the menu levels, which play their
        /// own; the ambient sounds play while a player is in their reach.
        /// </summary>
        void UpdateAudio(IXNOLIXGameState gameState)
        {
            if (gameState.currentLevelBehaviour is MenuLevel)
                music = null;
            else if (gameState.currentMusic != music)
                MusicManager.SetMenuMusic(definitions.LocalGetSoundForMusicCue(music = gameState.currentMusic));
            AmbientSoundManager.Update(gameState);
        }

        protected override void Draw(GameTime gameTime)
        {
            camera.Viewport = GraphicsDevice.Viewport;
            screenCamera.Viewport = GraphicsDevice.Viewport;
            // The TV view is the content area in the middle of the window, at the same zoom: what
            // the screens draw outside it is cut off.
            int zoom = screenCamera.RenderContentZoom;
            tvCamera.Viewport = new Viewport((GraphicsDevice.Viewport.Width - Camera.NativeWidth * zoom) / 2, (GraphicsDevice.Viewport.Height - Camera.NativeHeight * zoom) / 2,
                Camera.NativeWidth * zoom, Camera.NativeHeight * zoom);

            var sortedDrawList = new SortedDrawList();
            var shadowCasterList = new ShadowCasterList();
            IXNOLIXGameState gameState = gameStateManager.GameState;
            gameState.RegisterForDrawing(sortedDrawList, shadowCasterList, gameStateManager.smoothingManager);
            rainDrops.RegisterToDraw(sortedDrawList, definitions, camera, gameState.currentLevel.cameraBounds);
            snowFlakes.RegisterToDraw(sortedDrawList, definitions, camera, gameState.currentLevel.cameraBounds);
            gameState.Draw(camera, GraphicsDevice, screenManager.drawContext, sortedDrawList, shadowCasterList, localSettings.displayDamage, null, gameStateManager.smoothingManager);

            screenManager.Draw(null, gameTime, screenCamera, tvCamera);

            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            GalaxyIntegration.Shutdown();
            SteamIntegration.Shutdown();
            base.OnExiting(sender, args);
        }
    }
}
