/*
 * Registers the game's progress counters and achievements with an AchievementStore in one pass.
 * SetupStatsAndAchievements declares each stat with a lower bound, upper bound, starting value and
 * a flag. It then calls DeclareAchievements and finally FinishDeclarations on the same store, so
 * every stat exists before an achievement names it. Stats come in two layers: a main counter per
 * achievement, and suffixed sub-stats whose ceilings are mostly all-ones binary values sized to
 * that counter's step count. A developerMode flag shrinks the main ceilings to 1–3 and the colour
 * and Mike/Provie sub-stat ceilings to 1.
 */
namespace IXNOLIX.Engine
{
    /// <summary>
    /// Holds only static registration calls; it keeps no state of its own and works entirely
    /// through the store passed in.
    /// </summary>
    internal static class AchievementDeclarations
    {
        /// <summary>
        /// Every stat here starts at 0, and all but the pawn-shop entry have a lower bound of 0;
        /// the store is dereferenced on the first line, so a null store throws before anything is
        /// declared.
        /// </summary>
        public static void SetupStatsAndAchievements(AchievementStore storage, bool developerMode)
        {
            // The ceiling 63 is 2^6 − 1, six one-bits, matching the non-developer ceiling of 6
            // given to the FullMetalSchoolJacket counter further down.
            storage.DeclareStat(Symbols.FullMetalSchoolJacket + Symbols.Internal, 0, 63, 0, true);

            // Nineteen per-shop sub-stats follow; most allow 0–31 (five bits), while the two spa
            // entries allow 0–3, WeeMart 0–63 and MiniGolf 0–1.
            storage.DeclareStat(Symbols.BuyEverything + Symbols.CarnitasWay, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.LeJambonCache, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.ChickenBurger, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.MaosSushi, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.WannaSauna, 0, 3, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.YakuzaJacuzza, 0, 3, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.MervsBurger, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.Bookface, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.WeeMart, 0, 63, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.FamousCoffee, 0, 31, 0, true);
            // The pawn-shop entry is the one exception: it spans the full int range and passes
            // false as the last argument where every other stat passes true.
            storage.DeclareStat(Symbols.BuyEverything + Symbols.PawnShop, int.MinValue, int.MaxValue, 0, false);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.CatStore, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.SuitStore, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.Newgrounds, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.GeoffreysComics, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.WarpZone, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.MechTech, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.RecordShop, 0, 31, 0, true);
            storage.DeclareStat(Symbols.BuyEverything + Symbols.MiniGolf, 0, 1, 0, true);
            // 524287 is 2^19 − 1, one bit for each of the nineteen shop stats above, and 19 is
            // also the non-developer ceiling of the BuyEverything counter.
            storage.DeclareStat(Symbols.BuyEverything + Symbols.Internal, 0, 524287, 0, true);

