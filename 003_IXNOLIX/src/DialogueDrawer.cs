using System;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using IXNOLIX.Engine;

namespace IXNOLIX
{
    /// <summary>
    /// Shows the line that a DialogueManager is typing: the speaker's name in parentheses, and on
    /// the next line the text in its quotes with its suffix and period, cut to the characters
    /// typed so far (the DialogueManager counts them in that order).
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

            string name = string.IsNullOrWhiteSpace(line.name) ? string.Empty : "(" + line.name + ")";
            string quote = line.addQuotes ? "\"" : string.Empty;
            string text = quote + line.line
                + (string.IsNullOrWhiteSpace(line.suffix) ? string.Empty : " " + line.suffix)
                + (line.addPeriod ? "." : string.Empty) + quote;

            int nameTyped = Math.Min(typed, name.Length);
            int textTyped = Math.Min(typed - nameTyped, text.Length);

            SpriteFont font = drawContext.defaultFont;
            Vector2 topLeft = position.ToDisplay;
            drawContext.DrawString(font, language, name.Substring(0, nameTyped), topLeft, Color.White);
            drawContext.DrawString(font, language, text.Substring(0, textTyped), topLeft + new Vector2(0, font.LineSpacing), Color.White);
        }
    }
}
