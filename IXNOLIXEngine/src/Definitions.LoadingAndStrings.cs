/*
 * Builds the game's Definitions object by loading packed asset files (masks, animations, levels,
 * strings, sound effects and cues) on parallel tasks and joining their results. Create starts the
 * independent loads at once and chains the dependent ones with ContinueWhenAll: masks and image
 * bundles feed animations, animations and masks feed levels, and sound, cues and levels feed
 * ambient cue attachment. A final continuation copies every result into one Definitions instance
 * and returns it. The mask, animation and level readers each check a magic-number prefix, then
 * read a GZip body holding a count followed by that many entries. The string lookup methods index
 * a per-language StringBank array filled by LoadStrings.
 */
using System;
using Path = System.IO.Path;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Serialization;
using IXNOLIX.Engine.OggVorbis;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Story;
using Common.Collections;
using Pixel3D.Animations.Serialization;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine
{
	public partial class Definitions
	{
		/// <summary>
		/// Several continuations write to the same Definitions instance at the same time, but each
		/// writes different fields. The out parameters give the caller the asset manager and audio
		/// package tasks before the whole Definitions is ready.
		/// </summary>
		public static Task<Definitions> Create(IServiceProvider services, GraphicsDevice graphicsDevice, Task stateSetupTask, Task moveTableSetupTask,
			Task<ImageBundleManager> imageBundleManagerTask, Task<AllPersonalities> personalityTask, out Task<AssetManager> assetManagerTask, out Task<OggVorbis.ReadAudioPackage.Result> readAudioPackageTask)
		{
			// Masks have no prerequisites, and both animation and level loading need them.
			var loadMasksTask = Task.Factory.StartNew<List<uint[]>>(LoadMasks);

			var loadCuesTask = Task.Factory.StartNew<LoadCuesResult>(LoadCues);

			// The chained assignment hands the sound effects task to the caller through the out
			// parameter and keeps a local reference to it.
			var loadSoundEffectsTask = readAudioPackageTask = Task.Factory.StartNew<OggVorbis.ReadAudioPackage.Result>(LoadSoundEffects);

			var loadStringsTask = Task.Factory.StartNew<StringBank[]>(LoadStrings);

			// ContinueWhenAll only waits for completion. Reading .Result inside rethrows a
			// prerequisite's fault, so that fault becomes this task's fault.
			var loadAnimationsTask = assetManagerTask = Task.Factory.ContinueWhenAll(new Task[] { imageBundleManagerTask, loadMasksTask },
				tasks => LoadAnimations(imageBundleManagerTask.Result, loadMasksTask.Result, services, graphicsDevice)
			);
			// Level deserialization is given the asset manager built by LoadAnimations, so levels
			// start only after animations finish.
			var loadLevelsTask = Task.Factory.ContinueWhenAll(new Task[] { loadAnimationsTask, loadMasksTask },
				tasks => LoadLevels(loadAnimationsTask.Result, loadMasksTask.Result, graphicsDevice, imageBundleManagerTask.Result)
			);
			// Ordered by friendlyName with NetworkOrder, so the list does not depend on the order
			// of entries in levels.ixnolix.
			var levelsListTask = loadLevelsTask.ContinueWith(llt => llt.Result.Values.NetworkOrder(l => l.friendlyName).ToList());

			// Ambient cue attachment needs the sound lookup, the cue list and the loaded levels,
			// so it waits for all three.
			var setAmbientSoundTask = Task.Factory.ContinueWhenAll(new Task[] { loadSoundEffectsTask, loadCuesTask, loadLevelsTask },
				delegate(Task[] allTasks)
				{
					AttachAmbientCuesToLevelShims(loadSoundEffectsTask.Result.lookup, loadCuesTask.Result.cues, loadLevelsTask.Result);
				});

			// The instance is created on its own task so the setup continuations below can attach
			// to it.
			var definitions = Task.Factory.StartNew(() => new Definitions());

			// ContinueWhenAll runs even when a prerequisite faulted. The explicit Wait calls turn
			// a fault in state setup or string loading into an exception here, so this task fails
			// instead of carrying on.
			var animationSetupTask = Task.Factory.ContinueWhenAll(new Task[] { definitions, loadStringsTask, stateSetupTask },
				tasks =>
				{
					stateSetupTask.Wait();
					loadStringsTask.Wait();
					definitions.Result.tutorialList = LoadTutorialList();
					definitions.Result.dojoItemsBank = LoadDojoItems();
				}
			);
			
			// Shop items and achievement info depend only on the Definitions instance existing.
			var setupLogicTask = definitions.ContinueWith(d =>
				{
					d.Result.shopItemsBank = LoadShopItems();
					d.Result.achievementInfo = LoadAchievementInfo();
				}
			);

			// These four calls run in sequence on one task. LoadGeneratedAnimations reads effects
			// and characterShadow, so keep it after LoadStaticAnimations.
			var loadStaticAnimationsTask = Task.Factory.ContinueWhenAll(
				new Task[] { definitions, loadAnimationsTask },
				(allTasks) =>
				{
					definitions.Result.LoadStaticAnimations(loadAnimationsTask.Result);
					definitions.Result.LoadGeneratedAnimations();
					definitions.Result.SetupCharacterAnimationSetsTable();
					definitions.Result.CacheDamageNumbers();
				});

			var loadMovesListsTask = Task.Factory.ContinueWhenAll(
				new Task[] { definitions, stateSetupTask, moveTableSetupTask },
				(allTasks) =>
				{
					// WaitAll rethrows any fault from the three prerequisites before the moves
					// list is built.
					Task.WaitAll(allTasks);
					definitions.Result.LoadMovesLists(out definitions.Result.movesList, out definitions.Result.movesListIndices);
				});

			// Lists every task whose result or side effect must be in place before the Definitions
			// is handed out, including the ones that only mutate the instance.
			return Task.Factory.ContinueWhenAll(
				new Task[] { definitions, loadCuesTask,
					loadSoundEffectsTask, loadLevelsTask,
					levelsListTask, loadStringsTask,
					personalityTask, setAmbientSoundTask, animationSetupTask, setupLogicTask, loadStaticAnimationsTask,
					loadMovesListsTask
				},
				(tasks) =>
				{
					// Surfaces any prerequisite fault as an AggregateException, so a failed load
					// never yields a half-filled Definitions.
					Task.WaitAll(tasks);

					definitions.Result.cues = loadCuesTask.Result.cues;
					definitions.Result.cuesWithIds = loadCuesTask.Result.cuesWithIds;
					definitions.Result.soundBank = loadSoundEffectsTask.Result.lookup;
					definitions.Result.levels = loadLevelsTask.Result;
					definitions.Result.levelsList = levelsListTask.Result;
					definitions.Result.stringBanks = loadStringsTask.Result;
					definitions.Result.originalPersonalities = personalityTask.Result;
					// The map loaders run after every field above has been assigned.
					definitions.Result.mapObjectives = definitions.Result.LoadMapObjectives();
					definitions.Result.mapHideouts = definitions.Result.LoadMapHideouts();
					definitions.Result.mapSubways = definitions.Result.LoadMapSubways();
					return definitions.Result;
				}
			);
		}

		/// <summary>
		/// Returns all string constants on the Symbols class. The strings returned are network ordered by field name.
		/// </summary>
		static string[] GrabSymbols()
		{
			// GetFields does not guarantee an order, so the fields are sorted by name with
			// NetworkOrder to give the same result on every machine. Only static string fields are
			// kept, and GetValue(null) reads them without an instance.
			return typeof(Symbols)
				.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				.Where(fi => fi.FieldType == typeof(string))
				.NetworkOrder(fi => fi.Name)
				.Select(fi => (string)fi.GetValue(null)).ToArray();
		}

		/// <summary>
		/// Forces load synchronously from the passed asset manager
		/// </summary>
		/// <param name="assetManager"></param>
		public void _ToolLoadFixedAnimations(IAssetProvider assetManager)
		{
			// Runs the same static-animation load that Create uses, synchronously. It does not
			// build generated animations, the character animation table or the damage number
			// cache.
			this.LoadStaticAnimations(assetManager);
		}

		void LoadStaticAnimations(IAssetProvider assetManager)
		{
			LoadCharacterAnimations(assetManager);
			LoadActorAnimations(assetManager);
			LoadUIAnimations(assetManager);
		}

		void LoadGeneratedAnimations()
		{
			// Only shadow layers whose startHeight is zero or below are kept as the fixed-size
			// shadow.
			this.fixedSizedShadow = new List<ShadowLayer>();
			foreach (var l in this.characterShadow.shadowLayers)
				if (l.startHeight <= 0)
					this.fixedSizedShadow.Add(l);

			// Eight slots: 0–3 hold the Team1–Team4 rings and 4–7 the same teams tagged
			// MightyLifter, so a lifter ring is at the team slot plus 4. Each list holds one layer
			// at height 0, taken from the first layer of the animation's first frame.
			this.shadowRings = new List<ShadowLayer>[8];
			this.shadowRings[0] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team1, Symbols.ShadowRing)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[1] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team2, Symbols.ShadowRing)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[2] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team3, Symbols.ShadowRing)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[3] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team4, Symbols.ShadowRing)].Frames[0].firstLayer.spriteRef) };

			this.shadowRings[4] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team1, Symbols.ShadowRing, Symbols.MightyLifter)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[5] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team2, Symbols.ShadowRing, Symbols.MightyLifter)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[6] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team3, Symbols.ShadowRing, Symbols.MightyLifter)].Frames[0].firstLayer.spriteRef) };
			this.shadowRings[7] = new List<ShadowLayer> { new ShadowLayer(0, this.effects.animations[new TagSet(Symbols.Team4, Symbols.ShadowRing, Symbols.MightyLifter)].Frames[0].firstLayer.spriteRef) };

			// Bounds are read only from the Team1 animations and are used for all teams, plain and
			// lifter.
			this.shadowRingBounds = this.effects.animations[new TagSet(Symbols.Team1, Symbols.ShadowRing)].cachedBounds;
			this.shadowRingBoundsLifter = this.effects.animations[new TagSet(Symbols.Team1, Symbols.ShadowRing, Symbols.MightyLifter)].cachedBounds;
		}

		static AssetManager LoadAnimations(ImageBundleManager imageBundleManager, List<uint[]> masks, IServiceProvider services, GraphicsDevice graphicsDevice)
		{
			var assetManager = new AssetManager(services, null);

			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "animations.ixnolix");
			using (var fs = File.OpenRead(path))
			{
				// ReadByte returns -1 at end of file, which never equals a byte value, so a file
				// shorter than the prefix is also rejected.
				for (int i = 0; i < MagicNumbers.Animations.Length; i++)
					if (fs.ReadByte() != MagicNumbers.Animations[i])
						throw new Exception("Animations package is corrupt");
								
				// leaveOpen is true, so disposing the reader leaves the file stream to the outer
				// using block.
				using (var br = new BinaryReader(new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true)))
				{
					int count = br.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						// The key names both the asset and the image bundle whose textures the
						// animation data refers to.
						string key = br.ReadString();
						var context = new AnimationDeserializeContext(br, imageBundleManager.GetBundle(key), graphicsDevice);
						// Mask references are read from the same reader as the animation data, so
						// masks.ixnolix must be fully loaded first.
						context.customMaskDataReader = new MaskDataReferenceResolver(masks, br);

						assetManager.Insert(key, new AnimationSet(context));
					}
				}
			}

			// Locked only after every entry is inserted. LoadLevels then resolves animations from
			// this manager.
			assetManager.Lock();
			return assetManager;
		}

		static OrderedDictionary<string, Level> LoadLevels(AssetManager assetManager, List<uint[]> masks, GraphicsDevice graphicsDevice, ImageBundleManager imageBundleManager)
		{
			var result = new OrderedDictionary<string, Level>();
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "levels.ixnolix");
			using (var fs = File.OpenRead(path))
			{
				// Same prefix check as the other packages: any mismatch or an early end of file
				// throws.
				for (int i = 0; i < MagicNumbers.Levels.Length; i++)
					if (fs.ReadByte() != MagicNumbers.Levels[i])
						throw new Exception("Levels package is corrupt");
				using (var br = new BinaryReader(new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true)))
				{
					int count = br.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						string name = br.ReadString();
						var context = new LevelDeserializeContext(br, imageBundleManager.GetBundle(name), assetManager, graphicsDevice);
						context.CustomMaskDataReader = new MaskDataReferenceResolver(masks, br);
						var newLevel = new Level(context);
						// Keys are stored in lowercase, so lookups into the result must use
						// lowercase names.
						result.Add(name.ToLowerInvariant(), newLevel);
					}
				}
			}
			return result;
		}

		static List<uint[]> LoadMasks()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "masks.ixnolix");
			using (FileStream fs = File.OpenRead(path))
			{
				for (int i = 0; i < MagicNumbers.Masks.Length; i++)
					if (fs.ReadByte() != MagicNumbers.Masks[i])
						throw new Exception("Masks package is corrupt");
				using (BinaryReader br = new BinaryReader(new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true)))
				{
					int count = br.ReadInt32();

					var masks = new List<uint[]>(count);
					for (int i = 0; i < count; i++)
					{
						int maskDataLength = br.ReadInt32();
						// The length is in bytes and must be a whole number of 32-bit words: 12
						// gives 3 entries, while 10 throws.
						if ((maskDataLength % 4) != 0)
							throw new Exception("Bad mask length (Masks package is corrupt)");
						int maskDataCount = (maskDataLength / 4);

						// Each mask is read as consecutive UInt32 values, and its position in the
						// list is its index for the resolvers used by animation and level loading.
						var data = new uint[maskDataCount];
						for (int j = 0; j < data.Length; j++)
							data[j] = br.ReadUInt32();

						masks.Add(data);
					}
					return masks;
				}
			}
		}
			
		static List<TagSet> LoadTutorialList()
		{
			// A fixed list of tutorial tag sets, each built from a single symbol, in the order
			// they are declared here.
			var list = new List<TagSet> {
				new TagSet(Symbols.EnergyTutorial),
				new TagSet(Symbols.StaminaTutorial),
				new TagSet(Symbols.WillpowerTutorial),
				new TagSet(Symbols.DeathTutorial),
				new TagSet(Symbols.XpTutorial),
				new TagSet(Symbols.BlockPushTutorial),
				new TagSet(Symbols.LevelUpTutorial),
				new TagSet(Symbols.KarmaJoltTutorial),
				new TagSet(Symbols.FizzyFuzzTutorial),
				new TagSet(Symbols.JoySauceTutorial),
				new TagSet(Symbols.PorkPopTutorial),
				new TagSet(Symbols.InventoryTutorial),
				new TagSet(Symbols.WeaponTutorial),
				new TagSet(Symbols.HideoutTutorial),
				new TagSet(Symbols.BossTutorial),
				new TagSet(Symbols.WantedTutorial),
				new TagSet(Symbols.NightTutorial),
				new TagSet(Symbols.ClonesTutorial),
				new TagSet(Symbols.AgentsTutorial),
				new TagSet(Symbols.IvanTutorial),
				new TagSet(Symbols.HoopTutorial),
				new TagSet(Symbols.OtisTutorial),
				new TagSet(Symbols.TexTutorial),
				new TagSet(Symbols.DoorTutorial),
				new TagSet(Symbols.TwinsTutorial),
				new TagSet(Symbols.GetToClassTutorial),
				new TagSet(Symbols.ElevatorTutorial1),
				new TagSet(Symbols.ElevatorTutorial2),
				new TagSet(Symbols.ElevatorTutorial3),
				new TagSet(Symbols.ElevatorTutorial4),
				new TagSet(Symbols.Base1Tutorial),
				new TagSet(Symbols.Base2Tutorial),
				new TagSet(Symbols.Base3Tutorial),
			};
			return list;
		}

		/// <summary>
		/// The language value cast to int indexes stringBanks. LoadStrings builds exactly three
		/// banks, so only values 0 to 2 are valid. GetIndexedString and GetRandomString both call
		/// GetStringChoice, so any randomness comes from the caller's choiceIndex.
		/// </summary>
		public int GetStringCount(TagSet tagSet, Common.Language language) { return stringBanks[(int)language].GetStringCount(tagSet); }
		public string GetSingleString(TagSet tagSet, Common.Language language) { return stringBanks[(int)language].GetSingleString(tagSet); }
		public string GetIndexedString(TagSet tagSet, Common.Language language, int index) { return this.stringBanks[(int)language].GetStringChoice(tagSet, index); }
		public string GetSingleStringUppercase(TagSet tagSet, Common.Language language) { return stringBanks[(int)language].GetSingleStringUppercase(tagSet); }
		public StringList GetStrings(TagSet tagSet, Common.Language language) { return stringBanks[(int)language].GetStrings(tagSet); }
		public StringList GetStringsUppercase(TagSet tagSet, Common.Language language) { return stringBanks[(int)language].GetStringsUppercase(tagSet); }
		public string GetRandomString(TagSet tagSet, Common.Language language, int choiceIndex) { return stringBanks[(int)language].GetStringChoice(tagSet, choiceIndex); }
		public string GetRandomStringUppercase(TagSet tagSet, Common.Language language, int choiceIndex) { return stringBanks[(int)language].GetStringChoiceUppercase(tagSet, choiceIndex); }
		
		/// <summary>
		/// These string-keyed overloads mirror the TagSet ones above and forward to the matching
		/// StringBank method.
		/// </summary>
		public int GetStringCount(string tagSet, Common.Language language) { return stringBanks[(int)language].GetStringCount(tagSet); }
		public string GetSingleString(string tagSet, Common.Language language) { return stringBanks[(int)language].GetSingleString(tagSet); }
		public string GetIndexedString(string tagSet, Common.Language language, int index) { return this.stringBanks[(int)language].GetStringChoice(tagSet, index); }
		public string GetSingleStringUppercase(string tagSet, Common.Language language) { return stringBanks[(int)language].GetSingleStringUppercase(tagSet); }
		public StringList GetStrings(string tagSet, Common.Language language) { return stringBanks[(int)language].GetStrings(tagSet); }
		public StringList GetStringsUppercase(string tagSet, Common.Language language) { return stringBanks[(int)language].GetStringsUppercase(tagSet); }
		public string GetRandomString(string tagSet, Common.Language language, int choiceIndex) { return stringBanks[(int)language].GetStringChoice(tagSet, choiceIndex); }
		public string GetRandomStringUppercase(string tagSet, Common.Language language, int choiceIndex) { return stringBanks[(int)language].GetStringChoiceUppercase(tagSet, choiceIndex); }


		static StringBank[] LoadStrings()
		{
			// Three banks are read one after another from one stream. Their order in the file must
			// match the language numbering used by the lookup methods.
			StringBank[] stringBanks = new StringBank[3];
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "strings.ixnolix");
			using (FileStream fs = File.OpenRead(path))
			{
				//Check magic number
				for (int i = 0; i < MagicNumbers.Strings.Length; i++)
					if (fs.ReadByte() != MagicNumbers.Strings[i])
						throw new Exception("Strings package is corrupt");
				using (BinaryReader br = new BinaryReader(new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true)))
				{
					for (int i = 0; i < 3; i++)
						stringBanks[i] = new StringBank(br);
				}
			}
			return stringBanks;
		}

		static AchievementInfo[] LoadAchievementInfo()
		{
			// Each honors entry is an object array holding the ribbon symbol at index 0 and the
			// achievement symbol at index 1. Each symbol is stored both as a string and as a
			// one-symbol TagSet.
			var result = new AchievementInfo[honors.Length];
			for (int i = 0; i < result.Length; i++)
			{
				object[] h = honors[i];
				var ai = new AchievementInfo();
				ai.ribbonSymbol = Convert.ToString(h[0]);
				ai.ribbonTags = new TagSet(ai.ribbonSymbol);
				ai.achievementSymbol = Convert.ToString(h[1]);
				ai.achievementTags = new TagSet(ai.achievementSymbol);
				result[i] = ai;
			}
			return result;
		}
	}
}
