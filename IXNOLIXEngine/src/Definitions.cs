/*
 * Holds the game's loaded content as fields on one object: shadow layers and bounds, tutorial tag
 * sets, string banks, achievement info, dojo and shop item banks, map objective and location data,
 * sound effects, cues and levels, and many animation sets for cutscenes, menus, characters,
 * enemies, vehicles, weapons and effects. The class has no methods of its own, so it only stores
 * these values for other code to read and fill. Reference-type fields start out null until
 * something assigns them, and nothing here assigns any field. The type carries the
 * SerializationRoot attribute.
 */
using System.Collections.Generic;
using Common.Collections;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using Serialization;

namespace IXNOLIX.Engine
{
	[SerializationRoot]
	public partial class Definitions
	{
		/// <summary>
		/// A single list of shadow layers, whereas the next field is an array of lists in which
		/// each element holds its own separate list of layers.
		/// </summary>
		public List<ShadowLayer> fixedSizedShadow;
		public List<ShadowLayer>[] shadowRings;
		/// <summary>
		/// Two independent Bounds values declared on one line; they share only their type.
		/// </summary>
		public Bounds shadowRingBounds, shadowRingBoundsLifter;

		public List<TagSet> tutorialList;

		/// <summary>
		/// Private, unlike most fields here, so only members of this class can reach these string
		/// banks.
		/// </summary>
		private StringBank[] stringBanks;

		public AchievementInfo[] achievementInfo;

		/// <summary>
		/// Each entry in this list is a whole array of dojo items, so one bank is a group of items
		/// rather than a single item.
		/// </summary>
		public List<DojoItem[]> dojoItemsBank;
		/// <summary>
		/// Built the same way as the dojo bank, as a list whose entries are arrays of inventory
		/// items.
		/// </summary>
		public List<InventoryItem[]> shopItemsBank;

		/// <summary>
		/// Cutscene animation sets declared together on one line; each name is a separate field.
		/// </summary>
		public AnimationSet cutsceneFlashbackIntro, cutsceneFlashbackStart, cutsceneFlashbackEnd, cutsceneSlickMysteriousFigure, cutsceneSlickEscape, cutsceneSlickEscapeSlow, cutsceneSlickPrison, cutsceneMervWarning;
		public AnimationSet cutsceneEndingAlexRyan, cutsceneEndingClassroom, cutsceneEndingNewspaper, cutsceneEndingLeaving, cutsceneEndingCredits;
		public AnimationSet cutsceneSauna;

		public AnimationSet food;

		/// <summary>
		/// Menu, HUD and title animation sets; the declaration continues onto the next line.
		/// </summary>
		public AnimationSet characterSelectScreen, arenaSelectScreen, pauseScreen, saveGameScreen, hud, charms, bumperScreens, titleIn, titleIdle, optionsScreen,
			lobbyScreen, gameOverScreen, connectingScreen, worldMapScreen;
		/// <summary>
		/// Map data is kept in plain lists, so entries are reached by index or by scanning the
		/// list.
		/// </summary>
		public List<MapObjectiveData> mapObjectives;
		public List<MapLocationData> mapHideouts, mapSubways;

		/// <summary>
		/// Has no access modifier, so it is private; sound effects are looked up by string key.
		/// </summary>
		OrderedDictionary<string, SafeSoundEffect> soundBank;
		/// <summary>
		/// Also private by default; cues are looked up by string key, like the sound bank.
		/// </summary>
		OrderedDictionary<string, Cue> cues;
		/// <summary>
		/// Stored on its own as a plain count; nothing in this class computes it from the cues
		/// dictionary.
		/// </summary>
		public int cuesWithIds;

		/// <summary>
		/// Levels are held twice: here keyed by string, and again in the list below.
		/// </summary>
		public OrderedDictionary<string, Level> levels;
		/// <summary>
		/// A separate list of the same Level type; nothing in this class keeps it matched to the
		/// levels dictionary.
		/// </summary>
		public List<Level> levelsList;

		public List<AnimationSet> userProps;

