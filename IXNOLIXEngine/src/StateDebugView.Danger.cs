using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine
{
	public partial class StateDebugView
	{
		/// <summary>
		/// Danger buffers cover this many units of X each side of their character.
		/// </summary>
		const int dangerBufferHalfWidth = 256;

		/// <summary>
		/// The AI's local view shows this many units each side of the actor in X, and half as many
		/// in Z.
		/// </summary>
		const int localHeightmapHalfWidth = 64;

		/// <summary>
		/// Each character's own coming move, drawn as the danger it puts out.
		/// </summary>
		private void DrawSelfMovePrediction(VoxelRenderer voxelRenderer, UpdateContext updateContext)
		{
			DrawDangerBuffers(voxelRenderer, updateContext, true);
		}

		/// <summary>
		/// For each character, the danger coming at it from everything that targets it within its
		/// physics depth, then the side that danger comes from.
		/// </summary>
		private void DrawDangerBuffers(VoxelRenderer voxelRenderer, UpdateContext updateContext)
		{
			DrawDangerBuffers(voxelRenderer, updateContext, false);
		}

		private unsafe void DrawDangerBuffers(VoxelRenderer voxelRenderer, UpdateContext updateContext, bool selfMoves)
		{
			byte[] storage = new byte[DangerBuffer.BytesToAllocate(2 * dangerBufferHalfWidth)];
			fixed (byte* unaligned = storage)
			{
				byte* dangerBuffer = DangerBuffer.AlignUp(unaligned);
				foreach (var actor in this.gameState.actors)
				{
					var character = actor as Character;
					if (character == null)
						continue;

					Position position = character.position;
					DangerBuffer.Initialize(dangerBuffer, new Range(position.X - dangerBufferHalfWidth, position.X + dangerBufferHalfWidth), position.ToWorldZero.Y);
					if (selfMoves)
					{
						MovePrediction.GetMovePredictionLive(character, 0, updateContext.physics, updateContext.Definitions, dangerBuffer, null);
						DangerBuffer.Render(dangerBuffer, position.Z, voxelRenderer, false, this.DangerBufferDrawFrame);
					}
					else if (DangerBuffer.FillDangerBuffer(dangerBuffer, character, new Range(position.Z + character.animationSet.physicsStartZ, position.Z + character.animationSet.physicsEndZ), 0, updateContext))
					{
						DangerBuffer.Render(dangerBuffer, position.Z, voxelRenderer, false, this.DangerBufferDrawFrame);
						DangerBuffer.RenderFlags(dangerBuffer, position.Z, voxelRenderer);
					}
				}
			}
		}

		/// <summary>
		/// The ground around the actor as it finds it: for each XZ cell, the highest ground under
		/// its physics width there that is not above its head (higher ground is a wall). The
		/// walkmap keeps only the cells no more than a stair step above its own ground. Cells with
		/// no ground in them are empty.
		/// </summary>
		private static HeightmapView GetLocalHeightmap(WorldPhysics physics, Position position, int physicsHeight, int startX, int endX, Actor owner, bool walkable)
		{
			var heights = new Data2D<byte>(new Rectangle(position.X - localHeightmapHalfWidth, position.Z - localHeightmapHalfWidth / 2, 2 * localHeightmapHalfWidth, localHeightmapHalfWidth));
			int stairStep = new CharacterPhysicsInfo(owner.animationSet, owner).stairStepMaxHeight;
			int ownGround = physics.GetGroundHeightInXRange(position.X + startX, position.X + endX, position.Z, position.Y, position.Y + physicsHeight, owner);
			for (int z = heights.StartY; z < heights.EndY; z++)
			{
				for (int x = heights.StartX; x < heights.EndX; x++)
				{
					int ground = physics.GetGroundHeightInXRange(x + startX, x + endX, z, position.Y, position.Y + physicsHeight, owner);
					if (walkable && ground > ownGround + stairStep)
						continue;
					heights[x, z] = (byte)Math.Clamp(ground, 0, byte.MaxValue);
				}
			}
			return new HeightmapView(new Heightmap(heights, 0), Position.Zero, false);
		}
	}
}
