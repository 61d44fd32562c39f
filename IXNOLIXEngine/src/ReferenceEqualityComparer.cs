/*
 * Lets dictionaries and sets key objects by identity, so two distinct objects that compare equal
 * still get separate entries.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Compares by identity, whatever Equals the type has.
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
            // Identity hash that ignores any GetHashCode override, so it agrees with
            // ReferenceEquals.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
