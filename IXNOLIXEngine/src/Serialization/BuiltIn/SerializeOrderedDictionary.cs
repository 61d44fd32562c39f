/*
 * Serializes an OrderedDictionary as a count followed by key and value pairs in enumeration order,
 * and reads them back into a cleared instance. Only dictionaries with the default comparer are
 * accepted. Serialize compares against a sample built by Initialize and throws otherwise, because
 * the comparer itself is never written.
 */
using Common.Collections;
using Serialization.Context;
using System.Collections.Generic;
using System.IO;

namespace Serialization.BuiltIn
{
	static class SerializeOrderedDictionary
	{
		// A dirty hack to see if a comparer is equal to the default comparer
		static class Sample<TKey, TValue>
		{
			/// <summary>
			/// Built once for each closed TKey and TValue pair, the first time that pair is used.
			/// </summary>
			internal static OrderedDictionary<TKey,TValue> sample = Initialize<TKey,TValue>();
		}

		[CustomSerializer]
		public static void Serialize<TKey, TValue>(SerializeContext context, BinaryWriter bw, OrderedDictionary<TKey, TValue> dictionary)
		{
			if(!dictionary.Comparer.Equals(Sample<TKey, TValue>.sample.Comparer))
				throw new System.NotImplementedException("Serializing a custom comparer is not implemented");

			// VisitObject is called before the count and entries are written, and LeaveObject
			// after.
			context.VisitObject(dictionary);
			
			bw.WriteSmallInt32(dictionary.Count);
			foreach(var kv in dictionary)
			{
				var key = kv.Key;
				var value = kv.Value;
				Field.Serialize(context, bw, ref key);
				Field.Serialize(context, bw, ref value);
			}

			context.LeaveObject();
		}
		
		[CustomSerializer]
		public static void Deserialize<TKey, TValue>(DeserializeContext context, BinaryReader br, OrderedDictionary<TKey, TValue> dictionary)
		{
			context.VisitObject(dictionary);
			
			int count = br.ReadSmallInt32();
			
			// Existing entries are dropped, so the result holds exactly the serialized pairs in
			// the order they were written.
			dictionary.Clear();

			for(int i = 0; i < count; i++)
			{
				TKey key = default(TKey);
				TValue value = default(TValue);
				Field.Deserialize(context, br, ref key);
				Field.Deserialize(context, br, ref value);
				dictionary.Add(key, value);
			}
		}

		[CustomInitializer]
		public static OrderedDictionary<TKey,TValue> Initialize<TKey, TValue>()
		{
			return new OrderedDictionary<TKey, TValue>();
		}
	}
}
