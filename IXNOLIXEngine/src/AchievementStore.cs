/*
 * Tracks achievements and numeric stats declared at startup, and mirrors them to Steam, to Galaxy,
 * or to a memory-mapped local file when neither platform is usable. Callers declare every stat and
 * achievement, call FinishDeclarations, and then call Update each frame. Update retries the
 * backend load, notices when loading has finished and pushes pending changes. Until stats are
 * loaded, the public update calls do nothing and the queries return defaults. A stat change can
 * unlock a linked achievement, and each new unlock starts a countdown that later awards two
 * follow-on achievements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Galaxy.Api;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.LocalData;
using Steamworks;

namespace IXNOLIX.Engine
{
    public class AchievementStore
    {
        /// <summary>
        /// Chooses which field of the shared IntFloat storage holds a stat, and which overload of
        /// the backend get and set calls is used.
        /// </summary>
        enum StatType
        {
            Int,
            Float,
        }

        /// <summary>
        /// Both fields start at byte offset 0, so one 4-byte slot can be read as an int or as a
        /// float. Reading intValue after a float was stored gives that float's raw bit pattern, and
        /// the local file relies on this.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct IntFloat
        {
            [FieldOffset(0)]
            public int intValue;

            [FieldOffset(0)]
            public float floatValue;

            /// <summary>
            /// The implicit conversions let the DeclareStat initializers assign int or float min,
            /// max and default values straight into IntFloat fields.
            /// </summary>
            public static implicit operator IntFloat(int v)
            {
                return new IntFloat { intValue = v };
            }

            public static implicit operator IntFloat(float v)
            {
                return new IntFloat { floatValue = v };
            }
        }

        class Stat
        {
            /// <summary>
            /// min and max bound every write made through InternalWriteStat, and when a write lands
            /// exactly on max, the linked achievement is awarded.
            /// </summary>
            public IntFloat value;
            public IntFloat min;
            public IntFloat max;
            public StatType statType;
            public bool incrementOnly;
            /// <summary>
            /// Symbol of the achievement unlocked when this stat reaches max; it is set by
            /// DeclareAchievement.
            /// </summary>
            public string achievement;
            /// <summary>
            /// Index into localOffsets, taken from the idCount counter that stats and achievements
            /// share, so ids are unique across both dictionaries.
            /// </summary>
            public int id;
        }

        Dictionary<string, Stat> stats = new Dictionary<string, Stat>();

        class Achievement
        {
            public bool isAchieved;
            /// <summary>
            /// Set when the achievement is awarded and cleared by Visit; the local file does not
            /// store it, so it only lasts for the session.
            /// </summary>
            public bool isNew;
            public int id;
        }

        Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        /// <summary>
        /// Upper bound on key length accepted when parsing the local file; a longer record ends the
        /// parse.
        /// </summary>
        const int maxSymbolLength = 128;
        int idCount;


        /// <summary>
        /// Dictionary.Add throws when the same symbol is declared twice as a stat. Every
        /// declaration consumes one id, which must happen before StartInitLocalStorage sizes
        /// localOffsets from idCount.
        /// </summary>
        public void DeclareStat(string symbol, int min = int.MinValue, int max = int.MaxValue, int def = 0, bool incrementOnly = true)
        {
            stats.Add(symbol, new Stat { statType = StatType.Int, min = min, max = max, value = def, incrementOnly = incrementOnly, id = idCount++ } );
        }

        public void DeclareStat(string symbol, float min = float.MinValue, float max = float.MaxValue, float def = 0, bool incrementOnly = true)
        {
            stats.Add(symbol, new Stat { statType = StatType.Float, min = min, max = max, value = def, incrementOnly = incrementOnly, id = idCount++ });
        }

        /// <summary>
        /// The linked stat must already be declared. If it is not, an error is logged and the
        /// achievement is still registered, but without a stat link.
        /// </summary>
        public void DeclareAchievement(string symbol, string statSymbol = null)
        {
            achievements.Add(symbol, new Achievement { isAchieved = false, isNew = false, id = idCount++ });
            if (statSymbol != null)
            {
                Stat stat;
                if (stats.TryGetValue(statSymbol, out stat))
                {
                    stat.achievement = symbol;
                }
                else
                {
                    Log.Current.Error("Missing stat " + statSymbol + " for achievement " + symbol);
                }
            }
        }


        /// <summary>
        /// loadStorageStarted tells Update whether LoadStorage must be retried. statsLoaded gates
        /// all public reads and writes.
        /// </summary>
        bool finishedDeclarations, loadStorageStarted, statsLoaded;

        /// <summary>
        /// Steam takes priority, then Galaxy when it is in use and has not failed, and otherwise
        /// the local file. For Steam, a false result from RequestCurrentStats leaves
        /// loadStorageStarted false, so Update asks again on the next frame.
        /// </summary>
        void LoadStorage()
        {
            if (SteamIntegration.Available)
            {
                loadStorageStarted = SteamUserStats.RequestCurrentStats();
            }
            else if (GalaxyIntegration.InUse && !GalaxyIntegration.Failed)
            {
                // If Galaxy is not ready yet, returning without setting loadStorageStarted makes
                // Update call LoadStorage again later.
                if(GalaxyIntegration.Ready)
                {
                    // The flag registers the retrieve listener only once, even though this branch
                    // can run on several frames.
                    if(!createdGalaxyCallback)
                    {
                        createdGalaxyCallback = true;
                        GalaxyInstance.ListenerRegistrar().Register(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE, new GalaxyStatsAndAchievementsRetrieveCallback(GalaxyOnUserStatsReceived));
                    }

                    GalaxyInstance.Stats().RequestUserStatsAndAchievements();
                    loadStorageStarted = true;
                }
                else
                {
                    return;
                }

            }
            else
            {
                StartInitLocalStorage();
                loadStorageStarted = true;
            }

            // If any achievement is already marked achieved at this point, the countdown for the
            // secondary achievements is started.
            foreach (var k in achievements)
            {
                if (k.Value.isAchieved)
                {
                    secondaryAchievementTimer = SecondaryAchievementTime;
                    break;
                }
            }
        }

        /// <summary>
        /// With local storage, each write has already gone into the mapped view, so only the dirty
        /// flag is cleared. Steam and Galaxy need an explicit store call to commit the values set
        /// earlier.
        /// </summary>
        void WriteStorage()
        {
            if (!UseLocalStorage)
            {
                if (SteamIntegration.Available)
                {
                    SteamUserStats.StoreStats();
                }
                else if (GalaxyIntegration.Ready)
                {
                    GalaxyInstance.Stats().StoreStatsAndAchievements();
                }
            }

            dirty = false;
        }

        CGameID steamGameId;
        Callback<UserStatsReceived_t> statsReceivedKeepAlive;
        Callback<UserStatsStored_t> statsStoredKeepAlive;

        /// <summary>
        /// Results for any other game ID are ignored. Only an OK result copies backend values into
        /// the in-memory tables and marks stats as loaded.
        /// </summary>
        void SteamOnUserStatsReceived(UserStatsReceived_t args)
        {
            if (args.m_nGameID != (ulong)steamGameId)
            {
                return;
            }
            if (args.m_eResult == EResult.k_EResultOK)
            {
                foreach (var k in achievements)
                {
                    // Backend achievement names are the local symbol plus the suffix, while stats
                    // use their symbol unchanged.
                    var symbol = k.Key + BackendAchievementSuffix;
                    if (!SteamUserStats.GetAchievement(symbol, out k.Value.isAchieved))
                    {
                        Log.Current.Warn("Could not get achievement {0} from Steam", symbol);
                    }
                }

                foreach (var k in stats)
                {
                    bool success;
                    switch (k.Value.statType)
                    {
                        // Steam writes directly into the IntFloat field that matches the declared
                        // stat type.
                        case StatType.Int: success = SteamUserStats.GetStat(k.Key, out k.Value.value.intValue); break;
                        case StatType.Float: success = SteamUserStats.GetStat(k.Key, out k.Value.value.floatValue); break;
                        default: continue;
                    }
                    if (!success)
                    {
                        Log.Current.Warn("Could not get stat {0} from Steam", k.Key);
                    }
                }

                statsLoaded = true;
            }
            else
            {
                Log.Current.Warn("SteamOnUserStatsReceived failed");
            }
        }

        void SteamOnUserStatsStored(UserStatsStored_t args)
        {
            if (args.m_nGameID != (ulong)steamGameId)
            {
                return;
            }
            // An OK store needs no action, because the in-memory values already match what was
            // sent.
            if (args.m_eResult == EResult.k_EResultOK)
            {
            }
            else if (args.m_eResult == EResult.k_EResultInvalidParam)
            {
                //Some stats could not be validated, fetch all stats again.
                Log.Current.Warn("SteamOnUserStatsStored - some failed to validate");

                // Runs the receive handler with a made-up OK result, which reloads every
                // achievement and stat from Steam's current values so that rejected values are
                // replaced.
                SteamOnUserStatsReceived(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_nGameID = (ulong)steamGameId });
            }
            else
            {
                Log.Current.Warn("SteamOnUserStatsStored failed");
            }
        }

		/// <summary>
		/// Called by the Galaxy listener on a successful retrieve. The get calls here are not
		/// checked for failure, and this handler always sets statsLoaded.
		/// </summary>
		void GalaxyOnUserStatsReceived()
		{
            foreach (var k in achievements)
            {
                var symbol = k.Key + BackendAchievementSuffix;
                // The unlock time is required by the Galaxy call but is not used.
                uint defaultsetUnlockTime = 0;
                GalaxyInstance.Stats().GetAchievement(symbol, ref k.Value.isAchieved, ref defaultsetUnlockTime);
            }

            foreach (var k in stats)
            {
                switch (k.Value.statType)
                {
                    case StatType.Int:
                        // This one stat is never read from Galaxy and keeps its declared default.
                        // InternalWriteStat also skips it when writing to Galaxy.
                        if(k.Key != "BuyEverythingPawnShop")
                            k.Value.value.intValue = GalaxyInstance.Stats().GetStatInt(k.Key);
                        break;
                    case StatType.Float: 
                        k.Value.value.floatValue = GalaxyInstance.Stats().GetStatFloat(k.Key); 
                        break;
                }
            }

            statsLoaded = true;
		}
        /// <summary>
        /// Byte offset in the mapped file of each record's 4-byte value, indexed by stat or
        /// achievement id.
        /// </summary>
        long[] localOffsets;
        /// <summary>
        /// localView is assigned only at the end of InitLocalStorageOffThread, so local storage
        /// counts as in use only after the file is fully laid out.
        /// </summary>
        bool UseLocalStorage { get { return localView != null; } }
        MemoryMappedViewAccessor localView;
        System.Threading.Tasks.Task setupLocalStorage;

        /// <summary>
        /// Must run after every declaration, because the offset array is sized from idCount. The
        /// file work runs on a thread-pool task that Update polls.
        /// </summary>
        void StartInitLocalStorage()
        {
            localOffsets = new long[idCount];
            setupLocalStorage = Task.Factory.StartNew(InitLocalStorageOffThread);
        }

        /// <summary>
        /// Each record holds a key length (short), a kind flag (short, 1 for an achievement), the
        /// key characters padded to an even count, and a 4-byte value. A zero int marks the end.
        /// The four header bytes and the padded name are both multiples of four, so each value
        /// stays 4-byte aligned.
        /// </summary>
        void InitLocalStorageOffThread()
        {
            var platformSettingsDir = LocalSettings.GetPlatformSettingsDir();
            var localStatsPath = Path.Combine(platformSettingsDir, "stats.dat");

            long neededFileLength = 0;
            foreach (var k in achievements.Keys)
            {
                // For example, a 5-character key rounds up to 6 chars, giving 2 + 2 + 12 + 4 = 20
                // bytes.
                neededFileLength += sizeof(short) + sizeof(short) + ((k.Length + 1) & ~1) * sizeof(char) + sizeof(int);
            }
            foreach (var k in stats.Keys)
            {
                neededFileLength += sizeof(short) + sizeof(short) + ((k.Length + 1) & ~1) * sizeof(char) + sizeof(int);
            }
            neededFileLength += sizeof(int);

            long existingFileLength = 0;
            if (File.Exists(localStatsPath))
            {
                existingFileLength = new FileInfo(localStatsPath).Length;
            }

            // The mapping is never smaller than the existing file, so a file written with more
            // declarations is not truncated.
            long fileLength = Math.Max(existingFileLength, neededFileLength);

            // Unnamed: named maps exist only on Windows.
            var gz = MemoryMappedFile.CreateFromFile(localStatsPath, FileMode.OpenOrCreate, null, fileLength);
            // The accessor spans the whole mapped file, so every read and write below uses
            // absolute byte offsets from its start.
            var view = gz.CreateViewAccessor();

            if (existingFileLength > 0)
            {
                long readPtr = 0;
                var keyDataChars = new char[maxSymbolLength];
                for (;;)
                {
                    var keyLength = view.ReadInt16(readPtr);
                    // Parsing stops at the zero terminator, at a length outside
                    // 1..maxSymbolLength, or when the padded name plus 12 more bytes would run
                    // past the old file length. Values read before that point are kept.
                    if (keyLength == 0 || keyLength < 0 || keyLength > maxSymbolLength || readPtr + ((keyLength + 1) & ~1) * sizeof(char) + 3 * sizeof(int) > existingFileLength)
                    {
                        break;
                    }
                    readPtr += sizeof(short);
                    var isAchievement = view.ReadInt16(readPtr) != 0;
                    readPtr += sizeof(short);
                    var readNames = view.ReadArray<char>(readPtr, keyDataChars, 0, keyLength);
                    if (readNames != keyLength)
                    {
                        break;
                    }
                    var symbol = new string(keyDataChars, 0, keyLength);

                    readPtr += ((keyLength + 1) & ~1) * sizeof(char);
                    // Records are matched by name, so their order in the old file does not matter.
                    // Names no longer declared are skipped.
                    if (isAchievement)
                    {
                        Achievement achievement;
                        if (achievements.TryGetValue(symbol, out achievement))
                        {
                            achievement.isAchieved = view.ReadInt32(readPtr) != 0;
                        }
                    }
                    else
                    {
                        Stat stat;
                        if (stats.TryGetValue(symbol, out stat))
                        {
                            // Float stats are restored through intValue as well, which puts back
                            // the stored float bit pattern unchanged.
                            stat.value.intValue = view.ReadInt32(readPtr);
                        }
                    }
                    readPtr += sizeof(int);
                }
            }

            // The file is then rewritten from the start with every declared stat followed by every
            // achievement, including values just loaded. The offset of each value is recorded so
            // later updates can overwrite it in place.
            long writePtr = 0;
            foreach (var k in stats)
            {
                view.Write(writePtr, (short)k.Key.Length); writePtr += sizeof(short);
                view.Write(writePtr, (short)0); writePtr += sizeof(short);
                for (int i = 0; i < k.Key.Length; i++)
                {
                    view.Write(writePtr + i * sizeof(char), k.Key[i]);
                }
                writePtr += ((k.Key.Length + 1) & ~1) * sizeof(char);
                view.Write(writePtr, k.Value.value.intValue);
                localOffsets[k.Value.id] = writePtr;
                writePtr += sizeof(int);
            }
            foreach (var k in achievements)
            {
                view.Write(writePtr, (short)k.Key.Length); writePtr += sizeof(short);
                view.Write(writePtr, (short)1); writePtr += sizeof(short);
                for (int i = 0; i < k.Key.Length; i++)
                {
                    view.Write(writePtr + i * sizeof(char), k.Key[i]);
                }
                writePtr += ((k.Key.Length + 1) & ~1) * sizeof(char);
                view.Write(writePtr, k.Value.isAchieved ? 1 : 0);
                localOffsets[k.Value.id] = writePtr;
                writePtr += sizeof(int);
            }
            // The zero terminator after the last record ends parsing on the next load. Any longer
            // old data past it is ignored.
            view.Write(writePtr, 0);

            localView = view;
        }

        /// <summary>
        /// Overwrites the 4-byte value slot of one record in the mapped view; no flush is done
        /// here.
        /// </summary>
        void WriteLocalStorage(int id, int value)
        {
            localView.Write(localOffsets[id], value);
        }

        // Call this once after all Declare* calls have been done and before any other methods.
        public void FinishDeclarations()
        {
            // The Steam callbacks are created before LoadStorage, so the reply to the stats
            // request can be delivered.
            finishedDeclarations = true;

            if (SteamIntegration.Available)
            {
                steamGameId = new CGameID(SteamUtils.GetAppID());

                // Held in fields so the callback objects stay referenced for as long as the store
                // exists.
                statsReceivedKeepAlive = Callback<UserStatsReceived_t>.Create(SteamOnUserStatsReceived);
                statsStoredKeepAlive = Callback<UserStatsStored_t>.Create(SteamOnUserStatsStored);
            }

            LoadStorage();
        }

        private bool createdGalaxyCallback = false;
        private bool dirty;

        /// <summary>
        /// Must be called regularly; it is the only place where a deferred load is retried and
        /// where pending changes are committed.
        /// </summary>
        public void Update()
        {
            if (!loadStorageStarted)
            {
                LoadStorage();
            }
            // IsCompleted is checked first, so Wait never blocks the caller. If the task faulted,
            // Wait rethrows its exception here.
            if (!statsLoaded && (setupLocalStorage != null && setupLocalStorage.IsCompleted))
            {
                setupLocalStorage.Wait();
                statsLoaded = true;
            }

            // Changes made before loading cannot occur, because every mutator returns early until
            // statsLoaded is true.
            if (statsLoaded && dirty)
            {
                WriteStorage();
            }


            UpdateSecondaryAchievements();
        }

        /// <summary>
        /// Counts down once per Update call while stats are loaded.
        /// </summary>
        int secondaryAchievementTimer;
        int SecondaryAchievementTime { get { return 100; } } // time after any other achievement that ribbon finder and modern day trophy hunter will be checked for being awarded
        /// <summary>
        /// When the countdown reaches zero, RibbonFinder is awarded if still locked and the timer
        /// is set to 460. For example, an unlock starts the timer at 100; 100 updates later
        /// RibbonFinder is awarded, and 460 updates after that ModernDayTrophyHunter is.
        /// </summary>
        void UpdateSecondaryAchievements()
        {
            if (!statsLoaded)
            {
                return;
            }
            if (secondaryAchievementTimer > 0)
            {
                --secondaryAchievementTimer;
                if (secondaryAchievementTimer == 0)
                {
                    Achievement achievement;
                    if (achievements.TryGetValue(Symbols.RibbonFinder, out achievement) && !achievement.isAchieved)
                    {
                        InternalAwardAchievement(Symbols.RibbonFinder, achievement);
                        secondaryAchievementTimer = 460;
                    }
                    else if (achievements.TryGetValue(Symbols.ModernDayTrophyHunter, out achievement) && !achievement.isAchieved)
                    {
                        InternalAwardAchievement(Symbols.ModernDayTrophyHunter, achievement); // achievement cannot be null here
                    }
                }
            }
        }

        public event Action<string> ReceiveAchievement;

        /// <summary>
        /// Shared by Achieve and the secondary countdown. Subscribers are notified before the
        /// backend is updated. The first backend that applies is used, in order: local file, Steam,
        /// Galaxy.
        /// </summary>
        void InternalAwardAchievement(string symbol, Achievement achievement)
        {
            achievement.isAchieved = true;
            achievement.isNew = true;

            if (ReceiveAchievement != null)
            {
                ReceiveAchievement.Invoke(symbol);
            }

            if (UseLocalStorage)
            {
                WriteLocalStorage(achievement.id, 1);
            }
            else if (SteamIntegration.Available)
            {
                SteamUserStats.SetAchievement(symbol + BackendAchievementSuffix);
            }
            else if (GalaxyIntegration.Ready)
            { 
                GalaxyInstance.Stats().SetAchievement(symbol + BackendAchievementSuffix);
            }

            // Marks the change for the next WriteStorage. This method does not restart the
            // secondary timer itself.
            dirty = true;
        }

        const string BackendAchievementSuffix = "_Achievement";

        /// <summary>
        /// Only a newly awarded achievement restarts the secondary countdown; awarding an
        /// achievement that is already unlocked changes nothing.
        /// </summary>
        public void Achieve(string symbol)
        {
            if (!statsLoaded)
            {
                return;
            }

            Achievement achievement;
            if (achievements.TryGetValue(symbol, out achievement))
            {
                if (!achievement.isAchieved)
                {
                    InternalAwardAchievement(symbol, achievement);
                    secondaryAchievementTimer = SecondaryAchievementTime;
                }
            }
            else
            {
                Log.Current.Error("Missing achievement " + symbol);
            }
        }


        /// <summary>
        /// Returns null and logs an error for an unknown symbol or for a type mismatch, so callers
        /// only need a null check.
        /// </summary>
        Stat TryGetStat(string symbol, StatType type)
        {
            Stat stat;
            if (stats.TryGetValue(symbol, out stat))
            {
                if (stat.statType != type)
                {
                    Log.Current.Error("Incorrect stat type for stat " + symbol);
                    return null;
                }

                return stat;
            }
            else
            {
                Log.Current.Error("Missing stat " + symbol);
                return null;
            }
        }

        /// <summary>
        /// With incrementOnly, a lower value is dropped before any range limit is applied; for
        /// example, value 10 with a request of 7 leaves 10. The backend write happens even when the
        /// value did not change.
        /// </summary>
        void InternalWriteStat(string symbol, Stat stat, int newValue)
        {
            if (stat.incrementOnly && newValue < stat.value.intValue)
            {
                return;
            }

            newValue = newValue.Clamp(stat.min.intValue, stat.max.intValue);

            if (stat.value.intValue != newValue)
            {
                dirty = true;
            }
            stat.value.intValue = newValue;

            if (UseLocalStorage)
            {
                WriteLocalStorage(stat.id, stat.value.intValue);
            }
            else if (SteamIntegration.Available)
            {
                SteamUserStats.SetStat(symbol, stat.value.intValue);
            }
            else if (GalaxyIntegration.Ready)
            {
                if(symbol != "BuyEverythingPawnShop")
                    GalaxyInstance.Stats().SetStatInt(symbol, stat.value.intValue);
            }

            // The link is checked against the stored value, so a request above max that Clamp
            // brings down to max also awards the achievement.
            if (stat.achievement != null && newValue == stat.max.intValue)
            {
                Achieve(stat.achievement);
            }
        }

        void InternalWriteStat(string symbol, Stat stat, float newValue)
        {
            if (stat.incrementOnly && newValue < stat.value.floatValue)
            {
                return;
            }

            // For example, with max 10 and value 8, adding 5 gives 13, which is clamped to 10;
            // that equals max, so the linked achievement is awarded below.
            newValue = MathHelper.Clamp(newValue, stat.min.floatValue, stat.max.floatValue);

            if (stat.value.floatValue != newValue)
            {
                dirty = true;
            }
            stat.value.floatValue = newValue;

            if (UseLocalStorage)
            {
                // The local file stores the float's bit pattern through intValue, which matches
                // how InitLocalStorageOffThread reads it back.
                WriteLocalStorage(stat.id, stat.value.intValue);
            }
            else if (SteamIntegration.Available)
            {
                SteamUserStats.SetStat(symbol, stat.value.floatValue);
            }
            else if(GalaxyIntegration.Ready)
            {
                GalaxyInstance.Stats().SetStatFloat(symbol, stat.value.floatValue);
            }

            if (stat.achievement != null && newValue == stat.max.floatValue)
            {
                Achieve(stat.achievement);
            }
        }


        /// <summary>
        /// Shorthand for adding 1 to an int stat; it has the same loading and type checks as
        /// AddToStat.
        /// </summary>
        public void IncrementStat(string symbol)
        {
            AddToStat(symbol, 1);
        }

        public void AddToStat(string symbol, int value)
        {
            if (!statsLoaded)
            {
                return;
            }

            var stat = TryGetStat(symbol, StatType.Int);

            if (stat != null)
            {
                // The sum is then subject to the incrementOnly rule, so a negative amount is
                // dropped for an increment-only stat.
                InternalWriteStat(symbol, stat, stat.value.intValue + value);
            }
        }

        public void AddToStat(string symbol, float value)
        {
            if (!statsLoaded)
            {
                return;
            }

            var stat = TryGetStat(symbol, StatType.Float);

            if (stat != null)
            {
                InternalWriteStat(symbol, stat, stat.value.floatValue + value);
            }
        }

        public void SetStat(string symbol, int value)
        {
            if (!statsLoaded)
            {
                return;
            }

            var stat = TryGetStat(symbol, StatType.Int);

            if (stat != null)
            {
                InternalWriteStat(symbol, stat, value);
            }
        }

        public void SetStat(string symbol, float value)
        {
            if (!statsLoaded)
            {
                return;
            }

            var stat = TryGetStat(symbol, StatType.Float);

            if (stat != null)
            {
                InternalWriteStat(symbol, stat, value);
            }
        }

        /// <summary>
        /// Returns 0 before loading, for a missing stat or for a float stat, so these cases look
        /// the same as a stored 0.
        /// </summary>
        public int ReadStatInt32(string symbol)
        {
            if (!statsLoaded)
            {
                return 0;
            }

            Stat stat = TryGetStat(symbol, StatType.Int);

            if (stat != null)
            {
                return stat.value.intValue;
            }
            else
            {
                return 0;
            }
        }

        public bool IsAchieved(string symbol)
        {
            if (!statsLoaded)
            {
                return false;
            }

            Achievement achievement;
            if (achievements.TryGetValue(symbol, out achievement))
            {
                return achievement.isAchieved;
            }
            return false;
        }

        /// <summary>
        /// True only for an achievement whose new flag has been cleared, or one that was never
        /// awarded in this session. Unknown symbols and the not-loaded state give false.
        /// </summary>
        public bool IsVisited(string symbol)
        {
            if (!statsLoaded)
            {
                return false;
            }

            Achievement achievement;
            if (achievements.TryGetValue(symbol, out achievement))
            {
                return !achievement.isNew;
            }
            return false;
        }

        /// <summary>
        /// Clearing the new flag only for achieved entries keeps a later award able to mark it new
        /// again.
        /// </summary>
        public void Visit(string symbol)
        {
            if (!statsLoaded)
            {
                return;
            }

            Achievement achievement;
            if (achievements.TryGetValue(symbol, out achievement))
            {
                if (achievement.isAchieved)
                {
                    achievement.isNew = false;
                }
            }
        }

        /// <summary>
        /// Becomes true once a backend load succeeds or the local file task finishes.
        /// </summary>
        public bool Ready { get { return statsLoaded; } }

        delegate void CallbackType();
        /// <summary>
        /// Adapts the Galaxy listener interface to a parameterless delegate. A failed retrieve only
        /// logs, so statsLoaded stays false.
        /// </summary>
        class GalaxyStatsAndAchievementsRetrieveCallback : IUserStatsAndAchievementsRetrieveListener
        {
            CallbackType callback;
            public GalaxyStatsAndAchievementsRetrieveCallback(CallbackType callback)
            {
                this.callback = callback;
            }

            public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
            {
                Log.Current.Warn("Failed to load stats and achievements from Galaxy");
            }

            public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
            {
                callback();
            }
        } 
	}
}
