/*
 * Holds one save's story state: flags for defeated enemies, places reached and tutorials seen,
 * bitmask collections, tick stamps, a clock and weapons left lying in levels. Computed properties
 * turn those flags into the current act, a difficulty tier, a completion percentage and many
 * ShouldXAppear gates, several of which read one another (Act, the kingpin trio, the backer quest,
 * the act 3 endgame). Serialize and the SaveGameDeserializeContext constructor must write and read
 * fields in exactly the same order, with later additions gated by context.Version in both places.
 * Static helpers reach the live instance through updateContext.GameState.storyProgress to restock
 * the pawn shop and to grant move unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Collections;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Unlocks;

namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// All fields are public and callers change them directly. Nothing here checks that flag
	/// combinations are consistent, so the debug setters and ResetStoryTo methods simply force the
	/// flags they need to true.
	/// </summary>
	public class StoryProgress
	{
		/// <summary>
		/// 18000 = 30 minutes
		/// </summary>
		public const int TimeUntilClassStarts = 0x4650; // 30 minutes
		/// <summary>
		/// 10800 = 3 minutes
		/// </summary>
		public const int TimeUntilBaseExplodes = 0x2A30; // 3 minutes
		public const int TimeUntilNextSubwayStop = 1800;

		/// <summary>
		/// Only loaded from saves of version 7 or later in this class. MaxDifficulty clamps it to
		/// 0..6 before comparing it with StoryDifficulty, and that maximum is what Serialize writes
		/// back, so after a save and reload it is at least the story tier reached at save time.
		/// </summary>
		public Difficulty highestDifficultyReached;

		/// <summary>
		/// Resume point. Serialize stores it as the level's definitions key and writes
		/// lastLevelTargetSpawn only when this is non-null, so a null lastLevel drops the spawn
		/// name from the save as well.
		/// </summary>
		public Level lastLevel;
		public string lastLevelTargetSpawn;
		public WantedFor wantedFor;
		public WantedLevel wantedLevel;
		public byte timesKingpinFled;

		// Animals
		public bool punchedAnAnimal;
		public bool animalFriendly;

		// Escape conditions unlocked by you defeating someone
		public bool oldRockoEscaped;
		public bool oldIvanEscaped;
		public bool oldTexEscaped;

		public bool slickDefeatedCutscenePlayed;

		public bool kingpinQuestActive;
		public bool firstTimeSoda;
		public bool firstTimeInventoryItem;
		public bool firstTimeXp;
		public bool firstTimeDeath;
		public bool firstTimeStamina;
		public bool firstTimeSpecial;
		public bool firstTimeRunning;
		public bool firstTimeWillpower;
		public bool firstTimeEnergy;
		public bool firstTimeBoss;
		public bool firstTimeBlockPush;
		public bool firstTimeHideout;
		public bool firstTimeLevelUp;
		public bool firstTimeClones;
		public bool firstTimeAgents;
		public bool firstTimeNight;
		public bool firstTimeHoopHint;
		public bool firstTimeDoorHint;
		public bool firstTimeIvanTutorial;
		public bool firstTimeTexTutorial;
		public bool firstTimeWeaponTutorial;
		public bool firstTimeTwinsTutorial;
		public bool firstTimeClassroomDoorHint;
		public bool firstTimeLockerDoorScene;
		public bool protoEscaped; // for scene at proto crib
		public bool lastCutscenePlayed; // for credits sequence
		public string lastSlickLocation; // for Proto AI

		// Tutorials about base traversal
		public bool firstTimeUndergroundBaseElevator;
		public bool firstTimeUndergroundBaseTutorial1;
		public bool firstTimeUndergroundBaseTutorial2;
		public bool firstTimeUndergroundBaseTutorial3;
		public bool arrivedAtLobbyInEscapeMode; // cutscene in lobby

		/// <summary>
		/// Pawn-shop stock as a bitmask: bit n set means the WeaponType whose value is n is for
		/// sale. RestockPawnShopInventory rebuilds it and IsWeaponAvailable tests it.
		/// </summary>
		public uint pawnShopWeapons;

		// River City High School
		public bool aboboDefeated;
		public bool adamDefeated;
		public bool alexisDefeated;
		public bool andyDefeated;
		public bool calvinDefeated;
		public bool coachDefeated;
		public bool duplicannonDefeated;
		public bool doctorDDefeated;
		public bool etherDefeated;
		public bool ivanDefeated;
		public bool meDefeated;
		public bool otisDefeated;
		public bool pinkBeeDefeatedInWarehouse;
		public bool protoDefeated;
		public bool purpleBeeDefeatedInAlley;
		public bool randyDefeated;
		public bool simonDefeated;
		public bool slickDefeatedOnRooftop;
		public bool slickDefeatedAtFrontGate;
		public bool texDefeated;
		public bool wesDefeated;
		public bool purpleBeeDefeatedInForest;
		public bool pinkBeeDefeatedInForest;
		public bool backerLawrenceDefeated;
		public bool backerDallariaDefeated;
		public bool backerDannyDefeated;
		public bool backerKevinDefeated;
		public bool backerJohnDefeated;
		public bool backerMelDefeated;
		public bool backerDerrickDefeated;
		public bool oldRockoDefeated;
		public bool oldIvanDefeated;
		public bool oldTexDefeated;
		public bool aboboBrokeThroughEmptyClassroom;
		public bool firstMissionGiven;
		public bool cyndiFlashbackHappened;
		public bool harrierAppearedOnLevelC;
		public bool harrierCrashed;
		public bool lobbyAirVentDestroyed;
		public bool mervWarningCutscenePlayed;
		public bool oldSchoolLevel1Cleared;
		public bool oldSchoolLevel2Cleared;
		public bool oldSchoolLevel3Cleared;
		public bool storageAirVentDestroyed;
		public bool abandonedWarehouseCleared;
		public bool abandonedWarehouseElevatorCleared;
		public bool abandonedWarehouseInsideCleared;

		public bool arrivedAtHideoutGarage;
		public bool arrivedAtForestCave;
		public bool arrivedAtHideoutHotel;
		public bool arrivedAtForestEntrance;
		public bool arrivedAtCyndisHouse;
		public bool arrivedAtAutoShopInsideInAct1;
		public bool arrivedAtAutoShopInsideInAct2;
		public bool arrivedAtAutoShopInsideInAct3;
		public bool arrivedAtCyndisHouseInAct3;
		public bool arrivedAtUndergroundBase;
		public bool deliveredMilk;
		public bool sawAlexisAtMall;
		public bool followedProtoToSchool;
		public bool pBotUnlocked;
		public bool posterUnlocked;
		public bool whippled;

		/// <summary>
		/// Flag enums. PercentComplete counts their set bits against the bits of each type's All
		/// value, and AllHideoutSwagUnlocked requires the first three to equal All exactly. Each is
		/// saved through a byte cast, so only its low eight bits are written.
		/// </summary>
		public RoboParts roboParts;
		public SuitParts suitParts;
		public AdoptedCats adoptedCats;
		public MysteryBoxes mysteryBoxes;

		// Used for the win screen
		public string doctorDFinalFormDefeatedBy;

		/// <summary>
		/// Saved from version 10. Either this or a non-null doctorDFinalFormDefeatedBy makes
		/// WonTheGameOrNewGamePlus true.
		/// </summary>
		public bool wonAndResetStory;


		/// <summary>
		/// Both are saved only from version 11, so older saves load with both false.
		/// </summary>
		public bool hardMode;
		public bool noProgressionMode;


		/// <summary>
		/// foodShopsPatronized accumulates one bit per shop in TryUnlockMikePlumberJumpKick, which
		/// grants its unlock when exactly 33 bits are set.
		/// </summary>
		public BookfaceBooksBought bookfaceBooksBought;
		public OstubashRecordsBought ostubashRecordsBought;
		public GeoffreysComicsBought geoffreysComicsBought;
		public FoodShopsPatronized foodShopsPatronized;
		public byte saunasPurchased;

		/// <summary>
		/// ShouldPurpleBeeAppear requires TagAlong.AlexAndRyan. Saved from version 4; older saves
		/// keep the enum's default.
		/// </summary>
		public TagAlong tagAlong;

		/// <summary>
		/// Each of the 63 single checks below adds one to partsTotal, and adds one to partsComplete
		/// when its flag is true or, for the winner name, non-null. The four bitmasks then add
		/// their set-bit counts against the bit counts of their All values.
		/// </summary>
		public byte PercentComplete
		{
			get
			{
				int partsComplete = 0;
				int partsTotal = 0;

				if (aboboDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (adamDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (alexisDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (andyDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (calvinDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (coachDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (duplicannonDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (doctorDDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (etherDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (ivanDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (meDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (otisDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (pinkBeeDefeatedInWarehouse)
				{
					partsComplete++;
				}
				partsTotal++;
				if (protoDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (purpleBeeDefeatedInAlley)
				{
					partsComplete++;
				}
				partsTotal++;
				if (randyDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (simonDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (slickDefeatedOnRooftop)
				{
					partsComplete++;
				}
				partsTotal++;
				if (slickDefeatedAtFrontGate)
				{
					partsComplete++;
				}
				partsTotal++;
				if (texDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (wesDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (purpleBeeDefeatedInForest)
				{
					partsComplete++;
				}
				partsTotal++;
				if (pinkBeeDefeatedInForest)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerLawrenceDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerDallariaDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerDannyDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerKevinDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerJohnDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerMelDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (backerDerrickDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldRockoDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldIvanDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldTexDefeated)
				{
					partsComplete++;
				}
				partsTotal++;
				if (aboboBrokeThroughEmptyClassroom)
				{
					partsComplete++;
				}
				partsTotal++;
				if (firstMissionGiven)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtAutoShopInsideInAct2)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtAutoShopInsideInAct3)
				{
					partsComplete++;
				}
				partsTotal++;
				if (cyndiFlashbackHappened)
				{
					partsComplete++;
				}
				partsTotal++;
				if (harrierAppearedOnLevelC)
				{
					partsComplete++;
				}
				partsTotal++;
				if (harrierCrashed)
				{
					partsComplete++;
				}
				partsTotal++;
				if (lobbyAirVentDestroyed)
				{
					partsComplete++;
				}
				partsTotal++;
				if (mervWarningCutscenePlayed)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldSchoolLevel1Cleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldSchoolLevel2Cleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (oldSchoolLevel3Cleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (storageAirVentDestroyed)
				{
					partsComplete++;
				}
				partsTotal++;
				if (abandonedWarehouseCleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (abandonedWarehouseElevatorCleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (abandonedWarehouseInsideCleared)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtHideoutGarage)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtForestCave)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtHideoutHotel)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtForestEntrance)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtCyndisHouse)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtAutoShopInsideInAct1)
				{
					partsComplete++;
				}
				partsTotal++;
				if (deliveredMilk)
				{
					partsComplete++;
				}
				partsTotal++;
				if (sawAlexisAtMall)
				{
					partsComplete++;
				}
				partsTotal++;
				if (followedProtoToSchool)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtCyndisHouseInAct3)
				{
					partsComplete++;
				}
				partsTotal++;
				if (arrivedAtUndergroundBase)
				{
					partsComplete++;
				}
				partsTotal++;
				if (pBotUnlocked)
				{
					partsComplete++;
				}
				partsTotal++;
				if (posterUnlocked)
				{
					partsComplete++;
				}
				partsTotal++;
				if (doctorDFinalFormDefeatedBy != null)
				{
					partsComplete++;
				}
				partsTotal++;
				// Counts the bits of the current value. For example, a collection with three of
				// its five All bits set adds 3 to partsComplete and 5 to partsTotal.
				partsComplete += ((int) roboParts).CountBitsSet();
				partsTotal += ((int) RoboParts.All).CountBitsSet();
				partsComplete += ((int) suitParts).CountBitsSet();
				partsTotal += ((int) SuitParts.All).CountBitsSet();
				partsComplete += ((int) adoptedCats).CountBitsSet();
				partsTotal += ((int) AdoptedCats.All).CountBitsSet();
				partsComplete += ((int) mysteryBoxes).CountBitsSet();
				partsTotal += ((int) MysteryBoxes.All).CountBitsSet();

				// Float division, then a byte cast that truncates. For example, 50 of 75 parts
				// gives 0.6667, times 100 is 66.67, stored as 66. Only when every part is complete
				// is the ratio exactly 1.0, which gives 100.
				float percent = ((float) partsComplete)/partsTotal;
				var result = (byte) (percent*100);
				return result;
			}
		}


		/// <summary>
		/// Requires exact equality with All for cats, robo parts and suit parts, plus the poster
		/// and PBot flags. mysteryBoxes plays no part here, though PercentComplete counts it.
		/// </summary>
		public bool AllHideoutSwagUnlocked()
		{
			if (!posterUnlocked)
			{
				return false;
			}

			if (adoptedCats != AdoptedCats.All)
			{
				return false;
			}

			if (roboParts != RoboParts.All)
			{
				return false;
			}

			if (suitParts != SuitParts.All)
			{
				return false;
			}

			if (!pBotUnlocked)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tested top-down on each call, so later milestones count only once earlier ones are met:
		/// with simonDefeated false the act is 0 even if wesDefeated is true. Either Slick flag
		/// moves the act past 1. For example, Simon defeated, the Slick cutscene flag set and Wes
		/// undefeated gives 2.
		/// </summary>
		public byte Act
		{
			get
			{
				if (!simonDefeated)
				{
					return 0;
				}

				if (!slickDefeatedOnRooftop && !slickDefeatedCutscenePlayed)
				{
					return 1;
				}

				if (!wesDefeated)
				{
					return 2;
				}

				return 3;
			}
		}

		public bool ShouldIvanAppear
		{
			get { return true; }
		}

		/// <summary>
		/// Ivan, then Otis, then Tex and the Twins form a chain, with each step gated on the
		/// previous defeat.
		/// </summary>
		public bool ShouldOtisAppear
		{
			get { return ivanDefeated; }
		}

		public bool ShouldTexAppear
		{
			get { return otisDefeated; }
		}

		public bool ShouldTwinsAppear
		{
			get { return otisDefeated; }
		}

		/// <summary>
		/// Both Randy and Andy must be defeated; either one alone keeps Simon away.
		/// </summary>
		public bool ShouldSimonAppear
		{
			get { return randyDefeated && andyDefeated; }
		}

		/// <summary>
		/// Hostile before Simon is defeated, calm from then until the Merv warning cutscene has
		/// played, then hostile again. Winning the game turns hostility off in every case.
		/// </summary>
		public bool GangsAreHostile
		{
			get { return (!simonDefeated || mervWarningCutscenePlayed) && !WonTheGame; }
		}

		public bool ShouldAboboAppear
		{
			get { return !aboboBrokeThroughEmptyClassroom; }
		}

		public bool ShouldEtherAppear
		{
			get { return coachDefeated; }
		}

		public bool ShouldCalvinAppear
		{
			get { return purpleBeeDefeatedInAlley; }
		}

		/// <summary>
		/// Needs Calvin and all three old kingpins defeated.
		/// </summary>
		public bool ShouldCoachAppear
		{
			get { return calvinDefeated && oldRockoDefeated && oldTexDefeated && oldIvanDefeated; }
		}

		/// <summary>
		/// Needs the first mission, Alex and Ryan as the tag-along, and the alley Purple Bee still
		/// undefeated.
		/// </summary>
		public bool ShouldPurpleBeeAppear
		{
			get
			{
				return firstMissionGiven
					&& !purpleBeeDefeatedInAlley
					&& tagAlong == TagAlong.AlexAndRyan;
			}
		}

		/// <summary>
		/// Needs the alley Purple Bee defeated and all three warehouse sections cleared. Only the
		/// warehouse Pink Bee defeat flag removes her.
		/// </summary>
		public bool ShouldPinkBeeAppear
		{
			get
			{
				return purpleBeeDefeatedInAlley
					&& !pinkBeeDefeatedInWarehouse
					&& abandonedWarehouseCleared
					&& abandonedWarehouseElevatorCleared
					&& abandonedWarehouseInsideCleared;
			}
		}

		/// <summary>
		/// Needs all three old school levels cleared. Slick disappears once the defeat cutscene
		/// flag is set, not when slickDefeatedOnRooftop is set.
		/// </summary>
		public bool ShouldSlickAppear
		{
			get { return !slickDefeatedCutscenePlayed && oldSchoolLevel1Cleared && oldSchoolLevel2Cleared && oldSchoolLevel3Cleared; }
		}

		/// <summary>
		/// True whenever Coach is defeated and KingpinsAreAtLarge is false. That includes the case
		/// where kingpinQuestActive was never set, because KingpinsAreAtLarge requires it.
		/// </summary>
		public bool KingpinQuestComplete
		{
			get { return !KingpinsAreAtLarge && coachDefeated; }
		}

		/// <summary>
		/// The kingpins appear one at a time: Rocko while the quest is active and he is undefeated,
		/// Tex after Rocko, Ivan after Tex. Only Rocko's own property checks kingpinQuestActive;
		/// this property applies it to all three. So Rocko defeated, Tex undefeated and the quest
		/// inactive still counts as not at large.
		/// </summary>
		public bool KingpinsAreAtLarge
		{
			get { return kingpinQuestActive && (ShouldOldIvanAppear || ShouldOldRockoAppear || ShouldOldTexAppear); }
		}

		public bool ShouldOldRockoAppear
		{
			get { return kingpinQuestActive && !oldRockoDefeated; }
		}

		public bool ShouldOldTexAppear
		{
			get { return oldRockoDefeated && !oldTexDefeated; }
		}

		public bool ShouldOldIvanAppear
		{
			get { return oldTexDefeated && !oldIvanDefeated; }
		}

		/// <summary>
		/// Bees appear once Act reaches 2, and so keep appearing in act 3.
		/// </summary>
		public bool ShouldBeesAppear
		{
			get { return Act >= 2; }
		}

		/// <summary>
		/// Alexis is present from reaching Cyndi's house until the milk is delivered.
		/// </summary>
		public bool ShouldAlexisAppear
		{
			get { return arrivedAtCyndisHouse && !deliveredMilk; }
		}

		public bool ShouldMervAppear
		{
			get { return harrierAppearedOnLevelC; }
		}

		public bool ShouldAdamAppear
		{
			get { return backerDerrickDefeated; }
		}

		/// <summary>
		/// Runs from milk delivery until all six backers tested in ShouldDerrickAppear are
		/// defeated; Derrick's own flag is not part of that test.
		/// </summary>
		public bool BackerQuestIsActive
		{
			get { return deliveredMilk && !ShouldDerrickAppear; }
		}

		public bool ShouldDerrickAppear
		{
			get
			{
				return backerDannyDefeated
					&& backerJohnDefeated
					&& backerKevinDefeated
					&& backerLawrenceDefeated
					&& backerDallariaDefeated
					&& backerMelDefeated;
			}
		}

		public bool ShouldMeAppear
		{
			get { return Act == 3 && arrivedAtAutoShopInsideInAct3; }
		}

		public bool ShouldProtoAppear
		{
			get { return Act == 3 && arrivedAtCyndisHouseInAct3 && !protoDefeated; }
		}

		public bool ShouldProtoAppearAgain
		{
			get { return !protoDefeated && followedProtoToSchool && slickDefeatedAtFrontGate; }
		}

		/// <summary>
		/// Act 3 endgame chain. Defeating Me with followedProtoToSchool set brings Slick back until
		/// he is beaten at the front gate. That gate defeat brings Proto back. Me, gate Slick and
		/// Proto defeated together bring Doctor D until doctorDDefeated, after which
		/// ShouldDoctorDFinalFormAppear holds.
		/// </summary>
		public bool ShouldSlickAppearAgain
		{
			get { return meDefeated && followedProtoToSchool && !slickDefeatedAtFrontGate; }
		}
		
		public bool ShouldDoctorDAppear
		{
			get { return meDefeated && slickDefeatedAtFrontGate && protoDefeated && !doctorDDefeated; }
		}

		public bool ShouldDoctorDFinalFormAppear
		{
			get
			{
				return (doctorDDefeated);
			}
		}

		/// <summary>
		/// Needs both Slick flags, although either one alone moves Act past 1.
		/// </summary>
		public bool ShouldSlickUseEvilEvolution
		{
			get { return slickDefeatedOnRooftop && slickDefeatedCutscenePlayed; }
		}

		/// <summary>
		/// Tick stamps that start at -1. All four are saved, but the loading constructor resets
		/// baseDestructStartedAt to -1 after reading it.
		/// </summary>
		public int lastSubwayArrivedAt = -1;
		public int studyBreakStartedAt = -1;
		public int subwayTripStartedAt = -1;
		public int baseDestructStartedAt = -1;

		/// <summary>
		/// Field initializers run before either constructor body, so the loading constructor can
		/// fill clock and storedWeapons in place.
		/// </summary>
		public Clock clock = new Clock();

		/// <summary>
		/// Serialize writes entries in the dictionary's enumeration order under each level's
		/// definitions key, and the loader adds them back in the order read.
		/// </summary>
		public readonly OrderedDictionary<Level, List<StoredWeapon>> storedWeapons = new OrderedDictionary<Level, List<StoredWeapon>>();

		public List<short> visitedMoves = new List<short>(); // used to restore movelists and regenerate shortlists

		public bool WonTheGame
		{
			get
			{
				// note that if we won the game then we have actually reset the story, so we don't check for ResetStory == true
				return doctorDFinalFormDefeatedBy != null;
			}
		}

		/// <summary>
		/// True for a recorded winner name or for a story that was won and then reset.
		/// </summary>
		public bool WonTheGameOrNewGamePlus
		{
			get { return (doctorDFinalFormDefeatedBy != null) || wonAndResetStory; }
		}

		/// <summary>
		/// Clamps the recorded tier to 0..6 as an integer, then takes the larger of that and
		/// StoryDifficulty's integer value. A stored 9 is treated as 6 before the comparison.
		/// </summary>
		public Difficulty MaxDifficulty
		{
			get { return (Difficulty) (byte) Math.Max(((int) highestDifficultyReached).Clamp(0, 6), (int) StoryDifficulty); }
		}

		/// <summary>
		/// Checked from the latest milestone down, so the first true flag wins: protoDefeated alone
		/// yields Hour6 whatever else is set.
		/// </summary>
		public Difficulty StoryDifficulty
		{
			get
			{
				if (protoDefeated) return Difficulty.Hour6;
				if (wesDefeated) return Difficulty.Hour5;
				if (backerDerrickDefeated) return Difficulty.Hour4;
				if (slickDefeatedOnRooftop) return Difficulty.Hour3;
				if (pinkBeeDefeatedInWarehouse) return Difficulty.Hour2;
				if (simonDefeated) return Difficulty.Hour1;
				return Difficulty.Hour0;
			}
		}

		/// <summary>
		/// Leaves every field at its initializer or default: false flags, -1 stamps, empty
		/// collections and a new Clock.
		/// </summary>
		public StoryProgress()
		{
		}

		/// <summary>
		/// Writes a fixed sequence that the SaveGameDeserializeContext constructor must read in the
		/// same order with the same widths. A new field goes at the end behind a new version check,
		/// in both methods; otherwise every field after it loads shifted.
		/// </summary>
		public void Serialize(SaveGameSerializeContext context)
		{
			bool hasLastLevel = lastLevel != null;
			context.bw.WriteBoolean(hasLastLevel);
			if (hasLastLevel)
			{
				// Levels are stored by definitions key and resolved through definitions.levels on
				// load, so the key must still be present when the save is read.
				context.bw.Write(context.definitions.GetKeyForLevel(lastLevel));
				context.bw.WriteNullableString(lastLevelTargetSpawn);
			}
			// Enums are narrowed to a byte here and cast back from ReadByte on load.
			context.bw.Write((byte) wantedFor);
			context.bw.Write(lastSubwayArrivedAt);

			// Weapons that were dropped in levels

			context.bw.Write(storedWeapons.Count);
			// Layout: entry count, then for each level its key, its weapon count and one record
			// per weapon.
			foreach (var kvpStoredWeapons in storedWeapons)
			{
				context.bw.Write(context.definitions.GetKeyForLevel(kvpStoredWeapons.Key));
				var weapons = kvpStoredWeapons.Value;
				context.bw.Write(weapons.Count);
				foreach (var storedWeapon in weapons)
				{
					StoredWeapon sw = storedWeapon;
					context.bw.Write((byte) sw.type);
					// Each coordinate is written separately and read back with ReadInt32.
					context.bw.Write(sw.position.X);
					context.bw.Write(sw.position.Y);
					context.bw.Write(sw.position.Z);
					context.bw.Write(sw.facingLeft);
				}
			}

			// Animals

			context.bw.Write(punchedAnAnimal);
			context.bw.Write(animalFriendly);

			// River City High School

			context.bw.WriteBoolean(aboboDefeated);
			context.bw.WriteBoolean(adamDefeated);
			context.bw.WriteBoolean(alexisDefeated);
			context.bw.WriteBoolean(andyDefeated);
			context.bw.WriteBoolean(calvinDefeated);
			context.bw.WriteBoolean(coachDefeated);
			context.bw.WriteBoolean(doctorDDefeated);
			context.bw.WriteBoolean(etherDefeated);
			context.bw.WriteBoolean(ivanDefeated);
			context.bw.WriteBoolean(meDefeated);
			context.bw.WriteBoolean(otisDefeated);
			context.bw.WriteBoolean(pinkBeeDefeatedInWarehouse);
			context.bw.WriteBoolean(protoDefeated);
			context.bw.WriteBoolean(purpleBeeDefeatedInAlley);
			context.bw.WriteBoolean(randyDefeated);
			context.bw.WriteBoolean(simonDefeated);
			context.bw.WriteBoolean(slickDefeatedOnRooftop);
			context.bw.WriteBoolean(texDefeated);
			context.bw.WriteBoolean(wesDefeated);
			context.bw.WriteNullableString(doctorDFinalFormDefeatedBy);
			context.bw.WriteBoolean(oldIvanDefeated);
			context.bw.WriteBoolean(oldRockoDefeated);
			context.bw.WriteBoolean(oldTexDefeated);
			context.bw.WriteBoolean(aboboBrokeThroughEmptyClassroom);
			context.bw.WriteBoolean(firstMissionGiven);
			context.bw.Write(firstTimeSoda);
			context.bw.WriteBoolean(oldSchoolLevel1Cleared);
			context.bw.WriteBoolean(oldSchoolLevel2Cleared);
			context.bw.WriteBoolean(oldSchoolLevel3Cleared);
			context.bw.WriteBoolean(harrierAppearedOnLevelC);
			// Written even though the loader overwrites it with -1 afterwards.
			context.bw.Write(baseDestructStartedAt);
			context.bw.Write(subwayTripStartedAt);
			context.bw.WriteBoolean(harrierCrashed);
			context.bw.WriteBoolean(lobbyAirVentDestroyed);
			context.bw.WriteBoolean(storageAirVentDestroyed);
			context.bw.WriteBoolean(mervWarningCutscenePlayed);
			context.bw.WriteBoolean(cyndiFlashbackHappened);
			context.bw.WriteBoolean(firstTimeInventoryItem);
			context.bw.WriteBoolean(firstTimeLevelUp);
			context.bw.WriteBoolean(firstTimeHoopHint);
			context.bw.WriteBoolean(firstTimeDoorHint);
			context.bw.WriteBoolean(firstTimeIvanTutorial);
			context.bw.WriteBoolean(firstTimeTexTutorial);
			context.bw.WriteBoolean(firstTimeWeaponTutorial);
			context.bw.WriteBoolean(firstTimeTwinsTutorial);
			context.bw.Write(studyBreakStartedAt);
			context.bw.Write(slickDefeatedCutscenePlayed);
			context.bw.Write((byte) wantedLevel);
			context.bw.WriteBoolean(abandonedWarehouseCleared);
			context.bw.WriteBoolean(abandonedWarehouseElevatorCleared);
			context.bw.WriteBoolean(abandonedWarehouseInsideCleared);
			context.bw.WriteNullableString(lastSlickLocation);
			context.bw.WriteBoolean(posterUnlocked);
			context.bw.WriteBoolean(arrivedAtHideoutGarage);
			context.bw.WriteBoolean(arrivedAtHideoutHotel);
			context.bw.WriteBoolean(arrivedAtForestEntrance);
			context.bw.WriteBoolean(purpleBeeDefeatedInForest);
			context.bw.WriteBoolean(pinkBeeDefeatedInForest);
			context.bw.WriteBoolean(arrivedAtCyndisHouse);
			context.bw.WriteBoolean(arrivedAtForestCave);
			context.bw.WriteBoolean(deliveredMilk);
			context.bw.WriteBoolean(backerLawrenceDefeated);
			context.bw.WriteBoolean(backerDallariaDefeated);
			context.bw.WriteBoolean(backerDannyDefeated);
			context.bw.WriteBoolean(backerKevinDefeated);
			context.bw.WriteBoolean(backerJohnDefeated);
			context.bw.WriteBoolean(backerMelDefeated);
			context.bw.WriteBoolean(backerDerrickDefeated);
			context.bw.WriteBoolean(kingpinQuestActive);
			context.bw.WriteBoolean(arrivedAtAutoShopInsideInAct2);
			context.bw.Write(timesKingpinFled);
			context.bw.Write(oldRockoEscaped);
			context.bw.Write(oldTexEscaped);
			context.bw.Write(oldIvanEscaped);
			context.bw.Write(arrivedAtAutoShopInsideInAct1);
			context.bw.Write((byte) adoptedCats);
			context.bw.WriteBoolean(sawAlexisAtMall);
			context.bw.WriteBoolean(followedProtoToSchool);
			// The loader reads each clock field back as a single byte, in this order.
			context.bw.Write(clock.hours);
			context.bw.Write(clock.minutes);
			context.bw.Write(clock.seconds);
			context.bw.Write(clock.ticks);
			context.bw.Write(clock.timeScale);
			context.bw.WriteBoolean(protoEscaped);
			context.bw.WriteBoolean(arrivedAtCyndisHouseInAct3);
			context.bw.WriteBoolean(slickDefeatedAtFrontGate);
			context.bw.WriteBoolean(arrivedAtUndergroundBase);
			context.bw.WriteBoolean(duplicannonDefeated);
			context.bw.WriteBoolean(lastCutscenePlayed);
			context.bw.WriteBoolean(firstTimeClones);
			context.bw.WriteBoolean(firstTimeAgents);
			context.bw.WriteBoolean(arrivedAtAutoShopInsideInAct3);
			context.bw.WriteBoolean(firstTimeUndergroundBaseElevator);
			context.bw.WriteBoolean(firstTimeUndergroundBaseTutorial1);
			context.bw.WriteBoolean(firstTimeUndergroundBaseTutorial2);
			context.bw.WriteBoolean(firstTimeUndergroundBaseTutorial3);
			context.bw.Write((byte) roboParts);
			context.bw.Write((byte) suitParts);
			context.bw.WriteBoolean(pBotUnlocked);
			context.bw.Write(pawnShopWeapons);
			context.bw.WriteBoolean(arrivedAtLobbyInEscapeMode);
			context.bw.Write((byte) mysteryBoxes);
			context.bw.WriteBoolean(whippled);

			// Each version block has an identical gate in the loader. When a save's version is
			// older than a block, the fields in that block keep their defaults on load.
			if (context.Version >= 2)
			{
				context.bw.Write(visitedMoves.Count);
				foreach (short move in visitedMoves) 
					context.bw.Write(move);
			}

			if (context.Version >= 3)
			{
				context.bw.Write(firstTimeClassroomDoorHint);
			}

			if (context.Version >= 4)
			{
				context.bw.Write((byte) tagAlong);
			}

			if (context.Version >= 6)
			{
				context.bw.Write(firstTimeXp);
				context.bw.Write(firstTimeBlockPush);
				context.bw.Write(firstTimeHideout);
				context.bw.Write(firstTimeBoss);
				context.bw.Write(firstTimeDeath);
				context.bw.Write(firstTimeStamina);
				context.bw.Write(firstTimeWillpower);
				context.bw.Write(firstTimeEnergy);
				context.bw.Write(firstTimeSpecial);
				context.bw.Write(firstTimeRunning);
			}

			if (context.Version >= 7)
			{
				// Writes the computed MaxDifficulty, not the raw field. The loader stores it in
				// highestDifficultyReached, so the tier reached survives later flag resets.
				context.bw.Write((byte) MaxDifficulty);
			}

			if (context.Version >= 8)
			{
				context.bw.WriteBoolean(firstTimeLockerDoorScene);
			}

			if (context.Version >= 10)
			{
				context.bw.WriteBoolean(wonAndResetStory);
			}

			if (context.Version >= 11)
			{
				context.bw.WriteBoolean(hardMode);
				context.bw.WriteBoolean(noProgressionMode);
			}
		}

		/// <summary>
		/// Mirror of Serialize. Fields that are never saved, and fields from versions newer than
		/// context.Version, keep their initializer or default values.
		/// </summary>
		public StoryProgress(SaveGameDeserializeContext context)
		{
			bool hasLastLevel = context.br.ReadBoolean();
			if (hasLastLevel)
			{
				// Looked up by the key Serialize wrote from GetKeyForLevel.
				lastLevel = context.definitions.levels[context.br.ReadString()];
				lastLevelTargetSpawn = context.br.ReadNullableString();
			}
			wantedFor = (WantedFor) context.br.ReadByte();
			lastSubwayArrivedAt = context.br.ReadInt32();

			// Weapons that were dropped in levels

			int storedWeaponsCount = context.br.ReadInt32();
			for (int i = 0; i < storedWeaponsCount; i++)
			{
				Level level = context.definitions.levels[context.br.ReadString()];

				int weaponsCount = context.br.ReadInt32();
				// The list goes into storedWeapons before it is filled. Because it is the same
				// object, the weapons added below appear in the map.
				var weapons = new List<StoredWeapon>(weaponsCount);
				storedWeapons.Add(level, weapons);

				for (int j = 0; j < weaponsCount; j++)
				{
					var type = (WeaponType) context.br.ReadByte();
					int posX = context.br.ReadInt32();
					int posY = context.br.ReadInt32();
					int posZ = context.br.ReadInt32();
					bool facingLeft = context.br.ReadBoolean();
					var storedWeapon = new StoredWeapon(type, new Position(posX, posY, posZ), facingLeft);
					weapons.Add(storedWeapon);
				}
			}

			// Animals

			punchedAnAnimal = context.br.ReadBoolean();
			animalFriendly = context.br.ReadBoolean();

			// River City High School

			aboboDefeated = context.br.ReadBoolean();
			adamDefeated = context.br.ReadBoolean();
			alexisDefeated = context.br.ReadBoolean();
			andyDefeated = context.br.ReadBoolean();
			calvinDefeated = context.br.ReadBoolean();
			coachDefeated = context.br.ReadBoolean();
			doctorDDefeated = context.br.ReadBoolean();
			etherDefeated = context.br.ReadBoolean();
			ivanDefeated = context.br.ReadBoolean();
			meDefeated = context.br.ReadBoolean();
			otisDefeated = context.br.ReadBoolean();
			pinkBeeDefeatedInWarehouse = context.br.ReadBoolean();
			protoDefeated = context.br.ReadBoolean();
			purpleBeeDefeatedInAlley = context.br.ReadBoolean();
			randyDefeated = context.br.ReadBoolean();
			simonDefeated = context.br.ReadBoolean();
			slickDefeatedOnRooftop = context.br.ReadBoolean();
			texDefeated = context.br.ReadBoolean();
			wesDefeated = context.br.ReadBoolean();
			doctorDFinalFormDefeatedBy = context.br.ReadNullableString();
			oldIvanDefeated = context.br.ReadBoolean();
			oldRockoDefeated = context.br.ReadBoolean();
			oldTexDefeated = context.br.ReadBoolean();
			aboboBrokeThroughEmptyClassroom = context.br.ReadBoolean();
			firstMissionGiven = context.br.ReadBoolean();
			firstTimeSoda = context.br.ReadBoolean();
			oldSchoolLevel1Cleared = context.br.ReadBoolean();
			oldSchoolLevel2Cleared = context.br.ReadBoolean();
			oldSchoolLevel3Cleared = context.br.ReadBoolean();
			harrierAppearedOnLevelC = context.br.ReadBoolean();
			baseDestructStartedAt = context.br.ReadInt32();
			subwayTripStartedAt = context.br.ReadInt32();
			harrierCrashed = context.br.ReadBoolean();
			lobbyAirVentDestroyed = context.br.ReadBoolean();
			storageAirVentDestroyed = context.br.ReadBoolean();
			mervWarningCutscenePlayed = context.br.ReadBoolean();
			cyndiFlashbackHappened = context.br.ReadBoolean();
			firstTimeInventoryItem = context.br.ReadBoolean();
			firstTimeLevelUp = context.br.ReadBoolean();
			firstTimeHoopHint = context.br.ReadBoolean();
			firstTimeDoorHint = context.br.ReadBoolean();
			firstTimeIvanTutorial = context.br.ReadBoolean();
			firstTimeTexTutorial = context.br.ReadBoolean();
			firstTimeWeaponTutorial = context.br.ReadBoolean();
			firstTimeTwinsTutorial = context.br.ReadBoolean();
			studyBreakStartedAt = context.br.ReadInt32();
			slickDefeatedCutscenePlayed = context.br.ReadBoolean();
			wantedLevel = (WantedLevel) context.br.ReadByte();
			abandonedWarehouseCleared = context.br.ReadBoolean();
			abandonedWarehouseElevatorCleared = context.br.ReadBoolean();
			abandonedWarehouseInsideCleared = context.br.ReadBoolean();
			lastSlickLocation = context.br.ReadNullableString();
			posterUnlocked = context.br.ReadBoolean();
			arrivedAtHideoutGarage = context.br.ReadBoolean();
			arrivedAtHideoutHotel = context.br.ReadBoolean();
			arrivedAtForestEntrance = context.br.ReadBoolean();
			purpleBeeDefeatedInForest = context.br.ReadBoolean();
			pinkBeeDefeatedInForest = context.br.ReadBoolean();
			arrivedAtCyndisHouse = context.br.ReadBoolean();
			arrivedAtForestCave = context.br.ReadBoolean();
			deliveredMilk = context.br.ReadBoolean();
			backerLawrenceDefeated = context.br.ReadBoolean();
			backerDallariaDefeated = context.br.ReadBoolean();
			backerDannyDefeated = context.br.ReadBoolean();
			backerKevinDefeated = context.br.ReadBoolean();
			backerJohnDefeated = context.br.ReadBoolean();
			backerMelDefeated = context.br.ReadBoolean();
			backerDerrickDefeated = context.br.ReadBoolean();
			kingpinQuestActive = context.br.ReadBoolean();
			arrivedAtAutoShopInsideInAct2 = context.br.ReadBoolean();
			timesKingpinFled = context.br.ReadByte();
			oldRockoEscaped = context.br.ReadBoolean();
			oldTexEscaped = context.br.ReadBoolean();
			oldIvanEscaped = context.br.ReadBoolean();
			arrivedAtAutoShopInsideInAct1 = context.br.ReadBoolean();
			adoptedCats = (AdoptedCats) context.br.ReadByte();
			sawAlexisAtMall = context.br.ReadBoolean();
			followedProtoToSchool = context.br.ReadBoolean();
			clock.hours = context.br.ReadByte();
			clock.minutes = context.br.ReadByte();
			clock.seconds = context.br.ReadByte();
			clock.ticks = context.br.ReadByte();
			clock.timeScale = context.br.ReadByte();
			protoEscaped = context.br.ReadBoolean();
			arrivedAtCyndisHouseInAct3 = context.br.ReadBoolean();
			slickDefeatedAtFrontGate = context.br.ReadBoolean();
			arrivedAtUndergroundBase = context.br.ReadBoolean();
			duplicannonDefeated = context.br.ReadBoolean();
			lastCutscenePlayed = context.br.ReadBoolean();
			firstTimeClones = context.br.ReadBoolean();
			firstTimeAgents = context.br.ReadBoolean();
			arrivedAtAutoShopInsideInAct3 = context.br.ReadBoolean();
			firstTimeUndergroundBaseElevator = context.br.ReadBoolean();
			firstTimeUndergroundBaseTutorial1 = context.br.ReadBoolean();
			firstTimeUndergroundBaseTutorial2 = context.br.ReadBoolean();
			firstTimeUndergroundBaseTutorial3 = context.br.ReadBoolean();
			roboParts = (RoboParts) context.br.ReadByte();
			suitParts = (SuitParts) context.br.ReadByte();
			pBotUnlocked = context.br.ReadBoolean();
			pawnShopWeapons = context.br.ReadUInt32();
			arrivedAtLobbyInEscapeMode = context.br.ReadBoolean();
			mysteryBoxes = (MysteryBoxes) context.br.ReadByte();
			whippled = context.br.ReadBoolean();

			if (context.Version >= 2)
			{
				int visitedMovesCount = context.br.ReadInt32();
				// Replaces the empty initializer list. Saves older than version 2 keep that empty
				// list.
				visitedMoves = new List<short>(visitedMovesCount);

				for (int i = 0; i < visitedMovesCount; i++)
				{
					visitedMoves.Add(context.br.ReadInt16());
				}
			}

			if (context.Version >= 3)
			{
				firstTimeClassroomDoorHint = context.br.ReadBoolean();
			}

			if (context.Version >= 4)
			{
				tagAlong = (TagAlong) context.br.ReadByte();
			}

			if (context.Version >= 6)
			{
				firstTimeXp = context.br.ReadBoolean();
				firstTimeBlockPush = context.br.ReadBoolean();
				firstTimeHideout = context.br.ReadBoolean();
				firstTimeBoss = context.br.ReadBoolean();
				firstTimeDeath = context.br.ReadBoolean();
				firstTimeStamina = context.br.ReadBoolean();
				firstTimeWillpower = context.br.ReadBoolean();
				firstTimeEnergy = context.br.ReadBoolean();
				firstTimeSpecial = context.br.ReadBoolean();
				firstTimeRunning = context.br.ReadBoolean();
			}

			if (context.Version >= 7)
			{
				highestDifficultyReached = (Difficulty) context.br.ReadByte();
			}

			if (context.Version >= 8)
			{
				firstTimeLockerDoorScene = context.br.ReadBoolean();
			}

			if (context.Version >= 10)
			{
				wonAndResetStory = context.br.ReadBoolean();
			}

			if (context.Version >= 11) {
				hardMode = context.br.ReadBoolean();
				noProgressionMode = context.br.ReadBoolean();
			}

			// Discards the value read earlier, so a loaded game starts with the same -1 a fresh
			// instance has for this stamp.
			baseDestructStartedAt = -1;
		}

		/// <summary>
		/// Tests bit n of pawnShopWeapons, where n is the weapon's value. Shift binds tighter than
		/// &amp;, so this is (mask &gt;&gt; n) &amp; 1. For example, type value 3 with mask 0b1000
		/// gives 1, meaning available.
		/// </summary>
		public static bool IsWeaponAvailable(UpdateContext updateContext, WeaponType weaponType)
		{
			return (updateContext.GameState.storyProgress.pawnShopWeapons >> (byte) weaponType & 0x00000001) != 0;
		}

		/// <summary>
		/// Clears the stock, then draws random types in 0..35 until five are set. A draw that is
		/// blacklisted or already in stock does not advance count, so duplicates are redrawn rather
		/// than shrinking the stock.
		/// </summary>
		public static void RestockPawnShopInventory(UpdateContext updateContext)
		{
			updateContext.GameState.storyProgress.pawnShopWeapons = 0;
			for (int count = 0; count < 5; ) // 5 wep
			{
				var randomWeaponType = (WeaponType) (updateContext.random.Next()%36); //grab a new random
				if (!IsOnWeaponBlackList(updateContext, randomWeaponType))
				{
					if (!IsWeaponAvailable(updateContext, randomWeaponType))
					{
						//move from count to bit
						updateContext.GameState.storyProgress.pawnShopWeapons |= (uint) (1 << (byte) randomWeaponType);
						count++;
					}
				}
			}
		}


		/// <summary>
		/// Preserves the unique nature of certain weapons.
		/// </summary>
		public static bool IsOnWeaponBlackList(UpdateContext updateContext, WeaponType weaponType) {
			// Three tiers. Six types are excluded in every case. CompactDisc is excluded unless
			// exclusiveWeapons or exclusiveOst is on. GoldTrashCan, MorningStar and DoubleBat are
			// excluded only while exclusiveWeapons is off. For example, with exclusiveWeapons on
			// and exclusiveOst off, both CompactDisc and MorningStar are allowed.
			switch (weaponType) {
				case WeaponType.Hat:
				case WeaponType.Snowball:
				case WeaponType.Yarn:
				case WeaponType.Mouse:
				case WeaponType.CatSword:
				case WeaponType.Milk:
					return true;

				case WeaponType.CompactDisc:
					return !updateContext.GameState.exclusiveWeapons && !updateContext.GameState.exclusiveOst;

				default:
					// With exclusiveWeapons on, every type that reaches this branch is allowed.
					if (updateContext.GameState.exclusiveWeapons) {
						return false;
					}
					switch (weaponType) {
						case WeaponType.GoldTrashCan:
						case WeaponType.MorningStar:
						case WeaponType.DoubleBat:
							return true;
					}
					return false;
			}
		}

		/// <summary>
		/// Restore the player back to the start of Act 1 (after the Battle Royale), and make it so enemies won't appear early.
		/// For debug purposes.
		/// </summary>
		public void SetAct1Conditions()
		{
			// Sets the six flags the early appearance gates and Act read first. With simonDefeated
			// true, Act becomes at least 1.
			ivanDefeated = true;
			otisDefeated = true;
			texDefeated = true;
			randyDefeated = true;
			andyDefeated = true;
			simonDefeated = true;
		}

		/// <summary>
		/// Restore the player back to the start of Act 2, similar to the above method.
		/// For debug purposes.
		/// </summary>
		public void SetAct2Conditions()
		{
			SetAct1Conditions();
			SetAlexAndRyanConditions();
			mervWarningCutscenePlayed = true;
			aboboBrokeThroughEmptyClassroom = true;
			firstMissionGiven = true;
			purpleBeeDefeatedInAlley = true;
			pinkBeeDefeatedInWarehouse = true;
			calvinDefeated = true;
			etherDefeated = true;
			kingpinQuestActive = true;
			oldRockoDefeated = true;
			oldTexDefeated = true;
			oldIvanDefeated = true;
			coachDefeated = true;
			oldSchoolLevel1Cleared = true;
			oldSchoolLevel2Cleared = true;
			oldSchoolLevel3Cleared = true;
			// Both Slick flags are set, so Act reports at least 2 and ShouldSlickUseEvilEvolution
			// becomes true.
			slickDefeatedOnRooftop = true;
			slickDefeatedCutscenePlayed = true;
		}

		/// <summary>
		/// Restore the player back to the start of Act 3, similar to the above method.
		/// For debug purposes.
		/// </summary>
		public void SetAct3Conditions()
		{
			// These setters only assign true, plus one -1 stamp, so repeated calls do no harm.
			// This method reaches SetAct2Conditions twice: once directly and once through the
			// backer quest setters.
			SetAct2Conditions();
			SetBackerQuestCompletedConditions();
			adamDefeated = true;
			// With both Slick flags already set, wesDefeated moves Act to 3.
			wesDefeated = true;
		}

		public void SetBackerQuestCompletedConditions()
		{
			// Starts from the quest-start state, then adds all seven backer defeats. The six in
			// ShouldDerrickAppear end BackerQuestIsActive, and Derrick's flag enables
			// ShouldAdamAppear and raises StoryDifficulty to Hour4 unless a later milestone is
			// set.
			SetBackerQuestStartConditions();
			backerDannyDefeated = true;
			backerLawrenceDefeated = true;
			backerDallariaDefeated = true;
			backerKevinDefeated = true;
			backerMelDefeated = true;
			backerJohnDefeated = true;
			backerDerrickDefeated = true;
		}

		public void SetBackerQuestStartConditions()
		{
			// On top of the act 2 state, deliveredMilk opens the backer quest. On a fresh state
			// with no backers defeated, this makes BackerQuestIsActive true.
			SetAct2Conditions();
			purpleBeeDefeatedInForest = true;
			pinkBeeDefeatedInForest = true;
			arrivedAtCyndisHouse = true;
			sawAlexisAtMall = true;
			deliveredMilk = true;
			alexisDefeated = true;
			arrivedAtAutoShopInsideInAct2 = true;
		}

		public void SetAlexAndRyanConditions()
		{
			// Builds on the post-warning state, which includes the act 1 flags, then marks the
			// lobby escape and first mission as done.
			SetPostMervWarningConditions();
			arrivedAtLobbyInEscapeMode = true;
			lobbyAirVentDestroyed = true;
			arrivedAtAutoShopInsideInAct1 = true;
			firstMissionGiven = true;
		}

		public void SetPostMervWarningConditions()
		{
			SetAct1Conditions();
			firstTimeClassroomDoorHint = true;
			studyBreakStartedAt = -1; // reset break time just in case
			mervWarningCutscenePlayed = true;
		}

		/// <summary>
		/// type starts as Alex and stays Alex, with false returned, when the name is null or blank.
		/// Otherwise Enum.TryParse decides; a failed parse leaves type at default(CharacterType),
		/// and numeric strings such as "0" also parse.
		/// </summary>
		public bool TryGetCharacterTypeForGameWinner(out CharacterType type)
		{
			type = CharacterType.Alex;
			return !string.IsNullOrWhiteSpace(doctorDFinalFormDefeatedBy) && Enum.TryParse(doctorDFinalFormDefeatedBy, out type);
		}

		public void LoseTheCops()
		{
			wantedFor = WantedFor.NotWanted;
			wantedLevel = WantedLevel.NotWanted;
		}

		/// <summary>
		/// Marks general tutorials as seen. The story-linked ones are left as they are: the Ivan,
		/// Tex and Twins tutorials, the door hints other than the hoop hint, and the underground
		/// base tutorials.
		/// </summary>
		public void NoNonStoryTutorials()
		{
			firstTimeXp = true;
			firstTimeNight = true;
			firstTimeBoss = true;
			firstTimeBlockPush = true;
			firstTimeDeath = true;
			firstTimeEnergy = true;
			firstTimeHideout = true;
			firstTimeInventoryItem = true;
			firstTimeLevelUp = true;
			firstTimeWeaponTutorial = true;
			firstTimeWillpower = true;
			firstTimeStamina = true;
			firstTimeSpecial = true;
			firstTimeSoda = true;
			firstTimeAgents = true;
			firstTimeClones = true;
			firstTimeHoopHint = true;
			firstTimeRunning = true;
		}

		/// <summary>
		/// Only moves the resume point. Every ResetStoryTo method adds conditions and clears none,
		/// so flags already set stay set.
		/// </summary>
		public void ResetStoryToAct0(Definitions definitions)
		{
			// These literal keys must match entries in definitions.levels for the lookup to
			// succeed.
			lastLevel = definitions.levels["levels\\og-rchs-entrance"];
			lastLevelTargetSpawn = Symbols.DefaultSpawn;
		}

		public void ResetStoryToAct1(Definitions definitions)
		{
			SetAct1Conditions();
			lastLevel = definitions.levels["levels\\rchs-level-1"];
			lastLevelTargetSpawn = "RCHSGym";
		}

		public void ResetStoryToAct2(Definitions definitions)
		{
			// Applies the Alex and Ryan state, which includes act 1, then the Calvin, bee, kingpin
			// and Coach chain. Neither Slick flag is set here.
			SetAlexAndRyanConditions();
			purpleBeeDefeatedInAlley = true;
			calvinDefeated = true;
			pinkBeeDefeatedInWarehouse = true;
			kingpinQuestActive = true;
			oldRockoDefeated = true;
			oldTexDefeated = true;
			oldIvanDefeated = true;
			coachDefeated = true;
			storageAirVentDestroyed = true;
			etherDefeated = true;
			lastLevel = definitions.levels["levels\\old-rchs-entrance"];
			lastLevelTargetSpawn = "HealthClub";
		}

		public void ResetStoryToAct3(Definitions defininitions)
		{
			// The completed backer quest already includes the act 2 state. Adam's defeat is added
			// on top, but wesDefeated is not set here.
			SetBackerQuestCompletedConditions();
			adamDefeated = true;
			lastLevel = defininitions.levels["levels\\kruger-main-office"];
			lastLevelTargetSpawn = Symbols.DefaultSpawn;
		}
	
		/// <summary>
		/// Tests the actor's runtime type in a fixed order and stops at the first match. If one of
		/// these types derives from another, the earlier check wins. Actors that match no type
		/// change nothing.
		/// </summary>
		public void UpdateStoryProgressForDefeatedEnemy(Actor actor)
		{
			var abobo = actor as Abobo;
			if (abobo != null)
			{
				aboboDefeated = true;
				return;
			}
			var adam = actor as Adam;
			if (adam != null)
			{
				adamDefeated = true;
				return;
			}
			var andy = actor as Andy;
			if (andy != null)
			{
				andyDefeated = true;
				return;
			}
			var calvin = actor as Calvin;
			if (calvin != null)
			{
				calvinDefeated = true;
				return;
			}
			var coach = actor as Coach;
			if (coach != null)
			{
				coachDefeated = true;
				return;
			}
			var doctorD = actor as DoctorD;
			if (doctorD != null)
			{
				doctorDDefeated = true;
				return;
			}
			var ether = actor as Ether;
			if (ether != null)
			{
				etherDefeated = true;
				return;
			}
			var ivan = actor as Ivan;
			if (ivan != null)
			{
				ivanDefeated = true;
				return;
			}
			var me = actor as Me;
			if (me != null)
			{
				meDefeated = true;
				return;
			}
			var otis = actor as Otis;
			if (otis != null)
			{
				otisDefeated = true;
				return;
			}
			// A Pink Bee defeat is recorded as the warehouse one and a Purple Bee defeat as the
			// alley one; the forest flags are not set here.
			var pinkBee = actor as PinkBee;
			if (pinkBee != null)
			{
				pinkBeeDefeatedInWarehouse = true;
				return;
			}
			// Proto matches but sets no flag, so protoDefeated is not changed by this method.
			var proto = actor as Proto;
			if (proto != null)
			{
				return;
			}
			var purpleBee = actor as PurpleBee;
			if (purpleBee != null)
			{
				purpleBeeDefeatedInAlley = true;
				return;
			}
			var randy = actor as Randy;
			if (randy != null)
			{
				randyDefeated = true;
				return;
			}
			var simon = actor as Simon;
			if (simon != null)
			{
				simonDefeated = true;
				return;
			}
			// Any Slick defeat lands in slickDefeatedOnRooftop; slickDefeatedAtFrontGate is not
			// set here.
			var slick = actor as Slick;
			if (slick != null)
			{
				slickDefeatedOnRooftop = true;
				return;
			}
			var tex = actor as Tex;
			if (tex != null)
			{
				texDefeated = true;
				return;
			}
			var derrick = actor as Derrick;
			if (derrick != null)
			{
				backerDerrickDefeated = true;
				return;
			}
			var wes = actor as Wes;
			if (wes != null)
			{
				wesDefeated = true;
			}
		}

		public void PlayerDidBuyFood(UpdateContext updateContext, Character player, FoodShopsPatronized shopType)
		{
			// Recording the purchase and checking the unlock happen together in the static helper.
			TryUnlockMikePlumberJumpKick(updateContext, player, shopType);
		}

		public static void TryUnlockMikePlumberJumpKick(UpdateContext updateContext, Character player, FoodShopsPatronized shopType)
		{
			var storyProgress = updateContext.GameState.storyProgress;
			// OR-ing makes repeat purchases at the same shop change nothing. The unlock is
			// attempted on every call while the set-bit count equals 33, and only for the player
			// passed in.
			storyProgress.foodShopsPatronized |= shopType;
			int foodShopsPatronizedInt = (int) updateContext.GameState.storyProgress.foodShopsPatronized;
			if (foodShopsPatronizedInt.CountBitsSet() == 33) //there are 33 resteraunts
			{
				var playerController = (PlayerController) player.controller;
				var unlocks = playerController.unlockCollection;
				// A missing collection, or a null result from GetHeroIfUnlockedAndHasData, leaves
				// the move locked without error.
				if (unlocks != null)
				{
					Unlock mike = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Mike);
					if (mike != null)
					{
						mike.UnlockMove((int) CharacterMove.HeroJumpKickMike);
					}
				}
			}
		}

		public static void TryUnlockRudyGrappleTaunt(UpdateContext updateContext)
		{
			// HasFlag(All) holds when every bit of All is set in roboParts. Each player whose
			// unlock collection returns Rudy then gets the taunt.
			if (updateContext.GameState.storyProgress.roboParts.HasFlag(RoboParts.All)) //if rudy has all parts
			{
				foreach (Character player in updateContext.players)
				{
					var playerController = (PlayerController) player.controller;
					var unlocks = playerController.unlockCollection;
					if (unlocks != null)
					{
						Unlock rudy = unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Rudy);
						if (rudy != null)
						{
							rudy.UnlockMove((int) CharacterMove.HeroTaunt3);
						}
					}
				}
			}
		}
	}
}
