/*
 * Turns gameplay events into achievement statistics held in an AchievementStore, which the
 * constructor creates and fills with declarations. Callers set the local-player mask with
 * SetLocalPlayerBits, open a counting window with StartSimulation, call BeforeUpdate at the start
 * of each frame, report events through the Register methods and close the window with
 * EndSimulation. Collection achievements keep a hidden bitmask stat and publish its number of set
 * bits under the visible name, so a repeated event never raises the count. Counting achievements
 * use IncrementStat or sums of per-kind counters, and two frame counters turn runs of frames into
 * stat steps.
 */
using System;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;

namespace IXNOLIX.Engine
{
   /// <summary>
   /// Frame counters and the player masks are plain fields kept in memory. Every achievement value
   /// this class reads or writes goes through the storage field.
   /// </summary>
   public class AchievementTracker
   {
      /// <summary>
      /// The store is created and handed, with developerMode, to AchievementDeclarations before any
      /// Register method can run. Every Register method reads and writes stats by name through this
      /// store.
      /// </summary>
      public AchievementTracker(bool developerMode)
      {
         this.storage = new AchievementStore();
         AchievementDeclarations.SetupStatsAndAchievements(this.storage, developerMode);
      }

      /// <summary>
      /// Bit layouts for the hidden collection stats, one bit per member. The casts used when a
      /// stat is read or written (byte, short, int or uint) match each enum's width, so a stored
      /// value keeps only as many bits as its enum can hold.
      /// </summary>
      public static class InternalFlags
      {
         /// <summary>
         /// Twelve heroes occupy bits 0-11, and AllHeroes 0xFFF is exactly those bits. The
         /// Paparazzi and BummerCity masks use this layout, so each of their published counts runs
         /// from 0 to 12.
         /// </summary>
         [Flags]
         public enum Heroes : short
         {
            None = 0,
            Alex = 1 << 0,
            Bruno = 1 << 1,
            Chris = 1 << 2,
            Glen = 1 << 3,
            Kunio = 1 << 4,
            Mike = 1 << 5,
            Paul = 1 << 6,
            Provie = 1 << 7,
            Riki = 1 << 8,
            Rudy = 1 << 9,
            Ryan = 1 << 10,
            Wes = 1 << 11,
            AllHeroes = 0xFFF,
         }

         /// <summary>
         /// Six members take bits 0-5, and the seventh flag, Mel * 2, is 64. The byte width leaves
         /// one unused bit above it.
         /// </summary>
         [Flags]
         public enum Backers : byte
         {
            None = 0,
            Danny = 1 << 0,
            Dallaria = 1 << 1,
            John = 1 << 2,
            Lawrence = 1 << 3,
            Kevin = 1 << 4,
            Mel = 1 << 5,
            Derrick = Mel * 2,
            /// <summary>
            /// Subtraction binds tighter than |, so this is 32 | (64 - 1) = 32 | 63 = 63, the six
            /// low bits. AllBackers is then 63 * 2 + 1 = 127, the six low bits plus the 64 bit.
            /// </summary>
            AllDogTags = Mel | Mel * 2 - 1,
            AllBackers = AllDogTags * 2 + 1,
         }

         /// <summary>
         /// The first six members are bits 0-5, the set that RegisterBossFightInterrupted records.
         /// </summary>
         [Flags]
         public enum FlashbackEnemies : short
         {
            None = 0,
            Ivan = 1 << 0,
            Otis = 1 << 1,
            Tex = 1 << 2,
            Andy = 1 << 3,
            Randy = 1 << 4,
            Simon = 1 << 5,
            Squid = 1 << 6,
            Cowboy = 1 << 7,
            Plague = 1 << 8,
            /// <summary>
            /// 0x3F is bits 0-5. Gangs, 448 = 64 + 128 + 256, is bits 6-8, and All, 511, is the
            /// nine bits together.
            /// </summary>
            AllBosses = 0x3F,
            Gangs = 448,
            All = 511
         }

         /// <summary>
         /// Bits 0-4 run consecutively, then Ether = Coach * 16 = 16 * 16 = 256 jumps to bit 8, so
         /// bits 5-7 carry no member.
         /// </summary>
         [Flags]
         public enum Act1Enemies : int
         {
            None = 0,
            Abobo = 1 << 0,
            PurpleBee = 1 << 1,
            PinkBee = 1 << 2,
            Calvin = 1 << 3,
            Coach = 1 << 4,
            Ether = Coach * 16,
            /// <summary>
            /// Each member from here doubles the one before it, ending with Warlock at 32768 (bit
            /// 15).
            /// </summary>
            Slick = Ether * 2,
            Thug = Slick * 2,
            Nerd = Thug * 2,
            Roid = Nerd * 2,
            Luchador = Roid * 2,
            Bomber = Luchador * 2,
            Warlock = Bomber * 2,
            AllBosses = Abobo | PurpleBee | PinkBee | Calvin | Coach | Ether | Slick,
            Gangs = Thug |Nerd | Roid | Luchador | Bomber | Warlock,
            /// <summary>
            /// Slick also sits inside AllBosses. OR-ing it a second time changes nothing, so All is
            /// the union of the bosses and the gangs.
            /// </summary>
            All = Slick | Gangs | AllBosses,
         }

         /// <summary>
         /// Six members in a byte, bits 0-5.
         /// </summary>
         [Flags]
         public enum Act2Enemies : byte
         {
            None = 0,
            Alexis = 1 << 0,
            Adam = 1 << 1,
            Wes = 1 << 2,
            Derrick = 1 << 3,
            RichKid = 1 << 4,
            Vixen = 1 << 5,
            /// <summary>
            /// Derrick * 2 - 1 = 8 * 2 - 1 = 15, which covers bits 0-3. Gangs is bits 4 and 5 (48),
            /// and All is 63.
            /// </summary>
            AllBosses = Derrick * 2 - 1,
            Gangs = RichKid | Vixen,
            All = AllBosses | Gangs,
         }

         /// <summary>
         /// Twenty-three single bits, 0 through 22, kept in an int.
         /// </summary>
         [Flags]
         public enum Act3Enemies : int
         {
            None = 0,
            Me = 1 << 0,
            Proto = 1 << 1,
            DoctorD = 1 << 2,
            Agent = 1 << 3,
            CloneWes = 1 << 4,
            CloneRyan = 1 << 5,
            CloneRudy = 1 << 6,
            CloneProvie = 1 << 7,
            ClonePaul = 1 << 8,
            CloneMike = 1 << 9,
            CloneGlen = 1 << 10,
            CloneChris = 1 << 11,
            CloneBruno = 1 << 12,
            CloneAlex = 1 << 13,
            CloneAbobo = 1 << 14,
            CloneLuchador = 1 << 15,
            CloneWarlock = 1 << 16,
            CloneVixen = 1 << 17,
            CloneThug = 1 << 18,
            CloneRoid = 1 << 19,
            CloneRichKid = 1 << 20,
            CloneNerd = 1 << 21,
            CloneBomber = 1 << 22,
			
            /// <summary>
            /// The groups split the bits cleanly: AllBosses is bits 0-2, Gangs is bit 3,
            /// CloneHeroes is bits 4-13 and CloneEnemies is bits 14-22. All is therefore the 23 low
            /// bits, 0x7FFFFF.
            /// </summary>
            AllBosses = Me | Proto | DoctorD,
            Gangs = Agent,
			CloneHeroes = CloneWes | CloneRyan | CloneRudy | CloneProvie | ClonePaul | CloneMike | CloneGlen | CloneChris | CloneBruno | CloneAlex,
			CloneEnemies = CloneAbobo | CloneLuchador | CloneWarlock | CloneVixen | CloneThug | CloneRoid | CloneRichKid | CloneNerd | CloneBomber,
			All = AllBosses | Gangs | CloneHeroes | CloneEnemies
         }