            // A sub-stat's key is the achievement symbol plus a suffix, either a literal such as
            // "_Act1" or Symbols.Internal, so changing the suffix yields a different stat.
            storage.DeclareStat(Symbols.BringEmOn + "_Flashback", 0, 511, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Act1", 0, 65311, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Act2", 0, 63, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Act3", 0, 8388607, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Backers", 0, 63, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Cops", 0, 15, 0, true);
            storage.DeclareStat(Symbols.BringEmOn + "_Abobos", 0, 15, 0, true);

            // 255 = 2^8 − 1, eight bits for the eight steps of the BookClub counter's
            // non-developer ceiling.
            storage.DeclareStat(Symbols.BookClub + Symbols.Internal, 0, 255, 0, true);

            storage.DeclareStat(Symbols.BigBoss + "_Flashback", 0, 63, 0, true);
            storage.DeclareStat(Symbols.BigBoss + "_Act1", 0, 799, 0, true);
            storage.DeclareStat(Symbols.BigBoss + "_Act2", 0, 15, 0, true);
            storage.DeclareStat(Symbols.BigBoss + "_Act3", 0, 7, 0, true);

            // 63 (six bits) and 15 (four bits) line up with the ceilings 6 and 4 given to
            // TheGoodOldDays and EqualOpportunityDestroyer below.
            storage.DeclareStat(Symbols.TheGoodOldDays + Symbols.Internal, 0, 63, 0, true);
            storage.DeclareStat(Symbols.EqualOpportunityDestroyer + Symbols.Internal, 0, 15, 0, true);

            // The four colour sub-stats each need 50 outside developer mode and 1 inside it.
            storage.DeclareStat(Symbols.Programmer + "_Green", 0, developerMode ? 1 : 50, 0, true);
            storage.DeclareStat(Symbols.Programmer + "_Red", 0, developerMode ? 1 : 50, 0, true);
            storage.DeclareStat(Symbols.Programmer + "_Purple", 0, developerMode ? 1 : 50, 0, true);
            storage.DeclareStat(Symbols.Programmer + "_Orange", 0, developerMode ? 1 : 50, 0, true);

            // 536870911 is 2^29 − 1, twenty-nine bits, matching the ShowMeTheMoney ceiling of 29.
            storage.DeclareStat(Symbols.ShowMeTheMoney + Symbols.Internal, 0, 536870911, 0, true);

            // Each of these two sub-stats allows 15 bits (32767 = 2^15 − 1); together that is 30,
            // the Hamlet counter's ceiling.
            storage.DeclareStat(Symbols.Hamlet + "_Weapon", 0, 32767, 0, true);
            storage.DeclareStat(Symbols.Hamlet + "_Character", 0, 32767, 0, true);

            // 20 + 20 here equals the ChunkyMonkey ceiling of 40; in developer mode 1 + 1 equals
            // its ceiling of 2.
            storage.DeclareStat(Symbols.ChunkyMonkey + "_Mike", 0, developerMode ? 1 : 20, 0, true);
            storage.DeclareStat(Symbols.ChunkyMonkey + "_Provie", 0, developerMode ? 1 : 20, 0, true);

            // 4095 = 2^12 − 1, twelve bits, matching the ceiling of 12 given to both the Paparazzi
            // and BummerCity counters.
            storage.DeclareStat(Symbols.Paparazzi + Symbols.Internal, 0, 4095, 0, true);

            // Two 0–1 sub-stats whose sum reaches the Completionist ceiling of 2.
            storage.DeclareStat(Symbols.Completionist + "_Kunio", 0, 1, 0, true);
            storage.DeclareStat(Symbols.Completionist + "_Riki", 0, 1, 0, true);

            storage.DeclareStat(Symbols.BummerCity + Symbols.Internal, 0, 4095, 0, true);
            // 127 = 2^7 − 1, seven bits for the DishonorablyDischarged ceiling of 7.
            storage.DeclareStat(Symbols.DishonorablyDischarged + Symbols.Internal, 0, 127, 0, true);

            // Main counters, one for each achievement that is given a stat name; each ceiling
            // takes the developerMode value when set and the full count otherwise, e.g. AllAlone
            // drops from 100 to 3.
            storage.DeclareStat(Symbols.BareKnuckle, 0, developerMode ? 1 : 10, 0, true);
            storage.DeclareStat(Symbols.FullMetalSchoolJacket, 0, developerMode ? 1 : 6, 0, true);
            storage.DeclareStat(Symbols.AllAlone, 0, developerMode ? 3 : 100, 0, true);
            storage.DeclareStat(Symbols.HiddenTalent, 0, developerMode ? 3 : 7, 0, true);
            storage.DeclareStat(Symbols.BuyEverything, 0, developerMode ? 1 : 19, 0, true);
            storage.DeclareStat(Symbols.BringEmOn, 0, developerMode ? 3 : 64, 0, true);
            storage.DeclareStat(Symbols.BookClub, 0, developerMode ? 1 : 8, 0, true);
            storage.DeclareStat(Symbols.YouBastards, 0, developerMode ? 1 : 20, 0, true);
            storage.DeclareStat(Symbols.BigBoss, 0, developerMode ? 1 : 20, 0, true);
            storage.DeclareStat(Symbols.Kryptonite, 0, developerMode ? 1 : 100, 0, true);
            storage.DeclareStat(Symbols.DoubleAgent, 0, developerMode ? 1 : 100, 0, true);
            storage.DeclareStat(Symbols.TheGoodOldDays, 0, developerMode ? 1 : 6, 0, true);
            storage.DeclareStat(Symbols.EqualOpportunityDestroyer, 0, developerMode ? 1 : 4, 0, true);
            storage.DeclareStat(Symbols.HereForTheFun, 0, developerMode ? 1 : 50, 0, true);
            storage.DeclareStat(Symbols.Toddler, 0, developerMode ? 3 : 10, 0, true);
            // Cliffhanger is the only stat given float literals, so it binds to a float overload
            // of DeclareStat rather than the int one used everywhere else.
            storage.DeclareStat(Symbols.Cliffhanger, 0f, developerMode ? 1f : 10f, 0f, true);
            storage.DeclareStat(Symbols.DontGetInvolved, 0, developerMode ? 1 : 5, 0, true);
            storage.DeclareStat(Symbols.Programmer, 0, developerMode ? 1 : 100, 0, true);
            storage.DeclareStat(Symbols.ShowMeTheMoney, 0, developerMode ? 1 : 29, 0, true);
            storage.DeclareStat(Symbols.Hamlet, 0, developerMode ? 1 : 30, 0, true);
            storage.DeclareStat(Symbols.ChunkyMonkey, 0, developerMode ? 2 : 40, 0, true);
            storage.DeclareStat(Symbols.Paparazzi, 0, developerMode ? 1 : 12, 0, true);
            storage.DeclareStat(Symbols.PunchEmAllJoe, 0, developerMode ? 1 : 30, 0, true);
            storage.DeclareStat(Symbols.Completionist, 0, developerMode ? 1 : 2, 0, true);
            storage.DeclareStat(Symbols.LetItSnow, 0, developerMode ? 1 : 10, 0, true);
            storage.DeclareStat(Symbols.BummerCity, 0, developerMode ? 1 : 12, 0, true);
            storage.DeclareStat(Symbols.Pitfall, 0, developerMode ? 1 : 30, 0, true);
            storage.DeclareStat(Symbols.DejaVu, 0, developerMode ? 1 : 100, 0, true);
            storage.DeclareStat(Symbols.DishonorablyDischarged, 0, developerMode ? 1 : 7, 0, true);
            storage.DeclareStat(Symbols.AvianRevenge, 0, developerMode ? 1 : 5, 0, true);
            storage.DeclareStat(Symbols.HesOnFire, 0, developerMode ? 1 : 5, 0, true);
            storage.DeclareStat(Symbols.FromDowntown, 0, developerMode ? 1 : 5, 0, true);
            storage.DeclareStat(Symbols.FocusedWarrior, 0, developerMode ? 1 : 200, 0, true);
            storage.DeclareStat(Symbols.HeyBigSpender, 0, developerMode ? 1 : 10, 0, true);

            // Achievements are declared only after all stats, and FinishDeclarations is the last
            // call on the store in this method.
            DeclareAchievements(storage);
            storage.FinishDeclarations();
        }

