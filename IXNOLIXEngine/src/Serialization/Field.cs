using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Serialization.Context;
using SerializeXNATypes;

namespace Serialization
{
	/// <summary>
	/// Writes and reads a whole object graph field by field, for rollback snapshots of the game
	/// state. Value types are written in place; each object is written once and referred to by id
	/// after that, and objects in the definition table by their table id. A [CustomSerializer] in
	/// one of EngineSerialization.serializeAssemblies replaces the walk for its type. Fields
	/// marked [NonSerialized] are skipped, and XNA objects and objects holding native pointers are
	/// left out (see WriteReference).
	/// </summary>
	/// <remarks>
	/// A DefinitionObjectTable is filled by walking the definitions once with a filling context:
	/// new SerializeContext(bw, true, table) passed to GameStateManager.SerializeDefinitionFields.
	/// </remarks>
	public static class Field
	{
		const byte NullReference = 0, DefinitionReference = 1, BackReference = 2, NewObject = 3, NewObjectOfType = 4;

		public static void Serialize<T>(SerializeContext context, BinaryWriter bw, ref T value)
		{
			Write(context, bw, typeof(T), value);
		}

		/// <summary>
		/// value is replaced by what was read.
		/// </summary>
		public static void Deserialize<T>(DeserializeContext context, BinaryReader br, ref T value)
		{
			value = (T)Read(context, br, typeof(T));
		}

		#region Writing

		static void Write(SerializeContext context, BinaryWriter bw, Type type, object value)
		{
			MethodInfo custom = CustomMethods.Find(type, true, true);
			if (custom != null)
			{
				custom.Invoke(null, new object[] { context, bw, value });
				return;
			}

			if (type.IsEnum)
			{
				Type underlying = Enum.GetUnderlyingType(type);
				WritePrimitive(bw, underlying, Convert.ChangeType(value, underlying));
			}
			else if (IsPrimitive(type))
			{
				WritePrimitive(bw, type, value);
			}
			else if (Nullable.GetUnderlyingType(type) != null)
			{
				bw.Write(value != null);
				if (value != null)
					Write(context, bw, Nullable.GetUnderlyingType(type), value);
			}
			else if (type.IsValueType)
			{
				WriteFields(context, bw, type, value);
			}
			else
			{
				WriteReference(context, bw, type, value);
			}
		}

		static void WriteReference(SerializeContext context, BinaryWriter bw, Type type, object value)
		{
			int id;
			if (value == null)
			{
				bw.Write(NullReference);
				return;
			}
			if (!context.fillObjectTable && context.definitionObjectTable != null && context.definitionObjectTable.TryGetId(value, out id))
			{
				bw.Write(DefinitionReference);
				bw.WriteSmallInt32(id);
				return;
			}
			if (context.TryGetObjectId(value, out id))
			{
				bw.Write(BackReference);
				bw.WriteSmallInt32(id);
				return;
			}

			Type actual = value.GetType();

			// XNA objects and objects holding native pointers are never written. A filling pass
			// gives them an id like any other definition object, so the game state can refer to
			// them; otherwise one outside the table is written as null.
			if (!typeof(Delegate).IsAssignableFrom(actual) && (SerializeIgnoreXNA.IsIgnored(actual) || HasPointerFields(actual)))
			{
				if (context.fillObjectTable)
				{
					context.VisitObject(value);
					context.LeaveObject();
				}
				bw.Write(NullReference);
				return;
			}

			if (actual == type)
			{
				bw.Write(NewObject);
			}
			else
			{
				bw.Write(NewObjectOfType);
				bw.Write(actual.AssemblyQualifiedName);
			}

			// Boxed values and strings held as object are written as values.
			if (IsPrimitive(actual) || actual.IsEnum)
			{
				Write(context, bw, actual, value);
				return;
			}

			MethodInfo custom = CustomMethods.Find(actual, true, false);
			if (custom != null)
			{
				try
				{
					custom.Invoke(null, new object[] { context, bw, value });
				}
				catch (TargetInvocationException e) when (context.fillObjectTable && e.InnerException is InvalidOperationException)
				{
					// A type that refuses this serializer (level navigation, move tables) is still
					// a definition object: it is numbered without its contents.
					context.VisitObject(value);
					context.LeaveObject();
				}
				return;
			}

			// A delegate is written as its invocation list (target, then method) and takes its
			// id afterwards, because it can only be created once its targets are read back.
			if (value is Delegate)
			{
				Delegate[] invocationList = ((Delegate)value).GetInvocationList();
				bw.WriteSmallInt32(invocationList.Length);
				foreach (Delegate single in invocationList)
				{
					Write(context, bw, typeof(object), single.Target);
					bw.Write(single.Method.DeclaringType.AssemblyQualifiedName);
					bw.Write(single.Method.MetadataToken);
				}
				context.VisitObject(value);
				context.LeaveObject();
				return;
			}

			var array = value as Array;
			if (array != null)
				bw.WriteSmallInt32(array.Length);

			context.VisitObject(value);

			if (array != null)
			{
				Type elementType = actual.GetElementType();
				foreach (object item in array)
					Write(context, bw, elementType, item);
			}
			else
			{
				WriteFields(context, bw, actual, value);
			}

			context.LeaveObject();
		}

