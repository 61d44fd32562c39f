/*
 * Runs a shop level where one player at a time steps into a ShopStart region, is walked by a story
 * controller to the nearest ShopStart position, and then shops through a shopping menu and a
 * yes/no menu. Once the level is cleared, BeforeUpdate calls TryStartShopping every frame, ends
 * the session if the shopper is defeated or gone, and updates the shop menu. GetStoryModeControl
 * runs ShoppingTick for the shopper and completes the walk out. orderTransition decides which menu
 * takes input and is drawn, and shopMenu.playerIndex of -1 means nobody is shopping.
 */
using fwd.rollback;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.LevelBehaviours
{
	/// <summary>
	/// Subclasses supply Symbol, which is the tag used for the shopkeeper's name and the shopping
	/// menu, and Index, which feeds the menu, is cast to ShopType and selects the row of
	/// shopItemsBank.
	/// </summary>
	public abstract class ShopBehaviour : LevelBehaviour, IDoNotAutoSpawnEnemies
	{
		/// <summary>
		/// Gang lists that BeginLevel may spawn as hidden enemies; the plain list holds clones and
		/// the other holds agents.
		/// </summary>
		private static readonly string[] ShopBoobyTrap = new[] { Symbols.Clone };
		private static readonly string[] ShopBoobyTrapAgents = new[] { Symbols.Agent };

		/// <summary>
		/// Set by CancelShopping while the player walks to ShopEnd. It blocks TryStartShopping
		/// until GetStoryModeControl sees the arrival or PlayerDidLeave resets it.
		/// </summary>
		private bool exitingShopping;
		protected OrderTransition orderTransition;

		/// <summary>
		/// Choose browses shopMenu, Confirm and Takeout route input to yesNoMenu, and EatIn ignores
		/// the buttons until eating ends.
		/// </summary>
		protected enum OrderTransition : byte
		{
			Choose,
			Confirm,   // Are you sure?

			Takeout,   // Would you like some food to go?

			EatIn      // Eat at the table!
		}

		/// <summary>
		/// playerIndex is the shopping player, or -1 when nobody is shopping; itemIndex is the
		/// selected row, and the last row means leave the shop.
		/// </summary>
		public DrawableGameMenu shopMenu;
		protected DrawableGameMenu yesNoMenu;

		/// <summary>
		/// Filled from shopItemsBank when a takeout/eat-in answer is given.
		/// </summary>
		InventoryItem lastInventoryItem;
		/// <summary>
		/// Player being walked to a ShopStart position; StartShopping runs once the walk arrives or
		/// fails.
		/// </summary>
		public Character playerWaitingForShoppingPath;

		protected abstract string Symbol { get; }
		protected abstract byte Index { get; }

		/// <summary>
		/// Both menus are built here before any update, because BeforeUpdate, AfterDraw and the
		/// story-mode methods all dereference shopMenu. Every ShopKeeper receives the same name,
		/// and the last one found gives the greeting.
		/// </summary>
		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			SpawningAndTriggers(updateContext, targetSpawn, true);

			SetWeather(updateContext);

			BuildShopMenu(updateContext);

			yesNoMenu = new DrawableGameMenu();
			yesNoMenu.host = new YesNoMenu(new Pixel3D.Position(33, 47, 0));

			ShopKeeper shopKeeper = null;
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is ShopKeeper sk)
				{
					sk.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(Symbol, Symbols.ShopKeeper, Symbols.Name));
					shopKeeper = sk;
				}
			}

			if (shopKeeper != null)
				Speaker.SayRandomLine(updateContext, shopKeeper, Symbols.ShopGreeting, false, true, true);

			// Spawn booby trap!
			if (updateContext.GameState.storyProgress.Act >= 3 && updateContext.random.NextBoolean(25))
			{
				// Only from act 3 on, and only when the random check passes; the second check
				// picks agents over clones, and both gangs spawn on the HiddenEnemy team.
				var theBoobyTrap = updateContext.random.NextBoolean(10) ? ShopBoobyTrapAgents : ShopBoobyTrap;
				SpawnFactory.SpawnGangsAtBeginningOfLevel(updateContext, this, theBoobyTrap, ControllerType.Combat, Team.HiddenEnemy, SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable);
			}

			// Comes after every spawn in this method, the optional booby trap included.
			BeginLevelSpawnCleanup(updateContext);
		}

		/// <summary>
		/// The ShoppingMenu host gets a reference back to shopMenu along with Index and Symbol, so
		/// selection state stays on shopMenu.
		/// </summary>
		protected virtual void BuildShopMenu(UpdateContext updateContext)
		{
			shopMenu = new DrawableGameMenu();
			shopMenu.host = new ShoppingMenu(shopMenu, Index, Symbol, new Pixel3D.Position(33, 167, 0), 145, 113);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// Shopping cannot begin until the level is cleared, so a booby-trap gang has to be
			// dealt with first.
			if (LevelIsCleared(updateContext))
				TryStartShopping(updateContext);

			// Ends the session when no player that is still undefeated has the shopper's index,
			// for example if the shopper was knocked out.
			if (shopMenu.playerIndex > -1)
			{
				var playersInside = false;
				foreach (var player in updateContext.players)
				{
					if (!(player.CurrentState is Character.DefeatedState))
					{
						if (((PlayerController)player.controller).playerIndex == shopMenu.playerIndex)
						{
							playersInside = true;
							break;
						}
					}
				}

				if (!playersInside)
					PlayerDidLeave(updateContext, shopMenu.playerIndex);
			}

			// Update menu!
			if (shopMenu.playerIndex > -1)
			{
				shopMenu.Update(updateContext, updateContext.Definitions);
			}
			else
			{
				// With nobody shopping, any shopkeeper line that is still showing is marked to
				// expire.
				if (updateContext.GameState.dialogue.CurrentLine != null && updateContext.GameState.dialogue.CurrentLine.actor is ShopKeeper)
					updateContext.GameState.dialogue.CurrentLine.expires = true;
			}
		}

		/// <summary>
		/// The yes/no menu is drawn over the shop menu only in Confirm and Takeout, so returning to
		/// Choose hides it without a Hide call.
		/// </summary>
		public override void AfterDraw(CustomDrawContext drawContext)
		{
			base.AfterDraw(drawContext);

			if (shopMenu.playerIndex > -1)
			{
				shopMenu.Draw(drawContext, true, true, true);

				switch (orderTransition)
				{
					case OrderTransition.Confirm:
					case OrderTransition.Takeout:
						yesNoMenu.Draw(drawContext, true, true, true);
						break;
				}
			}
		}

		/// <summary>
		/// Only the current shopper counts. The keeper is looked up before playerIndex is cleared,
		/// because GetClosestShopKeeper returns null once it is -1. Removing the story controller
		/// gives the player back normal control.
		/// </summary>
		public override void PlayerDidLeave(UpdateContext updateContext, int playerIndex)
		{
			base.PlayerDidLeave(updateContext, playerIndex);

			if (shopMenu.playerIndex == playerIndex)
			{
				var keeper = GetClosestShopKeeper(updateContext);
				Speaker.SayRandomLine(updateContext, keeper, Symbols.ShopPlayerLeft);
				orderTransition = OrderTransition.Choose;
				shopMenu.Hide();
				shopMenu.playerIndex = -1;
				exitingShopping = false;

				var playerWhoLeft = updateContext.GameState.GetPlayerIncludeInactive(playerIndex);
				if (playerWhoLeft != null)
					storyControllers.Remove(playerWhoLeft);
			}
		}

		/// <summary>
		/// While anyone shops, every controller reports story mode; GetStoryModeControl then keeps
		/// the non-shoppers from acting.
		/// </summary>
		public override bool IsInStoryMode(UpdateContext updateContext,
			IController controller, Ambulator owner)
		{
			if (shopMenu.playerIndex > -1)
				return true;

			shopMenu.playerIndex = -1;
			return base.IsInStoryMode(updateContext, controller, owner);
		}

		/// <summary>
		/// Non-shoppers get no input and false. The shopper runs ShoppingTick, which reads raw
		/// inputs directly. The shopper then walks under the story controller when one exists, and
		/// is held still otherwise.
		/// </summary>
		public override bool GetStoryModeControl(UpdateContext updateContext,
			IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			if (updateContext.GetPlayerByIndex(shopMenu.playerIndex) != owner)
			{
				// HACK: prevent players that AREN'T doing the story mode from picking up shop stuff
				nextInputState = InputState.None;
				return false;
			}

			if (shopMenu.playerIndex > -1)
				ShoppingTick(updateContext, (Character)owner);

			if (storyControllers.TryGetValue(owner, out StoryController storyController))
			{
				// After a cancel, the session ends only once the walk to ShopEnd is guaranteed
				// complete, so playerIndex stays set and story mode stays on during the walk out.
				if (exitingShopping && storyController.DidArriveGuaranteed(updateContext, owner))
				{
					owner.GoToGeneralState(updateContext);
					shopMenu.playerIndex = -1;
					exitingShopping = false;
				}

				return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
			}

			nextInputState = InputState.None;
			return true;
		}

		/// <summary>
		/// Has two phases. With nobody shopping it looks for a grounded player inside a ShopStart
		/// region. With a shopper already chosen it waits for the walk to finish.
		/// </summary>
		protected virtual void TryStartShopping(UpdateContext updateContext)
		{
			if (exitingShopping)
				return;

			// Has someone entered the SHOP zone?!
			if (shopMenu.playerIndex == -1)
			{
				// Clears a leftover ShoppingState from an earlier waiting player before the field
				// is reset.
				if (playerWaitingForShoppingPath != null && playerWaitingForShoppingPath.CurrentState is Character.ShoppingState)
					playerWaitingForShoppingPath.SetState<Ambulator.IdleState>(updateContext);

				playerWaitingForShoppingPath = null;

				var regions = updateContext.GameState.currentLevel.regions[Symbols.ShopStart];
				var positions = updateContext.GameState.currentLevel.positions[Symbols.ShopStart];

				if (regions != null)
				{
					foreach (var region in regions)
					{
						foreach (var player in updateContext.players)
						{
							var storyController = GetStoryControllerFor(player);

							// Go to nearest shop start location!
							if (player.OnGround && region.Contains(player))
							{
								// Starts at the player's own position with distance int.MaxValue.
								// Each ShopStart point that Closer reports as closer replaces it,
								// so if there are no positions the player walks nowhere.
								var chosenPoint = player.position;
								var closestDist = int.MaxValue;
								foreach (var position in positions)
								{
									var point = position.position;
									var closer = Pixel3D.Position.Closer(ref point, ref player.position, ref closestDist);
									if (closer)
										chosenPoint = point;
								}

								storyController.MoveTo(updateContext, player, chosenPoint);
								playerWaitingForShoppingPath = player;
								// Held items are dropped before shopping, and dropped again in
								// StartShopping.
								player.DropEverything(updateContext, 1, 1);

								// Returns right away, so only the first matching player in the
								// first matching region is picked.
								shopMenu.Show(player.GetPlayerIndex());
								return;
							}
						}
					}
				}
			}
			else
			{
				if (playerWaitingForShoppingPath != null)
				{
					var storyController = GetStoryControllerFor(playerWaitingForShoppingPath);
					// Arrival or failure both start shopping, so a blocked path still opens the
					// menu.
					if (storyController.DidArriveOrFail(updateContext, playerWaitingForShoppingPath))
					{
						StartShopping(updateContext, playerWaitingForShoppingPath);
						playerWaitingForShoppingPath = null;
					}
				}
			}
		}

		/// <summary>
		/// The player faces the keeper. With the keeper at X 100 and the player at X 140,
		/// facingLeft becomes true.
		/// </summary>
		protected void StartShopping(UpdateContext updateContext, Character player)
		{
			var closest = GetClosestShopKeeper(updateContext);

			player.facingLeft = closest.position.X < player.position.X;

			player.DropEverything(updateContext, 1, 1);
			player.SetState<Character.ShoppingState>(updateContext);

			orderTransition = OrderTransition.Choose;

			Speaker.SayRandomLine(updateContext, closest, Symbols.ShopStart);
		}

		/// <summary>
		/// Jump or Punch confirms and Grab or Kick backs out. The final switch then routes
		/// navigation input to the active menu in the same frame.
		/// </summary>
		void ShoppingTick(UpdateContext updateContext, Character player)
		{
			var input = updateContext.AllPlayerInputs[(int)shopMenu.playerIndex];
			var shopKeeper = GetClosestShopKeeper(updateContext);

			if (input.WentDown(PlayerButton.Jump) || input.WentDown(PlayerButton.Punch))
			{
				switch (orderTransition)
				{
					case OrderTransition.EatIn:
						break;

					case OrderTransition.Choose:
						// The last row is leave: with GetCount returning 5, itemIndex 4 cancels
						// and rows 0 to 3 choose an item.
						if ((int)shopMenu.itemIndex == shopMenu.host.GetCount(updateContext.Definitions) - 1)
							CancelShopping(updateContext, player, shopKeeper);
						else
							ChooseItem(updateContext, player, shopKeeper);
						break;

					case OrderTransition.Confirm:
						// Row 0 of the yes/no menu is yes.
						if (yesNoMenu.itemIndex == 0)
							TryBuySomething(updateContext, player, shopKeeper);
						else
							CancelConfirmPurchase(updateContext, player, shopKeeper);
						break;

					case OrderTransition.Takeout:
						var controller = (PlayerController)player.controller;
						// The item is still taken from shopMenu's selection; yes means takeout and
						// no means eat in.
						lastInventoryItem = updateContext.Definitions.shopItemsBank[(int)Index][shopMenu.itemIndex];
						if (yesNoMenu.itemIndex == 0)
							TakeOut(updateContext, controller, player, shopKeeper, lastInventoryItem);
						else
							EatIn(updateContext, controller, player, lastInventoryItem, shopKeeper);
						break;
				}
			}
			else if (input.WentDown(PlayerButton.Grab) || input.WentDown(PlayerButton.Kick))
			{
				switch (orderTransition)
				{
					case OrderTransition.EatIn:
						break;

					case OrderTransition.Choose:
						CancelShopping(updateContext, player, shopKeeper);
						break;

					case OrderTransition.Confirm:
						CancelConfirmPurchase(updateContext, player, shopKeeper);
						break;

					case OrderTransition.Takeout:
						CancelConfirmPurchase(updateContext, player, shopKeeper);
						break;
				}
			}

			switch (orderTransition)
			{
				case OrderTransition.EatIn:
					var controller = (PlayerController)player.controller;
					var inventoryItem = controller.GetSelectedInventoryItem(updateContext);

					// Eating is over when this level is still current and either nothing is
					// selected or the player has stopped eating. In a MervsBurger shop it also
					// waits while smilingAtPlayer is set.
					if (updateContext.GameState.currentLevelBehaviour == this && (inventoryItem == null || !player.IsEating))
					{
						if (!(updateContext.GameState.currentLevelBehaviour is Levels.Shops.MervsBurger mervs) || mervs.smilingAtPlayer == null)
						{
							orderTransition = OrderTransition.Choose;
							Speaker.SayRandomLine(updateContext, shopKeeper, Symbols.ShopStart, false, false, false);
						}
					}
					break;

				case OrderTransition.Confirm:
				case OrderTransition.Takeout:
					yesNoMenu.HandleInput(updateContext, updateContext.Definitions, updateContext, updateContext);
					break;

				default:
					shopMenu.HandleInput(updateContext, updateContext.Definitions, updateContext, updateContext);
					break;
			}
		}

		/// <summary>
		/// Moves Choose to Confirm and opens yesNoMenu for the buyer.
		/// </summary>
		void ChooseItem(UpdateContext updateContext, Character player, Actor shopkeeper)
		{
			updateContext.PlayCueGlobal(CueName.NavSelectSound, null);
			player.SetState<Character.OrderState>(updateContext);
			Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopConfirm);
			orderTransition = OrderTransition.Confirm;
			yesNoMenu.Show(player.GetPlayerIndex());
		}

		/// <summary>
		/// Moves Confirm to Takeout, asking whether the item is to go.
		/// </summary>
		void EatInOrTakeOut(UpdateContext updateContext, Character player, Actor shopkeeper)
		{
			updateContext.PlayCueGlobal(CueName.NavSelectSound, null);
			player.SetState<Character.YesState>(updateContext);
			Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopTakeout);
			orderTransition = OrderTransition.Takeout;
			yesNoMenu.Show(player.GetPlayerIndex());
		}

		/// <summary>
		/// Hides the menu and walks the player to the first ShopEnd position. playerIndex stays set
		/// until GetStoryModeControl sees the arrival.
		/// </summary>
		public void CancelShopping(UpdateContext updateContext, Character player, Actor shopkeeper)
		{
			updateContext.PlayCueGlobal(CueName.NavNegativeSound, null);
			Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopEnd, false, true, true);
			var controller = GetStoryControllerFor(player);
			orderTransition = OrderTransition.Choose;
			shopMenu.Hide();
			var chosenPoint = updateContext.GameState.currentLevel.positions[Symbols.ShopEnd][0].position;
			player.SetState<Ambulator.IdleState>(updateContext);
			controller.MoveTo(updateContext, player, chosenPoint);
			exitingShopping = true;
		}

		/// <summary>
		/// Goes back to Choose from either Confirm or Takeout; AfterDraw then stops drawing
		/// yesNoMenu.
		/// </summary>
		void CancelConfirmPurchase(UpdateContext updateContext, Character player, Actor shopkeeper)
		{
			player.SetState<Character.NoState>(updateContext);
			orderTransition = OrderTransition.Choose;
			Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopStart);
		}

		/// <summary>
		/// The checks run in order: free slots, which matter only for consumables, then money, then
		/// mustTakeout, takeout or eat-in. A refusal returns to Choose with the keeper's line.
		/// </summary>
		protected virtual void TryBuySomething(UpdateContext updateContext, Character player, ShopKeeper shopkeeper)
		{
			var menu = (ShoppingMenu)shopMenu.host;

			var item = menu.inventory[(int)shopMenu.itemIndex];
			var controller = (PlayerController)player.controller;

			if (!controller.CanAddInventory && item.consumable)
			{
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound, null);
				Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopNotEnoughSlots, false, true, true);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopStart, false, false, false);
			}
			else if (controller.Money < item.Price)
			{
				player.SetState<Character.NoState>(updateContext);
				updateContext.PlayCueGlobal(CueName.NavNegativeSound, null);
				Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopNotEnoughMoney, false, true, true);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopStart, false, false, false);
			}
			else if (item.mustTakeout)
			{
				TakeOut(updateContext, controller, player, shopkeeper, item);
			}
			else if (item.takeout)
			{
				EatInOrTakeOut(updateContext, player, shopkeeper);
			}
			else
			{
				EatIn(updateContext, controller, player, item, shopkeeper);
			}

			// Achievement stuff
			if (updateContext.achievementTracker != null)
			{
				updateContext.achievementTracker.RegisterItemPurchased(player.GetPlayerIndex(), item);

				if (updateContext.GameState.storyProgress.AllHideoutSwagUnlocked())
				{
					foreach (var playerInner in updateContext.players)
						updateContext.achievementTracker.RegisterAllHideoutSwagPurchased(playerInner.GetPlayerIndex());
				}
			}
		}

		/// <summary>
		/// Money is taken first. A consumable with storedWeapon is consumed at once. Any other
		/// consumable is added to inventory, selected and eaten, leaving the state in EatIn. A
		/// non-consumable only calls its hook and goes back to Choose.
		/// </summary>
		void EatIn(UpdateContext updateContext, PlayerController controller, Character player, InventoryItem item, ShopKeeper shopkeeper)
		{
			if (!item.storedWeapon.HasValue)
				ShopKeepersAreHappy(updateContext);

			updateContext.PlayCueGlobal(CueName.NavSelectSound, null);

			updateContext.GameState.dialogue.Clear();

			controller.RemoveMoney(item.Price);

			if (item.consumable)
			{
				PlayerDidBuyConsumableItem(updateContext, player, item);

				// Add item
				var shopType = (ShopType)Index;

				// Pawn shops use storedWeapon as the index, or 0 without one, while other shops
				// use the menu row; the value is read only in the AddInventory branch.
				byte itemIndex;
				switch (shopType)
				{
					case ShopType.PawnShop:
						itemIndex = (byte)item.storedWeapon.GetValueOrDefault();
						break;

					default:
						itemIndex = shopMenu.itemIndex;
						break;
				}

				if (item.storedWeapon != null)
				{
					PlayerController.ConsumeInventoryItem(updateContext, player, item, false);
				}
				else
				{
					var index = controller.AddInventory(updateContext, shopType, itemIndex);
					// Only a non-negative return is treated as a slot to select and eat.
					if (index >= 0)
					{
						controller.itemIndex = (byte)index;
						player.SetState<Character.BeforeEatState>(updateContext);
					}
				}

				orderTransition = OrderTransition.EatIn;
			}
			else
			{
				PlayerDidBuyNonConsumableItem(updateContext, player, item);
				orderTransition = OrderTransition.Choose;
				Speaker.SayRandomLine(updateContext, shopkeeper, Symbols.ShopStart, false, false, false);
			}
		}

		/// <summary>
		/// Puts every ShopKeeper actor, not just the closest one, into its yes state.
		/// </summary>
		protected static void ShopKeepersAreHappy(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is ShopKeeper shopKeeper)
					shopKeeper.SetState<ShopKeeper.YesState>(updateContext);
			}
		}

		/// <summary>
		/// Empty hooks for subclasses. EatIn calls one of the two, and TakeOut calls only the
		/// consumable hook.
		/// </summary>
		protected virtual void PlayerDidBuyConsumableItem(UpdateContext updateContext, Character player, InventoryItem item) { }
		protected virtual void PlayerDidBuyNonConsumableItem(UpdateContext updateContext, Character player, InventoryItem item) { }

		/// <summary>
		/// The player speaks the purchase line. A pawn shop just selects storedWeapon as itemIndex,
		/// while other shops add the menu row to inventory. Money is removed afterwards, and the
		/// state returns to Choose.
		/// </summary>
		void TakeOut(UpdateContext updateContext, PlayerController controller, Character player, ShopKeeper shopKeeper, InventoryItem item)
		{
			ShopKeepersAreHappy(updateContext);

			player.SetState<Character.TakeoutState>(updateContext);

			SayPurchasePhrase(updateContext, item, player);

			var shopType = (ShopType)Index;

			if (shopType == ShopType.PawnShop)
			{
				controller.itemIndex = (byte)item.storedWeapon.GetValueOrDefault();
			}
			else
			{
				var index = controller.AddInventory(updateContext, shopType, shopMenu.itemIndex);
				if (index >= 0)
				{
					controller.itemIndex = (byte)index;
				}
			}

			controller.RemoveMoney(item.Price);

			if (item.consumable)
				PlayerDidBuyConsumableItem(updateContext, player, item);

			orderTransition = OrderTransition.Choose;
			Speaker.SayRandomLine(updateContext, shopKeeper, Symbols.ShopStart, false, false, false);
		}

		/// <summary>
		/// Returns null when nobody is shopping or the shopper's index has no player. Otherwise
		/// Closer, starting from int.MaxValue, keeps the nearest keeper.
		/// </summary>
		public ShopKeeper GetClosestShopKeeper(UpdateContext updateContext)
		{
			if (shopMenu.playerIndex == -1)
				return null;

			var player = updateContext.GetPlayerByIndex(shopMenu.playerIndex);

			if (player == null)
				return null;

			var min = int.MaxValue;
			var playerPosition = player.position;
			ShopKeeper closestShopKeeper = null;

			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is ShopKeeper shopKeeper && Pixel3D.Position.Closer(ref shopKeeper.position, ref playerPosition, ref min))
					closestShopKeeper = shopKeeper;
			}

			return closestShopKeeper;
		}

		public void SayPurchasePhrase(UpdateContext updateContext, InventoryItem item, Character purchaser)
		{
			var itemName = updateContext.GetSingleString(new Pixel3D.TagSet(item.itemTag, Symbols.Name));
			var phrase = updateContext.GetRandomString(Symbols.ShopPurchase);

			// The purchaser speaks a random ShopPurchase phrase filled with the item's name; the
			// last flag is false when the name already ends in a period.
			Speaker.SayLine(updateContext, purchaser, phrase, itemName, false, true, true, true, !itemName.EndsWith("."));
		}

		/// <summary>
		/// The item tag's blurb is chosen at random and spoken with the purchaser's name.
		/// </summary>
		public void SayBlurbPhrase(UpdateContext updateContext, InventoryItem item, Character purchaser)
		{
			var phrase = updateContext.GetRandomString(new Pixel3D.TagSet(item.itemTag, Symbols.Blurb));

			Speaker.Sentence(updateContext, phrase, purchaser.Name, null, false, true, false, purchaser);
		}
	}
}
