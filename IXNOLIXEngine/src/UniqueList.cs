/*
 * Wraps a List<T> in a struct with a small pass-through API and adds custom serializers that write
 * a count followed by each item. The struct holds only a reference to the list, so every copy
 * works on the same list. Mutating through a copy or a readonly field therefore still changes the
 * shared contents.
 */
using System.Collections.Generic;
using System.IO;
using Serialization.Context;

namespace IXNOLIX.Engine
{
    public struct UniqueList<T>
    {
        private List<T> list;

        public UniqueList(List<T> list)
        {
            this.list = list;
        }

        public List<T> GetList()
        {
            return this.list;
        }

        /// <summary>
        /// default(UniqueList&lt;T&gt;) holds a null list, so Create is how to get a usable
        /// instance; every other member calls straight into that list.
        /// </summary>
        public static UniqueList<T> Create()
        {
            return new UniqueList<T>(new List<T>());
        }

        public int Count => this.list.Count;

        public T this[int index]
        {
            get { return this.list[index]; }
            set { this.list[index] = value; }
        }

        internal void Clear()
        {
            this.list.Clear();
        }

        public void AddRange(UniqueList<T> otherList)
        {
            this.list.AddRange(otherList.list);
        }

        public void Add(T slot)
        {
            this.list.Add(slot);
        }

        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        internal void Remove(T item)
        {
            this.list.Remove(item);
        }

        internal bool Contains(T item)
        {
            return this.list.Contains(item);
        }

        /// <summary>
        /// Returns List&lt;T&gt;'s struct enumerator, so foreach over a UniqueList works through
        /// the pattern-based GetEnumerator lookup.
        /// </summary>
        public List<T>.Enumerator GetEnumerator()
        {
            return this.list.GetEnumerator();
        }
    }

    public static class UniqueListSerialiation
    {
        [Serialization.CustomSerializer]
        public static void SerializeField<T>(SerializeContext context, BinaryWriter bw, ref UniqueList<T> value)
        {
            var list = value.GetList();
            bw.WriteSmallInt32(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                // Copies the item into a local first, because a list indexer result cannot be
                // passed by ref.
                var item = list[i];
                Serialization.Field.Serialize(context, bw, ref item);
            }
        }

        [Serialization.CustomSerializer]
        public static void DeserializeField<T>(DeserializeContext context, BinaryReader br, ref UniqueList<T> value)
        {
            // Mirrors SerializeField: reads the count, preallocates that capacity, then
            // deserializes each item into a default(T) slot and appends it. value is replaced with
            // a new list rather than refilled.
            var count = br.ReadSmallInt32();
            var list = new List<T>(count);
            value = new UniqueList<T>(list);

            for (var i = 0; i < count; i++)
            {
                var item = default(T);
                Serialization.Field.Deserialize(context, br, ref item);
                list.Add(item);
            }
        }
    }
}
