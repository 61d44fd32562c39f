/*
 * Simulates and draws a pool of single-pixel snowflakes over the current level. Update removes
 * flakes that have lain landed over 180 frames or sit below the ground, moves airborne flakes down
 * one unit a frame and sideways with the wind, then tops the pool up to half the level width. The
 * first call after Reset scatters flakes at random heights, later calls spawn them at the top of
 * the visible height. RegisterToDraw adds each flake inside the camera and level bounds to the
 * sort list with its index as tag, which Draw uses to find it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine
{
	public class SnowFlakes : IDrawObject
	{
		const int MaxSnowFlakes = 500;

		struct Flake {
			public Position position;
			/// <summary>
			/// Frame at which the flake came to rest; -1 while it is still falling.
			/// </summary>
			public int landedAt;
			public bool followsWind;
		}

		Flake[] flakes = new Flake[256];
		int count;

		void AddFlake(Position position, bool followsWind, int landedAt = -1)
		{
			if(this.count >= this.flakes.Length)
				Expand();

			this.flakes[count].position = position;
			this.flakes[count].followsWind = followsWind;
			this.flakes[count].landedAt = landedAt;
			this.count++;
		}

		/// <summary>
		/// The last flake fills the hole, so order is not kept and the caller must recheck the same
		/// index, as the Update loop does with continue.
		/// </summary>
		void RemoveFlake(int index)
		{
			this.count--;
			this.flakes[index] = this.flakes[this.count];
		}
		
		void Expand()
		{
			Array.Resize(ref flakes, flakes.Length*2);
		}

		int snowFlakeInverseWindSpeed;
		bool initialisedForLevel;

		public void Reset()
		{
			this.count=0;
			this.snowFlakeInverseWindSpeed = 1;
			this.initialisedForLevel = false;
		}

		public void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			drawContext.DrawWorldPixel(this.flakes[tag].position, Color.White, new Vector2(0f, 1f), false, Vector2.One);
		}

		public void RegisterToDraw (SortedDrawList sortedDrawList, Definitions definitions, Camera camera, Rectangle levelBounds)
		{
			Rectangle bounds = Rectangle.Intersect(camera.WorldZeroBounds, levelBounds);

			for (int i = 0; i < count; i++)
			{
				var v = this.flakes[i].position.ToWorldZero;
				if(bounds.Contains(v))
					sortedDrawList.Add(this, i, this.flakes[i].position, false, definitions.effects, new Bounds(v.X, v.X+1, v.Y, v.Y+1));
			}
		}

		public void Update(IXNOLIXGameState gameState, GamePhysics physics, XorShift weatherRandom)
		{
			if(!this.initialisedForLevel)
			{
				// Zero or above is raised by one, so the wind value is never zero and the modulo
				// below never divides by zero.
				this.snowFlakeInverseWindSpeed = weatherRandom.Next(-2, 2);
				if(this.snowFlakeInverseWindSpeed >= 0)
					this.snowFlakeInverseWindSpeed++;
			}

			var levelbounds = gameState.currentLevel.Walkable.Bounds;
			int maxVisibleHeight = gameState.currentLevel.MaxVisibleHeight;

			// Magnitude sets how many frames pass between one-pixel sideways steps and sign sets
			// direction; e.g. -2 moves wind-following flakes left every second frame.
			bool moveHorizontally = (gameState.frameCounter%Math.Abs(this.snowFlakeInverseWindSpeed))==0;
			int horizontalMove = Math.Sign(this.snowFlakeInverseWindSpeed);

			bool isAirshipLevel = gameState.currentLevel.isAPitLevel;

			for (int i = 0; i < this.count; )
			{
				if(this.flakes[i].landedAt >= 0 && this.flakes[i].landedAt + 180 < gameState.frameCounter)
				{
					this.RemoveFlake(i);
					continue;
				}

				int groundY = physics.GetGroundHeightAt(this.flakes[i].position.X, this.flakes[i].position.Z, 10000, 10000);
				//position needs to fall through air
				if(this.flakes[i].position.Y > groundY)
				{
					this.flakes[i].position.Y--;

					if(this.flakes[i].followsWind)
					{
						if(moveHorizontally)
							this.flakes[i].position.X += horizontalMove;
					}
				}
				else
				{
					// On pit levels a flake that reaches height zero is removed instead of
					// landing.
					if(isAirshipLevel && this.flakes[i].position.Y == 0)
					{
						this.RemoveFlake(i);
						continue;
					}

					//position has hit ground or unvisible floor
					if(this.flakes[i].position.Y < groundY)
					{
						// A flake below the ground height is removed; one exactly on it gets the
						// current frame stamped once.
						this.RemoveFlake(i);
						continue;
					}
					else if(this.flakes[i].landedAt < 0)
					{
						this.flakes[i].landedAt = gameState.frameCounter;
					}

				}

				i++;
			}


			// Half the level width, e.g. 1000 wide gives 500 flakes.
			int targetSnowFlakes = levelbounds.Width/2;

			// The first fill runs up to ten passes because spawns over points without ground are
			// skipped and leave gaps.
			int iLoops = this.initialisedForLevel ? 1 : 10;
			for(int i = 0; i < iLoops; i++)
			{
				int missingSnowFlakes = targetSnowFlakes - this.count;
				if(missingSnowFlakes == 0)
					break;
				for(int j = 0; j < missingSnowFlakes; j++)
				{
					Position p;
					p.X = weatherRandom.Next(levelbounds.Left, levelbounds.Right);
					p.Z = weatherRandom.Next(levelbounds.WorldBottom(), levelbounds.WorldTop());

					p.Y = physics.GetGroundHeightAt(p.X, p.Z, 10000, 10000);
					// A height of 10000 is treated as no ground here, so no flake is added.
					if(p.Y != 10000)
					{
						if(this.initialisedForLevel)
						{
							p.Y+=maxVisibleHeight;
							AddFlake(p, weatherRandom.NextBoolean(), -1);
						}
						else
						{
							int landTime = -1;
							// A positive draw places the flake that far above the ground;
							// otherwise it starts on the ground as if it landed that many frames
							// ago, e.g. -60 at frame 1000 gives landedAt 940 and removal once the
							// frame passes 1120.
							int offset = weatherRandom.Next(-180, maxVisibleHeight+100);
							if(offset > 0)
							{
								p.Y+=offset;
							}
							else
							{
								landTime = gameState.frameCounter + offset;
							}
							AddFlake(p, weatherRandom.NextBoolean(20), landTime);
						}
					}
				}
			}

			// Set after the first call so later calls add one pass of flakes at the top of the
			// visible height.
			this.initialisedForLevel = true;
		}
	}
}
