/*
 * Runs a player character each frame and holds that player's RPG stats, XP, move-unlock bits,
 * inventory and money. Update runs special-power recovery, pit respawn, inventory cycling, input
 * scrambling, rumble decay and standing-still tracking, then returns the input the character acts
 * on. CopyDataFromUnlock loads stats from the UnlockCollection entry for the hero type, and
 * CopyDataToUnlock writes them back; the backpack is shared between this controller and that entry
 * and holds both inventory slots and money. ConsumeInventoryItem applies an item's effects,
 * clamping each stat to a per-level cap from RPG.LevelCaps and reporting each change through
 * Speaker. Several getters map willpower, defense, agility, strength or throwing onto five tiers
 * that set thresholds and durations.
 */
using System;
using System.Linq;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Unlocks;
using Common;
using fwd.rollback;
using IXNOLIX.Engine.LevelBehaviours;
using Pixel3D;
namespace IXNOLIX.Engine.Controllers
{
    /// <summary>
    /// Stats start at zero from the constructor and only hold real values after CopyDataFromUnlock
    /// has run for the owning character.
    /// </summary>
    public class PlayerController : MortalController, IMoveController
    {
        /// <summary>
        /// Upper bound in cents for backpack.money, enforced by AddMoney, RemoveMoney and SetMoney;
        /// ScratchLotteryTicket splits cents by 100 for display, so 999999 reads as $9999.99.
        /// </summary>
        const int MaxMoney = 999999;
        /// <summary>
        /// Same 5-to-10 range that TotalInventorySlots returns as it climbs with Level.
        /// </summary>
        public const byte MinInventorySlots = 5;
        public const byte MaxInventorySlots = 10;
        /// <summary>
        /// Floor that RumbleOnHit puts on both rumble counters; Update takes one off each counter
        /// per call, so a hit rumbles for at least 20 updates.
        /// </summary>
        public const byte rumbleRange = 20;
        /// <summary>
        /// The tier getters below split these stat bytes at 27, 39, 50 and exactly 63, and
        /// CanBlockWithWeapon tests weapon and defense against 39.
        /// </summary>
        public byte attack;
        public byte weapon;
        public byte throwing;
        public byte agility;
        public byte defense;
        public byte strength;
        public byte willPower;
        public byte specialPower;
        /// <summary>
        /// Ceiling for specialPower: SpecialRecoveryTick stops adding once it is reached, and
        /// PlayerDidLevelUp and CopyDataFromUnlock refill specialPower to it.
        /// </summary>
        public byte maxSpecialPower;
        /// <summary>
        /// Maxima only; the current energy and stamina live on the Character and are clamped
        /// against these values.
        /// </summary>
        public short maxEnergy;
        public short maxStamina;

        /// <summary>
        /// Level is derived from this on each read through RPG.GetLevelForXp, and TryAddXp never
        /// pushes it past RPG.GetXpForLevel(40).
        /// </summary>
        public int xp;
        /// <summary>
        /// Set by every TryAddXp call, even one refused at the XP cap, and OR-ed into the unlock by
        /// CopyDataToUnlock, so it never goes back to false there.
        /// </summary>
        public bool hasEarnedXp;

        /// <summary>
        /// Update clears this whenever the player's input differs from the previous frame's.
        /// </summary>
        public bool teleportLock;

        /// <summary>
        /// Indexes AllPlayerInputs in Update and selects the player for pop-ups, UI cues and
        /// PlayerDidLevelUp.
        /// </summary>
        public readonly byte playerIndex;
        /* Work-around to differentiate between run-to-idle, and idle due to sliding*/
        public bool runToIdleSlideStop;

        /// <summary>
        /// Selected inventory slot. CycleInventorySlot wraps it to 0 past the last slot, and
        /// ConsumeCurrentInventoryItem resets it to 0 when removal leaves it past the end.
        /// </summary>
        public byte itemIndex;
        /// <summary>
        /// Above 10, 20 and 30 this raises the special-recovery score in SpecialRecoveryTick and
        /// adds 10%, 20% or 30% to XP in TryAddXp.
        /// </summary>
        public byte comboHitCounter;
        public int comboHitWindowCounter;

        /// <summary>
        /// Counts the frames Select has been held; InventoryCyclingTick uses it to speed up
        /// auto-repeat and resets it to 0 once Select is up.
        /// </summary>
        private int nextTime = 0;

        public StateProvider.State moveReplacementReplacableState;
        public MoveFlags moveReplacementFlags;
        public StateProvider.State moveReplacementFromState;
        public byte moveReplacementSpecialPoints;
        public bool moveReplacementMerlinSP;

        /// <summary>
        /// Per-hero saved progress read by CopyDataFromUnlock and written by CopyDataToUnlock.
        /// </summary>
        public UnlockCollection unlockCollection;
        /// <summary>
        /// May be null. Every inventory and money member here checks for that and then does nothing
        /// or returns 0, null, false or -1.
        /// </summary>
        public Backpack backpack;

        /// <summary>
        /// -1 means no energy drink is active. ConsumeInventoryItem stores the frame counter here
        /// for EnergyDrink, and IsMoveUnlocked lets DoubleJump through while this is not -1.
        /// </summary>
        public int energyDrinkStartedAt = -1;

        public int moveReplacementPriorMoveIndex = -1;

        /// <summary>
        /// Ranges from 0 to 240. Update counts it up on frames with no direction held and down on
        /// frames with one held. standingStill becomes true at 240 and false at 180 or below, and
        /// keeps its value in between.
        /// </summary>
        public byte standingStillTimer;
        public bool standingStill;
        
        public PlayerController(byte playerIndex, UnlockCollection unlockCollection)
        {
            this.playerIndex = playerIndex;
            this.unlockCollection = unlockCollection;
        }

        /// <summary>
        /// Both stats must be 40 or more.
        /// </summary>
        public bool CanBlockWithWeapon
        {
            get
            {
                return weapon > 39 && defense > 39;
            }
        }

