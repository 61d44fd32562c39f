using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Let's you be really selective about which members are made available from this list
    /// For example, you can't take the address of list[ index ] to change it.
    /// </summary>
    /// <typeparam name="T">The object Type</typeparam>
    public struct ReadOnlyList<T>
    {
        /// <summary>
        /// Shares the caller's list, so changes made through it show here. A default instance has
        /// no list and throws on use.
        /// </summary>
        private List<T> list;

        public ReadOnlyList( List<T> list )
        {
            this.list = list;
        }
        public int Count { get { return this.list.Count; } }
        public T this[ int index ]
        {
            get { return this.list[ index ]; }
        }

        /// <summary>
        /// Returns the struct enumerator, so foreach does not allocate.
        /// </summary>
        public List<T>.Enumerator GetEnumerator()
        {
            return this.list.GetEnumerator();
        }
    }
}
