/*
 * Registers serializer and initializer hooks for Dictionary and HashSet that always throw
 * InvalidOperationException. Any attempt to serialize, deserialize or create these collection
 * types through the serialization system therefore fails at runtime instead of writing or reading
 * data. The Dictionary messages point to OrderedDictionary instead.
 */
using Serialization.Context;
using System.Collections.Generic;
using System.IO;

namespace Serialization.BuiltIn
{
	static class SerializeDictionary
	{
		[CustomSerializer]
		public static void Serialize<TKey, TValue>(SerializeContext context, BinaryWriter bw, Dictionary<TKey, TValue> dictionary)
		{
			throw new System.InvalidOperationException("This collection is not network safe; use OrderedDictionary instead");
		}
		
		[CustomSerializer]
		public static void Deserialize<TKey, TValue>(DeserializeContext context, BinaryReader br, Dictionary<TKey, TValue> dictionary)
		{
			throw new System.InvalidOperationException("This collection is not network safe; use OrderedDictionary instead");
		}

		[CustomInitializer]
		public static Dictionary<TKey, TValue> Initialize<TKey, TValue>()
		{
			// Even creating an empty instance throws, so a field of this type can't be restored
			// either.
			throw new System.InvalidOperationException("This collection is not network safe; use OrderedDictionary instead");
		}

		[CustomSerializer]
		public static void Serialize<T>(SerializeContext context, BinaryWriter bw, HashSet<T> hashSet)
		{
			throw new System.InvalidOperationException("This collection is not network safe");
		}
		
		[CustomSerializer]
		public static void Deserialize<T>(DeserializeContext context, BinaryReader br, HashSet<T> hashSet)
		{
			throw new System.InvalidOperationException("This collection is not network safe");
		}

		[CustomInitializer]
		public static HashSet<T> Initialize<T>()
		{
			throw new System.InvalidOperationException("This collection is not network safe");
		}
	}
}