        /// <summary>
        /// Builds a recovery score of 1 to 5 from the attack tier, adds up to 3 for the combo
        /// count, caps it at 5, and maps it to an interval and an increment. When
        /// DutyCycle(interval) fires and the state allows it, specialPower rises by the increment
        /// up to maxSpecialPower. For example, attack at the level-20 cap with comboHitCounter 15
        /// gives 3 + 1 = 4, so the interval is 30 and the increment 3. The cast throws if
        /// owner.controller is not a PlayerController.
        /// </summary>
        public static void SpecialRecoveryTick(UpdateContext updateContext, Character owner)
        {
            var controller = (PlayerController)owner.controller;
            // Nothing to recover once the bar is full, so the tier work is skipped.
            if (controller.specialPower >= controller.maxSpecialPower)
                return;
            var ap = controller.attack;
            int specialRecoveryScore;

            /* Determine Special Recovery Score based on Attack Power*/
            if (ap >= RPG.LevelCaps.LevelToMaxStat[(byte)40])
                specialRecoveryScore = 5;
            else if (ap >= RPG.LevelCaps.LevelToMaxStat[(byte)30])
                specialRecoveryScore = 4;
            else if (ap >= RPG.LevelCaps.LevelToMaxStat[(byte)20])
                specialRecoveryScore = 3;
            else if (ap >= RPG.LevelCaps.LevelToMaxStat[(byte)10])
                specialRecoveryScore = 2;
            else
                specialRecoveryScore = 1;

            /* Add Special Recovery Score based on CombosM*/
            if (controller.comboHitCounter > 30)
                specialRecoveryScore += 3;
            else if (controller.comboHitCounter > 20)
                specialRecoveryScore += 2;
            else if (controller.comboHitCounter > 10)
                specialRecoveryScore += 1;
            // The combo bonus cannot lift the score past the top tier: attack at the level-40 cap
            // (5) with more than 30 combo hits (+3) still gives 5.
            specialRecoveryScore = Math.Min(5, specialRecoveryScore);

            byte intervalMax;
            byte specialIncrement;

            // Score 5 gives +6 per 35-frame interval, 4 gives +3 per 30, 3 gives +2 per 30, 2
            // gives +1 per 20, and 1 gives +1 per 30. Score 2 recovers faster than score 1 only
            // because its interval is shorter.
            if (specialRecoveryScore >= 5)
            {
                intervalMax = 35;
                specialIncrement = 6;
            }
            else if (specialRecoveryScore >= 4)
            {
                intervalMax = 30;
                specialIncrement = 3;
            }
            else if (specialRecoveryScore >= 3)
            {
                intervalMax = 30;
                specialIncrement = 2;
            }
            else if (specialRecoveryScore >= 2)
            {
                intervalMax = 20;
                specialIncrement = 1;
            }
            else
            {
                intervalMax = 30;
                specialIncrement = 1;
            }

            if (updateContext.DutyCycle(intervalMax))
            {
                // States that implement ICantRecoverSpecial block recovery even on a frame where
                // the duty cycle fires.
                if (!(owner.CurrentState is Character.ICantRecoverSpecial))
                {
                    var specialPower = controller.specialPower;
                    // The sum is done in int before Math.Min, so the byte cannot wrap before the
                    // clamp to maxSpecialPower.
                    controller.specialPower = (byte)Math.Min(controller.maxSpecialPower, specialPower + specialIncrement);
                }
            }
        }

