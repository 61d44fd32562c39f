// Stand-in for the SerializeXNATypes library, which tells the game-state serializer how to treat
// XNA (MonoGame) types. Here it only says which ones are never written.
using System;

namespace SerializeXNATypes
{
	public static class SerializeIgnoreXNA
	{
		/// <summary>
		/// XNA objects (graphics devices, textures, sounds) are not written. Only XNA value types
		/// such as Vector2, Color and Rectangle are written, field by field.
		/// </summary>
		public static bool IsIgnored(Type type)
		{
			return !type.IsValueType && type.Assembly == typeof(Microsoft.Xna.Framework.Vector2).Assembly;
		}
	}
}
