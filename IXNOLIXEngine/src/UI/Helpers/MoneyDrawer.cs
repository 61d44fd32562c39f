/*
 * Formats an integer money amount with two digits after a decimal point and draws it, as font text
 * in fixed-width cells or as HUD digit sprites. Both paths call SetMoneyDigits, which writes the
 * digits right-aligned into a seven-slot static buffer: -1 marks unused leading slots, and zeros
 * pad the amount to at least three digits. The drawers then walk that buffer and place the point
 * after the fifth slot. The text, character and digit buffers are static and rewritten on every
 * call, so calls must not interleave.
 */
using System;
using System.Text;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.UI.Helpers
{
	public static class MoneyDrawer
	{
		#region Constants
		
		public const string UnlocalizedGameCurrencySign = "$";
		public const string DecimalPoint = ".";
		private static readonly char[] Digits = new []
		{
			'0','1','2','3','4','5','6','7','8','9'
		};
		#endregion
		
		/// <summary>
		/// One slot per digit position, most significant first; the last two slots follow the
		/// decimal point, so up to seven digits fit.
		/// </summary>
		private static readonly int[] MoneyDigitBuffer = new int[7];
		
		private static readonly TagSet DollarSignTags = new TagSet(Symbols.Hud, Symbols.DollarSign);
		private static readonly TagSet DecimalPointTags = new TagSet(Symbols.Hud, Symbols.DecimalPoint);
		private static readonly TagSet ZeroTags = new TagSet(Symbols.Hud, Symbols.D0);
		private static readonly TagSet OneTags = new TagSet(Symbols.Hud, Symbols.D1);
		private static readonly TagSet TwoTags = new TagSet(Symbols.Hud, Symbols.D2);
		private static readonly TagSet ThreeTags = new TagSet(Symbols.Hud, Symbols.D3);
		private static readonly TagSet FourTags = new TagSet(Symbols.Hud, Symbols.D4);
		private static readonly TagSet FiveTags = new TagSet(Symbols.Hud, Symbols.D5);
		private static readonly TagSet SixTags = new TagSet(Symbols.Hud, Symbols.D6);
		private static readonly TagSet SevenTags = new TagSet(Symbols.Hud, Symbols.D7);
		private static readonly TagSet EightTags = new TagSet(Symbols.Hud, Symbols.D8);
		private static readonly TagSet NineTags = new TagSet(Symbols.Hud, Symbols.D9);
		
		/// <summary>
		/// Filled on the first DrawHud call and reused afterwards; the index equals the digit
		/// value.
		/// </summary>
		private static readonly Animation[] Numbers = new Animation[10];
		
		private static readonly StringBuilder MoneyTextBuffer = new StringBuilder(10);
		private static readonly StringBuilder MoneyCharBuffer = new StringBuilder(1);
		
		public static void DrawAlignedText(CustomDrawContext drawContext, Position position, Rectangle displayBounds, int money, bool drawCurrencySymbol = true, bool drawDebug = false)
		{
			MoneyTextBuffer.Length = 0;
			
			// Zero shows the localized Free string instead of digits.
			if (money == 0)
				MoneyTextBuffer.Append(
					drawContext.definitions.GetSingleString(Symbols.Free, drawContext.localSettings.language));
			else
			{
				if (drawCurrencySymbol)
					MoneyTextBuffer.Append(UnlocalizedGameCurrencySign);

				SetMoneyDigits(money);
				
				int appendedCharacters = 0;
				// Every slot, used or not, advances appendedCharacters, so the point always
				// follows slot 4; for example, 12345 gives "$123.45".
				foreach (int value in MoneyDigitBuffer)
				{
					if (value == -1)
						appendedCharacters++;
					else
					{
						MoneyTextBuffer.Append(Digits[value]);
						appendedCharacters++;
						if (appendedCharacters == MoneyDigitBuffer.Length - 2)
							MoneyTextBuffer.Append(DecimalPoint);
					}
				}
			}

			// Left-pads with spaces to a fixed width so the last digit always lands in the same
			// cell; for example, 5 gives "$0.05", then "  $0.05".
			while (MoneyTextBuffer.Length < (drawCurrencySymbol ? 7 : 6))
				MoneyTextBuffer.Insert(0, ' ');

			// Each character gets a 7x12 cell, starting at the corner of the display bounds; the
			// decimal point's cell is 6 wide, and each cell starts where the previous one ended.
			Rectangle letterBounds = new Rectangle(displayBounds.X, displayBounds.Y, 7, 12);

			for (int i = 0; i < MoneyTextBuffer.Length; i++)
			{
				char c = MoneyTextBuffer[i];
				MoneyCharBuffer.Length = 0;
				MoneyCharBuffer.Append(c);

				Rectangle bounds = new Rectangle(letterBounds.X, letterBounds.Y, letterBounds.Width, letterBounds.Height);
				if (c == DecimalPoint[0])
					bounds.Width = 6;
				
				DrawAlignedDigit(drawContext, MoneyCharBuffer, bounds, CustomDrawContext.Alignment.Center, Color.White, drawDebug);

				letterBounds.X += bounds.Width;
			}
		}

		/// <summary>
		/// Draws aligned text to ensure digit widths are consistent during updates.
		/// </summary>
		public static Vector2 DrawAlignedDigit(CustomDrawContext drawContext, StringBuilder text, Rectangle bounds, CustomDrawContext.Alignment align, Color color, bool drawDebug = false, float scale = 1)
		{
			Vector2 textbox = drawContext.defaultFont.MeasureString(text);
			
			Vector2 position = drawContext.CalculateAlignedPosition(textbox, bounds, align);

			if (drawDebug)
				drawContext.DrawDisplayRectangleInset(new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height), Color.Red);

			// Glyphs narrower than 5 in a full 7-wide cell shift one unit right; the decimal
			// point's 6-wide cell never shifts.
			int positionFix = textbox.X < 5 && bounds.Width == 7 ? 1 : 0;
				
			Vector2 newPosition = new Vector2(bounds.Center.X + positionFix, bounds.Center.Y);
			drawContext.DrawString(drawContext.defaultFont, text,
				newPosition, color, position, scale);
			return newPosition;
		}

		public static void DrawHud(CustomDrawContext drawContext, Position position, int money)
		{
			if (money < 0)
				money = 0;
			
			// Only slot 0 is checked, because all ten slots are filled together.
			if (Numbers[0] == null)
			{
				Numbers[0] = drawContext.definitions.hud[ZeroTags];
				Numbers[1] = drawContext.definitions.hud[OneTags];
				Numbers[2] = drawContext.definitions.hud[TwoTags];
				Numbers[3] = drawContext.definitions.hud[ThreeTags];
				Numbers[4] = drawContext.definitions.hud[FourTags];
				Numbers[5] = drawContext.definitions.hud[FiveTags];
				Numbers[6] = drawContext.definitions.hud[SixTags];
				Numbers[7] = drawContext.definitions.hud[SevenTags];
				Numbers[8] = drawContext.definitions.hud[EightTags];
				Numbers[9] = drawContext.definitions.hud[NineTags];
			}

			Animation dollarSymbol = drawContext.definitions.hud[DollarSignTags];
			Animation decimalPoint = drawContext.definitions.hud[DecimalPointTags];
			
			Draw(drawContext, position, dollarSymbol);
			
			SetMoneyDigits(money);

			int appendedCharacters = 0;
			int drawPosition = 0;
			int extraToSubtract = 0;
			foreach (int value in MoneyDigitBuffer)
			{
				if (value == -1)
					appendedCharacters++;
				else
				{
					// Digits are 5 units apart, but the digit after the point moves only 4. For
					// 12345, digits land at +5, +10 and +15, the point at +19, then digits at +22
					// and +27.
					drawPosition += 5 - extraToSubtract;
					Draw(drawContext, new Position(position.X + drawPosition, position.Y, 0), Numbers[value]);
					extraToSubtract = 0;
					
					appendedCharacters++;
					if (appendedCharacters == MoneyDigitBuffer.Length - 2)
					{
						drawPosition += 3;
						Draw(drawContext, new Position(position.X + drawPosition + 1, position.Y, 0), decimalPoint);
						extraToSubtract = 1;
					}
				}
			}
		}

		private static void Draw(DrawContext drawContext, Position position, Animation animation)
		{
			Sprite sprite;
			// Only the first layer of the first frame is drawn; nothing is drawn if the sprite
			// cannot be resolved.
			if (animation.Frames[0].layers[0].spriteRef.ResolveBestEffort(out sprite))
				drawContext.DrawWorld(sprite, position, Color.White);
		}

		private static void SetMoneyDigits(int money)
		{
			for (int i = 0; i < MoneyDigitBuffer.Length; i++)
			{
				MoneyDigitBuffer[i] = -1;
			}
			
			// The digit count comes from log10; for example, 12345 gives floor(4.09 + 1) = 5, and
			// the loop fills slots 2 to 6 with 1, 2, 3, 4, 5 from the last slot backwards.
			int digits = (int) Math.Floor(Math.Log10(Math.Abs(money)) + 1);
			int buffer = money;

			int start = MoneyDigitBuffer.Length - digits;

			int fillingCharacters = 0;

			for (int i = 0; i < digits; i++)
			{
				MoneyDigitBuffer[start + digits - i - 1] = buffer%10;
				buffer /= 10;
				fillingCharacters++;
			}
			
			// Short amounts are zero-filled up to slot 4 so that a digit precedes the point; 5
			// becomes 0, 0, 5 in slots 4 to 6, drawn as 0.05.
			if (fillingCharacters == 2)
				MoneyDigitBuffer[4] = 0;
			else if (fillingCharacters == 1)
			{
				MoneyDigitBuffer[5] = 0;
				MoneyDigitBuffer[4] = 0;
			}
			else if (fillingCharacters == 0)
			{
				MoneyDigitBuffer[6] = 0;
				MoneyDigitBuffer[5] = 0;
				MoneyDigitBuffer[4] = 0;
			}
		}
	}
}