         /// <summary>
         /// Clone is the bit that the Register methods set for an Abobo reported without an
         /// AboboType.
         /// </summary>
         [Flags]
         public enum Abobos : byte
         {
            None = 0,
            White = 1 << 0,
            Black = 1 << 1,
            Green = 1 << 2,
            Clone = 1 << 3,
            /// <summary>
            /// Subtraction binds tighter than |, so this is 8 | (8 - 1) = 8 | 7 = 15, all four
            /// bits.
            /// </summary>
            All = Clone | Clone - 1,
         }

         [Flags]
         public enum Cops : byte
         {
            /// <summary>
            /// Takes the implicit value 0.
            /// </summary>
            None,
            FistCop = 1 << 0,
            BatonCop = 1 << 1,
            GasCop = 1 << 2,
            ShieldCop = 1 << 3,
            /// <summary>
            /// 8 | 7 = 15, all four cop bits.
            /// </summary>
            All = ShieldCop | ShieldCop - 1,
         }

         /// <summary>
         /// Eight books fill every bit of the byte.
         /// </summary>
         [Flags]
         public enum HiddenBooks : byte
         {
            None = 0,
            Alex = 1 << 0,
            Bruno = 1 << 1,
            Glen = 1 << 2,
            Mike = 1 << 3,
            Paul = 1 << 4,
            Provie = 1 << 5,
            Rudy = 1 << 6,
            Ryan = 1 << 7,
            /// <summary>
            /// 128 | 127 = 255, the whole byte.
            /// </summary>
            AllBooks = Ryan | Ryan - 1,
         }

         /// <summary>
         /// Nineteen shops in bits 0-18, kept in an int.
         /// </summary>
         [Flags]
         public enum Shops : int
         {
            None = 0,
            CarnitasWay = 1 << 0,
            LeJambonCache = 1 << 1,
            ChickenBurger = 1 << 2,
            MaosSushi = 1 << 3,
            WannaSauna = 1 << 4,
            YakuzaJacuzza = 1 << 5,
            MervsBurger = 1 << 6,
            Bookface = 1 << 7,
            WeeMart = 1 << 8,
            FamousCoffee = 1 << 9,
            PawnShop = 1 << 10,
            CatStore = 1 << 11,
            SuitStore = 1 << 12,
            Newgrounds = 1 << 13,
            GeoffreysComics = 1 << 14,
            WarpZone = 1 << 15,
            MechTech = 1 << 16,
            RecordShop = 1 << 17,
            MiniGolf = 1 << 18,

            /// <summary>
            /// 0x40000 | 0x3FFFF = 0x7FFFF, bits 0-18. BuyEverything's published count therefore
            /// runs from 0 to 19.
            /// </summary>
            AllShops = Shops.MiniGolf | (Shops.MiniGolf - 1)
         }

         /// <summary>
         /// Bit n stands for the shop item at index n. HasAllItems records purchases with these
         /// bits and tests them against the grouped members below.
         /// </summary>
         [Flags]
         public enum ShopItems : uint
         {
            None = 0,
            Item1 = 1 << 0,
            Item2 = 1 << 1,
            Item3 = 1 << 2,
            Item4 = 1 << 3,
            Item5 = 1 << 4,
            Item6 = 1 << 5,
            Item7 = 1 << 6,
            Item8 = 1 << 7,
            Item9 = 1 << 8,
            Item10 = 1 << 9,
            Item11 = 1 << 10,
            Item12 = 1 << 11,
            Item13 = 1 << 12,
            Item14 = 1 << 13,
            Item15 = 1 << 14,
            Item16 = 1 << 15,
            Item17 = 1 << 16,
            Item18 = 1 << 17,
            Item19 = 1 << 18,
            Item20 = 1 << 19,
            Item21 = 1 << 20,
            Item22 = 1 << 21,
            Item23 = 1 << 22,
            Item24 = 1 << 23,
            Item25 = 1 << 24,
            Item26 = 1 << 25,
            Item27 = 1 << 26,
            Item28 = 1 << 27,
            Item29 = 1 << 28,
            Item30 = 1 << 29,
            Item31 = 1 << 30,
            /// <summary>
            /// Needs 1u because 1 &lt;&lt; 31 is a negative int constant, which cannot convert to
            /// this uint-backed enum.
            /// </summary>
            Item32 = 1u << 31,

            /// <summary>
            /// The thresholds HasAllItems tests: TwoItems is indices 0-1 (0x3), FiveItems is
            /// indices 0-4 (0x1F) and SixItems is indices 0-5 (0x3F).
            /// </summary>
            OneItem = Item1,
            TwoItems = Item1 | Item2,
            FiveItems = TwoItems | Item3 | Item4 | Item5,
            SixItems = FiveItems | Item6,

            /// <summary>
            /// All 32 bits, so it is met only when indices 0 through 31 have each been bought.
            /// </summary>
            AllOfThem = uint.MaxValue
         }

         /// <summary>
         /// Fifteen bits, 0-14, in a short. AddToBonus maps boss character types onto them.
         /// </summary>
         [Flags]
         public enum BossStoryBonuses : short
         {
            None = 0,
            DoctorD = 1 << 0,
            Me = 1 << 1,
            Abobo = 1 << 2,
            PurpleBee = 1 << 3,
            PinkBee = 1 << 4,
            Calvin = 1 << 5,
            Coach = 1 << 6,
            Ether = 1 << 7,
            Slick = 1 << 8,
            Bees = 1 << 9,
            Alexis = 1 << 10,
            Wes = 1 << 11,
            Proto = 1 << 12,
            Derrick = 1 << 13,
            Adam = 1 << 14,
            
            /// <summary>
            /// 0x4000 | 0x3FFF = 0x7FFF, bits 0-14.
            /// </summary>
            AllBonuses = (Adam | (Adam - 1)),
         }


         /// <summary>
         /// Int-backed. RegisterCoinObjectImpact parses its tag string against these member names,
         /// so renaming a member changes which tag strings are recognised.
         /// </summary>
         [Flags]
         public enum CoinGivingObjectsTags
         {
            None = 0,
            ArcadeInside1 = 1 << 0,
            GreenbackLaneShopping1 = 1 << 1,
            PoorShopping1 = 1 << 2,
            SubwayHealthClub1 = 1 << 3,
            RiverCityHighFootballField1 = 1 << 4,
            SubwayFreewayTunnel1 = 1 << 5,
            SubwayArmyBase1 = 1 << 6,
            ArcadeMiniGolf1 = 1 << 7,
            RichShoppingStreet1 = 1 << 8,
            TriggerCityShoppingStreet3 = 1 << 9,
            FlashbackSchoolLevelOne1 = 1 << 10,
            RiverCityHighCafeteria1 = 1 << 11,
            UndergroundBaseEntrance1 = 1 << 12,
            AdamNightClubEntrance1 = 1 << 13,
            AdamNightClubEntrance2 = 1 << 14,
            AdamNightClubEntrance3 = 1 << 15,
            AdamNightClubEntrance4 = 1 << 16,
            BridgeShopping1 = 1 << 17,
            BridgeShopping2 = 1 << 18,
            BridgeShopping3 = 1 << 19,
            HealthClub1 = 1 << 20,
            HealthClub2 = 1 << 21,
            TriggerCityGhetto1 = 1 << 22,
            TriggerCityGhetto2 = 1 << 23,
            TriggerCityShoppingStreet1 = 1 << 24,
            TriggerCityShoppingStreet2 = 1 << 25,
            WarehouseShopping1 = 1 << 26,
            WarehouseShopping2 = 1 << 27,
            WarehouseShopping3 = 1 << 28,
            
            /// <summary>
            /// The grouped members split the 29 single bits: bit 0 is the token machine, bits 1-12
            /// are four groups of three pop machines, and bits 13-28 are the sixteen parking
            /// meters.
            /// </summary>
            AllPorkPopMachines = GreenbackLaneShopping1 | PoorShopping1 | SubwayHealthClub1,
            AllJoySauceMachines = RiverCityHighFootballField1 | SubwayFreewayTunnel1 | SubwayArmyBase1,
            AllFizzyFuzzMachines = ArcadeMiniGolf1 | RichShoppingStreet1 | TriggerCityShoppingStreet3,
            AllKarmaJoltMachines = FlashbackSchoolLevelOne1 | RiverCityHighCafeteria1 | UndergroundBaseEntrance1,
            AllTokenMachines = ArcadeInside1,

