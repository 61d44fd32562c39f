using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common
{
	/// <summary>
	/// Compares by reference, whatever Equals and GetHashCode the type overrides.
	/// </summary>
	public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
	{
		public static readonly ReferenceEqualityComparer<T> Instance = new ReferenceEqualityComparer<T>();

		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