		/// <summary>
		/// Each comma-separated name is its own AnimationSet field, and each starts as null.
		/// </summary>
		public AnimationSet alex,
			alexBlue,
			alexGreen,
			alexKhaki,
			alexClone,
			ryan,
			ryanRed,
			ryanGreen,
			ryanPurple,
			ryanClone,
			glen,
			glenRed,
			glenGreen,
			glenBlack,
			glenClone,
			paul,
			paulPink,
			paulGreen,
			paulRed,
			paulClone,
			bruno,
			brunoClone,
			brunoRed,
			brunoGreen,
			brunoBlue,
			brunoPink,
			mike,
			mikeBlue,
			mikeGreen,
			mikeGrey,
			mikeClone,
			mikeFat,
			mikeFatBlue,
			mikeFatGreen,
			mikeFatGrey,
			mikeFatClone,
			rudy,
			rudyYellow,
			rudyBlue,
			rudyGreen,
			rudyClone,
			chris,
			chrisRed,
			chrisBrown,
			chrisPurple,
			chrisClone,
			chrisAngry,
			chrisAngryClone,
			wes,
			wesPurple,
			wesWhite,
			wesGreen,
			wesClone,
			provie,
			provieGreen,
			proviePink,
			proviePurple,
			provieClone,
			ogAlex,
			ogRyan,
			ogKunio,
			ogRiki;

		public AnimationSet cherub;

		public AnimationSet effects;
		/// <summary>
		/// Effect and projectile animation sets, each a separate field.
		/// </summary>
		public AnimationSet nitrogen, nitrogenVictim, hadouglen, xenoAcid, propane, xenoAcidPuddle, poop, poopPile, koken, coin, bill;
		public AnimationSet laserBulletFromCloneGun, laserBulletFromTurret;

		public AnimationSet gasGrenade, catBall;
		public AnimationSet catProjectile, catLobProjectile;
		public AnimationSet gangUpProjectileIvan, gangUpProjectileTex, gangUpProjectileRocco, gangUpProjectileOtis;

		/// <summary>
		/// The declaration continues across three lines, and each name is its own field.
		/// </summary>
		public AnimationSet tweeky, gasCloud, mcMan, mcManBolt, roboAttack, roboGrenade,
			satMagicUi, skullFountain, satMagicSequenceA, satMagicSequenceB, vortexRune, dodgeBallSpike, rocketCut, wrath, nexusPortal, soda, shockWave, finalFormExplosion, ultimateFury, slab, geiger, fireBlast, glitchOrbUpper, 
			glitchOrbStraight, thunderClap, shred, darkRainbow, rocketBoom, geyser, fart, demonSphere, elephantStomp, elephantTusk, burp, cloneTubes, cloneTube, flamingMook, characterShadow;

        public AnimationSet aiPrototypeMan;

		public AnimationSet luchaBlue, luchaRed, luchaGreen, luchaHefegrande, luchaElDebil, luchaClone;
		public AnimationSet roidRick, roidYoshi, roidTyrese, roidBanner, roidButch, roidRodd, roidClone;
		public AnimationSet bomberJohnny, bomberDallas, bomberDarrel, bomberClyde, bomberShamus, bomberPike, bomberClone;
		public AnimationSet nerdDex, nerdKumail, nerdTimmy, nerdErnie, nerdLester, nerdLewis, nerdClone;
		public AnimationSet dummy, zombie, sentinelBlue, sentinelRed, sentinelYellow, sentinelGreen;

		/// <summary>
		/// Vehicle animation sets.
		/// </summary>
		public AnimationSet blueCar, foodTruck, deliveryTruck, semiTruck, militaryTruck, bronco, junk, minibus, stationWagon, midSize, fancy, futureCar;

		/// <summary>
		/// Weapon animation sets; each name is a separate field.
		/// </summary>
		public AnimationSet weaponBat,
			weaponPipe,
			weaponBaseball,
			weaponTrashCan,
			weaponRock,
			weaponCrate,
			weaponTire,
			weaponIceBlock,
			weaponBrassKnuckles,
			weaponWrench,
			weaponFishBowl,
			weaponBlaive,
			weaponWhip,
			weaponBoomerang,
			weaponFish,
			weaponRake,
			weaponCrowbar,
			weaponDodgeball,
			weaponSteelChair,
			weaponBasketball,
			weaponSnowball,
			weaponExerciseBall,
			weaponBowlingBall,
			weaponBarbell,
			weaponStick,
			weaponFootball,
			weaponGolfClub,
			weaponHat,
			weaponMilk,
			weaponYarn,
			weaponMouse,
			weaponCatSword,
			weaponDoubleBat,
			weaponGoldTrashCan,
			weaponMorningStar,
			weaponCompactDisc;

