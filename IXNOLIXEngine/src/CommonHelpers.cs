/*
 * Extension helpers that mirror direction tags in a TagSet, plus a fixed four-slot player
 * container. Flip looks for the first Left, Right, Front or Back tag. Only when it finds one does
 * it copy the set and swap every such tag from that point on; MaybeFlip applies it only when a
 * flag is set. EnumerablePlayers keeps players in slots p1 to p4 and exposes them by index, as a
 * bitmask and as a count. Its struct enumerator walks the slots in order and yields only the
 * non-null ones.
 */
using System;
using IXNOLIX.Engine.Actors;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Pixel3D;

namespace IXNOLIX.Engine
{
    public static class TagSetExtensions
    {
        /// <summary>
        /// Returns the same instance when no direction tag is present, so that case allocates
        /// nothing. Example: [Attack, Left] yields a new set [Attack, Right].
        /// </summary>
        public static TagSet Flip(this TagSet @this)
        {
            for (int i = @this.Count, j = 0; j < i; j++)
            {
                string tag = @this[j];

                if (tag == Symbols.Left || tag == Symbols.Right || tag == Symbols.Front || tag == Symbols.Back)
                {
                    return FlipHelper(@this, j);
                }
            }

            return @this;
        }

        /// <summary>
        /// Starts at index because the earlier entries were already checked and hold no direction
        /// tag. Left and Right swap with each other, as do Front and Back; all other tags stay in
        /// place.
        /// </summary>
        private static TagSet FlipHelper(TagSet @this, int index)
        {
            string[] symbolArray = @this.ToArray();

            for (int i = index; i < symbolArray.Length; ++i)
            {
                if (symbolArray[i] == Symbols.Left)
                {
                    symbolArray[i] = Symbols.Right;
                }
                else if (symbolArray[i] == Symbols.Right)
                {
                    symbolArray[i] = Symbols.Left;
                }
                else if (symbolArray[i] == Symbols.Back)
                {
                    symbolArray[i] = Symbols.Front;
                }
                else if (symbolArray[i] == Symbols.Front)
                {
                    symbolArray[i] = Symbols.Back;
                }
            }

            return new TagSet(symbolArray);
        }

        public static TagSet MaybeFlip(this TagSet @this, bool shouldFlip)
        {
            if (!shouldFlip) return @this;

            return @this.Flip();
        }
    }

    public struct EnumerablePlayers : IEnumerable<Character>
    {
        public const int MaxPlayers = 4;

        public Character p1;
        public Character p2;
        public Character p3;
        public Character p4;

        /// <summary>
        /// Bit n is set when slot n is filled; with p1 and p3 present this is 1 | 4 = 5.
        /// </summary>
        public uint Bits
        {
            get { return (uint)((p1 != null ? 1 : 0) | (p2 != null ? 2 : 0) | (p3 != null ? 4 : 0) | (p4 != null ? 8 : 0)); }
        }

        public int Count
        {
            get { return (p1 != null ? 1 : 0) + (p2 != null ? 1 : 0) + (p3 != null ? 1 : 0) + (p4 != null ? 1 : 0); }
        }

        /// <summary>
        /// Only indices 0 to 3 are valid; any other index throws ArgumentOutOfRangeException on
        /// both get and set.
        /// </summary>
        public Character this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return p1;
                    case 1:
                        return p2;
                    case 2:
                        return p3;
                    case 3:
                        return p4;
                    default:
                        throw new ArgumentOutOfRangeException("index");
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        p1 = value;
                        break;
                    case 1:
                        p2 = value;
                        break;
                    case 2:
                        p3 = value;
                        break;
                    case 3:
                        p4 = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("index");
                }
            }
        }

        public int GetFirstPlayerIndex()
        {
            // Returns -1 when all four slots are empty.
            return p1 != null ? 0 : p2 != null ? 1 : p3 != null ? 2 : p4 != null ? 3 : -1;
        }

        public struct Enumerator : IEnumerator<Character>
        {
            /// <summary>
            /// A copy of the struct taken at construction, so slot changes made after enumeration
            /// starts are not seen.
            /// </summary>
            EnumerablePlayers owner;
            int i;

            public Enumerator(EnumerablePlayers thePlayers)
            {
                this.owner = thePlayers;
                // -1 means before the first slot; reading Current here hits the indexer's
                // out-of-range throw, so MoveNext must be called first.
                i = -1;
            }

            #region IEnumerator implementation

            public Character Current
            {
                get
                {
                    return owner[i];
                }
            }

            #endregion

            #region IEnumerator implementation

            public bool MoveNext()
            {
                // Advances past null slots and stops once i reaches 3. Example: with only p2 and
                // p4 set, successive calls land on 1, then 3, then return false.
                while (i < MaxPlayers - 1)
                    {
                        ++i;
                        if (owner[i] != null)
                        {
                            return true;
                        }
                    }
                    return false;
            }

            public void Reset()
            {
                i = -1;
            }

            #endregion

            #region IDisposable implementation

            public void Dispose()
            {}

            #endregion

            #region IEnumerator implementation

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            #endregion
        }

        #region IEnumerable implementation

        /// <summary>
        /// Returns the struct type so a foreach over EnumerablePlayers needs no boxing; the
        /// interface versions below box it.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<Character> IEnumerable<Character>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
