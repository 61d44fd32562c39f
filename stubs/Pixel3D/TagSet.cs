// Stand-in for the Pixel3D engine's TagSet: an unordered set of string tags that names an animation, a string or a mask.

using System;
using System.Collections;
using System.Collections.Generic;

namespace Pixel3D
{
    public class TagSet : IEnumerable<string>, IEquatable<TagSet>
    {
        public static readonly TagSet Empty = new TagSet();

        // Kept sorted and distinct, so equal sets hold equal arrays.
        string[] tags;

        public TagSet(params string[] tags)
        {
            this.tags = new string[0];
            foreach (string tag in tags)
            {
                Add(tag);
            }
        }

        /// <summary>The tags of baseTags and the given tags together.</summary>
        public TagSet(TagSet baseTags, params string[] tags) : this(tags)
        {
            foreach (string tag in baseTags.tags)
            {
                Add(tag);
            }
        }

        public static implicit operator TagSet(string tag)
        {
            return new TagSet(tag);
        }

        /// <summary>For collection initializers only: a TagSet is not changed once it is in use.</summary>
        public void Add(string tag)
        {
            if (string.IsNullOrEmpty(tag) || Contains(tag))
            {
                return;
            }
            string[] grown = new string[tags.Length + 1];
            tags.CopyTo(grown, 0);
            grown[tags.Length] = tag;
            Array.Sort(grown, StringComparer.Ordinal);
            tags = grown;
        }

        public int Count
        {
            get { return tags.Length; }
        }

        public string this[int index]
        {
            get { return tags[index]; }
        }

        public bool Contains(string tag)
        {
            return Array.BinarySearch(tags, tag, StringComparer.Ordinal) >= 0;
        }

        /// <summary>True when every tag of other is also in this set.</summary>
        public bool IsSupersetOf(TagSet other)
        {
            foreach (string tag in other.tags)
            {
                if (!Contains(tag))
                {
                    return false;
                }
            }
            return true;
        }

        public string[] ToArray()
        {
            return (string[])tags.Clone();
        }

        public bool Equals(TagSet other)
        {
            if (ReferenceEquals(other, null) || other.tags.Length != tags.Length)
            {
                return false;
            }
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i] != other.tags[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TagSet);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (string tag in tags)
            {
                hash = hash * 31 + tag.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return string.Join(" ", tags);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return ((IEnumerable<string>)tags).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return tags.GetEnumerator();
        }
    }
}
