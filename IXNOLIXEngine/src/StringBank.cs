using System.Collections.Generic;
using System.IO;
using Pixel3D;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// The strings of one language, looked up by tag set; a tag set can hold several choices.
	/// Read from strings.ixnolix as: entry count, then per entry its tags (count, then each tag)
	/// and its strings (count, then each string). A tag set not held answers null from
	/// the single-string and choice lookups.
	/// </summary>
	public class StringBank
	{
		public struct StringRange
		{
			public int start;
			public int count;
		}

		private readonly List<string> strings = new List<string>();
		private readonly List<string> stringsUppercase = new List<string>();
		private readonly Dictionary<TagSet, StringRange> lookup = new Dictionary<TagSet, StringRange>();

		public StringBank(BinaryReader br)
		{
			int entryCount = br.ReadInt32();
			for (int i = 0; i < entryCount; i++)
			{
				var tags = new string[br.ReadInt32()];
				for (int t = 0; t < tags.Length; t++)
					tags[t] = br.ReadString();

				var range = new StringRange { start = strings.Count, count = br.ReadInt32() };
				for (int s = 0; s < range.count; s++)
				{
					string text = br.ReadString();
					strings.Add(text);
					stringsUppercase.Add(text.ToUpperInvariant());
				}
				lookup[new TagSet(tags)] = range;
			}
		}

		private StringRange Find(TagSet tagSet)
		{
			lookup.TryGetValue(tagSet, out StringRange range);
			return range;
		}

		public int GetStringCount(TagSet tagSet) => Find(tagSet).count;
		public int GetStringCount(string tag) => GetStringCount(new TagSet(tag));

		public StringList GetStrings(TagSet tagSet) => new StringList(strings, Find(tagSet));
		public StringList GetStrings(string tag) => GetStrings(new TagSet(tag));

		public StringList GetStringsUppercase(TagSet tagSet) => new StringList(stringsUppercase, Find(tagSet));
		public StringList GetStringsUppercase(string tag) => GetStringsUppercase(new TagSet(tag));

		public string GetSingleString(TagSet tagSet) => GetStringChoice(tagSet, 0);
		public string GetSingleString(string tag) => GetSingleString(new TagSet(tag));

		public string GetSingleStringUppercase(TagSet tagSet) => GetStringChoiceUppercase(tagSet, 0);
		public string GetSingleStringUppercase(string tag) => GetSingleStringUppercase(new TagSet(tag));

		/// <summary>
		/// choiceIndex may be any non-negative number (such as a random draw); it wraps around the
		/// tag set's choices.
		/// </summary>
		public string GetStringChoice(TagSet tagSet, int choiceIndex) => Choose(strings, Find(tagSet), choiceIndex);
		public string GetStringChoice(string tag, int choiceIndex) => GetStringChoice(new TagSet(tag), choiceIndex);

		public string GetStringChoiceUppercase(TagSet tagSet, int choiceIndex) => Choose(stringsUppercase, Find(tagSet), choiceIndex);
		public string GetStringChoiceUppercase(string tag, int choiceIndex) => GetStringChoiceUppercase(new TagSet(tag), choiceIndex);

		private static string Choose(List<string> list, StringRange range, int choiceIndex)
		{
			if (range.count == 0)
				return null;
			return list[range.start + (int)((uint)choiceIndex % (uint)range.count)];
		}
	}
}
