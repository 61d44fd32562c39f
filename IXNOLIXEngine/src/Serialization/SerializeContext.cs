using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Serialization.Context
{
	/// <summary>
	/// State of one serialization pass. Every object written gets the next id, so later references
	/// to it are written as that id. With fillObjectTable set, every object visited is added to
	/// the definition table instead; otherwise objects already in the table are written as their
	/// table id.
	/// </summary>
	public class SerializeContext
	{
		public readonly BinaryWriter bw;
		public readonly bool fillObjectTable;
		public readonly DefinitionObjectTable definitionObjectTable;

		readonly Dictionary<object, int> objectIds = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Stack<object> path = new Stack<object>();

		public SerializeContext(BinaryWriter bw, bool fillObjectTable, DefinitionObjectTable definitionObjectTable)
		{
			this.bw = bw;
			this.fillObjectTable = fillObjectTable;
			this.definitionObjectTable = definitionObjectTable;
		}

		/// <summary>
		/// Gives obj its id before its contents are written, and enters it. An object can be
		/// visited once per pass.
		/// </summary>
		public void VisitObject(object obj)
		{
			objectIds.Add(obj, objectIds.Count);
			if (fillObjectTable)
				definitionObjectTable.Add(obj);
			path.Push(obj);
		}

		public void LeaveObject()
		{
			path.Pop();
		}

		internal bool TryGetObjectId(object obj, out int id)
		{
			return objectIds.TryGetValue(obj, out id);
		}

		/// <summary>
		/// The types of the objects being written, outermost first, for error messages.
		/// </summary>
		internal string PathDescription
		{
			get { return string.Join(" > ", path.Reverse().Select(o => o.GetType().Name)); }
		}
	}

	/// <summary>
	/// State of one deserialization pass: objects get ids in the order they are visited, which is
	/// the order SerializeContext gave them.
	/// </summary>
	public class DeserializeContext
	{
		public readonly BinaryReader br;
		public readonly DefinitionObjectTable definitionObjectTable;

		readonly List<object> objects = new List<object>();

		public DeserializeContext(BinaryReader br, DefinitionObjectTable definitionObjectTable)
		{
			this.br = br;
			this.definitionObjectTable = definitionObjectTable;
		}

		/// <summary>
		/// Gives obj the next id, before its contents are read, so references back to it resolve.
		/// </summary>
		public void VisitObject(object obj)
		{
			objects.Add(obj);
		}

		internal object GetObject(int id)
		{
			return objects[id];
		}
	}

	/// <summary>
	/// The objects that belong to the definitions, numbered in the order a filling
	/// SerializeContext visited them. A game state refers to these by number instead of writing
	/// them, so both ends must build the table from the same definitions.
	/// </summary>
	public class DefinitionObjectTable
	{
		readonly List<object> objects = new List<object>();
		readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

		internal void Add(object obj)
		{
			if (!ids.ContainsKey(obj))
			{
				ids.Add(obj, objects.Count);
				objects.Add(obj);
			}
		}

		internal bool TryGetId(object obj, out int id)
		{
			return ids.TryGetValue(obj, out id);
		}

		internal object this[int id]
		{
			get { return objects[id]; }
		}
	}

	public static class BinaryReaderWriterExtensions
	{
		/// <summary>
		/// Seven bits per byte, so counts below 128 take one byte.
		/// </summary>
		public static void WriteSmallInt32(this BinaryWriter bw, int value)
		{
			bw.Write7BitEncodedInt(value);
		}

		public static int ReadSmallInt32(this BinaryReader br)
		{
			return br.Read7BitEncodedInt();
		}
	}
}
