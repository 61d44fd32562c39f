using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace IXNOLIX.Engine.UI
{
    public static class LineWrapping
    {
        /// <summary>
        /// Writes text into output with a line break wherever the next word would make the line
        /// wider than width pixels; line breaks in the text are kept and a word wider than width
        /// stands on its own line. working holds the line being built. In a localised string
        /// (isLocalisedLangScript) each CJK character counts as a word, as those scripts have no
        /// spaces.
        /// </summary>
        public static void Wrap(string text, StringBuilder output, int width, SpriteFont font, StringBuilder working, bool isLocalisedLangScript = false)
        {
            output.Clear();
            working.Clear();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n')
                {
                    output.Append(working).Append('\n');
                    working.Clear();
                    i++;
                    continue;
                }

                int end = i + 1;
                if (IsWordCharacter(c, isLocalisedLangScript))
                    while (end < text.Length && IsWordCharacter(text[end], isLocalisedLangScript))
                        end++;

                int lineLength = working.Length;
                working.Append(text, i, end - i);
                if (lineLength > 0 && font.MeasureString(working).X > width)
                {
                    working.Length = lineLength;
                    while (working.Length > 0 && working[working.Length - 1] == ' ')
                        working.Length--;
                    output.Append(working).Append('\n');
                    working.Clear();
                    if (c != ' ')
                        working.Append(text, i, end - i);
                }
                i = end;
            }
            output.Append(working);
        }

        static bool IsWordCharacter(char c, bool isLocalisedLangScript)
        {
            return c != ' ' && c != '\n' && !(isLocalisedLangScript && c >= '\u2E80');
        }
    }
}
