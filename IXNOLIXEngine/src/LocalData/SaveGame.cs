/*
 * Stores a player's progress as GZip-compressed binary files in a Saves folder under the current
 * directory, and reads them back while migrating older format versions. Writing runs WriteToFile,
 * then SaveFile, then Serialize, through a SaveGameSerializeContext that writes the version int
 * before anything else. Reading runs ReadFromFile into SaveGameDeserializeContext, which consumes
 * and checks that int, and then into the private constructor, which reads fields in the same order
 * and branches on Version. A preview read stops after the character slots, the level behaviour
 * name and the percent complete. SaveLocally and the AutoSave triggers copy live game state from
 * local settings into the current save and write it. Most triggers first set the level and spawn
 * to resume at.
 */
using System;
using Path = System.IO.Path;
using System.Collections.Generic;
using System.Linq;
using IXNOLIX.Engine.Unlocks;
using System.IO;
using IXNOLIX.Engine.Story;
using System.IO.Compression;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Serialization;

namespace IXNOLIX.Engine.LocalData
{
	/// <summary>
	/// Bundles the reader and definitions handed to every deserializer. Its constructor consumes
	/// the leading version int, so it must be built before any other field is read, and Version
	/// then selects which legacy layout branches apply.
	/// </summary>
	public class SaveGameDeserializeContext
	{
		public readonly BinaryReader br;
		public readonly Definitions definitions;
		public int Version { get; private set; }

		public SaveGameDeserializeContext(BinaryReader br, Definitions definitions)
		{
			this.br = br;
			this.definitions = definitions;
			this.Version = br.ReadInt32();
			// Older versions are accepted and migrated by the readers. Only a version above
			// formatVersion is rejected: a file stamped 15 throws here before any data is read.
			if (Version > SaveGameSerializeContext.formatVersion)
				throw new Exception("Tried to load Save with a version that is too new");
		}
	}

	/// <summary>
	/// Constructing this writes the version header to the writer immediately. Serialize methods
	/// then consult Version to decide which optional sections to emit.
	/// </summary>
	public class SaveGameSerializeContext
	{
		public readonly BinaryWriter bw;
		public readonly Definitions definitions;
		public const int formatVersion = 14;
		public int Version { get; private set; }

		public SaveGameSerializeContext(BinaryWriter bw, Definitions definitions, int version = SaveGameSerializeContext.formatVersion)
		{
			this.bw = bw;
			this.definitions = definitions;
			// Versions below 13 can be read but not written, because Serialize always writes the
			// four-slot layout that readers expect only from version 13 on. Both 13 and 14 are
			// writable.
			if (version < 13)
				throw new Exception("Cannot write old format files!");

			this.Version = version;
			bw.Write(Version);
		}
	}

	public class SaveGame
	{
		/// <summary>
		/// The beta starting point. AutoSaveLocallyAfterFlashback reuses it as the place to resume.
		/// </summary>
		public const string BetaDefaultSaveGameLevel = "levels\\rchs-level-1";
		public const string BetaDefaultSaveGameSpawn = "RCHSGym";

		public const string DefaultSaveGameLevel = "cutscenes\\flashback-start";
		/// <summary>
		/// This null is passed straight into StoryProgress.lastLevelTargetSpawn for a non-beta new
		/// game.
		/// </summary>
		public const string DefaultSaveGameSpawn = null;

		public const string SaveFileName = "savegame";
		public const string SaveFileExtension = ".sav";

