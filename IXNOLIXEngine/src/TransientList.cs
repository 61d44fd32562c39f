using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Represents something almost, but not quite like a list, which packs a shared list with other transient lists 
	/// to decrease GC overhead from creating a new list every frame. Important that these are structs too to stay low-overhead.
	/// Must only be used as scratch lists that will last less than a frame--values returned at the end of each frame may be
	/// overwritten by calculations on the following frames.
	/// </summary>
	struct TransientList<T> : IEnumerable<T>
	{
		public List<T> storage;
		public int start;
		public int count;

		public TransientList(List<T> storage)
		{
			this.storage = storage;
			start = storage.Count;
			count = 0;
		}

		public int Count { get { return count; } }

		public void Add(T item)
		{
			// Adding is only allowed while this slice still ends at the end of the shared storage.
			// Once another transient list has appended after it, the items would interleave, so it
			// throws.
			if (start + count != storage.Count)
				throw new InvalidOperationException("Transient list has been closed!");
			storage.Add(item);
			count++;
		}

		#region Enumerator
		struct Enumerator : IEnumerator<T>
		{
			public List<T> storage;
			public int i, remaining;

			public T Current { get { return storage[i]; } }

			public bool MoveNext()
			{
				if (remaining > 0)
				{
					i++; remaining--;
					return true;
				}
				return false;
			}

			object IEnumerator.Current { get { return Current; } }
			public void Dispose() { }
			public void Reset() { throw new NotImplementedException(); }
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Starts one before the slice because MoveNext increments before Current is read;
			// start 5 and count 2 yield storage[5] and storage[6].
			return new Enumerator { storage = storage, i = start - 1, remaining = count };
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		#endregion
	}
}
