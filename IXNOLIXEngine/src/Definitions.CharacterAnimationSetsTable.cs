/*
 * Holds fixed lookup data and defaults for Definitions: placeholder strings, default shop, audio
 * and AI objects, an honours table, district and station symbols, and shared tag sets.
 * SetupCharacterAnimationSetsTable fills characterAnimationSets by appending the class's animation
 * set fields one at a time. The list stays empty until that method runs, and its order is the
 * order of those calls. Instance fields get their values when a Definitions object is constructed,
 * before any constructor body runs. Static fields are set once for the type and are shared by
 * every instance.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Common;
using Common.Collections;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using Serialization;

namespace IXNOLIX.Engine;

public partial class Definitions
{
	/// <summary>
	/// GrabSymbols must be static, because an instance field initializer cannot call instance
	/// members, so each Definitions object gets its array at construction without touching other
	/// fields.
	/// </summary>
	private string[] copyOfSymbols = GrabSymbols();

	/// <summary>
	/// The two markers mirror each other, with the space on the inner side of each, and are plain
	/// fields that can be reassigned, unlike the readonly strings below.
	/// </summary>
	public string levelTextLeft = "* ";

	public string levelTextRight = " *";

	public List<MoveListIndex> movesListIndices = new();

	public List<MoveInfo> movesList = new();

    /// <summary>
    /// A ready-made item whose only preset member is its tag, Symbols.RoboPart; every other member
    /// keeps the InventoryItem default.
    /// </summary>
    public InventoryItem shopPartItem = new()
    {
        itemTag = Symbols.RoboPart
    };
    /// <summary>
    /// All ten slots start null; readonly fixes only the array reference, so the elements can still
    /// be filled or replaced later.
    /// </summary>
    public readonly AnimationFrame[] damageNumbers = new AnimationFrame[10];
    
    public readonly string unknownName = "???";

    /// <summary>
    /// One shared Cue instance marked by its friendly name, rather than a new cue for each lookup
    /// that fails.
    /// </summary>
    public Engine.Audio.Cue missingCue = new()
    {
        friendlyName = "[missing cue]"
    };

    /// <summary>
    /// readonly stops the list from being replaced, not from being changed, so
    /// SetupCharacterAnimationSetsTable can still append to it.
    /// </summary>
    public readonly List<AnimationSet> characterAnimationSets = new();
    /// <summary>
    /// Made only of space characters.
    /// </summary>
    public readonly string OnlyTurfLine = "                    ";

    /// <summary>
    /// Three readonly strings in one declaration; they are ordinary instance fields, not constants,
    /// so each Definitions object carries its own reference.
    /// </summary>
    public readonly string CurrentScenarioKey = "none", NoGangsPropertyValue = "None", ClonesPropertyValue = "Clone";
    /// <summary>
    /// Angle-bracketed placeholder texts for a gang, move or level name that cannot be resolved.
    /// </summary>
    public readonly string MissingGangName = "<GANG!>", MissingMove = "<MOVE!>", MissingLevelName = "<LEVEL!>";
    /// <summary>
    /// Kept as a char array so it can be passed straight to string.Split; a single comma is the
    /// only separator.
    /// </summary>
    public readonly char[] PropertyValueSeparator = new char[] { ',' };

    /// <summary>
    /// Appends without clearing first, so a second call adds every entry again and doubles the
    /// list. Any code that reads entries by position depends on the exact order of these calls, so
    /// a new set added mid-list shifts the index of every entry after it.
    /// </summary>
    public void SetupCharacterAnimationSetsTable()
    {
        // Most groups list a base set, its colour variants, then a Clone variant last; groups such
        // as dummy, the og sets, agents, backers, cops and the single characters do not follow
        // that pattern.
        characterAnimationSets.Add(alex);
        characterAnimationSets.Add(alexBlue);
        characterAnimationSets.Add(alexGreen);
        characterAnimationSets.Add(alexKhaki);
        characterAnimationSets.Add(alexClone);

        characterAnimationSets.Add(glen);
        characterAnimationSets.Add(glenRed);
        characterAnimationSets.Add(glenGreen);
        characterAnimationSets.Add(glenBlack);
        characterAnimationSets.Add(glenClone);

        characterAnimationSets.Add(paul);
        characterAnimationSets.Add(paulPink);
        characterAnimationSets.Add(paulRed);
        characterAnimationSets.Add(paulGreen);
        characterAnimationSets.Add(paulClone);

        characterAnimationSets.Add(ryan);
        characterAnimationSets.Add(ryanRed);
        characterAnimationSets.Add(ryanGreen);
        characterAnimationSets.Add(ryanPurple);
        characterAnimationSets.Add(ryanClone);

        characterAnimationSets.Add(luchaBlue);
        characterAnimationSets.Add(luchaRed);
        characterAnimationSets.Add(luchaGreen);
        characterAnimationSets.Add(luchaHefegrande);
        characterAnimationSets.Add(luchaElDebil);
        characterAnimationSets.Add(luchaClone);

        characterAnimationSets.Add(roidRick);
        characterAnimationSets.Add(roidTyrese);
        characterAnimationSets.Add(roidYoshi);
        characterAnimationSets.Add(roidBanner);
        characterAnimationSets.Add(roidButch);
        characterAnimationSets.Add(roidRodd);
        characterAnimationSets.Add(roidClone);
        
        characterAnimationSets.Add(bomberDallas);
        characterAnimationSets.Add(bomberDarrel);
        characterAnimationSets.Add(bomberJohnny);
        characterAnimationSets.Add(bomberPike);
        characterAnimationSets.Add(bomberClyde);
        characterAnimationSets.Add(bomberShamus);
        characterAnimationSets.Add(bomberClone);
        
        characterAnimationSets.Add(nerdDex);
        characterAnimationSets.Add(nerdKumail);
        characterAnimationSets.Add(nerdTimmy);
        characterAnimationSets.Add(nerdLewis);
        characterAnimationSets.Add(nerdLester);
        characterAnimationSets.Add(nerdErnie);
        characterAnimationSets.Add(nerdClone);

        // A lone entry between the nerd and bruno groups; moving it changes the positions of every
        // later set.
        characterAnimationSets.Add(dummy);

        characterAnimationSets.Add(bruno);
        characterAnimationSets.Add(brunoRed);
        characterAnimationSets.Add(brunoGreen);
        characterAnimationSets.Add(brunoBlue);
        characterAnimationSets.Add(brunoPink);
        characterAnimationSets.Add(brunoClone);

        characterAnimationSets.Add(chris);
        characterAnimationSets.Add(chrisRed);
        characterAnimationSets.Add(chrisBrown);
        characterAnimationSets.Add(chrisPurple);
        characterAnimationSets.Add(chrisClone);

        characterAnimationSets.Add(mike);
        characterAnimationSets.Add(mikeBlue);
        characterAnimationSets.Add(mikeGreen);
        characterAnimationSets.Add(mikeGrey);
        characterAnimationSets.Add(mikeClone);

        characterAnimationSets.Add(mikeFat);
        characterAnimationSets.Add(mikeFatBlue);
        characterAnimationSets.Add(mikeFatGreen);
        characterAnimationSets.Add(mikeFatGrey);
        characterAnimationSets.Add(mikeFatClone);

        characterAnimationSets.Add(provie);
        characterAnimationSets.Add(provieGreen);
        characterAnimationSets.Add(proviePink);
        characterAnimationSets.Add(proviePurple);
        characterAnimationSets.Add(provieClone);

        characterAnimationSets.Add(rudy);
        characterAnimationSets.Add(rudyYellow);
        characterAnimationSets.Add(rudyBlue);
        characterAnimationSets.Add(rudyGreen);
        characterAnimationSets.Add(rudyClone);

        characterAnimationSets.Add(wes);
        characterAnimationSets.Add(wesWhite);
        characterAnimationSets.Add(wesPurple);
        characterAnimationSets.Add(wesGreen);
        characterAnimationSets.Add(wesClone);

        // This group and the agent and backer groups below have no Clone entry.
        characterAnimationSets.Add(ogAlex);
        characterAnimationSets.Add(ogKunio);
        characterAnimationSets.Add(ogRyan);
        characterAnimationSets.Add(ogRiki);

        characterAnimationSets.Add(richKidChaz);
        characterAnimationSets.Add(richKidDirk);
        characterAnimationSets.Add(richKidBrad);
        characterAnimationSets.Add(richKidPierce);
        characterAnimationSets.Add(richKidDylan);
        characterAnimationSets.Add(richKidCarter);
        characterAnimationSets.Add(richKidClone);

        characterAnimationSets.Add(agentOne);
        characterAnimationSets.Add(agentTwo);
        characterAnimationSets.Add(agentThree);

        characterAnimationSets.Add(backerDanny);
        characterAnimationSets.Add(backerKevin);
        characterAnimationSets.Add(backerLawrence);
        characterAnimationSets.Add(backerDallaria);
        characterAnimationSets.Add(backerMel);
        characterAnimationSets.Add(backerJohn);
        characterAnimationSets.Add(backerDerrick);

        characterAnimationSets.Add(warlockDemitri);
        characterAnimationSets.Add(warlockAtticus);
        characterAnimationSets.Add(warlockSage);
        characterAnimationSets.Add(warlockDamien);
        characterAnimationSets.Add(warlockVirgil);
        characterAnimationSets.Add(warlockClone);

        characterAnimationSets.Add(vixenRowdy);
        characterAnimationSets.Add(vixenFlo);
        characterAnimationSets.Add(vixenHarley);
        characterAnimationSets.Add(vixenJet);
        characterAnimationSets.Add(vixenKarma);
        characterAnimationSets.Add(vixenTrixie);
        characterAnimationSets.Add(vixenClone);

        // The cops are ordered by variant first and then fist, baton and gas within each, for nine
        // entries.
        characterAnimationSets.Add(fistCopWhite);
        characterAnimationSets.Add(batonCopWhite);
        characterAnimationSets.Add(gasCopWhite);
        characterAnimationSets.Add(fistCopBlack);
        characterAnimationSets.Add(batonCopBlack);
        characterAnimationSets.Add(gasCopBlack);
        characterAnimationSets.Add(fistCopAsian);
        characterAnimationSets.Add(batonCopAsian);
        characterAnimationSets.Add(gasCopAsian);

        characterAnimationSets.Add(abobo);
        characterAnimationSets.Add(abogreen);
        characterAnimationSets.Add(abobro);
        characterAnimationSets.Add(aboclone);

        characterAnimationSets.Add(thugGreen);
        characterAnimationSets.Add(thugBrown);
        characterAnimationSets.Add(thugClone);

        characterAnimationSets.Add(ether);
        characterAnimationSets.Add(adam);
        characterAnimationSets.Add(alexis);
        characterAnimationSets.Add(calvin);
        characterAnimationSets.Add(coach);
        characterAnimationSets.Add(me);
        characterAnimationSets.Add(slick);
        characterAnimationSets.Add(doctorD);
        characterAnimationSets.Add(otis);
        characterAnimationSets.Add(proto);
        characterAnimationSets.Add(pinkBee);
        characterAnimationSets.Add(purpleBee);
        characterAnimationSets.Add(ivan);
        characterAnimationSets.Add(tex);
        characterAnimationSets.Add(twin);
        characterAnimationSets.Add(simon);

        // The squid, plague and cowboy groups reuse the same five names in the same order, so a
        // set's position within its group lines up across the three groups.
        characterAnimationSets.Add(squidAkbar);
        characterAnimationSets.Add(squidMorty);
        characterAnimationSets.Add(squidShades);
        characterAnimationSets.Add(squidConan);
        characterAnimationSets.Add(squidJay);
        characterAnimationSets.Add(plagueAkbar);
        characterAnimationSets.Add(plagueMorty);
        characterAnimationSets.Add(plagueShades);
        characterAnimationSets.Add(plagueConan);
        characterAnimationSets.Add(plagueJay);
        characterAnimationSets.Add(cowboyAkbar);
        characterAnimationSets.Add(cowboyMorty);
        characterAnimationSets.Add(cowboyShades);
        characterAnimationSets.Add(cowboyConan);
        characterAnimationSets.Add(cowboyJay);

        characterAnimationSets.Add(zombie);

        characterAnimationSets.Add(sentinelRed);
        characterAnimationSets.Add(sentinelBlue);
        characterAnimationSets.Add(sentinelYellow);
        characterAnimationSets.Add(sentinelGreen);
    }

    /// <summary>
    /// There are 48 rows, each a pair: an Honours category symbol, then a specific honour symbol.
    /// The category repeats across rows (HonoursGold appears several times), while the second
    /// symbol differs on every row. Elements are typed as object, so readers must cast them back.
    /// The field is private, so only Definitions code reads it, and readonly does not stop rows
    /// being changed.
    /// </summary>
    private static readonly object[][] honors =
    {
	    new object[] { Symbols.HonoursGold, Symbols.BareKnuckle },
	    new object[] { Symbols.HonoursGold, Symbols.FullMetalSchoolJacket },
	    new object[] { Symbols.HonoursAgility, Symbols.NinthInning },
	    new object[] { Symbols.HonoursSad, Symbols.AllAlone },
	    new object[] { Symbols.HonoursAgility, Symbols.TryToSnatchIt },
	    new object[] { Symbols.HonoursMoney, Symbols.MoneyBags },
	    new object[] { Symbols.HonoursWeapon, Symbols.AllInTheReflexes },
	    new object[] { Symbols.HonoursHeight, Symbols.HiddenTalent },
	    new object[] { Symbols.HonoursGold, Symbols.BuyEverything },
	    new object[] { Symbols.HonoursGold, Symbols.BringEmOn },
	    new object[] { Symbols.HonoursRare, Symbols.BookClub },
	    new object[] { Symbols.HonoursConstruction, Symbols.Cliffhanger },
	    new object[] { Symbols.HonoursLove, Symbols.DontGetInvolved },
	    new object[] { Symbols.HonoursMean, Symbols.LionTamer },
	    new object[] { Symbols.HonoursGold, Symbols.FullyLoaded },
	    new object[] { Symbols.HonoursSpawns, Symbols.YouBastards },
	    new object[] { Symbols.HonoursRare, Symbols.BigBoss },
	    new object[] { Symbols.HonoursScience, Symbols.Kryptonite },
	    new object[] { Symbols.HonoursFist, Symbols.DoubleAgent },
	    new object[] { Symbols.HonoursMean, Symbols.TheGoodOldDays },
	    new object[] { Symbols.HonoursGold, Symbols.KunioKun },
	    new object[] { Symbols.HonoursBricks, Symbols.EqualOpportunityDestroyer },
	    new object[] { Symbols.HonoursLove, Symbols.Wingman },
	    new object[] { Symbols.HonoursFood, Symbols.Programmer },
	    new object[] { Symbols.HonoursMoney, Symbols.CollegeLife },
	    new object[] { Symbols.HonoursCaution, Symbols.HereForTheFun },
	    new object[] { Symbols.HonoursFist, Symbols.Protogoneist },
	    new object[] { Symbols.HonoursMoney, Symbols.ShowMeTheMoney },
	    new object[] { Symbols.HonoursConstruction, Symbols.Toddler },
	    new object[] { Symbols.HonoursBlue, Symbols.RibbonFinder },
	    new object[] { Symbols.HonoursBlue, Symbols.ModernDayTrophyHunter },
	    new object[] { Symbols.HonoursScience, Symbols.Hamlet },
	    new object[] { Symbols.HonoursGrey, Symbols.ChunkyMonkey },
	    new object[] { Symbols.HonoursGold, Symbols.Paparazzi },
	    new object[] { Symbols.HonoursWeapon, Symbols.PunchEmAllJoe },
	    new object[] { Symbols.HonoursRare, Symbols.Completionist },
	    new object[] { Symbols.HonoursWeapon, Symbols.LetItSnow },
	    new object[] { Symbols.HonoursPurple, Symbols.BummerCity },
	    new object[] { Symbols.HonoursDeath, Symbols.Pitfall },
	    new object[] { Symbols.HonoursDeath, Symbols.DejaVu },
	    new object[] { Symbols.HonoursOctopus, Symbols.Octoboss },
	    new object[] { Symbols.HonoursCamo, Symbols.DishonorablyDischarged },
	    new object[] { Symbols.HonoursGrey, Symbols.AvianRevenge },
	    new object[] { Symbols.HonoursSports, Symbols.HesOnFire },
	    new object[] { Symbols.HonoursSports, Symbols.FromDowntown },
	    new object[] { Symbols.HonoursFist, Symbols.FocusedWarrior },
	    new object[] { Symbols.HonoursMoney, Symbols.OldTimer },
	    new object[] { Symbols.HonoursMoney, Symbols.HeyBigSpender }
    };

    /// <summary>
    /// Takes the values of the static members on AI.Personality and AI.PersonalityCollection when a
    /// Definitions object is constructed.
    /// </summary>
    public AI.Personality _defaultPersonality = AI.Personality.DefaultPersonality;
    public AI.PersonalityCollection _emptyPersonalityCollection = AI.PersonalityCollection.Empty;

    /// <summary>
    /// Static readonly strings, fixed once for the type. The ten district fields map to
    /// Symbols.District* values, and the four station fields map to Symbols.R1 through R4, in the
    /// order Sticksville, Rollingwood, Merville, Oak Hill.
    /// </summary>
    public static readonly string FlatironsDistrictSymbol = Symbols.DistrictFlatirons,
	    ForestDistrictSymbol = Symbols.DistrictForest,
	    LittleTokyoDistrictSymbol = Symbols.DistrictLittleTokyo,
	    MervilleDistrictSymbol = Symbols.DistrictMerville,
	    OakHillDistrictSymbol = Symbols.DistrictOakHill,
	    OceanHeightsDistrictSymbol = Symbols.DistrictOceanHeights,
	    OldRCHSDistrictSymbol = Symbols.DistrictOldRCHS,
	    RCHSDistrictSymbol = Symbols.DistrictRCHS,
	    RollingwoodDistrictSymbol = Symbols.DistrictRollingwood,
	    SticksvilleDistrictSymbol = Symbols.DistrictSticksville,
	    SticksvilleStationSymbol = Symbols.R1,
	    RollingwoodStationSymbol = Symbols.R2,
	    MervilleStationSymbol = Symbols.R3,
	    OakHillStationSymbol = Symbols.R4;

    /// <summary>
    /// Each TagSet is built from a single symbol and is shared by all instances; readonly fixes the
    /// reference, not the set's contents.
    /// </summary>
    public static readonly TagSet FleeTags = new(Symbols.Flee),
	    TauntTags = new(Symbols.Taunt),
	    TrappedTags = new(Symbols.Trapped),
	    VictoryTags = new(Symbols.Victory),
	    HurtTags = new(Symbols.Hurt);

    /// <summary>
    /// Groups a cue dictionary with an integer count so the two travel together as one value; being
    /// a struct, it is copied on assignment.
    /// </summary>
    private struct LoadCuesResult
    {
        /// <summary>
        /// Keyed by string, with entries kept in OrderedDictionary order.
        /// </summary>
        public OrderedDictionary<string, Engine.Audio.Cue> cues;
        public int cuesWithIds;
    }
}