		/// <summary>
		/// A relative folder name. GetSavesDirectory combines it with the current directory, while
		/// SaveFile and ReadFromFile combine it directly with the file name, so all of them depend
		/// on the working directory.
		/// </summary>
		public static readonly string SavesDirectory = GetPlatformSaveDir();
		/// <summary>
		/// Four slots indexed by player number. Serialize and the deserializing constructor each
		/// walk all four.
		/// </summary>
		public readonly SelectedCharacter[] selectedCharacters = new SelectedCharacter[4];
		public string lastLevelBehaviour;
		/// <summary>
		/// These are cached copies of storyProgress values, refreshed by WriteToFile. They are
		/// stored ahead of the full data so that a preview read can show them without loading story
		/// progress.
		/// </summary>
		public byte storyPercentComplete;
		/// <summary>
		/// Holds the bare file name inside SavesDirectory. When it is null, empty or whitespace,
		/// SaveFile picks a savegameN.sav name.
		/// </summary>
		public string filename;
		public Common.Language language;
		public StoryProgress storyProgress;
		/// <summary>
		/// Either null or, when read back, an array of 12 entries. Serialize writes a presence flag
		/// followed by 12 nullable strings.
		/// </summary>
		public string[] customNames;
		public UnlockCollection unlocks;

		/// <summary>
		/// Falls back to a fresh CharacterType.Kunio selection when slot 0 does not hold a valid
		/// character.
		/// </summary>
		public SelectedCharacter FirstSelectedCharacterOrDefault
		{
			get
			{
				if (selectedCharacters[0].Valid)
					return selectedCharacters[0];
				else
					return new SelectedCharacter(CharacterType.Kunio);
			}
		}

		public SaveGame()
		{
		}

		private static string GetPlatformSaveDir()
		{
			return "Saves";
		}

		/// <summary>
		/// Builds an in-memory save only; nothing is written until WriteToFile is called. Because
		/// filename stays null, the first write picks a numbered name.
		/// </summary>
		public static SaveGame NewGame(Definitions definitions, Common.Language language, bool beta, bool exclusiveKunioRiki)
		{
			Level lastLevel; string lastLevelTargetSpawn;
			if (beta)
			{
				lastLevel = definitions.levels[BetaDefaultSaveGameLevel];
				lastLevelTargetSpawn = BetaDefaultSaveGameSpawn;
			}
			else
			{
				lastLevel = definitions.levels[DefaultSaveGameLevel];
				lastLevelTargetSpawn = DefaultSaveGameSpawn;
			}

			var storyProgress = new StoryProgress { lastLevel = lastLevel, lastLevelTargetSpawn = lastLevelTargetSpawn };
			// Beta games start at the beta level, so the act 1 story conditions are set up front
			// as well.
			if (beta)
				storyProgress.SetAct1Conditions();

			var saveGame = new SaveGame { language = language, storyProgress = storyProgress };
			saveGame.unlocks = new UnlockCollection();
			saveGame.unlocks.HasExclusiveKunioAndRiki = exclusiveKunioRiki;
			saveGame.unlocks.UnlockDefaultHeros();

			// Select characters for each slot (either for online game or to start local players with if all the player characters are unlocked)
			saveGame.selectedCharacters[0] = new SelectedCharacter(CharacterType.Kunio);
			// The slots alternate between the two types, so players 1 to 4 start with two of each.
			saveGame.selectedCharacters[1] = new SelectedCharacter(CharacterType.Riki);
			saveGame.selectedCharacters[2] = new SelectedCharacter(CharacterType.Kunio);
			saveGame.selectedCharacters[3] = new SelectedCharacter(CharacterType.Riki);

			return saveGame;
		}

		#region List loading
		/// <summary>
		/// Reads every save in sorted order using full, non-preview deserialization. Files whose
		/// name contains "bad" are skipped. Any file that throws is logged and left out, so one
		/// unreadable save does not hide the others.
		/// </summary>
		public static List<SaveGame> LoadSaveGamePreviews(Definitions definitions)
		{
			var sortedFiles = GetSortedSaveFiles();

			List<SaveGame> saveGames = new List<SaveGame>();
			foreach (var f in sortedFiles)
			{
				if (f.Name.Contains("bad"))
					continue;

				try
				{
					bool exclusiveKunioRiki = false;
					// Both flags are false, so each read takes the full path: it unlocks default
					// heroes and merges backpacks with the exclusive-character flag off.
					bool preview = false;
					var saveGame = SaveGame.ReadFromFile(definitions, f.FullName, exclusiveKunioRiki, preview);
					saveGames.Add(saveGame);
				}
				catch (Exception ex)
				{
					Log.Current.WarnException("Failed to load save file " + f.FullName, ex);
				}
			}
			return saveGames;
		}

