/*
 * Holds more than two thousand named text values as public static readonly string fields on one
 * static class, so other code can name a key through a field the compiler checks instead of
 * retyping the literal. The class has no methods, no instances and no mutable state: type
 * initialization assigns every field once from a literal, and readonly stops any later
 * reassignment from outside that initializer. No initializer reads another field, so the order of
 * the declarations has no effect on any value. In most fields the value spells the field name
 * exactly, but a number of them differ in case, spelling or punctuation, so read the value rather
 * than infer it from the name.
 */
using System;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// The fields are static readonly, not const, so callers read each value from this type at run
	/// time instead of having it copied into their own compiled code; a changed value here reaches
	/// callers in other assemblies without recompiling them. The cost is that no field here can
	/// appear where C# demands a compile-time constant: a plain case label in a switch, an
	/// attribute argument or an optional parameter default. Inside this class the fields Random,
	/// Type and Single hide the System types of the same names, so code added here must write
	/// System.Random, System.Type or System.Single to reach those types.
	/// </summary>
	public static class Symbols
	{
        /// <summary>
        /// A C# identifier cannot begin with a digit, so these four keys carry a leading underscore
        /// in the field name only; the stored text starts with the digit, e.g. _3P holds the two
        /// characters "3P". They are separate from Player1 to Player4 further down, which hold
        /// "Player1" to "Player4".
        /// </summary>
        public static readonly string _1P = "1P";
        public static readonly string _2P = "2P";
        public static readonly string _3P = "3P";
        public static readonly string _4P = "4P";
        /// <summary>
        /// Holds the single capital letter "A". The default string equality in C# is ordinal and
        /// case-sensitive, so this value never equals AButton's lowercase "a".
        /// </summary>
        public static readonly string A = "A";
        public static readonly string AbandonChanges = "AbandonChanges";
        /// <summary>
        /// Abobo, Abobro and Abogreen differ by only a few letters. Referring to them through these
        /// fields lets the compiler catch a misspelling that a hand-typed literal would carry
        /// silently into a comparison that never matches.
        /// </summary>
        public static readonly string Abobo = "Abobo";
        public static readonly string Abobro = "Abobro";
        public static readonly string Abogreen = "Abogreen";
        /// <summary>
        /// Each key in this family is the base text with words appended and no separator:
        /// AboreStunnerVictimLand is "AboreStunner" + "Victim" + "Land". The same joining rule
        /// produces the Hit, Victim, Fall and Land forms of many other moves below.
        /// </summary>
        public static readonly string AboreStunner = "AboreStunner";
        public static readonly string AboreStunnerHit = "AboreStunnerHit";
        public static readonly string AboreStunnerVictim = "AboreStunnerVictim";
        public static readonly string AboreStunnerVictimFall = "AboreStunnerVictimFall";
        public static readonly string AboreStunnerVictimLand = "AboreStunnerVictimLand";
        /// <summary>
        /// The value is the lowercase letter "a", not the field name. Under case-sensitive
        /// comparison it never matches A ("A") above.
        /// </summary>
        public static readonly string AButton = "a";
        public static readonly string Ackwrite = "Ackwrite";
        /// <summary>
        /// In this group only the Victim form has Fall and Land keys: AcornBreakerVictimFall is
        /// "AcornBreaker" + "Victim" + "Fall". The plain AcornBreaker key has no Fall or Land
        /// partner.
        /// </summary>
        public static readonly string AcornBreaker = "AcornBreaker";
        public static readonly string AcornBreakerVictim = "AcornBreakerVictim";
        public static readonly string AcornBreakerVictimFall = "AcornBreakerVictimFall";
        public static readonly string AcornBreakerVictimLand = "AcornBreakerVictimLand";
        public static readonly string AcroCircus = "AcroCircus";
        public static readonly string AcroFestival = "AcroFestival";
        public static readonly string Acroroid = "Acroroid";
        /// <summary>
        /// Many moves come as a trio of base, base + "Fall" and base + "Land", as AcroroidSlam,
        /// AcroroidSlamFall and AcroroidSlamLand do here. If a base text changes, its Fall and Land
        /// fields have to change with it or the three texts stop sharing a prefix.
        /// </summary>
        public static readonly string AcroroidSlam = "AcroroidSlam";
        public static readonly string AcroroidSlamFall = "AcroroidSlamFall";
        public static readonly string AcroroidSlamLand = "AcroroidSlamLand";
        public static readonly string Acrotactics = "Acrotactics";
        public static readonly string AcrotacticsFall = "AcrotacticsFall";
        public static readonly string AcrotacticsLand = "AcrotacticsLand";
        public static readonly string AcroVertical = "AcroVertical";
        public static readonly string AcroVerticalFall = "AcroVerticalFall";
        public static readonly string AcroVerticalLand = "AcroVerticalLand";
        /// <summary>
        /// The digit is part of the text with no space, so Act2Opener compares equal only to
        /// "Act2Opener". Act, declared just after these, holds the three-letter prefix they share.
        /// </summary>
        public static readonly string Act2Closer = "Act2Closer";
        public static readonly string Act2Opener = "Act2Opener";
        public static readonly string Act3Opener = "Act3Opener";
        public static readonly string Act = "Act";
        /// <summary>
        /// Active holds lowercase "active", and Inactive further down holds lowercase "inactive".
        /// Under case-sensitive comparison neither equals "Active" or "Inactive".
        /// </summary>
        public static readonly string Active = "active";
        public static readonly string Adam = "Adam";
        public static readonly string AddServer = "AddServer";
        public static readonly string Agent = "Agent";
        public static readonly string AgentDeath = "AgentDeath";
        public static readonly string AgentHaymaker = "AgentHaymaker";
        public static readonly string AgentKick = "AgentKick";
        public static readonly string AgentPunch = "AgentPunch";
        /// <summary>
        /// AgentsTutorial and AgentsTutorialTitle are two independent keys whose texts differ only
        /// by the trailing "Title". The same pairing recurs for ClonesTutorial, GetToClassTutorial,
        /// HideoutTutorial, NightTutorial and WantedTutorial. The other keys here that end in
        /// Tutorial have no Title partner.
        /// </summary>
        public static readonly string AgentsTutorial = "AgentsTutorial";
        public static readonly string AgentsTutorialTitle = "AgentsTutorialTitle";
        public static readonly string Agility = "Agility";
        /// <summary>
        /// Each Abbr key holds the full key's text with "Abbr" appended, not a shortened word:
        /// AgilityAbbr holds "AgilityAbbr". The same pairing holds for Attack, Defense, Energy,
        /// Level, Special, Stamina, Strength, Throwing, Weapon and Willpower, eleven pairs in all.
        /// </summary>
        public static readonly string AgilityAbbr = "AgilityAbbr";
        public static readonly string AgroCircus = "AgroCircus";
        public static readonly string AgroCircusFall = "AgroCircusFall";
        public static readonly string AgroCircusLand = "AgroCircusLand";
        /// <summary>
        /// AirBellyFlop, BellyFlop and RunningBellyFlop are three distinct texts. A prefix such as
        /// Air or Running makes a new key rather than a modifier of BellyFlop, and each one carries
        /// its own Fall and Land keys where they exist.
        /// </summary>
        public static readonly string AirBellyFlop = "AirBellyFlop";
        public static readonly string AirFlare = "AirFlare";
        public static readonly string AirGuitar = "AirGuitar";
        public static readonly string Alert = "Alert";
        public static readonly string Alex = "Alex";
        /// <summary>
        /// AlexArrive holds the character name with "Arrive" appended. The plain Arrive key further
        /// down and AlexisArrive and RyanArrive are separate texts, so a check against one never
        /// matches another.
        /// </summary>
        public static readonly string AlexArrive = "AlexArrive";
        public static readonly string AlexUppercut = "AlexUppercut";
        public static readonly string Alexis = "Alexis";
        public static readonly string AlexisArrive = "AlexisArrive";
        public static readonly string AlexisEncounter = "AlexisEncounter";
        public static readonly string AlleyOop = "AlleyOop";
        public static readonly string AlleyOopVictim = "AlleyOopVictim";
        public static readonly string And = "And";
        public static readonly string Andy = "Andy";
        public static readonly string Angry = "Angry";
        public static readonly string Appear = "Appear";
        public static readonly string ApplyChanges = "ApplyChanges";
        public static readonly string ArachnidGuy = "ArachnidGuy";
        public static readonly string Arcade = "Arcade";
        public static readonly string Arena = "Arena";
        public static readonly string AreYouSure = "AreYouSure";
        public static readonly string ArmBarReversal = "ArmBarReversal";
        public static readonly string ArmBarReversalStart = "ArmBarReversalStart";
        public static readonly string ArmBarReversalVictim = "ArmBarReversal";
        public static readonly string Arms = "Arms";
        public static readonly string Arrive = "Arrive";
        /// <summary>
        /// The five ArrivedAt keys put the place name right after "ArrivedAt" with no separator,
        /// e.g. "ArrivedAtTheSewers". They hold different text from the place keys such as
        /// AutoShopBasement that share part of the spelling.
        /// </summary>
        public static readonly string ArrivedAtArcade = "ArrivedAtArcade";
        public static readonly string ArrivedAtAutoShopBasement = "ArrivedAtAutoShopBasement";
        public static readonly string ArrivedAtElevator = "ArrivedAtElevator";
        public static readonly string ArrivedAtJanitor = "ArrivedAtJanitor";
        public static readonly string ArrivedAtTheSewers = "ArrivedAtTheSewers";
        public static readonly string AtomicDrop = "AtomicDrop";
        public static readonly string AtomicDropVictim = "AtomicDropVictim";
        public static readonly string AtomicPunch = "AtomicPunch";
        public static readonly string AtomicThrow = "AtomicThrow";
        public static readonly string AtomicThrowVictim = "AtomicThrowVictim";
        public static readonly string AtomicThrowVictimFall = "AtomicThrowVictimFall";
        public static readonly string AtomicThrowVictimLand = "AtomicThrowVictimLand";
        public static readonly string Attack = "Attack";
        public static readonly string AttackAbbr = "AttackAbbr";
        public static readonly string Attacked = "Attacked";
        public static readonly string AudioSettings = "AudioSettings";
        public static readonly string AutoShopBasement = "AutoShopBasement";
        public static readonly string AutoShopInside = "AutoShopInside";
        public static readonly string Available = "Available";
        /// <summary>
        /// Suffixes can stack on a Start form: AvengingGrabStartFall is "AvengingGrab" + "Start" +
        /// "Fall". AvengingGrabVictim attaches to the base text, not to the Start form.
        /// </summary>
        public static readonly string AvengingGrab = "AvengingGrab";
        public static readonly string AvengingGrabStart = "AvengingGrabStart";
        public static readonly string AvengingGrabStartFall = "AvengingGrabStartFall";
        public static readonly string AvengingGrabStartLand = "AvengingGrabStartLand";
        public static readonly string AvengingGrabVictim = "AvengingGrabVictim";
        public static readonly string Back = "Back";
        public static readonly string Backdrop = "Backdrop";
        public static readonly string BackElbow = "BackElbow";
        public static readonly string BackElbowFall = "BackElbowFall";
        public static readonly string BackElbowLand = "BackElbowLand";
        public static readonly string Backer = "Backer";
        /// <summary>
        /// BackerClutch and BackerClutchVictim follow the move-plus-"Victim" pattern. Backer on its
        /// own, just above, is a third, separate text.
        /// </summary>
        public static readonly string BackerClutch = "BackerClutch";
        public static readonly string BackerClutchVictim = "BackerClutchVictim";
        public static readonly string BackFlip = "BackFlip";
        public static readonly string BackFlipFall = "BackFlipFall";
        public static readonly string BackFlipLand = "BackFlipLand";
        public static readonly string BackGrappleKick = "BackGrappleKick";
        public static readonly string BackGrappleKickVictim = "BackGrappleKickVictim";
        public static readonly string Background = "Background";
        public static readonly string Backhand = "Backhand";
        /// <summary>
        /// The capital X is part of the text, so BackhandFlipX holds "BackhandFlipX".
        /// ElbowFlexFlipX and WhiplashFlipX use the same suffix.
        /// </summary>
        public static readonly string BackhandFlipX = "BackhandFlipX";
        /// <summary>
        /// Each Charged key is its base with "Charged" appended: BackhandCharged, HeadbuttCharged,
        /// HighKickCharged, LoungeKickCharged, PunchCharged and SideKickCharged. The base text of
        /// each is declared as its own field.
        /// </summary>
        public static readonly string BackhandCharged = "BackhandCharged";
        public static readonly string BackKick = "BackKick";
        public static readonly string Backslap = "Backslap";
        public static readonly string BackSpin = "BackSpin";
        /// <summary>
        /// Ballistic, BallisticNoTumble and BallisticTumble are three distinct texts. "NoTumble" is
        /// a separate suffix, not a negation that code can derive from "Tumble".
        /// </summary>
        public static readonly string Ballistic = "Ballistic";
        public static readonly string BallisticNoTumble = "BallisticNoTumble";
        public static readonly string BallisticTumble = "BallisticTumble";
        public static readonly string BananaKnife = "BananaKnife";
        public static readonly string Bankrupunch = "Bankrupunch";
        /// <summary>
        /// Effect keys append "Effect" to a move's text: BankrupunchEffect holds "Bankrupunch" +
        /// "Effect". BlowTorchEffect, DirtyTrickEffect, HellTickleEffect, LaserCutterEffect,
        /// MoneyDownEffect, NervousFartEffect, SharkDriverEffect and TimeFluxEffect follow the same
        /// spelling.
        /// </summary>
        public static readonly string BankrupunchEffect = "BankrupunchEffect";
        public static readonly string Bar = "Bar";
        public static readonly string Barf = "Barf";
        public static readonly string BarrelToss = "BarrelToss";
        public static readonly string BarrelTossVictim = "BarrelTossVictim";
        /// <summary>
        /// In Base1Tutorial to Base3Tutorial the digit sits in the middle of the text.
        /// ElevatorTutorial1 to ElevatorTutorial4 put it at the end, so the two families cannot be
        /// built with one format pattern.
        /// </summary>
        public static readonly string Base1Tutorial = "Base1Tutorial";
        public static readonly string Base2Tutorial = "Base2Tutorial";
        public static readonly string Base3Tutorial = "Base3Tutorial";
        public static readonly string BatonCop = "BatonCop";
        public static readonly string Bats = "Bats";
        public static readonly string BatsExplode = "BatsExplode";
        public static readonly string Battack = "Battack";
        public static readonly string Bbt = "Bbt";
        public static readonly string BbtVictim = "BbtVictim";
        public static readonly string BeardedDragon = "BeardedDragon";
        /// <summary>
        /// Ex forms are keys of their own and carry their own Fall and Land keys:
        /// BeardedDragonExFall is "BeardedDragon" + "Ex" + "Fall". BlusteryKickEx does the same;
        /// HadouglenEx and HitEx have no Fall or Land forms here.
        /// </summary>
        public static readonly string BeardedDragonEx = "BeardedDragonEx";
        public static readonly string BeardedDragonExFall = "BeardedDragonExFall";
        public static readonly string BeardedDragonExLand = "BeardedDragonExLand";
        public static readonly string BeardedDragonFall = "BeardedDragonFall";
        public static readonly string BeardedDragonLand = "BeardedDragonLand";
        /// <summary>
        /// BecomeFat, BecomeNotFat and Fat are three separate texts. "BecomeNotFat" is not derived
        /// from "BecomeFat" by any rule code could apply.
        /// </summary>
        public static readonly string BecomeAngry = "BecomeAngry";
        public static readonly string BecomeFat = "BecomeFat";
        public static readonly string BecomeNotFat = "BecomeNotFat";
        public static readonly string Bees = "Bees";
        public static readonly string BetaOver = "BetaOver";
        public static readonly string BellyBoop = "BellyBoop";
        public static readonly string BellyBump = "BellyBump";
        public static readonly string BellyFlop = "BellyFlop";
        public static readonly string BellyFlopFall = "BellyFlopFall";
        public static readonly string BellyFlopLand = "BellyFlopLand";
        public static readonly string BellySuplex = "BellySuplex";
        public static readonly string BellySuplexVictim = "BellySuplexVictim";
        public static readonly string BellySuplexVictimFall = "BellySuplexVictimFall";
        public static readonly string BellySuplexVictimLand = "BellySuplexVictimLand";
        public static readonly string BelowTheBelt = "BelowTheBelt";
        public static readonly string BestOf = "BestOf";
        public static readonly string BetaLevelDescription = "BetaLevelDescription";
        public static readonly string BicycleKick = "BicycleKick";
        public static readonly string BicycleKickFall = "BicycleKickFall";
        public static readonly string BicycleKickLand = "BicycleKickLand";
        public static readonly string BigBoot = "BigBoot";
        public static readonly string Bigby = "Bigby";
        public static readonly string BigHand = "BigHand";
        public static readonly string BirdKick = "BirdKick";
        public static readonly string BirdKickFall = "BirdKickFall";
        public static readonly string BirdKickLand = "BirdKickLand";
        public static readonly string Bite = "Bite";
        public static readonly string BlackTea = "BlackTea";
        public static readonly string BladeKick = "BladeKick";
        public static readonly string BlamJuice = "BlamJuice";
        /// <summary>
        /// BlankCard, Card, FlipCard and SelectCard share the word "Card" but are four independent
        /// keys. A check against Card does not match the others.
        /// </summary>
        public static readonly string BlankCard = "BlankCard";
        public static readonly string Blitz = "Blitz";
        public static readonly string Block = "Block";
        public static readonly string BlockPush = "BlockPush";
        /// <summary>
        /// BlockPushSpark and BlockSpark are separate texts from the HitSpark keys further down,
        /// which add a size or name after "HitSpark".
        /// </summary>
        public static readonly string BlockPushSpark = "BlockPushSpark";
        public static readonly string BlockPushTutorial = "BlockPushTutorial";
        public static readonly string BlockSpark = "BlockSpark";
        public static readonly string BloodSlap = "BloodSlap";
        public static readonly string BloodSlash = "BloodSlash";
        public static readonly string Blower = "Blower";
        public static readonly string Blowing = "Blowing";
        public static readonly string BlownBack = "BlownBack";
        /// <summary>
        /// BlownBack and BlownBackBehind each pair with a Land key only, e.g.
        /// "BlownBackBehindLand".
        /// </summary>
        public static readonly string BlownBackBehind = "BlownBackBehind";
        public static readonly string BlownBackBehindLand = "BlownBackBehindLand";
        public static readonly string BlownBackLand = "BlownBackLand";
        public static readonly string BlowTorch = "BlowTorch";
        public static readonly string BlowTorchEffect = "BlowTorchEffect";
        public static readonly string BlueBook = "BlueBook";
        public static readonly string Blurb = "Blurb";
        public static readonly string BlusteryKick = "BlusteryKick";
        public static readonly string BlusteryKickEx = "BlusteryKickEx";
        public static readonly string BlusteryKickExFall = "BlusteryKickExFall";
        public static readonly string BlusteryKickExLand = "BlusteryKickExLand";
        public static readonly string BlusteryKickFall = "BlusteryKickFall";
        public static readonly string BlusteryKickLand = "BlusteryKickLand";
        public static readonly string Bobsled = "Bobsled";
        /// <summary>
        /// Fail forms take their own Fall and Land suffixes after "Fail": BobsledFailLand is
        /// "Bobsled" + "Fail" + "Land". SpineMoosherFail and WreckingBallFail repeat this, while
        /// FlashpointSuplexFail, GrabFail and TauntFail stand alone.
        /// </summary>
        public static readonly string BobsledFail = "BobsledFail";
        public static readonly string BobsledFailFall = "BobsledFailFall";
        public static readonly string BobsledFailLand = "BobsledFailLand";
        public static readonly string BobsledVictim = "BobsledVictim";
        public static readonly string BodySplash = "BodySplash";
        public static readonly string BoilerRoom = "BoilerRoom";
        public static readonly string Bomber = "Bomber";
        public static readonly string BomberGrabPunch = "BomberGrabPunch";
        public static readonly string BomberGrabPunchVictim = "BomberGrabPunchVictim";
        public static readonly string Bookface = "Bookface";
        public static readonly string BoomBox = "BoomBox";
        public static readonly string BossTutorial = "BossTutorial";
        public static readonly string BostonCrab = "BostonCrab";
        /// <summary>
        /// Start comes before Victim in the text: BostonCrabStartVictim holds
        /// "BostonCrabStartVictim", and FlexPressStartVictim follows the same order. Code that
        /// builds a key by joining parts must join in that order.
        /// </summary>
        public static readonly string BostonCrabStart = "BostonCrabStart";
        public static readonly string BostonCrabStartVictim = "BostonCrabStartVictim";
        public static readonly string BostonCrabVictim = "BostonCrabVictim";
        public static readonly string Bottom = "Bottom";
        public static readonly string Bounce = "Bounce";
        /// <summary>
        /// The value is lowercase and hyphenated, "select-bracket", unlike the Pascal-case field
        /// name. PickAFighter ("select-pick") and Spotlight ("select-shadow") share the "select-"
        /// prefix, and none of the three field names shows it.
        /// </summary>
        public static readonly string Bracket = "select-bracket";
        public static readonly string Brainbuster = "Brainbuster";
        public static readonly string BrainbusterVictim = "BrainbusterVictim";
        public static readonly string Braking = "Braking";
        public static readonly string BravoFlip = "BravoFlip";
        public static readonly string BravoFlipFall = "BravoFlipFall";
        public static readonly string BravoFlipLand = "BravoFlipLand";
        public static readonly string Breaking = "Breaking";
        public static readonly string BreakingNews = "BreakingNews";
        public static readonly string Bricks = "Bricks";
        public static readonly string Broken = "Broken";
        public static readonly string BrokenPropeller = "BrokenPropeller";
        public static readonly string BrokenPropellerFall = "BrokenPropellerFall";
        public static readonly string BrokenPropellerLand = "BrokenPropellerLand";
        public static readonly string BrownBook = "BrownBook";
        public static readonly string Bruno = "Bruno";
        public static readonly string BrunoHaymaker = "BrunoHaymaker";
        public static readonly string Bubble = "Bubble";
        public static readonly string Bulldog = "Bulldog";
        public static readonly string BulldogFall = "BulldogFall";
        public static readonly string BulldogLand = "BulldogLand";
        public static readonly string BulldogVictim = "BulldogVictim";
        public static readonly string BulldogVictimFall = "BulldogVictimFall";
        public static readonly string BulldogVictimLand = "BulldogVictimLand";
        public static readonly string Bullet = "Bullet";
        public static readonly string Burger = "Burger";
        public static readonly string Burp = "Burp";
        public static readonly string BusterDriver = "BusterDriver";
        public static readonly string BusterDriverFall = "BusterDriverFall";
        public static readonly string BusterDriverLand = "BusterDriverLand";
        public static readonly string BusterDriverVictim = "BusterDriverVictim";
        public static readonly string BusterDriverVictimFall = "BusterDriverVictimFall";
        public static readonly string BusterDriverVictimLand = "BusterDriverVictimLand";
        public static readonly string Busy = "Busy";
        public static readonly string BusyStart = "BusyStart";
        public static readonly string ButtBounce = "ButtBounce";
        public static readonly string CaliRoll = "CaliRoll";
        public static readonly string CallingCops = "CallingCops";
        public static readonly string Calvin = "Calvin";
        public static readonly string CalvinBehind = "CalvinBehind";
        public static readonly string CalvinLeft = "CalvinLeft";
        public static readonly string CalvinRight = "CalvinRight";
        public static readonly string CandyBar = "CandyBar";
        public static readonly string CaptainGreedy = "CaptainGreedy";
        public static readonly string Caramel = "Caramel";
        public static readonly string Caramellow = "Caramellow";
        public static readonly string Card = "Card";
        /// <summary>
        /// The value is the lowercase word "caret", not the "^" character.
        /// </summary>
        public static readonly string Caret = "caret";
        public static readonly string CarneAsada = "CarneAsada";
        public static readonly string CarnitasWay = "CarnitasWay";
        public static readonly string Cartwheelie = "Cartwheelie";
        public static readonly string Catacular = "Catacular";
        public static readonly string CatLob = "CatLob";
        public static readonly string Cats = "Cats";
        public static readonly string CatStore = "CatStore";
        public static readonly string CatStraight = "CatStraight";
        public static readonly string CatStraightAir = "CatStraightAir";
        public static readonly string CatTrap = "CatTrap";
        public static readonly string Caught = "Caught";
        public static readonly string CaughtFall = "CaughtFall";
        public static readonly string CaughtLand = "CaughtLand";
        public static readonly string Cga1Gun = "Cga1Gun";
        public static readonly string ChainReaction = "ChainReaction";
        public static readonly string ChainReactionVictim = "ChainReactionVictim";
        public static readonly string ChainsawBlitz = "ChainsawBlitz";
        public static readonly string ChainsawEnd = "ChainsawEnd";
        public static readonly string ChainsawFinale = "ChainsawFinale";
        public static readonly string ChainsawWhipOut = "ChainsawWhipOut";
        public static readonly string ChanWukPark = "ChanWukPark";
        public static readonly string Character = "Character";
        /// <summary>
        /// Spawn keys append "Spawn" to another key's text: CharacterSelectNextLevelSpawn is
        /// "CharacterSelectNextLevel" + "Spawn". NextLevelSpawn and WinNextLevelSpawn pair with
        /// NextLevel and WinNextLevel the same way.
        /// </summary>
        public static readonly string CharacterSelectNextLevel = "CharacterSelectNextLevel";
        public static readonly string CharacterSelectNextLevelSpawn = "CharacterSelectNextLevelSpawn";
        public static readonly string Charge = "Charge";
        public static readonly string ChargeStraight = "ChargeStraight";
        public static readonly string Cheese = "Cheese";
        public static readonly string CheetahKick = "CheetahKick";
        public static readonly string CheetahKickFall = "CheetahKickFall";
        public static readonly string CheetahKickLand = "CheetahKickLand";
        public static readonly string ChickenBurger = "ChickenBurger";
        public static readonly string ChickenFries = "ChickenFries";
        public static readonly string ChickenSandwich = "ChickenSandwich";
        public static readonly string ChickenShake = "ChickenShake";
        public static readonly string Telretor = "Telretor";
        public static readonly string Chilling = "Chilling";
        public static readonly string Chomp = "Chomp";
        public static readonly string ChompVictim = "ChompVictim";
        public static readonly string ChooseGame = "ChooseGame";
        public static readonly string ChooseServer = "ChooseServer";
        public static readonly string ChooseYourSaveGame = "ChooseYourSaveGame";
        public static readonly string Chop = "Chop";
        public static readonly string Chris = "Chris";
        public static readonly string Chriskoken = "Chriskoken";
        public static readonly string ChurroPie = "ChurroPie";
        public static readonly string CircusKick = "CircusKick";
        public static readonly string Citizen = "Citizen";
        public static readonly string CitizensElbow = "CitizensElbow";
        public static readonly string CitizensElbowVictim = "CitizensElbowVictim";
        public static readonly string CitizensElbowVictimFall = "CitizensElbowVictimFall";
        public static readonly string CitizensElbowVictimLand = "CitizensElbowVictimLand";
        public static readonly string City = "City";
        public static readonly string Class = "Class";
        public static readonly string ClassroomHint = "ClassroomHint";
        /// <summary>
        /// ClearEffectNoImpact holds "ClearEffect" + "NoImpact", a separate key from ClearEffect.
        /// </summary>
        public static readonly string ClearEffect = "ClearEffect";
        public static readonly string ClearEffectNoImpact = "ClearEffectNoImpact";
        public static readonly string Climb = "Climb";
        public static readonly string ClimbDown = "ClimbDown";
        public static readonly string ClimbUp = "ClimbUp";
        public static readonly string ClinchPunch = "ClinchPunch";
        public static readonly string ClinchPunchVictim = "ClinchPunchVictim";
        public static readonly string ClinchThrow = "ClinchThrow";
        public static readonly string ClinchThrowVictim = "ClinchThrowVictim";
        public static readonly string ClipboardSlap = "ClipboardSlap";
        public static readonly string Clone = "Clone";
        public static readonly string CloneClobber = "CloneClobber";
        public static readonly string CloneClobberVictim = "CloneClobberVictim";
        public static readonly string CloneClone = "CloneClone";
        public static readonly string CloneKick = "CloneKick";
        public static readonly string ClonesTutorial = "ClonesTutorial";
        public static readonly string ClonesTutorialTitle = "ClonesTutorialTitle";
        public static readonly string Cloning = "Cloning";
        public static readonly string Close = "Close";
        public static readonly string Closed = "Closed";
        public static readonly string Clothesline = "Clothesline";
        public static readonly string Clotheslined = "Clotheslined";
        public static readonly string ClotheslinedFall = "ClotheslinedFall";
        public static readonly string ClotheslinedLand = "ClotheslinedLand";
        public static readonly string Coach = "Coach";
        public static readonly string CoachGetUp = "CoachGetUp";
        public static readonly string CockyDodge = "CockyDodge";
        public static readonly string Colon = "Colon";
        public static readonly string CometDrop = "CometDrop";
        public static readonly string CometDropFall = "CometDropFall";
        public static readonly string CometDropLand = "CometDropLand";
        public static readonly string Common = "Common";
        public static readonly string Concrete = "Concrete";
        public static readonly string Confirm = "Confirm";
        public static readonly string Connected = "Connected";
        public static readonly string Connecting = "Connecting";
        /// <summary>
        /// ConnectingFailure and ConnectingTimeout are separate from Connecting and Connected just
        /// above. Each outcome is its own text, not a suffix that code can test for.
        /// </summary>
        public static readonly string ConnectingFailure = "ConnectingFailure";
        public static readonly string ConnectingTimeout = "ConnectingTimeout";
        public static readonly string ConveyorBelt = "ConveyorBelt";
        public static readonly string ConveyorBeltReverse = "ConveyorBeltReverse";
        public static readonly string Cop = "Cop";
        public static readonly string CopLeftEnd = "CopLeftEnd";
        public static readonly string CopLeftStart = "CopLeftStart";
        public static readonly string CopRightEnd = "CopRightEnd";
        public static readonly string CopRightStart = "CopRightStart";
        public static readonly string Cops = "Cops";
        public static readonly string Corkscrew = "Corkscrew";
        public static readonly string CorkscrewFall = "CorkscrewFall";
        public static readonly string CorkscrewLand = "CorkscrewLand";
        public static readonly string CorkscrewStart = "CorkscrewStart";
        public static readonly string CorleoneCousins = "CorleoneCousins";
        public static readonly string Cowboy = "Cowboy";
        /// <summary>
        /// The field name is Pascal-case Cpu, but the value is all-capital "CPU". CpuPlayers and
        /// CpuDifficultyHeader keep Pascal-case "Cpu" in their text, so they do not begin with this
        /// key's value.
        /// </summary>
        public static readonly string Cpu = "CPU";
        public static readonly string CpuPlayers = "CpuPlayers";
        public static readonly string CpuDifficultyHeader = "CpuDifficultyHeader";
        public static readonly string Credits = "Credits";
        public static readonly string CrescentKick = "CrescentKick";
        public static readonly string CrescentKickFall = "CrescentKickFall";
        public static readonly string CrescentKickLand = "CrescentKickLand";
        public static readonly string Croc = "Croc";
        public static readonly string Cropped = "Cropped";
        public static readonly string CrossPunch = "CrossPunch";
        public static readonly string Crowbar = "Crowbar";
        public static readonly string CrowdControl = "CrowdControl";
        public static readonly string CrowdSurfing = "CrowdSurfing";
        public static readonly string CrowdSurfingMiddle = "CrowdSurfingMiddle";
        public static readonly string CurtainCall = "CurtainCall";
        public static readonly string Custom = "Custom";
        public static readonly string Cutscene = "Cutscene";
        public static readonly string Cyndi = "Cyndi";
        public static readonly string CyndiClonePlot = "CyndiClonePlot";
        public static readonly string CyndiFirstTime = "CyndiFirstTime";
        public static readonly string CyndiMilk = "CyndiMilk";
        /// <summary>
        /// D0 to D10 hold decimal digits as text. D10 is the only two-character value, "10".
        /// FiveBucks further down also holds "5", the same text as D5, while the word key Five
        /// holds "Five", so "5" and "Five" never compare equal.
        /// </summary>
        public static readonly string D0 = "0";
        public static readonly string D1 = "1";
        public static readonly string D2 = "2";
        public static readonly string D3 = "3";
        public static readonly string D4 = "4";
        public static readonly string D5 = "5";
        public static readonly string D6 = "6";
        public static readonly string D7 = "7";
        public static readonly string D8 = "8";
        public static readonly string D9 = "9";
        public static readonly string D10 = "10";
        /// <summary>
        /// The value is lowercase "damage". A capitalised "Damage" would not match it under
        /// case-sensitive comparison, and TakeDamage and FireDamage further down keep their own
        /// Pascal-case text.
        /// </summary>
        public static readonly string Damage = "damage";
        public static readonly string Danger = "Danger";
        public static readonly string Danny = "Danny";
        public static readonly string DarkRainbow = "DarkRainbow";
        public static readonly string DarkRainbowFall = "DarkRainbowFall";
        public static readonly string DarkRainbowLand = "DarkRainbowLand";
        public static readonly string DatThinna = "DatThinna";
        public static readonly string Davis = "Davis";
        public static readonly string Day = "Day";
        /// <summary>
        /// The value is the word "decimal", not the "." character. Period further down holds the
        /// word "Period".
        /// </summary>
        public static readonly string DecimalPoint = "decimal";
        public static readonly string Default = "Default";
        public static readonly string DefaultGameName = "DefaultGameName";
        public static readonly string DefaultPlayerName = "DefaultPlayerName";
        /// <summary>
        /// DefaultSpawn holds "Spawn", not "DefaultSpawn". The field name adds a word that the text
        /// does not contain.
        /// </summary>
        public static readonly string DefaultSpawn = "Spawn";
        /// <summary>
        /// DefaultTriggerRegion holds "Door", the same text as the Door field, and not
        /// "TriggerRegion", which is the text of the TriggerRegion field. Comparing against either
        /// DefaultTriggerRegion or Door gives the same result.
        /// </summary>
        public static readonly string DefaultTriggerRegion = "Door";
        public static readonly string Defeated = "Defeated";
        public static readonly string Defense = "Defense";
        public static readonly string DefenseAbbr = "DefenseAbbr";
        public static readonly string DefensiveAwards = "DefensiveAwards";
        public static readonly string DeathTutorial = "DeathTutorial";
        /// <summary>
        /// The value is lowercase "delete". DeleteProfile, DeleteSaveGame, DeleteServer and
        /// DeleteServerTitle start with capital "Delete", so none of them starts with this value
        /// under ordinal comparison.
        /// </summary>
        public static readonly string Delete = "delete";
        public static readonly string DeleteProfile = "DeleteProfile";
        public static readonly string DeleteSaveGame = "DeleteSaveGame";
        public static readonly string DeleteServer = "DeleteServer";
        public static readonly string DeleteServerTitle = "DeleteServerTitle";
        public static readonly string DemonChainHammer = "DemonChainHammer";
        public static readonly string DemonSphere = "DemonSphere";
        public static readonly string Depart = "Depart";
        public static readonly string Derrick = "Derrick";
        public static readonly string Description = "Description";
        /// <summary>
        /// DescriptionInsane and DescriptionStory put the mode word after "Description". They are
        /// separate keys from Description, DescriptionBox, Insane and Story.
        /// </summary>
        public static readonly string DescriptionInsane = "DescriptionInsane";
        public static readonly string DescriptionStory = "DescriptionStory";
        public static readonly string DescriptionBox = "DescriptionBox";
        public static readonly string DiceRoll = "DiceRoll";
        public static readonly string DifficultyHeader = "DifficultyHeader";
        public static readonly string DigitalFiend = "DigitalFiend";
        public static readonly string DirtyKnuckle = "DirtyKnuckle";
        public static readonly string DirtyTrick = "DirtyTrick";
        public static readonly string DirtyTrickEffect = "DirtyTrickEffect";
        public static readonly string Disabled = "Disabled";
        public static readonly string Disappear = "Disappear";
        /// <summary>
        /// On/Off settings are stored as two independent keys per setting, e.g. "DisplayDamageOff"
        /// and "DisplayDamageOn". FriendlyFire, Modifiers, Retrosity, Rumble and Vsync follow this
        /// pattern, six pairs in all.
        /// </summary>
        public static readonly string DisplayDamageOff = "DisplayDamageOff";
        public static readonly string DisplayDamageOn = "DisplayDamageOn";
        /// <summary>
        /// The ten District keys put the place name right after "District". OldRCHS and RCHS keep
        /// their capital letters in the text, e.g. "DistrictOldRCHS".
        /// </summary>
        public static readonly string DistrictFlatirons = "DistrictFlatirons";
        public static readonly string DistrictForest = "DistrictForest";
        public static readonly string DistrictLittleTokyo = "DistrictLittleTokyo";
        public static readonly string DistrictMerville = "DistrictMerville";
        public static readonly string DistrictOakHill = "DistrictOakHill";
        public static readonly string DistrictOceanHeights = "DistrictOceanHeights";
        public static readonly string DistrictOldRCHS = "DistrictOldRCHS";
        public static readonly string DistrictRCHS = "DistrictRCHS";
        public static readonly string DistrictRollingwood = "DistrictRollingwood";
        public static readonly string DistrictSticksville = "DistrictSticksville";
        public static readonly string DiveKick = "DiveKick";
        public static readonly string DiveKickFall = "DiveKickFall";
        public static readonly string DiveKickLand = "DiveKickLand";
        public static readonly string DoctorD = "DoctorD";
        public static readonly string DoctorDDefeated = "DoctorDDefeated";
        public static readonly string DoctorDShowdown = "DoctorDShowdown";
        public static readonly string DoctorDUppercut = "DoctorDUppercut";
        public static readonly string DodgeBallSpike = "DodgeBallSpike";
        public static readonly string DodgeBallSpikeFall = "DodgeBallSpikeFall";
        public static readonly string DodgeBallSpikeLand = "DodgeBallSpikeLand";
        public static readonly string DodgeBallSpikeVictim = "DodgeBallSpikeVictim";
        public static readonly string DodgeCounter = "DodgeCounter";
        /// <summary>
        /// DogTagsNotEnoughSlots is its own key, separate from ShopNotEnoughSlots, even though the
        /// two share the "NotEnoughSlots" ending.
        /// </summary>
        public static readonly string DogTags = "DogTags";
        public static readonly string DogTagsNotEnoughSlots = "DogTagsNotEnoughSlots";
        /// <summary>
        /// The value is the plural word "dollars" in lowercase, not the "$" sign the field name
        /// suggests.
        /// </summary>
        public static readonly string DollarSign = "dollars";
        public static readonly string DonkeyKick = "DonkeyKick";
        public static readonly string DonkeyLauncher = "DonkeyLauncher";
        public static readonly string DonkeyLauncherVictim = "DonkeyLauncherVictim";
        public static readonly string DonkeyLauncherVictimFall = "DonkeyLauncherVictimFall";
        public static readonly string DonkeyLauncherVictimLand = "DonkeyLauncherVictimLand";
        public static readonly string DontNeedBreak = "DontNeedBreak";
        public static readonly string Door = "Door";
        public static readonly string DoorTutorial = "DoorTutorial";
        public static readonly string DoubleBat = "DoubleBat";
        public static readonly string DoubleHammer = "DoubleHammer";
        public static readonly string DoubleJump = "DoubleJump";
        public static readonly string DoubleKick = "DoubleKick";
        public static readonly string DoubleKneeDrop = "DoubleKneeDrop";
        public static readonly string DoubleKneeDropFall = "DoubleKneeDropFall";
        public static readonly string DoubleKneeDropLand = "DoubleKneeDropLand";
        public static readonly string DoublePunch = "DoublePunch";
        public static readonly string Down = "Down";
        public static readonly string DownAttack = "DownAttack";
        public static readonly string DownChop = "DownChop";
        /// <summary>
        /// DownedEscape pairs with a Land key only. DownedPunch and DownAttack nearby are unrelated
        /// texts that share the "Down" prefix.
        /// </summary>
        public static readonly string DownedEscape = "DownedEscape";
        public static readonly string DownedEscapeLand = "DownedEscapeLand";
        public static readonly string DownedPunch = "DownedPunch";
        public static readonly string DragonFeet = "DragonFeet";
        public static readonly string DragonFishBlow = "DragonFishBlow";
        public static readonly string Drinking = "Drinking";
        public static readonly string Dropkick = "Dropkick";
        public static readonly string DropkickFall = "DropkickFall";
        public static readonly string DropkickLand = "DropkickLand";
        public static readonly string DryBeefStick = "DryBeefStick";
        public static readonly string Dummy = "Dummy";
        public static readonly string DummyEvil = "DummyEvil";
        public static readonly string DynamiteHead = "DynamiteHead";
        public static readonly string DynamiteHeadFall = "DynamiteHeadFall";
        public static readonly string DynamiteHeadLand = "DynamiteHeadLand";
        public static readonly string DynamiteHeadVictim = "DynamiteHeadVictim";
        public static readonly string EarlyAttack = "EarlyAttack";
        /// <summary>
        /// EarlyOutCancel is "EarlyOut" + "Cancel", a separate key from EarlyOut and from
        /// EarlyAttack.
        /// </summary>
        public static readonly string EarlyOut = "EarlyOut";
        public static readonly string EarlyOutCancel = "EarlyOutCancel";
        public static readonly string Eat = "Eat";
        public static readonly string Easy = "Easy";
        public static readonly string Edamame = "Edamame";
        public static readonly string EditServer = "EditServer";
        public static readonly string Eggplant = "Eggplant";
        /// <summary>
        /// One to Eight are spelled-out words held as Pascal-case text, e.g. "Eight". They never
        /// equal the digit keys D0 to D10.
        /// </summary>
        public static readonly string Eight = "Eight";
        public static readonly string Eject = "Eject";
        public static readonly string EjectLaunch = "EjectLaunch";
        public static readonly string EjectLaunchFall = "EjectLaunchFall";
        public static readonly string EjectLaunchLand = "EjectLaunchLand";
        public static readonly string Elbow = "Elbow";
        /// <summary>
        /// The letter is part of the text: "ElbowBladeA", "ElbowBladeB" and "ElbowBladeC".
        /// KneeBladeA and KneeBladeB further down put Fall and Land after the letter, e.g.
        /// "KneeBladeAFall".
        /// </summary>
        public static readonly string ElbowBladeA = "ElbowBladeA";
        public static readonly string ElbowBladeB = "ElbowBladeB";
        public static readonly string ElbowBladeC = "ElbowBladeC";
        public static readonly string ElbowDrop = "ElbowDrop";
        public static readonly string ElbowDropFall = "ElbowDropFall";
        public static readonly string ElbowDropLand = "ElbowDropLand";
        public static readonly string ElbowFlex = "ElbowFlex";
        public static readonly string ElbowFlexFlipX = "ElbowFlexFlipX";
        public static readonly string ElbowLeft = "ElbowLeft";
        public static readonly string ElbowLunge = "ElbowLunge";
        public static readonly string ElbowSmash = "ElbowSmash";
        public static readonly string ElbowSmashVictim = "ElbowSmashVictim";
        public static readonly string ElbowStrike = "ElbowStrike";
        public static readonly string Electrocute = "Electrocute";
        public static readonly string ElephantStomp = "ElephantStomp";
        public static readonly string ElephantTusk = "ElephantTusk";
        /// <summary>
        /// ElevatorLevel, ElevatorTitleSymbol and ElevatorSpawn differ from ElevatorTutorial1 to
        /// ElevatorTutorial4 just below, whose trailing digit is part of the text, e.g.
        /// "ElevatorTutorial3".
        /// </summary>
        public static readonly string ElevatorLevel = "ElevatorLevel";
        public static readonly string ElevatorTitleSymbol = "ElevatorTitleSymbol";
        public static readonly string ElevatorSpawn = "ElevatorSpawn";
        public static readonly string ElevatorTutorial1 = "ElevatorTutorial1";
        public static readonly string ElevatorTutorial2 = "ElevatorTutorial2";
        public static readonly string ElevatorTutorial3 = "ElevatorTutorial3";
        public static readonly string ElevatorTutorial4 = "ElevatorTutorial4";
        /// <summary>
        /// Empty holds the word "Empty", not string.Empty. Code that tests this field with
        /// string.IsNullOrEmpty gets false. EmptyIndicator and OpenAndEmpty are separate keys.
        /// </summary>
        public static readonly string Empty = "Empty";
        public static readonly string EmptyIndicator = "EmptyIndicator";
        public static readonly string End = "End";
        /// <summary>
        /// EndCropped, StartCropped and Cropped are three independent texts. The Cropped suffix is
        /// not applied to End or Start by any rule code could derive.
        /// </summary>
        public static readonly string EndCropped = "EndCropped";
        public static readonly string EndingAlexRyan = "EndingAlexRyan";
        public static readonly string EndingAlexRyanBorder = "EndingAlexRyanBorder";
        public static readonly string EndingClassroom = "EndingClassroom";
        public static readonly string EndingClassroomBackground = "EndingClassroomBackground";
        public static readonly string EndingClassroomBackRow = "EndingClassroomBackRow";
        public static readonly string EndingClassroomBorder = "EndingClassroomBorder";
        public static readonly string EndingClassroomFrontRow = "EndingClassroomFrontRow";
        public static readonly string EndingClassroomMiddleRow = "EndingClassroomMiddleRow";
        public static readonly string EndingCreditsBikes = "EndingCreditsBikes";
        public static readonly string EndingCreditsBorder = "EndingCreditsBorder";
        public static readonly string EndingCreditsHand = "EndingCreditsHand";
        public static readonly string EndingCreditsLightning = "EndingCreditsLightning";
        public static readonly string EndingCreditsLightningHand = "EndingCreditsLightningHand";
        public static readonly string EndingLeaving = "EndingLeaving";
        public static readonly string EndingNewspaper = "EndingNewspaper";
        public static readonly string EndOfGame = "EndOfGame";
        public static readonly string Energy = "Energy";
        public static readonly string EnergyAbbr = "EnergyAbbr";
        public static readonly string EnergyDrink = "EnergyDrink";
        public static readonly string EnergyTutorial = "EnergyTutorial";
        public static readonly string Entrance = "Entrance";
        /// <summary>
        /// The locale keys EnUk, EnUs and JaJp hold Pascal-case text with no hyphen or underscore,
        /// so "EnUs" does not equal a culture name such as "en-US".
        /// </summary>
        public static readonly string EnUk = "EnUk";
        public static readonly string EnUs = "EnUs";
        public static readonly string Epilogue = "Epilogue";
        public static readonly string EraseName = "EraseName";
        public static readonly string Escaped = "Escaped";
        public static readonly string Ether = "Ether";
        public static readonly string EuroUppercut = "EuroUppercut";
        public static readonly string EvadeBack = "EvadeBack";
        public static readonly string EvadeForward = "EvadeForward";
        public static readonly string EvilEvolution = "EvilEvolution";
        public static readonly string Exit = "Exit";
        public static readonly string ExitArena = "ExitArena";
        public static readonly string ExitGame = "ExitGame";
        public static readonly string ExitMachine = "ExitMachine";
        public static readonly string ExitToTitle = "ExitToTitle";
        public static readonly string ExitToTitleMessage = "ExitToTitleMessage";
        public static readonly string Explode = "Explode";
        public static readonly string ExplodeAcidGround = "ExplodeAcidGround";
        public static readonly string ExplodeFishBowl = "ExplodeFishBowl";
        public static readonly string ExplodeFishBowlFall = "ExplodeFishBowlFall";
        public static readonly string ExplodeFishBowlLand = "ExplodeFishBowlLand";
        /// <summary>
        /// ExplodeNitrogenVictimBounce stacks Victim and Bounce on "ExplodeNitrogen".
        /// ExplodeFishBowl, by contrast, takes Fall and Land directly.
        /// </summary>
        public static readonly string ExplodeNitrogenVictim = "ExplodeNitrogenVictim";
        public static readonly string ExplodeNitrogenVictimBounce = "ExplodeNitrogenVictimBounce";
        public static readonly string Exploding = "Exploding";
        public static readonly string EyePoke = "EyePoke";
        /// <summary>
        /// FaceDown and FaceUp are two keys, not one key with a direction argument. FaceSmashed
        /// shares only the "Face" prefix.
        /// </summary>
        public static readonly string FaceDown = "FaceDown";
        public static readonly string FaceSmashed = "FaceSmashed";
        public static readonly string FaceUp = "FaceUp";
        public static readonly string Failed = "Failed";
        public static readonly string FakeSpawn = "FakeSpawn";
        public static readonly string FallbackPosition = "FallbackPosition";
        public static readonly string Falling = "Falling";
        public static readonly string FamilyJewelsBreaker = "FamilyJewelsBreaker";
        public static readonly string FamilyJewelsBreakerVictim = "FamilyJewelsBreakerVictim";
        public static readonly string FamousCoffee = "FamousCoffee";
        public static readonly string Fat = "Fat";
        public static readonly string FatalSteps = "FatalSteps";
        public static readonly string FatalStepsFall = "FatalStepsFall";
        public static readonly string FatalStepsLand = "FatalStepsLand";
        public static readonly string FatalSweep = "FatalSweep";
        public static readonly string FatBullet = "FatBullet";
        public static readonly string FatCartwheelie = "FatCartwheelie";
        public static readonly string FatJumpAttack = "FatJumpAttack";
        public static readonly string Female = "Female";
        public static readonly string Fight = "Fight";
        public static readonly string FinalForm = "FinalForm";
        public static readonly string FinalitySweep = "FinalitySweep";
        public static readonly string FinalitySweepStart = "FinalitySweepStart";
        public static readonly string FindTheKingPins = "FindTheKingPins";
        public static readonly string FireBlast = "FireBlast";
        public static readonly string FireDamage = "FireDamage";
        public static readonly string FireDamageFalling = "FireDamageFalling";
        public static readonly string Firing = "Firing";
        public static readonly string FistCop = "FistCop";
        public static readonly string Five = "Five";
        /// <summary>
        /// FiveBucks holds "5", the same text as D5. Any code that compares by value cannot tell
        /// the two fields apart.
        /// </summary>
        public static readonly string FiveBucks = "5";
        public static readonly string Fixed = "Fixed";
        public static readonly string Fizzy = "Fizzy";
        public static readonly string Flare = "Flare";
        /// <summary>
        /// The six Flashback keys append End, Exit, Intro, Outro and Start to "Flashback", e.g.
        /// "FlashbackOutro", and Flashback holds the bare word.
        /// </summary>
        public static readonly string Flashback = "Flashback";
        public static readonly string FlashbackEnd = "FlashbackEnd";
        public static readonly string FlashbackExit = "FlashbackExit";
        public static readonly string FlashbackIntro = "FlashbackIntro";
        public static readonly string FlashbackOutro = "FlashbackOutro";
        public static readonly string FlashbackStart = "FlashbackStart";
        public static readonly string FlashpointSuplex = "FlashpointSuplex";
        public static readonly string FlashpointSuplexFail = "FlashpointSuplexFail";
        public static readonly string FlashpointSuplexStart = "FlashpointSuplexStart";
        public static readonly string FlashpointSuplexVictim = "FlashpointSuplexVictim";
        public static readonly string Flee = "Flee";
        public static readonly string FlexPress = "FlexPress";
        public static readonly string FlexPressStart = "FlexPressStart";
        public static readonly string FlexPressStartVictim = "FlexPressStartVictim";
        public static readonly string FlexPressVictim = "FlexPressVictim";
        public static readonly string FlipCard = "FlipCard";
        public static readonly string FlipFatter = "FlipFatter";
        /// <summary>
        /// Suffixes can repeat: FlipFatterLandLand is "FlipFatter" + "Land" + "Land", and
        /// FlipFatterLandFall is "FlipFatter" + "Land" + "Fall". Code that strips a trailing "Land"
        /// to find a base gets "FlipFatterLand", which is itself a key.
        /// </summary>
        public static readonly string FlipFatterEnd = "FlipFatterEnd";
        public static readonly string FlipFatterFall = "FlipFatterFall";
        public static readonly string FlipFatterLand = "FlipFatterLand";
        public static readonly string FlipFatterLandFall = "FlipFatterLandFall";
        public static readonly string FlipFatterLandLand = "FlipFatterLandLand";
        public static readonly string FlipFatterVictim = "FlipFatterVictim";
        public static readonly string FlipFatterVictimFall = "FlipFatterVictimFall";
        public static readonly string FlipFatterVictimLand = "FlipFatterVictimLand";
        public static readonly string FlipKick = "FlipKick";
        public static readonly string FlipKickFall = "FlipKickFall";
        public static readonly string FlipKickLand = "FlipKickLand";
        public static readonly string FlipUp = "FlipUp";
        public static readonly string Float = "Float";
        public static readonly string FloatThru = "FloatThru";
        public static readonly string Flying = "Flying";
        public static readonly string FlyingElbow = "FlyingElbow";
        public static readonly string FlyingElbowFall = "FlyingElbowFall";
        public static readonly string FlyingElbowLand = "FlyingElbowLand";
        public static readonly string FootStomp = "FootStomp";
        public static readonly string ForestCave = "ForestCave";
        public static readonly string FoundGame = "FoundGame";
        public static readonly string FoundGames = "FoundGames";
        public static readonly string Four = "Four";
        public static readonly string Free = "Free";
        public static readonly string Freed = "Freed";
        public static readonly string FreeFall = "FreeFall";
        public static readonly string FreeSmile = "FreeSmile";
        public static readonly string FreezeFrame = "FreezeFrame";
        public static readonly string FriendlyFireOff = "FriendlyFireOff";
        public static readonly string FriendlyFireOn = "FriendlyFireOn";
        public static readonly string Fries = "Fries";
        public static readonly string Frizzle = "Frizzle";
        public static readonly string FrogSplash = "FrogSplash";
        public static readonly string FrogSplashFall = "FrogSplashFall";
        public static readonly string FrogSplashLand = "FrogSplashLand";
        public static readonly string Front = "Front";
        public static readonly string FrontKick = "FrontKick";
        public static readonly string FrontKickFlex = "FrontKickFlex";
        public static readonly string FrontPunch = "FrontPunch";
        public static readonly string FullNelson = "FullNelson";
        public static readonly string FullNelsonDrag = "FullNelsonDrag";
        public static readonly string FullNelsonDragVictim = "FullNelsonDragVictim";
        /// <summary>
        /// FullNelson carries Drag, Grabbed, Hand and Hurt forms; only FullNelsonDrag has a Victim
        /// key, "FullNelsonDragVictim".
        /// </summary>
        public static readonly string FullNelsonGrabbed = "FullNelsonGrabbed";
        public static readonly string FullNelsonHand = "FullNelsonHand";
        public static readonly string FullNelsonHurt = "FullNelsonHurt";
        public static readonly string FullScreen = "FullScreen";
        public static readonly string Future = "Future";
        public static readonly string Gainer = "Gainer";
        public static readonly string GalaxyServiceName = "GalaxyServiceName";
        public static readonly string Game = "Game";
        public static readonly string GameIsFull = "GameIsFull";
        public static readonly string Gamepad = "Gamepad";
        public static readonly string GamepadMappings = "GamepadMappings";
        public static readonly string GameplaySettings = "GameplaySettings";
        public static readonly string GameSetup = "GameSetup";
        public static readonly string GameTitle = "GameTitle";
        public static readonly string GameType = "GameType";
        /// <summary>
        /// GameVersionMismatch, GameVersionTooNew and GameVersionTooOld are three separate texts.
        /// NetworkPanic_WrongNetworkVersion further down is another text again.
        /// </summary>
        public static readonly string GameVersionMismatch = "GameVersionMismatch";
        public static readonly string GameVersionTooNew = "GameVersionTooNew";
        public static readonly string GameVersionTooOld = "GameVersionTooOld";
        public static readonly string Gang = "Gang";
        public static readonly string Gangs = "Gangs";
        public static readonly string GangUp = "GangUp";
        public static readonly string GangUpFall = "GangUpFall";
        public static readonly string GangUpLand = "GangUpLand";
        public static readonly string Garage = "Garage";
        public static readonly string GasCloud = "GasCloud";
        public static readonly string GasCop = "GasCop";
        public static readonly string GazellePunch = "GazellePunch";
        public static readonly string GazellePunchFall = "GazellePunchFall";
        public static readonly string GazellePunchLand = "GazellePunchLand";
        public static readonly string GeigerBreaker = "GeigerBreaker";
        public static readonly string GeoffreysComics = "GeoffreysComics";
        public static readonly string GetReady = "GetReady";
        public static readonly string GetToClassTutorial = "GetToClassTutorial";
        public static readonly string GetToClassTutorialTitle = "GetToClassTutorialTitle";
        public static readonly string GetUp = "GetUp";
        public static readonly string Geyser = "Geyser";
        public static readonly string GhostChili = "GhostChili";
        public static readonly string GigatonMegaBreaker = "GigatonMegaBreaker";
        /// <summary>
        /// The GigatonMegaBreakerDrop keys build the longest chains here:
        /// GigatonMegaBreakerDropVictimLand is "GigatonMegaBreaker" + "Drop" + "Victim" + "Land".
        /// GigatonMegaBreakerDust attaches straight to the base.
        /// </summary>
        public static readonly string GigatonMegaBreakerDrop = "GigatonMegaBreakerDrop";
        public static readonly string GigatonMegaBreakerDropFall = "GigatonMegaBreakerDropFall";
        public static readonly string GigatonMegaBreakerDropLand = "GigatonMegaBreakerDropLand";
        public static readonly string GigatonMegaBreakerDropVictim = "GigatonMegaBreakerDropVictim";
        public static readonly string GigatonMegaBreakerDropVictimFall = "GigatonMegaBreakerDropVictimFall";
        public static readonly string GigatonMegaBreakerDropVictimLand = "GigatonMegaBreakerDropVictimLand";
        public static readonly string GigatonMegaBreakerDust = "GigatonMegaBreakerDust";
        public static readonly string Glen = "Glen";
        public static readonly string GlenGrabPunch = "GlenGrabPunch";
        public static readonly string GlenGrabPunchVictim = "GlenGrabPunchVictim";
        public static readonly string GlenGroggyKick = "GlenGroggyKick";
        public static readonly string GlitchBlade = "GlitchBlade";
        public static readonly string GlitchKick = "GlitchKick";
        public static readonly string GlitchOrbStraight = "GlitchOrbStraight";
        public static readonly string GlitchOrbUpper = "GlitchOrbUpper";
        public static readonly string GoalKick = "GoalKick";
        public static readonly string GoBackToAutoShopAfterSlick = "GoBackToAutoShopAfterSlick";
        public static readonly string GodsendBlitz = "GodsendBlitz";
        public static readonly string Gold = "Gold";
        public static readonly string GoldTrashCan = "GoldTrashCan";
        public static readonly string GolfClub = "GolfClub";
        public static readonly string GotAway = "GotAway";
        public static readonly string Grab = "Grab";
        public static readonly string GrayPip = "GrayPip";
        public static readonly string Grabbed = "Grabbed";
        public static readonly string GrabCharacter = "GrabCharacter";
        public static readonly string GrabFail = "GrabFail";
        /// <summary>
        /// GrabHeavy and GrabLight hold the weight word after "Grab". HoldingHeavyItem and
        /// HoldingLightItem further down put it in the middle, so the two families do not share a
        /// suffix.
        /// </summary>
        public static readonly string GrabHeavy = "GrabHeavy";
        public static readonly string GrabLight = "GrabLight";
        public static readonly string GrandSlam = "GrandSlam";
        public static readonly string GrandSlamClassic = "GrandSlamClassic";
        public static readonly string GraphicsDeviceFailText = "GraphicsDeviceFailText";
        public static readonly string GraphicsDeviceFailTitle = "GraphicsDeviceFailTitle";
        public static readonly string GraphicsSettings = "GraphicsSettings";
        /// <summary>
        /// Many Grapple keys pair with a Victim form, e.g. "GrappleButt" and "GrappleButtVictim".
        /// GrappleSwitchBack and GrappleTauntBack place Back before Victim, e.g.
        /// "GrappleTauntBackVictim".
        /// </summary>
        public static readonly string GrappleButt = "GrappleButt";
        public static readonly string GrappleButtVictim = "GrappleButtVictim";
        public static readonly string GrappleElbow = "GrappleElbow";
        public static readonly string GrappleEscape = "GrappleEscape";
        public static readonly string GrappleHeadbutt = "GrappleHeadbutt";
        public static readonly string GrappleHeadbuttVictim = "GrappleHeadbuttVictim";
        public static readonly string GrappleJump = "GrappleJump";
        /// <summary>
        /// The text has a lowercase b, "GrappleKickback". SentinelGrappleKickBack further down has
        /// a capital B, so removing the "Sentinel" prefix from it does not give this value.
        /// </summary>
        public static readonly string GrappleKickback = "GrappleKickback";
        public static readonly string GrappleKickbackVictim = "GrappleKickbackVictim";
        public static readonly string GrappleKnee = "GrappleKnee";
        public static readonly string GrappleKneeSmash = "GrappleKneeSmash";
        public static readonly string GrappleKneeSmashVictim = "GrappleKneeSmashVictim";
        public static readonly string GrappleKneeVictim = "GrappleKneeVictim";
        public static readonly string GrappleKo = "GrappleKo";
        public static readonly string GrappleKoVictim = "GrappleKoVictim";
        public static readonly string GrapplePopKick = "GrapplePopKick";
        public static readonly string GrapplePopKickVictim = "GrapplePopKickVictim";
        public static readonly string GrapplePunch = "GrapplePunch";
        public static readonly string GrapplePunchVictim = "GrapplePunchVictim";
        public static readonly string GrappleRun = "GrappleRun";
        public static readonly string GrappleRunAttack = "GrappleRunAttack";
        public static readonly string GrappleSlam = "GrappleSlam";
        public static readonly string GrappleSlamVictim = "GrappleSlamVictim";
        public static readonly string GrappleSlap = "GrappleSlap";
        public static readonly string GrappleSlapVictim = "GrappleSlapVictim";
        public static readonly string GrappleSwitch = "GrappleSwitch";
        public static readonly string GrappleSwitchBack = "GrappleSwitchBack";
        public static readonly string GrappleSwitchBackVictim = "GrappleSwitchBackVictim";
        public static readonly string GrappleSwitchVictim = "GrappleSwitchVictim";
        public static readonly string GrappleTaunt = "GrappleTaunt";
        public static readonly string GrappleTauntBack = "GrappleTauntBack";
        public static readonly string GrappleTauntBackVictim = "GrappleTauntBackVictim";
        public static readonly string GrappleTauntVictim = "GrappleTauntVictim";
        public static readonly string GrappleToss = "GrappleToss";
        public static readonly string GrappleTossVictim = "GrappleTossVictim";
        public static readonly string GravityKick = "GravityKick";
        public static readonly string GreenBook = "GreenBook";
        public static readonly string GreenPing = "GreenPing";
        public static readonly string GreenSoda = "GreenSoda";
        public static readonly string GroggyKick = "GroggyKick";
        public static readonly string GroggyPunch = "GroggyPunch";
        public static readonly string GroundPound = "GroundPound";
        public static readonly string GroundPoundVictim = "GroundPoundVictim";
        public static readonly string GroundSmash = "GroundSmash";
        public static readonly string Group = "Group";
        public static readonly string GuardBreaker = "GuardBreaker";
        public static readonly string GutKick = "GutKick";
        /// <summary>
        /// Holds the single capital letter "H". It never equals H1 to H6 further down, which hold
        /// "H" followed by a digit.
        /// </summary>
        public static readonly string H = "H";
        public static readonly string HackeySack = "HackeySack";
        public static readonly string HackeySackVictim = "HackeySackVictim";
        public static readonly string Hadouglen = "Hadouglen";
        public static readonly string HadouglenEx = "HadouglenEx";
        public static readonly string HairGrab = "HairGrab";
        public static readonly string HairGrabVictim = "HairGrabVictim";
        public static readonly string HairThrow = "HairThrow";
        public static readonly string Hamburger = "Hamburger";
        public static readonly string Hammerbomb = "Hammerbomb";
        public static readonly string HammerbombVictim = "HammerbombVictim";
        public static readonly string HammerFist = "HammerFist";
        public static readonly string HammerKnifeSlam = "HammerKnifeSlam";
        public static readonly string HammerKnifeSlamVictim = "HammerKnifeSlamVictim";
        public static readonly string HammerPunch = "HammerPunch";
        public static readonly string HammerThrow = "HammerThrow";
        public static readonly string HammerThrowVictim = "HammerThrowVictim";
        public static readonly string HandstandSideKick = "HandstandSideKick";
        public static readonly string Happy = "Happy";
        public static readonly string Hard = "Hard";
        public static readonly string Harrier = "Harrier";
        public static readonly string HasNoName = "HasNoName";
        public static readonly string Hat = "Hat";
        public static readonly string Haterade = "Haterade";
        public static readonly string HaymakerLeft = "HaymakerLeft";
        public static readonly string HaymakerRight = "HaymakerRight";
        /// <summary>
        /// He holds "He", and HeCaps holds the text "HeCaps", not "HE" in capitals. She and SheCaps
        /// further down follow the same rule.
        /// </summary>
        public static readonly string He = "He";
        public static readonly string Head = "Head";
        public static readonly string Headbomb = "Headbomb";
        public static readonly string HeadbombFall = "HeadbombFall";
        public static readonly string HeadbombLand = "HeadbombLand";
        public static readonly string HeadbombVictim = "HeadbombVictim";
        public static readonly string HeadbombVictimFall = "HeadbombVictimFall";
        public static readonly string HeadbombVictimLand = "HeadbombVictimLand";
        public static readonly string Headbutt = "Headbutt";
        public static readonly string HeadbuttCharged = "HeadbuttCharged";
        public static readonly string Headbutted = "Headbutted";
        public static readonly string HeadbuttStunner = "HeadbuttStunner";
        public static readonly string HeadHop = "HeadHop";
        public static readonly string HeadHopHit = "HeadHopHit";
        public static readonly string Heavy = "Heavy";
        public static readonly string HeCaps = "HeCaps";
        public static readonly string HeelKick = "HeelKick";
        public static readonly string Helicopter = "Helicopter";
        public static readonly string HelicopterZ = "HelicopterZ";
        public static readonly string Hellbow = "Hellbow";
        public static readonly string Helldriver = "Helldriver";
        public static readonly string HelldriverVictim = "HelldriverVictim";
        public static readonly string HellTickle = "HellTickle";
        public static readonly string HellTickleEffect = "HellTickleEffect";
        public static readonly string Her = "Her";
        /// <summary>
        /// Hidden, HiddenBook and HiddenBookSelf are three texts; HiddenBookSelf is "HiddenBook" +
        /// "Self".
        /// </summary>
        public static readonly string Hidden = "Hidden";
        public static readonly string HiddenBook = "HiddenBook";
        public static readonly string HiddenBookSelf = "HiddenBookSelf";
        public static readonly string Hideout = "Hideout";
        public static readonly string HideoutTutorialTitle = "HideoutTutorialTitle";
        public static readonly string HideoutTutorial = "HideoutTutorial";
        public static readonly string HideoutGarage = "HideoutGarage";
        public static readonly string HideoutHotel = "HideoutHotel";
        public static readonly string HideoutReached = "HideoutReached";
        public static readonly string HidingPlaceIn = "HidingPlaceIn";
        public static readonly string HighKick = "HighKick";
        public static readonly string HighKickCharged = "HighKickCharged";
        public static readonly string Him = "Him";
        public static readonly string Hint = "Hint";
        public static readonly string HipToss = "HipToss";
        public static readonly string HipTossVictim = "HipTossVictim";
        public static readonly string HipTossVictimFall = "HipTossVictimFall";
        public static readonly string HipTossVictimLand = "HipTossVictimLand";
        public static readonly string His = "His";
        public static readonly string Hit = "Hit";
        public static readonly string HitEx = "HitEx";
        public static readonly string HitHeavy = "HitHeavy";
        public static readonly string HitInGut = "HitInGut";
        public static readonly string HitLeft = "HitLeft";
        public static readonly string HitProto = "HitProto";
        public static readonly string HitRight = "HitRight";
        /// <summary>
        /// The HitSpark keys put Harrier, Large, Medium or Small after "HitSpark". HitSparkMedium
        /// does not equal the separate Medium key.
        /// </summary>
        public static readonly string HitSparkHarrier = "HitSparkHarrier";
        public static readonly string HitSparkLarge = "HitSparkLarge";
        public static readonly string HitSparkMedium = "HitSparkMedium";
        public static readonly string HitSparkSmall = "HitSparkSmall";
        public static readonly string HitWall = "HitWall";
        public static readonly string HitWallFall = "HitWallFall";
        public static readonly string HitWallLand = "HitWallLand";
        public static readonly string Hold = "Hold";
        /// <summary>
        /// The five Holding keys end with Character, HeavyItem, LightItem, Nothing or Prop.
        /// HoldingNothing is separate from the Nothing key further down.
        /// </summary>
        public static readonly string HoldingCharacter = "HoldingCharacter";
        public static readonly string HoldingHeavyItem = "HoldingHeavyItem";
        public static readonly string HoldingLightItem = "HoldingLightItem";
        public static readonly string HoldingNothing = "HoldingNothing";
        public static readonly string HoldingProp = "HoldingProp";
        /// <summary>
        /// Honours holds the bare word, and the 23 keys after it append a theme name, e.g.
        /// "HonoursGold". HonoursGrey is spelled with "Grey", while GrayPip above uses "Gray", so a
        /// text search for one spelling misses the other.
        /// </summary>
        public static readonly string Honours = "Honours";
        public static readonly string HonoursAgility = "HonoursAgility";
        public static readonly string HonoursBlue = "HonoursBlue";
        public static readonly string HonoursBricks = "HonoursBricks";
        public static readonly string HonoursCamo = "HonoursCamo";
        public static readonly string HonoursCaution = "HonoursCaution";
        public static readonly string HonoursConstruction = "HonoursConstruction";
        public static readonly string HonoursDeath = "HonoursDeath";
        public static readonly string HonoursFist = "HonoursFist";
        public static readonly string HonoursFood = "HonoursFood";
        public static readonly string HonoursGold = "HonoursGold";
        public static readonly string HonoursGrey = "HonoursGrey";
        public static readonly string HonoursHeight = "HonoursHeight";
        public static readonly string HonoursLove = "HonoursLove";
        public static readonly string HonoursMean = "HonoursMean";
        public static readonly string HonoursMoney = "HonoursMoney";
        public static readonly string HonoursOctopus = "HonoursOctopus";
        public static readonly string HonoursPurple = "HonoursPurple";
        public static readonly string HonoursRare = "HonoursRare";
        public static readonly string HonoursSad = "HonoursSad";
        public static readonly string HonoursScience = "HonoursScience";
        public static readonly string HonoursSpawns = "HonoursSpawns";
        public static readonly string HonoursSports = "HonoursSports";
        public static readonly string HonoursWeapon = "HonoursWeapon";
        public static readonly string Hook = "Hook";
        public static readonly string Hoop = "Hoop";
        public static readonly string HoopTutorial = "HoopTutorial";
        public static readonly string HopSpinKick = "HopSpinKick";
        public static readonly string Host = "Host";
        public static readonly string HotDog = "HotDog";
        public static readonly string Hotel = "Hotel";
        public static readonly string HotSauna = "HotSauna";
        /// <summary>
        /// The value is lowercase "hud", not the Pascal-case field name.
        /// </summary>
        public static readonly string Hud = "hud";
        public static readonly string HurlyBurly = "HurlyBurly";
        public static readonly string HurlyBurlyVictim = "HurlyBurlyVictim";
        public static readonly string HurricaneKick = "HurricaneKick";
        public static readonly string Hurricanrana = "Hurricanrana";
        public static readonly string HurricanranaVictim = "HurricanranaVictim";
        public static readonly string Hurt = "Hurt";
        public static readonly string Hyden = "Hyden";
        public static readonly string Idle = "Idle";
        public static readonly string Inactive = "inactive";
        public static readonly string InAir = "InAir";
        public static readonly string InchPunch = "InchPunch";
        public static readonly string Indifferent = "Indifferent";
        /// <summary>
        /// The value is lowercase and hyphenated, "info-button". Like the "select-" keys, it cannot
        /// be built from the field name.
        /// </summary>
        public static readonly string InfoButton = "info-button";
        public static readonly string InputMapping = "InputMapping";
        public static readonly string InputProfiles = "InputProfiles";
        public static readonly string Insane = "Insane";
        public static readonly string Internet = "Internet";
        public static readonly string Interrupted = "Interrupted";
        /// <summary>
        /// Inv holds lowercase "inv", while Inventory holds "Inventory". The short field name is
        /// not a prefix of the longer value under case-sensitive comparison.
        /// </summary>
        public static readonly string Inv = "inv";
        public static readonly string InvalidHostAddress = "InvalidHostAddress";
        public static readonly string Inventory = "Inventory";
        public static readonly string InventoryTutorial = "InventoryTutorial";
        public static readonly string Invincible = "Invincible";
        public static readonly string IrishWhip = "IrishWhip";
        public static readonly string IrishWhipVictim = "IrishWhipVictim";
        public static readonly string Ivan = "Ivan";
        public static readonly string IvanHeadbutt = "IvanHeadbutt";
        public static readonly string IvanTutorial = "IvanTutorial";
        public static readonly string Jab = "Jab";
        public static readonly string JabPunch = "JabPunch";
        public static readonly string Jacket = "Jacket";
        public static readonly string JaJp = "JaJp";
        public static readonly string JavelinMan = "JavelinMan";
        public static readonly string JavelinManVictim = "JavelinManVictim";
        public static readonly string JavelinToss = "JavelinToss";
        public static readonly string JavelinTossVictim = "JavelinTossVictim";
        public static readonly string John = "John";
        public static readonly string Join = "Join";
        public static readonly string JoinGame = "JoinGame";
        public static readonly string JoinIn = "JoinIn";
        public static readonly string JudoThrow = "JudoThrow";
        public static readonly string JudoThrowVictim = "JudoThrowVictim";
        public static readonly string Jump = "Jump";
        public static readonly string JumpAttack = "JumpAttack";
        public static readonly string JumpBackhand = "JumpBackhand";
        public static readonly string JumpCross = "JumpCross";
        public static readonly string JumpDivePunch = "JumpDivePunch";
        /// <summary>
        /// JumpDivePunch carries Dive and Fall forms here, "JumpDivePunchDive" and
        /// "JumpDivePunchFall", with no Land key.
        /// </summary>
        public static readonly string JumpDivePunchDive = "JumpDivePunchDive";
        public static readonly string JumpDivePunchFall = "JumpDivePunchFall";
        public static readonly string JumpDropkick = "JumpDropkick";
        public static readonly string JumpElbow = "JumpElbow";
        public static readonly string JumpHeadbutt = "JumpHeadbutt";
        public static readonly string JumpHeavyPunch = "JumpHeavyPunch";
        public static readonly string JumpHurlyBurly = "JumpHurlyBurly";
        public static readonly string JumpHurlyBurlyVictim = "JumpHurlyBurlyVictim";
        public static readonly string JumpingClothesline = "JumpingClothesline";
        public static readonly string JumpingElbow = "JumpingElbow";
        public static readonly string JumpingKick = "JumpingKick";
        public static readonly string JumpingKnee = "JumpingKnee";
        public static readonly string JumpJab = "JumpJab";
        public static readonly string JumpKick = "JumpKick";
        public static readonly string JumpKnee = "JumpKnee";
        public static readonly string JumpKneeFall = "JumpKneeFall";
        public static readonly string JumpKnuckle = "JumpKnuckle";
        public static readonly string JumpPalm = "JumpPalm";
        public static readonly string JumpPose = "JumpPose";
        public static readonly string JumpPoseLand = "JumpPoseLand";
        public static readonly string JumpPunch = "JumpPunch";
        public static readonly string JumpRoundhouse = "JumpRoundhouse";
        public static readonly string JumpSidekick = "JumpSidekick";
        public static readonly string JumpSpinKick = "JumpSpinKick";
        public static readonly string JumpSplits = "JumpSplits";
        public static readonly string JumpSquirrel = "JumpSquirrel";
        public static readonly string JumpStomp = "JumpStomp";
        public static readonly string JumpSwing = "JumpSwing";
        public static readonly string JumpTwistKick = "JumpTwistKick";
        public static readonly string JumpUp = "JumpUp";
        public static readonly string JumpUppercut = "JumpUppercut";
        /// <summary>
        /// Six keys start with "Kaboom": the bare word, then Description, FeedbackText,
        /// GraphicsDevice, Ok and SendDetails appended.
        /// </summary>
        public static readonly string Kaboom = "Kaboom";
        public static readonly string KaboomDescription = "KaboomDescription";
        public static readonly string KaboomFeedbackText = "KaboomFeedbackText";
        public static readonly string KaboomGraphicsDevice = "KaboomGraphicsDevice";
        public static readonly string KaboomOk = "KaboomOk";
        public static readonly string KaboomSendDetails = "KaboomSendDetails";
        public static readonly string KarmaJolt = "KarmaJolt";
        public static readonly string KarmaJoltTutorial = "KarmaJoltTutorial";
        /// <summary>
        /// FizzyFuzzTutorial, JoySauceTutorial and PorkPopTutorial are declared next to
        /// KarmaJoltTutorial rather than under their own initials, so search by field name rather
        /// than scan the alphabet to find them.
        /// </summary>
        public static readonly string FizzyFuzzTutorial = "FizzyFuzzTutorial";
        public static readonly string JoySauceTutorial = "JoySauceTutorial";
        public static readonly string PorkPopTutorial = "PorkPopTutorial";
        public static readonly string KeepChanges = "KeepChanges";
        public static readonly string Kevin = "Kevin";
        public static readonly string Keyboard = "Keyboard";
        public static readonly string KeyboardMappings = "KeyboardMappings";
        public static readonly string Kick = "Kick";
        public static readonly string Kickback = "Kickback";
        public static readonly string KickToss = "KickToss";
        public static readonly string KickTossVictim = "KickTossVictim";
        public static readonly string KickTossVictimFall = "KickTossVictimFall";
        public static readonly string KickTossVictimLand = "KickTossVictimLand";
        public static readonly string KidneyPunch = "KidneyPunch";
        public static readonly string Kim = "Kim";
        public static readonly string Kingpin = "Kingpin";
        public static readonly string KneeBladeA = "KneeBladeA";
        public static readonly string KneeBladeAFall = "KneeBladeAFall";
        public static readonly string KneeBladeALand = "KneeBladeALand";
        public static readonly string KneeBladeB = "KneeBladeB";
        public static readonly string KneeBladeBFall = "KneeBladeBFall";
        public static readonly string KneeBladeBLand = "KneeBladeBLand";
        public static readonly string KneeSmash = "KneeSmash";
        public static readonly string KneeSmashVictim = "KneeSmashVictim";
        public static readonly string KnifeChop = "KnifeChop";
        public static readonly string KnifeEdge = "KnifeEdge";
        public static readonly string KnockDown = "KnockDown";
        public static readonly string KnockDownBehind = "KnockDownBehind";
        public static readonly string KnockDownFall = "KnockDownFall";
        public static readonly string KnockDownLand = "KnockDownLand";
        public static readonly string KnockUp = "KnockUp";
        public static readonly string Kooch = "Kooch";
        public static readonly string KoPunch = "KoPunch";
        public static readonly string KoPunchFall = "KoPunchFall";
        public static readonly string KoPunchLand = "KoPunchLand";
        public static readonly string Kunio = "Kunio";
        public static readonly string LAN = "LAN";
        public static readonly string Land = "Land";
        public static readonly string Language = "Language";
        public static readonly string Laser = "Laser";
        public static readonly string LaserCutter = "LaserCutter";
        public static readonly string LaserCutterEffect = "LaserCutterEffect";
        public static readonly string LaserMouth = "LaserMouth";
        public static readonly string LateForClass = "LateForClass";
        public static readonly string Laugh = "Laugh";
        public static readonly string LawnDart = "LawnDart";
        public static readonly string LawnDartFall = "LawnDartFall";
        public static readonly string LawnDartLand = "LawnDartLand";
        public static readonly string Lawrence = "Lawrence";
        public static readonly string LeastDamageTaken = "LeastDamageTaken";
        public static readonly string LeaveLobby = "LeaveLobby";
        public static readonly string LeaveLobbyCaption = "LeaveLobbyCaption";
        public static readonly string Left = "Left";
        /// <summary>
        /// LeftArrow and LeftArrowSelect differ by the appended "Select". RightArrow and
        /// RightArrowSelect further down mirror them, and all four are separate from Left and
        /// Right.
        /// </summary>
        public static readonly string LeftArrow = "LeftArrow";
        public static readonly string LeftArrowSelect = "LeftArrowSelect";
        public static readonly string LeftBodyBlow = "LeftBodyBlow";
        public static readonly string LeftGutPunch = "LeftGutPunch";
        public static readonly string LeftHook = "LeftHook";
        public static readonly string LeftJab = "LeftJab";
        public static readonly string LeftPunch = "LeftPunch";
        public static readonly string LeftSidecutter = "LeftSidecutter";
        public static readonly string LeftTheGame = "LeftTheGame";
        public static readonly string LeftUppercut = "LeftUppercut";
        public static readonly string LegDrop = "LegDrop";
        public static readonly string LegDropFall = "LegDropFall";
        public static readonly string LegDropLand = "LegDropLand";
        public static readonly string Legs = "Legs";
        public static readonly string LegTwist = "LegTwist";
        public static readonly string LegTwistFall = "LegTwistFall";
        public static readonly string LegTwistLand = "LegTwistLand";
        public static readonly string LeJambonCache = "LeJambonCache";
        public static readonly string Leslie = "Leslie";
        public static readonly string Level = "Level";
        public static readonly string LevelAbbr = "LevelAbbr";
        public static readonly string LevelUp = "LevelUp";
        public static readonly string LevelUpTutorial = "LevelUpTutorial";
        public static readonly string LicensedBy = "LicensedBy";
        public static readonly string Lifter = "Lifter";
        public static readonly string LitterDirty = "LitterDirty";
        public static readonly string LitterFilthy = "LitterFilthy";
        public static readonly string LittleHand = "LittleHand";
        public static readonly string Live = "Live";
        public static readonly string Lobby = "Lobby";
        public static readonly string LobbyBackdrop = "LobbyBackdrop";
        public static readonly string LobbyBackdropGray = "LobbyBackdropGray";
        public static readonly string LobbyBackdropSummary = "LobbyBackdropSummary";
        public static readonly string LobbyHint = "LobbyHint";
        /// <summary>
        /// The six LobbyProvie keys append Blink, Enter, Exit, One, Three or Two. The counts are
        /// spelled as words, e.g. "LobbyProvieTwo", not digits.
        /// </summary>
        public static readonly string LobbyProvieBlink = "LobbyProvieBlink";
        public static readonly string LobbyProvieEnter = "LobbyProvieEnter";
        public static readonly string LobbyProvieExit = "LobbyProvieExit";
        public static readonly string LobbyProvieOne = "LobbyProvieOne";
        public static readonly string LobbyProvieThree = "LobbyProvieThree";
        public static readonly string LobbyProvieTwo = "LobbyProvieTwo";
        /// <summary>
        /// LobbyPublic, LobbyFriends and LobbyPrivate hold the visibility word after "Lobby". They
        /// differ from the plain Private key further down.
        /// </summary>
        public static readonly string LobbyPublic = "LobbyPublic";
        public static readonly string LobbyFriends = "LobbyFriends";
        public static readonly string LobbyPrivate = "LobbyPrivate";
        public static readonly string LobsterRoll = "LobsterRoll";
        public static readonly string Local = "Local";
        public static readonly string Locked = "Locked";
        public static readonly string LockerScene = "LockerScene";
        public static readonly string LockerTeleport = "LockerTeleport";
        public static readonly string Lost = "Lost";
        public static readonly string LostAllPower = "LostAllPower";
        public static readonly string LottoTicket = "LottoTicket";
        public static readonly string LoungeKick = "LoungeKick";
        public static readonly string LoungeKickCharged = "LoungeKickCharged";
        public static readonly string Love = "Love";
        public static readonly string Luchador = "Luchador";
        public static readonly string LungePunch = "LungePunch";
        public static readonly string MajorAmerica = "MajorAmerica";
        public static readonly string Male = "Male";
        public static readonly string Manhole = "Manhole";
        public static readonly string ManholeAct1 = "ManholeAct1";
        public static readonly string Manual = "Manual";
        public static readonly string Many = "Many";
        public static readonly string MaosSushi = "MaosSushi";
        public static readonly string Marathon = "Marathon";
        public static readonly string Mark = "Mark";
        public static readonly string MartialArtsDojo = "MartialArtsDojo";
        public static readonly string MassAJoke = "MassAJoke";
        public static readonly string MatchSummary = "MatchSummary";
        public static readonly string MaxedOut = "MaxedOut";
        public static readonly string MaxEnergy = "MaxEnergy";
        public static readonly string MaxPower = "MaxPower";
        public static readonly string MaxSpecialPower = "MaxSpecialPower";
        public static readonly string MaxWillpower = "MaxWillpower";
        public static readonly string MayanCoffee = "MayanCoffee";
        public static readonly string McMan = "McMan";
        public static readonly string McManCalling = "McManCalling";
        public static readonly string Me = "Me";
        public static readonly string MeUppercut = "MeUppercut";
        public static readonly string MechTech = "MechTech";
        public static readonly string Medium = "Medium";
        public static readonly string MeetAlexAndRyan = "MeetAlexAndRyan";
        public static readonly string MegatonClothesline = "MegatonClothesline";
        public static readonly string MegatonKick = "MegatonKick";
        public static readonly string MegatonKickFall = "MegatonKickFall";
        public static readonly string MegatonKickLand = "MegatonKickLand";
        public static readonly string Mel = "Mel";
        public static readonly string MeNotDefeated = "MeNotDefeated";
        public static readonly string Merlins = "Merlins";
        public static readonly string Merv = "Merv";
        public static readonly string MervsBurger = "MervsBurger";
        public static readonly string MervShowdown = "MervShowdown";
        public static readonly string MervSideOfBuilding = "MervSideOfBuilding";
        public static readonly string MervWarning = "MervWarning";
        public static readonly string Meteor = "Meteor";
        public static readonly string MightyLifter = "MightyLifter";
        public static readonly string Mike = "Mike";
        public static readonly string Military = "Military";
        public static readonly string Milk = "Milk";
        public static readonly string MindMeeting = "MindMeeting";
        public static readonly string MindMeetingVictim = "MindMeetingVictim";
        public static readonly string MiniGolf = "MiniGolf";
        public static readonly string MissileDropkick = "MissileDropkick";
        public static readonly string MissingHostAddress = "MissingHostAddress";
        public static readonly string MissingServerName = "MissingServerName";
        public static readonly string MochaJolt = "MochaJolt";
        public static readonly string Mode = "Mode";
        /// <summary>
        /// ModifiersOff, ModifiersOn and ModifiersHeader use plural "Modifiers". ModifierWeapons,
        /// ModifierEnemies and ModifierDrops use singular "Modifier", so the two groups share only
        /// the shorter prefix.
        /// </summary>
        public static readonly string ModifiersOff = "ModifiersOff";
        public static readonly string ModifiersOn = "ModifiersOn";
        public static readonly string ModifiersHeader = "ModifiersHeader";
        public static readonly string ModifierWeapons = "ModifierWeapons";
        public static readonly string ModifierEnemies = "ModifierEnemies";
        public static readonly string ModifierDrops = "ModifierDrops";
        public static readonly string Money = "Money";
        public static readonly string MoneyDown = "MoneyDown";
        public static readonly string MoneyDownEffect = "MoneyDownEffect";
        public static readonly string MoneyDownFall = "MoneyDownFall";
        public static readonly string MoneyDownLand = "MoneyDownLand";
        public static readonly string MongolianChop = "MongolianChop";
        public static readonly string Moonsault = "Moonsault";
        public static readonly string MoonsaultFall = "MoonsaultFall";
        public static readonly string MoonsaultLand = "MoonsaultLand";
        public static readonly string Moonstalker = "Moonstalker";
        public static readonly string MoonstalkerFall = "MoonstalkerFall";
        public static readonly string MoonstalkerLand = "MoonstalkerLand";
        public static readonly string MoonstalkerVictim = "MoonstalkerVictim";
        public static readonly string MoonstalkerVictimFall = "MoonstalkerVictimFall";
        public static readonly string MoonstalkerVictimLand = "MoonstalkerVictimLand";
        /// <summary>
        /// Victim, Land and Fall can all stack: MoonstalkerVictimLandFall is "Moonstalker" +
        /// "Victim" + "Land" + "Fall". PavementBreaker, RudySalad, TornadoDdt and TwirlyNoodle have
        /// LandFall or LandLand forms of the same kind.
        /// </summary>
        public static readonly string MoonstalkerVictimLandFall = "MoonstalkerVictimLandFall";
        public static readonly string MoonstalkerVictimLandLand = "MoonstalkerVictimLandLand";
        public static readonly string Moonwalk = "Moonwalk";
        public static readonly string MoonwalkEnd = "MoonwalkEnd";
        public static readonly string MopSwing = "MopSwing";
        public static readonly string MorningStar = "MorningStar";
        public static readonly string MostBlocks = "MostBlocks";
        public static readonly string MostCombosLanded = "MostCombosLanded";
        public static readonly string MostDamageDealt = "MostDamageDealt";
        public static readonly string MostEscapes = "MostEscapes";
        public static readonly string MostKnockDowns = "MostKnockDowns";
        public static readonly string MostSpecialsLanded = "MostSpecialsLanded";
        public static readonly string MostWillpowerUsed = "MostWillpowerUsed";
        public static readonly string Mount = "Mount";
        public static readonly string MountedPunches = "MountedPunches";
        public static readonly string MountEscape = "MountEscape";
        /// <summary>
        /// Fifteen MoveButton keys each append a word to "MoveButton": Block, Down, Grab,
        /// ItemSelect, ItemUse, Jump, Kick, Left, New, Punch, Right, Special, Start, Taunt and Up.
        /// </summary>
        public static readonly string MoveButtonBlock = "MoveButtonBlock";
        public static readonly string MoveButtonDown = "MoveButtonDown";
        public static readonly string MoveButtonGrab = "MoveButtonGrab";
        public static readonly string MoveButtonItemSelect = "MoveButtonItemSelect";
        public static readonly string MoveButtonItemUse = "MoveButtonItemUse";
        public static readonly string MoveButtonJump = "MoveButtonJump";
        public static readonly string MoveButtonKick = "MoveButtonKick";
        public static readonly string MoveButtonLeft = "MoveButtonLeft";
        public static readonly string MoveButtonNew = "MoveButtonNew";
        public static readonly string MoveButtonPunch = "MoveButtonPunch";
        public static readonly string MoveButtonRight = "MoveButtonRight";
        public static readonly string MoveButtonSpecial = "MoveButtonSpecial";
        public static readonly string MoveButtonStart = "MoveButtonStart";
        public static readonly string MoveButtonTaunt = "MoveButtonTaunt";
        public static readonly string MoveButtonUp = "MoveButtonUp";
        public static readonly string MoveList = "MoveList";
        public static readonly string Moving = "Moving";
        public static readonly string MudStomp = "MudStomp";
        /// <summary>
        /// MusicVolume, SfxVolume and SoundVolume put the word before "Volume", while Volume1 to
        /// Volume5 further down put the digit after it.
        /// </summary>
        public static readonly string MusicVolume = "MusicVolume";
        public static readonly string MysteryBox = "MysteryBox";
        public static readonly string Naildriver = "Naildriver";
        public static readonly string Name = "Name";
        public static readonly string NameYourCharacter = "NameYourCharacter";
        public static readonly string NeedBreak = "NeedBreak";
        public static readonly string NegaNoogie = "NegaNoogie";
        public static readonly string NegaNoogieVictim = "NegaNoogieVictim";
        public static readonly string Nerd = "Nerd";
        public static readonly string NervousFart = "NervousFart";
        public static readonly string NervousFartEffect = "NervousFartEffect";
        public static readonly string NetworkPanic = "NetworkPanic";
        /// <summary>
        /// These fourteen keys keep the underscore in both the field name and the text, e.g.
        /// "NetworkPanic_Kicked". NetworkPanic itself holds the bare word without one.
        /// </summary>
        public static readonly string NetworkPanic_CouldNotResolveGameHost = "NetworkPanic_CouldNotResolveGameHost";
        public static readonly string NetworkPanic_TimedOutConnectingToGame = "NetworkPanic_TimedOutConnectingToGame";
        public static readonly string NetworkPanic_LostConnectionToGame = "NetworkPanic_LostConnectionToGame";
        public static readonly string NetworkPanic_LostConnectionToLobby = "NetworkPanic_LostConnectionToLobby";
        public static readonly string NetworkPanic_LostConnectionToSteam = "NetworkPanic_LostConnectionToSteam";
        public static readonly string NetworkPanic_LostConnectionToGalaxy = "NetworkPanic_LostConnectionToGalaxy";
        public static readonly string NetworkPanic_Kicked = "NetworkPanic_Kicked";
        public static readonly string NetworkPanic_FailedToJoinLobby = "NetworkPanic_FailedToJoinLobby";
        public static readonly string NetworkPanic_FailedToCreateLobby = "NetworkPanic_FailedToCreateLobby";
        public static readonly string NetworkPanic_IoFailure = "NetworkPanic_IoFailure";
        public static readonly string NetworkPanic_CustomError = "NetworkPanic_CustomError";
        public static readonly string NetworkPanic_WrongNetworkVersion = "NetworkPanic_WrongNetworkVersion";
        public static readonly string NetworkPanic_WrongDefinitionHash = "NetworkPanic_WrongDefinitionHash";
        public static readonly string NetworkPanic_BadLobbyId = "NetworkPanic_BadLobbyId";
        public static readonly string New = "New";
        public static readonly string NewGamePlus = "NewGamePlus";
        public static readonly string Newgrounds = "Newgrounds";
        public static readonly string NewSaveGame = "NewSaveGame";
        public static readonly string NewsTicker = "NewsTicker";
        public static readonly string Next = "Next";
        public static readonly string NextLevel = "NextLevel";
        public static readonly string NextLevelSpawn = "NextLevelSpawn";
        public static readonly string NextSubwayStation = "NextSubwayStation";
        public static readonly string NextSubwayStationAct1 = "NextSubwayStationAct1";
        public static readonly string NexusSpiralEnter = "NexusSpiralEnter";
        public static readonly string NexusSpiralExit = "NexusSpiralExit";
        public static readonly string NexusThrow = "NexusThrow";
        public static readonly string NexusThrowBehind = "NexusThrowBehind";
        public static readonly string NexusThrowEnter = "NexusThrowEnter";
        public static readonly string NexusThrowVictim = "NexusThrowVictim";
        public static readonly string Night = "Night";
        public static readonly string NightTutorial = "NightTutorial";
        public static readonly string NightTutorialTitle = "NightTutorialTitle";
        public static readonly string NitrogenToss = "NitrogenToss";
        /// <summary>
        /// No, None and Nothing are three different texts. None and Nothing hold the words
        /// themselves, not null or an empty string.
        /// </summary>
        public static readonly string No = "No";
        public static readonly string NoGamesFound = "NoGamesFound";
        public static readonly string NoMilk = "NoMilk";
        public static readonly string None = "None";
        public static readonly string Normal = "Normal";
        public static readonly string NormalIdle = "NormalIdle";
        public static readonly string NormalWalk = "NormalWalk";
        public static readonly string NotEnoughPlayers = "NotEnoughPlayers";
        public static readonly string NotEnoughTeams = "NotEnoughTeams";
        public static readonly string Nothing = "Nothing";
        public static readonly string Objective = "Objective";
        public static readonly string OctopusRoll = "OctopusRoll";
        public static readonly string Off = "Off";
        public static readonly string OffensiveAwards = "OffensiveAwards";
        public static readonly string Dallaria = "Dallaria";
        /// <summary>
        /// The text is "OK" in capitals. The key "KaboomOk", with a lowercase k, is separate. LAN,
        /// IXNOLIX, CPU and XP likewise keep all-capital text, and a Pascal-case spelling would be a
        /// different key.
        /// </summary>
        public static readonly string OK = "OK";
        /// <summary>
        /// Old holds the bare word, and the Old-prefixed character keys such as "OldIvan" are
        /// separate from the unprefixed ones such as "Ivan".
        /// </summary>
        public static readonly string Old = "Old";
        public static readonly string OldCyndi = "OldCyndi";
        public static readonly string OldIvan = "OldIvan";
        public static readonly string OldRocko = "OldRocko";
        public static readonly string OldTex = "OldTex";
        public static readonly string On = "On";
        public static readonly string One = "One";
        public static readonly string OnGround = "OnGround";
        public static readonly string OnionRings = "OnionRings";
        public static readonly string OnlineMultiplayer = "OnlineMultiplayer";
        public static readonly string OnTimeForClass = "OnTimeForClass";
        public static readonly string Open = "Open";
        public static readonly string OpenAndEmpty = "OpenAndEmpty";
        public static readonly string Options = "Options";
        public static readonly string OptionsAndSettings = "OptionsAndSettings";
        public static readonly string OrangeSoda = "OrangeSoda";
        public static readonly string OrderDown = "OrderDown";
        public static readonly string OrderUp = "OrderUp";
        public static readonly string Origin = "Origin";
        public static readonly string Original = "Original";
        public static readonly string Otis = "Otis";
        public static readonly string OtisTutorial = "OtisTutorial";
        public static readonly string OutOfOrder = "OutOfOrder";
        public static readonly string OverheadSwing = "OverheadSwing";
        public static readonly string PaladinsThunder = "PaladinsThunder";
        public static readonly string PalmThrust = "PalmThrust";
        public static readonly string Pants = "Pants";
        public static readonly string PantsKick = "PantsKick";
        public static readonly string Passable = "Passable";
        public static readonly string Paul = "Paul";
        public static readonly string Pause = "Pause";
        public static readonly string PavementBreaker = "PavementBreaker";
        public static readonly string PavementBreakerFall = "PavementBreakerFall";
        public static readonly string PavementBreakerLand = "PavementBreakerLand";
        public static readonly string PavementBreakerLandFall = "PavementBreakerLandFall";
        public static readonly string PavementBreakerLandLand = "PavementBreakerLandLand";
        public static readonly string PavementBreakerVictim = "PavementBreakerVictim";
        public static readonly string PavementBreakerVictimFall = "PavementBreakerVictimFall";
        public static readonly string PavementBreakerVictimLand = "PavementBreakerVictimLand";
        public static readonly string PawnShop = "PawnShop";
        public static readonly string PBot = "PBot";
        public static readonly string Period = "Period";
        /// <summary>
        /// The value is "select-pick", lowercase and hyphenated. Nothing in the field name
        /// PickAFighter carries into the text.
        /// </summary>
        public static readonly string PickAFighter = "select-pick";
        public static readonly string PickAStage = "PickAStage";
        public static readonly string Pickup = "Pickup";
        public static readonly string PicoStick = "PicoStick";
        public static readonly string Piledriver = "Piledriver";
        /// <summary>
        /// The PiledriverDrop keys put Drop right after "Piledriver" and then Fall, Land or Victim:
        /// PiledriverDropVictimLand is "Piledriver" + "Drop" + "Victim" + "Land".
        /// </summary>
        public static readonly string PiledriverDropFall = "PiledriverDropFall";
        public static readonly string PiledriverDropLand = "PiledriverDropLand";
        public static readonly string PiledriverDropVictimFall = "PiledriverDropVictimFall";
        public static readonly string PiledriverDropVictimLand = "PiledriverDropVictimLand";
        public static readonly string PiledriverFall = "PiledriverFall";
        public static readonly string PiledriverLand = "PiledriverLand";
        public static readonly string PiledriverVictim = "PiledriverVictim";
        public static readonly string PiledriverVictimFall = "PiledriverVictimFall";
        public static readonly string PiledriverVictimLand = "PiledriverVictimLand";
        public static readonly string PinkBee = "PinkBee";
        public static readonly string PistonPress = "PistonPress";
        public static readonly string PistonPressVictim = "PistonPressVictim";
        public static readonly string PitRespawn = "PitRespawn";
        public static readonly string PizzaSlice = "PizzaSlice";
        public static readonly string Plague = "Plague";
        public static readonly string Player = "Player";
        /// <summary>
        /// Player1 to Player4 hold "Player" plus a digit. Players, further down, holds lowercase
        /// "players", so it does not start with "Player" under case-sensitive comparison.
        /// </summary>
        public static readonly string Player1 = "Player1";
        public static readonly string Player2 = "Player2";
        public static readonly string Player3 = "Player3";
        public static readonly string Player4 = "Player4";
        public static readonly string PlayerGameName = "PlayerGameName";
        /// <summary>
        /// Lowercase "players", in contrast to Player and PlayerGameName, which are Pascal-case.
        /// </summary>
        public static readonly string Players = "players";
        public static readonly string PlumberJumpKick = "PlumberJumpKick";
        public static readonly string Plus = "Plus";
        public static readonly string PoisonMist = "PoisonMist";
        public static readonly string PoleSpin = "PoleSpin";
        public static readonly string PolloTaco = "PolloTaco";
        public static readonly string PoofKick = "PoofKick";
        public static readonly string PoofKickFall = "PoofKickFall";
        public static readonly string PoofKickHit = "PoofKickHit";
        public static readonly string PoofKickHitFall = "PoofKickHitFall";
        public static readonly string PoofKickHitLand = "PoofKickHitLand";
        public static readonly string PoofKickLand = "PoofKickLand";
        public static readonly string PopUp = "PopUp";
        public static readonly string PopUpHammer = "PopUpHammer";
        public static readonly string Pose = "Pose";
        public static readonly string PotRoast = "PotRoast";
        public static readonly string Powerbomb = "Powerbomb";
        public static readonly string PowerbombVictim = "PowerbombVictim";
        public static readonly string PowerSlam = "PowerSlam";
        public static readonly string PowerSlamFall = "PowerSlamFall";
        public static readonly string PowerSlamLand = "PowerSlamLand";
        public static readonly string PowerSlamVictim = "PowerSlamVictim";
        public static readonly string Practice = "Practice";
        public static readonly string Press = "Press";
        public static readonly string Previous = "Previous";
        public static readonly string Private = "Private";
        public static readonly string Prompt = "Prompt";
        public static readonly string PropaneToss = "PropaneToss";
        public static readonly string Proto = "Proto";
        public static readonly string ProtoDeath = "ProtoDeath";
        public static readonly string Protoken = "Protoken";
        public static readonly string ProtoLariat = "ProtoLariat";
        public static readonly string ProtoNextLevel = "ProtoNextLevel";
        public static readonly string ProtoPropeller = "ProtoPropeller";
        public static readonly string ProtoPropellerBounce = "ProtoPropellerBounce";
        public static readonly string ProtoPropellerBounceFall = "ProtoPropellerBounceFall";
        public static readonly string ProtoPropellerBounceLand = "ProtoPropellerBounceLand";
        public static readonly string ProtoPropellerFall = "ProtoPropellerFall";
        public static readonly string ProtoRisingKnee = "ProtoRisingKnee";
        public static readonly string ProtoRisingKneeFall = "ProtoRisingKneeFall";
        public static readonly string ProtoRisingKneeLand = "ProtoRisingKneeLand";
        public static readonly string ProtoShockwave = "ProtoShockwave";
        public static readonly string ProtoStomp = "ProtoStomp";
        public static readonly string ProtoStompFall = "ProtoStompFall";
        public static readonly string ProtoStompLand = "ProtoStompLand";
        public static readonly string Provie = "Provie";
        public static readonly string ProvieEscape = "ProvieEscape";
        public static readonly string ProvieEscapeFall = "ProvieEscapeFall";
        public static readonly string ProvieEscapeLand = "ProvieEscapeLand";
        public static readonly string ProvieGrappleKneeVictim = "ProvieGrappleKneeVictim";
        public static readonly string Psychokinesis = "Psychokinesis";
        public static readonly string PullUp = "PullUp";
        public static readonly string PullUpJump = "PullUpJump";
        public static readonly string PumaKnee = "PumaKnee";
        public static readonly string PumaKneeFall = "PumaKneeFall";
        public static readonly string PumaKneeLand = "PumaKneeLand";
        public static readonly string Punch = "Punch";
        public static readonly string PunchCharged = "PunchCharged";
        public static readonly string Puppy = "Puppy";
        public static readonly string PurpleBee = "PurpleBee";
        public static readonly string PurpleBook = "PurpleBook";
        public static readonly string PurpleSoda = "PurpleSoda";
        public static readonly string PushupHeadbutt = "PushupHeadbutt";
        public static readonly string Quadforce = "Quadforce";
        public static readonly string QuadShot = "QuadShot";
        public static readonly string QuickKick = "QuickKick";
        public static readonly string QuitGame = "QuitGame";
        public static readonly string Rain = "Rain";
        public static readonly string RaindropLarge = "RaindropLarge";
        public static readonly string RaindropMedium = "RaindropMedium";
        public static readonly string RaindropSmall = "RaindropSmall";
        public static readonly string Random = "Random";
        public static readonly string Randy = "Randy";
        public static readonly string IXNOLIX = "IXNOLIX";
        public static readonly string ReachedTop = "ReachedTop";
        public static readonly string Ready = "Ready";
        public static readonly string Recommend = "Recommend";
        public static readonly string RecordShop = "RecordShop";
        /// <summary>
        /// Red holds lowercase "red", while RedBook, RedMushroom, RedPing and RedSoda start with
        /// capital "Red". None of those starts with this value under ordinal comparison.
        /// </summary>
        public static readonly string Red = "red";
        public static readonly string RedBook = "RedBook";
        public static readonly string RedMushroom = "RedMushroom";
        public static readonly string RedPing = "RedPing";
        public static readonly string RedSoda = "RedSoda";
        public static readonly string Rename = "Rename";
        public static readonly string RenameArenaPlayer = "RenameArenaPlayer";
        public static readonly string Respawn = "Respawn";
        public static readonly string Reply = "Reply";
        public static readonly string Reset = "Reset";
        public static readonly string ResetToDefaults = "ResetToDefaults";
        /// <summary>
        /// RetrosityOff comes before RetrosityOn here, and RumbleOn before RumbleOff further down.
        /// Order has no effect, since each is its own text.
        /// </summary>
        public static readonly string RetrosityOff = "RetrosityOff";
        public static readonly string RetrosityOn = "RetrosityOn";
        public static readonly string Reverse = "Reverse";
        public static readonly string Rewind = "Rewind";
        public static readonly string RhinoCharge = "RhinoCharge";
        public static readonly string RichKid = "RichKid";
        public static readonly string RichKidUppercut = "RichKidUppercut";
        public static readonly string Right = "Right";
        public static readonly string RightArrow = "RightArrow";
        public static readonly string RightArrowSelect = "RightArrowSelect";
        public static readonly string RightCross = "RightCross";
        public static readonly string RightHighKick = "RightHighKick";
        public static readonly string RightHook = "RightHook";
        public static readonly string RightJab = "RightJab";
        public static readonly string RightStraight = "RightStraight";
        public static readonly string RightUppercut = "RightUppercut";
        public static readonly string Riki = "Riki";
        public static readonly string RisingKnee = "RisingKnee";
        public static readonly string RisingKneeFall = "RisingKneeFall";
        public static readonly string RisingKneeLand = "RisingKneeLand";
        public static readonly string RiverCityHighElevator = "RiverCityHighElevator";
        public static readonly string RoboArms = "RoboArms";
        public static readonly string RoboHead = "RoboHead";
        public static readonly string RoboLegs = "RoboLegs";
        public static readonly string RoboPart = "RoboPart";
        public static readonly string RoboRecharge = "RoboRecharge";
        public static readonly string RoboTorso = "RoboTorso";
        public static readonly string RocketCut = "RocketCut";
        public static readonly string RockingDemon = "RockingDemon";
        public static readonly string RockingDemonEnd = "RockingDemonEnd";
        public static readonly string RockingDemonHits = "RockingDemonHits";
        public static readonly string Rocko = "Rocko";
        public static readonly string Rogue = "Rogue";
        public static readonly string Roid = "Roid";
        public static readonly string Rolling = "Rolling";
        public static readonly string RollingBlunder = "RollingBlunder";
        public static readonly string RollingBlunderVictim = "RollingBlunderVictim";
        public static readonly string RollingToss = "RollingToss";
        public static readonly string RollingTossVictim = "RollingTossVictim";
        public static readonly string RollingTossVictimFall = "RollingTossVictimFall";
        public static readonly string RollingTossVictimLand = "RollingTossVictimLand";
        public static readonly string Roundhouse = "Roundhouse";
        public static readonly string RoundRobin = "RoundRobin";
        public static readonly string Rounds = "Rounds";
        public static readonly string Roxy = "Roxy";
        public static readonly string Rudy = "Rudy";
        public static readonly string RudyCharge = "RudyCharge";
        public static readonly string RudyRush = "RudyRush";
        public static readonly string RudySalad = "RudySalad";
        public static readonly string RudySaladFall = "RudySaladFall";
        public static readonly string RudySaladLand = "RudySaladLand";
        public static readonly string RudySaladLandFall = "RudySaladLandFall";
        public static readonly string RudySaladLandLand = "RudySaladLandLand";
        public static readonly string RudySaladVictim = "RudySaladVictim";
        public static readonly string RudySaladVictimFall = "RudySaladVictimFall";
        public static readonly string RudySaladVictimLand = "RudySaladVictimLand";
        public static readonly string RumbleOn = "RumbleOn";
        public static readonly string RumbleOff = "RumbleOff";
        public static readonly string Run = "Run";
        public static readonly string RunLeft = "RunLeft";
        public static readonly string RunningBellyFlop = "RunningBellyFlop";
        public static readonly string RunningBellyFlopFall = "RunningBellyFlopFall";
        public static readonly string RunningBellyFlopLand = "RunningBellyFlopLand";
        public static readonly string RunningClipboardSlap = "RunningClipboardSlap";
        public static readonly string RunningFlailPunch = "RunningFlailPunch";
        public static readonly string RunningFlailPunchLand = "RunningFlailPunchLand";
        public static readonly string RunningFlipKick = "RunningFlipKick";
        public static readonly string RunningHeadbutt = "RunningHeadbutt";
        public static readonly string RunningHighFlipKick = "RunningHighFlipKick";
        public static readonly string RunningHighFlipKickFall = "RunningHighFlipKickFall";
        public static readonly string RunningHighFlipKickLand = "RunningHighFlipKickLand";
        public static readonly string RunningKick = "RunningKick";
        public static readonly string RunningKickFall = "RunningKickFall";
        public static readonly string RunningKickLand = "RunningKickLand";
        public static readonly string RunningKo = "RunningKo";
        public static readonly string RunningLegClothesline = "RunningLegClothesline";
        public static readonly string RunningLegClotheslineFall = "RunningLegClotheslineFall";
        public static readonly string RunningLegClotheslineLand = "RunningLegClotheslineLand";
        public static readonly string RunningPunch = "RunningPunch";
        public static readonly string RunningPunchFall = "RunningPunchFall";
        public static readonly string RunningPunchLand = "RunningPunchLand";
        public static readonly string RunningShoulderTackle = "RunningShoulderTackle";
        public static readonly string RunningSlap = "RunningSlap";
        public static readonly string RunningSlash = "RunningSlash";
        public static readonly string RunningTutorial = "RunningTutorial";
        public static readonly string RunRight = "RunRight";
        public static readonly string RussianKnee = "RussianKnee";
        public static readonly string RussianKneeFall = "RussianKneeFall";
        public static readonly string RussianKneeLand = "RussianKneeLand";
        public static readonly string Ryan = "Ryan";
        public static readonly string RyanAcroCircus = "RyanAcroCircus";
        public static readonly string RyanArrive = "RyanArrive";
        public static readonly string RyanDragonFeet = "RyanDragonFeet";
        public static readonly string RyanStoneHands = "RyanStoneHands";
        public static readonly string RyanUppercut = "RyanUppercut";
        public static readonly string Sad = "Sad";
        public static readonly string SadBatShirt = "SadBatShirt";
        public static readonly string SaladBurrito = "SaladBurrito";
        public static readonly string SalmonRoll = "SalmonRoll";
        public static readonly string Salute = "Salute";
        /// <summary>
        /// Nine keys start with "SatMagic". The letters and words after it are part of each text,
        /// e.g. "SatMagicAppearBottom".
        /// </summary>
        public static readonly string SatMagicAppearA = "SatMagicAppearA";
        public static readonly string SatMagicAppearB = "SatMagicAppearB";
        public static readonly string SatMagicAppearBottom = "SatMagicAppearBottom";
        public static readonly string SatMagicMouse = "SatMagicMouse";
        public static readonly string SatMagicMouseClick = "SatMagicMouseClick";
        public static readonly string SatMagicTargetClick = "SatMagicTargetClick";
        public static readonly string SatMagicSequenceA = "SatMagicSequenceA";
        public static readonly string SatMagicSequenceB = "SatMagicSequenceB";
        public static readonly string SatMagicWindow = "SatMagicWindow";
        public static readonly string Sauna = "Sauna";
        public static readonly string SavedGame = "SavedGame";
        public static readonly string SaveGame = "SaveGame";
        public static readonly string SaveWarning = "SaveWarning";
        public static readonly string Scared = "Scared";
        public static readonly string ScaredGuy = "ScaredGuy";
        public static readonly string ScissorExploder = "ScissorExploder";
        public static readonly string ScissorExploderFall = "ScissorExploderFall";
        public static readonly string ScissorExploderGrab = "ScissorExploderGrab";
        public static readonly string ScissorExploderGrabFall = "ScissorExploderGrabFall";
        public static readonly string ScissorExploderGrabLand = "ScissorExploderGrabLand";
        public static readonly string ScissorExploderLand = "ScissorExploderLand";
        public static readonly string ScissorExploderVictim = "ScissorExploderVictim";
        public static readonly string ScissorExploderVictimFall = "ScissorExploderVictimFall";
        public static readonly string ScissorExploderVictimLand = "ScissorExploderVictimLand";
        public static readonly string ScoopSlam = "ScoopSlam";
        public static readonly string ScoopSlamVictim = "ScoopSlamVictim";
        public static readonly string Scramble = "Scramble";
        public static readonly string SearchingForGames = "SearchingForGames";
        public static readonly string Select = "Select";
        public static readonly string SelectACharacter = "SelectACharacter";
        public static readonly string SelectCard = "SelectCard";
        public static readonly string SelectCharacter = "SelectCharacter";
        public static readonly string SelectCharacters = "SelectCharacters";
        public static readonly string Selected = "Selected";
        public static readonly string SelectLevel = "SelectLevel";
        public static readonly string SelectName = "SelectName";
        public static readonly string Self = "Self";
        /// <summary>
        /// SemiFixed holds "SemiFixed", a separate key from Fixed rather than a variant that code
        /// can derive from it.
        /// </summary>
        public static readonly string SemiFixed = "SemiFixed";
        public static readonly string Sentinel = "Sentinel";
        /// <summary>
        /// The Sentinel keys put "Sentinel" before a move text, e.g. "SentinelJabPunch" next to the
        /// plain "JabPunch". Removing the prefix does not always give a declared key, as the case
        /// of SentinelGrappleKickBack shows.
        /// </summary>
        public static readonly string SentinelJabPunch = "SentinelJabPunch";
        public static readonly string SentinelCrossPunch = "SentinelCrossPunch";
        public static readonly string SentinelUppercut = "SentinelUppercut";
        public static readonly string SentinelRunningUppercut = "SentinelRunningUppercut";
        public static readonly string SentinelRunningBackKick = "SentinelRunningBackKick";
        public static readonly string SentinelBackKick = "SentinelBackKick";
        public static readonly string SentinelJumpKick = "SentinelJumpKick";
        public static readonly string SentinelJumpBackKick = "SentinelJumpBackKick";
        public static readonly string SentinelGrappleKickBack = "SentinelGrappleKickBack";
        public static readonly string SentinelGrappleKnee = "SentinelGrappleKnee";
        public static readonly string SentinelGrappleElbow = "SentinelGrappleElbow";
        public static readonly string SentinelGrapplePopKick = "SentinelGrapplePopKick";
        public static readonly string SentinelTwirlKick = "SentinelTwirlKick";
        public static readonly string SentinelSuperUppercut = "SentinelSuperUppercut";
        public static readonly string SentinelRisingKnee = "SentinelRisingKnee";
        public static readonly string SentinelRisingKneeFall = "SentinelRisingKneeFall";
        public static readonly string SentinelRisingKneeLand = "SentinelRisingKneeLand";
        public static readonly string ServerFriendlyNameInstruction = "ServerFriendlyNameInstruction";
        public static readonly string ServerHostInstruction = "ServerHostInstruction";
        public static readonly string ServerList = "ServerList";
        public static readonly string Seven = "Seven";
        public static readonly string SewerBridge = "SewerBridge";
        public static readonly string SfxVolume = "SfxVolume";
        public static readonly string ShadowRing = "ShadowRing";
        public static readonly string Shake = "Shake";
        public static readonly string Shamble = "Shamble";
        public static readonly string SharkDriverBounce = "SharkDriverBounce";
        public static readonly string SharkDriverEffect = "SharkDriverEffect";
        public static readonly string SharkDriverFall = "SharkDriverFall";
        public static readonly string SharkDriverLand = "SharkDriverLand";
        public static readonly string SharkDriverShark = "SharkDriverShark";
        public static readonly string SharkDriverStart = "SharkDriverStart";
        public static readonly string She = "She";
        public static readonly string SheCaps = "SheCaps";
        public static readonly string Shield = "Shield";
        public static readonly string ShieldBlock = "ShieldBlock";
        public static readonly string ShieldCop = "ShieldCop";
        public static readonly string ShieldFlyAway = "ShieldFlyAway";
        public static readonly string ShieldFreeFall = "ShieldFreeFall";
        public static readonly string ShieldIdle = "ShieldIdle";
        public static readonly string ShieldLand = "ShieldLand";
        public static readonly string ShieldLost = "ShieldLost";
        public static readonly string ShieldShove = "ShieldShove";
        public static readonly string ShieldStalk = "ShieldStalk";
        public static readonly string ShieldWalk = "ShieldWalk";
        public static readonly string ShiningWizard = "ShiningWizard";
        public static readonly string ShiningWizardFall = "ShiningWizardFall";
        public static readonly string ShiningWizardLand = "ShiningWizardLand";
        public static readonly string ShinKick = "ShinKick";
        public static readonly string Shock = "Shock";
        public static readonly string Shocked = "Shocked";
        public static readonly string ShockedEnd = "ShockedEnd";
        public static readonly string Shoes = "Shoes";
        public static readonly string ShootingStar = "ShootingStar";
        /// <summary>
        /// Twenty-six keys start with "Shop". ShopTakeout differs from the plain Takeout key, and
        /// ShopClosedDay and ShopClosedNight differ from Day and Night.
        /// </summary>
        public static readonly string ShopAlreadyLearned = "ShopAlreadyLearned";
        public static readonly string ShopAlreadyOwned = "ShopAlreadyOwned";
        public static readonly string ShopAlreadyOwnedPet = "ShopAlreadyOwnedPet";
        public static readonly string ShopCantLearnLevel = "ShopCantLearnLevel";
        public static readonly string ShopCantLearnSpecial = "ShopCantLearnSpecial";
        public static readonly string ShopClosedDay = "ShopClosedDay";
        public static readonly string ShopClosedNight = "ShopClosedNight";
        public static readonly string ShopConfirm = "ShopConfirm";
        public static readonly string ShopEnd = "ShopEnd";
        public static readonly string ShopGreeting = "ShopGreeting";
        public static readonly string ShopKeeper = "ShopKeeper";
        public static readonly string ShopNotEnoughMoney = "ShopNotEnoughMoney";
        public static readonly string ShopNotEnoughSlots = "ShopNotEnoughSlots";
        public static readonly string ShopNoThanks = "ShopNoThanks";
        public static readonly string ShopPlayerLeft = "ShopPlayerLeft";
        public static readonly string ShopPurchase = "ShopPurchase";
        public static readonly string ShopPurchaseAdopted = "ShopPurchaseAdopted";
        public static readonly string ShopPurchaseDrink = "ShopPurchaseDrink";
        public static readonly string ShopPurchaseEat = "ShopPurchaseEat";
        public static readonly string ShopPurchaseEffect = "ShopPurchaseEffect";
        public static readonly string ShopPurchaseEquip = "ShopPurchaseEquip";
        public static readonly string ShopPurchaseFound = "ShopPurchaseFound";
        public static readonly string ShopPurchaseLearn = "ShopPurchaseLearn";
        public static readonly string ShopStart = "ShopStart";
        public static readonly string ShopTakeout = "ShopTakeout";
        public static readonly string ShopThanks = "ShopThanks";
        public static readonly string ShoulderLift = "ShoulderLift";
        public static readonly string ShoulderLiftVictim = "ShoulderLiftVictim";
        public static readonly string ShoulderThrow = "ShoulderThrow";
        public static readonly string ShoulderThrowVictim = "ShoulderThrowVictim";
        public static readonly string ShoulderThrowVictimFall = "ShoulderThrowVictimFall";
        public static readonly string ShoulderThrowVictimLand = "ShoulderThrowVictimLand";
        public static readonly string ShoveKick = "ShoveKick";
        public static readonly string SideKick = "SideKick";
        public static readonly string SideKickCharged = "SideKickCharged";
        public static readonly string Silent = "Silent";
        public static readonly string Simon = "Simon";
        public static readonly string Single = "Single";
        public static readonly string SingleMatch = "SingleMatch";
        public static readonly string Six = "Six";
        public static readonly string Skin = "Skin";
        public static readonly string SkullStomp = "SkullStomp";
        public static readonly string Skye = "Skye";
        public static readonly string Slap = "Slap";
        public static readonly string Slash = "Slash";
        public static readonly string Sleeping = "Sleeping";
        public static readonly string SleepingGnome = "SleepingGnome";
        public static readonly string Slick = "Slick";
        public static readonly string SlickBackKick = "SlickBackKick";
        public static readonly string SlickEscape = "SlickEscape";
        public static readonly string SlickMysteriousFigure = "SlickMysteriousFigure";
        public static readonly string SlickPrison = "SlickPrison";
        public static readonly string SlickRedux = "SlickRedux";
        public static readonly string SlideKick = "SlideKick";
        public static readonly string Slidewayz = "Slidewayz";
        public static readonly string Sliding = "Sliding";
        public static readonly string Slooshy = "Slooshy";
        public static readonly string Smack = "Smack";
        public static readonly string Small = "Small";
        public static readonly string SmashTackleVictim = "SmashTackleVictim";
        public static readonly string Smile = "Smile";
        public static readonly string SmoothDemo = "SmoothDemo";
        public static readonly string SnakeStraight = "SnakeStraight";
        public static readonly string SnatchWeapon = "SnatchWeapon";
        public static readonly string SneakDodge = "SneakDodge";
        public static readonly string Sneeze = "Sneeze";
        public static readonly string Snowball = "Snowball";
        public static readonly string SnowFlake = "SnowFlake";
        public static readonly string SomersaultKick = "SomersaultKick";
        public static readonly string SonicClap = "SonicClap";
        public static readonly string SoundVolume = "SoundVolume";
        public static readonly string SpartanKick = "SpartanKick";
        public static readonly string SpartanKickVictim = "SpartanKickVictim";
        /// <summary>
        /// SpawnEnemy, SpawnNPC and SpawnRegion start with "Spawn", the same text that DefaultSpawn
        /// holds. SpawnNPC keeps "NPC" in capitals.
        /// </summary>
        public static readonly string SpawnEnemy = "SpawnEnemy";
        public static readonly string SpawnNPC = "SpawnNPC";
        public static readonly string SpawnRegion = "SpawnRegion";
        public static readonly string Special = "Special";
        public static readonly string SpecialAbbr = "SpecialAbbr";
        public static readonly string SpecialPower = "SpecialPower";
        public static readonly string SpecialsDojo = "SpecialsDojo";
        public static readonly string SpecialTutorial = "SpecialTutorial";
        public static readonly string SpecialtySauna = "SpecialtySauna";
        public static readonly string Speckle = "Speckle";
        public static readonly string SpeedoWombat = "SpeedoWombat";
        public static readonly string Spicy = "Spicy";
        public static readonly string SpicyChili = "SpicyChili";
        public static readonly string SpikeyMikey = "SpikeyMikey";
        public static readonly string SpikeyMikeyVictim = "SpikeyMikeyVictim";
        public static readonly string SpinCycle = "SpinCycle";
        public static readonly string SpineMoosher = "SpineMoosher";
        public static readonly string SpineMoosherFail = "SpineMoosherFail";
        public static readonly string SpineMoosherFailFall = "SpineMoosherFailFall";
        public static readonly string SpineMoosherFailLand = "SpineMoosherFailLand";
        public static readonly string SpineMoosherFall = "SpineMoosherFall";
        public static readonly string SpineMoosherLand = "SpineMoosherLand";
        public static readonly string SpineMoosherVictim = "SpineMoosherVictim";
        public static readonly string SpineMoosherVictimFall = "SpineMoosherVictimFall";
        public static readonly string SpineMoosherVictimLand = "SpineMoosherVictimLand";
        public static readonly string SpinKick = "SpinKick";
        /// <summary>
        /// The value is the lowercase word "wait", which shares nothing with the field name
        /// Spinner.
        /// </summary>
        public static readonly string Spinner = "wait";
        public static readonly string SpinningBackFist = "SpinningBackFist";
        public static readonly string SpinningFall = "SpinningFall";
        public static readonly string SpinningKick = "SpinningKick";
        public static readonly string SpinningLariat = "SpinningLariat";
        public static readonly string SpinningThrust = "SpinningThrust";
        public static readonly string SpinnyThing = "SpinnyThing";
        public static readonly string SpinnyThingVictim = "SpinnyThingVictim";
        public static readonly string Spirits = "Spirits";
        public static readonly string Splash = "Splash";
        public static readonly string SplitsPunch = "SplitsPunch";
        public static readonly string SpookyPad = "SpookyPad";
        /// <summary>
        /// The value is "select-shadow", lowercase and hyphenated, with no link to the field name
        /// Spotlight.
        /// </summary>
        public static readonly string Spotlight = "select-shadow";
        public static readonly string SpringKick = "SpringKick";
        public static readonly string Squid = "Squid";
        public static readonly string Stage = "Stage";
        public static readonly string Stamina = "Stamina";
        public static readonly string StaminaAbbr = "StaminaAbbr";
        public static readonly string StaminaTutorial = "StaminaTutorial";
        public static readonly string Stand = "Stand";
        public static readonly string Starring = "Starring";
        public static readonly string Start = "Start";
        public static readonly string StartCropped = "StartCropped";
        public static readonly string Status = "Status";
        public static readonly string Steam = "Steam";
        public static readonly string Steve = "Steve";
        public static readonly string Stomp = "Stomp";
        public static readonly string StoneHands = "StoneHands";
        public static readonly string StoodOn = "StoodOn";
        public static readonly string StorageAirVent = "StorageAirVent";
        public static readonly string Story = "Story";
        public static readonly string Straight = "Straight";
        public static readonly string StrawberryClock = "StrawberryClock";
        public static readonly string Strength = "Strength";
        public static readonly string StrengthAbbr = "StrengthAbbr";
        public static readonly string StrikeoutKick = "StrikeoutKick";
        public static readonly string StrikeoutKickFall = "StrikeoutKickFall";
        public static readonly string StrikeoutKickLand = "StrikeoutKickLand";
        public static readonly string Stun = "Stun";
        public static readonly string Stunned = "Stunned";
        public static readonly string Stunner = "Stunner";
        public static readonly string SuburbBlaster = "SuburbBlaster";
        public static readonly string Subway = "Subway";
        public static readonly string SuitStore = "SuitStore";
        public static readonly string SumoStomp = "SumoStomp";
        public static readonly string SuddenDeath = "SuddenDeath";
        public static readonly string SuperBarf = "SuperBarf";
        public static readonly string SuperBarfVictim = "SuperBarfVictim";
        public static readonly string Suplex = "Suplex";
        public static readonly string SuplexDemo = "SuplexDemo";
        public static readonly string SuplexVictim = "SuplexVictim";
        public static readonly string Surprise = "Surprise";
        public static readonly string SwingWeapon = "SwingWeapon";
        public static readonly string Swung = "Swung";
        public static readonly string Tackle = "Tackle";
        public static readonly string TackleFall = "TackleFall";
        public static readonly string TackleLand = "TackleLand";
        public static readonly string TackleStraight = "TackleStraight";
        /// <summary>
        /// Four of these field names drop the underscore that their text keeps, e.g. TagAlongIvan
        /// holds "TagAlong_Ivan". TagAlongProto holds "TagAlongProto" with no underscore, so no
        /// single rule maps a name to its text across the five.
        /// </summary>
        public static readonly string TagAlongAlexAndRyan = "TagAlong_AlexAndRyan";
        public static readonly string TagAlongIvan = "TagAlong_Ivan";
        public static readonly string TagAlongProto = "TagAlongProto";
        public static readonly string TagAlongRocko = "TagAlong_Rocko";
        public static readonly string TagAlongTex = "TagAlong_Tex";
        public static readonly string Tags = "Tags";
        public static readonly string TakeDamage = "TakeDamage";
        public static readonly string Takeout = "Takeout";
        public static readonly string Talking = "Talking";
        public static readonly string TankTrophy = "TankTrophy";
        public static readonly string TanookiDrop = "TanookiDrop";
        public static readonly string TanookiDropFall = "TanookiDropFall";
        public static readonly string TanookiDropLand = "TanookiDropLand";
        public static readonly string Taunt = "Taunt";
        public static readonly string TauntAttempt = "TauntAttempt";
        public static readonly string TauntFail = "TauntFail";
        public static readonly string Teacher = "Teacher";
        /// <summary>
        /// Team1 to Team4 hold "Team" plus a digit. TeamSelection is separate.
        /// </summary>
        public static readonly string Team1 = "Team1";
        public static readonly string Team2 = "Team2";
        public static readonly string Team3 = "Team3";
        public static readonly string Team4 = "Team4";
        public static readonly string TeamSelection = "TeamSelection";
        public static readonly string TechFrontStrike = "TechFrontStrike";
        public static readonly string Telekinesis = "Telekinesis";
        public static readonly string TelekinesisEnd = "TelekinesisEnd";
        public static readonly string TelekinesisStart = "TelekinesisStart";
        public static readonly string TeleportEnd = "TeleportEnd";
        public static readonly string TeleportStart = "TeleportStart";
        public static readonly string Tex = "Tex";
        public static readonly string TexPunch = "TexPunch";
        public static readonly string TexTutorial = "TexTutorial";
        public static readonly string TheEnd = "TheEnd";
        public static readonly string Three = "Three";
        public static readonly string ThroatCut = "ThroatCut";
        public static readonly string Throw = "Throw";
        public static readonly string ThrowGrenade = "ThrowGrenade";
        public static readonly string Throwing = "Throwing";
        public static readonly string ThrowingAbbr = "ThrowingAbbr";
        public static readonly string Thrown = "Thrown";
        public static readonly string ThrowRelease = "ThrowRelease";
        public static readonly string ThrustKick = "ThrustKick";
        public static readonly string Thug = "Thug";
        public static readonly string ThumbPunch = "ThumbPunch";
        public static readonly string ThunderClap = "ThunderClap";
        public static readonly string Tie = "Tie";
        public static readonly string TiedUp = "TiedUp";
        public static readonly string Time = "Time";
        public static readonly string TimeFlux = "TimeFlux";
        public static readonly string TimeFluxEffect = "TimeFluxEffect";
        public static readonly string Timeline = "Timeline";
        /// <summary>
        /// TimeUnitMinutes is the only TimeUnit key here. Time and TimeFlux share only the "Time"
        /// prefix.
        /// </summary>
        public static readonly string TimeUnitMinutes = "TimeUnitMinutes";
        public static readonly string TimeUppercut = "TimeUppercut";
        public static readonly string TimeUppercutLand = "TimeUppercutLand";
        public static readonly string Tire = "Tire";
        public static readonly string Tired = "Tired";
        public static readonly string Title = "Title";
        public static readonly string ToJoin = "ToJoin";
        public static readonly string Top = "Top";
        public static readonly string TornadoClothesline = "TornadoClothesline";
        public static readonly string TornadoClotheslineFall = "TornadoClotheslineFall";
        public static readonly string TornadoClotheslineLand = "TornadoClotheslineLand";
        public static readonly string TornadoDdt = "TornadoDdt";
        public static readonly string TornadoDdtFall = "TornadoDdtFall";
        public static readonly string TornadoDdtGrab = "TornadoDdtGrab";
        public static readonly string TornadoDdtLand = "TornadoDdtLand";
        public static readonly string TornadoDdtVictim = "TornadoDdtVictim";
        public static readonly string TornadoDdtVictimFall = "TornadoDdtVictimFall";
        public static readonly string TornadoDdtVictimLand = "TornadoDdtVictimLand";
        public static readonly string TornadoDdtVictimLandFall = "TornadoDdtVictimLandFall";
        public static readonly string TornadoDdtVictimLandLand = "TornadoDdtVictimLandLand";
        public static readonly string Torpedo = "Torpedo";
        public static readonly string TorpedoFall = "TorpedoFall";
        public static readonly string TorpedoLand = "TorpedoLand";
        public static readonly string Torso = "Torso";
        public static readonly string Tossup = "Tossup";
        public static readonly string TossupVictim = "TossupVictim";
        public static readonly string TossupVictimFall = "TossupVictimFall";
        public static readonly string TossupVictimLand = "TossupVictimLand";
        public static readonly string TowelWhip = "TowelWhip";
        public static readonly string TowelWhipVictim = "TowelWhipVictim";
        public static readonly string TrainingArena = "TrainingArena";
        public static readonly string TransformEnd = "TransformEnd";
        public static readonly string TransformStart = "TransformStart";
        public static readonly string Trap = "Trap";
        public static readonly string TrapHint = "TrapHint";
        public static readonly string TrapOuter = "TrapOuter";
        public static readonly string Trapped = "Trapped";
        public static readonly string TrashThrow = "TrashThrow";
        public static readonly string TrashThrowVictim = "TrashThrowVictim";
        public static readonly string TrashThrowVictimFall = "TrashThrowVictimFall";
        public static readonly string TrashThrowVictimLand = "TrashThrowVictimLand";
        public static readonly string TricepSlash = "TricepSlash";
        public static readonly string TrickKick = "TrickKick";
        public static readonly string TriedToLeaveSewers = "TriedToLeaveSewers";
        public static readonly string TriggerRegion = "TriggerRegion";
        public static readonly string Tripped = "Tripped";
        public static readonly string TrippedFall = "TrippedFall";
        public static readonly string TrippedLand = "TrippedLand";
        public static readonly string TummyDummy = "TummyDummy";
        public static readonly string Turf = "Turf";
        public static readonly string Tutorial = "Tutorial";
        public static readonly string Twins = "Twins";
        public static readonly string TwinsTutorial = "TwinsTutorial";
        public static readonly string TwirlyNoodle = "TwirlyNoodle";
        public static readonly string TwirlyNoodleFall = "TwirlyNoodleFall";
        public static readonly string TwirlyNoodleLand = "TwirlyNoodleLand";
        public static readonly string TwirlyNoodleLandFall = "TwirlyNoodleLandFall";
        public static readonly string TwirlyNoodleLandLand = "TwirlyNoodleLandLand";
        public static readonly string TwirlyNoodleVictim = "TwirlyNoodleVictim";
        public static readonly string TwirlyNoodleVictimFall = "TwirlyNoodleVictimFall";
        public static readonly string TwirlyNoodleVictimLand = "TwirlyNoodleVictimLand";
        public static readonly string Twist = "Twist";
        public static readonly string TwistFall = "TwistFall";
        public static readonly string Two = "Two";
        public static readonly string Type = "Type";
        /// <summary>
        /// The three TypingSpeed keys end with Fast, Medium or Slow, e.g. "TypingSpeedMedium",
        /// which is separate from the plain Medium key.
        /// </summary>
        public static readonly string TypingSpeedFast = "TypingSpeedFast";
        public static readonly string TypingSpeedMedium = "TypingSpeedMedium";
        public static readonly string TypingSpeedSlow = "TypingSpeedSlow";
        public static readonly string UltimateFury = "UltimateFury";
        public static readonly string UndergroundBaseBomb = "UndergroundBaseBomb";
        public static readonly string UndergroundBaseElevatorEntrance = "UndergroundBaseElevatorEntrance";
        public static readonly string UndergroundBaseEntrance = "UndergroundBaseEntrance";
        public static readonly string UndergroundBaseTutorialTitle = "UndergroundBaseTutorialTitle";
        public static readonly string UnknownPlayer = "UnknownPlayer";
        public static readonly string UnlockDifficulty = "UnlockDifficulty";
        public static readonly string UnlockMike = "UnlockMike";
        public static readonly string UnlockRudy = "UnlockRudy";
        public static readonly string Up = "Up";
        public static readonly string Uppercase = "Uppercase";
        public static readonly string Uppercut = "Uppercut";
        public static readonly string Uppercutted = "Uppercutted";
        public static readonly string UpPunch = "UpPunch";
        public static readonly string Use = "Use";
        public static readonly string UserButton1 = "UserButton1";
        public static readonly string VampireWhipper = "VampireWhipper";
        public static readonly string Vanquished = "Vanquished";
        public static readonly string Vertical = "Vertical";
        public static readonly string Victory = "Victory";
        public static readonly string ViperAir = "ViperAir";
        public static readonly string ViperBite = "ViperBite";
        public static readonly string ViperFang = "ViperFang";
        public static readonly string ViperSunset = "ViperSunset";
        public static readonly string Vixen = "Vixen";
        /// <summary>
        /// Volume1 to Volume5 hold "Volume" plus one digit.
        /// </summary>
        public static readonly string Volume1 = "Volume1";
        public static readonly string Volume2 = "Volume2";
        public static readonly string Volume3 = "Volume3";
        public static readonly string Volume4 = "Volume4";
        public static readonly string Volume5 = "Volume5";
        public static readonly string Vomit = "Vomit";
        public static readonly string VortexRune = "VortexRune";
        /// <summary>
        /// Like the other On/Off settings, Vsync has two independent keys, "VsyncOff" and
        /// "VsyncOn".
        /// </summary>
        public static readonly string VsyncOff = "VsyncOff";
        public static readonly string VsyncOn = "VsyncOn";
        public static readonly string WaitingForPlayers = "WaitingForPlayers";
        public static readonly string WaitingIndicator = "WaitingIndicator";
        public static readonly string WakeUp = "WakeUp";
        public static readonly string Walk = "Walk";
        public static readonly string WallHitBack = "WallHitBack";
        public static readonly string WallHitBackFall = "WallHitBackFall";
        public static readonly string WallHitBackLand = "WallHitBackLand";
        public static readonly string WallHitFace = "WallHitFace";
        public static readonly string WallHitFaceFall = "WallHitFaceFall";
        public static readonly string WallHitFaceLand = "WallHitFaceLand";
        public static readonly string WallRebound = "WallRebound";
        public static readonly string WannaSauna = "WannaSauna";
        public static readonly string Wanted = "Wanted";
        /// <summary>
        /// Seven keys put the offence after "WantedFor", e.g. "WantedForRobbery". Wanted holds the
        /// bare word.
        /// </summary>
        public static readonly string WantedForHarassment = "WantedForHarassment";
        public static readonly string WantedForKidnapping = "WantedForKidnapping";
        public static readonly string WantedForMugging = "WantedForMugging";
        public static readonly string WantedForVandalism = "WantedForVandalism";
        public static readonly string WantedForRobbery = "WantedForRobbery";
        public static readonly string WantedForResistingArrest = "WantedForResistingArrest";
        public static readonly string WantedForTrespassing = "WantedForTrespassing";
        /// <summary>
        /// ReportsOfAt is declared among the Wanted keys but does not start with "Wanted"; its text
        /// is "ReportsOfAt".
        /// </summary>
        public static readonly string ReportsOfAt = "ReportsOfAt";
        public static readonly string WantedTutorial = "WantedTutorial";
        public static readonly string WantedTutorialTitle = "WantedTutorialTitle";
        public static readonly string Warlock = "Warlock";
        public static readonly string Warning = "Warning";
        public static readonly string WarpZone = "WarpZone";
        public static readonly string WeakKick = "WeakKick";
        public static readonly string Weapon = "Weapon";
        public static readonly string WeaponAbbr = "WeaponAbbr";
        public static readonly string Weapons = "Weapons";
        public static readonly string WeaponSpawn = "WeaponSpawn";
        public static readonly string WeaponTornado = "WeaponTornado";
        public static readonly string WeaponTutorial = "WeaponTutorial";
        public static readonly string WeeMart = "WeeMart";
        public static readonly string Wes = "Wes";
        public static readonly string Whip = "Whip";
        public static readonly string WhiplashFlipX = "WhiplashFlipX";
        public static readonly string WhiplashVictim = "WhiplashVictim";
        public static readonly string William = "William";
        public static readonly string Willpower = "Willpower";
        public static readonly string WillpowerAbbr = "WillpowerAbbr";
        public static readonly string WillpowerTutorial = "WillpowerTutorial";
        public static readonly string Win = "Win";
        public static readonly string Winded = "Winded";
        public static readonly string Windmill = "Windmill";
        public static readonly string WindmillFall = "WindmillFall";
        public static readonly string WindmillLand = "WindmillLand";
        public static readonly string Windowed = "Windowed";
        public static readonly string WindowShopping = "WindowShopping";
        public static readonly string WinNextLevel = "WinNextLevel";
        public static readonly string WinNextLevelSpawn = "WinNextLevelSpawn";
        public static readonly string Wins = "Wins";
        public static readonly string Won = "Won";
        public static readonly string WondrousLady = "WondrousLady";
        public static readonly string WorldMap = "WorldMap";
        public static readonly string WorldMapTitle = "WorldMapTitle";
        public static readonly string WoundedKnee = "WoundedKnee";
        public static readonly string WoundedKneeFall = "WoundedKneeFall";
        public static readonly string WoundedKneeLand = "WoundedKneeLand";
        public static readonly string Wrath = "Wrath";
        public static readonly string WreckingBallFail = "WreckingBallFail";
        public static readonly string WreckingBallFailFall = "WreckingBallFailFall";
        public static readonly string WreckingBallFailLand = "WreckingBallFailLand";
        public static readonly string WreckingBallGrab = "WreckingBallGrab";
        public static readonly string WreckingBallGrabVictim = "WreckingBallGrabVictim";
        public static readonly string WreckingBallRoll = "WreckingBallRoll";
        public static readonly string WreckingBallRollVictim = "WreckingBallRollVictim";
        public static readonly string WrestlingDojo = "WrestlingDojo";
        public static readonly string WrongTeleporter = "WrongTeleporter";
        public static readonly string XenoAcidToss = "XenoAcidToss";
        public static readonly string XP = "XP";
        public static readonly string XpTutorial = "XpTutorial";
        public static readonly string YakuzaJacuzza = "YakuzaJacuzza";
        /// <summary>
        /// The number is part of the text, e.g. "Yearbook25". The declarations run 100, 25, 50, 75,
        /// which matches the text order, not numeric order.
        /// </summary>
        public static readonly string Yearbook100 = "Yearbook100";
        public static readonly string Yearbook25 = "Yearbook25";
        public static readonly string Yearbook50 = "Yearbook50";
        public static readonly string Yearbook75 = "Yearbook75";
        public static readonly string YearbookClosing = "YearbookClosing";
        public static readonly string YearbookClosingBackground = "YearbookClosingBackground";
        public static readonly string YearbookClosingBackground2 = "YearbookClosingBackground2";
        public static readonly string YearbookOpening = "YearbookOpening";
        public static readonly string YearbookSelect = "YearbookSelect";
        public static readonly string Yelling = "Yelling";
        public static readonly string YellingUp = "YellingUp";
        public static readonly string YellowPing = "YellowPing";
        public static readonly string Yes = "Yes";
        /// <summary>
        /// YesDown and YesUp append a direction to "Yes". OrderDown and OrderUp use the same
        /// Down/Up endings on "Order".
        /// </summary>
        public static readonly string YesDown = "YesDown";
        public static readonly string YesUp = "YesUp";
        /// <summary>
        /// The underscore sits in the value, "_Internal", but not in the field name, the reverse of
        /// _1P to _4P. Under ordinal comparison the underscore makes this text differ from
        /// "Internal".
        /// </summary>
        public static readonly string Internal = "_Internal";
        public static readonly string Zombie = "Zombie";
        /// <summary>
        /// X1 to X5 hold "X" followed by one digit, five keys.
        /// </summary>
        public static readonly string X1 = "X1";
        public static readonly string X2 = "X2";
        public static readonly string X3 = "X3";
        public static readonly string X4 = "X4";
        public static readonly string X5 = "X5";
        /// <summary>
        /// H1 to H6 hold "H" followed by one digit, six keys, each distinct from the single-letter
        /// H key.
        /// </summary>
        public static readonly string H1 = "H1";
        public static readonly string H2 = "H2";
        public static readonly string H3 = "H3";
        public static readonly string H4 = "H4";
        public static readonly string H5 = "H5";
        public static readonly string H6 = "H6";
        /// <summary>
        /// R1 to R4 hold "R" followed by one digit, four keys.
        /// </summary>
        public static readonly string R1 = "R1";
        public static readonly string R2 = "R2";
        public static readonly string R3 = "R3";
        public static readonly string R4 = "R4";

        /// <summary>
        /// These thirty three-letter keys come from ten two-letter prefixes, each ending in W, C
        /// and E in that order, and each value spells its field name in capitals.
        /// </summary>
        public static readonly string OHW = "OHW";
        public static readonly string OHC = "OHC";
        public static readonly string OHE = "OHE";
        public static readonly string MEW = "MEW";
        public static readonly string MEC = "MEC";
        public static readonly string MEE = "MEE";
        public static readonly string ROW = "ROW";
        public static readonly string ROC = "ROC";
        public static readonly string ROE = "ROE";
        public static readonly string LTW = "LTW";
        public static readonly string LTC = "LTC";
        public static readonly string LTE = "LTE";
        public static readonly string FOW = "FOW";
        public static readonly string FOC = "FOC";
        public static readonly string FOE = "FOE";
        public static readonly string RCW = "RCW";
        public static readonly string RCC = "RCC";
        public static readonly string RCE = "RCE";
        public static readonly string STW = "STW";
        public static readonly string STC = "STC";
        public static readonly string STE = "STE";
        public static readonly string FIW = "FIW";
        public static readonly string FIC = "FIC";
        public static readonly string FIE = "FIE";
        public static readonly string OAW = "OAW";
        public static readonly string OAC = "OAC";
        public static readonly string OAE = "OAE";
        public static readonly string ORW = "ORW";
        public static readonly string ORC = "ORC";
        public static readonly string ORE = "ORE";
        /// <summary>
        /// MEH shares the ME prefix with MEW, MEC and MEE but ends in H, outside that W, C, E set.
        /// </summary>
        public static readonly string MEH = "MEH";

        // Honours Trophy Names
        public static readonly string BareKnuckle = "BareKnuckle";
        /// <summary>
        /// The trophy keys are Pascal-case words joined with no spaces, e.g.
        /// "FullMetalSchoolJacket". KunioKun holds "KunioKun" and is separate from the Kunio key.
        /// </summary>
        public static readonly string FullMetalSchoolJacket = "FullMetalSchoolJacket";
        public static readonly string NinthInning = "NinthInning";
        public static readonly string AllAlone = "AllAlone";
        public static readonly string TryToSnatchIt = "TryToSnatchIt";
        public static readonly string MoneyBags = "MoneyBags";
        public static readonly string AllInTheReflexes = "AllInTheReflexes";
        public static readonly string HiddenTalent = "HiddenTalent";
        public static readonly string BuyEverything = "BuyEverything";
        public static readonly string BringEmOn = "BringEmOn";
        public static readonly string BookClub = "BookClub";
        public static readonly string Cliffhanger = "Cliffhanger";
        public static readonly string DontGetInvolved = "DontGetInvolved";
        public static readonly string LionTamer = "LionTamer";
        public static readonly string FullyLoaded = "FullyLoaded";
        public static readonly string YouBastards = "YouBastards";
        public static readonly string BigBoss = "BigBoss";
        public static readonly string Kryptonite = "Kryptonite";
        public static readonly string DoubleAgent = "DoubleAgent";
        public static readonly string TheGoodOldDays = "TheGoodOldDays";
        public static readonly string KunioKun = "KunioKun";
        public static readonly string EqualOpportunityDestroyer = "EqualOpportunityDestroyer";
        public static readonly string Wingman = "Wingman";
        public static readonly string Programmer = "Programmer";
        public static readonly string CollegeLife = "CollegeLife";
        public static readonly string HereForTheFun = "HereForTheFun";
        public static readonly string Protogoneist = "Protogoneist";
        public static readonly string ShowMeTheMoney = "ShowMeTheMoney";
        public static readonly string Toddler = "Toddler";
        public static readonly string RibbonFinder = "RibbonFinder";
        public static readonly string ModernDayTrophyHunter = "ModernDayTrophyHunter";
        public static readonly string Hamlet = "Hamlet";
        public static readonly string ChunkyMonkey = "ChunkyMonkey";
        public static readonly string Paparazzi = "Paparazzi";
        public static readonly string PunchEmAllJoe = "PunchEmAllJoe";
        public static readonly string Completionist = "Completionist";
        public static readonly string LetItSnow = "LetItSnow";
        public static readonly string BummerCity = "BummerCity";
        public static readonly string Pitfall = "Pitfall";
        public static readonly string DejaVu = "DejaVu";
        public static readonly string Octoboss = "Octoboss";
        public static readonly string DishonorablyDischarged = "DishonorablyDischarged";
        public static readonly string AvianRevenge = "AvianRevenge";
        public static readonly string HesOnFire = "HesOnFire";
        public static readonly string FromDowntown = "FromDowntown";
        public static readonly string FocusedWarrior = "FocusedWarrior";
        public static readonly string OldTimer = "OldTimer";
        public static readonly string HeyBigSpender = "HeyBigSpender";

        // Move List Tabs
        public static readonly string Favorites = "Favorites";
        /// <summary>
        /// The tab keys are separate from similar texts declared earlier, so no tab value equals a
        /// move or state key.
        /// </summary>
        public static readonly string General = "General";
        /// <summary>
        /// "InTheAir" differs from the InAir key, which holds "InAir".
        /// </summary>
        public static readonly string InTheAir = "InTheAir";
        /// <summary>
        /// "OnTheGround" differs from the OnGround key, which holds "OnGround".
        /// </summary>
        public static readonly string OnTheGround = "OnTheGround";
        /// <summary>
        /// Specials holds plural "Specials", so it never equals the Special key ("Special"), though
        /// it starts with that text.
        /// </summary>
        public static readonly string Specials = "Specials";
        public static readonly string Grapples = "Grapples";
        public static readonly string ComboList = "ComboList";
    }
}
