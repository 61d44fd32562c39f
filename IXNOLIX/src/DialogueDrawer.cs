using System;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using IXNOLIX.Engine;

namespace IXNOLIX
{
    /// <summary>
    /// Shows the line that a DialogueManager is typing: the speaker's name in parentheses, and
    /// below it the text in its quotes with its suffix and period, cut to the characters typed so
    /// far (the DialogueManager counts them in that order); a line whose name is in the line (a
    /// level title) is typed as one line, with its subtitle below.
    /// </summary>
    public class DialogueDrawer
    {
        Dialogue line;
        int typed;

        /// <summary>
        /// With tick set, this advances the typing itself (as where the game state does not run)
        /// and plays the text blip for each newly typed character.
        /// </summary>
        public void Update(byte typeSpeed, IAudioPlayer audioPlayer, bool tick, DialogueManager dialogue, Definitions definitions, Language language)
        {
            if (tick)
                dialogue.Tick((UpdateContext)null, typeSpeed);

            Dialogue current = dialogue.Ticks == -1 ? null : dialogue.CurrentLine;
            if (tick && current != null && current == line && dialogue.Index > typed)
                audioPlayer.PlayCueGlobal(CueName.TextBlipSound);

            line = current;
            typed = dialogue.Index;
        }

        public void Draw(CustomDrawContext drawContext, Camera camera, Position position, Language language)
        {
            if (line == null)
                return;

            SpriteFont font = drawContext.defaultFont;
            Vector2 textPosition = position.ToDisplay;
            Vector2 namePosition = textPosition - new Vector2(0, font.LineSpacing);
            if (line.nameIsInLine)
            {
                // The name opens the line itself (a level title reads "* Park *"), on the name's
                // row, and the line's subtitle goes below it.
                string whole = line.name + line.line + line.suffix;
                DrawLine(drawContext, font, language, whole.Substring(0, Math.Min(typed, whole.Length)), namePosition, line.centred);
                if (line.sub != null)
                    DrawLine(drawContext, font, language, line.sub.line, textPosition, line.sub.centred);
                return;
            }

            string name = string.IsNullOrWhiteSpace(line.name) ? string.Empty : "(" + line.name + ")";
            string quote = line.addQuotes ? "\"" : string.Empty;
            string text = quote + line.line
                + (string.IsNullOrWhiteSpace(line.suffix) ? string.Empty : " " + line.suffix)
                + (line.addPeriod ? "." : string.Empty) + quote;

            int nameTyped = Math.Min(typed, name.Length);
            int textTyped = Math.Min(typed - nameTyped, text.Length);

            // The text's line starts at the position, the name's line above it.
            DrawLine(drawContext, font, language, name.Substring(0, nameTyped), namePosition, false);
            DrawLine(drawContext, font, language, text.Substring(0, textTyped), textPosition, line.centred);
        }

        /// <summary>
        /// A centred line is centred on the middle of the screen rather than starting at the position.
        /// </summary>
        static void DrawLine(CustomDrawContext drawContext, SpriteFont font, Language language, string text, Vector2 position, bool centred)
        {
            if (centred)
                position.X = -(int)font.MeasureString(text).X / 2;
            drawContext.DrawString(font, language, text ?? string.Empty, position, Color.White);
        }
    }
}
