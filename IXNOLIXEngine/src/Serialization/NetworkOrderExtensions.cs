using System;
using System.Collections.Generic;
using System.Linq;

namespace Serialization
{
	public static class NetworkOrderExtensions
	{
		/// <summary>
		/// Sorts by a string key compared ordinally, so every machine gets the same order whatever
		/// its culture or the order the items came in.
		/// </summary>
		public static IOrderedEnumerable<T> NetworkOrder<T>(this IEnumerable<T> source, Func<T, string> key)
		{
			return source.OrderBy(key, StringComparer.Ordinal);
		}
	}
}