		/// <summary>
		/// Returns the number from a name of the form savegame&lt;digits&gt;.sav, and int.MaxValue
		/// for anything else. For example, "savegame12.sav" gives 12. "savegame1a.sav" hits a
		/// non-digit and gives int.MaxValue. "savegame.sav" leaves an empty string that TryParse
		/// rejects, and a digit run too large for int also fails to parse.
		/// </summary>
		static int GetFileNameNumber(string filename)
		{
			if (filename.StartsWith(SaveFileName) && filename.EndsWith(SaveFileExtension))
			{
				// i marks where the extension begins, so only the characters between the prefix
				// and the extension are checked.
				for (int i = filename.Length - SaveFileExtension.Length, charIndex = SaveFileName.Length; charIndex < i; charIndex++)
				{
					if (filename[charIndex] < '0' || filename[charIndex] > '9')
						return int.MaxValue;
				}
				string number = filename.Substring(SaveFileName.Length, filename.Length - SaveFileName.Length - SaveFileExtension.Length);
				int result;
				if (int.TryParse(number, out result))
					return result;
			}
			return int.MaxValue;
		}

		static FileInfo[] GetRawSaveFileList()
		{
			var saveDir = GetSavesDirectory();
			var dirInfo = new DirectoryInfo(saveDir);
			// The pattern filters on the extension only; whether a name is a numbered save is
			// decided later by GetFileNameNumber.
			return dirInfo.GetFiles("*" + SaveFileExtension);
		}

		/// <summary>
		/// Gets save file list sorted by number, then by name, which means old saves ('savegame123.sav') are at the front of the list, sorted by number
		/// and new saves ('Kunio_1450213127.sav') are at the end sorted alphabetically and comparatively rare (as X number of last saves are backed up on the client)
		/// </summary>
		static IEnumerable<FileInfo> GetSortedSaveFiles()
		{
			// Numbered saves sort ascending by number. Every other name maps to int.MaxValue and
			// so falls into a single trailing group ordered by name, for example savegame2.sav,
			// savegame10.sav, a.sav, b.sav.
			FileInfo[] files = GetRawSaveFileList();
			return files
				.OrderBy(fi => GetFileNameNumber(fi.Name))
				.ThenBy(fi => fi.Name);
		}

		/// <summary>
		/// Takes the highest numbered save and adds one, returning 1 when there are no numbered
		/// saves. For example, savegame3.sav and savegame7.sav give 8; gaps are not reused.
		/// </summary>
		static int GetNextSaveFileIndex()
		{
			// Auto-generate savegame filename
			int nextIndex = 0;
			var files = GetRawSaveFileList();
			foreach (var f in files)
			{
				int number = GetFileNameNumber(f.Name);
				// Excluding int.MaxValue keeps non-numbered names out of the maximum. Without it,
				// the returned value would overflow to int.MinValue.
				if (number > nextIndex && number < int.MaxValue)
					nextIndex = number;
			}

			// Generate file name
			return nextIndex + 1;
		}

		public static string GetSavesDirectory()
		{
			string cwd = Environment.CurrentDirectory;
			string saveDir = Path.Combine(cwd, SavesDirectory);
			if (!Directory.Exists(saveDir))
				Directory.CreateDirectory(saveDir);
			return saveDir;
		}
		#endregion

		#region File IO
		public void WriteToFile(Definitions definitions)
		{
			// Refreshes the cached preview fields before writing, so that a preview read matches
			// the story data. storyProgress and its lastLevel must be set at this point.
			this.lastLevelBehaviour = storyProgress.lastLevel.behaviourName;
			this.storyPercentComplete = storyProgress.PercentComplete;

			SaveFile(definitions);
		}

