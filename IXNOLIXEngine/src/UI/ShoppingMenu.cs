/*
 * Hosts one shop's stock inside a DrawableGameMenu. Update loads the shop's items from
 * definitions.shopItemsBank by shopIndex, and the menu lists them followed by one extra 'Nothing'
 * entry. Each row draws a scrolling localized name with a price column to its right. Update must
 * run before GetCount or DrawItemAt, since both read inventory. SelectItemAt and CancelItemAt
 * return false, and CustomInput does nothing.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI.Helpers;

namespace IXNOLIX.Engine.UI
{
	/// <summary>
	/// Represents a game menu hosting the things contained in a single shop
	/// </summary>
	public class ShoppingMenu : IDrawableGameMenuHost
	{
		#region Source
		protected readonly int shopIndex;
		protected readonly DrawableGameMenu parent;
		private readonly string symbol;
		private readonly Position position;
		private readonly int width;
		private readonly int height;
		#endregion

		/// <summary>
		/// The inventory displayed in this menu
		/// </summary>
		public InventoryItem[] inventory;

		public virtual Position Position { get { return position; } }

		public virtual int Width { get { return width; } }

		public virtual int Height { get { return height; } }

		public bool DeferLayout { get { return false; } }

		public bool HasBackground { get { return true; } }

		public TransitionDirection? Transition { get { return TransitionDirection.RightToLeft; } }

		public bool IsCircular { get { return false; } }

		public bool UseLeftRightSelection { get { return false; } }

		public bool UseLeftRightNavigation { get { return !UseLeftRightSelection; } }

		public bool UseDefaultPagingInput { get { return true; } }

		/// <summary>
		/// Handles showing the caret appropriately for this game menu
		/// </summary>
		public bool ShouldDrawCaret(int itemIndex)
		{
			return true;
		}

		public virtual int ItemsPerPage { get { return 6; } }

		/// <summary>
		/// Inits a shopping menu to host items
		/// </summary>
		public ShoppingMenu(DrawableGameMenu parent, int index, string symbol, Position position, int width, int height)
		{
			this.parent = parent;
			this.symbol = symbol;
			this.position = position;
			this.width = width;
			this.height = height;
			shopIndex = index;
		}

		public virtual void Update(IReadOnlyContext context, Definitions definitions)
		{
			// The array reference is re-read on every update, so whatever the bank holds for this
			// index is what the next update shows.
			inventory = definitions.shopItemsBank[shopIndex];
		}

		// intentionally UI logic here, as this is a display limit for this content, not behavior for gameMenu generally
		public virtual Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink)
		{
			Position startingPosition = itemPosition;
			// The returned start is itemPosition with Y reduced by 17, the same Y the price column
			// uses, so name and price line up.
			startingPosition.Y -= 17;
			var ctx = drawContext;
			var language = ctx.localSettings.language;
			InventoryItem item;
			string itemName;

			// The last index, one past the inventory, is the 'Nothing' row; its item stays null,
			// so DrawItemPrice draws no price for it.
			if (itemIndex == GetCount(ctx.definitions) - 1)
			{
				item = null;
				itemName = ctx.definitions.GetSingleString(Symbols.Nothing, language);
			}
			else
			{
				item = inventory[itemIndex];
				itemName = ctx.definitions.GetSingleString(new TagSet(item.itemTag, Symbols.Name), language);
			}

			// scrolling text to show the option
			this.DrawScrollingLine((GameMenu)parent, drawContext, itemPosition, startingPosition, itemIndex, itemName, Color.White);

			// price for the item
			DrawItemPrice(drawContext, itemPosition, offset, item);

			// new line
			itemPosition.Y -= 15;

			// itemPosition has already had 15 taken from its Y through ref, so the next row starts
			// there, while the caller gets this row's start.
			return startingPosition;
		}

		protected static void DrawItemPrice(CustomDrawContext drawContext, Position itemPosition, Position offset, IStoreItem item, bool drawDebug = false)
		{
			var priceStartPosition = itemPosition;
			// The price column sits 80 right of the row plus offset.X. With itemPosition (10, 100)
			// and offset.X 5 it starts at (95, 83), and the text zone is the 35 by 12 rectangle at
			// (95, -83).
			priceStartPosition.X = itemPosition.X + 80 + offset.X;
			priceStartPosition.Y -= 17;

			if (item != null)
			{
				var price = item.Price;
				var zoneToDraw = new Rectangle(priceStartPosition.X, -(priceStartPosition.Y), 35,
					12);

				MoneyDrawer.DrawAlignedText(drawContext, priceStartPosition, zoneToDraw, price, false, drawDebug);
			}
		}

		// not used
		public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			return false;
		}

		// not used
		public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
		{
			return false;
		}

		// not used
		public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
		{ }

		public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
		{
			return true;
		}

		public virtual int GetCount(Definitions definitions)
		{
			// One more than the stock, for the trailing 'Nothing' row: 3 items give a count of 4,
			// with index 3 as 'Nothing'. This throws NullReferenceException if Update has not yet
			// set inventory.
			return inventory.Length + 1;
		}

		public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
		{
			var language = drawContext.localSettings.language;
			title = drawContext.definitions.GetSingleString(new TagSet(symbol, Symbols.Name), language);
			color = NESColors.ColumbiaBlue;
			return true;
		}

		public Rectangle? GetItemHitZone(Position start, int itemIndex)
		{
			// The hit zone is 79 wide and 12 high, placed at start.Y minus 30.
			return new Rectangle(start.X, start.Y - 30, 79, 12);
		}
	}
}
