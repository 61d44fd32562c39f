using System.Collections;
using System.Collections.Generic;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Walks a list, skipping every element that is the very object otherThan.
	/// </summary>
	public struct OtherThanListEnumerator<T> : IEnumerator<T>
		where T : class
	{
		/// <summary>
		/// Not readonly: List&lt;T&gt;.Enumerator is a mutable struct, and calling MoveNext on a
		/// readonly field would advance a copy and never move.
		/// </summary>
		List<T>.Enumerator enumerator;
		readonly T otherThan;

		public OtherThanListEnumerator(List<T>.Enumerator enumerator, T otherThan)
		{
			this.enumerator = enumerator;
			this.otherThan = otherThan;
		}

		public T Current { get { return enumerator.Current; } }

		object IEnumerator.Current { get { return Current; } }

		public bool MoveNext()
		{
			while (enumerator.MoveNext())
			{
				// Reference comparison, so an equal but distinct object is still yielded. A null
				// otherThan skips null elements.
				if (!ReferenceEquals(enumerator.Current, otherThan))
					return true;
			}
			return false;
		}

		void IEnumerator.Reset()
		{
			((IEnumerator)enumerator).Reset();
		}

		public void Dispose()
		{
			enumerator.Dispose();
		}
	}
}