		static void WriteFields(SerializeContext context, BinaryWriter bw, Type type, object value)
		{
			foreach (FieldInfo field in GetFields(type))
			{
				if (field.FieldType.IsPointer || field.FieldType == typeof(IntPtr) || field.FieldType == typeof(UIntPtr))
					throw new NotSupportedException("Cannot serialize pointer field " + type.Name + "." + field.Name + " at " + context.PathDescription);
				Write(context, bw, field.FieldType, field.GetValue(value));
			}
		}

		#endregion

		#region Reading

		static object Read(DeserializeContext context, BinaryReader br, Type type)
		{
			MethodInfo custom = CustomMethods.Find(type, false, true);
			if (custom != null)
			{
				var arguments = new object[] { context, br, null };
				custom.Invoke(null, arguments);
				return arguments[2];
			}

			if (type.IsEnum)
				return Enum.ToObject(type, ReadPrimitive(br, Enum.GetUnderlyingType(type)));
			if (IsPrimitive(type))
				return ReadPrimitive(br, type);
			if (Nullable.GetUnderlyingType(type) != null)
				return br.ReadBoolean() ? Read(context, br, Nullable.GetUnderlyingType(type)) : null;
			if (type.IsValueType)
			{
				object boxed = RuntimeHelpers.GetUninitializedObject(type);
				ReadFields(context, br, type, boxed);
				return boxed;
			}
			return ReadReference(context, br, type);
		}

		static object ReadReference(DeserializeContext context, BinaryReader br, Type type)
		{
			switch (br.ReadByte())
			{
				case NullReference:
					return null;
				case DefinitionReference:
					return context.definitionObjectTable[br.ReadSmallInt32()];
				case BackReference:
					return context.GetObject(br.ReadSmallInt32());
				case NewObjectOfType:
					type = Type.GetType(br.ReadString(), true);
					break;
				case NewObject:
					break;
				default:
					throw new InvalidDataException("Bad reference tag");
			}

			if (IsPrimitive(type) || type.IsEnum)
				return Read(context, br, type);

			MethodInfo custom = CustomMethods.Find(type, false, false);
			if (custom != null)
			{
				object created = CreateInstance(type);
				custom.Invoke(null, new object[] { context, br, created });
				return created;
			}

