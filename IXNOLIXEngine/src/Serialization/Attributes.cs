using System;

namespace Serialization
{
	/// <summary>
	/// Marks a static method Field uses in place of its own walk for one type. The method takes
	/// (SerializeContext, BinaryWriter, T) or (DeserializeContext, BinaryReader, T); with T by
	/// ref it handles the whole field, null included, otherwise it gets the object after Field has
	/// written or read its reference and must call VisitObject itself.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class CustomSerializerAttribute : Attribute { }

	/// <summary>
	/// Marks a parameterless static method that creates the empty instance Field deserializes a
	/// type into.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class CustomInitializerAttribute : Attribute { }

	/// <summary>
	/// Marks a type that a serialization pass starts from (the definitions, the game state). It
	/// may stand on more than one piece of a partial class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class SerializationRootAttribute : Attribute { }

	/// <summary>
	/// A 128-bit value, such as a hash of the definitions, in four parts.
	/// </summary>
	public struct Value128
	{
		public uint v1;
		public uint v2;
		public uint v3;
		public uint v4;

		/// <summary>
		/// The four parts in hex, as the crash archive and the lobby filters show it.
		/// </summary>
		public override string ToString()
		{
			return v1.ToString("x8") + v2.ToString("x8") + v3.ToString("x8") + v4.ToString("x8");
		}
	}
}
