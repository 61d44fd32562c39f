// Stand-in for the Pixel3D engine's TagLookup: values keyed by TagSet, found by best match.

using System.Collections;
using System.Collections.Generic;

namespace Pixel3D.Animations
{
    /// <summary>
    /// A value matches a query when all its tags are in the query; the best match is the one with
    /// the most tags. The value stored under the empty TagSet is the base fallback.
    /// </summary>
    public class TagLookup<T> : IEnumerable<KeyValuePair<TagSet, T>>
    {
        readonly List<TagSet> keys = new List<TagSet>();
        readonly List<T> values = new List<T>();

        public void Add(TagSet key, T value)
        {
            int index = keys.IndexOf(key);
            if (index >= 0)
            {
                values[index] = value;
            }
            else
            {
                keys.Add(key);
                values.Add(value);
            }
        }

        public List<T> Values
        {
            get { return values; }
        }

        public int Count
        {
            get { return values.Count; }
        }

        public bool HasBaseFallback
        {
            get { return keys.Contains(TagSet.Empty); }
        }

        public T GetBaseFallback()
        {
            int index = keys.IndexOf(TagSet.Empty);
            return index >= 0 ? values[index] : default(T);
        }

        public bool TryGetExactValue(TagSet key, out T value)
        {
            int index = keys.IndexOf(key);
            value = index >= 0 ? values[index] : default(T);
            return index >= 0;
        }

        public bool TryGetBestValue(TagSet query, out T value)
        {
            return TryGetBestValueChoice(query, 0, out value);
        }

        /// <summary>Among equally good matches, choice (taken modulo their count) picks one.</summary>
        public bool TryGetBestValueChoice(TagSet query, int choice, out T value)
        {
            List<int> best = new List<int>();
            int bestCount = -1;
            for (int i = 0; i < keys.Count; i++)
            {
                if (!query.IsSupersetOf(keys[i]) || keys[i].Count < bestCount)
                {
                    continue;
                }
                if (keys[i].Count > bestCount)
                {
                    best.Clear();
                    bestCount = keys[i].Count;
                }
                best.Add(i);
            }
            if (best.Count == 0)
            {
                value = default(T);
                return false;
            }
            value = values[best[(int)((uint)choice % (uint)best.Count)]];
            return true;
        }

        /// <summary>The best match, or the default value when nothing matches.</summary>
        public T this[TagSet query]
        {
            get
            {
                T value;
                TryGetBestValue(query, out value);
                return value;
            }
        }

        public IEnumerator<KeyValuePair<TagSet, T>> GetEnumerator()
        {
            for (int i = 0; i < keys.Count; i++)
            {
                yield return new KeyValuePair<TagSet, T>(keys[i], values[i]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