		void SaveFile(Definitions definitions)
		{
			if (string.IsNullOrWhiteSpace(filename))
			{
				// Auto-generate savegame filename
				int nextIndex = GetNextSaveFileIndex();
				// The assignment inside the condition sets filename on every probe, so when the
				// loop ends it holds the first name that does not yet exist. For example, if the
				// highest saved index is 7, savegame8.sav is tried; if that exists, savegame9.sav
				// is tried, and so on.
				while (File.Exists(Path.Combine(SavesDirectory, this.filename = SaveFileName + nextIndex + SaveFileExtension)))
					nextIndex++;
			}

			// File.Create truncates an existing file, so saving with a set filename overwrites
			// that save. Disposal runs innermost first, so the writer and GZip stream flush before
			// the file closes. leaveOpen true stops the GZip stream from closing fs, which its own
			// using statement then closes.
			using (var fs = File.Create(Path.Combine(SavesDirectory, this.filename)))
			using (GZipStream gzs = new System.IO.Compression.GZipStream(fs, CompressionMode.Compress, true))
			using (var bw = new System.IO.BinaryWriter(gzs))
			{
				// The context writes the version header first. Serialize then writes the body in
				// the order the private constructor reads it.
				Serialize(new SaveGameSerializeContext(bw, definitions));
			}
		}

		/// <summary>
		/// Only the file-name part of path is used, and the file is always opened from
		/// SavesDirectory. Preview reads return before unlocks exist, which is why the unlock
		/// fix-ups run only for full reads.
		/// </summary>
		public static SaveGame ReadFromFile(Definitions definitions, string path, bool exclusiveKunioRiki, bool preview)
		{
			var filename = Path.GetFileName(path);

			using (var fs = File.OpenRead(Path.Combine(SavesDirectory, filename)))
			using (var zip = new GZipStream(fs, CompressionMode.Decompress, true))
			using (var br = new BinaryReader(zip))
			{
				var context = new SaveGameDeserializeContext(br, definitions);
				var saveGame = new SaveGame(context, preview);
				saveGame.filename = filename;
				if (!preview)
				{
					// Default heroes are re-unlocked on every full load, so a save lacking them
					// still gets them. The exclusive flag comes from the caller, not from the
					// file.
					saveGame.unlocks.UnlockDefaultHeros();
					saveGame.unlocks.HasExclusiveKunioAndRiki = exclusiveKunioRiki;
					saveGame.unlocks.MergeBackpacksOffline();
				}
				return saveGame;
			}
		}

		/// <summary>
		/// Serializes this save to uncompressed memory and reads it back through the private
		/// constructor. It then serializes the copy into a MemoryCompareStream built over the first
		/// buffer, which receives identical bytes only if the reading and writing orders agree.
		/// Nothing touches disk.
		/// </summary>
		public void RoundTripCheck(Definitions definitions)
		{
			var stream = new MemoryStream();
			var bw = new BinaryWriter(stream);
			var serializeContext = new SaveGameSerializeContext(bw, definitions);
			Serialize(serializeContext);

			var buffer = stream.ToArray();
			var br = new BinaryReader(new MemoryStream(buffer));
			var deserializeContext = new SaveGameDeserializeContext(br, definitions);
			var saveGame = new SaveGame(deserializeContext, false);

			var compareStream = new MemoryCompareStream(buffer);
			var compareWriter = new BinaryWriter(compareStream);
			var compareContext = new SaveGameSerializeContext(compareWriter, definitions);
			saveGame.Serialize(compareContext);
		}

		/// <summary>
		/// After the version int, the layout is: four slot entries (a type byte and a skin value),
		/// the nullable level behaviour, the percent byte, the language byte, unlocks, story
		/// progress, and, from version 12, a flag followed by 12 nullable names. The constructor
		/// reads the same sequence, so a change here needs the matching change there.
		/// </summary>
		void Serialize(SaveGameSerializeContext context)
		{
			for (int i = 0; i < selectedCharacters.Length; i++)
			{
				context.bw.Write((byte)this.selectedCharacters[i].characterType);
				context.bw.Write(this.selectedCharacters[i].skinIndex);
			}

			context.bw.WriteNullableString(this.lastLevelBehaviour);
			context.bw.Write(storyPercentComplete);
			context.bw.Write((byte)this.language);
			unlocks.Serialize(context);
			this.storyProgress.Serialize(context);

			// Version 12 added custom name list
			if (context.Version >= 12 &&
				context.bw.WriteBoolean(this.customNames != null))
			{
				// Exactly 12 names follow the flag, matching the fixed-size loop in the
				// constructor.
				for (int i = 0; i < 12; i++)
					context.bw.WriteNullableString(this.customNames[i]);
			}
		}

