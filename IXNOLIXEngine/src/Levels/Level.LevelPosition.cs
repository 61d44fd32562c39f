/*
 * Stores a position and an ordered string-to-string property map. They are written and read in the
 * same binary order: position, property count, then each key and value. Null values are written as
 * empty strings, so they come back empty, not null.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Levels
{
	public class LevelPosition
	{
		public Position position;
		public readonly OrderedDictionary<string, string> properties = new OrderedDictionary<string, string>();

		public LevelPosition()
		{
		}

		public virtual void Serialize(LevelSerializeContext context)
		{
			context.bw.Write(position);
			context.bw.Write(properties.Count);
			foreach (var item in properties)
			{
				context.bw.Write(item.Key);
				context.bw.Write(item.Value ?? string.Empty);
			}
		}

		public LevelPosition(LevelDeserializeContext context)
		{
			Deserialize(context);
		}

		public void Deserialize(LevelDeserializeContext context)
		{
			position = context.br.ReadPosition();
			int Count = context.br.ReadInt32();
			for (int i = 0; i < Count; i++)
			{
				// C# evaluates arguments left to right, so the key is read before the value,
				// matching the write order.
				properties.Add(context.br.ReadString(), context.br.ReadString());
			}
		}
	}
}