            AllPopMachines = AllPorkPopMachines | AllJoySauceMachines | AllFizzyFuzzMachines | AllKarmaJoltMachines,
            AllParkingMeters = AdamNightClubEntrance1 | AdamNightClubEntrance2 | AdamNightClubEntrance3 | AdamNightClubEntrance4 | BridgeShopping1 | BridgeShopping2 | BridgeShopping3 | HealthClub1 | HealthClub2 | TriggerCityGhetto1 | TriggerCityGhetto2 | TriggerCityShoppingStreet1 | TriggerCityShoppingStreet2 | WarehouseShopping1 | WarehouseShopping2 | WarehouseShopping3,
            /// <summary>
            /// Equals bits 0-28, every single-bit member above.
            /// </summary>
            AllObjects = AllParkingMeters | AllPopMachines | AllTokenMachines,
         }
      }

		/// <summary>
		/// Public, so the store can be reached directly through this field as well as through the
		/// Register methods.
		/// </summary>
		public AchievementStore storage;
		/// <summary>
		/// Mask of players whose events count, bit n for player n. It is zero before
		/// StartSimulation, after EndSimulation, or when achievements are disallowed, and while it
		/// is zero every Register method does nothing.
		/// </summary>
		private uint validPlayerBits;
		/// <summary>
		/// All four players until SetLocalPlayerBits says otherwise, as in local play.
		/// </summary>
		private uint backgroundPlayerBits = 0xF;
		/// <summary>
		/// One counter shared by all players. It counts frames on which some local player was on a
		/// fence and returns to 0 only when it reaches 180.
		/// </summary>
		private int fenceFrames;
		/// <summary>
		/// Latch that BeforeUpdate clears each frame. Several players, or repeated calls, on the
		/// same frame add one fence frame rather than several.
		/// </summary>
		private bool onAFenceThisFrame;
		/// <summary>
		/// Consecutive juggling frames for each of the four player slots, indexed the same way as
		/// Legal.
		/// </summary>
		private readonly int[] jugglingFrames = new int[4];

		/// <summary>
		/// Example: with validPlayerBits 0b0101, players 0 and 2 pass and player 1 fails. Legal is
		/// tested first, so a negative or oversized index never reaches the shift or the
		/// jugglingFrames index.
		/// </summary>
		private bool IsThisAPlayerWhoIsPlayingLocally(int player)
      {
         return this.Legal(player) && ((int)this.validPlayerBits & (1 << player)) != 0;
      }

      /// <summary>
      /// Four player slots, 0-3, matching the four bits of the 0xF default mask.
      /// </summary>
      private bool Legal(int player)
      {
         return player >= 0 && player < 4;
      }

      /// <summary>
      /// This only stores the mask. It takes effect at the next StartSimulation, so a call made
      /// mid-simulation leaves the active mask unchanged.
      /// </summary>
      public void SetLocalPlayerBits(uint localPlayerBits)
      {
         this.backgroundPlayerBits = localPlayerBits;
      }

      /// <summary>
      /// Copies the background mask as it is at this moment. When achievements are not allowed it
      /// uses zero instead, which silences every Register method for the whole run.
      /// </summary>
      public void StartSimulation(bool allowAchievements)
      {
         this.validPlayerBits = ((allowAchievements) ? backgroundPlayerBits : 0);
      }

      /// <summary>
      /// From here on no event counts until StartSimulation is called again.
      /// </summary>
      public void EndSimulation()
      {
         this.validPlayerBits = 0U;
      }

      /// <summary>
      /// Must run at the start of each frame, before the fence calls. Without it onAFenceThisFrame
      /// stays true and fence time stops adding up after the first counted frame.
      /// </summary>
      public void BeforeUpdate()
      {
         this.onAFenceThisFrame = false;
      }

