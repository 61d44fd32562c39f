// Stand-in for NetworkXNA (the game's network layer): cleans a player name that came from a store account.
using System.Linq;

namespace NetworkXNA
{
	public static class FilterName
	{
		/// <summary>
		/// Drops control characters, which have no glyph and could break a drawn line.
		/// </summary>
		public static string Filter(string name)
		{
			return name == null ? null : new string(name.Where(c => !char.IsControl(c)).ToArray());
		}
	}
}