        /// <summary>
        /// Registers 48 achievements; the second argument is either the achievement's own symbol,
        /// naming one of the 34 main counters declared above, or null for the 14 that have no
        /// counter here. It does not call FinishDeclarations itself; SetupStatsAndAchievements does
        /// that after it returns.
        /// </summary>
        public static void DeclareAchievements(AchievementStore storage)
        {
            storage.DeclareAchievement(Symbols.BareKnuckle, Symbols.BareKnuckle);
            storage.DeclareAchievement(Symbols.FullMetalSchoolJacket, Symbols.FullMetalSchoolJacket);
            // Null because no stat is declared under this name, so there is no counter to link.
            storage.DeclareAchievement(Symbols.NinthInning, null);
            storage.DeclareAchievement(Symbols.AllAlone, Symbols.AllAlone);
            storage.DeclareAchievement(Symbols.TryToSnatchIt, null);
            storage.DeclareAchievement(Symbols.MoneyBags, null);
            storage.DeclareAchievement(Symbols.AllInTheReflexes, null);
            storage.DeclareAchievement(Symbols.HiddenTalent, Symbols.HiddenTalent);
            storage.DeclareAchievement(Symbols.BuyEverything, Symbols.BuyEverything);
            storage.DeclareAchievement(Symbols.BringEmOn, Symbols.BringEmOn);
            storage.DeclareAchievement(Symbols.BookClub, Symbols.BookClub);
            storage.DeclareAchievement(Symbols.Cliffhanger, Symbols.Cliffhanger);
            storage.DeclareAchievement(Symbols.DontGetInvolved, Symbols.DontGetInvolved);
            storage.DeclareAchievement(Symbols.LionTamer, null);
            storage.DeclareAchievement(Symbols.FullyLoaded, null);
            storage.DeclareAchievement(Symbols.YouBastards, Symbols.YouBastards);
            storage.DeclareAchievement(Symbols.BigBoss, Symbols.BigBoss);
            storage.DeclareAchievement(Symbols.Kryptonite, Symbols.Kryptonite);
            storage.DeclareAchievement(Symbols.DoubleAgent, Symbols.DoubleAgent);
            storage.DeclareAchievement(Symbols.TheGoodOldDays, Symbols.TheGoodOldDays);
            storage.DeclareAchievement(Symbols.KunioKun, null);
            storage.DeclareAchievement(Symbols.EqualOpportunityDestroyer, Symbols.EqualOpportunityDestroyer);
            storage.DeclareAchievement(Symbols.Wingman, null);
            storage.DeclareAchievement(Symbols.Programmer, Symbols.Programmer);
            storage.DeclareAchievement(Symbols.CollegeLife, null);
            storage.DeclareAchievement(Symbols.HereForTheFun, Symbols.HereForTheFun);
            storage.DeclareAchievement(Symbols.Protogoneist, null);
            storage.DeclareAchievement(Symbols.ShowMeTheMoney, Symbols.ShowMeTheMoney);
            storage.DeclareAchievement(Symbols.Toddler, Symbols.Toddler);
            storage.DeclareAchievement(Symbols.RibbonFinder, null);
            storage.DeclareAchievement(Symbols.ModernDayTrophyHunter, null);
            storage.DeclareAchievement(Symbols.Hamlet, Symbols.Hamlet);
            storage.DeclareAchievement(Symbols.ChunkyMonkey, Symbols.ChunkyMonkey);
            storage.DeclareAchievement(Symbols.Paparazzi, Symbols.Paparazzi);
            storage.DeclareAchievement(Symbols.PunchEmAllJoe, Symbols.PunchEmAllJoe);
            storage.DeclareAchievement(Symbols.Completionist, Symbols.Completionist);
            storage.DeclareAchievement(Symbols.LetItSnow, Symbols.LetItSnow);
            storage.DeclareAchievement(Symbols.BummerCity, Symbols.BummerCity);
            storage.DeclareAchievement(Symbols.Pitfall, Symbols.Pitfall);
            storage.DeclareAchievement(Symbols.DejaVu, Symbols.DejaVu);
            storage.DeclareAchievement(Symbols.Octoboss, null);
            storage.DeclareAchievement(Symbols.DishonorablyDischarged, Symbols.DishonorablyDischarged);
            storage.DeclareAchievement(Symbols.AvianRevenge, Symbols.AvianRevenge);
            storage.DeclareAchievement(Symbols.HesOnFire, Symbols.HesOnFire);
            storage.DeclareAchievement(Symbols.FromDowntown, Symbols.FromDowntown);
            storage.DeclareAchievement(Symbols.FocusedWarrior, Symbols.FocusedWarrior);
            storage.DeclareAchievement(Symbols.OldTimer, null);
            storage.DeclareAchievement(Symbols.HeyBigSpender, Symbols.HeyBigSpender);
        }
    }

    public class AchievementGameState
    {
            
    }
}
