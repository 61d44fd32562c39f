/*
 * Stores one navigation edge: its direction, edge type, target sector and a rectangular X/Z
 * region. Serialize writes these as three bytes followed by four Int32 bounds, and the constructor
 * reads that layout back; data older than version 19 packs direction and type into a single byte.
 */
using System;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Navigation
{
	public struct NavEdge
	{
		public DirectionNumber direction;
		public EdgeType type;
		public byte nextSector;
		public NavRegion region;

		public void Serialize(LevelSerializeContext context)
		{
			if (context.Version < 19)
				throw new Exception("Cannot write backwards-compatible level before version 19");

			context.bw.Write((byte)direction);
			// Only the low eight bits of the type are written, matching the single byte the reader
			// takes.
			context.bw.Write((byte)(UInt16)type);
			context.bw.Write(nextSector);
			context.bw.Write(region.startX);
			context.bw.Write(region.startZ);
			context.bw.Write(region.endX);
			context.bw.Write(region.endZ);
		}

		public NavEdge(LevelDeserializeContext context)
		{
			if (context.Version < 19)
			{
				// In the old format, the low four bits are a one-hot direction and the rest is the
				// type; for example, 0x81 gives North with type 128.
				int bits = context.br.ReadByte();

				switch (bits & 15)
				{
					case 1:
						direction = DirectionNumber.North;
						break;

					case 2:
						direction = DirectionNumber.South;
						break;

					case 4:
						direction = DirectionNumber.East;
						break;

					case 8:
						direction = DirectionNumber.West;
						break;

					default:
						direction = DirectionNumber.East; // Corrupt data somewhere...
						break;
				}

				type = (EdgeType)(UInt16)(bits & ~15);
			}
			else
			{
				direction = (DirectionNumber)context.br.ReadByte();
				type = (EdgeType)context.br.ReadByte();
			}

			// The sector byte and region bounds follow in both formats.
			nextSector = context.br.ReadByte();

			this.region.startX = context.br.ReadInt32();
			this.region.startZ = context.br.ReadInt32();

			this.region.endX = context.br.ReadInt32();
			this.region.endZ = context.br.ReadInt32();
		}
	}
}
