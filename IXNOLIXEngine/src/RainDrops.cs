/*
 * Simulates and draws a pool of short-lived raindrop effects over the walkable area of the current
 * level, and exposes a rain loop as an ambient sound. Update advances each drop's animation,
 * removes finished drops, and spawns new ones from a fixed-point budget that grows with the
 * level's area. RegisterToDraw queues visible drops by array index, and Draw later uses that index
 * as its tag to find the drop. Removal reorders the array, so an index only holds between a
 * RegisterToDraw call and the next Update.
 */
using System;
using Common;
using IXNOLIX.Engine.Audio;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine
{
	public class RainDrops : IDrawObject, IAmbientSoundSource
	{
		struct Drop
		{
			public Position position;
			public byte tick, frame;
			public byte type;
		}

		int count;
		/// <summary>
		/// Only the first count entries are live; the array starts at 256 and doubles whenever it
		/// is full.
		/// </summary>
		Drop[] drops = new Drop[256];
		
		Animation[] animations;
		Fixed65536 pendingSpawn;
		AmbientSound sound;

		public RainDrops(AnimationSet effects, SafeSoundEffect rainSound)
		{
			// Drop.type indexes this table. Small appears in two slots, so a uniform pick over its
			// length draws small drops twice as often as each other size.
			this.animations = new Animation[] {
				effects[new TagSet(Symbols.RaindropLarge)],
				effects[new TagSet(Symbols.RaindropMedium)],
				effects[new TagSet(Symbols.RaindropSmall)],
				effects[new TagSet(Symbols.RaindropSmall)]
			};
			this.sound = new AmbientSound(rainSound, -1, 1f, 0f, 0f);
		}

		void AddDrop(Position position, int type)
		{
			if(count >= drops.Length)
				Expand();

			this.drops[count].position = position;
			this.drops[count].tick = 0;
			this.drops[count].frame = 0;
			this.drops[count].type = (byte)type;
			count++;
		}
		
		void RemoveDrop(int index)
		{
			// Swap-remove: the last live drop moves into the freed slot, so order is not kept.
			this.count--;
			this.drops[index] = this.drops[this.count];
		}

		void Expand()
		{
			Array.Resize(ref this.drops, this.drops.Length * 2);
		}

		public void Reset()
		{
			// Drops the live count without shrinking or clearing the array.
			this.count = 0;
		}

		public void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			this.animations[this.drops[tag].type].Frames[this.drops[tag].frame].Draw(drawContext, this.drops[tag].position, false);
		}

		public void RegisterToDraw(SortedDrawList sortedDrawList, Definitions definitions, Camera camera, Microsoft.Xna.Framework.Rectangle levelBounds)
		{
			var cameraRect = new Bounds(Microsoft.Xna.Framework.Rectangle.Intersect(camera.WorldZeroBounds, levelBounds));
			for(int i = 0; i < this.count; i++)
			{
				var bounds = this.animations[this.drops[i].type].cachedBounds + this.drops[i].position.ToWorldZero;
				// Only drops whose bounds lie inside the camera view clipped to the level are
				// queued, with their index as the tag.
				if(cameraRect.Contains(bounds))
					sortedDrawList.Add(this, i, this.drops[i].position, false, definitions.effects, bounds);
			}
		}

		public void Update(IXNOLIXGameState gameState, GamePhysics physics, XorShift weatherRandom)
		{
			var levelRect = gameState.currentLevel.Walkable.Bounds;
			var limitToGroundsLevel = gameState.currentLevel.isAPitLevel;

			int i = 0;
			while(i < this.count)
			{
				this.drops[i].tick++;
				if(this.drops[i].tick >= this.animations[this.drops[i].type].Frames[this.drops[i].frame].delay)
				{
					this.drops[i].frame++;
					this.drops[i].tick = 0;
					if(this.drops[i].frame >= this.animations[this.drops[i].type].FrameCount)
					{
						RemoveDrop(i);
						// No increment here, because the drop just swapped into i has not been
						// advanced yet this update.
						continue;
					}
				}
				i++;
			}
			
			// This area-based amount accumulates every update; its whole part is how many drops to
			// try, and the fraction carries over.
			Fixed65536 areaOfLevel = levelRect.Width * levelRect.Height * new Fixed65536(2);
			this.pendingSpawn += areaOfLevel;
			
			// A spawn uses up budget only when it succeeds, so rejected positions leave budget for
			// up to two more passes. The method returns as soon as less than one whole drop
			// remains.
			for(int spawnGroup = 0; spawnGroup < 3; spawnGroup++)
			{
				int numberToSpawnNow = this.pendingSpawn.WholePart;
				if(numberToSpawnNow == 0) return;
			
				for(int spawnIndex = 0; spawnIndex < numberToSpawnNow; spawnIndex++)
				{
					Position position;
					position.X = weatherRandom.Next(levelRect.Left, levelRect.Right);
					position.Z = weatherRandom.Next(levelRect.WorldBottom(), levelRect.WorldTop());
					position.Y = physics.GetGroundHeightAt(position.X, position.Z);
					
					// Positions where the ground height comes back as 10000 are skipped, as are
					// positions at height 0 on pit levels.
					if(position.Y == 10000) continue;
					if(limitToGroundsLevel && position.Y == 0) continue;
					
					AddDrop(position, weatherRandom.Next(this.animations.Length));
					this.pendingSpawn.value65536 -= 65536;
				}
			}
		}

		#region IAmbientSoundSource implementation
		
		AmbientSound IAmbientSoundSource.AmbientSound
		{
			get { return this.sound; }
		}
		
		Position IAmbientSoundSource.Position
		{
			// The ambient source reports the origin and no animation set.
			get { return Position.Zero; }
		}
		
		bool IAmbientSoundSource.FacingLeft
		{
			get { return false; }
		}

		AnimationSet IAmbientSoundSource.AnimationSet
		{
			get { return null; }
		}
		
		#endregion
	}
}
