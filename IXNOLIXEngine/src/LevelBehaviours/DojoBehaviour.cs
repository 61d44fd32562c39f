/*
 * Runs a dojo shop level. BeginLevel clears the weather, spawns the level, builds the move menu
 * and the yes/no menu, then names the first ShopKeeper and has it greet. TryStartShopping opens
 * the shop only when no Dummy actors are present. TryBuySomething reads the menu selection. The
 * second-to-last entry spawns practice dummies and the last entry cancels. Any other entry maps to
 * a DojoItem that must pass four checks before LearnMove charges for it, unlocks it, announces it
 * and checks for the achievement. PlayerDidLearnMove then runs as an overridable hook that can
 * unlock extra moves.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours.Levels.Shops;
using IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours
{
    public abstract class DojoBehaviour : ShopBehaviour
    {
        /// <summary>
        /// One-symbol spawn lists handed to SpawnFactory.SpawnBatch when the practice entry is
        /// chosen; which list is used depends on the act, a random roll and, in Merlins, whether a
        /// Fish is present.
        /// </summary>
        static readonly string[] PracticeDummiesRegular = new[] { Symbols.Dummy };
        static readonly string[] PracticeDummiesEvil = new[] { Symbols.DummyEvil };
        static readonly string[] PracticeDummiesBoobyTrap = new[] { Symbols.Clone };

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            this.weatherType = WeatherType.None;
            // This runs before the actor scan below, so any ShopKeeper it places is already in the
            // actor list the loop walks.
            SpawningAndTriggers(updateContext, targetSpawn);

            shopMenu = new DrawableGameMenu();
            // The menu gets this level's Index and Symbol; TryBuySomething reads dojoItemsBank
            // with the same Index, so the menu rows and the purchasable items line up.
            shopMenu.host = new DojoMenu(shopMenu, Index, Symbol, new Position(33, 167, 0), 145, 113);

            yesNoMenu = new DrawableGameMenu();
            yesNoMenu.host = new YesNoMenu(new Position(33, 47, 0));

            // Only the first ShopKeeper found is named and greets; the break stops any later ones
            // from speaking over it.
            foreach (Actor actor in updateContext.GameState.actors)
            {
                ShopKeeper shopKeeper = actor as ShopKeeper;
                if (shopKeeper != null)
                {
                    // The name comes from a string tagged with this level's Symbol, so each dojo
                    // can give its keeper a different name.
                    shopKeeper.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbol, Symbols.ShopKeeper, Symbols.Name));
                    shopKeeper.SayRandomLine(updateContext, new TagSet(Symbols.ShopGreeting));
                    break;
                }
            }

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        protected override void TryStartShopping(UpdateContext updateContext)
        {
            // Counts Dummy actors. While any remain, a practice session is still running, and the
            // shop will not reopen until all of them are gone.
            int practiceDummies = 0;
            foreach (Actor actor in updateContext.GameState.actors)
            {
                if (actor is Dummy)
                {
                    practiceDummies += 1;
                }
            }

            if(practiceDummies == 0)
            {
                base.TryStartShopping(updateContext);
            } 
        }

        protected override void TryBuySomething(UpdateContext updateContext, Character shoppingPlayer, ShopKeeper shopkeeper)
        {
            PlayerController controller = (PlayerController)shoppingPlayer.controller;

            DojoItem[] items = updateContext.Definitions.dojoItemsBank[Index];
            // The last two menu rows are fixed actions, not moves. For example, if GetCount
            // returns 6, row 4 spawns practice dummies, row 5 cancels, and rows 0 to 3 are moves.
            if (shopMenu.itemIndex == shopMenu.host.GetCount(updateContext.Definitions) - 2)
            {
                ShopKeepersAreHappy(updateContext);

                // From act 3 on, a random roll can swap the regular dummy for the clone list;
                // otherwise regular dummies are used.
                string[] practiceDummiesToUse = updateContext.GameState.storyProgress.Act >= 3 && updateContext.random.NextBoolean(20) ? PracticeDummiesBoobyTrap : PracticeDummiesRegular;
                ControllerType controllerType = ControllerType.Combat;
                Team team = Team.Evil;
                // In Merlins, any Fish actor forces the evil dummy list, overriding whatever the
                // roll above picked.
                if (this is Merlins)
                {
                    foreach (Actor item in updateContext.GameState.actors)
                    {
                        if (item is Actors.Weapons.Fish)
                        {
                            practiceDummiesToUse = PracticeDummiesEvil;
                            break;
                        }
                    }
                }

                // Dummies spawn on the evil team with a combat controller and drop in at random
                // positions from the sky.
                SpawnFactory.SpawnBatch(updateContext, practiceDummiesToUse, controllerType, team, SpawnPositionStrategy.RandomPositionFromTheSky, null, 5,
                    null, 20);

                // Shopping ends right after the spawn; TryStartShopping then keeps the shop closed
                // until every dummy is gone.
                CancelShopping(updateContext, shoppingPlayer, shopkeeper);
                return;
            }
            else if (shopMenu.itemIndex == shopMenu.host.GetCount(updateContext.Definitions) - 1)
            {
                CancelShopping(updateContext, shoppingPlayer, shopkeeper);
                return;
            }

            int minIndex = -1;
            int maxIndex = -1;
            DojoMenu.GetMoveIndicesForPlayer(items, shoppingPlayer.Type, ref minIndex, ref maxIndex);

            // minIndex offsets the menu row into the dojo's full item array, which holds moves for
            // every character type. For example, minIndex 3 and row 1 select items[4]. Math.Max
            // keeps the index from going below 0 when minIndex is still -1.
            DojoItem item2 = items[Math.Max(0, minIndex + shopMenu.itemIndex)];

            // Four checks run in order (already learned, money, level, special power), and the
            // first one that fails refuses the purchase. Each refusal clears the player state,
            // plays the negative cue, says the reason, sets the menu back to Choose and repeats
            // the shop's start line.
            bool alreadyUnlocked = shoppingPlayer.IsMoveUnlocked(item2.unlockIndex);
            if (alreadyUnlocked)
            {
                shoppingPlayer.SetState<Character.NoState>(updateContext);
                updateContext.PlayCueWorld(CueName.NavNegativeSound, shoppingPlayer);
                shopkeeper.SayRandomLine(updateContext, new TagSet(Symbols.ShopAlreadyLearned));
                orderTransition = OrderTransition.Choose;
                Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(Symbols.ShopStart), false, false, false, null, null, false);
                return;
            }

            if (controller.Money < item2.Price)
            {
                shoppingPlayer.SetState<Character.NoState>(updateContext);
                updateContext.PlayCueWorld(CueName.NavNegativeSound, shoppingPlayer);
                shopkeeper.SayRandomLine(updateContext, new TagSet(Symbols.ShopNotEnoughMoney));
                orderTransition = OrderTransition.Choose;
                Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(Symbols.ShopStart), false, false, false, null, null, false);
                return;
            }

            if (controller.Level < item2.minLevel)
            {
                shoppingPlayer.SetState<Character.NoState>(updateContext);
                updateContext.PlayCueWorld(CueName.NavNegativeSound, shoppingPlayer);
                shopkeeper.SayRandomLine(updateContext, new TagSet(Symbols.ShopCantLearnLevel));
                orderTransition = OrderTransition.Choose;
                Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(Symbols.ShopStart), false, false, false, null, null, false);
                return;
            }

            // The item's spCost is capped at 63 before the comparison, so an item costing 80 only
            // needs a maxSpecialPower of 63.
            if (controller.maxSpecialPower < Math.Min((byte)63, item2.spCost))
            {
                shoppingPlayer.SetState<Character.NoState>(updateContext);
                updateContext.PlayCueWorld(CueName.NavNegativeSound, shoppingPlayer);
                shopkeeper.SayRandomLine(updateContext, new TagSet(Symbols.ShopCantLearnSpecial));
                orderTransition = OrderTransition.Choose;
                Speaker.SayRandomLine(updateContext, shopkeeper, new TagSet(Symbols.ShopStart), false, false, false, null, null, false);
                return;
            }

            // YesState is set only after every check has passed.
            shoppingPlayer.SetState<Character.YesState>(updateContext);

            LearnMove(updateContext, controller, shoppingPlayer, shopkeeper, item2);
            // This must follow LearnMove, because the hooks test whether a set of moves is
            // complete, and that set now includes the move just learned.
            PlayerDidLearnMove(updateContext, controller, shoppingPlayer, item2);
        }

        /// <summary>
        /// Paul gets unlock index 12 once his combo punches are all unlocked, and Provie gets 22
        /// once her dance moves are. Both conditions are checked after every purchase, so the extra
        /// unlock can fire again harmlessly.
        /// </summary>
        protected virtual void PlayerDidLearnMove(UpdateContext updateContext, PlayerController controller, Character shoppingPlayer, DojoItem item)
        {
            if (shoppingPlayer.Type == CharacterType.Paul)
            {
                Paul paul = shoppingPlayer as Paul;
                if (paul != null && paul.ComboPunchesAreUnlocked())
                {
                    controller.UnlockMove(12);
                }
            }
            if (shoppingPlayer.Type == CharacterType.Provie)
            {
                Provie provie = shoppingPlayer as Provie;
                if (provie != null && provie.DanceMovesAreUnlocked())
                {
                    controller.UnlockMove(22);
                }
            }
        }

        /// <summary>
        /// Sets orderTransition to EatIn, pays for the move from the given controller, and unlocks
        /// it through the player's own controller. When called from TryBuySomething, these are the
        /// same controller.
        /// </summary>
        protected void LearnMove(UpdateContext updateContext, PlayerController controller, Character player, ShopKeeper shopkeeper, DojoItem item)
        {
            ShopKeepersAreHappy(updateContext);

            controller.RemoveMoney(item.Price);
            orderTransition = OrderTransition.EatIn;
            updateContext.PlayCueGlobal(CueName.NavSelectSound, null);
            PlayerController playerController = (PlayerController)player.controller;
            playerController.UnlockMove(item.unlockIndex);

            // Clearing dialogue first makes the purchase sentence play straight away instead of
            // queuing behind earlier lines.
            updateContext.GameState.dialogue.Clear();
            string itemNameWith_AM_Suffix = updateContext.GetSingleString(item.moveTag);
            string purchasedText = updateContext.GetRandomString(Symbols.ShopPurchaseLearn);
            // The purchase template is filled with the player's name and the move's display
            // string.
            Speaker.Sentence(updateContext, purchasedText, player.Name, itemNameWith_AM_Suffix, true, true, false, player);

            // The achievement is registered only when a tracker exists and the player has every
            // move in all four dojos, not just this one.
            if (AllPlayerPurchasedMovesUnlocked(updateContext, player) && updateContext.achievementTracker != null)
            {
                updateContext.achievementTracker.RegisterAllPlayerMovesUnlocked(player.GetPlayerIndex());
            }
        }

        private static bool AllPlayerPurchasedMovesUnlocked(UpdateContext updateContext, Character player)
        {
            // The && chain stops at the first dojo with a move the player still lacks.
            return
                PlayerMovesUnlockedForDojo(updateContext, player, DojoType.MartialArtsDojo) &&
                PlayerMovesUnlockedForDojo(updateContext, player, DojoType.SpecialsDojo) &&
                PlayerMovesUnlockedForDojo(updateContext, player, DojoType.WrestlingDojo) &&
                PlayerMovesUnlockedForDojo(updateContext, player, DojoType.Merlins);
        }

        /// <summary>
        /// The range runs from minIndex to maxIndex, both inclusive. A character with no moves in
        /// the dojo counts as all unlocked.
        /// </summary>
        private static bool PlayerMovesUnlockedForDojo(UpdateContext updateContext, Character player, DojoType dojoType)
        {
            // The bank is indexed by the DojoType cast to int, the same way the menu indexes it
            // with the level's Index.
            var allDojoMoves = updateContext.Definitions.dojoItemsBank[(int)dojoType];
            int minIndex = -1, maxIndex = -1;
            DojoMenu.GetMoveIndicesForPlayer(allDojoMoves, player.Type, ref minIndex, ref maxIndex);
            // If GetMoveIndicesForPlayer leaves both indices at -1, the loop runs from 0 to -1,
            // never executes, and returns true.
            for (int i = Math.Max(0, minIndex); i <= maxIndex; ++i)
            {
                DojoItem dojoItem = allDojoMoves[i];
                if (!player.IsMoveUnlocked(dojoItem.unlockIndex))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
