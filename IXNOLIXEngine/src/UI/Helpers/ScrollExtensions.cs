using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.UI.Helpers
{
	/// <summary>
	/// Draws a menu line clipped to a box, and scrolls it sideways when it is wider than the box.
	/// </summary>
	public static class ScrollExtensions
	{
		public static void DrawScrollingLine(
			this IGameMenuHost host,
			GameMenu parent,
			CustomDrawContext drawContext,
			Position itemPosition,
			Position drawPosition,
			int itemIndex,
			string line,
			Color lineColor,
			bool debugBounds = false,
			int yOffset = 0,
			bool centerIfFits = false)
		{
			// Get the rectangle dimensions directly from the host instead of calculating
			// the value here. Calling GetItemHitZone (in particular
			// GameMenu.StandardMenuHost.GetItemHitZone) from within DrawItemAt while
			// a cacher of some kind (that draws into a limited scope on its own buffer
			// and caches that result) causes much confusion for the former method,
			// which uses SpecialDrawItemAt in its implementation.
			var displayRectOrNull = host.GetItemHitZone(itemPosition, itemIndex);

			// The host must return a hit zone here, because reading Value on a null result throws.
			var rectangle = displayRectOrNull.Value;

			// Y is negated and raised by one line spacing plus 2. Example: hit zone Y 40 with
			// spacing 10 gives a display Y of -52.
			var displayRectangle = new Rectangle(rectangle.X, -rectangle.Y - drawContext.defaultFont.LineSpacing - 2, rectangle.Width, rectangle.Height);

			DrawScrollingLine(host, parent, drawContext, displayRectangle, drawPosition, itemIndex, line, lineColor, debugBounds, yOffset, centerIfFits);
		}

		public static void DrawScrollingLine(
			this IGameMenuHost host,
			GameMenu parent,
			CustomDrawContext drawContext,
			Rectangle displayRectangle,
			Position drawPosition,
			int itemIndex,
			string line,
			Color lineColor,
			bool debugBounds = false,
			int yOffset = 0,
			bool centerIfFits = false)
		{
			displayRectangle.Y += yOffset;

			// The 2 extra pixels pad the measured width. Because the test below uses >=, a line
			// exactly as wide as the box is treated as not fitting.
			int lineWidth = (int)drawContext.defaultFont.MeasureString(line).X + 2;

			bool lineDoesntFit = lineWidth >= displayRectangle.Width;
			if (lineDoesntFit)
				drawContext.BeginScrollBox(displayRectangle, debugBounds);

			// Only the row under the caret scrolls. Other rows that are too long stay at offset 0
			// and are clipped.
			int xOffset = itemIndex == parent.caretIndex ? ScrollHelper.Scroll(parent.scrollTicks, displayRectangle.Width, lineWidth) : 0;
			var drawPositionSnapped = drawPosition.ToDisplay;


			Vector2 xPos = new Vector2(((int)drawPositionSnapped.X) + xOffset, ((int)drawPositionSnapped.Y));

			// Centering applies only to lines that fit, so scrolling lines always start from
			// drawPosition.
			if (!lineDoesntFit && centerIfFits == true)
			{
				var u = displayRectangle;
				u.Y -= 1;
				drawContext.DrawAlignedString(drawContext.defaultFont, line, u, CustomDrawContext.Alignment.Center, lineColor, false);
			}
			else
			{
				drawContext.DrawString(drawContext.defaultFont, line, xPos, lineColor);
			}

			// EndScrollBox is paired with the BeginScrollBox above. The debug outline is drawn
			// only for unclipped lines.
			if (lineDoesntFit)
				drawContext.EndScrollBox();
			else if (debugBounds)
				drawContext.DrawDisplayRectangleInset(displayRectangle, Color.Green);
		}
	}
}
