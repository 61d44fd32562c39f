/*
 * Holds named personality collections loaded from a gzip-compressed package, with lookup falling
 * back to a parent. LoadPackage checks the leading magic bytes, then reads an optional shared
 * section and then named collections, each preceded by a true boolean, until a false boolean ends
 * the list. A collection that reports an error is left out, and a shared section with errors is
 * discarded, so collections are read without it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace IXNOLIX.Engine.AI
{
	public class AllPersonalities
	{
		AllPersonalities parent;
		readonly OrderedDictionary<string, PersonalityCollection> collections =
			new OrderedDictionary<string, PersonalityCollection>();

		public AllPersonalities(AllPersonalities parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Checks this level, then the parent chain, and returns PersonalityCollection.Empty rather
		/// than null when no level has the name.
		/// </summary>
		public PersonalityCollection GetPersonalityCollection(string name)
		{
			PersonalityCollection collection;
			if (collections.TryGetValue(name, out collection))
				return collection;
			
            if (parent != null)
				return parent.GetPersonalityCollection(name);

			return PersonalityCollection.Empty;
		}

		public static AllPersonalities LoadPackage(string path, List<MoveTable> allMoveTables)
		{
			AllPersonalities allP = new AllPersonalities(null);

			using (FileStream fs = File.OpenRead(path))
			{
				// read the magic numbers
				for (int i = 0; i < MagicNumbers.Traits.Length; i++)
					if (fs.ReadByte() != MagicNumbers.Traits[i]) throw new Exception("Traits package is corrupt");

				List<string> errors = new List<string>();

				// The GZipStream is told to leave fs open; each stream is disposed by its own
				// using block.
				using (BinaryReader reader = new BinaryReader(new GZipStream(fs, CompressionMode.Decompress, true)))
				{
					// read the shared
					Dictionary<string, Personality> shared = null;

					#region Read shared
					if (reader.ReadBoolean()) // has shared
					{
						List<string[]> sharedLines = Tokenizer.BinaryRead(reader);
						bool foundError = false;
						shared = PersonalityCollection.Read(null, sharedLines, "Shared",
							null, true, errors, ref foundError);
						if (foundError)
							shared = null;

						// Errors are cleared after every section, so each read starts with an
						// empty list.
						errors.Clear();
					}
					#endregion

					#region Read collections
					while (reader.ReadBoolean())
					{
						string name = reader.ReadString();
						List<string[]> lines = Tokenizer.BinaryRead(reader);

						bool foundError = false;

						Dictionary<string, Personality> collection = PersonalityCollection.Read(shared, lines, name, null, true, errors, ref foundError);
						if (!foundError)
						{
							allP.collections.Add(name, new PersonalityCollection(name, collection));
						}
						errors.Clear();
					}
					#endregion
				}
			}
			return allP;
		}

		[Conditional("DEVELOPER")]
	    private static void HandleLoadError(string path, string name, List<string> errors, bool foundError)
	    {
	    }
	}
}