		/// <summary>
		/// Reads fields in the same order Serialize writes them. Below version 13, a legacy header
		/// and a per-character unlock list are converted; from 13 on, the slot layout is read
		/// directly. With preview true it stops after the percent byte, leaving language, unlocks,
		/// storyProgress and customNames unset.
		/// </summary>
		private SaveGame(SaveGameDeserializeContext context, bool preview)
		{
			selectedCharacters = new SelectedCharacter[4];
			// Legacy files begin with one character header and its unlock record. Only the
			// character type survives, in slot 0; slots 1 to 3 stay default.
			if (context.Version < 13)
			{
				ulong unlocks;
				string modifiedName;
				var characterType = Unlock.DeserializeLegacyHeader(context, out unlocks, out modifiedName);
				new Unlock(context); // Parsing but not storing old data.

				// Legacy serialize didn't support new characters or multiple slots
				selectedCharacters[0].characterType = characterType;
			}
			else
			{
				for (int i = 0; i < 4; i++)
				{
					selectedCharacters[i].characterType = (CharacterType)context.br.ReadByte();
					selectedCharacters[i].skinIndex = context.br.ReadByte();
				}
			}

			this.lastLevelBehaviour = context.br.ReadNullableString();
			this.storyPercentComplete = context.br.ReadByte();
			if (context.Version < 13)
				context.br.ReadString(); //old raw lastLevelBehaviour

			if (preview)
				return;

			// Language is read before the legacy unlock list because the default-name comparison
			// below depends on it.
			this.language = (Common.Language)context.br.ReadByte();
			if (context.Version < 13)
			{
				unlocks = new UnlockCollection();
				unlocks.UnlockDefaultHeros();

				// Indexed by character type minus one, so types 1 to 12 map to indexes 0 to 11.
				customNames = new string[12];

				// n is the count of legacy character records, each a header plus Unlock data that
				// is folded into the new collection.
				for (int n = context.br.ReadInt32(), i = 0; i < n; ++i)
				{
					ulong unlockBits;
					string modifiedName;
					var characterType = Unlock.DeserializeLegacyHeader(context, out unlockBits, out modifiedName);
					var character = new Unlock(characterType, 1);
					character.Merge(new Unlock(context), BackpackMergePolicy.Overwrite, false);

					// In many early versions of Rat City, Abubo's stamina went to 0.
					// It's important not to save and propagate that, since Abubo is a
					// healer.
					if (character.Stamina == 0)
						character.Stamina = character.MaxStamina;

					// Unlock bits are merged from every record, including non-hero records, whose
					// other data is then dropped.
					unlocks.MergeUnlockBits(unlockBits);
					if (characterType.IsHero())
					{
						var existing = unlocks.GetRawHeroUnlock(characterType);
						// When a hero appears more than once, the earlier record is appended into
						// the new one before it is replaced, so duplicates are combined rather
						// than lost.
						if (existing != null)
							character.Merge(existing, BackpackMergePolicy.Append, true);
						unlocks.SetRawHeroUnlock(characterType, character);

						var defaultModifiedName = context.definitions.DefaultUserNameFor(characterType, this.language);
						// Only names that differ from the language's default are kept. A hero
						// whose stored name matches the default leaves its slot null.
						if (modifiedName != defaultModifiedName)
							customNames[(int)characterType - 1] = modifiedName;
					}
				}

				// Four trailing nullable ints from the legacy layout are read and discarded, so
				// that story progress starts at the right position.
				context.br.ReadNullableInt();
				context.br.ReadNullableInt();
				context.br.ReadNullableInt();
				context.br.ReadNullableInt();
			}
			else
				unlocks = new UnlockCollection(context);
			this.storyProgress = new StoryProgress(context);

			// For exactly version 12, this replaces the names the legacy branch built with the
			// stored list or null. Below version 12, the legacy array is kept.
			if (context.Version >= 12)
			{
				if (context.br.ReadBoolean())
				{
					customNames = new string[12];
					for (int i = 0; i < customNames.Length; i++)
						this.customNames[i] = context.br.ReadNullableString();
				}
				else
					this.customNames = null;
			}

			#region Should be a migration, but need access to bookfaces and unlocks together
			// This is expected to be version 13 and we couldn't do it earlier since we're reading
			// the Unlocks as we go
			if (context.Version < 14 && unlocks != null)
			{
				// Reported by a customer - these saves probably were corrupted before he played them, 
				// because they had all of RR full stamina, but had 4 moves they couldn't have because they 
				// weren't using RoboRudy yet. The fact that the story flags are missing is a strong clue.
				if (this.storyProgress.roboParts.HasFlag(RoboParts.All))
				{
					// Each repair below is skipped for a hero that GetHeroIfUnlockedAndHasData
					// returns as null.
					var rr = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Rudy);
					if (rr != null)
						rr.UnlockMove((int)CharacterMove.Jetpack);
				}

				// dunno if this happened, but has same failure mode as RoboRudy/Flashback Rudy
				var provie = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Provie);
				// SecondKick implies Jetpack. Granting Jetpack here also lets the six-move check
				// below succeed for saves that were missing only Jetpack.
				if (provie != null && provie.IsMoveUnlocked((int)CharacterMove.SecondKick))
					provie.UnlockMove((int)CharacterMove.Jetpack);