			if (typeof(Delegate).IsAssignableFrom(type))
			{
				int count = br.ReadSmallInt32();
				Delegate result = null;
				for (int i = 0; i < count; i++)
				{
					object target = Read(context, br, typeof(object));
					Type declaringType = Type.GetType(br.ReadString(), true);
					var method = (MethodInfo)declaringType.Module.ResolveMethod(br.ReadInt32());
					result = Delegate.Combine(result, target == null ? Delegate.CreateDelegate(type, method) : Delegate.CreateDelegate(type, target, method));
				}
				context.VisitObject(result);
				return result;
			}

			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), br.ReadSmallInt32());
				context.VisitObject(array);
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Read(context, br, type.GetElementType()), i);
				return array;
			}

			object value = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : CreateInstance(type);
			context.VisitObject(value);
			ReadFields(context, br, type, value);
			return value;
		}

		static object CreateInstance(Type type)
		{
			MethodInfo initializer = CustomMethods.FindInitializer(type);
			return initializer != null ? initializer.Invoke(null, null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		static void ReadFields(DeserializeContext context, BinaryReader br, Type type, object value)
		{
			foreach (FieldInfo field in GetFields(type))
				field.SetValue(value, Read(context, br, field.FieldType));
		}

		#endregion

		#region Types

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>
		/// Instance fields, base class first, each class in declaration order.
		/// </summary>
		static FieldInfo[] GetFields(Type type)
		{
			lock (fieldCache)
			{
				FieldInfo[] fields;
				if (!fieldCache.TryGetValue(type, out fields))
				{
					var list = new List<FieldInfo>();
					for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					{
						list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0));
					}
					fields = list.ToArray();
					fieldCache.Add(type, fields);
				}
				return fields;
			}
		}

		static readonly Dictionary<Type, bool> pointerCache = new Dictionary<Type, bool>();

		static bool HasPointerFields(Type type)
		{
			lock (pointerCache)
			{
				bool result;
				if (!pointerCache.TryGetValue(type, out result))
				{
					// Entered as false first, so a type met again through its own fields does not
					// recurse forever. An array counts when its elements are values that do.
					pointerCache.Add(type, false);
					if (type.IsArray)
						result = type.GetElementType().IsValueType && HasPointerFields(type.GetElementType());
					else
						result = !IsPrimitive(type) && !type.IsEnum && GetFields(type).Any(f => f.FieldType.IsPointer || f.FieldType == typeof(IntPtr) || f.FieldType == typeof(UIntPtr)
							|| (f.FieldType.IsValueType && HasPointerFields(f.FieldType)));
					pointerCache[type] = result;
					return result;
				}
				return result;
			}
		}

		static bool IsPrimitive(Type type)
		{
			return type.IsPrimitive || type == typeof(string) || type == typeof(decimal);
		}

		static void WritePrimitive(BinaryWriter bw, Type type, object value)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: bw.Write((bool)value); break;
				case TypeCode.Byte: bw.Write((byte)value); break;
				case TypeCode.SByte: bw.Write((sbyte)value); break;
				case TypeCode.Char: bw.Write((char)value); break;
				case TypeCode.Int16: bw.Write((short)value); break;
				case TypeCode.UInt16: bw.Write((ushort)value); break;
				case TypeCode.Int32: bw.Write((int)value); break;
				case TypeCode.UInt32: bw.Write((uint)value); break;
				case TypeCode.Int64: bw.Write((long)value); break;
				case TypeCode.UInt64: bw.Write((ulong)value); break;
				case TypeCode.Single: bw.Write((float)value); break;
				case TypeCode.Double: bw.Write((double)value); break;
				case TypeCode.Decimal: bw.Write((decimal)value); break;
				case TypeCode.String:
					bw.Write(value != null);
					if (value != null)
						bw.Write((string)value);
					break;
				default:
					throw new NotSupportedException("Cannot serialize " + type.Name);
			}
		}

		static object ReadPrimitive(BinaryReader br, Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return br.ReadBoolean();
				case TypeCode.Byte: return br.ReadByte();
				case TypeCode.SByte: return br.ReadSByte();
				case TypeCode.Char: return br.ReadChar();
				case TypeCode.Int16: return br.ReadInt16();
				case TypeCode.UInt16: return br.ReadUInt16();
				case TypeCode.Int32: return br.ReadInt32();
				case TypeCode.UInt32: return br.ReadUInt32();
				case TypeCode.Int64: return br.ReadInt64();
				case TypeCode.UInt64: return br.ReadUInt64();
				case TypeCode.Single: return br.ReadSingle();
				case TypeCode.Double: return br.ReadDouble();
				case TypeCode.Decimal: return br.ReadDecimal();
				case TypeCode.String: return br.ReadBoolean() ? br.ReadString() : null;
				default:
					throw new NotSupportedException("Cannot deserialize " + type.Name);
			}
		}

		#endregion

		/// <summary>
		/// The [CustomSerializer] and [CustomInitializer] methods, matched to a type by their value
		/// parameter (or return type). A generic method serves every type made from the same
		/// generic type.
		/// </summary>
		static class CustomMethods
		{
			static readonly List<MethodInfo> serializers = new List<MethodInfo>();
			static readonly List<MethodInfo> initializers = new List<MethodInfo>();
			static readonly Dictionary<(Type, bool, bool), MethodInfo> found = new Dictionary<(Type, bool, bool), MethodInfo>();
			static readonly Dictionary<Type, MethodInfo> foundInitializers = new Dictionary<Type, MethodInfo>();

			static CustomMethods()
			{
				foreach (Assembly assembly in IXNOLIX.Engine.EngineSerialization.serializeAssemblies.Distinct())
				{
					foreach (Type type in assembly.GetTypes())
					{
						foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (method.IsDefined(typeof(CustomSerializerAttribute), false))
								serializers.Add(method);
							if (method.IsDefined(typeof(CustomInitializerAttribute), false))
								initializers.Add(method);
						}
					}
				}
			}

			/// <summary>
			/// byRef picks the whole-field form, otherwise the object form.
			/// </summary>
			public static MethodInfo Find(Type type, bool serialize, bool byRef)
			{
				lock (found)
				{
					MethodInfo result;
					if (!found.TryGetValue((type, serialize, byRef), out result))
					{
						Type contextType = serialize ? typeof(SerializeContext) : typeof(DeserializeContext);
						foreach (MethodInfo method in serializers)
						{
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length != 3 || parameters[0].ParameterType != contextType || parameters[2].ParameterType.IsByRef != byRef)
								continue;
							Type valueType = byRef ? parameters[2].ParameterType.GetElementType() : parameters[2].ParameterType;
							result = Match(method, valueType, type);
							if (result != null)
								break;
						}
						found.Add((type, serialize, byRef), result);
					}
					return result;
				}
			}

			public static MethodInfo FindInitializer(Type type)
			{
				lock (found)
				{
					MethodInfo result;
					if (!foundInitializers.TryGetValue(type, out result))
					{
						foreach (MethodInfo method in initializers)
						{
							result = Match(method, method.ReturnType, type);
							if (result != null)
								break;
						}
						foundInitializers.Add(type, result);
					}
					return result;
				}
			}

			static MethodInfo Match(MethodInfo method, Type valueType, Type type)
			{
				if (!method.IsGenericMethodDefinition)
					return valueType == type ? method : null;
				if (valueType.IsGenericType && type.IsGenericType && valueType.GetGenericTypeDefinition() == type.GetGenericTypeDefinition()
						&& valueType.GetGenericArguments().SequenceEqual(method.GetGenericArguments()))
					return method.MakeGenericMethod(type.GetGenericArguments());
				return null;
			}
		}
	}
}