		/// <summary>
		/// Enemy animation sets declared as one long comma-separated list.
		/// </summary>
		public AnimationSet warlockDemitri,
			warlockAtticus,
			warlockSage,
			warlockDamien,
			warlockVirgil,
			warlockClone,
			agentOne,
			agentTwo,
			agentThree,
			fistCopWhite,
			gasCopWhite,
			batonCopWhite,
			fistCopBlack,
			gasCopBlack,
			batonCopBlack,
			fistCopAsian,
			gasCopAsian,
			batonCopAsian,
			thugGreen,
			thugBrown,
			thugClone,
			squidAkbar,
			squidMorty,
			squidShades,
			squidConan,
			squidJay,
			plagueAkbar,
			plagueMorty,
			plagueShades,
			plagueConan,
			plagueJay,
			cowboyAkbar,
			cowboyMorty,
			cowboyShades,
			cowboyConan,
			cowboyJay,
			richKidChaz,
			richKidBrad,
			richKidDirk,
			richKidPierce,
			richKidDylan,
			richKidCarter,
			richKidClone,
			vixenRowdy,
			vixenFlo,
			vixenHarley,
			vixenTrixie,
			vixenKarma,
			vixenJet,
			vixenClone,
			backerDanny,
			backerMel,
			backerDerrick,
			backerJohn,
			backerKevin,
			backerLawrence,
			backerDallaria;
		/// <summary>
		/// Further character, prop and vehicle animation sets declared as one long list.
		/// </summary>
		public AnimationSet abobo,
			abogreen,
			abobro,
			aboclone,
			adam,
			alexis,
			calvin,
			coach,
			croc,
			doctorD,
			doctorDFinalFormHead,
			doctorDFinalFormArm,
			doctorDFinalFormEffects,
			doctorDFinalFormLaser,
			ether,
			ivan,
			me,
			otis,
			pinkBee,
			proto,
			purpleBee,
			twin,
			simon,
			slick,
			tex,
			oldIvan,
			oldRocko,
			oldTex,
			oldCyndi,
			squadCar,
			squadCarLeft,
			caber,
			harrier,
			helicopter,
			citizenFemaleAfro,
			citizenFemaleHijab,
			citizenFemaleBlonde,
			citizenFemaleBlackHair,
			citizenFemaleBusiness1,
			citizenMaleBusiness2,
			citizenMaleBusiness1,
			citizenMaleConstruction1,
			citizenMaleConstruction2,
			citizenMaleRedHead,
			citizenMaleRedRinger,
			citizenMaleGreenRinger,
			citizenMaleDelivery,
			citizenMaleBaseballPlayer2,
			citizenMaleBaseballPlayer1,
			citizenQuatelor,
			citizenTelretor,
			citizenKime,
			citizenLeslie,
			citizenMark,
			citizenNick,
			citizenSam,
			citizenSito,
			citizenWhipple,
			citizenWilson,
			subwayDoor,
			roxy,
			airHockeySide,
			squirrel,
			harrierBullet,
			keycard,
			hiddenBook,
			flashbackEntranceGateHalfOpen,
			puppy,
			merv,
			snowPile,
			rubblePile,
			catBigby,
			catCaramel,
			catFizzy,
			catSkye,
			catSteve,
			kim,
			cyclist,
			tombstone,
			skull,
			tireAltHeightmap;

		/// <summary>
		/// Arrays of AnimationSet, so each array can hold any of the single sets declared above;
		/// nothing in this class fills them or checks their lengths.
		/// </summary>
		public AnimationSet[]
			alexSkins,
			ryanSkins,
			glenSkins,
			paulSkins,
			provieSkins,
			brunoSkins,
			mikeSkins,
			mikeFatSkins,
			rudySkins,
			wesSkins,
			chrisSkins,
			chrisAngrySkins,
			agentSkins,
			bomberSkins,
			luchaSkins,
			roidSkins,
			nerdSkins,
			richKidSkins,
			warlockSkins,
			vixenSkins,
			squidSkins,
			cowboySkins,
			plagueSkins,
			thugSkins,
			aboboSkins,
			gasCopSkins,
			batonCopSkins,
			fistCopSkins,
			sentinelSkins,
			ogAlexSkins,
			ogRyanSkins;

		/// <summary>
		/// A single AllPersonalities value, kept next to the animation sets it sits beside.
		/// </summary>
		public AllPersonalities originalPersonalities;
	}
}