				// these came in at the same time and may not have synced well
				if (provie != null && provie.IsMoveUnlocked((int)CharacterMove.SecondKick)
					&& provie.IsMoveUnlocked((int)CharacterMove.Jetpack)
					&& provie.IsMoveUnlocked((int)CharacterMove.IlluminatiBeam)
					&& provie.IsMoveUnlocked((int)CharacterMove.ProvieHoldDown)
					&& provie.IsMoveUnlocked((int)CharacterMove.ProvieHoldMid)
					&& provie.IsMoveUnlocked((int)CharacterMove.ScatteringToGeom))
				{
					// flipping geom
					provie.UnlockMove((int)CharacterMove.SixthY);
				}

				var paul = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Paul);
				// DivineWind is granted only when all ten listed moves are already unlocked.
				if (paul != null && paul.IsMoveUnlocked((int)CharacterMove.FlySquiggleGForm)
					&& paul.IsMoveUnlocked((int)CharacterMove.FirstPunch)
					&& paul.IsMoveUnlocked((int)CharacterMove.QCFPunch)
					&& paul.IsMoveUnlocked((int)CharacterMove.TripleKick)
					&& paul.IsMoveUnlocked((int)CharacterMove.Dash)
					&& paul.IsMoveUnlocked((int)CharacterMove.HighSwing)
					&& paul.IsMoveUnlocked((int)CharacterMove.MediumSwing)
					&& paul.IsMoveUnlocked((int)CharacterMove.GFormPunch)
					&& paul.IsMoveUnlocked((int)CharacterMove.AttitudeAdjustment)
					&& paul.IsMoveUnlocked((int)CharacterMove.LowSwing))
				{
					paul.UnlockMove((int)CharacterMove.DivineWind);
				}

				#region Bookface transition
				// Rebuilds the three shop flag sets from items in every backpack of heroes Alex
				// through Bruno, replacing what the file held. posterUnlocked seeds the comic
				// flags first.
				BookfaceBooksBought bbb = BookfaceBooksBought.None;
				GeoffreysComicsBought gcb = GeoffreysComicsBought.None;
				FoodShopsPatronized fsp = FoodShopsPatronized.None;
				if (this.storyProgress.posterUnlocked)
					gcb |= GeoffreysComicsBought.DerniereCriDePlume;

