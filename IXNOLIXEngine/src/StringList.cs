/*
 * Exposes one range of a shared string list, given as a start and count by StringBank.StringRange,
 * as an indexable sequence. It keeps a reference to the list rather than copying the strings.
 */
namespace IXNOLIX.Engine;
using System;
using System.Collections;
using System.Collections.Generic;

public struct StringList : IEnumerable<string> {
    List<string> list;
    StringBank.StringRange range;
    public StringList(List<string> stringList, StringBank.StringRange stringRange) {
        this.list = stringList;
        this.range = stringRange;
    }
    public int Count => range.count;
    public string this[int index] {
        get {
            // Casting to uint turns a negative index into a huge value, so this one check rejects
            // both -1 and anything at or past Count.
            if ((uint)index < range.count) {
                return list[range.start + index];
            }
            else throw new ArgumentOutOfRangeException();
        }
    }


    IEnumerator<string> IEnumerable<string>.GetEnumerator() => GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <summary>
    /// Returning the struct enumerator lets foreach over a StringList avoid the boxed interface
    /// path. Reset returns it to the range start.
    /// </summary>
    public Enumerator GetEnumerator() => new Enumerator(this);
    public struct Enumerator : IEnumerator<string> {
        int i;
        string current;
        List<string> list;
        StringBank.StringRange range;
        public Enumerator(StringList owner) {
            this.i = 0;
            this.current = null;
            this.list = owner.list;
            this.range = owner.range;
        }
        public bool MoveNext() {
            if (i < range.count) {
                current = list[range.start + i];
                ++i;
                return true;
            }
            return false;
        }

        public void Reset() {
            i = 0;
            current = null;
        }
        public void Dispose() { }
        public string Current => current;
        object IEnumerator.Current => current;
    }
}