        /// <summary>
        /// Scans the backpack in slot order and returns 2 at the first book whose tag matches the
        /// weapon's category. Extra matching books add nothing. Returns 0 with no backpack, an
        /// empty backpack, no match, or a category that has no book.
        /// </summary>
        public short GetWeaponBookBonus(IReadOnlyContext updateContext, Weapon weapon)
        {
            if (backpack != null)
            {
                foreach (InventorySlot slot in backpack.inventory)
                {
                    var item = updateContext.Definitions.shopItemsBank[(byte)slot.shopType][slot.itemIndex];
                    // The category test sits inside the loop, so each slot is checked against the
                    // one book that suits this weapon.
                    switch (weapon.Category)
                    {
                        case WeaponCategory.Construction:
                            if (item.itemTag.Equals(RPG.BrownBook))
                                return 2;
                            break;
                        case WeaponCategory.Household:
                            if (item.itemTag.Equals(RPG.RedBook))
                                return 2;
                            break;
                        case WeaponCategory.Nature:
                            if (item.itemTag.Equals(RPG.GreenBook))
                                return 2;
                            break;
                        case WeaponCategory.Sports:
                            if (item.itemTag.Equals(RPG.BlueBook))
                                return 2;
                            break;
                        case WeaponCategory.MartialArts:
                            if (item.itemTag.Equals(RPG.PurpleBook))
                                return 2;
                            break;
                        default:
                            break;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Three quarters of maxEnergy in fixed point; for example, maxEnergy 200 gives 150.
        /// </summary>
        public Fixed65536 GetEnergyRecoveryThreshold()
        {
            return Fixed65536.FromPercentage(75) * maxEnergy;
        }

        /// <summary>
        /// Adds combo-boosted XP clamped to the level-40 total and returns false only when xp was
        /// already at that total. When Level rises, PlayerDidLevelUp is called once, even if
        /// several levels are gained at once. delaySpawn is passed on to choose how the level-up
        /// badge is added.
        /// </summary>
        public bool TryAddXp(UpdateContext updateContext, int xpToAdd, bool delaySpawn = true)
        {
            // Set before the cap check, so a refused attempt still counts as having earned XP.
            hasEarnedXp = true;

            int maxXp = RPG.GetXpForLevel(40);
            if (xp >= maxXp)
                return false;
            var initialLevel = Level;
            // Integer math rounds down: 25 XP with comboHitCounter 25 adds 25 * 2 / 10 = 5, for 30
            // in total; 5 XP with comboHitCounter 15 adds 5 / 10 = 0.
            if (comboHitCounter > 30)
                xpToAdd += (xpToAdd) * 3 / 10;
            else if (comboHitCounter > 20)
                xpToAdd += (xpToAdd) * 2 / 10;
            else if (comboHitCounter > 10)
                xpToAdd += (xpToAdd) / 10;
            // Clamped, so a gain that crosses the cap stops exactly at the level-40 total.
            xp = Math.Min(maxXp, xp + xpToAdd);

            // Level is recomputed from xp here and compared with the value read before the add.
            if (this.Level > initialLevel)
            {
                PlayerDidLevelUp(updateContext, delaySpawn);
            }

            // The XP pop-up is requested only while storyProgress.firstTimeXp is false.
            if (xp > 0
                && !updateContext.GameState.storyProgress.firstTimeXp)
            {
                updateContext.GameState.currentLevelBehaviour.XpPopUp(updateContext, playerIndex);
            }
            return true;
        }

        /// <summary>
        /// Looks the character up by playerIndex instead of taking it as a parameter, and does
        /// nothing if there is none. It refills stamina, energy and special power to the
        /// controller's maxima, then adds a LevelUpBadge either through Spawn when delaySpawnBadge
        /// is set or straight into GameState.actors.
        /// </summary>
        void PlayerDidLevelUp(UpdateContext updateContext, bool delaySpawnBadge)
        {
            var character = updateContext.GetPlayerByIndex(playerIndex);
            if (character != null)
            {
                var controller = (PlayerController)character.controller;
                character.stamina = controller.maxStamina;
                character.energy = controller.maxEnergy;
                controller.specialPower = controller.maxSpecialPower;

                var badge = new LevelUpBadge(updateContext, character);
                if (delaySpawnBadge)
                    updateContext.Spawn(badge);
                else
                {
                    updateContext.GameState.actors.Add(badge);
                }

                // The first-level-up pop-up is skipped for level 1 and once
                // storyProgress.firstTimeLevelUp is true.
                if (!updateContext.GameState.storyProgress.firstTimeLevelUp
                    && controller.Level > 1)
                {
                    updateContext.GameState.currentLevelBehaviour.LevelUpPopUp(updateContext, controller.playerIndex);
                }
            }
        }

        /// <summary>
        /// Acts only when stamina has hit 0 and willpower remains, trading willpower for a small
        /// stamina refill. With exactly 1 point left, that point buys 1 stamina. Otherwise the
        /// willpower tier sets the refill and the cost, and the last-chance achievement is
        /// registered only on the 1-point and lowest-tier paths.
        /// </summary>
        public void WillpowerCheck(UpdateContext updateContext, Character character)
        {
            var usableWillPower = this.willPower;
            if (character.stamina == 0 && usableWillPower > 0)
            {
                if (usableWillPower == 1)
                {
                    this.willPower = 0;
                    character.stamina = 1;

                    if (updateContext.achievementTracker != null)
                    {
                        updateContext.achievementTracker.RegisterLastChance(character.GetPlayerIndex());
                    }
                }
                else
                {
                    short newStamina;
                    byte staminaCost;

                    // From 48 up the refill is maxStamina/50, from 36 it is /20, and from 30 it is
                    // /10; each costs 16. Below 30 the refill is 5 and all remaining willpower is
                    // spent.
                    if (usableWillPower >= 48)
                    {
                        newStamina = (short)(maxStamina / 50);
                        staminaCost = 16;
                    }
                    else if (usableWillPower >= 36 && usableWillPower < 48)
                    {
                        newStamina = (short)(maxStamina / 20);
                        staminaCost = 16;
                    }
                    else if (usableWillPower >= 30 && usableWillPower < 36)
                    {
                        newStamina = (short)(maxStamina / 10);
                        staminaCost = 16;
                    }
                    else
                    {
                        newStamina = 5;
                        staminaCost = usableWillPower;

                        if (updateContext.achievementTracker != null)
                        {
                            updateContext.achievementTracker.RegisterLastChance(character.GetPlayerIndex());
                        }
                    }

                    // The refill is never below cost - 6 and never above maxStamina. With
                    // willPower 40 and maxStamina 300, max(10, 15) gives 15. With willPower 20,
                    // max(14, 5) gives 14. With willPower 50 and maxStamina 200, max(10, 4) gives
                    // 10.
                    character.stamina = (short)Math.Min(maxStamina, Math.Max(staminaCost - 6, newStamina));
                    character.TrackWillpowerUsed(updateContext, staminaCost);
                    // In the three upper tiers willpower is at least 30, so taking 16 stays above
                    // 0; in the lowest tier the cost equals what is left, so willpower ends at 0.
                    this.willPower -= staminaCost;
                    return;
                }
            }
        }

        /// <summary>
        /// Percent of maxStamina by willpower tier: exactly 63 gives 10%, 50 and up 8%, 39 and up
        /// 5%, 27 and up 3%, and anything lower 1%. More willpower gives a higher threshold, and
        /// the result is never below 1; for example, maxStamina 50 at 1% gives 0.5, which is raised
        /// to 1.
        /// </summary>
        public Fixed65536 GetMerlinMoveThreshold(Character owner)
        {
            int m = willPower;
            int per;
            // The top tier needs exactly 63; a value above 63 takes the 50-and-up branch.
            if (m == 63)
            {
                per = 10;
            }
            else if (m >= 50)
            {
                per = 8;
            }
            else if (m >= 39)
            {
                per = 5;
            }
            else if (m >= 27)
            {
                per = 3;
            }
            else
            {
                per = 1;
            }
            var threshold = Fixed65536.FromPercentage(per) * maxStamina;
            if (threshold < (Fixed65536)1)
            {
                // Round up to 1...
                return (Fixed65536)1;
            }
            else
            {
                return threshold;
            }
        }

        /// <summary>
        /// Same tiers as GetMerlinMoveThreshold but reversed: more willpower lowers the threshold,
        /// from 5% down to 1% of maxStamina, again never below 1.
        /// </summary>
        public Fixed65536 GetWindedThreshold(Character owner)
        {
            int m = willPower;
            int per;
            if (m == 63)
            {
                per = 1;
            }
            else if (m >= 50)
            {
                per = 2;
            }
            else if (m >= 39)
            {
                per = 3;
            }
            else if (m >= 27)
            {
                per = 4;
            }
            else
            {
                per = 5;
            }
            var threshold = Fixed65536.FromPercentage(per) * maxStamina;
            if (threshold < (Fixed65536)1)
            {
                // Round up to 1...
                return (Fixed65536)1;
            }
            else
            {
                return threshold;
            }
        }

        /// <summary>
        /// Tiers give 10% down to 6% of maxStamina as willpower rises, never below 1; with
        /// maxStamina 200 and willpower 40, 8% gives 16.
        /// </summary>
        public Fixed65536 GetTiredThreshold(Character owner)
        {
            int m = willPower;
            int per;
            if (m == 63)
            {
                per = 6;
            }
            else if (m >= 50)
            {
                per = 7;
            }
            else if (m >= 39)
            {
                per = 8;
            }
            else if (m >= 27)
            {
                per = 9;
            }
            else
            {
                per = 10;
            }
            var threshold = Fixed65536.FromPercentage(per) * maxStamina;
            if (threshold < (Fixed65536)1)
            {
                // Round up to 1...
                return (Fixed65536)1;
            }
            else
            {
                return threshold;
            }
        }

        /// <summary>
        /// Taps needed to escape, from 7 down to 3 as defense rises; only exactly 63 reaches 3.
        /// </summary>
        public int GetEscapeTaps()
        {
            int m = defense;
            if (m == 63)
            {
                return 3;
            }
            else if (m >= 50)
            {
                return 4;
            }
            else if (m >= 39)
            {
                return 5;
            }
            else if (m >= 27)
            {
                return 6;
            }
            else
            {
                return 7;
            }
        }

        /// <summary>
        /// Frames spent downed. The score is defense plus half of agility, rounded down: defense 40
        /// and agility 25 give 40 + 12 = 52, which gives 75. Only a sum of exactly 63 gets 60, so a
        /// sum of 70 takes the 50-and-up branch.
        /// </summary>
        public int GetDownedDuration()
        {
            int m = defense + agility / 2;
            if (m == 63)
            {
                return 60; // 1s
            }
            else if (m >= 50)
            {
                return 75; // 1.25s
            }
            else if (m >= 39)
            {
                return 90; // 1.5s
            }
            else if (m >= 27)
            {
                return 105; // 1.75s
            }
            else
            {
                return 120; // 2s
            }
        }

        /// <summary>
        /// Frames stunned, from 180 down to 60. The score is defense plus half of willpower:
        /// defense 30 and willPower 21 give 30 + 10 = 40, which gives 120.
        /// </summary>
        public int GetStunnedDuration(Character owner)
        {
            int m = defense + willPower / 2;
            if (m == 63)
            {
                return 60;
            }
            else if (m >= 50)
            {
                return 90;
            }
            else if (m >= 39)
            {
                return 120;
            }
            else if (m >= 27)
            {
                return 150;
            }
            else
            {
                return 180;
            }
        }

        /// <summary>
        /// Grab hold time in frames, from the rounded-down mean of strength and throwing: 50 and 51
        /// give 101 / 2 = 50, which gives 210. The top tier needs a mean of exactly 63.
        /// </summary>
        public int GetGrabDuration(UpdateContext updateContext)
        {
            int m = (strength + throwing) / 2;
            if (m == 63)
            {
                return 240; // 4s
            }
            else if (m >= 50)
            {
                return 210; // 3.5s
            }
            else if (m >= 39)
            {
                return 180; // 3s
            }
            else if (m >= 27)
            {
                return 150; // 2.5s
            }
            else
            {
                return 120; // 2s
            }
        }

        /// <summary>
        /// Three times the GetGrabDuration values for the same mean. Here the top tier uses &gt;=
        /// 63, so any mean of 63 or more gives 720.
        /// </summary>
        public int GetRudyGrabDuration(UpdateContext updateContext)
        {
            int m = (strength + throwing) / 2;
            if (m >= 63)
            {
                return 720;// 12s
            }
            else if (m >= 50)
            {
                return 630;// 10.5s
            }
            else if (m >= 39)
            {
                return 540;// 9s
            }
            else if (m >= 27)
            {
                return 450;// 7.5s
            }
            else
            {
                return 360;// 6s
            }
        }

        /// <summary>
        /// One bit per move unlock index, tested by IsMoveUnlocked and changed by LockMove and
        /// UnlockMove. Non-heroes get every bit set in CopyDataFromUnlock.
        /// </summary>
        public uint UnlockFlags { get; set; }

        /// <summary>
        /// Saves this controller's state into the hero's unlock entry and does nothing for
        /// non-heroes. If the entry is missing it creates a level-1 one and attaches the current
        /// backpack to it. Stamina and willpower are overwritten and so can go down. Every other
        /// stat keeps the higher of the stored and current values, and move flags are OR-ed, so
        /// saved progress is never lost.
        /// </summary>
        public void CopyDataToUnlock(Character owner)
        {
            var type = owner.Type;
            if (!type.IsHero())
            {
                return;
            }

            var unlock = this.unlockCollection.GetRawHeroUnlock(type);
            if (unlock == null)
            {
                unlock = new Unlock(type, 1);
                this.unlockCollection.SetRawHeroUnlock(type, unlock);
                unlock.backpacks.Add(this.backpack);
            }

            // Fullness is measured before MaxStamina is merged. A full bar is then saved as the
            // stored maximum: stamina 100 of 100 against a stored MaxStamina of 120 is saved as
            // 120.
            var isFull = owner.stamina >= this.maxStamina;
            unlock.Stamina = owner.stamina;
            unlock.Willpower = this.willPower;
            unlock.Attack = Math.Max(unlock.Attack, this.attack);
            unlock.Weapon = Math.Max(unlock.Weapon, this.weapon);
            unlock.Throwing = Math.Max(unlock.Throwing, this.throwing);
            unlock.Agility = Math.Max(unlock.Agility, this.agility);
            unlock.Defense = Math.Max(unlock.Defense, this.defense);
            unlock.Strength = Math.Max(unlock.Strength, this.strength);
            unlock.MaxSpecial = Math.Max(unlock.MaxSpecial, this.maxSpecialPower);
            unlock.MaxStamina = Math.Max(unlock.MaxStamina, this.maxStamina);
            unlock.MaxEnergy = Math.Max(unlock.MaxEnergy, this.maxEnergy);
            unlock.Xp = Math.Max(unlock.Xp, this.xp);
            unlock.HasEarnedXp |= this.hasEarnedXp;
            unlock.moveUnlockFlags |= this.UnlockFlags;
            if (isFull)
            {
                unlock.Stamina = unlock.MaxStamina;
            }
        }

        /// <summary>
        /// Loads stats into this controller. Heroes take every value from their unlock entry.
        /// Non-heroes get level-1 caps, no XP or willpower, every move unlocked, full stamina and a
        /// fresh backpack on each call. In both cases energy and special power finish at their
        /// maxima.
        /// </summary>
        public void CopyDataFromUnlock(Character owner, EnumerablePlayers allPlayers)
        {
            var type = owner.Type;
            if (type.IsHero())
            {
                var unlock = this.unlockCollection.LazyGetHeroUnlock(type);
                owner.stamina = unlock.Stamina;
                this.willPower = unlock.Willpower;
                this.attack = unlock.Attack;
                this.weapon = unlock.Weapon;
                this.throwing = unlock.Throwing;
                this.agility = unlock.Agility;
                this.defense = unlock.Defense;
                this.strength = unlock.Strength;
                this.maxSpecialPower = unlock.MaxSpecial;
                this.maxStamina = unlock.MaxStamina;
                this.maxEnergy = unlock.MaxEnergy;
                this.xp = unlock.Xp;
                this.hasEarnedXp = unlock.HasEarnedXp;
                this.UnlockFlags = unlock.moveUnlockFlags;

                // The current backpack is kept only if it already belongs to this hero's entry.
                // Otherwise the entry is asked for one not used by allPlayers, and a new backpack
                // is created and registered only if none is free.
                if (this.backpack == null || !unlock.backpacks.Contains(this.backpack))
                {
                    this.backpack = null;
                    this.backpack = unlock.GetFirstUnusedBackpack(allPlayers);
                    if (backpack == null)
                    {
                        // The assignment inside Add both stores the new backpack here and
                        // registers it with the entry.
                        unlock.backpacks.Add(this.backpack = new Backpack());
                    }
                }
            }
            else
            {
                this.attack = RPG.LevelCaps.Attack(type, 1);
                this.weapon = RPG.LevelCaps.Weapon(type, 1);
                this.throwing = RPG.LevelCaps.Throwing(type, 1);
                this.agility = RPG.LevelCaps.Agility(type, 1);
                this.defense = RPG.LevelCaps.Defense(type, 1);
                this.strength = RPG.LevelCaps.Strength(type, 1);
                this.maxSpecialPower = RPG.LevelCaps.LevelToMaxSpecialPower[1];
                this.maxStamina = RPG.LevelCaps.LevelToMaxPower[1];
                this.maxEnergy = RPG.LevelCaps.LevelToMaxEnergy[1];
                this.xp = 0;
                this.hasEarnedXp = false;
                // Sets all 32 bits, so IsMoveUnlocked(int) is true for every index from 0 to 31.
                this.UnlockFlags = uint.MaxValue;

                owner.stamina = maxStamina;
                this.willPower = 0;
                this.backpack = new Backpack();
            }

            // Runs after either branch, so loading always starts with full energy and full special
            // power.
            owner.energy = this.maxEnergy;
            this.specialPower = this.maxSpecialPower;
        }

        /// <summary>
        /// Slots grow with Level: 5 below level 5, 6 from 5, 7 from 10, 8 from 20, 9 from 30, and
        /// 10 only at exactly 40.
        /// </summary>
        public byte TotalInventorySlots
        {
            get
            {
                if (Level == 40)
                {
                    return 10;
                }
                if (Level >= 30)
                {
                    return 9;
                }
                if (Level >= 20)
                {
                    return 8;
                }
                if (Level >= 10)
                {
                    return 7;
                }
                if (Level >= 5)
                {
                    return 6;
                }
                return 5;
            }
           
        }

        /// <summary>
        /// Returns null when there is no backpack, when index is past the last slot, or when the
        /// slot's itemIndex is outside its shop array; the Length &gt;= itemIndex + 1 test is the
        /// same as itemIndex &lt; Length.
        /// </summary>
        public InventoryItem GetInventoryItem(Definitions definitions, int index)
        { 
            if (backpack != null)
            {
                if (index < backpack.inventory.Count)
                {
                    InventorySlot slot = backpack.inventory[index];
                    var shop = definitions.shopItemsBank[(byte)slot.shopType];
                    if (shop.Length >= slot.itemIndex + 1)
                    {
                        var item = shop[slot.itemIndex];
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the slot chosen by itemIndex.
        /// </summary>
        public InventoryItem GetSelectedInventoryItem(UpdateContext updateContext)
        {
            return this.GetInventoryItem(updateContext.GameState.definitions, itemIndex);
        }

        /// <summary>
        /// AddInventory does not compare the slot count with TotalInventorySlots itself; this
        /// property makes that comparison, and it is false with no backpack.
        /// </summary>
        public bool CanAddInventory
        {
            get
            {
                return backpack != null && backpack.inventory.Count < TotalInventorySlots;
            }
        }

        /// <summary>
        /// Appends a slot and returns its position, which is the count before the add, or -1 with
        /// no backpack. The first-time inventory pop-up is requested while
        /// storyProgress.firstTimeInventoryItem is false.
        /// </summary>
        public int AddInventory(UpdateContext updateContext, ShopType shopType, byte index)
        {
            if (backpack != null)
            {
                var slot = new InventorySlot(shopType, index);
                int insertionIndex = backpack.inventory.Count;
                backpack.inventory.Add(slot);
                if (!updateContext.GameState.storyProgress.firstTimeInventoryItem)
                {
                    updateContext.GameState.currentLevelBehaviour.InventoryPopUp(updateContext, playerIndex);
                }
                return insertionIndex;
            }
            return -1;
        }

        /// <summary>
        /// With no backpack or fewer than two items nothing changes and the negative cue plays.
        /// Otherwise the selection moves on and wraps: with 3 items, itemIndex 2 becomes 3 and then
        /// 0.
        /// </summary>
        public void CycleInventorySlot(UpdateContext updateContext)
        {
            if (backpack == null || backpack.inventory.Count <= 1)
            {
                updateContext.PlayCueUI(CueName.NavNegativeSound, playerIndex, false);
                return;
            }
            updateContext.PlayCueUI(CueName.NavPositiveSound, playerIndex, false);
            itemIndex++;
            if (itemIndex > backpack.inventory.Count - 1)
            {
                itemIndex = 0;
            }
        }

        /// <summary>
        /// The slot is removed only when ConsumeInventoryItem returns true, so an item it refuses
        /// stays in the backpack. If removal leaves itemIndex past the end it goes back to 0: with
        /// 3 items and index 2, removal leaves 2 items and index 0.
        /// </summary>
        public bool ConsumeCurrentInventoryItem(UpdateContext updateContext, Character owner)
        {
            if (backpack != null)
            {
                var item = this.GetSelectedInventoryItem(updateContext);
                if (item != null && ConsumeInventoryItem(updateContext, owner, item))
                {
                    backpack.inventory.RemoveAt(itemIndex);
                    if (itemIndex >= backpack.inventory.Count)
                    {
                        itemIndex = 0;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies one item in a fixed order: pop-up, achievement hooks, non-consumable special
        /// cases that can return early, a Mike food count, speech, weapon equip, energy-drink
        /// timer, XP, and then each stat raised up to its cap with a spoken amount and a maxed-out
        /// line. It returns false only when DogTags are refused. silent suppresses most speech. The
        /// cast throws if owner.controller is not a PlayerController.
        /// </summary>
        public static bool ConsumeInventoryItem(UpdateContext updateContext, Character owner, InventoryItem item, bool silent = false)
        {
            var pc = (PlayerController)owner.controller;
            if (!updateContext.GameState.storyProgress.firstTimeInventoryItem)
            {
                updateContext.GameState.currentLevelBehaviour.InventoryPopUp(updateContext, pc.playerIndex);
            }

            if (item.itemTag.Equals(Symbols.OctopusRoll))
            {
                var arcadeMiniGolf = updateContext.GameState.currentLevelBehaviour as IXNOLIX.Engine.LevelBehaviours.Levels.ArcadeMiniGolf;
                if (arcadeMiniGolf != null && arcadeMiniGolf.IsPlayerStandingOnBridge(owner, updateContext) && updateContext.achievementTracker != null)
                {
                    updateContext.achievementTracker.RegisterAteOctopusRollOnOctopusBridge(owner.GetPlayerIndex());
                }
            }

            if (item.itemTag.Equals(Symbols.GreenSoda))
            {
                if (updateContext.achievementTracker != null)
                {
                    updateContext.achievementTracker.RegisterDrinkSoda(owner.GetPlayerIndex(), SodaType.Green);
                }
            }

            if (item.itemTag.Equals(Symbols.RedSoda))
            {
                if (updateContext.achievementTracker != null)
                {
                    updateContext.achievementTracker.RegisterDrinkSoda(owner.GetPlayerIndex(), SodaType.Red);
                }
            }

            if (item.itemTag.Equals(Symbols.PurpleSoda))
            {
                if (updateContext.achievementTracker != null)
                {
                    updateContext.achievementTracker.RegisterDrinkSoda(owner.GetPlayerIndex(), SodaType.Purple);
                }
            }

            if (item.itemTag.Equals(Symbols.OrangeSoda))
            {
                if (updateContext.achievementTracker != null)
                {
                    updateContext.achievementTracker.RegisterDrinkSoda(owner.GetPlayerIndex(), SodaType.Orange);
                }
            }
            
            
            // For non-consumable items, DogTags are refused until
            // storyProgress.backerDerrickDefeated is set, and the refusal returns false so the
            // item is kept. RoboRecharge and LottoTicket return true at once and skip every effect
            // below. Other non-consumables go on through the normal path.
            if (!item.consumable)
            {
                if (item.itemTag.Equals(Symbols.DogTags) && !updateContext.GameState.storyProgress.backerDerrickDefeated)
                {
                    var noResponse = updateContext.GetRandomString(new TagSet(Symbols.DogTags, Symbols.No));
                    Speaker.Sentence(updateContext, noResponse, owner.Name, null, false, true, false, owner);
                    return false;
                }
                else if (item.itemTag.Equals(Symbols.RoboRecharge))
                {
                    owner.SetState<Character.RoboAttackState>(updateContext, false);
                    return true;
                }
                else if (item.itemTag.Equals(Symbols.LottoTicket))
                {
                    ScratchLotteryTicket(updateContext, owner, silent, pc);
                    return true;
                }
            }

            // Counted for every item that gets this far, equipment included.
            var mike = owner as Mike;
            if (mike != null)
            {
                mike.foodEaten++;
            }

            if (!silent)
            {
                var name = updateContext.GetSingleString(new TagSet(item.itemTag, Symbols.Name));
                // If no item-specific eat line exists, ?? falls back to a generic purchase line
                // picked by whether the item stores a weapon, is a drink, or is food.
                var eating = updateContext.GetRandomString(new TagSet(item.itemTag, Symbols.Eat))
                    ?? updateContext.GetRandomString(item.storedWeapon != null ? Symbols.ShopPurchaseEquip : (item.drink ? Symbols.ShopPurchaseDrink : Symbols.ShopPurchaseEat));
                // The fifth argument is true unless the name already ends with a period.
                Speaker.Sentence(updateContext, eating, owner.Name, name, !name.EndsWith("."), true, false, owner);
            }


            // The blurb is skipped for items that carry a weapon.
            if (!silent && item.storedWeapon == null)
            {
                string blurb = updateContext.GetSingleString(new TagSet(item.itemTag, Symbols.Blurb));
                Speaker.Sentence(updateContext, blurb, owner.Name, null, false, true, false, owner);
            }


            if (item.storedWeapon != null)
            {
                owner.EquipWeapon(updateContext, item.storedWeapon.Value, true);
            }

            if (item.itemTag.Equals(Symbols.EnergyDrink))
            {
                // Stored as the start frame; IsMoveUnlocked only checks whether this differs from
                // -1.
                pc.energyDrinkStartedAt = updateContext.GameState.frameCounter;
            }

            // XP gains are announced with the amount, and a refusal at the level-40 cap is
            // announced as maxed out.
            if (item.xp > 0)
            {
                if (pc.TryAddXp(updateContext, item.xp))
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.XP), 
                            GetStringForNumber(item.xp));
                    }
                }
                else
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.XP));
                    }
                }
            }
            // Computed before specialPower changes, so the increment depends on the values from
            // before this item.
            var maxSpecialPowerIncrement = item.CalculateMaxSpecialPower(pc.specialPower, pc.maxSpecialPower);
            if (item.specialPower > 0)
            {
                var maxSpecialPower = pc.maxSpecialPower;
                if (pc.specialPower < maxSpecialPower)
                {
                    // Refills toward the current maximum, before any rise in the maximum further
                    // down.
                    pc.specialPower = (byte)Math.Min(maxSpecialPower, pc.specialPower + item.specialPower);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.SpecialPower), 
                            GetStringForNumber(item.specialPower));
                    }
                }
                // Unlike the other maxed-out lines, this one is not gated by silent.
                if (pc.specialPower >= maxSpecialPower)
                {
                    Speaker.Sentence(updateContext,
                        updateContext.GetRandomString(Symbols.MaxedOut),  
                        updateContext.GetSingleString(Symbols.SpecialPower));
                }
            }

            // The raised maximum is capped by the per-level value from
            // RPG.LevelCaps.MaxSpecialPower, not by a stat.
            if (maxSpecialPowerIncrement > 0)
            {
                var levelMaxSpecialPower = RPG.LevelCaps.MaxSpecialPower(pc.Level);
                if (pc.maxSpecialPower < levelMaxSpecialPower)
                {
                    pc.maxSpecialPower = (byte)Math.Min(levelMaxSpecialPower, pc.maxSpecialPower + maxSpecialPowerIncrement);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.MaxSpecialPower),
                            GetStringForNumber(maxSpecialPowerIncrement));
                    }
                }
                if (pc.maxSpecialPower >= levelMaxSpecialPower)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.MaxSpecialPower));
                    }
                }
            }

            if (item.willPower > 0)
            {
                // The willpower cap depends on both the character type and the current Level.
                var willpowerMax = RPG.LevelCaps.Willpower(owner.Type, pc.Level);
                if (pc.willPower < willpowerMax)
                {
                    pc.willPower = (byte)Math.Min(willpowerMax, pc.willPower + item.willPower);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Willpower), 
                            GetStringForNumber(item.willPower));
                    }
                }
                if (pc.willPower >= willpowerMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Willpower));
                    }
                }
            }

            if (item.stamina > 0)
            {
                var stamina = pc.maxStamina;
                if (owner.stamina < stamina)
                {
                    // Refills toward the old maximum; any rise in the maximum is applied below.
                    owner.stamina = (short)Math.Min(stamina, owner.stamina + item.stamina);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Stamina), 
                            GetStringForNumber(item.stamina));
                    }
                }
                if (owner.stamina >= stamina)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Stamina));
                    }
                }
            }

            // Computed after the refill above, so CalculateMaxPower sees the updated stamina.
            var maxStaminaIncrement = item.CalculateMaxPower(owner.stamina, pc.maxStamina);
            if (maxStaminaIncrement > 0)
            {
                var levelMaxStamina = RPG.LevelCaps.LevelToMaxPower[pc.Level];
                if (pc.maxStamina < levelMaxStamina)
                {
                    var originalMax = pc.maxStamina;
                    pc.maxStamina = (short)Math.Min(levelMaxStamina, pc.maxStamina + maxStaminaIncrement);

                    // Stamina rises with the maximum but loses 1 point unless it was already at or
                    // above the old maximum. With the maximum going from 100 to 120, stamina 100
                    // becomes 120, while stamina 80 becomes 80 + 20 - 1 = 99. The result is
                    // clamped to between 0 and the new maximum.
                    var compensation = -1;
                    if (owner.stamina >= originalMax)
                        compensation = 0;

                    owner.stamina = (short)(owner.stamina + (pc.maxStamina - originalMax + compensation)).Clamp(0, pc.maxStamina);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.MaxPower),
                            GetStringForNumber(maxStaminaIncrement));
                    }
                }
                if (pc.maxStamina >= levelMaxStamina)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.MaxPower));
                    }
                }
            }

            if (item.energy > 0)
            {
                var energyMax = pc.maxEnergy;
                if (owner.energy < energyMax)
                {
                    owner.energy = (short)(System.Math.Min(energyMax, owner.energy + item.energy));
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Energy), 
                            GetStringForNumber(item.energy));
                    }
                }
                if (owner.energy >= energyMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Energy));
                    }
                }
            }

            // The increment depends on defense and the current maxEnergy, and is computed after
            // the energy refill above.
            var maxEnergyIncrement = item.CalculateMaxEnergy(pc.defense, pc.maxEnergy);
            if (maxEnergyIncrement > 0)
            {
                // This cap takes both the owner and the controller, unlike the per-stat caps that
                // take the type and Level.
                var levelMaxEnergy = RPG.LevelCaps.MaxEnergy(owner, pc);
                if (pc.maxEnergy < levelMaxEnergy)
                {
                    pc.maxEnergy = (short)Math.Min(levelMaxEnergy, pc.maxEnergy + maxEnergyIncrement);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.MaxEnergy), 
                            GetStringForNumber(maxEnergyIncrement));
                    }
                }
                if (pc.maxEnergy >= levelMaxEnergy)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetSingleString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.MaxEnergy));
                    }
                }
            }

            // Strength, attack, weapon, throwing, agility and defense all follow the same steps:
            // add up to the cap for this type and Level, announce the amount added, and announce
            // maxed out once at the cap. A stat already at its cap gains nothing and reports only
            // maxed out.
            if (item.strength > 0)
            {
                var strengthMax = RPG.LevelCaps.Strength(owner.Type, pc.Level);
                if (pc.strength < strengthMax)
                {
                    pc.strength = (byte)Math.Min(strengthMax, pc.strength + item.strength);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Strength),
                            GetStringForNumber(item.strength));
                    }
                }
                if (pc.strength >= strengthMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Strength));
                    }
                }
            }

            if (item.attack > 0)
            {
                var attackMax = RPG.LevelCaps.Attack(owner.Type, pc.Level);
                if (pc.attack < attackMax)
                {
                    pc.attack = (byte)Math.Min(attackMax, pc.attack + item.attack);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Attack), 
                            GetStringForNumber(item.attack));
                    }
                }
                if (pc.attack >= attackMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Attack));
                    }
                }
            }

            if (item.weapon > 0)
            {
                var weaponMax = RPG.LevelCaps.Weapon(owner.Type, pc.Level);
                if (pc.weapon < weaponMax)
                {
                    pc.weapon = (byte)Math.Min(weaponMax, pc.weapon + item.weapon);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Weapon), 
                            GetStringForNumber(item.weapon));
                    }
                }
                if (pc.weapon >= weaponMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Weapon));
                    }
                }
            }

            if (item.throwing > 0)
            {
                var throwingMax = RPG.LevelCaps.Throwing(owner.Type, pc.Level);
                if (pc.throwing < throwingMax)
                {
                    pc.throwing = (byte)Math.Min(throwingMax, pc.throwing + item.throwing);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Throwing), 
                            GetStringForNumber(item.throwing));
                    }
                }
                if (pc.throwing >= throwingMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Throwing));
                    }
                }
            }

            if (item.agility > 0)
            {
                var agilityMax = RPG.LevelCaps.Agility(owner.Type, pc.Level);
                if (pc.agility < agilityMax)
                {
                    pc.agility = (byte)Math.Min(agilityMax, pc.agility + item.agility);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Agility), 
                            GetStringForNumber(item.agility));
                    }
                }
                if (pc.agility >= agilityMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Agility));
                    }
                }
            }

            if (item.defense > 0)
            {
                var defenseMax = RPG.LevelCaps.Defense(owner.Type, pc.Level);
                if (pc.defense < defenseMax)
                {
                    pc.defense = (byte)Math.Min(defenseMax, pc.defense + item.defense);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect), 
                            updateContext.GetSingleString(Symbols.Defense), 
                            GetStringForNumber(item.defense));
                    }
                }
                if (pc.defense >= defenseMax)
                {
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext, 
                            updateContext.GetRandomString(Symbols.MaxedOut), 
                            updateContext.GetSingleString(Symbols.Defense));
                    }
                }
            }
            // Every path that gets this far counts as a successful use, even when every stat was
            // already at its cap.
            return true;
        }

        /// <summary>
        /// Speaks three shown digits and then draws three hidden digits, each with Next(0, 10). An
        /// exact match pays 100% when the hidden digits are all different, 17% when all are the
        /// same, and 33% when exactly two match. Otherwise, when every shown digit appears
        /// somewhere among the hidden ones, it pays 33% if the hidden digits are all different and
        /// 17% if not. Any other outcome loses and pays nothing.
        /// </summary>
        private static void ScratchLotteryTicket(UpdateContext updateContext, Character owner, bool silent, PlayerController pc)
        {
            var lotteryActivity = updateContext.GetSingleString(
                new TagSet(Symbols.LottoTicket, Symbols.Blurb)
            );
            Speaker.Sentence(
                updateContext,
                lotteryActivity,
                owner.Name,
                null,
                false,
                true,
                false,
                owner
            );

            // Random round of cliffhanging!
            var firstNumber = updateContext.random.Next(0, 10);
            Speaker.Sentence(
                updateContext,
                firstNumber + "...",
                null,
                null,
                false,
                true,
                false,
                owner
            );
            var secondNumber = updateContext.random.Next(0, 10);
            Speaker.Sentence(
                updateContext,
                secondNumber + "...",
                null,
                null,
                false,
                true,
                false,
                owner
            );
            var thirdNumber = updateContext.random.Next(0, 10);
            Speaker.Sentence(
                updateContext,
                thirdNumber + "...",
                null,
                null,
                false,
                true,
                false,
                owner
            );

            // Your fate...
            var lotteryFirstNumber = updateContext.random.Next(0, 10);
            var lotterySecondNumber = updateContext.random.Next(0, 10);
            var lotteryThirdNumber = updateContext.random.Next(0, 10);
            // All three hidden digits are the same.
            var obviousWin = lotteryFirstNumber == lotterySecondNumber
                &&
                lotterySecondNumber == lotteryThirdNumber;

            // All three hidden digits are different; a hidden set that is neither this nor
            // obviousWin has exactly one pair.
            var trivialWin = lotteryFirstNumber != lotterySecondNumber
                &&
                lotteryFirstNumber != lotteryThirdNumber
                &&
                lotterySecondNumber != lotteryThirdNumber;

            int moneyPercentageIncrement = 0;

            // This covers a match in the same order. The else branch accepts digits in any order:
            // shown 3,7,1 against hidden 1,3,7 finds all three, and because the hidden digits are
            // different it pays 33%.
            if (firstNumber == lotteryFirstNumber
                &&
                secondNumber == lotterySecondNumber
                &&
                thirdNumber == lotteryThirdNumber)
            {
                if (trivialWin)
                {
                    moneyPercentageIncrement = 100;
                }
                else if (obviousWin)
                {
                    moneyPercentageIncrement = 17;
                }
                else
                {
                    moneyPercentageIncrement = 33;
                }
            }
            else if (lotteryFirstNumber == firstNumber
                     ||
                     lotterySecondNumber == firstNumber
                     ||
                     lotteryThirdNumber == firstNumber)
            {
                if (lotteryFirstNumber == secondNumber
                    ||
                    lotterySecondNumber == secondNumber
                    ||
                    lotteryThirdNumber == secondNumber)
                {
                    if (lotteryFirstNumber == thirdNumber
                        ||
                        lotterySecondNumber == thirdNumber
                        ||
                        lotteryThirdNumber == thirdNumber)
                    {
                        if (trivialWin)
                        {
                            moneyPercentageIncrement = 33;
                        }
                        else
                        {
                            moneyPercentageIncrement = 17;
                        }
                    }
                }
            }

            // The base winnings are drawn between half of RPG.averageTotalMoney and the full
            // amount, then scaled by the percentage.
            if (moneyPercentageIncrement > 0)
            {
                // Shopping spree!                
                var centsIncome = updateContext.random.Next(
                            RPG.averageTotalMoney / 2,
                            RPG.averageTotalMoney
                );
                var lotteryWon = updateContext.GetSingleString(
                    new TagSet(Symbols.LottoTicket, Symbols.Won)
                );
                Speaker.Sentence(
                    updateContext,
                    lotteryWon,
                    owner.Name,
                    null,
                    false,
                    true,
                    false,
                    owner
                );
                // Only the whole part is kept: 5000 cents at 17% gives 850 cents.
                var centsToAdd = (centsIncome * Fixed65536.FromPercentage(moneyPercentageIncrement)).WholePart;
                if (centsToAdd < 0)
                {
                    centsToAdd = 0;
                }
                // Money is still added, clamped at MaxMoney by AddMoney: 999000 plus 1500 is
                // stored as 999999, and only the maxed-out line is spoken.
                if (pc.Money + centsToAdd >= MaxMoney)
                {
                    pc.AddMoney(centsToAdd);
                    if (!silent)
                    {
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.MaxedOut),
                            updateContext.GetSingleString(Symbols.Money)
                        );
                    }
                }
                else
                {
                    pc.AddMoney(centsToAdd);
                    if (!silent)
                    {
                        // 850 cents splits into 8 dollars and 50 cents, which reads as "$8.50".
                        var dollars = centsToAdd / 100;
                        var cents = centsToAdd % 100;

                        var moneyEarned = "$" + GetStringForNumber(dollars) + "." + GetStringForNumber(cents);
                        Speaker.Sentence(updateContext,
                            updateContext.GetRandomString(Symbols.ShopPurchaseEffect),
                            updateContext.GetRandomString(Symbols.Money),
                            moneyEarned
                        );
                    }
                }
            }
            else
            {
                // Shafted :(
                var lotteryActivityLost = updateContext.GetSingleString(
                new TagSet(Symbols.LottoTicket, Symbols.Lost)
                );
                Speaker.Sentence(
                    updateContext,
                    lotteryActivityLost,
                    owner.Name,
                    null,
                    false,
                    true,
                    false,
                    owner
                );
            }
        }

        /// <summary>
        /// The invariant culture keeps the digits the same whatever the machine's locale.
        /// </summary>
        static string GetStringForNumber(int number)
        {
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads 0 when there is no backpack.
        /// </summary>
        public int Money
        {
            get
            {
                if (backpack == null)
                    return 0;
                return this.backpack.money;
            }
        }

        /// <summary>
        /// No effect without a backpack. The result is clamped to between 0 and MaxMoney, so 999900
        /// plus 500 becomes 999999.
        /// </summary>
        public void AddMoney(int cents)
        {
            if (backpack != null)
                this.backpack.money = (this.backpack.money + cents).Clamp(0, MaxMoney);
        }

        /// <summary>
        /// Cannot go below 0: 300 minus 500 leaves 0.
        /// </summary>
        public void RemoveMoney(int cents)
        {
            if (backpack != null)
                this.backpack.money = (this.backpack.money - cents).Clamp(0, MaxMoney);
        }

        public void SetMoney(int cents)
        {
            if (backpack != null)
                this.backpack.money = (cents).Clamp(0, MaxMoney);
        }

        /// <summary>
        /// Two moves have extra checks before the unlock bit is tested. DownedEscape needs
        /// owner.CanEvasiveRoll. DoubleJump needs owner.CanDoubleJump or an energy drink recorded
        /// in energyDrinkStartedAt.
        /// </summary>
        public bool IsMoveUnlocked(MoveInfo move, Character owner)
        {
            if (move.drawTag.Equals(new TagSet(Symbols.DownedEscape)) && !owner.CanEvasiveRoll)
            {
                return false;
            }
            if (move.drawTag.Equals(new TagSet(Symbols.DoubleJump)) && !owner.CanDoubleJump)
            {
                if (((PlayerController)owner.controller).energyDrinkStartedAt == -1)
                {
                    return false;
                }
            }
            return this.IsMoveUnlocked(move.unlockIndex);
        }

        /// <summary>
        /// -1 marks a move with no unlock bit, which is always available. Otherwise the bit is
        /// tested: index 3 tests mask 0b1000.
        /// </summary>
        public bool IsMoveUnlocked(int moveIndex)
        {
            return moveIndex == -1 || ((this.UnlockFlags & (UInt32)(1 << moveIndex)) != 0);
        }

        /// <summary>
        /// Clears only the bit at unlockIndex and leaves the others alone.
        /// </summary>
        protected void LockMove(int unlockIndex)
        {
            this.UnlockFlags = this.UnlockFlags & ~((uint)1 << unlockIndex);
        }

        /// <summary>
        /// Sets only the bit at unlockIndex; setting a bit that is already set changes nothing.
        /// </summary>
        public void UnlockMove(int unlockIndex)
        {
            this.UnlockFlags = this.UnlockFlags | ((uint)1 << unlockIndex);
        }

        /// <summary>
        /// Recomputed from xp on every read, so changes to xp show up at once.
        /// </summary>
        public byte Level
        {
            get { return IXNOLIX.Engine.RPG.GetLevelForXp(this.xp); }
        }

        /// <summary>
        /// Order matters here. Special recovery and pit respawn run first. The input change clears
        /// teleportLock, inventory cycling then reads Select, and only after that may
        /// MaybeApplyScramble replace input.current. Rumble counters fall by one each call.
        /// Standing-still tracking is skipped while the state implements
        /// ICantRespondToOutsideInput.
        /// </summary>
        public override InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
        {
            SpecialRecoveryTick(updateContext, (Character)owner);

            updateContext.GameState.currentLevelBehaviour.PitRespawnTick(updateContext, owner);
            var input = updateContext.AllPlayerInputs[playerIndex];
            if (input.last != input.current)
            {
                this.teleportLock = false;
            }
            InventoryCyclingTick(updateContext, input);
            // Applied after InventoryCyclingTick, so inventory cycling uses the input from before
            // MaybeApplyScramble.
            input.current = updateContext.GameState.MaybeApplyScramble(input.current);
            if (this.lowRumble > 0)
            {
                this.lowRumble--;
            }
            if (this.highRumble > 0)
            {
                this.highRumble--;
            }
            if (!(owner.CurrentState is Ambulator.ICantRespondToOutsideInput))
            {
                // Any of the four direction buttons counts as moving.
                if ((input.current & (PlayerInput.ButtonDown | PlayerInput.ButtonLeft | PlayerInput.ButtonRight | PlayerInput.ButtonUp)) != 0)
                {
                    if (this.standingStillTimer > 0)
                    {
                        this.standingStillTimer--;
                    }
                }
                else
                {
                    if (this.standingStillTimer < 240)
                    {
                        this.standingStillTimer++;
                    }
                }
                // The gap between 180 and 240 keeps the flag from flickering: after 240 idle
                // frames it turns on, and it takes 60 frames with a direction held to turn it off
                // again.
                if (this.standingStillTimer <= 180)
                {
                    this.standingStill = false;
                }
                if (this.standingStillTimer >= 240)
                {
                    this.standingStill = true;
                }
            }
            return input.current;
        }

        /// <summary>
        /// The frame Select goes down cycles once and returns without counting. While Select stays
        /// held, nextTime counts frames and repeats get faster: frame 35, frame 75, every 15 frames
        /// from 105 to 195, and then every 5 frames from 205. Frames 50, 100 and 200 never repeat
        /// because each range leaves out its ends.
        /// </summary>
        public void InventoryCyclingTick(UpdateContext updateContext, PlayerInput input)
        {
            if (input.WentDown(PlayerButton.Select))
            {
                CycleInventorySlot(updateContext);
                return;
            }
            if(input.IsDown(PlayerButton.Select))
            {
                nextTime++;
                if((nextTime > 25 && nextTime < 50 && nextTime % 35 == 0) || (nextTime > 50 && nextTime < 100 && nextTime % 25 == 0)
                    || (nextTime > 100 && nextTime < 200 && nextTime % 15 == 0) || (nextTime > 200 && nextTime % 5 == 0))
                {
                    CycleInventorySlot(updateContext);
                    return;
                }
            }
            else
                nextTime = 0;
        }

        /// <summary>
        /// Raises both counters to at least rumbleRange and never shortens a rumble that is already
        /// longer.
        /// </summary>
        public void RumbleOnHit()
        {
            this.lowRumble = Math.Max(this.lowRumble, rumbleRange);
            this.highRumble = Math.Max(this.highRumble, rumbleRange);
        }
        /// <summary>
        /// Update takes one off each counter per call until it reaches 0.
        /// </summary>
        public byte lowRumble;
        public byte highRumble;
              // Controller ends here
        }
}
