/*
 * Builds the game's fixed lookup tables: character symbols, per-character move lists, dojo and
 * shop item arrays, UI animation sets and world-map markers. Move lists go into one shared
 * List<MoveInfo>, and a MoveListIndex per character records the start and count of that
 * character's slice. Shop and dojo rows come from RPG as object[][] tables; each row is converted
 * column by column, then stamped with its shop and array position. LoadUIAnimations must run
 * before LoadMapSubways and LoadMapHideouts, because both read attachment points from the
 * worldMapScreen animation it assigns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Story;
using Pixel3D;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine
{
    public partial class Definitions
    {
        /// <summary>
        /// Maps a CharacterType to its Symbols string. The mapping is not one-to-one: Kunio and
        /// Adam both return Symbols.Alex, and Riki returns Symbols.Ryan, so a symbol cannot be
        /// turned back into a single type. Any value without a case, including an enum member added
        /// later without a case here, throws ArgumentOutOfRangeException instead of returning a
        /// default.
        /// </summary>
        public static string GetSymbol(CharacterType type)
        {
            switch (type)
            {
                case CharacterType.Alex:
                    return Symbols.Alex;
                case CharacterType.Bruno:
                    return Symbols.Bruno;
                case CharacterType.Chris:
                    return Symbols.Chris;
                case CharacterType.Glen:
                    return Symbols.Glen;
                case CharacterType.Kunio:
                    return Symbols.Alex;
                case CharacterType.Mike:
                    return Symbols.Mike;
                case CharacterType.Paul:
                    return Symbols.Paul;
                case CharacterType.Provie:
                    return Symbols.Provie;
                case CharacterType.Alexis:
                    return Symbols.Alexis;
                case CharacterType.Riki:
                    return Symbols.Ryan;
                case CharacterType.Rudy:
                    return Symbols.Rudy;
                case CharacterType.Ryan:
                    return Symbols.Ryan;
                case CharacterType.Wes:
                    return Symbols.Wes;
                case CharacterType.Agent:
                    return Symbols.Agent;
                case CharacterType.Danny:
                    return Symbols.Danny;
                case CharacterType.Dallaria:
                    return Symbols.Dallaria;
                case CharacterType.John:
                    return Symbols.John;
                case CharacterType.Lawrence:
                    return Symbols.Lawrence;
                case CharacterType.Kevin:
                    return Symbols.Kevin;
                case CharacterType.Mel:
                    return Symbols.Mel;
                case CharacterType.Derrick:
                    return Symbols.Derrick;
                case CharacterType.Bomber:
                    return Symbols.Bomber;
                case CharacterType.Luchador:
                    return Symbols.Luchador;
                case CharacterType.Nerd:
                    return Symbols.Nerd;
                case CharacterType.RichKid:
                    return Symbols.RichKid;
                case CharacterType.Roid:
                    return Symbols.Roid;
                case CharacterType.Vixen:
                    return Symbols.Vixen;
                case CharacterType.Squid:
                    return Symbols.Squid;
                case CharacterType.Cowboy:
                    return Symbols.Cowboy;
                case CharacterType.Plague:
                    return Symbols.Plague;
                case CharacterType.Warlock:
                    return Symbols.Warlock;
                case CharacterType.Abobo:
                    return Symbols.Abobo;
                case CharacterType.Adam:
                    return Symbols.Alex;
                case CharacterType.Andy:
                    return Symbols.Andy;
                case CharacterType.Calvin:
                    return Symbols.Calvin;
                case CharacterType.Coach:
                    return Symbols.Coach;
                case CharacterType.DoctorD:
                    return Symbols.DoctorD;
                case CharacterType.Ether:
                    return Symbols.Ether;
                case CharacterType.Ivan:
                    return Symbols.Ivan;
                case CharacterType.Me:
                    return Symbols.Me;
                case CharacterType.Otis:
                    return Symbols.Otis;
                case CharacterType.PinkBee:
                    return Symbols.PinkBee;
                case CharacterType.PurpleBee:
                    return Symbols.PurpleBee;
                case CharacterType.Randy:
                    return Symbols.Randy;
                case CharacterType.Simon:
                    return Symbols.Simon;
                case CharacterType.Slick:
                    return Symbols.Slick;
                case CharacterType.Tex:
                    return Symbols.Tex;
                case CharacterType.FistCop:
                    return Symbols.FistCop;
                case CharacterType.BatonCop:
                    return Symbols.BatonCop;
                case CharacterType.GasCop:
                    return Symbols.GasCop;
                case CharacterType.ShieldCop:
                    return Symbols.ShieldCop;
                case CharacterType.Proto:
                    return Symbols.Proto;
                case CharacterType.Dummy:
                    return Symbols.Dummy;
                case CharacterType.Thug:
                    return Symbols.Thug;
                case CharacterType.Zombie:
                    return Symbols.Zombie;
                case CharacterType.Sentinel:
                    return Symbols.Sentinel;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fills both out lists by calling AddMoveListFor once per character. Each call appends
        /// that character's moves to the end of movesList and one MoveListIndex to
        /// movesListIndices, so the call order fixes both the layout of the flat list and the order
        /// of the index entries. The generic argument picks whose states are scanned, while the
        /// CharacterType argument is what gets recorded, so one actor class can feed several types.
        /// </summary>
        private void LoadMovesLists(out List<MoveInfo> movesList, out List<MoveListIndex> movesListIndices)
        {
            // Both lists are created fresh here, so the results depend only on the calls below.
            movesList = new List<MoveInfo>();
            movesListIndices = new List<MoveListIndex>();

            AddMoveListFor<IXNOLIX.Engine.Actors.Heroes.Alex>(CharacterType.Alex, movesList, movesListIndices);
            AddMoveListFor<Glen>(CharacterType.Glen, movesList, movesListIndices);
            AddMoveListFor<Bruno>(CharacterType.Bruno, movesList, movesListIndices);
            AddMoveListFor<Chris>(CharacterType.Chris, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Kunio>(CharacterType.Kunio, movesList, movesListIndices);
            AddMoveListFor<Mike>(CharacterType.Mike, movesList, movesListIndices);
            AddMoveListFor<Paul>(CharacterType.Paul, movesList, movesListIndices);
            AddMoveListFor<Provie>(CharacterType.Provie, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.Alexis>(CharacterType.Alexis, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Riki>(CharacterType.Riki, movesList, movesListIndices);
            AddMoveListFor<Rudy>(CharacterType.Rudy, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Heroes.Ryan>(CharacterType.Ryan, movesList, movesListIndices);
            AddMoveListFor<Wes>(CharacterType.Wes, movesList, movesListIndices);
            AddMoveListFor<Agent>(CharacterType.Agent, movesList, movesListIndices);
            // The seven Backer types scan the same states, but each gets its own copy of the moves
            // under its own CharacterType. AddMoveListFor uses that type to keep KnifeEdge only
            // for Derrick.
            AddMoveListFor<Backer>(CharacterType.Danny, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.Dallaria, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.John, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.Lawrence, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.Kevin, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.Mel, movesList, movesListIndices);
            AddMoveListFor<Backer>(CharacterType.Derrick, movesList, movesListIndices);
            AddMoveListFor<Bomber>(CharacterType.Bomber, movesList, movesListIndices);
            AddMoveListFor<Luchador>(CharacterType.Luchador, movesList, movesListIndices);
            AddMoveListFor<Nerd>(CharacterType.Nerd, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Gangs.RichKid>(CharacterType.RichKid, movesList, movesListIndices);
            AddMoveListFor<Roid>(CharacterType.Roid, movesList, movesListIndices);
            AddMoveListFor<Vixen>(CharacterType.Vixen, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Squid>(CharacterType.Squid, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Cowboy>(CharacterType.Cowboy, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Plague>(CharacterType.Plague, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Gangs.Warlock>(CharacterType.Warlock, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.Abobo>(CharacterType.Abobo, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.Adam>(CharacterType.Adam, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.OG.Andy>(CharacterType.Andy, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.Calvin>(CharacterType.Calvin, movesList, movesListIndices);
            AddMoveListFor<Coach>(CharacterType.Coach, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.DoctorD>(CharacterType.DoctorD, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.Ether>(CharacterType.Ether, movesList, movesListIndices);
            AddMoveListFor<Ivan>(CharacterType.Ivan, movesList, movesListIndices);
            AddMoveListFor<Me>(CharacterType.Me, movesList, movesListIndices);
            AddMoveListFor<Otis>(CharacterType.Otis, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.PurpleBee>(CharacterType.PurpleBee, movesList, movesListIndices);
            AddMoveListFor<IXNOLIX.Engine.Actors.Bosses.PinkBee>(CharacterType.PinkBee, movesList, movesListIndices);
            AddMoveListFor<Randy>(CharacterType.Randy, movesList, movesListIndices);
            AddMoveListFor<Simon>(CharacterType.Simon, movesList, movesListIndices);
            AddMoveListFor<Slick>(CharacterType.Slick, movesList, movesListIndices);
            AddMoveListFor<Tex>(CharacterType.Tex, movesList, movesListIndices);
            AddMoveListFor<Proto>(CharacterType.Proto, movesList, movesListIndices);
            AddMoveListFor<FistCop>(CharacterType.FistCop, movesList, movesListIndices);
            // ShieldCop reuses FistCop's states, so its slice holds the same moves tagged with
            // ShieldCop.
            AddMoveListFor<FistCop>(CharacterType.ShieldCop, movesList, movesListIndices);
            AddMoveListFor<BatonCop>(CharacterType.BatonCop, movesList, movesListIndices);
            AddMoveListFor<GasCop>(CharacterType.GasCop, movesList, movesListIndices);
            AddMoveListFor<Dummy>(CharacterType.Dummy, movesList, movesListIndices);
            AddMoveListFor<Zombie>(CharacterType.Zombie, movesList, movesListIndices);
            AddMoveListFor<Sentinel>(CharacterType.Sentinel, movesList, movesListIndices);
        }

        /// <summary>
        /// Scans every state that StateProvider reports for T and turns each listed attack into a
        /// MoveInfo. It then adds a few general entries, appends the whole set to moveList and
        /// records where it landed. Entries are collected in a HashSet using
        /// MoveInfo.MoveInfoComparer, so any two entries that comparer treats as equal appear once,
        /// and the recorded count is the size after that removal.
        /// </summary>
        private void AddMoveListFor<T>(CharacterType characterType, List<MoveInfo> moveList, List<MoveListIndex> moveListIndices)
        {
            // Can be null; the combo check below is skipped in that case.
            MoveTable moveTable = MoveTable.GetMoveTableForType(typeof(T));

            var allStates = StateProvider.GetAllStatesFor(typeof(T));

            // Taken before anything is appended, so it is the index of this character's first
            // entry in the shared list.
            var moveListStart = moveList.Count;


            // HashSet enumeration order is not part of its contract, so code reading a character's
            // slice should not depend on the position of a particular move within it.
            var moveSet = new HashSet<MoveInfo>(MoveInfo.MoveInfoComparer);
            // Set only when an AcroCircus entry is actually added to the set; it decides below
            // whether the generic DoubleJump entry is offered.
            bool replacedAcroCircus = false;

            foreach (var state in allStates)
            {
                // Only states implementing IAmAttacking are candidates; every other state is
                // skipped.
                var attackingState = state as IAmAttacking;

                if (attackingState != null)
                {
                    string symbol = attackingState.Symbol;

                    // States whose symbol ends in Fall or Land are dropped by suffix alone, and
                    // any state implementing IIgnoreMoveList opts out by type.
                    if (!symbol.EndsWith("Fall")
                        && !symbol.EndsWith("Land")
                        && !(attackingState is IIgnoreMoveList))
                    {
                        // Rolling is listed under the AcroCircus symbol, so the drawTag and the
                        // KnifeEdge and GroundPound checks below all see AcroCircus.
                        if (symbol == Symbols.Rolling)
                            symbol = Symbols.AcroCircus;

                        // unlockIndex comes from the state itself; the general entries added after
                        // the loop use -1 instead.
                        var moveInfo = new MoveInfo
                            {
                                characterType = characterType,
                                unlockIndex = attackingState.UnlockIndex,
                                drawTag = new TagSet(symbol)
                            };

                        // A ShoulderLiftState is tracked only so it stays out of the SpecialAttack
                        // category even if it implements IAmASpecialAttack.
                        bool isShoulderLift = false;
                        var grappleAttackState = state as ShoulderLiftState;
                        if (grappleAttackState != null)
                        {
                            isShoulderLift = true;
                        }


                        // Category flags are OR-ed together, so a state can be special, grapple
                        // and guard at once.
                        if (state is IAmASpecialAttack && !isShoulderLift)
                            moveInfo.category |= MoveListCategory.SpecialAttack;

                        if (state is IAmAGrappleAttack)
                            moveInfo.category |= MoveListCategory.Grapple;

                        // OnlyInAir and AlsoInAir come from the same test with opposite results,
                        // so exactly one of the two is set before the combo check.
                        if (state is AirAttackState)
                            moveInfo.category |= MoveListCategory.OnlyInAir;

                        if (!(state is AirAttackState))
                            moveInfo.category |= MoveListCategory.AlsoInAir;

                        if (state is IBlockHits)
                            moveInfo.category |= MoveListCategory.Guard;

                        // If the state has a prior move in the table (priorMoveIndex not 0xFF),
                        // the category is replaced, not combined. Every flag set above is
                        // discarded and the entry becomes a plain ComboList; for example, a
                        // grapple special with a prior move ends up as ComboList only.
                        if (moveTable != null)
                        {
                            // Array.IndexOf returns -1 when the state is not in the table, and the
                            // entry then keeps the flags computed above.
                            var stateIndex = Array.IndexOf(moveTable.states, state);

                            if (stateIndex > -1)
                            {
                                if (moveTable.priorMoveIndex[stateIndex] != 0xFF)
                                {
                                    moveInfo.category = MoveListCategory.ComboList;
                                }
                            }
                        }

                        // KnifeEdge is listed only for Derrick. Since all Backer types share the
                        // same states, this check is what separates Derrick's slice from the other
                        // six.
                        if (symbol == Symbols.KnifeEdge && characterType != CharacterType.Derrick)
                            continue;

                        // GroundPound is never listed, for any character.
                        if (symbol != Symbols.GroundPound)
                        {
                            if (symbol == Symbols.AcroCircus)
                                replacedAcroCircus = true;

                            moveSet.Add(moveInfo);
                        }
                    }
                }
            }

            // GrappleEscape and DownedEscape are added for every character, with unlockIndex -1
            // and category General. Example: 8 listed attacks with no AcroCircus and no duplicates
            // give 8 + GrappleEscape + DownedEscape + DoubleJump = 11 entries.
            moveSet.Add(new MoveInfo
            {
                characterType = characterType,
                unlockIndex = -1,
                drawTag = new TagSet(Symbols.GrappleEscape),
                category = MoveListCategory.General,
            });

            moveSet.Add(new MoveInfo
            {
                characterType = characterType,
                unlockIndex = -1,
                drawTag = new TagSet(Symbols.DownedEscape),
                category = MoveListCategory.General,
            });

            //acrobatic circus isn't "double jump", it's extra attacks that happen after your 2 jumps
            if (!replacedAcroCircus)
            {
                // A character whose Rolling state was listed as AcroCircus gets no DoubleJump, so
                // its slice is one entry shorter than it would otherwise be.
                moveSet.Add(new MoveInfo
                {
                    characterType = characterType,
                    unlockIndex = -1,
                    drawTag = new TagSet(Symbols.DoubleJump),
                    category = MoveListCategory.General,
                });
            }

            // Only DoctorD gets the extra Scramble entry. Its slice therefore holds three general
            // entries, or four if DoubleJump was also added.
            if (characterType == CharacterType.DoctorD)
            {
                moveSet.Add(new MoveInfo
                {
                    characterType = CharacterType.DoctorD,
                    unlockIndex = -1,
                    drawTag = new TagSet(Symbols.Scramble),
                    category = MoveListCategory.General,
                });
            }

            // Appending the set here is what places this character's entries at moveListStart. The
            // index entry written next must match, so nothing else may add to moveList between
            // these two steps.
            moveList.AddRange(moveSet);

            moveListIndices.Add(new MoveListIndex
            {
                characterType = characterType,
                start = moveListStart,
                count = moveSet.Count,
            });
        }

        /// <summary>
        /// Builds the five dojo tables in a fixed order. A dojo's position in the returned list is
        /// its position here, from RPG.ryomasDojo at 0 to RPG.hiddenBooks at 4.
        /// </summary>
        private static List<DojoItem[]> LoadDojoItems()
        {
            return new List<DojoItem[]>(5)
                       {
                           ToDojoItems(RPG.ryomasDojo),
                           ToDojoItems(RPG.suzusDojo),
                           ToDojoItems(RPG.bladesDojo),
                           ToDojoItems(RPG.merlinsDojo),
                           ToDojoItems(RPG.hiddenBooks),
                       };
        }

        private static DojoItem[] ToDojoItems(object[][] lines)
        {
            var items = new DojoItem[lines.Length];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = RPG.ToDojoItem(lines[i]);
                items[i].index = i;
            }

            return items;
        }

        /// <summary>
        /// Converts every shop table and returns the arrays in a fixed order. Each array's position
        /// in the list is its Add position below, for example carnitasWay at 0, pawnShop at 10 and
        /// story at 20.
        /// </summary>
        private static List<InventoryItem[]> LoadShopItems()
        {
            // Matches the 21 shops added below. It only presizes the list, but a new shop has to
            // be added both to the build steps and to the Add sequence.
            const int valueShopCount = 21;
            var allShops = new List<InventoryItem[]>(valueShopCount);

            // One StringBuilder is shared by every shop conversion, so each shop's header and
            // anything RPG.SetItemPrices appends accumulate in call order.
            var sb = new System.Text.StringBuilder();
            var carnitasWay = ToInventoryItems(RPG.carnitasWay, ShopType.CarnitasWay, sb);
            var leJambonCache = ToInventoryItems(RPG.leJambonCache, ShopType.LeJambonCache, sb);
            var chickenBurger = ToInventoryItems(RPG.chickenBurger, ShopType.ChickenBurger, sb);
            var maosSushi = ToInventoryItems(RPG.maosSushi, ShopType.MaosSushi, sb);
            var wannaSauna = ToInventoryItems(RPG.wannaSauna, ShopType.WannaSauna, sb);
            var yakuzaJacuzza = ToInventoryItems(RPG.yakuzaJacuzza, ShopType.YakuzaJacuzza, sb);
            var mervsBurger = ToInventoryItems(RPG.mervsBurger, ShopType.MervsBurger, sb);
            var bookface = ToInventoryItems(RPG.bookface, ShopType.Bookface, sb);
            var weemart = ToInventoryItems(RPG.weemart, ShopType.WeeMart, sb);
            var famousCoffee = ToInventoryItems(RPG.famousCoffee, ShopType.FamousCoffee, sb);
            // The pawn shop comes from RPG.LoadWeaponInventoryItems instead of a row table, so it
            // does not pass through ToInventoryItems here.
            var pawnShop = RPG.LoadWeaponInventoryItems(ShopType.PawnShop, sb);
            var catStore = ToInventoryItems(RPG.catStore, ShopType.CatStore, sb);
            var suitStore = ToInventoryItems(RPG.suitStore, ShopType.SuitStore, sb);
            var newgrounds = ToInventoryItems(RPG.newgrounds, ShopType.Newgrounds, sb);
            var geoffreysComics = ToInventoryItems(RPG.geoffreysComics, ShopType.GeoffreysComics, sb);
            var warpZone = ToInventoryItems(RPG.warpZone, ShopType.WarpZone, sb);
            var mechTech = ToInventoryItems(RPG.mechTech, ShopType.MechTech, sb);
            var recordShop = ToInventoryItems(RPG.recordShop, ShopType.RecordShop, sb);
            // Mini golf goes through LoadMiniGolf so its first item can carry a stored weapon.
            var miniGolf = LoadMiniGolf(sb);
            var popMachine = ToInventoryItems(RPG.popMachine, ShopType.PopMachine, sb);
            var story = ToInventoryItems(RPG.story, ShopType.Story, sb);

            // Each shop's list position is set by this Add order, not by the order the arrays were
            // built above; here the two orders match.
            allShops.Add(carnitasWay);
            allShops.Add(leJambonCache);
            allShops.Add(chickenBurger);
            allShops.Add(maosSushi);
            allShops.Add(wannaSauna);
            allShops.Add(yakuzaJacuzza);
            allShops.Add(mervsBurger);
            allShops.Add(bookface);
            allShops.Add(weemart);
            allShops.Add(famousCoffee);
            allShops.Add(pawnShop);
            allShops.Add(catStore);
            allShops.Add(suitStore);
            allShops.Add(newgrounds);
            allShops.Add(geoffreysComics);
            allShops.Add(warpZone);
            allShops.Add(mechTech);
            allShops.Add(recordShop);
            allShops.Add(miniGolf);
            allShops.Add(popMachine);
            allShops.Add(story);

            return allShops;
        }

        /// <summary>
        /// Requires RPG.miniGolf to have at least one row, because item 0 is written
        /// unconditionally; an empty table would throw IndexOutOfRangeException.
        /// </summary>
        private static InventoryItem[] LoadMiniGolf(System.Text.StringBuilder sb)
        {
            var miniGolf = ToInventoryItems(RPG.miniGolf, ShopType.MiniGolf, sb);
            miniGolf[0].storedWeapon = WeaponType.NumberOne_MiniGolf;
            return miniGolf;
        }

        /// <summary>
        /// Converts each row, stamps it with shopType and its array position, writes a shop header
        /// to sb, and then passes the whole array to RPG.SetItemPrices. The header goes in first,
        /// so anything SetItemPrices appends follows the matching shop line.
        /// </summary>
        private static InventoryItem[] ToInventoryItems(object[][] lines, ShopType shopType, System.Text.StringBuilder sb)
        {
            var items = new InventoryItem[lines.Length];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = ToInventoryItem(lines[i]);
                // shopType and index are set here rather than read from the row, so the row tables
                // carry neither.
                items[i].shopType = shopType;
                items[i].index = i;
            }

            sb.AppendFormat("Shop: {0}", shopType).AppendLine();

            RPG.SetItemPrices(items, sb);
            return items;
        }

        /// <summary>
        /// Reads a fixed 17-column row by position: 0 item tag, 1 to 3 flags, 4 hour, 5 to 11 byte
        /// stats, 12 and 13 short values, 14 effect tag, 15 price, 16 mustTakeout. A row with fewer
        /// than 17 entries throws IndexOutOfRangeException. Convert.ToByte throws OverflowException
        /// outside 0 to 255, so the byte columns cannot hold negatives, while stamina and
        /// specialPower, read as Int16, can.
        /// </summary>
        private static InventoryItem ToInventoryItem(object[] line)
        {
            var inventoryItem = new InventoryItem
            {
                itemTag = Convert.ToString(line[0]),
                consumable = Convert.ToBoolean(line[1]),
                takeout = Convert.ToBoolean(line[2]),
                drink = Convert.ToBoolean(line[3]),
                hour = Convert.ToByte(line[4]),
                strength = Convert.ToByte(line[5]),
                agility = Convert.ToByte(line[6]),
                defense = Convert.ToByte(line[7]),
                willPower = Convert.ToByte(line[8]),
                attack = Convert.ToByte(line[9]),
                throwing = Convert.ToByte(line[10]),
                weapon = Convert.ToByte(line[11]),
                stamina = Convert.ToInt16(line[12]),
                specialPower = Convert.ToInt16(line[13]),
                effectTag = Convert.ToString(line[14]),
                Price = Convert.ToInt32(line[15]),
                mustTakeout = Convert.ToBoolean(line[16]),
            };

            return inventoryItem;
        }

        /// <summary>
        /// Loads every cutscene and UI AnimationSet into instance fields through the given
        /// provider. worldMapScreen must be assigned before LoadMapSubways or LoadMapHideouts run,
        /// since both index into it.
        /// </summary>
        void LoadUIAnimations(IXNOLIX.Engine.AssetManagement.IAssetProvider assetManager)
        {
            this.cutsceneFlashbackIntro = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-flashback-intro");
            this.cutsceneFlashbackStart = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-flashback-start");
            this.cutsceneFlashbackEnd = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-flashback-end");
            this.cutsceneSlickMysteriousFigure = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-slick-mysterious-figure");
            this.cutsceneSlickEscape = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-slick-escape");
            this.cutsceneSlickEscapeSlow = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-slick-escape-slow");
            this.cutsceneSlickPrison = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-slick-prison");
            this.cutsceneMervWarning = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-merv-warning");
            this.cutsceneEndingAlexRyan = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-ending-alexryan");
            this.cutsceneEndingClassroom = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-ending-classroom");
            this.cutsceneEndingNewspaper = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-ending-newspaper");
            this.cutsceneEndingLeaving = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-ending-leaving");
            this.cutsceneEndingCredits = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-ending-credits");
            this.cutsceneSauna = assetManager.Load<AnimationSet>(@"cutscenes\cutscene-sauna");
            this.food = assetManager.Load<AnimationSet>(@"food");
            this.characterSelectScreen = assetManager.Load<AnimationSet>(@"ui\select_screen");
            this.arenaSelectScreen = assetManager.Load<AnimationSet>(@"ui\arena");
            this.pauseScreen = assetManager.Load<AnimationSet>(@"ui\pause-screen");
            this.saveGameScreen = assetManager.Load<AnimationSet>(@"ui\yearbook");
            this.titleIn = assetManager.Load<AnimationSet>(@"ui\title-in");
            this.titleIdle = assetManager.Load<AnimationSet>(@"ui\title-idle");
            this.bumperScreens = assetManager.Load<AnimationSet>(@"ui\bumpers");
            this.optionsScreen = assetManager.Load<AnimationSet>(@"ui\options");
            this.worldMapScreen = assetManager.Load<AnimationSet>(@"ui\world-map");
            this.lobbyScreen = assetManager.Load<AnimationSet>(@"ui\lobby");
            this.gameOverScreen = assetManager.Load<AnimationSet>(@"ui\game-over-screen");
            this.connectingScreen = assetManager.Load<AnimationSet>(@"ui\connecting-screen");

            this.hud = assetManager.Load<AnimationSet>(@"UI\hud");
            this.charms = assetManager.Load<AnimationSet>(@"UI\charms");
        }

        /// <summary>
        /// Builds the four subway markers. Positions come from named attachment points on the first
        /// frame of the untagged world-map animation, and each marker carries a predicate on sp
        /// that decides when it shows. At Act 0, or any Act of 3 or more, none of them show.
        /// </summary>
        List<MapLocationData> LoadMapSubways()
        {
            List<MapLocationData> datas = new List<MapLocationData>();
            // Only frame 0 of the untagged animation is read, so marker positions come from that
            // frame alone.
            var attachments = this.worldMapScreen[TagSet.Empty].Frames[0].incomingAttachments;

            // R1 and R4 show in Acts 1 and 2; for example, sp.Act == 1 passes both 1 > 0 and 1 <
            // 3.
            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.R1],
                isVisibleFunc = sp => sp.Act > 0 && sp.Act < 3,
            });

            // R2 and R3 show only in Act 2: Act 1 fails Act > 1, and Act 3 fails Act < 3.
            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.R2],
                isVisibleFunc = sp => sp.Act > 1 && sp.Act < 3,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.R3],
                isVisibleFunc = sp => sp.Act > 1 && sp.Act < 3,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.R4],
                isVisibleFunc = sp => sp.Act > 0 && sp.Act < 3,
            });

            return datas;
        }

        /// <summary>
        /// Builds the six hideout markers, H1 to H6, from the same world-map attachment frame as
        /// the subways. Each marker is gated by one flag on sp instead of by the Act, so it shows
        /// whenever that flag is true. List position follows H1 to H6.
        /// </summary>
        List<MapLocationData> LoadMapHideouts()
        {
            List<MapLocationData> datas = new List<MapLocationData>();
            var attachments = this.worldMapScreen[TagSet.Empty].Frames[0].incomingAttachments;

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H1],
                isVisibleFunc = sp => sp.mervWarningCutscenePlayed,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H2],
                isVisibleFunc = sp => sp.arrivedAtHideoutGarage,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H3],
                isVisibleFunc = sp => sp.arrivedAtForestCave,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H4],
                isVisibleFunc = sp => sp.arrivedAtCyndisHouse,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H5],
                isVisibleFunc = sp => sp.arrivedAtAutoShopInsideInAct1,
            });

            datas.Add(new MapLocationData
            {
                position = attachments[Symbols.H6],
                isVisibleFunc = sp => sp.arrivedAtHideoutHotel,
            });

            return datas;
        }
    }
}
