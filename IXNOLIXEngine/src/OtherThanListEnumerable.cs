/*
 * Pairs a list with one item, otherThan, and gives both to OtherThanListEnumerator<T> for
 * enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace IXNOLIX.Engine
{
    public struct OtherThanListEnumerable<T> : IEnumerable<T>
        where T : class
    {
        public List<T> list;
        public T otherThan;

        public OtherThanListEnumerable(List<T> list, T otherThan)
        {
            this.list = list;
            this.otherThan = otherThan;
        }

        /// <summary>
        /// foreach over this struct binds to this public method by pattern. The interface versions
        /// below go through it when the value is used as an IEnumerable.
        /// </summary>
        public OtherThanListEnumerator<T> GetEnumerator()
        {
            return new OtherThanListEnumerator<T>(list.GetEnumerator(), otherThan);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