      /// <summary>
      /// A plain counter: each call by an enabled player adds one.
      /// </summary>
      public void RegisterTauntInCombo(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.BareKnuckle);
         }
      }

      /// <summary>
      /// Collection of backers finished with a special move. The method reads the hidden byte mask,
      /// sets the character's bit and writes the mask back, then publishes the number of set bits.
      /// The switch has no case for the 64 flag, so the count runs from 0 to 6, and any other
      /// character leaves the mask unchanged but still rewritten. Example: a mask of 0b101 plus
      /// John, whose bit 2 is already set, stays 5 with a count of 2.
      /// </summary>
      public void RegisterDefeatedBackerWithSpecialMove(int player, CharacterType characterType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.FullMetalSchoolJacket + Symbols.Internal;
            // The byte cast drops any bits above the enum's width before new bits are OR-ed in.
            InternalFlags.Backers bits = (InternalFlags.Backers)(byte)storage.ReadStatInt32(statName);
            switch (characterType)
            {
               case CharacterType.Danny:
                  bits |= InternalFlags.Backers.Danny;
                  break;
               case CharacterType.Dallaria:
                  bits |= InternalFlags.Backers.Dallaria;
                  break;
               case CharacterType.John:
                  bits |= InternalFlags.Backers.John;
                  break;
               case CharacterType.Lawrence:
                  bits |= InternalFlags.Backers.Lawrence;
                  break;
               case CharacterType.Kevin:
                  bits |= InternalFlags.Backers.Kevin;
                  break;
               case CharacterType.Mel:
                  bits |= InternalFlags.Backers.Mel;
                  break;
            }
            storage.SetStat(statName, (byte)bits);
            // The published value is the count of distinct backers, not the number of calls.
            storage.SetStat(Symbols.FullMetalSchoolJacket, IntegerExtensions.CountBitsSet((byte)bits));
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterTauntDenied(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.AllAlone);
         }
      }

      /// <summary>
      /// Achieve is a one-shot unlock. Repeated calls are not counted by this class.
      /// </summary>
      public void RegisterSnatchThrownWeaponInMidAir(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.Achieve(Symbols.TryToSnatchIt);
         }
      }

      /// <summary>
      /// dollars is compared directly with two fixed thresholds, and the checks are independent, so
      /// one call can unlock both. Example: 520 dollars in act 0 unlocks MoneyBags and OldTimer,
      /// while 150 dollars in act 1 unlocks neither.
      /// </summary>
      public void RegisterTotalMoneyCollected(UpdateContext updateContext, int player, float dollars)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            if (dollars >= 500f)
            {
               storage.Achieve(Symbols.MoneyBags);
            }

            // The lower 100-dollar threshold applies only while the story is in act 0.
            if (updateContext.GameState.storyProgress.Act == 0 && dollars >= 100f)
            {
               storage.Achieve(Symbols.OldTimer);
            }
         }
      }

      /// <summary>
      /// Ends the current juggle. It clears this player's frame run and, while HiddenTalent is
      /// still locked, resets that stat to 0, so the stat measures one unbroken juggle rather than
      /// a lifetime total. Once the achievement is unlocked the stat is left as it is.
      /// </summary>
      public void RegisterJugglingEnemyEnded(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            jugglingFrames[player] = 0;
            if (!storage.IsAchieved(Symbols.HiddenTalent))
            {
               storage.SetStat(Symbols.HiddenTalent, 0);
            }
         }
      }

      /// <summary>
      /// Each call counts one frame. Every 60 frames adds 1 to HiddenTalent and starts the run
      /// again. Example: 150 juggling frames add 2 and leave 30 in the counter, and ending the
      /// juggle then discards those 30 and resets the stat.
      /// </summary>
      public void RegisterJugglingEnemyThisFrame(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            jugglingFrames[player]++;
            if (jugglingFrames[player] >= 60)
            {
               jugglingFrames[player] = 0;
               storage.AddToStat(Symbols.HiddenTalent, 1);
            }
         }
      }

      /// <summary>
      /// Records a purchase toward per-shop completion, then publishes how many shops are complete.
      /// HasAllItems runs only for the shop the item came from; it records the item's index and
      /// tests that shop's threshold. A completed shop's bit is OR-ed in and never cleared, and an
      /// item whose shop type has no case here is not recorded anywhere.
      /// </summary>
      public void RegisterItemPurchased(int player, InventoryItem item)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {

            string statName = Symbols.BuyEverything + Symbols.Internal;
            // The hidden value is an int mask laid out as in Shops, bits 0-18.
            InternalFlags.Shops bits = (InternalFlags.Shops)storage.ReadStatInt32(statName);

            switch (item.shopType)
            {
               case ShopType.CarnitasWay:
                  if (HasAllItems(item, ShopType.CarnitasWay))
                     bits |= InternalFlags.Shops.CarnitasWay;
                  break;
               case ShopType.LeJambonCache:
                  if (HasAllItems(item, ShopType.LeJambonCache))
                     bits |= InternalFlags.Shops.LeJambonCache;
                  break;
               case ShopType.ChickenBurger:
                  if (HasAllItems(item, ShopType.ChickenBurger))
                     bits |= InternalFlags.Shops.ChickenBurger;
                  break;
               case ShopType.MaosSushi:
                  if (HasAllItems(item, ShopType.MaosSushi))
                     bits |= InternalFlags.Shops.MaosSushi;
                  break;
               case ShopType.WannaSauna:
                  if (HasAllItems(item, ShopType.WannaSauna))
                     bits |= InternalFlags.Shops.WannaSauna;
                  break;
               case ShopType.YakuzaJacuzza:
                  if (HasAllItems(item, ShopType.YakuzaJacuzza))
                     bits |= InternalFlags.Shops.YakuzaJacuzza;
                  break;
               case ShopType.MervsBurger:
                  if (HasAllItems(item, ShopType.MervsBurger))
                     bits |= InternalFlags.Shops.MervsBurger;
                  break;
               case ShopType.Bookface:
                  if (HasAllItems(item, ShopType.Bookface))
                     bits |= InternalFlags.Shops.Bookface;
                  break;
               case ShopType.WeeMart:
                  if (HasAllItems(item, ShopType.WeeMart))
                     bits |= InternalFlags.Shops.WeeMart;
                  break;
               case ShopType.FamousCoffee:
                  if (HasAllItems(item, ShopType.FamousCoffee))
                     bits |= InternalFlags.Shops.FamousCoffee;
                  break;
               case ShopType.PawnShop:
                  if (HasAllItems(item, ShopType.PawnShop))
                     bits |= InternalFlags.Shops.PawnShop;
                  break;
               case ShopType.CatStore:
                  if (HasAllItems(item, ShopType.CatStore))
                     bits |= InternalFlags.Shops.CatStore;
                  break;
               case ShopType.SuitStore:
                  if (HasAllItems(item, ShopType.SuitStore))
                     bits |= InternalFlags.Shops.SuitStore;
                  break;
               case ShopType.Newgrounds:
                  if (HasAllItems(item, ShopType.Newgrounds))
                     bits |= InternalFlags.Shops.Newgrounds;
                  break;
               case ShopType.GeoffreysComics:
                  if (HasAllItems(item, ShopType.GeoffreysComics))
                     bits |= InternalFlags.Shops.GeoffreysComics;
                  break;
               case ShopType.WarpZone:
                  if (HasAllItems(item, ShopType.WarpZone))
                     bits |= InternalFlags.Shops.WarpZone;
                  break;
               case ShopType.MechTech:
                  if (HasAllItems(item, ShopType.MechTech))
                     bits |= InternalFlags.Shops.MechTech;
                  break;
               case ShopType.RecordShop:
                  if (HasAllItems(item, ShopType.RecordShop))
                     bits |= InternalFlags.Shops.RecordShop;
                  break;         
               case ShopType.MiniGolf:
                  if (HasAllItems(item, ShopType.MiniGolf))
                     bits |= InternalFlags.Shops.MiniGolf;
                  break;
            }
            // Written back even when no shop completed on this purchase.
            storage.SetStat(statName, (int)bits);
            // Example: with CarnitasWay and WeeMart complete the mask is 0x101, so the published
            // count is 2.
            storage.SetStat(Symbols.BuyEverything, IntegerExtensions.CountBitsSet((int)bits));
         }
      }

      /// <summary>
      /// Sets the bit for item.index in the per-shop stat named BuyEverything plus the shop type's
      /// name and writes it back, then reports whether that shop's required indices are all
      /// present. Because OR is idempotent, buying the same index again leaves the stat as it was.
      /// </summary>
      private bool HasAllItems(InventoryItem item, ShopType shopType)
      {
         // The enum member name becomes the stat suffix, so renaming a ShopType member would point
         // this code at a different stat.
         string itemSuffix = shopType.ToString();
         string statName = Symbols.BuyEverything + itemSuffix;
         uint itemBits = (uint)storage.ReadStatInt32(statName);
         InternalFlags.ShopItems bits = (InternalFlags.ShopItems)itemBits;
         InternalFlags.ShopItems quantityBit;
         // Indices 0-31 map to bits 0-31. Any other index maps to None and records nothing, though
         // the stat is still rewritten.
         switch (item.index)
         {
            case 0: quantityBit = InternalFlags.ShopItems.Item1; break;
            case 1: quantityBit = InternalFlags.ShopItems.Item2; break;
            case 2: quantityBit = InternalFlags.ShopItems.Item3; break;
            case 3: quantityBit = InternalFlags.ShopItems.Item4; break;
            case 4: quantityBit = InternalFlags.ShopItems.Item5; break;
            case 5: quantityBit = InternalFlags.ShopItems.Item6; break;
            case 6: quantityBit = InternalFlags.ShopItems.Item7; break;
            case 7: quantityBit = InternalFlags.ShopItems.Item8; break;
            case 8: quantityBit = InternalFlags.ShopItems.Item9; break;
            case 9: quantityBit = InternalFlags.ShopItems.Item10; break;
            case 10: quantityBit = InternalFlags.ShopItems.Item11; break;
            case 11: quantityBit = InternalFlags.ShopItems.Item12; break;
            case 12: quantityBit = InternalFlags.ShopItems.Item13; break;
            case 13: quantityBit = InternalFlags.ShopItems.Item14; break;
            case 14: quantityBit = InternalFlags.ShopItems.Item15; break;
            case 15: quantityBit = InternalFlags.ShopItems.Item16; break;
            case 16: quantityBit = InternalFlags.ShopItems.Item17; break;
            case 17: quantityBit = InternalFlags.ShopItems.Item18; break;
            case 18: quantityBit = InternalFlags.ShopItems.Item19; break;
            case 19: quantityBit = InternalFlags.ShopItems.Item20; break;
            case 20: quantityBit = InternalFlags.ShopItems.Item21; break;
            case 21: quantityBit = InternalFlags.ShopItems.Item22; break;
            case 22: quantityBit = InternalFlags.ShopItems.Item23; break;
            case 23: quantityBit = InternalFlags.ShopItems.Item24; break;
            case 24: quantityBit = InternalFlags.ShopItems.Item25; break;
            case 25: quantityBit = InternalFlags.ShopItems.Item26; break;
            case 26: quantityBit = InternalFlags.ShopItems.Item27; break;
            case 27: quantityBit = InternalFlags.ShopItems.Item28; break;
            case 28: quantityBit = InternalFlags.ShopItems.Item29; break;
            case 29: quantityBit = InternalFlags.ShopItems.Item30; break;
            case 30: quantityBit = InternalFlags.ShopItems.Item31; break;
            case 31: quantityBit = InternalFlags.ShopItems.Item32; break;
            default: quantityBit = InternalFlags.ShopItems.None; break;
         }
         bits |= quantityBit;
         // The double cast keeps the 32-bit pattern. Example: index 31 gives the uint 0x80000000,
         // which is stored as a negative int, and the (uint) cast on the read above restores it.
         storage.SetStat(statName, (int)(uint)bits);
         // HasFlag is true only when every bit of its argument is set, so indices beyond a shop's
         // threshold neither help nor hurt.
         switch (shopType)
         {
            case ShopType.CarnitasWay: 
            case ShopType.LeJambonCache: 
            case ShopType.ChickenBurger:
            case ShopType.MaosSushi:
            case ShopType.MervsBurger:
            case ShopType.Bookface:
            case ShopType.WeeMart:
            case ShopType.FamousCoffee:
            case ShopType.CatStore:
            case ShopType.SuitStore:
            case ShopType.Newgrounds:
            case ShopType.GeoffreysComics:
            case ShopType.WarpZone:
            case ShopType.MechTech:
            case ShopType.RecordShop:
               // Example: indices 0, 1, 2 and 3 give 0xF, which is short of FiveItems (0x1F);
               // buying index 4 makes 0x1F and the shop completes.
               if (bits.HasFlag(InternalFlags.ShopItems.FiveItems))
                  return true;
               break;
            // These two shops complete once indices 0 and 1 are both bought.
            case ShopType.WannaSauna: case ShopType.YakuzaJacuzza:
               if (bits.HasFlag(InternalFlags.ShopItems.TwoItems))
                  return true;
               break;
            // Needs every index from 0 through 31.
            case ShopType.PawnShop:
               if (bits.HasFlag(InternalFlags.ShopItems.AllOfThem))
                  return true;
               break;
            // Completes with index 0 alone.
            case ShopType.MiniGolf:
               if (bits.HasFlag(InternalFlags.ShopItems.Item1))
                  return true;
               break;
         }
         // Shop types with no case here never complete.
         return false;
      }

      /// <summary>
      /// Hit collection for BringEmOn, spread across seven bitmask stats. All seven masks are read,
      /// at most one bit is set, and all seven are written back. The published value is the total
      /// of set bits across them. isClone routes a type to the Act3 clone bits; otherwise each type
      /// picks its own set. Types with no case change nothing but still trigger the full rewrite.
      /// </summary>
      public void RegisterEnemyHit(int player, CharacterType enemyType, bool isClone, AboboType? aboboType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            // Each read is narrowed to the same width as the matching write below, so the values
            // round-trip unchanged.
            InternalFlags.FlashbackEnemies flashbackEnemies = (InternalFlags.FlashbackEnemies)(short)storage.ReadStatInt32(Symbols.BringEmOn + "_Flashback");
            InternalFlags.Act1Enemies act1Enemies = (InternalFlags.Act1Enemies)storage.ReadStatInt32(Symbols.BringEmOn + "_Act1");
            InternalFlags.Act2Enemies act2Enemies = (InternalFlags.Act2Enemies)(byte)storage.ReadStatInt32(Symbols.BringEmOn + "_Act2");
            InternalFlags.Act3Enemies act3Enemies = (InternalFlags.Act3Enemies)storage.ReadStatInt32(Symbols.BringEmOn + "_Act3");
            InternalFlags.Backers backers = (InternalFlags.Backers)(byte)storage.ReadStatInt32(Symbols.BringEmOn + "_Backers");
            InternalFlags.Cops cops = (InternalFlags.Cops)(byte)storage.ReadStatInt32(Symbols.BringEmOn + "_Cops");
            InternalFlags.Abobos abobos = (InternalFlags.Abobos)(byte)storage.ReadStatInt32(Symbols.BringEmOn + "_Abobos");

            // Clone hits go to the Act3 clone bits only. A cloned Abobo sets CloneAbobo here and
            // leaves the Abobos set alone.
            if (isClone)
            {
               switch (enemyType)
               {
                  case CharacterType.Wes:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneWes;
                     break;
                  case CharacterType.Ryan:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneRyan;
                     break;
                  case CharacterType.Rudy:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneRudy;
                     break;
                  case CharacterType.Provie:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneProvie;
                     break;
                  case CharacterType.Paul:
                     act3Enemies |= InternalFlags.Act3Enemies.ClonePaul;
                     break;
                  case CharacterType.Mike:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneMike;
                     break;
                  case CharacterType.Glen:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneGlen;
                     break;
                  case CharacterType.Chris:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneChris;
                     break;
                  case CharacterType.Bruno:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneBruno;
                     break;
                  case CharacterType.Alex:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneAlex;
                     break;
                  case CharacterType.Abobo:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneAbobo;
                     break;
                  case CharacterType.Luchador:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneLuchador;
                     break;
                  case CharacterType.Warlock:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneWarlock;
                     break;
                  case CharacterType.Vixen:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneVixen;
                     break;
                  case CharacterType.Thug:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneThug;
                     break;
                  case CharacterType.Roid:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneRoid;
                     break;
                  case CharacterType.RichKid:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneRichKid;
                     break;
                  case CharacterType.Nerd:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneNerd;
                     break;
                  case CharacterType.Bomber:
                     act3Enemies |= InternalFlags.Act3Enemies.CloneBomber;
                     break;
               }
            }
            else
            {
               switch (enemyType)
               {
                  case CharacterType.Abobo:
                     // An Abobo hit without an AboboType sets the Abobos Clone bit. A value
                     // outside the three listed types sets nothing.
                     if(aboboType != null)
                     {
                        switch(aboboType)
                        {
                           case AboboType.White: abobos |= InternalFlags.Abobos.White; break;
                           case AboboType.Green: abobos |= InternalFlags.Abobos.Green; break;
                           case AboboType.Black: abobos |= InternalFlags.Abobos.Black; break;
                        }
                     }
                     else
                        abobos |= InternalFlags.Abobos.Clone;
                     break;
                  case CharacterType.Danny:
                     backers |= InternalFlags.Backers.Danny;
                     break;
                  case CharacterType.Dallaria:
                     backers |= InternalFlags.Backers.Dallaria;
                     break;
                  case CharacterType.John:
                     backers |= InternalFlags.Backers.John;
                     break;
                  case CharacterType.Lawrence:
                     backers |= InternalFlags.Backers.Lawrence;
                     break;
                  case CharacterType.Kevin:
                     backers |= InternalFlags.Backers.Kevin;
                     break;
                  case CharacterType.Mel:
                     backers |= InternalFlags.Backers.Mel;
                     break;
                  // The Derrick type counts toward the Act2 set here, not toward the backers set.
                  case CharacterType.Derrick:
                     act2Enemies |= InternalFlags.Act2Enemies.Derrick;
                     break;
                  case CharacterType.Ivan:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Ivan;
                     break;
                  case CharacterType.Otis:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Otis;
                     break;
                  case CharacterType.Tex:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Tex;
                     break;
                  case CharacterType.Andy:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Andy;
                     break;
                  case CharacterType.Randy:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Randy;
                     break;
                  case CharacterType.Simon:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Simon;
                     break;
                  case CharacterType.Ether:
                     act1Enemies |= InternalFlags.Act1Enemies.Ether;
                     break;
                  case CharacterType.PinkBee:
                     act1Enemies |= InternalFlags.Act1Enemies.PinkBee;
                     break;
                  case CharacterType.PurpleBee:
                     act1Enemies |= InternalFlags.Act1Enemies.PurpleBee;
                     break;
                  case CharacterType.Calvin:
                     act1Enemies |= InternalFlags.Act1Enemies.Calvin;
                     break;
                  case CharacterType.Coach:
                     act1Enemies |= InternalFlags.Act1Enemies.Coach;
                     break;
                  case CharacterType.Slick:
                     act1Enemies |= InternalFlags.Act1Enemies.Slick;
                     break;
                  case CharacterType.Alexis:
                     act2Enemies |= InternalFlags.Act2Enemies.Alexis;
                     break;
                  case CharacterType.Adam:
                     act2Enemies |= InternalFlags.Act2Enemies.Adam;
                     break;
                  case CharacterType.Wes:
                     act2Enemies |= InternalFlags.Act2Enemies.Wes;
                     break;
                  case CharacterType.Me:
                     act3Enemies |= InternalFlags.Act3Enemies.Me;
                     break;
                  case CharacterType.Proto:
                     act3Enemies |= InternalFlags.Act3Enemies.Proto;
                     break;
                  case CharacterType.DoctorD:
                     act3Enemies |= InternalFlags.Act3Enemies.DoctorD;
                     break;
                  case CharacterType.Squid:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Squid;
                     break;
                  case CharacterType.Cowboy:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Cowboy;
                     break;
                  case CharacterType.Plague:
                     flashbackEnemies |= InternalFlags.FlashbackEnemies.Plague;
                     break;
                  case CharacterType.Bomber:
                     act1Enemies |= InternalFlags.Act1Enemies.Bomber;
                     break;
                  case CharacterType.Luchador:
                     act1Enemies |= InternalFlags.Act1Enemies.Luchador;
                     break;
                  case CharacterType.Nerd:
                     act1Enemies |= InternalFlags.Act1Enemies.Nerd;
                     break;
                  case CharacterType.Roid:
                     act1Enemies |= InternalFlags.Act1Enemies.Roid;
                     break;
                  case CharacterType.Thug:
                     act1Enemies |= InternalFlags.Act1Enemies.Thug;
                     break;
                  case CharacterType.Warlock:
                     act1Enemies |= InternalFlags.Act1Enemies.Warlock;
                     break;
                  case CharacterType.RichKid:
                     act2Enemies |= InternalFlags.Act2Enemies.RichKid;
                     break;
                  case CharacterType.Vixen:
                     act2Enemies |= InternalFlags.Act2Enemies.Vixen;
                     break;
                  case CharacterType.Agent:
                     act3Enemies |= InternalFlags.Act3Enemies.Agent;
                     break;
                  case CharacterType.FistCop:
                     cops |= InternalFlags.Cops.FistCop;
                     break;
                  case CharacterType.BatonCop:
                     cops |= InternalFlags.Cops.BatonCop;
                     break;
                  case CharacterType.GasCop:
                     cops |= InternalFlags.Cops.GasCop;
                     break;
                  case CharacterType.ShieldCop:
                     cops |= InternalFlags.Cops.ShieldCop;
                     break;
               }
            }

            // All seven are written even when the hit changed nothing.
            storage.SetStat(Symbols.BringEmOn + "_Flashback", (short)flashbackEnemies);
            storage.SetStat(Symbols.BringEmOn + "_Act1", (int)act1Enemies);
            storage.SetStat(Symbols.BringEmOn + "_Act2", (byte)act2Enemies);
            storage.SetStat(Symbols.BringEmOn + "_Act3", (int)act3Enemies);
            storage.SetStat(Symbols.BringEmOn + "_Backers", (byte)backers);
            storage.SetStat(Symbols.BringEmOn + "_Cops", (byte)cops);
            storage.SetStat(Symbols.BringEmOn + "_Abobos", (byte)abobos);

            // Example: if only the Ivan bit and the FistCop bit are set anywhere, the total is 1 +
            // 1 = 2.
            int bits = 0;
            bits += IntegerExtensions.CountBitsSet((short)flashbackEnemies);
            bits += IntegerExtensions.CountBitsSet((int)act1Enemies);
            bits += IntegerExtensions.CountBitsSet((byte)act2Enemies);
            bits += IntegerExtensions.CountBitsSet((int)act3Enemies);
            bits += IntegerExtensions.CountBitsSet((byte)backers);
            bits += IntegerExtensions.CountBitsSet((byte)cops);
            bits += IntegerExtensions.CountBitsSet((byte)abobos);

            // Overwrites BringEmOn with the recomputed total rather than adding to it.
            storage.SetStat(Symbols.BringEmOn, bits);
         }
      }

      /// <summary>
      /// Uses the same mask-and-count pattern as the backers collection, with eight possible books,
      /// so the count runs from 0 to 8. Character types with no HiddenBooks member leave the mask
      /// unchanged.
      /// </summary>
      public void RegisterHiddenBookFound(int player, CharacterType bookOwner, UpdateContext updateContext)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.BookClub + Symbols.Internal;
            InternalFlags.HiddenBooks bits = (InternalFlags.HiddenBooks)(byte)storage.ReadStatInt32(statName);
            switch (bookOwner)
            {
               case CharacterType.Alex:
                  bits |= InternalFlags.HiddenBooks.Alex;
                  break;
               case CharacterType.Bruno:
                  bits |= InternalFlags.HiddenBooks.Bruno;
                  break;
               case CharacterType.Glen:
                  bits |= InternalFlags.HiddenBooks.Glen;
                  break;
               case CharacterType.Mike:
                  bits |= InternalFlags.HiddenBooks.Mike;
                  break;
               case CharacterType.Paul:
                  bits |= InternalFlags.HiddenBooks.Paul;
                  break;
               case CharacterType.Provie:
                  bits |= InternalFlags.HiddenBooks.Provie;
                  break;
               case CharacterType.Rudy:
                  bits |= InternalFlags.HiddenBooks.Rudy;
                  break;
               case CharacterType.Ryan:
                  bits |= InternalFlags.HiddenBooks.Ryan;
                  break;
            }
            storage.SetStat(statName, (byte)bits);
            // A book found a second time leaves the count where it was.
            storage.SetStat(Symbols.BookClub, IntegerExtensions.CountBitsSet((byte)bits));
         }
      }

      /// <summary>
      /// Adds up fence time across all local players, with the latch letting only the first
      /// qualifying call in a frame count. Every 180 counted frames add 0.05 to the float
      /// Cliffhanger stat, so 20 such blocks (3600 frames) add 1.0. The counter is not reset when a
      /// player leaves the fence, so separate stints add together.
      /// </summary>
      public void RegisterOnAFenceThisFrame(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player) && !this.onAFenceThisFrame)
         {
            this.onAFenceThisFrame = true;
            this.fenceFrames++;
            if (this.fenceFrames >= 180)
            {
               this.fenceFrames = 0;
               storage.AddToStat(Symbols.Cliffhanger, 0.05f);
            }
         }
      }

      /// <summary>
      /// A one-shot unlock.
      /// </summary>
      public void RegisterWhippedAnAnimal(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.Achieve(Symbols.LionTamer);
         }
      }

      /// <summary>
      /// Also a one-shot unlock.
      /// </summary>
      public void RegisterAllPlayerMovesUnlocked(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.Achieve(Symbols.FullyLoaded);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterLastChance(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.YouBastards);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterNerdDefeatedWithProjectile(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.Kryptonite);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterAgentCloneDefeated(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.DoubleAgent);
         }
      }

      /// <summary>
      /// Records which of the six flashback bosses in bits 0-5 had a fight interrupted, and
      /// publishes a count from 0 to 6. Other character types leave the mask unchanged.
      /// </summary>
      public void RegisterBossFightInterrupted(int player, CharacterType characterType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.TheGoodOldDays + Symbols.Internal;
            InternalFlags.FlashbackEnemies bits = (InternalFlags.FlashbackEnemies)(short)storage.ReadStatInt32(statName);
            switch (characterType)
            {
               case CharacterType.Ivan:
                  bits |= InternalFlags.FlashbackEnemies.Ivan;
                  break;
               case CharacterType.Otis:
                  bits |= InternalFlags.FlashbackEnemies.Otis;
                  break;
               case CharacterType.Tex:
                  bits |= InternalFlags.FlashbackEnemies.Tex;
                  break;
               case CharacterType.Andy:
                  bits |= InternalFlags.FlashbackEnemies.Andy;
                  break;
               case CharacterType.Randy:
                  bits |= InternalFlags.FlashbackEnemies.Randy;
                  break;
               case CharacterType.Simon:
                  bits |= InternalFlags.FlashbackEnemies.Simon;
                  break;
            }
            storage.SetStat(statName, (short)bits);
            storage.SetStat(Symbols.TheGoodOldDays, IntegerExtensions.CountBitsSet((short)bits));
         }
      }

      /// <summary>
      /// A null aboboType means Clone (bit 3), the same rule RegisterEnemyHit uses for an Abobo hit
      /// that is not a clone. The published count runs from 0 to 4.
      /// </summary>
      public void RegisterAboboDefeated(int player, AboboType? aboboType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.EqualOpportunityDestroyer + Symbols.Internal;
            InternalFlags.Abobos bits = (InternalFlags.Abobos)(byte)storage.ReadStatInt32(statName);
            if (aboboType == null)
            {
               bits |= InternalFlags.Abobos.Clone;
            }
            else
            {
               switch (aboboType.Value)
               {
                  case AboboType.White:
                     bits |= InternalFlags.Abobos.White;
                     break;
                  case AboboType.Green:
                     bits |= InternalFlags.Abobos.Green;
                     break;
                  case AboboType.Black:
                     bits |= InternalFlags.Abobos.Black;
                     break;
               }
            }
            storage.SetStat(statName, (byte)bits);
            storage.SetStat(Symbols.EqualOpportunityDestroyer, IntegerExtensions.CountBitsSet((byte)bits));
         }
      }

      /// <summary>
      /// The soda type's name becomes the counter's key suffix, and the total is then rebuilt from
      /// scratch.
      /// </summary>
      public void RegisterDrinkSoda(int player, SodaType sodaType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.Programmer + "_" + sodaType.ToString());
            UpdateProgrammer();
         }
      }

      /// <summary>
      /// Adds the four colour counters and overwrites Programmer with the sum. Counters stored
      /// under any other suffix are not part of the total. Example: 3 green, 2 red, 0 purple and 1
      /// orange give 6.
      /// </summary>
      private void UpdateProgrammer()
      {
         int green = storage.ReadStatInt32(Symbols.Programmer + "_Green");
         int red = storage.ReadStatInt32(Symbols.Programmer + "_Red");
         int purple = storage.ReadStatInt32(Symbols.Programmer + "_Purple");
         int orange = storage.ReadStatInt32(Symbols.Programmer + "_Orange");

         storage.SetStat(Symbols.Programmer, green + red + purple + orange);
      }

      /// <summary>
      /// A one-shot unlock.
      /// </summary>
      public void RegisterAllHideoutSwagPurchased(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.Achieve(Symbols.CollegeLife);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterDiedInPit(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.HereForTheFun);
         }
      }

      /// <summary>
      /// tags is parsed against CoinGivingObjectsTags with Enum.TryParse. This overload is
      /// case-sensitive and also accepts comma-separated names or a number. If parsing fails the
      /// mask is unchanged, but both stats are still written. Example: "HealthClub1" sets bit 20,
      /// and the published value is the number of set bits.
      /// </summary>
      public void RegisterCoinObjectImpact(int player, string tags)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.ShowMeTheMoney + Symbols.Internal;
            InternalFlags.CoinGivingObjectsTags bits = (InternalFlags.CoinGivingObjectsTags)storage.ReadStatInt32(statName);

            InternalFlags.CoinGivingObjectsTags tag;
            if(Enum.TryParse(tags, out tag))
            {
               bits |= tag;
            }
            storage.SetStat(statName, (int)bits);
            storage.SetStat(Symbols.ShowMeTheMoney, IntegerExtensions.CountBitsSet((int)bits));
         }
      }

      /// <summary>
      /// Takes no player index: the height counts whenever any player is enabled. Heights of 0 or 1
      /// are dropped, and larger heights are passed to SetStat as the Toddler value itself rather
      /// than added to it.
      /// </summary>
      public void RegisterStackedObjectHeight(int height)
      {
         if (height <= 1)
            return;
         if (this.validPlayerBits != 0)
         {
            storage.SetStat(Symbols.Toddler, height);
         }
      }

      /// <summary>
      /// Weapon bonuses and character bonuses live in separate masks, so the same boss can score
      /// once in each. UpdateHamlet then adds the two counts together.
      /// </summary>
      public void RegisterWeaponStoryBonus(int player, CharacterType bossType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {

            string statName = Symbols.Hamlet + "_Weapon";
            // Read without an explicit short cast and written back as a short below. Only bits
            // 0-14 are ever set here.
            InternalFlags.BossStoryBonuses bonuses = (InternalFlags.BossStoryBonuses)storage.ReadStatInt32(statName);
            bonuses = AddToBonus(bossType, bonuses);
            storage.SetStat(statName, (short)bonuses);
            UpdateHamlet();
         }
      }
      /// <summary>
      /// Same steps as RegisterWeaponStoryBonus, applied to the character mask.
      /// </summary>
      public void RegisterCharacterStoryBonus(int player, CharacterType bossType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {

            string statName = Symbols.Hamlet + "_Character";
            InternalFlags.BossStoryBonuses bonuses = (InternalFlags.BossStoryBonuses)storage.ReadStatInt32(statName);
            bonuses = AddToBonus(bossType, bonuses);
            storage.SetStat(statName, (short)bonuses);
            UpdateHamlet();
         }
      }

      /// <summary>
      /// Maps a boss type to its BossStoryBonuses bit and returns the updated mask. Types with no
      /// case return the mask unchanged. The Luchador type sets the Bees bit.
      /// </summary>
      private static InternalFlags.BossStoryBonuses AddToBonus(CharacterType bossType, InternalFlags.BossStoryBonuses bonuses)
      {
         switch (bossType)
         {
            case CharacterType.DoctorD:
               bonuses |= InternalFlags.BossStoryBonuses.DoctorD;
               break;
            case CharacterType.Me:
               bonuses |= InternalFlags.BossStoryBonuses.Me;
               break;
            case CharacterType.Abobo:
               bonuses |= InternalFlags.BossStoryBonuses.Abobo;
               break;
            case CharacterType.PurpleBee:
               bonuses |= InternalFlags.BossStoryBonuses.PurpleBee;
               break;
            case CharacterType.PinkBee:
               bonuses |= InternalFlags.BossStoryBonuses.PinkBee;
               break;
            case CharacterType.Calvin:
               bonuses |= InternalFlags.BossStoryBonuses.Calvin;
               break;
            case CharacterType.Coach:
               bonuses |= InternalFlags.BossStoryBonuses.Coach;
               break;
            case CharacterType.Ether:
               bonuses |= InternalFlags.BossStoryBonuses.Ether;
               break;
            case CharacterType.Slick:
               bonuses |= InternalFlags.BossStoryBonuses.Slick;
               break;
            case CharacterType.Alexis:
               bonuses |= InternalFlags.BossStoryBonuses.Alexis;
               break;
            case CharacterType.Wes:
               bonuses |= InternalFlags.BossStoryBonuses.Wes;
               break;
            case CharacterType.Proto:
               bonuses |= InternalFlags.BossStoryBonuses.Proto;
               break;
            case CharacterType.Derrick:
               bonuses |= InternalFlags.BossStoryBonuses.Derrick;
               break;
            case CharacterType.Adam:
               bonuses |= InternalFlags.BossStoryBonuses.Adam;
               break;
            case CharacterType.Luchador:
               bonuses |= InternalFlags.BossStoryBonuses.Bees;
               break;
         }
         return bonuses;
      }

      /// <summary>
      /// The total is the set bits of both masks, from 0 to 30, so a boss present in both counts
      /// twice. Example: a weapon mask of 0b11 and a character mask of 0b1 give 3.
      /// </summary>
      private void UpdateHamlet()
      {
         var weapon = (InternalFlags.BossStoryBonuses)storage.ReadStatInt32(Symbols.Hamlet + "_Weapon");
         var characer = (InternalFlags.BossStoryBonuses)storage.ReadStatInt32(Symbols.Hamlet + "_Character");
         int totalBits = IntegerExtensions.CountBitsSet((short)weapon) + IntegerExtensions.CountBitsSet((short)characer);
         storage.SetStat(Symbols.Hamlet, totalBits);
      }

      /// <summary>
      /// Each kind keeps its own counter, and UpdateChunkyMonkey republishes their sum.
      /// </summary>
      public void RegisterMikeBarf(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.ChunkyMonkey + "_Mike");
            UpdateChunkyMonkey();
         }
      }
      public void RegisterProvieBarf(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.ChunkyMonkey + "_Provie");
            UpdateChunkyMonkey();
         }
      }

      /// <summary>
      /// Example: 4 on one counter and 1 on the other publish 5.
      /// </summary>
      private void UpdateChunkyMonkey()
      {
         int mike = storage.ReadStatInt32(Symbols.ChunkyMonkey + "_Mike");
         int provie = storage.ReadStatInt32(Symbols.ChunkyMonkey + "_Provie");

         storage.SetStat(Symbols.ChunkyMonkey, mike + provie);
      }

      /// <summary>
      /// Takes no player index: the win counts for the given hero whenever any player is enabled.
      /// The twelve-hero mask makes the count run from 0 to 12, and winning again with the same
      /// hero leaves it unchanged.
      /// </summary>
      public void RegisterWonTheGame(CharacterType characterType)
      {
         if (this.validPlayerBits != 0)
         {
            string statName = Symbols.Paparazzi + Symbols.Internal;
            InternalFlags.Heroes heroes = (InternalFlags.Heroes)(short)storage.ReadStatInt32(statName);

            switch (characterType)
            {
               case CharacterType.Alex:
                  heroes |= InternalFlags.Heroes.Alex;
                  break;
               case CharacterType.Bruno:
                  heroes |= InternalFlags.Heroes.Bruno;
                  break;
               case CharacterType.Chris:
                  heroes |= InternalFlags.Heroes.Chris;
                  break;
               case CharacterType.Glen:
                  heroes |= InternalFlags.Heroes.Glen;
                  break;
               case CharacterType.Kunio:
                  heroes |= InternalFlags.Heroes.Kunio;
                  break;
               case CharacterType.Mike:
                  heroes |= InternalFlags.Heroes.Mike;
                  break;
               case CharacterType.Paul:
                  heroes |= InternalFlags.Heroes.Paul;
                  break;
               case CharacterType.Provie:
                  heroes |= InternalFlags.Heroes.Provie;
                  break;
               case CharacterType.Riki:
                  heroes |= InternalFlags.Heroes.Riki;
                  break;
               case CharacterType.Rudy:
                  heroes |= InternalFlags.Heroes.Rudy;
                  break;
               case CharacterType.Ryan:
                  heroes |= InternalFlags.Heroes.Ryan;
                  break;
               case CharacterType.Wes:
                  heroes |= InternalFlags.Heroes.Wes;
                  break;
            }
            storage.SetStat(statName, (short)heroes);
            storage.SetStat(Symbols.Paparazzi, IntegerExtensions.CountBitsSet((short)heroes));
         }
      }

      public void RegisterHomeRun(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.PunchEmAllJoe);
         }
      }

      /// <summary>
      /// Each hero keeps its own counter, and UpdateCompletionist republishes their sum.
      /// </summary>
      public void RegisterFinishedFlashbackAsKunio(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.Completionist + "_Kunio");
            UpdateCompletionist();
         }

      }
      public void RegisterFinishedFlashbackAsRiki(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.Completionist + "_Riki");
            UpdateCompletionist();
         }

      }

      /// <summary>
      /// Example: 2 finishes with one hero and 1 with the other publish 3.
      /// </summary>
      private void UpdateCompletionist()
      {
         int kunio = storage.ReadStatInt32(Symbols.Completionist + "_Kunio");
         int riki = storage.ReadStatInt32(Symbols.Completionist + "_Riki");

         storage.SetStat(Symbols.Completionist, kunio + riki);
      }

      public void RegisterSnowballDefeat(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.LetItSnow);
         }
      }

      /// <summary>
      /// Same twelve-hero mask as RegisterWonTheGame, but gated on the reporting player and stored
      /// under BummerCity.
      /// </summary>
      public void RegisterBumSeen(int player, CharacterType characterType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            string statName = Symbols.BummerCity + Symbols.Internal;
            InternalFlags.Heroes heroes = (InternalFlags.Heroes)(short)storage.ReadStatInt32(statName);

            switch (characterType)
            {
               case CharacterType.Alex:
                  heroes |= InternalFlags.Heroes.Alex;
                  break;
               case CharacterType.Bruno:
                  heroes |= InternalFlags.Heroes.Bruno;
                  break;
               case CharacterType.Chris:
                  heroes |= InternalFlags.Heroes.Chris;
                  break;
               case CharacterType.Glen:
                  heroes |= InternalFlags.Heroes.Glen;
                  break;
               case CharacterType.Kunio:
                  heroes |= InternalFlags.Heroes.Kunio;
                  break;
               case CharacterType.Mike:
                  heroes |= InternalFlags.Heroes.Mike;
                  break;
               case CharacterType.Paul:
                  heroes |= InternalFlags.Heroes.Paul;
                  break;
               case CharacterType.Provie:
                  heroes |= InternalFlags.Heroes.Provie;
                  break;
               case CharacterType.Riki:
                  heroes |= InternalFlags.Heroes.Riki;
                  break;
               case CharacterType.Rudy:
                  heroes |= InternalFlags.Heroes.Rudy;
                  break;
               case CharacterType.Ryan:
                  heroes |= InternalFlags.Heroes.Ryan;
                  break;
               case CharacterType.Wes:
                  heroes |= InternalFlags.Heroes.Wes;
                  break;
            }
            storage.SetStat(statName, (short)heroes);
            storage.SetStat(Symbols.BummerCity, IntegerExtensions.CountBitsSet((short)heroes));
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterPitfall(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.Pitfall);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterPlayerDefeated(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.DejaVu);
         }
      }

      /// <summary>
      /// A one-shot unlock.
      /// </summary>
      public void RegisterAteOctopusRollOnOctopusBridge(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.Achieve(Symbols.Octoboss);
         }
      }

      /// <summary>
      /// Works like RegisterDefeatedBackerWithSpecialMove, but this switch also handles the 64
      /// flag, so the published count runs from 0 to 7.
      /// </summary>
      public void RegisterTauntAttemptInterrupted(int player, CharacterType characterType)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {

            string statName = Symbols.DishonorablyDischarged + Symbols.Internal;
            InternalFlags.Backers bits = (InternalFlags.Backers)(byte)storage.ReadStatInt32(statName);
            switch (characterType)
            {
               case CharacterType.Danny:
                  bits |= InternalFlags.Backers.Danny;
                  break;
               case CharacterType.Dallaria:
                  bits |= InternalFlags.Backers.Dallaria;
                  break;
               case CharacterType.John:
                  bits |= InternalFlags.Backers.John;
                  break;
               case CharacterType.Lawrence:
                  bits |= InternalFlags.Backers.Lawrence;
                  break;
               case CharacterType.Kevin:
                  bits |= InternalFlags.Backers.Kevin;
                  break;
               case CharacterType.Mel:
                  bits |= InternalFlags.Backers.Mel;
                  break;
               case CharacterType.Derrick:
                  bits |= InternalFlags.Backers.Derrick;
                  break;
            }
            storage.SetStat(statName, (byte)bits);
            storage.SetStat(Symbols.DishonorablyDischarged, IntegerExtensions.CountBitsSet((byte)bits));
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterPoopStun(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.AvianRevenge);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterSunkBasketball(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.HesOnFire);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterSunkDodgeball(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.FromDowntown);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterHeavyBagHit(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.FocusedWarrior);
         }
      }

      /// <summary>
      /// A plain counter, one per call.
      /// </summary>
      public void RegisterGroupSauna(int player)
      {
         if (this.IsThisAPlayerWhoIsPlayingLocally(player))
         {
            storage.IncrementStat(Symbols.HeyBigSpender);
         }
      }
   }
}
