using System.Collections.Generic;

namespace IXNOLIX.Engine
{
	public static class ListExtensions
	{
		/// <summary>
		/// Removes the item at index by moving the last item into its slot, so nothing shifts down.
		/// The list's order is not kept.
		/// </summary>
		public static void RemoveAtUnordered<T>(this List<T> list, int index)
		{
			int last = list.Count - 1;
			list[index] = list[last];
			list.RemoveAt(last);
		}

		/// <summary>
		/// Removes the first entry that is this very object, as RemoveAtUnordered does.
		/// </summary>
		public static void RemoveUnorderedWithReferenceEquality<T>(this List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], item))
				{
					list.RemoveAtUnordered(i);
					return;
				}
			}
		}
	}
}