				// Bookface and comic shop first, because that was the easy transition
				for (CharacterType ct = CharacterType.Alex; ct <= CharacterType.Bruno; ct++)
				{
					var unlock = unlocks.GetHeroIfUnlockedAndHasData(ct);
					if (unlock != null)
					{
						foreach (var backpack in unlock.backpacks)
						{
							foreach (var bf in backpack.inventory)
							{
								// A Bookface or comic item's itemIndex is OR-ed in directly as a
								// flag value, so index 4 sets the flag whose value is 4. Each food
								// shop sets its single flag, and WeeMart counts only item indexes
								// 0, 1 and 3.
								if (bf.shopType == ShopType.Bookface)
									bbb |= (BookfaceBooksBought)bf.itemIndex;
								if (bf.shopType == ShopType.GeoffreysComics)
									gcb |= (GeoffreysComicsBought)bf.itemIndex;
								if (bf.shopType == ShopType.BurgerShackOld)
									fsp |= FoodShopsPatronized.BurgerShack;
								if (bf.shopType == ShopType.ChickenBurger)
									fsp |= FoodShopsPatronized.ChickenBurger;
								if (bf.shopType == ShopType.LeJambonCache)
									fsp |= FoodShopsPatronized.LeJambonCache;
								if (bf.shopType == ShopType.MaosSushi)
									fsp |= FoodShopsPatronized.MaosSushi;
								if (bf.shopType == ShopType.MervsBurger)
									fsp |= FoodShopsPatronized.MervsBurger;
								if (bf.shopType == ShopType.WeeMart)
									if (bf.itemIndex == 0 || bf.itemIndex == 1 || bf.itemIndex == 3)
										fsp |= FoodShopsPatronized.WeeMart;
							}
						}
					}
				}
				this.storyProgress.bookfaceBooksBought = bbb;
				this.storyProgress.geoffreysComicsBought = gcb;
				this.storyProgress.foodShopsPatronized = fsp;
				#endregion

