using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// An area of the level: a mask on the ground plane (X by Z) and a height range. The level
	/// keeps regions by name.
	/// </summary>
	public class Region
	{
		public MaskData mask;

		/// <summary>
		/// Heights from startY up to, but not including, endY are inside.
		/// </summary>
		public int startY = 0;
		public int endY = 10000;

		/// <summary>
		/// Index into LevelNavigation.regionTargets, given in reading order.
		/// </summary>
		public int regionIndex;

		public Region()
		{
		}

		public bool ContainsXZ(int x, int z)
		{
			return mask.GetOrDefault(x, z, false);
		}

		public bool Contains(Position position)
		{
			return ContainsXZ(position.X, position.Z) && position.Y >= startY && position.Y < endY;
		}

		public bool Contains(Actor actor)
		{
			return Contains(actor.position);
		}

		/// <summary>
		/// The mask is written as its bounds and then one bit per cell, row by row. The write order
		/// must match Region(LevelDeserializeContext).
		/// </summary>
		public virtual void Serialize(LevelSerializeContext context)
		{
			Rectangle bounds = mask.Bounds;
			context.bw.Write(bounds.X);
			context.bw.Write(bounds.Y);
			context.bw.Write(bounds.Width);
			context.bw.Write(bounds.Height);

			byte bits = 0;
			int bitCount = 0;
			for (int y = bounds.Top; y < bounds.Bottom; y++)
			{
				for (int x = bounds.Left; x < bounds.Right; x++)
				{
					if (mask[x, y])
						bits |= (byte)(1 << bitCount);
					if (++bitCount == 8)
					{
						context.bw.Write(bits);
						bits = 0;
						bitCount = 0;
					}
				}
			}
			if (bitCount != 0)
				context.bw.Write(bits);

			context.bw.Write(startY);
			context.bw.Write(endY);
		}

		public Region(LevelDeserializeContext context)
		{
			Rectangle bounds = new Rectangle(context.br.ReadInt32(), context.br.ReadInt32(), context.br.ReadInt32(), context.br.ReadInt32());
			mask = new MaskData(bounds);

			byte bits = 0;
			int bitCount = 8;
			for (int y = bounds.Top; y < bounds.Bottom; y++)
			{
				for (int x = bounds.Left; x < bounds.Right; x++)
				{
					if (bitCount == 8)
					{
						bits = context.br.ReadByte();
						bitCount = 0;
					}
					mask[x, y] = (bits & (1 << bitCount++)) != 0;
				}
			}

			startY = context.br.ReadInt32();
			endY = context.br.ReadInt32();
			regionIndex = context.nextRegionIndex++;
		}
	}
}
