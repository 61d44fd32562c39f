/*
 * Holds the user's settings and stores them in settings.dat as a gzip-compressed binary stream,
 * prefixed with the LocalData format version. WriteToFile and ReadFromFile wrap the file in GZip
 * and a BinaryWriter or BinaryReader. Serialize and the private reading constructor must handle
 * the fields in the same order. ApplyGraphicsSettings copies the graphics fields onto the
 * GraphicsDeviceManager and raises its before and after events only when something changed.
 * WriteBadFile moves an unreadable file aside.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using Pixel3D;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LocalData
{
    public class LocalSettings
    {
        private const String SettingsFileName = "settings";
        private const String SettingsFileExtension = ".dat";

        /// <summary>
        /// GetPlatformSettingsDir returns ".", so the path is resolved against the current working
        /// directory.
        /// </summary>
        private static readonly String SettingsFilePath = Path.Combine(GetPlatformSettingsDir(), "settings.dat");

        public const float DefaultMusicVolume = 1.0f;
        public const float DefaultSoundEffectsVolume = 1.0f;
        public const TypingSpeed DefaultTypingSpeed = TypingSpeed.Medium;
        public const bool DefaultDisplayDamage = false;
        public const bool DefaultFriendlyFire = false;
        public const bool DefaultRetrosity = false;
        public const bool DefaultRumble = true;

        // Device
        private GraphicsDeviceManager graphics;

        // Events
        private Action graphicsStateChangedEvent;
        private Action beforeGraphicsStateChangedEvent;

        // Resources
        public SpriteFont defaultFont;

        // Content
        public bool displayDamage;
        public bool retrosity;

        // Graphics
        public bool vsync;
        public bool isFullScreen;
        public UInt16 screenWidth;
        public UInt16 screenHeight;

        // Language
        public Common.Language language;

        // Interface
        public TypingSpeed typeSpeed;

        // Gameplay
        public bool friendlyFire;

        // Sound
        public float musicVolume;
        public float sfxVolume;

        // Profiles
        public String playerName;

        public InputBindings inputBindings;

        // Controllers
        public bool rumble;

        // Online co-op; in local play all four players are on this machine.
        public int localPlayerBits = 0xF;
        public SaveGame currentSave;
        public SaveMode currentSaveMode;

        private static String CreateAndReturnDir(String dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public static String GetPlatformSettingsDir()
        {
            return ".";
        }

        #region Events

        public event Action GraphicsStateChanged
        {
            // Handlers are combined into the private delegate fields, which ApplyGraphicsSettings
            // invokes directly.
            add { graphicsStateChangedEvent = (Action)Delegate.Combine(graphicsStateChangedEvent, value); }
            remove { graphicsStateChangedEvent = (Action)Delegate.Remove(graphicsStateChangedEvent, value); }
        }

        public event Action BeforeGraphicsStateChanged
        {
            add { beforeGraphicsStateChangedEvent = (Action)Delegate.Combine(beforeGraphicsStateChangedEvent, value); }
            remove { beforeGraphicsStateChangedEvent = (Action)Delegate.Remove(beforeGraphicsStateChangedEvent, value); }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Screen size, vsync and fullscreen keep their zero defaults here;
        /// SetFirstRunDefaultGraphicsSettings fills them from the current display mode.
        /// </summary>
        public LocalSettings(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;

            displayDamage = DefaultDisplayDamage;
            musicVolume = DefaultMusicVolume;
            sfxVolume = DefaultSoundEffectsVolume;
            typeSpeed = DefaultTypingSpeed;
            friendlyFire = DefaultFriendlyFire;

            this.language = SystemLanguage;
            rumble = DefaultRumble;
            retrosity = DefaultRetrosity;

            this.inputBindings = new InputBindings();
        }
        #endregion

        public static Language SystemLanguage
        {
            get 
            {
                // The Steam client's language is used when the integration is available; otherwise
                // the current UI culture is mapped to a game language.
                if (SteamIntegration.Available)
                    return SteamIntegration.Language;
                else
                    return CultureInfo.CurrentUICulture.ToGameLanguage();
            }
        }

        #region File I/O

        public void WriteToFile()
        {
            // File.Create replaces any existing settings file.
            using (FileStream fs = File.Create(SettingsFilePath))
            {
                // With leaveOpen set to true, the outer using block closes the FileStream after
                // the GZip stream is disposed and has flushed its compressed data.
                using (GZipStream gs = new GZipStream(fs, CompressionMode.Compress, true))
                {
                    using (BinaryWriter writer = new BinaryWriter(gs))
                    {
                        // The context writes the version header before Serialize writes any field.
                        Serialize(new LocalDataSerializeContext(writer));
                    }
                }
            }
        }

        public static void WriteBadFile(Exception error)
        {
            // With no file present there is nothing to move, and the method returns silently.
            if (!File.Exists(SettingsFilePath))
            {
                return;
            }
            else
            {
                // The new name is stamped with the current UTC tick count, for example
                // settings-bad-<ticks>.dat. After the move, the next ReadFromFile finds no file
                // and returns null.
                string badPath = string.Format("{0}-bad-{1}{2}", SettingsFileName, DateTime.UtcNow.Ticks, SettingsFileExtension);
                Log.Current.Error("Could not load local settings file, attempting to write bad file to "+badPath, error);
                File.Move(SettingsFilePath, badPath);
            }


        }

        public static LocalSettings ReadFromFile(GraphicsDeviceManager graphics)
        {
            // Null tells the caller that no settings exist yet. A corrupt or too-new file throws
            // instead.
            if (!File.Exists(SettingsFilePath))
            {
                return null;
            }
            LocalSettings result;
            using (FileStream fs = File.OpenRead(SettingsFilePath))
            {
                using (GZipStream gs = new GZipStream(fs, CompressionMode.Decompress, true))
                {
                    using (BinaryReader reader = new BinaryReader(gs))
                    {
                        LocalDataDeserializeContext context = new LocalDataDeserializeContext(reader);
                        // The object initializer assigns graphics after the private constructor
                        // runs, because that constructor reads only stream data.
                        result = new LocalSettings(context)
                        {
                            graphics = graphics
                        };
                    }
                }
            }
            return result;
        }

        private void Serialize(LocalDataSerializeContext context)
        {
            // Field order is four bools, two UInt16 sizes, language and typeSpeed as one byte
            // each, a bool, two floats and two nullable strings, then rumble for version 2 and
            // later.
            context.bw.Write(displayDamage);
            context.bw.Write(retrosity);
            context.bw.Write(vsync);
            context.bw.Write(isFullScreen);
            context.bw.Write(screenWidth);
            context.bw.Write(screenHeight);
            context.bw.Write((Byte)language);
            context.bw.Write((Byte)typeSpeed);
            context.bw.Write(friendlyFire);
            context.bw.Write(musicVolume);
            context.bw.Write(sfxVolume);
            context.bw.WriteNullableString(playerName);
            // A null string fills the slot that the reader reads and discards, keeping the fields
            // after it aligned.
            context.bw.WriteNullableString(null);
            if (context.Version >= 2)
            {
                context.bw.WriteBoolean(rumble);
            }
        }

        /// <summary>
        /// Reads in exactly the order Serialize writes; adding a field means adding it at the same
        /// position in both, guarded by a version check.
        /// </summary>
        private LocalSettings(LocalDataDeserializeContext context)
        {
            displayDamage = context.br.ReadBoolean();
            retrosity = context.br.ReadBoolean();
            vsync = context.br.ReadBoolean();
            isFullScreen = context.br.ReadBoolean();
            screenWidth = context.br.ReadUInt16();
            screenHeight = context.br.ReadUInt16();
            language = (Language)context.br.ReadByte();
            typeSpeed = (TypingSpeed)context.br.ReadByte();
            friendlyFire = context.br.ReadBoolean();
            musicVolume = context.br.ReadSingle();
            sfxVolume = context.br.ReadSingle();
            playerName = context.br.ReadNullableString();

            // The second string is read only to advance past its slot.
            context.br.ReadNullableString();

            if (context.Version >= 2)
            {
                // Rumble is read only when the header version is at least 2.
                rumble = context.br.ReadBoolean();
            }
        }

        public void SetFirstRunDefaultGraphicsSettings()
        {
            // The first run starts fullscreen at the desktop's current resolution, with vsync,
            // retrosity and damage display off.
            DisplayMode dm = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            isFullScreen = true;
            this.screenWidth = (UInt16)dm.Width;
            this.screenHeight = (UInt16)dm.Height;
            vsync = false;
            retrosity = false;
            displayDamage = false;
        }

        #endregion

        public void ScreenSizeChanged(int width, int height)
        {
            // The sizes are stored as UInt16 and are clamped to the minimum only when
            // ApplyGraphicsSettings next runs.
            this.screenWidth = (UInt16)width;
            this.screenHeight = (UInt16)height;
        }

        #region Graphics modes

        public bool ApplyGraphicsSettings()
        {
            // Sizes are clamped up to 360 by 224. For example, a stored 320 by 200 becomes 360 by
            // 224, and the clamped values are what Serialize writes later.
            if (screenWidth < 360)
                screenWidth = 360;
            if (screenHeight < 224)
                screenHeight = 224;

            // Back up the current graphics settings
            bool oldFullScreen = graphics.IsFullScreen;
            bool oldVsync = graphics.SynchronizeWithVerticalRetrace;
            int oldWidth = graphics.PreferredBackBufferWidth;
            int oldHeight = graphics.PreferredBackBufferHeight;

            // Set new graphics configuration
            graphics.IsFullScreen = this.isFullScreen;
            graphics.SynchronizeWithVerticalRetrace = this.vsync;
            graphics.PreferredBackBufferWidth = this.screenWidth;
            graphics.PreferredBackBufferHeight = this.screenHeight;

            // The new values are compared against the backed-up ones, so repeating a call with
            // unchanged settings returns false.
            bool graphicsStateChanged = oldFullScreen != graphics.IsFullScreen
                || oldVsync != graphics.SynchronizeWithVerticalRetrace
                || oldWidth != graphics.PreferredBackBufferWidth
                || !(oldHeight == graphics.PreferredBackBufferHeight);

            // Only re-apply changes if needed.
            if (graphicsStateChanged)
            {
                // Listeners are told before the device is reset and again after it.
                if (beforeGraphicsStateChangedEvent != null)
                    beforeGraphicsStateChangedEvent();

                graphics.ApplyChanges();

                if (graphicsStateChangedEvent != null)
                    graphicsStateChangedEvent();
            }

            // Returns true only when ApplyChanges was called.
            return graphicsStateChanged;
        }

        #endregion
    }
}
