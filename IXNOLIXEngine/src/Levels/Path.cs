/*
 * Holds a level path as a list of positions, a looped flag and string properties. It writes these
 * to a binary stream and reads them back in the same order. Typed getters parse the string
 * properties and give a default when a key is missing or its text doesn't parse.
 */
using System;
using System.Collections.Generic;
using Common.Collections;
using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.Levels
{
    public class Path
    {
        public bool looped;

        public List<LevelPosition> positions = new List<LevelPosition>();

        /// <summary>
        /// Keeps insertion order, so properties are written and reread in the same sequence.
        /// </summary>
        public readonly OrderedDictionary<string, string> properties = new OrderedDictionary<string, string>();

        public Path()
        {
        }

        /// <summary>
        /// Layout: looped as a bool, the position count followed by each position, then the
        /// property count followed by key and value strings. The deserializing constructor must
        /// read fields in exactly this order.
        /// </summary>
        public virtual void Serialize(LevelSerializeContext context)
        {
            context.bw.WriteBoolean(this.looped);

            context.bw.Write(this.positions.Count);
            foreach (LevelPosition position in this.positions)
            {
                position.Serialize(context);
            }

            context.bw.Write(properties.Count);
            foreach (var kvp in properties)
            {
                context.bw.Write(kvp.Key);
                // A null value is written as an empty string, so after a round trip it comes back
                // as "" and no longer as null.
                context.bw.Write(kvp.Value ?? string.Empty);
            }
        }

        public Path(LevelDeserializeContext context)
        {
            this.looped = context.br.ReadBoolean();

            int positionCount = context.br.ReadInt32();
            this.positions = new List<LevelPosition>(positionCount);
            for (int i = 0; i < positionCount; i++)
            {
                this.positions.Add(new LevelPosition(context));
            }

            int propCount = context.br.ReadInt32();
            for (int i = 0; i < propCount; i++)
            {
                // C# evaluates arguments left to right, so the key string is read before the value
                // string, matching the write order.
                this.properties.Add(context.br.ReadString(), context.br.ReadString());
            }
        }
    }

    public static class PropertiesExtensions
    {
        /// <summary>
        /// Returns null when the key is missing, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public static string GetString(this OrderedDictionary<string, string> properties, string propertyName)
        {
            string value;
            properties.TryGetValue(propertyName, out value);
            return value;
        }

        /// <summary>
        /// Both a missing key and text that isn't "true" or "false" (any case) give false, so the
        /// two cases can't be told apart.
        /// </summary>
        public static bool GetBoolean(this OrderedDictionary<string, string> properties, string propertyName)
        {
            string value;
            if(!properties.TryGetValue(propertyName, out value))
            {
                return false;
            }

            bool valueBool;
            if(!bool.TryParse(value, out valueBool))
            {
                return false;
            }

            return valueBool;
        }

        /// <summary>
        /// Only text within -128..127 parses. For example "200" returns null, just like a missing
        /// key.
        /// </summary>
        public static sbyte? GetSByte(this OrderedDictionary<string, string> properties, string propertyName)
        {
            string value;
            if (!properties.TryGetValue(propertyName, out value))
            {
                return null;
            }

            sbyte valueInt;
            if (!sbyte.TryParse(value, out valueInt))
            {
                return null;
            }

            return valueInt;
        }

        /// <summary>
        /// Only text within 0..255 parses, so "-1" returns null.
        /// </summary>
        public static byte? GetByte(this OrderedDictionary<string, string> properties, string propertyName)
        {
            string value;
            if (!properties.TryGetValue(propertyName, out value))
            {
                return null;
            }

            byte valueInt;
            if (!byte.TryParse(value, out valueInt))
            {
                return null;
            }

            return valueInt;
        }

        /// <summary>
        /// Returns null for a missing key or text outside the int range.
        /// </summary>
        public static int? GetInteger(this OrderedDictionary<string, string> properties, string propertyName)
        {
            string value;
            if (!properties.TryGetValue(propertyName, out value))
            {
                return null;
            }

            int valueInt;
            if(!int.TryParse(value, out valueInt))
            {
                return null;
            }

            return valueInt;
        }

    }
}