				#region Completionist Perk unlock migration
				// The perk grants run after the flags are rebuilt because they count the bits set
				// in them. Each perk goes to one hero, and only if that hero has data.
				int bookfaceCount = (byte)this.storyProgress.bookfaceBooksBought;
				if (bookfaceCount.CountBitsSet() == 17)
				{
					var alex = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Alex);
					if (alex != null)
						alex.UnlockMove((int)CharacterMove.CompletionistAlex);
				}

				int comicCount = (byte)this.storyProgress.geoffreysComicsBought;
				if (comicCount.CountBitsSet() == 17)
				{
					var bruno = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Bruno);
					if (bruno != null)
						bruno.UnlockMove((int)CharacterMove.CompletionistBruno);
				}

				int foodCount = (byte)this.storyProgress.foodShopsPatronized;
				if (foodCount.CountBitsSet() == 33)
				{
					var mike = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Mike);
					if (mike != null)
						mike.UnlockMove((int)CharacterMove.CompletionistMike);
				}
				#endregion
			}
			#endregion
		}
		#endregion

		#region Save Triggers
		/// <summary>
		/// Auto save when the level is "finished" for the "Mike must be saved" story arc (for the arena-only demo).
		/// This can break soft-lock and other issues the player may encounter during the arena and allows restarting demo from Calrinia level elevator or train station instead of title screen.
		/// </summary>
		public static void AutoSaveLocallyAfterSavingMike(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels["levels\\rchs-cafeteria"];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = "RCHSLobby";
			// Every trigger here calls SavePlayerChanges on the game state before SaveLocally
			// reads from it.
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		public static void AutoSaveLocallyAfterSavingRudy(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels["levels\\rchs-gym"];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = "RCHSLobby";
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		public static void AutoSaveLocallyAfterPurpleBee(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels["levels\\arcade-back-alley"];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = "ArcadeShoppingStreet";
			updateContext.GameState.SavePlayerChanges();
			// Unlike the other triggers, this one passes its own gameState and definitions
			// arguments to SaveLocally rather than the ones from updateContext.
			SaveLocally(updateContext, gameState, definitions);
		}

		public static void AutoSaveLocallyAfterSlick(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels["levels\\old-rchs-rooftop"];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = "OldRCHSLevel3";
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		public static void AutoSaveLocallyAfterFlashback(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			// Resumes at the beta default level and spawn, the same place a beta NewGame starts.
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels[SaveGame.BetaDefaultSaveGameLevel];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = SaveGame.BetaDefaultSaveGameSpawn;
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		public static void AutoSaveLocallyAfterEnteringHideout(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			// This trigger and the milk quest trigger leave lastLevel and the spawn as they are
			// and only save.
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}


		public static void AutoSaveLocallyAfterMilkQuest(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		/// <summary>
		/// Saves immediately after this story battle.
		/// </summary>
		public static void AutoSaveLocallyAfterWesFight(UpdateContext updateContext, IXNOLIXGameState gameState, Definitions definitions)
		{
			// Since second Wes fight is fully integral, can be a great practice to save immediately after combat (should also serialise this all anyway).
			updateContext.GameState.storyProgress.lastLevel = updateContext.Definitions.levels["levels\\kruger-outside-building"];
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = "RichDowntown";
			updateContext.GameState.SavePlayerChanges();
			SaveLocally(updateContext, updateContext.GameState, updateContext.Definitions);
		}

		/// <summary>
		/// Saves (all players') backpacks and playable characters. In case of story save, not the story progress.
		/// </summary>
		public static void SaveLocally(IReadOnlyContext context, IXNOLIXGameState readOnlyGameState, Definitions definitions)
		{
			// Returns without saving if there are no local settings, no current save, or no
			// present character for any local player. The first local player found supplies the
			// controller whose unlocks are merged.
			LocalSettings ls;
			if (!context.TryGetLocalSettings(out ls))
				return;

			var save = ls.currentSave;
			if (save == null)
				return;

			EnumerablePlayers players = readOnlyGameState.GetAllPlayers(true);

			Character character = null;
			// Bit i of localPlayerBits marks player i as local; for example, a value of 4 checks
			// only index 2.
			for (int i = 0; i < 4; i++)
				if ((ls.localPlayerBits & (1 << i)) != 0)
				{
					character = players[i];
					if (character != null)
						break;
				}
			if (character == null)
				return;

			// Story mode copies each present player's regular skin into that player's own slot.
			// Other modes set only slot 0, from the first local character. An invalid selection
			// leaves its slot unchanged.
			if (ls.currentSaveMode == SaveMode.Story)
			{
				for (int i = 0; i < 4; i++)
				{
					var ch = players[i];
					if (ch != null)
					{
						var ctype = new SelectedCharacter(definitions, ch.RegularSkin);
						if (ctype.Valid)
							save.selectedCharacters[i] = ctype;
					}
				}
			}
			else
			{
				var ctype = new SelectedCharacter(definitions, character.RegularSkin);
				if (ctype.Valid)
					save.selectedCharacters[0] = ctype;
			}

			var pc = (PlayerController)character.controller;
			// Merges only when the two collections are different objects. Story mode overwrites
			// backpacks, while other modes append to them.
			if (!object.ReferenceEquals(save.unlocks, pc.unlockCollection))
				save.unlocks.MergeFrom(pc.unlockCollection,
					ls.currentSaveMode == SaveMode.Story ? BackpackMergePolicy.Overwrite : BackpackMergePolicy.Append);

			// OnlineJoin keeps the save's own story progress; every other mode takes the game
			// state's.
			if (ls.currentSaveMode != SaveMode.OnlineJoin)
				save.storyProgress = readOnlyGameState.storyProgress;

			// don't do this in global-run-multiplayer!
			if (ls.currentSaveMode == SaveMode.Story)
				save.customNames = readOnlyGameState.customNames;

			// Write failures are logged and swallowed, so a failed save leaves the game running
			// with the in-memory save already updated.
			try
			{
				save.WriteToFile(definitions);
			}
			catch (Exception ex)
			{
				Log.Current.ErrorException("Failed trying to save a game!", ex);
			}
		}
		#endregion
	}
}
