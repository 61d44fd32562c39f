/*
 * Keeps a cursor over a list of menu items supplied by a host and turns player button presses into
 * single steps, page jumps, selects and cancels. A drawable form also slides in and out. GameMenu
 * holds the position state (itemIndex, caretIndex, pageStart) and asks its IGameMenuHost for the
 * item count, the page size, permission to move, and what select or cancel does. Every move goes
 * through NextItem or PreviousItem, which keep the page window around the caret. DrawableGameMenu
 * adds Draw, which has the host draw each visible row, and Show/Hide, which start a slide that
 * Update advances tick by tick. The host field must be set before any of these run.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.UI
{
	public class GameMenu
	{
		/// <summary>
		/// Chooses whose input HandleInput reads. At -1 it reads all four players in turn. At 0 or
		/// more it reads only that player. Below -1 it reads no one. Show sets this field.
		/// </summary>
		public sbyte playerIndex = -1;
		/// <summary>
		/// Holds the item last accepted by a select (or a Left/Right action), or -1 when none is.
		/// Every call to NextItem or PreviousItem clears it.
		/// </summary>
		public sbyte selectedItemIndex = -1;
		public const int KillScreen = -9;
		public const int LineSpacing = 15;

		/// <summary>
		/// Every method here dereferences this field. Draw also casts it to IDrawableGameMenuHost.
		/// </summary>
		public IGameMenuHost host;

		/// <summary>
		/// caretIndex is the row that gets the caret drawn on it, and it is the index passed to the
		/// host's select and cancel. Every path in this class changes it together with itemIndex.
		/// </summary>
		public byte caretIndex = 0;
		public byte itemIndex = 0;
		public byte pageStart = 0; 

		/// <summary>
		/// Counts Update calls since the last move or Reset, both of which set it back to 0.
		/// </summary>
		public ushort scrollTicks = 0;

		/// <summary>
		/// Counts how many ticks Down or Up has been held, capped at 200, and drives the
		/// auto-repeat in NavigationTick. Each counter returns to 0 once its direction is released.
		/// </summary>
		private byte downTime = 0;
		private byte upTime = 0;

		protected static readonly TagSet CaretTags = new TagSet(Symbols.Caret);
		protected static readonly TagSet CaretVerticalTags = new TagSet(Symbols.Caret, Symbols.Vertical);
		protected static readonly TagSet CaretVerticalReverseTags = new TagSet(Symbols.Caret, Symbols.Vertical, Symbols.Reverse);

		public void ResetSelectedItemIndex()
		{
			this.selectedItemIndex = -1;
		}

		/// <summary>
		/// The drawable subclass overrides this method without calling it, so changes made here
		/// don't reach that subclass.
		/// </summary>
		public virtual void Update(IReadOnlyContext updateContext, Definitions definitions)
		{
			this.host.Update(updateContext, definitions);
			this.scrollTicks++;
		}

		/// <summary>
		/// In all-player mode each player's input is applied in turn within one call. If two
		/// players press Down in the same frame, the cursor moves two items.
		/// </summary>
		public void HandleInput(IReadOnlyContext updateContext, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc)
		{
			if (this.playerIndex == -1)
			{
				for (int i = 0; i < 4; i++)
				{
					PlayerInput playerInput = updateContext.AllPlayerInputs[i];
					this.InputForOne(updateContext, definitions, audioPlayer, loc, playerInput, i);
				}
			}
			else if (this.playerIndex > -1)
			{
				PlayerInput playerInput2 = updateContext.AllPlayerInputs[(int)this.playerIndex];
				this.InputForOne(updateContext, definitions, audioPlayer, loc, playerInput2, (int)this.playerIndex);
			}
		}

		/// <summary>
		/// Steps run in this order: host input, page jumps, single steps, then select or cancel. A
		/// select pressed in the same frame as a move therefore acts on the caret after the move.
		/// </summary>
		public void InputForOne(IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
		{
			this.host.CustomInput(context, audioPlayer, loc, input, playerIndex);

			int itemCount = this.host.GetCount(definitions);
			// Rounds the page count up: 7 items at 3 per page gives ceil(2.33) = 3. With no page
			// size the list counts as one page. An empty list with a page size gives 0 pages.
			int pages = this.host.ItemsPerPage > 0 ? (int)Math.Ceiling((decimal)itemCount / (decimal)this.host.ItemsPerPage) : 1;

			if (this.host.UseDefaultPagingInput && pages > 1)
			{
				// Jumps forward by running NextItem ItemsPerPage times with sounds muted, then
				// plays one cue for the whole jump. With 7 items at 3 per page, starting on item
				// 5: a non-circular list reaches 6 and stops. A circular list goes to 6, wraps to
				// 0 through Reset, then reaches 1.
				if (input.WentDown(PlayerButton.Special))
				{
					byte oldItemIndex = this.itemIndex;

					for (int i = 0; i < this.host.ItemsPerPage; i++)
						this.NextItem(context, definitions, audioPlayer, false);

					audioPlayer.PlayCueGlobal(this.itemIndex != oldItemIndex ? CueName.NavPositiveSound : CueName.NavNegativeSound);
				}

				// Jumps back a page the same way, through PreviousItem.
				if (input.WentDown(PlayerButton.Select))
				{
					byte oldItemIndex = this.itemIndex;

					for (int i = 0; i < this.host.ItemsPerPage; i++)
						this.PreviousItem(context, audioPlayer, false);

					audioPlayer.PlayCueGlobal(this.itemIndex != oldItemIndex ? CueName.NavPositiveSound : CueName.NavNegativeSound);
				}
			}

			// When Left and Right are used for select and cancel, they can't move the cursor.
			// Otherwise they act as extra Down and Up keys, but only on a single-page list whose
			// host asks for it.
			if (!this.host.UseLeftRightSelection)
			{
				if (pages == 1)
				{
					if (this.host.UseLeftRightNavigation)
						this.NavigationTick(context, definitions, audioPlayer, input,
											PlayerButton.Down, PlayerButton.Up,
											PlayerButton.Right, PlayerButton.Left);
					else
						this.NavigationTick(context, definitions, audioPlayer, input,
											PlayerButton.Down, PlayerButton.Up);
				}
				else
					this.NavigationTick(context, definitions, audioPlayer, input,
										PlayerButton.Down, PlayerButton.Up);
			}

			else
				this.NavigationTick(context, definitions, audioPlayer, input,
										PlayerButton.Down, PlayerButton.Up);

			if (!this.host.UseLeftRightSelection)
			{
				if (IsMenuSelect(input))
				{
					// The host receives the caret row, while the stored selection takes itemIndex.
					if (this.host.SelectItemAt(this.caretIndex, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.selectedItemIndex = (sbyte)this.itemIndex;
						audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
					}
				}
				else if (IsMenuCancel(input))
				{
					if (this.host.CancelItemAt(this.caretIndex, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.ResetSelectedItemIndex();
						audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
					}
				}
			}

			else
			{
				// Right selects and Left cancels the caret's item, and on success both record
				// itemIndex as selected with the select cue. Jump/Punch and Grab/Kick pass -1
				// instead of an item and clear the selection on success. Only the first matching
				// input in this chain is handled per call.
				if (input.WentDownDirection(PlayerButton.Right))
				{
					if (this.host.SelectItemAt(this.caretIndex, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.selectedItemIndex = (sbyte)this.itemIndex;
						audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
					}
				}

				else if (input.WentDownDirection(PlayerButton.Left))
				{
					if (this.host.CancelItemAt(this.caretIndex, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.selectedItemIndex = (sbyte)this.itemIndex;
						audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
					}
				}
				else if (IsMenuSelect(input))
				{
					if (this.host.SelectItemAt(-1, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.ResetSelectedItemIndex();
						audioPlayer.PlayCueGlobal(CueName.NavSelectSound);
					}
				}

				else if (IsMenuCancel(input))
				{
					if (this.host.CancelItemAt(-1, context, definitions, audioPlayer, loc, playerIndex))
					{
						this.ResetSelectedItemIndex();
						audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
					}
				}
			}
		}

		/// <summary>
		/// A Jump or Punch press confirms.
		/// </summary>
		private static bool IsMenuSelect(PlayerInput input)
		{
			return input.WentDown(PlayerButton.Jump) || input.WentDown(PlayerButton.Punch);
		}

		/// <summary>
		/// A Grab or Kick press cancels.
		/// </summary>
		private static bool IsMenuCancel(PlayerInput input)
		{
			return input.WentDown(PlayerButton.Grab) || input.WentDown(PlayerButton.Kick);
		}

		private void NavigationTick(IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, PlayerInput input,
										PlayerButton down, PlayerButton up,
										PlayerButton? down2 = null, PlayerButton? up2 = null)
		{
			int itemCount = this.host.GetCount(definitions);

			// A single item can't move, so the hold counters are left untouched. An empty list
			// isn't caught here and still reaches NextItem.
			if (itemCount == 1)
				return;

			// A fresh press steps once right away. Holding the direction steps again on the
			// schedule below.
			if (input.WentDownDirection(down) || (down2.HasValue && input.WentDownDirection(down2.Value)))
			{
				this.NextItem(context, definitions, audioPlayer);
			}
			else if (input.IsDownDirection(down) || (down2.HasValue && input.IsDownDirection(down2.Value)))
			{
				if (this.downTime < 200)
					this.downTime++;

				// Repeats fire on these held-tick counts: 35 (the only multiple of 35 between 25
				// and 50), then 75, then every 15 ticks from 105 to 195. From 200, where the count
				// stops rising, a repeat fires on every call. Counts 50 and 100 fall outside every
				// range and never fire.
				if (
					downTime > 25 && downTime < 50 && downTime % 35 == 0
					|| downTime > 50 && downTime < 100 && downTime % 25 == 0
					|| downTime > 100 && downTime < 200 && downTime % 15 == 0
					|| downTime >= 200 && downTime % 5 == 0
				)
					this.NextItem(context, definitions, audioPlayer);
			}
			else
				this.downTime = 0;


			// Up is checked after Down, so holding both can step forward and back in one frame.
			// The return keeps the press frame from also counting as held time, matching the
			// else-if used for Down.
			if (input.WentDownDirection(up) || (up2.HasValue && input.WentDownDirection(up2.Value)))
			{
				this.PreviousItem(context, audioPlayer);
				return;
			}

			if (input.IsDownDirection(up) || (up2.HasValue && input.IsDownDirection(up2.Value)))
			{
				if (this.upTime < 200)
					this.upTime++;

				if (
					upTime > 25 && upTime < 50 && upTime % 35 == 0
					|| upTime > 50 && upTime < 100 && upTime % 25 == 0
					|| upTime > 100 && upTime < 200 && upTime % 15 == 0
					|| upTime >= 200 && upTime % 5 == 0
				)
				{
					this.PreviousItem(context, audioPlayer);
					return;
				}
			}
			else
				this.upTime = 0;
		}

		/// <summary>
		/// Steps forward only if the host's OnNextItem allows it. Cues play only in immediate mode,
		/// which lets a page jump play a single cue. The selection and scrollTicks are cleared even
		/// when the step is refused.
		/// </summary>
		public void NextItem(IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, bool immediateMode = true)
		{
			this.ResetSelectedItemIndex();
			this.scrollTicks = 0;

			int length = this.host.GetCount(definitions);
			int end = (length - 1);

			if (this.itemIndex < end)
			{
				byte oldItemIndex = this.itemIndex;

				if (this.host.OnNextItem(context, oldItemIndex, audioPlayer))
				{
					if (immediateMode)
						audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
					this.itemIndex++;

					// When the caret is on the last visible row, scrolls so the new item becomes
					// the last row of the page. Example at 3 per page, pageStart 0, caret 2:
					// itemIndex becomes 3, newPage = 1 + 3 - 3 = 1, and the page shows items 1 to
					// 3.
					if (this.caretIndex >= this.pageStart + (this.host.ItemsPerPage - 1))
					{
						int newPage = 1 + itemIndex - this.host.ItemsPerPage;
						this.pageStart = (byte)Math.Max(0, newPage);
					}

					this.caretIndex++;

					return;
				}

				if (immediateMode)
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
			}

			else if (this.host.IsCircular)
			{
				// At the end of a circular list the host is still asked. If it agrees, Reset wraps
				// the cursor to item 0 on the first page.
				byte oldItemIndex = this.itemIndex;

				if (this.host.OnNextItem(context, oldItemIndex, audioPlayer))
				{
					if (immediateMode)
						audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);

					this.Reset();

					return;
				}

				if (immediateMode)
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
			}

			else if (immediateMode)
				audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
		}

		/// <summary>
		/// Works like NextItem in reverse. It takes no Definitions, so the circular wrap reads the
		/// count from context.Definitions.
		/// </summary>
		public void PreviousItem(IReadOnlyContext context, IAudioPlayer audioPlayer, bool immediateMode = true)
		{
			this.ResetSelectedItemIndex();
			this.scrollTicks = 0;

			if (this.itemIndex > 0)
			{
				byte oldItemIndex = this.itemIndex;

				if (this.host.OnPreviousItem(context, oldItemIndex, audioPlayer))
				{
					this.itemIndex--;

					// When the caret is on the top visible row and earlier items are hidden,
					// scrolls up one. Example: pageStart 1 with caret 1 becomes pageStart 0 with
					// caret 0.
					if (this.pageStart > 0 && this.caretIndex <= this.pageStart)
						this.pageStart--;

					this.caretIndex--;

					if (immediateMode)
						audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
					return;
				}

				else if (immediateMode)
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
			}

			else if (this.host.IsCircular)
			{
				byte oldItemIndex = this.itemIndex;

				if (this.host.OnPreviousItem(context, oldItemIndex, audioPlayer))
				{
					int count = this.host.GetCount(context.Definitions);

					this.itemIndex = (byte)(count - 1);
					this.caretIndex = (byte)(count - 1);
					// Wraps to the last item and keeps the last page full. Example: 7 items at 3
					// per page gives pageStart 4, showing items 4 to 6 with the caret on 6.
					this.pageStart = (byte)(this.host.ItemsPerPage > 0 ? Math.Max(0, count - this.host.ItemsPerPage) : 0);

					if (immediateMode)
						audioPlayer.PlayCueGlobal(CueName.NavPositiveSound);
					return;
				}

				else if (immediateMode)
					audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
			}
			else if (immediateMode)
				audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
		}

		/// <summary>
		/// playerIndex and the hold counters are left as they are.
		/// </summary>
		public void Reset()
		{
			this.itemIndex = 0;
			this.pageStart = 0;
			this.caretIndex = 0;
			this.scrollTicks = 0;
			this.ResetSelectedItemIndex();
		}
	}

	/// <summary>
	/// Adds drawing and a horizontal slide when the menu is shown or hidden. The slide offset is
	/// added to the menu position only if the host has a Transition.
	/// </summary>
	public class DrawableGameMenu : GameMenu
	{
		private enum MenuTransition : byte
		{
			None,
			In,
			Out
		};

		/// <summary>
		/// transitionTicks counts Update calls since Show or Hide. transitionOffset is the current
		/// horizontal shift.
		/// </summary>
		private MenuTransition menuTransition = MenuTransition.None;
		private byte transitionTicks = 0;
		private Position transitionOffset;

		/// <summary>
		/// When set, every visible item the host allows gets a caret, not just the caret row.
		/// </summary>
		public bool drawAllCarets = false;

		/// <summary>
		/// Unless the host defers layout, draws the background and the title with paging arrows,
		/// then the rows starting at pageStart. The cast throws InvalidCastException if the host
		/// doesn't implement IDrawableGameMenuHost.
		/// </summary>
		public void Draw(CustomDrawContext drawContext, bool enabled = true, bool pagingIsVertical = true, bool blink = true)
		{
			IDrawableGameMenuHost drawableGameMenu = (IDrawableGameMenuHost)this.host;

			Position menuPos = drawableGameMenu.Position;
			if (this.host.Transition != null)
				menuPos += this.transitionOffset;

			if (!drawableGameMenu.DeferLayout)
			{
				if (this.host.HasBackground)
					WindowDrawer.Draw(drawContext, menuPos,
						   drawableGameMenu.Width, drawableGameMenu.Height,
						   true);

				if (host.TryGetTitle(drawContext, out string title, out Color labelColor))
				{
					// The rectangle uses the negated menu Y. The vector that DrawAlignedString
					// returns becomes the arrows' anchor, with its Y negated again.
					Rectangle bounds = new Rectangle(menuPos.X, -menuPos.Y + 4,
													 drawableGameMenu.Width, drawContext.defaultFont.LineSpacing);
					Vector2 size = drawContext.DrawAlignedString(drawContext.defaultFont, title, bounds,
													   CustomDrawContext.Alignment.Center, labelColor);

					Position titlePos = new Position((int)size.X, (int)-size.Y, 0);

					// Draws a back arrow when earlier items are scrolled off. An even title width
					// is made odd before halving: 40 becomes 41, 41 / 2 = 20, which places the
					// arrow 23 pixels left of the anchor.
					if (this.pageStart > 0)
					{
						int strWidth = (int)drawContext.defaultFont.MeasureString(title).X;

						if (strWidth % 2 == 0)
							strWidth++;

						Position caretPosition = titlePos;
						caretPosition.X += -3 - strWidth / 2;
						caretPosition.Y += -4;

						if (pagingIsVertical)
						{
							caretPosition.X -= 4;
							caretPosition.Y += 1;
						}

						DrawCaret(drawContext, caretPosition, true, labelColor, pagingIsVertical);
					}
					// Draws a forward arrow when items lie past this page. An odd width is made
					// even: 41 becomes 42, 42 / 2 = 21, which places the arrow 22 to the right.
					// Vertical paging moves each arrow 4 further out and adds 1 to Y.
					if (this.pageStart < this.host.GetCount(drawContext.definitions) - this.host.ItemsPerPage)
					{
						int strWidth = (int)drawContext.defaultFont.MeasureString(title).X;

						if (strWidth % 2 != 0)
							strWidth++;

						Position caretPosition = titlePos;
						caretPosition.X += 1 + strWidth / 2;
						caretPosition.Y += -4;

						if (pagingIsVertical)
						{
							caretPosition.X += 4;
							caretPosition.Y += 1;
						}

						DrawCaret(drawContext, caretPosition, false, labelColor, pagingIsVertical);
					}
				}
			}

			// end may pass the item count, and the loop skips those indices. An empty list still
			// draws item 0 once.
			int end = this.pageStart + this.host.ItemsPerPage;
			int length = host.GetCount(drawContext.definitions);

			Position itemPos = new Position(menuPos.X + LineSpacing, menuPos.Y, 0);

			if (length == 0)
			{
				this.DrawItem(drawContext, 0, itemPos, this.transitionOffset, enabled, blink);
				return;
			}

			for (byte i = this.pageStart; i < end; i++)
			{
				if (i >= length)
					continue;

				itemPos = this.DrawItem(drawContext, i, itemPos, this.transitionOffset, enabled, blink);
			}
		}

		/// <summary>
		/// The host draws item i and advances itemPosition by ref. The advanced position is
		/// returned so it feeds the next row.
		/// </summary>
		private Position DrawItem(CustomDrawContext drawContext, byte i, Position itemPosition, Position offset, bool enabled, bool blink)
		{
			Position old = itemPosition;
			Position drawPos = this.host.DrawItemAt(i, ref itemPosition, offset, drawContext, blink);

			if (enabled &&
				(this.drawAllCarets || this.caretIndex == i) &&
				this.host.ShouldDrawCaret(i))
			{
				// Moves the caret by the step the host added to itemPosition, then 7 to the left
				// and +4 in Y.
				drawPos += (itemPosition - old);
				drawPos.X -= 7;
				drawPos.Y += 4;
				DrawCaret(drawContext, drawPos, false, Color.White, false);
			}

			return itemPosition;
		}

		private static void DrawCaret(CustomDrawContext drawContext, Position caretPosition, bool caretFacingLeft, Color caretColor, bool caretVertical)
		{
			// Horizontal carets use the Caret tags alone, while vertical ones pick the Reverse
			// variant when facing left. Only the first frame is drawn.
			Animation caretAnimation = drawContext.definitions.hud[caretVertical ? (caretFacingLeft ? CaretVerticalReverseTags : CaretVerticalTags) : CaretTags];
			AnimationFrame caretFrame = caretAnimation.Frames[0];

			caretFrame.Draw(drawContext, caretPosition, caretFacingLeft, caretColor);
		}

		/// <summary>
		/// Repeats the base steps instead of calling base.Update, and advances the slide between
		/// the host update and the tick count.
		/// </summary>
		public override void Update(IReadOnlyContext updateContext, Definitions definitions)
		{
			this.host.Update(updateContext, definitions);

			if (this.host.Transition != null)
				this.TransitionTick(this.host.Transition.Value);

			this.scrollTicks++;
		}

		/// <summary>
		/// Applies the first slide offset at once, so the menu starts off to the side before the
		/// first Update. Then it binds the menu to the player index (-1 for all) and resets the
		/// cursor.
		/// </summary>
		public void Show(int index)
		{
			this.menuTransition = MenuTransition.In;
			this.transitionTicks = 0;

			if (this.host.Transition != null)
			{
				switch (this.host.Transition.Value)
				{
					case TransitionDirection.RightToLeft:
						this.RightToLeftTransition();
						break;

					case TransitionDirection.LeftToRight:
						this.LeftToRightTransition();
						break;

					default:
						break;
				}
			}

			this.playerIndex = (sbyte)index;

			this.Reset();
		}

		/// <summary>
		/// Leaves playerIndex and the cursor untouched.
		/// </summary>
		public void Hide()
		{
			this.menuTransition = MenuTransition.Out;
			this.transitionTicks = 0;

			if (this.host.Transition != null)
			{
				switch (this.host.Transition.Value)
				{
					case TransitionDirection.RightToLeft:
						this.RightToLeftTransition();
						break;

					case TransitionDirection.LeftToRight:
						this.LeftToRightTransition();
						break;

					default:
						break;
				}
			}
		}

		public bool IsTransitioning
		{
			get
			{
				return this.menuTransition != MenuTransition.None;
			}
		}

		/// <summary>
		/// Runs once per Update. After a slide ends, ticks keep counting (the counter is a byte, so
		/// it wraps), but the None case leaves the offset alone.
		/// </summary>
		private void TransitionTick(TransitionDirection direction)
		{
			switch (direction)
			{
				default:
				case TransitionDirection.None:
					// Without a slide the menu is in, or out, at once.
					this.menuTransition = MenuTransition.None;
					break;

				case TransitionDirection.RightToLeft:
					this.transitionTicks++;
					this.RightToLeftTransition();
					break;

				case TransitionDirection.LeftToRight:
					this.transitionTicks++;
					this.LeftToRightTransition();
					break;
			}
		}

		/// <summary>
		/// transitionTicks / 5 picks a five-tick stage. Sliding in goes +1000, +135, +33, then -1
		/// and +1 around the rest spot, and settles at 0 at tick 25. Sliding out runs these steps
		/// backwards and holds at +1000 once it ends.
		/// </summary>
		private void RightToLeftTransition()
		{
			switch (this.menuTransition)
			{
				case MenuTransition.None:
					break;

				case MenuTransition.In:
					switch (this.transitionTicks / 5)
					{
						case 0:
							this.transitionOffset = new Position(1000, 0, 0);
							break;

						case 1:
							this.transitionOffset = new Position(135, 0, 0);
							break;

						case 2:
							this.transitionOffset = new Position(33, 0, 0);
							break;

						case 3:
							this.transitionOffset = new Position(-1, 0, 0);
							break;

						case 4:
							this.transitionOffset = new Position(1, 0, 0);
							break;

						default:
							this.transitionOffset = Position.Zero;
							this.menuTransition = MenuTransition.None;
							break;
					}
					break;

				case MenuTransition.Out:
					switch (this.transitionTicks / 5)
					{
						case 0:
							this.transitionOffset = new Position(1, 0, 0);
							break;

						case 1:
							this.transitionOffset = new Position(-1, 0, 0);
							break;

						case 2:
							this.transitionOffset = new Position(33, 0, 0);
							break;

						case 3:
							this.transitionOffset = new Position(135, 0, 0);
							break;

						case 4:
							this.transitionOffset = new Position(1000, 0, 0);
							break;

						default:
							this.transitionOffset = new Position(1000, 0, 0);
							this.menuTransition = MenuTransition.None;
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Mirrors RightToLeftTransition with negated X offsets, so the menu enters from and leaves
		/// toward negative X.
		/// </summary>
		private void LeftToRightTransition()
		{
			switch (this.menuTransition)
			{
				case MenuTransition.None:
					break;

				case MenuTransition.In:
					switch (this.transitionTicks / 5)
					{
						case 0:
							this.transitionOffset = new Position(-1000, 0, 0);
							break;

						case 1:
							this.transitionOffset = new Position(-135, 0, 0);
							break;

						case 2:
							this.transitionOffset = new Position(-33, 0, 0);
							break;

						case 3:
							this.transitionOffset = new Position(1, 0, 0);
							break;

						case 4:
							this.transitionOffset = new Position(-1, 0, 0);
							break;

						default:
							this.transitionOffset = Position.Zero;
							this.menuTransition = MenuTransition.None;
							break;
					}
					break;

				case MenuTransition.Out:
					switch (this.transitionTicks / 5)
					{
						case 0:
							this.transitionOffset = new Position(-1, 0, 0);
							break;

						case 1:
							this.transitionOffset = new Position(1, 0, 0);
							break;

						case 2:
							this.transitionOffset = new Position(-33, 0, 0);
							break;

						case 3:
							this.transitionOffset = new Position(-135, 0, 0);
							break;

						case 4:
							this.transitionOffset = new Position(-1000, 0, 0);
							break;

						default:
							this.transitionOffset = new Position(-1000, 0, 0);
							this.menuTransition = MenuTransition.None;
							break;
					}
					break;
			}
		}
	}
}
