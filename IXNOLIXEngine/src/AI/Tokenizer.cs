using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXNOLIX.Engine.AI
{
	/// <summary>
	/// Splits traits text into one token array per line (so line numbers stay line indices).
	/// Tokens are separated by white space; "double quotes" keep spaces in a token; "//" starts a
	/// comment that runs to the end of the line.
	/// </summary>
	public static class Tokenizer
	{
		public static List<string[]> Tokenize(string[] lines, List<string> errors, ref bool foundError)
		{
			var result = new List<string[]>(lines.Length);
			var tokens = new List<string>();
			var token = new StringBuilder();
			for (int lineNumber = 0; lineNumber < lines.Length; lineNumber++)
			{
				string line = lines[lineNumber];
				tokens.Clear();
				bool inQuotes = false, inToken = false;
				for (int i = 0; i < line.Length; i++)
				{
					char c = line[i];
					if (inQuotes)
					{
						if (c == '"')
							inQuotes = false;
						else
							token.Append(c);
					}
					else if (c == '"')
					{
						inQuotes = inToken = true;
					}
					else if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
					{
						break;
					}
					else if (char.IsWhiteSpace(c))
					{
						if (inToken)
							tokens.Add(token.ToString());
						token.Clear();
						inToken = false;
					}
					else
					{
						token.Append(c);
						inToken = true;
					}
				}
				if (inQuotes)
				{
					errors.Add("ERROR: Unclosed quotes at line " + lineNumber + ".");
					foundError = true;
				}
				if (inToken)
					tokens.Add(token.ToString());
				token.Clear();
				result.Add(tokens.ToArray());
			}
			return result;
		}

		/// <summary>
		/// Tokenized lines as the traits package stores them: the line count, then for each line
		/// its token count and tokens (Int32 counts, BinaryWriter strings).
		/// </summary>
		public static List<string[]> BinaryRead(BinaryReader reader)
		{
			int lineCount = reader.ReadInt32();
			var result = new List<string[]>(lineCount);
			for (int i = 0; i < lineCount; i++)
			{
				var tokens = new string[reader.ReadInt32()];
				for (int j = 0; j < tokens.Length; j++)
					tokens[j] = reader.ReadString();
				result.Add(tokens);
			}
			return result;
		}
	}
}
