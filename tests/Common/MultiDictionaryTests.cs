/*
 * Checks that a MultiDictionary key holds a list of values, that a key is dropped when its last
 * value is removed, that a missing key reads as an empty list, and that AddAll keeps a key even
 * when it has no values.
 */
using System.Linq;
using Common.Collections;
using Xunit;

namespace Tests.Common
{
    public class MultiDictionaryTests
    {
        [Fact]
        public void KeysHoldListsAndDropWhenEmptied()
        {
            var dict = new MultiDictionary<string, int>();
            dict.Add("a", 1);
            dict.Add("a", 2);
            dict.Add("b", 3);

            // Count counts keys, not values: two keys hold three values.
            Assert.Equal(2, dict.Count);
            Assert.Equal(new[] { 1, 2 }, dict["a"]);
            Assert.Equal(new[] { "a", "b" }, dict.Select(g => g.Key));
            Assert.Equal(new[] { 1, 2, 3 }, dict.Values);

            Assert.True(dict.Remove("b", 3));
            Assert.False(dict.ContainsKey("b"));
            Assert.False(dict.Remove("b", 3));
            Assert.Empty(dict["missing"]);
        }

        [Fact]
        public void AddAllKeepsAnEmptyKeyAndComparerApplies()
        {
            var dict = new MultiDictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            dict.AddAll("Key", new string[0]);
            Assert.True(dict.ContainsKey("KEY"));
            Assert.Empty(dict["key"]);

            dict.Add("key", "Value");
            // The dictionary's comparer applies only to keys, so values use default equality
            // unless a comparer is passed.
            Assert.False(dict.ContainsValue("KEY", "value"));
            Assert.True(dict.ContainsValue("KEY", "value", System.StringComparer.OrdinalIgnoreCase));
        }
    }
}
