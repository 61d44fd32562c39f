/*
 * Draws developer overlays on top of the running game and reads the developer keys that switch
 * them on and off. Update is meant to run once per frame: it flips the show flags and cycles
 * debugDrawMode. Draw then reads those flags to choose which helpers run. Draw first copies the
 * game camera into debugCamera, and every helper uses that copy. Helpers that draw in world space
 * open their own SpriteBatch with the camera's view matrix, while label helpers share one
 * screen-space batch opened by Draw. SortRemovedEdgeHandler is handed to the sorter and fills
 * removedEdges; DrawDebugArrows reads that list and then empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Collections;
using GlobalInput = Common.GlobalInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine
{
	public partial class StateDebugView
	{
		/// <summary>
		/// Nearly every helper reads this state, so it must be assigned before Draw runs. Only
		/// DrawLevelInfo checks currentLevel for null; the other helpers dereference it directly.
		/// </summary>
		public IXNOLIXGameState gameState;

		/// <summary>
		/// Refreshed from the game camera at the start of every Draw. Its Viewport, ViewMatrix,
		/// DisplayBounds and zoom place every overlay this class draws.
		/// </summary>
		private readonly Camera debugCamera = new Camera();
		/// <summary>
		/// Each show flag is flipped only by a Toggle call in Update and is read in Draw or
		/// DrawDebugVoxels to decide whether its overlay runs.
		/// </summary>
		private bool showAnimationTriggers;
		private bool showOutgoingAttachmentAttempts;
		private bool showIncomingAttachmentAttempts;
		private bool showActorStates;
		private bool showSelfMovePrediction;
		private bool showWeaponOwners;
		private bool showNavigatorInfo;
		private bool showMoverPhysicsBounds;
		private bool showCameraBounds;
		private bool showPhysicsStacks;
		private bool showNavigationSectors;
		private bool showCharacterPredictions;
		private bool showTargetingOverlay;
		private bool showCombatInfo;
		private bool showTeamInfo;
		private bool showWaitPositionBounds;
		private bool showCombatLines;
		private bool showIncomingCombatDanger;
		private bool showLiveMoveAim;
		private bool showLevelInfo;
		private bool showBoringState;
		private bool showTeleporterInfo;

		/// <summary>
		/// Per-corner colours for voxel boxes. Each back corner is its front colour blended 60%
		/// toward black, so the depth of a box stays readable. Sort bounding boxes and outgoing
		/// attachment ranges use these colours.
		/// </summary>
		private Pixel3D.CubeCornerColors ccc = new Pixel3D.CubeCornerColors
		{
			BottomFrontLeft = Color.Magenta,
			BottomBackLeft = Color.Lerp(Color.Magenta, Color.Black, 0.6f),
			BottomFrontRight = Color.Cyan,
			BottomBackRight = Color.Lerp(Color.Cyan, Color.Black, 0.6f),
			TopFrontLeft = Color.Cyan,
			TopBackLeft = Color.Lerp(Color.Cyan, Color.Black, 0.6f),
			TopFrontRight = Color.Yellow,
			TopBackRight = Color.Lerp(Color.Yellow, Color.Black, 0.6f),
		};

		/// <summary>
		/// Uniform cyan box colour for the physics bounds of movers that are Characters.
		/// </summary>
		private Pixel3D.CubeCornerColors cyanCCC = new Pixel3D.CubeCornerColors
		{
			BottomFrontLeft = Color.Cyan,
			BottomBackLeft = Color.Cyan,
			BottomFrontRight = Color.Cyan,
			BottomBackRight = Color.Cyan,
			TopFrontLeft = Color.Cyan,
			TopBackLeft = Color.Cyan,
			TopFrontRight = Color.Cyan,
			TopBackRight = Color.Cyan,
		};

		/// <summary>
		/// Uniform lime box colour for the physics bounds of movers that are not Characters.
		/// </summary>
		private Pixel3D.CubeCornerColors limeCCC = new Pixel3D.CubeCornerColors
		{
			BottomFrontLeft = Color.Lime,
			BottomBackLeft = Color.Lime,
			BottomFrontRight = Color.Lime,
			BottomBackRight = Color.Lime,
			TopFrontLeft = Color.Lime,
			TopBackLeft = Color.Lime,
			TopFrontRight = Color.Lime,
			TopBackRight = Color.Lime,
		};

		/// <summary>
		/// The Tab cycling in Update walks these values in declared order. Last is a wrap-around
		/// marker and is never kept as the active mode.
		/// </summary>
		enum DebugDrawMode
		{
			None,
			WorldHeightmap,
			PropHeightmaps,
			LevelCeiling,
			ShadowHeightmaps,
			TeleportZones,
			LevelXZRegions,
			SolidRegions,
			RegionAiTargets,
			AILocalHeightmap,
			AILocalWalkmap,
			Last,
		}

		/// <summary>
		/// Picks which heightmap or region layer DrawDebugVoxels collects; None draws no layer but
		/// still lets the other voxel overlays run.
		/// </summary>
		DebugDrawMode debugDrawMode = DebugDrawMode.None;
		/// <summary>
		/// Switches heightmaps, zones, region targets, navigation sectors and navigator paths
		/// between a flattened form and a solid, height-aware form.
		/// </summary>
		bool flatMode = false;
		bool showBoundingBoxes = false;
		bool showMasks = false;
		bool showAttachmentPoints = false;
		bool showSortDepthSlices = false;
		bool showUserDepthSlices = false;
		/// <summary>
		/// Created on the first voxel pass, because construction needs the GraphicsDevice and the
		/// camera bounds. After that it is resized and cleared each frame.
		/// </summary>
		private VoxelRenderer voxelRenderer;
		bool showOrderingArrows = false;
		/// <summary>
		/// Holds the sort-edge index pairs recorded by SortRemovedEdgeHandler until the next
		/// DrawDebugArrows call reads and clears them.
		/// </summary>
		private readonly List<FromTo> removedEdges = new List<FromTo>();
		bool showAmbientSoundSources = false;

		/// <summary>
		/// Registers every developer key with its description and flips the matching flag. One key
		/// can serve several flags through modifiers and dev modes. For example, P, Ctrl+P and
		/// Shift+P toggle actor states, weapon owners and boring state. M shows masks in Display
		/// mode but navigation sectors in AI mode.
		/// </summary>
		public void Update()
		{
			// Forward step: the enum is incremented and reset to None when it reaches Last. For
			// example, AILocalWalkmap goes to Last, which becomes None.
			if (GlobalInput.DevKey.WentDown(GlobalInput.DevModes.All, Keys.Tab, "Next heightmap draw mode", debugDrawMode.ToString()))
			{
				this.debugDrawMode++;
				if (this.debugDrawMode == DebugDrawMode.Last)
					this.debugDrawMode = DebugDrawMode.None;
			}
			// Backward step: from None the mode jumps to Last and the decrement then lands on
			// AILocalWalkmap. Any other mode simply steps back by one.
			if (GlobalInput.DevKey.WentDown(GlobalInput.DevModes.All, Keys.Tab, GlobalInput.Modifiers.Shift, "Previous heightmap draw mode", debugDrawMode.ToString()))
			{
				if (this.debugDrawMode == DebugDrawMode.None)
					this.debugDrawMode = DebugDrawMode.Last;
				this.debugDrawMode--;
			}
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.F, "Flat mode", ref this.flatMode);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.B, "Show sort bounding boxes", ref this.showBoundingBoxes);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.C, "Show camera bounds", ref this.showCameraBounds);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.V, "Show sort arrows", ref this.showOrderingArrows);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.N, "Show sort depth bounds", ref this.showSortDepthSlices);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.J, "Show mouseover depth bounds", ref this.showUserDepthSlices);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.T, "Show attachment points", ref this.showAttachmentPoints);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.M, "Show masks", ref this.showMasks);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.Y, "Show ambient sound sources", ref this.showAmbientSoundSources);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.I, "Show incoming attachment attempts", ref this.showIncomingAttachmentAttempts);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.O, "Show outgoing attachment attempts", ref this.showOutgoingAttachmentAttempts);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.U, "Show mover physics bounds", ref this.showMoverPhysicsBounds);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.P, "Show actor states", ref this.showActorStates);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.P, GlobalInput.Modifiers.Control, "Show weapon owners", ref this.showWeaponOwners);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.P, GlobalInput.Modifiers.Shift, "Show boring state", ref this.showBoringState);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.OemQuestion, "Show physics stacks", ref this.showPhysicsStacks);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.T, GlobalInput.Modifiers.Alt, "Show team info", ref this.showTeamInfo);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.T, GlobalInput.Modifiers.Shift, "Show animation triggers", ref this.showAnimationTriggers);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.T, GlobalInput.Modifiers.Control, "Show teleporter info", ref this.showTeleporterInfo);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.Display, Keys.I, GlobalInput.Modifiers.Shift, "Show level info", ref this.showLevelInfo);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.M, "Show navigation sectors", ref this.showNavigationSectors);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.O, "Show navigator info", ref this.showNavigatorInfo);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.T, "Show targeting overlay", ref this.showTargetingOverlay);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.V, "Show character predictions", ref this.showCharacterPredictions);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.I, "Show combat info", ref this.showCombatInfo);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.B, "Show wait position bounds", ref this.showWaitPositionBounds);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.K, "Show combat lines", ref this.showCombatLines);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.K, GlobalInput.Modifiers.Control, "Show incoming combat danger", ref this.showIncomingCombatDanger);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.K, GlobalInput.Modifiers.Shift, "Show all danger", ref this.showSelfMovePrediction);
			GlobalInput.DevKey.Toggle(GlobalInput.DevModes.AI, Keys.U, "Show live move aim", ref this.showLiveMoveAim);
		}

		/// <summary>
		/// The order of calls sets the layering. Navigation sectors go beneath the voxel overlay,
		/// and world-space helpers that manage their own batches draw next. A single screen-space
		/// batch then wraps the label helpers, which must not call Begin themselves. Level info,
		/// the danger frame number, region labels and ambient sounds come last and open their own
		/// batches.
		/// </summary>
		public void Draw(SpriteBatch sb, SpriteFont font, SpriteFont gameFont, Texture2D whitePixel, Sprite crosshair, Camera gameCamera, SortedDrawList sortedDrawList, UpdateContext updateContext)
		{
			this.debugCamera.CopyAndRemoveRenderTarget(gameCamera);
			// When the copied viewport is not valid, nothing is drawn and the device viewport is
			// left as it was.
			if (!this.debugCamera.IsViewportValid)
			{
				return;
			}
			// Every later draw is confined to the camera's viewport area on the device.
			sb.GraphicsDevice.Viewport = this.debugCamera.Viewport;
			if (this.showNavigationSectors)
				this.DrawNavigationSectors(sb, this.debugCamera, updateContext.physics);
			// Called unconditionally; DrawDebugVoxels returns early when none of its own flags or
			// modes is active.
			this.DrawDebugVoxels(sb, this.debugCamera, sortedDrawList, updateContext);
			if (this.showCharacterPredictions)
				this.DrawCharacterPredictions(sb, this.debugCamera, updateContext);
			if (this.showOrderingArrows)
				this.DrawDebugArrows(sb, this.debugCamera, sortedDrawList);
			if (this.showPhysicsStacks)
				this.DrawPhysicsStacks(sb, this.debugCamera, updateContext.physics);
			if (this.showWeaponOwners)
				this.DrawWeaponOwners(sb, this.debugCamera);
			if (this.showNavigatorInfo)
				this.DrawNavigatorTargets(sb, this.debugCamera, updateContext);
			if (this.showCombatLines)
				this.DrawCombatLines(sb, this.debugCamera, updateContext);
			if (this.showCombatInfo)
			{
				this.DrawCombatPredictions(sb, gameFont, whitePixel, this.debugCamera, updateContext);
				this.DrawCombatTargets(sb, this.debugCamera);
			}
			if (this.showTeleporterInfo)
				this.DrawTeleporterDoors(sb, this.debugCamera, updateContext);
			if (this.showAttachmentPoints)
				this.DrawAttachmentLabels(sb, font, whitePixel, crosshair, this.debugCamera, sortedDrawList);
			if (this.showTargetingOverlay)
				this.DrawTargetingOverlay(sb, this.debugCamera, updateContext);
			if (this.showLiveMoveAim)
				this.DrawLiveMoveAim(sb, gameFont, whitePixel, this.debugCamera, updateContext);

			// Screen-space batch with no view matrix. DrawLabel and DrawCrosshair transform world
			// positions themselves, so the helpers called inside this batch rely on it being the
			// open one.
			sb.Begin();
			if (this.showOutgoingAttachmentAttempts)
				this.DrawOutgoingAttachmentAttempts(sb, font, whitePixel, crosshair, this.debugCamera, updateContext);
			if (this.showIncomingAttachmentAttempts)
				this.DrawIncomingAttachmentAttempts(sb, font, whitePixel, crosshair, this.debugCamera, updateContext);
			if (this.showActorStates)
				this.DrawActorStates(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showAnimationTriggers)
				this.DrawAnimationTriggers(sb, font, whitePixel, this.debugCamera);
			if (this.showTeamInfo)
				this.DrawTeamInfo(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showNavigatorInfo)
				this.DrawNavigatorStrategies(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showCombatInfo)
				this.DrawCombatInfo(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showBoringState)
				this.DrawBoringState(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showTeleporterInfo)
				this.DrawTeleporterInfo(sb, font, whitePixel, this.debugCamera, updateContext);
			if (this.showWaitPositionBounds)
				this.DrawWaitPositionBounds(sb, this.debugCamera, updateContext);
			if (this.showCameraBounds)
				sb.DrawDebugWorldRectangleInset(this.debugCamera, this.gameState.currentLevel.cameraBounds, Color.YellowGreen * 0.8f);
			sb.End();

			if (this.showLevelInfo)
				this.DrawLevelInfo(sb, gameFont, this.debugCamera, updateContext);
			// Either danger overlay shows the frame number; that helper itself draws nothing
			// unless Control is held.
			if (this.showSelfMovePrediction || this.showIncomingCombatDanger)
				this.DrawDangerFrameNumber(sb, gameFont, this.debugCamera, updateContext);

			// Draw Z region labels in XZ view
			if (this.debugDrawMode == DebugDrawMode.LevelXZRegions)
				this.DrawRegionLabels(sb, font, whitePixel, this.debugCamera);

			// Draw ambient sound sources
			if (this.showAmbientSoundSources)
				this.DrawAmbientSounds(sb, font, whitePixel, this.debugCamera);
		}

		/// <summary>
		/// Gathers the level, its behaviour and the playing music into a five-line block centred on
		/// the view. Each missing object is shown as "(null)" instead of failing.
		/// </summary>
		private void DrawLevelInfo(SpriteBatch sb, SpriteFont gameFont, Camera debugCamera, UpdateContext updateContext)
		{
			var level = this.gameState.currentLevel;
			var levelBehaviour = this.gameState.currentLevelBehaviour;
			var currentMusic = this.gameState.currentMusic;

			string levelName = level == null ? "(null)" : (level.EditorName ?? "(no name)");
			// The behaviour's runtime type name identifies which level behaviour is active.
			string levelBehaviourName = levelBehaviour == null ? "(null)" : levelBehaviour.GetType().Name;
			// Shows "(null)" when the level, its animation or the animation's cue is missing.
			string levelMusicName = level == null || level.levelAnimation == null || level.levelAnimation.cue == null ? "(null)" : (level.levelAnimation.cue ?? "(no name)");
			string currentMusicName = currentMusic == null ? "(null)" : (currentMusic.friendlyName ?? "(no name)");
			// Count of the behaviour's pendingSpawns collection, or "(null)" without a behaviour.
			string pendingSpawns = levelBehaviour == null ? "(null)" : levelBehaviour.pendingSpawns.Count.ToString();

			string outText = string.Format(
				"Level: {0}\nBehaviour: {1}\nLevel Music: {2}\nPlaying Music: {3}\nPending Spawns: {4}",
				levelName,
				levelBehaviourName,
				levelMusicName,
				currentMusicName,
				pendingSpawns);

			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, debugCamera.ViewMatrix);
			{
				// Centre of the camera's display bounds; drawn through the view matrix, it lands
				// at the centre of the screen.
				var text_CenterWorld = debugCamera.DisplayBounds.Center.AsVector2();

				var textSize = gameFont.MeasureString(outText);

				// Four black copies shifted one pixel right, left, down and up form an outline,
				// and the white copy drawn last sits on top of them.
				sb.DrawString(gameFont, outText, text_CenterWorld - textSize * 0.5f + Vector2.UnitX, Color.Black);
				sb.DrawString(gameFont, outText, text_CenterWorld - textSize * 0.5f - Vector2.UnitX, Color.Black);
				sb.DrawString(gameFont, outText, text_CenterWorld - textSize * 0.5f + Vector2.UnitY, Color.Black);
				sb.DrawString(gameFont, outText, text_CenterWorld - textSize * 0.5f - Vector2.UnitY, Color.Black);
				sb.DrawString(gameFont, outText, text_CenterWorld - textSize * 0.5f, Color.White);
			}
			sb.End();
		}

		/// <summary>
		/// Cleared at the start of every DrawDebugVoxels call and refilled with the heightmap views
		/// for the current mode.
		/// </summary>
		private readonly List<HeightmapView> heightmapDrawList = new List<HeightmapView>();

		/// <summary>
		/// Builds a single voxel image per frame. It collects heightmap views for the current mode
		/// and renders them, then adds zones, region targets, danger, mover bounds, depth slices,
		/// attachment ranges, sort boxes and masks. It finally resolves the renderer to a texture
		/// and draws it to the screen.
		/// </summary>
		private void DrawDebugVoxels(SpriteBatch sb, Camera camera, Pixel3D.Sorting.SortedDrawList sortedDrawList, UpdateContext updateContext)
		{
			// The early exit has to name every flag that writes into the voxel renderer. A new
			// voxel overlay left out of this check would only appear while some other listed
			// overlay was on.
			if (this.debugDrawMode == DebugDrawMode.None && !this.showBoundingBoxes && !this.showMasks && !this.showOutgoingAttachmentAttempts && !this.showUserDepthSlices && !this.showSortDepthSlices && !this.showMoverPhysicsBounds && !this.showIncomingCombatDanger && !this.showSelfMovePrediction)
				return;
			// The first call builds the renderer; later calls reuse it, resetting its extents to
			// this frame's display bounds and clearing it.
			if (this.voxelRenderer == null)
				this.voxelRenderer = new VoxelRenderer(sb.GraphicsDevice, camera.DisplayBounds);
			else
				this.voxelRenderer.SetRenderExtentsAndClear(camera.DisplayBounds, false);

			this.heightmapDrawList.Clear();
			switch (this.debugDrawMode)
			{
				case DebugDrawMode.None:
					break;

				// After adding the level's walkable heightmap, the goto falls into the prop case,
				// so this mode shows the world together with every prop.
				case DebugDrawMode.WorldHeightmap:
					if (this.gameState.currentLevel.Walkable != null)
						this.heightmapDrawList.Add(new HeightmapView(this.gameState.currentLevel.Walkable, Position.Zero, false));
					goto case DebugDrawMode.PropHeightmaps;

				case DebugDrawMode.PropHeightmaps:
					foreach (var obj in this.gameState.actors)
					{
						if (obj.animationSet.Heightmap != null)
							this.heightmapDrawList.Add(new HeightmapView(obj.animationSet.Heightmap, obj.position, obj.facingLeft));
					}
					// Only the shims between the background and foreground markers are taken; a
					// marker of -1 opens that end of the range. For example, with
					// backgroundShimsEndIndex 3, foregroundShimsStartIndex -1 and 10 shims,
					// indices 3 to 9 are added.
					var backgroundShimsStartIndex = gameState.currentLevel.backgroundShimsEndIndex > -1 ? gameState.currentLevel.backgroundShimsEndIndex : 0;
					var foregroundShimsEndIndex = gameState.currentLevel.foregroundShimsStartIndex > -1 ? gameState.currentLevel.foregroundShimsStartIndex : gameState.currentLevel.shims.Count;

					for (int s = backgroundShimsStartIndex; s < foregroundShimsEndIndex; ++s)
					{
						var shim = this.gameState.currentLevel.shims[s];

						if (shim.AnimationSet.Heightmap != null)
							this.heightmapDrawList.Add(new HeightmapView(shim.AnimationSet.Heightmap, shim.Position, shim.FacingLeft));
					}
					break;

				case DebugDrawMode.LevelCeiling:
					if (this.gameState.currentLevel.Ceiling != null)
						this.heightmapDrawList.Add(new HeightmapView(this.gameState.currentLevel.Ceiling, Position.Zero, false));
					break;

				case DebugDrawMode.ShadowHeightmaps:
					// Shadow receivers come from the first frame of the level's default animation,
					// placed at the origin unflipped, plus the current frame of each sorted
					// drawable.
					this.gameState.currentLevel.levelAnimation.DefaultAnimation.Frames[0].GetShadowReceiverHeightmapViews(Position.Zero, false, this.heightmapDrawList);
					foreach (var sortedItem in sortedDrawList.drawingInfo)
					{
						var drawableObj = sortedItem.drawObject as IHasDrawableFrame;
						if (drawableObj != null)
						{
							var drawable = drawableObj.GetDrawableFrame();
							drawable.animationFrame.GetShadowReceiverHeightmapViews(drawable.position, drawable.flipX, this.heightmapDrawList);
						}
					}
					break;

				// Both AI modes build one local map per Ambulator from the physics state and the
				// actor's physics extents. The only difference is the walkable flag passed to
				// GetLocalHeightmap.
				case DebugDrawMode.AILocalHeightmap:
				case DebugDrawMode.AILocalWalkmap:
					foreach (var obj in this.gameState.actors)
					{
						if (obj is Ambulator)
						{
							bool walkable = this.debugDrawMode == DebugDrawMode.AILocalWalkmap;
							heightmapDrawList.Add(GetLocalHeightmap(updateContext.physics, obj.position, obj.animationSet.physicsHeight, obj.animationSet.physicsStartX, obj.animationSet.physicsEndX, obj, walkable));
						}
					}
					break;

				default:
					break;
			}

			// With no views, the level walkable's StartZ is used. Otherwise the offset is the
			// smallest Bounds.Y among the views, capped at 0. For example, views with Y of -20 and
			// 5 give -20, so DepthBias becomes 20.
			int drawOffset = 0;
			if (this.heightmapDrawList.Count == 0)
			{
				drawOffset = this.gameState.currentLevel.Walkable.StartZ;
			}
			else
			{
				foreach (var hh in this.heightmapDrawList)
					drawOffset = Math.Min(drawOffset, hh.Bounds.Y);
			}
			this.voxelRenderer.DepthBias = -drawOffset;

			// Both paths colour by height using the default height gradient; flat mode drops the
			// solid volume.
			if (this.flatMode)
			{
				foreach (var hh in this.heightmapDrawList)
					this.voxelRenderer.DrawHeightmapFlat(hh, ColorGradientExtension.defaultHeightGradient);
			}
			else
			{
				foreach (var hh in this.heightmapDrawList)
					this.voxelRenderer.DrawHeightmapSolid(hh, ColorGradientExtension.defaultHeightGradient);
			}

			// Zone modes build a throwaway WorldPhysics each frame from the level animation and
			// the mid-ground shims, so that solid zone drawing follows the actual ground. In flat
			// mode each mask is drawn at height 0 in yellow.
			if (this.debugDrawMode == DebugDrawMode.TeleportZones ||
				this.debugDrawMode == DebugDrawMode.LevelXZRegions)
			{
				var level = this.gameState.currentLevel;
				var worldPhysics = new WorldPhysics();
				worldPhysics.SetLevel(level.levelAnimation);
				var backgroundShimsStartIndex = gameState.currentLevel.backgroundShimsEndIndex > -1 ? gameState.currentLevel.backgroundShimsEndIndex : 0;
				var foregroundShimsEndIndex = gameState.currentLevel.foregroundShimsStartIndex > -1 ? gameState.currentLevel.foregroundShimsStartIndex : gameState.currentLevel.shims.Count;

				for (int s = backgroundShimsStartIndex; s < foregroundShimsEndIndex; ++s)
				{
					var shim = this.gameState.currentLevel.shims[s];

					if (shim.AnimationSet.Heightmap != null)
						worldPhysics.AddStatic(shim, new HeightmapView(shim.AnimationSet.Heightmap, shim.Position, shim.FacingLeft));
				}

				if (this.debugDrawMode == DebugDrawMode.TeleportZones)
				{
					foreach (var zone in level.teleporters)
					{
						if (this.flatMode) this.voxelRenderer.DrawMaskXZ(new TransformedMaskData(zone.mask, false), 0, Color.Yellow);
						else this.voxelRenderer.DrawWorldPhysicsXZRegion(worldPhysics, zone.mask, ColorGradientExtension.zoneHeightGradient);
					}
				}
				else
				{
					foreach (var zone in level.regions.Values)
					{
						if (this.flatMode) this.voxelRenderer.DrawMaskXZ(new TransformedMaskData(zone.mask, false), 0, Color.Yellow);
						else this.voxelRenderer.DrawWorldPhysicsXZRegion(worldPhysics, zone.mask, ColorGradientExtension.zoneHeightGradient);
					}
				}
			}

			// Each region and each teleporter looks up its navigation target by regionIndex.
			// Region markers shade from blue to red, and teleporter markers from cyan to yellow.
			if (this.debugDrawMode == DebugDrawMode.RegionAiTargets)
			{
				if (this.flatMode)
				{
					foreach (var rr in this.gameState.currentLevel.regions.Values)
						this.DrawRegionTargetFlat(this.gameState.currentLevel.navigation.regionTargets[rr.regionIndex], Color.Blue, Color.Red);
					foreach (var tt in this.gameState.currentLevel.teleporters)
						this.DrawRegionTargetFlat(this.gameState.currentLevel.navigation.regionTargets[tt.regionIndex], Color.Cyan, Color.Yellow);
				}
				else
				{
					foreach (var rr in this.gameState.currentLevel.regions.Values)
						this.DrawRegionTarget(this.gameState.currentLevel.navigation.regionTargets[rr.regionIndex], Color.Blue, Color.Red);
					foreach (var tt in this.gameState.currentLevel.teleporters)
						this.DrawRegionTarget(this.gameState.currentLevel.navigation.regionTargets[tt.regionIndex], Color.Cyan, Color.Yellow);
				}
			}
			// Only zones whose vertical range differs from 0 to 10000 are drawn, as solid columns
			// between their startY and endY.
			if (this.debugDrawMode == DebugDrawMode.SolidRegions)
			{
				foreach (var tt in this.gameState.currentLevel.teleporters)
				{
					if (tt.startY != 0 || tt.endY != 10000)
						this.voxelRenderer.DrawMaskXZSolidRange(new TransformedMaskData(tt.mask, false), tt.startY, tt.endY, ColorGradientExtension.zoneHeightGradient);
				}
				foreach (var rr in this.gameState.currentLevel.regions.Values)
				{
					if (rr.startY != 0 || rr.endY != 10000)
						this.voxelRenderer.DrawMaskXZSolidRange(new TransformedMaskData(rr.mask, false), rr.startY, rr.endY, ColorGradientExtension.zoneHeightGradient);
				}
			}

			// Draw danger predictions
			if (this.showSelfMovePrediction)
				this.DrawSelfMovePrediction(this.voxelRenderer, updateContext);
			else if (this.showIncomingCombatDanger)
				this.DrawDangerBuffers(this.voxelRenderer, updateContext);

			// Each mover's box spans its physics start and end X around the position, and from
			// position Y up by physicsHeight, at depth Z. A single pixel marks the origin, blue
			// for Characters and green otherwise.
			if (this.showMoverPhysicsBounds)
			{
				for (int i = 0; i < updateContext.physics.moverCount; i++)
				{
					Actor a = updateContext.physics.moverActors[i];
					Bounds bounds = new Bounds
					{
						startX = a.position.X + a.animationSet.physicsStartX,
						endX = a.position.X + a.animationSet.physicsEndX,
						startY = a.position.Y,
						endY = a.position.Y + a.animationSet.physicsHeight,
					};

					this.voxelRenderer.DrawRectInside(bounds, a.position.Z, (a is Character) ? this.cyanCCC : this.limeCCC);
					this.voxelRenderer.DrawPixel(a.position, (a is Character) ? Color.Blue : Color.Green, 0);
				}
			}

			// Every pair of sorted items whose bounds intersect is compared, and Compare passes
			// each depth slice it uses to DrawVoxelsForComparison. For example, 4 items give 6
			// pairs to test.
			if (this.showSortDepthSlices)
			{
				Pixel3D.Sorting.DrawOrdering.ReportComparisonDelegate drawer = this.DrawVoxelsForComparison;

				int drawCount = sortedDrawList.Count;
				for (int ai = 0; ai < drawCount; ai++)
				{
					for (int bi = ai + 1; bi < drawCount; bi++)
					{
						if (sortedDrawList.bounds[ai].Intersects(sortedDrawList.bounds[bi]))
						{
							var a = sortedDrawList.sortingInfo[ai];
							var b = sortedDrawList.sortingInfo[bi];
							Pixel3D.Sorting.DrawOrdering.Compare(a.animationSet, b.animationSet, a.position, b.position, a.facingLeft, b.facingLeft, drawer);
						}
					}
				}
			}

			if (this.showUserDepthSlices)
			{
				// The mouse is converted to world coordinates, and half its Y is passed as the
				// slice for every sorted item.
				var mousePos = camera.ScreenToWorldZero(GlobalInput.Input.MousePosition);

				foreach (var info in sortedDrawList.sortingInfo)
				{
					this.voxelRenderer.DrawDepthSlice(
						info.animationSet, info.position, info.facingLeft, mousePos.Y / 2,
						Color.Lime, Color.Red, Color.Blue);
				}
			}

			if (this.showOutgoingAttachmentAttempts)
			{
				foreach (var outgoingAttempt in updateContext.trackOA)
				{
					// The voxel half of the outgoing attempt overlay; the crosshairs and labels
					// for the same attempts are drawn later inside Draw's screen batch.
					this.voxelRenderer.DrawAABB(outgoingAttempt.outgoingAttachmentView.attachRange, this.ccc);
				}
			}

			if (this.showBoundingBoxes)
			{
				foreach (var bounds in sortedDrawList.bounds)
				{
					this.voxelRenderer.DrawRectInside(bounds, 0, this.ccc);
				}
			}

			if (this.showMasks)
			{
				// Masks are walked back to front across items and in reverse order within each
				// frame. Generated alpha masks are tinted magenta, other masks lime, and each is
				// blended with a faint beige.
				var backToFront = sortedDrawList.BackToFront;

				foreach (var item in backToFront)
				{
					var drawableObj = item.drawObject as IHasDrawableFrame;
					if (drawableObj != null)
					{
						var drawable = drawableObj.GetDrawableFrame();

						if (this.showMasks)
						{
							var colorize = Color.Beige * 0.3f;
							var masks = drawable.animationFrame.masks.Values;
							for (int k = masks.Count - 1; k >= 0; k--)
							{
								var maskColor = masks[k].isGeneratedAlphaMask ? Color.Magenta * 0.6f : Color.Lime * 0.8f;

								voxelRenderer.DrawMaskBlend(masks[k].GetTransformedMaskData(drawable.position, drawable.flipX), maskColor, colorize);
							}
						}
					}
				}
			}

			// The resolved texture is drawn twice. It first goes into world space through the view
			// matrix, at 60% opacity or full opacity while Control is held. A second copy at the
			// screen origin follows only when Control is not held.
			var tex = voxelRenderer.ResolveTexture();

			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, camera.ViewMatrix);
			sb.Draw(tex, Vector2.Zero, null, GlobalInput.Input.Control ? Color.White : Color.White * 0.6f, 0, voxelRenderer.TextureOrigin, 1f, SpriteEffects.None, 0f);
			sb.End();

			// Keep drawing on top
			if (!GlobalInput.Input.Control)
			{
				sb.Begin();
				sb.Draw(tex, Vector2.Zero, null, Color.White * 1f, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
				sb.End();
			}

			// Clears texture slot 0 so the voxel texture is not left bound to the device after
			// this pass.
			sb.GraphicsDevice.Textures[0] = null;
		}

		/// <summary>
		/// A line rises from floor height 0 to the target, shading from lowColor to highColor.
		/// Above the target sits a small flag: a black pole from 3 to 9 up, and four coloured
		/// columns from X+1 to X+4 spanning Y 7 to 9.
		/// </summary>
		private void DrawRegionTarget(Position position, Color lowColor, Color highColor)
		{
			var floor = new Position(position.X, 0, position.Z);
			this.voxelRenderer.DrawLine(floor, position, lowColor, highColor);
			this.voxelRenderer.DrawLine(position + new Position(0, 3, 0), position + new Position(0, 9, 0), Color.Black);
			this.voxelRenderer.DrawLine(position + new Position(1, 7, 0), position + new Position(1, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(position + new Position(2, 7, 0), position + new Position(2, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(position + new Position(3, 7, 0), position + new Position(3, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(position + new Position(4, 7, 0), position + new Position(4, 9, 0), lowColor, highColor);
		}

		/// <summary>
		/// Flat variant: the same flag is anchored on the floor below the target, with a single
		/// highColor pixel instead of the rising line.
		/// </summary>
		private void DrawRegionTargetFlat(Position position, Color lowColor, Color highColor)
		{
			var floor = new Position(position.X, 0, position.Z);
			this.voxelRenderer.DrawPixel(floor, highColor, 0);
			this.voxelRenderer.DrawLine(floor + new Position(0, 3, 0), floor + new Position(0, 9, 0), Color.Black);
			this.voxelRenderer.DrawLine(floor + new Position(1, 7, 0), floor + new Position(1, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(floor + new Position(2, 7, 0), floor + new Position(2, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(floor + new Position(3, 7, 0), floor + new Position(3, 9, 0), lowColor, highColor);
			this.voxelRenderer.DrawLine(floor + new Position(4, 7, 0), floor + new Position(4, 9, 0), lowColor, highColor);
		}

		/// <summary>
		/// Matches the shape of DrawOrdering's comparison report. Only the two Y slices are drawn;
		/// the three z arguments are ignored.
		/// </summary>
		public void DrawVoxelsForComparison(Pixel3D.Animations.AnimationSet aAnimationSet, Pixel3D.Animations.AnimationSet bAnimationSet, Position aPosition, Position bPosition, bool aFlipX, bool bFlipX, int aYSlice, int bYSlice, int zAccumulate, int zTieBreak, int zAbove)
		{
			this.voxelRenderer.DrawDepthSlice(aAnimationSet, aPosition, aFlipX, aYSlice, Color.Green, Color.DarkRed, Color.Blue);
			this.voxelRenderer.DrawDepthSlice(bAnimationSet, bPosition, bFlipX, bYSlice, Color.Green, Color.DarkRed, Color.Blue);
		}



		/// <summary>
		/// Returns null while ordering arrows are hidden. Otherwise it returns one cached delegate
		/// that records each reported pair of draw-list indices into removedEdges.
		/// </summary>
		public Action<int, int> SortRemovedEdgeHandler
		{
			get
			{
				if (!this.showOrderingArrows)
					return null;
				return this.internalSortRemovedEdgeHandler ?? (this.internalSortRemovedEdgeHandler = (from, to) => this.removedEdges.Add(new FromTo { from = from, to = to }));
			}
		}

		private Action<int, int> internalSortRemovedEdgeHandler = null;

		/// <summary>
		/// Value type, so List.Contains in DrawDebugArrows matches entries by comparing both
		/// fields.
		/// </summary>
		struct FromTo
		{
			public int from, to;
		}

		/// <summary>
		/// An arrow is drawn for each ordered pair a, b marked in edgeBits, and pairs found in
		/// removedEdges are coloured red. Unless Control is held, each arrow is shifted one unit
		/// higher in Y than the last, so the third arrow is raised by 2. This keeps overlapping
		/// arrows apart. removedEdges is emptied afterwards, so each report lasts one frame.
		/// </summary>
		private void DrawDebugArrows(SpriteBatch sb, Camera camera, SortedDrawList sortedDrawList)
		{
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			var extraShift = Position.Zero;

			int count = sortedDrawList.Count;
			for (int a = 0; a < count; a++)
			{
				for (int b = 0; b < count; b++)
				{
					if (EdgeBits.IsEdge(sortedDrawList.edgeBits, count, a, b))
					{
						var aPosition = sortedDrawList.sortingInfo[a].position;
						var bPosition = sortedDrawList.sortingInfo[b].position;
						Color c = Color.White;
						if (this.removedEdges.Contains(new FromTo { from = a, to = b }))
							c = Color.Red;

						// The size argument is divided by the camera zoom, so arrows drawn here
						// and elsewhere keep a similar size on screen.
						sb.DrawDebugArrow(aPosition + extraShift, bPosition + extraShift, c, 16 / camera.RenderContentZoom);

						if (!GlobalInput.Input.Control)
							extraShift.Y++;
					}
				}
			}
			this.removedEdges.Clear();
			sb.End();
		}

		/// <summary>
		/// Two independent passes, because the sprite ghosts use PointWrap sampling and the damage
		/// boxes use the default sampler. Each pass builds a fresh predictor per Ambulator and
		/// ticks it 60 times. Ghost alpha is 0.05 + 0.15 × (60 − i) / 60: 0.2 at i = 0 and 0.125 at
		/// i = 30.
		/// </summary>
		public void DrawCharacterPredictions(SpriteBatch sb, Camera camera, UpdateContext updateContext)
		{
			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointWrap, null, null, null, camera.ViewMatrix);
			foreach (var actor in this.gameState.actors)
			{
				if (!(actor is Ambulator ambulator))
					continue;

				var jitter = new AmbulatorPredictor(updateContext, ambulator);
				for (int i = 0; i < 60; i++)
				{
					var color = Color.LightCyan;
					float alpha = 0.05f + 0.15f * (60f - i) / 60f;
					color *= alpha;
					var layers = jitter.animation.CurrentFrame.layers;
					foreach (Cel cel in layers)
					{
						if (cel.spriteRef.ResolveBestEffort(out Sprite sprite))
						{
							sb.DrawWorld(sprite, jitter.position, color, ambulator.facingLeft);
						}
					}
					jitter.Tick(i);
				}
			}
			sb.End();
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			foreach (var actor in this.gameState.actors)
			{
				if (!(actor is Ambulator ambulator))
					continue;

				var jitter = new AmbulatorPredictor(updateContext, ambulator);
				for (int i = 0; i < 60; i++)
				{
					// Damage bounds fade linearly from full red at the first tick to 1/60 at the
					// last; ticks without bounds draw nothing.
					var damageBounds = jitter.GetDamageBounds();
					if (damageBounds.HasValue)
					{
						float alpha = (60f - i) / 60f;
						sb.DrawDebugWorldRectangleSolid(camera, damageBounds.Value, Color.Red * alpha);
					}
					jitter.Tick(i);
				}
			}
			sb.End();
		}

		/// <summary>
		/// Movers with a parent index of -1 are skipped; each other mover gets an arrow from its
		/// parent's position to its own.
		/// </summary>
		private void DrawPhysicsStacks(SpriteBatch sb, Camera camera, GamePhysics physics)
		{
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			for (int i = 0; i < physics.moverCount; i++)
			{
				if (physics.moverParentIndex[i] == -1)
					continue;
				var childPos = physics.moverActors[i].position;
				int parentIndex = physics.moverParentIndex[i];
				var parentPos = physics.moverActors[parentIndex].position;
				sb.DrawDebugArrow(parentPos, childPos, Color.White, 16 / camera.RenderContentZoom);
			}
			sb.End();
		}

		/// <summary>
		/// Opens its own screen-space batch. Incoming points get bluish crosshairs with labels
		/// anchored at their top-left corner. Outgoing points get reddish crosshairs with labels
		/// whose bottom-right corner sits on the point, so the two labels at a shared point do not
		/// overlap. Offsets are mirrored when the frame is flipped.
		/// </summary>
		private void DrawAttachmentLabels(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Sprite crosshair, Camera camera, SortedDrawList sortedDrawList)
		{
			sb.Begin();
			var i2f = sortedDrawList.BackToFront;
			foreach (var item in i2f) {
				var drawableObj = item.drawObject as IHasDrawableFrame;
				if (drawableObj != null)
				{
					var drawable = drawableObj.GetDrawableFrame();
					foreach (var kv in drawable.animationFrame.incomingAttachments)
					{
						var position = drawable.flipX ? kv.Value.FlipX : kv.Value;
						this.DrawCrosshair(sb, camera, crosshair, drawable.position + position, Color.Lerp(Color.White, Color.Blue, 0.5f));
						this.DrawLabel(sb, font, whitePixel, camera, drawable.position + position, kv.Key.ToString(), Color.DarkBlue, Vector2.Zero);
					}
					foreach (var kv in drawable.animationFrame.outgoingAttachments)
					{
						var position = drawable.flipX ? kv.Value.position.FlipX : kv.Value.position;
						this.DrawCrosshair(sb, camera, crosshair, drawable.position + position, Color.Lerp(Color.White, Color.Red, 0.5f));
						this.DrawLabel(sb, font, whitePixel, camera, drawable.position + position, kv.Key.ToString(), Color.DarkRed, Vector2.One);
					}
				}
			}
			sb.End();
		}

		/// <summary>
		/// Turns a world position into a screen pixel through the view matrix, then moves it by
		/// anchor × text size, floored to whole pixels. The box is clamped into the viewport, but a
		/// clamp larger than half the text size plus 10 skips the label. With text 100 wide, a
		/// point at x = −40 is drawn at 0, while x = −80 needs a shift over 60 and is dropped.
		/// </summary>
		private void DrawLabel(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, Position position, string text, Color color, Vector2 anchor)
		{
			var posVector = position.ToDisplay + new Vector2(0.5f, -0.5f);
			var transformedPosVector = Vector2.Transform(posVector, camera.ViewMatrix);
			var textSize = font.MeasureString(text);
			transformedPosVector -= textSize * anchor;
			transformedPosVector = new Vector2((float)Math.Floor(transformedPosVector.X), (float)Math.Floor(transformedPosVector.Y));
			var bgPos = transformedPosVector;
			var viewport = new Point(camera.Viewport.Width, camera.Viewport.Height);
			if (bgPos.X + textSize.X > viewport.X)
				bgPos.X = viewport.X - textSize.X;
			if (bgPos.X < 0)
				bgPos.X = 0;
			if (Math.Abs(bgPos.X - transformedPosVector.X) > (textSize.X / 2) + 10)
				return;
			if (bgPos.Y + textSize.Y > viewport.Y)
				bgPos.Y = viewport.Y - textSize.Y;
			if (bgPos.Y < 0)
				bgPos.Y = 0;
			if (Math.Abs(bgPos.Y - transformedPosVector.Y) > (textSize.Y / 2) + 10)
				return;

			// The whitePixel is stretched to the text size to form a 60% light-grey backdrop
			// behind the text.
			sb.Draw(whitePixel, bgPos, null, Color.LightGray * 0.6f, 0, Vector2.Zero, textSize, SpriteEffects.None, 0f);
			sb.DrawString(font, text, bgPos, color);
		}

		/// <summary>
		/// Uses the same half-pixel offset, transform and flooring as DrawLabel but no viewport
		/// clamping; it must run inside a screen-space batch.
		/// </summary>
		private void DrawCrosshair(SpriteBatch sb, Camera camera, Sprite crosshair, Position position, Color color)
		{
			var posVector = position.ToDisplay + new Vector2(0.5f, -0.5f);
			var transformedPosVector = Vector2.Transform(posVector, camera.ViewMatrix);
			transformedPosVector = new Vector2((float)Math.Floor(transformedPosVector.X), (float)Math.Floor(transformedPosVector.Y));
			sb.Draw(crosshair.texture, transformedPosVector, crosshair.sourceRectangle, color, 0, crosshair.DrawOrigin, 1f, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// Each tracked outgoing attempt is labelled with its animation and frame count, followed
		/// by its target animation and attachment contexts, or a marker when its view is not valid.
		/// </summary>
		private void DrawOutgoingAttachmentAttempts(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Sprite crosshair, Camera camera, UpdateContext updateContext)
		{
			foreach (var outgoingAttempt in updateContext.trackOA)
			{
				this.DrawCrosshair(sb, camera, crosshair, outgoingAttempt.outgoingAttachmentView.position, Color.Lerp(Color.White, Color.Blue, 0.7f));
				string text = "Animation: \"" + outgoingAttempt.animation.friendlyName + "\" (" + outgoingAttempt.animation.FrameCount + " frames)\n" + (!outgoingAttempt.outgoingAttachmentView.IsValid ? "[NO OUTGOING ATTACHMENT]" : "Target Animation: " + outgoingAttempt.outgoingAttachmentView.attachment.targetAnimationContext + "\nTarget Attachment: " + outgoingAttempt.outgoingAttachmentView.attachment.targetAttachmentContext);
				this.DrawLabel(sb, font, whitePixel, camera, outgoingAttempt.outgoingAttachmentView.position, text, Color.DarkBlue, Vector2.One);
			}
		}

		/// <summary>
		/// Crosshair and label turn green with "Success" when the attempt was in range, and red
		/// with "Fail" otherwise.
		/// </summary>
		private void DrawIncomingAttachmentAttempts(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Sprite crosshair, Camera camera, UpdateContext updateContext)
		{
			foreach (var incomingAttempt in updateContext.trackIA)
			{
				this.DrawCrosshair(sb, camera, crosshair, incomingAttempt.incomingAttachment, incomingAttempt.inRange ? Color.Lerp(Color.White, Color.Green, 0.7f) : Color.Lerp(Color.White, Color.Red, 0.7f));
				this.DrawLabel(sb, font, whitePixel, camera, incomingAttempt.incomingAttachment, "Animation: \"" + incomingAttempt.animation.friendlyName + "\" (" + incomingAttempt.animation.FrameCount + " frames)\n" + (incomingAttempt.inRange ? "Success" : "Fail"), incomingAttempt.inRange ? Color.DarkGreen : Color.DarkRed, Vector2.Zero);
			}
		}

		/// <summary>
		/// Actors implementing IAmbientSoundSource and shims with an AmbientSound are labelled in
		/// one screen batch. A shim is passed in as the source itself.
		/// </summary>
		private void DrawAmbientSounds(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera)
		{
			sb.Begin();

			foreach (var actor in this.gameState.actors)
			{
				if (actor is IAmbientSoundSource ambientSoundSource)
					this.DrawAmbientSound(sb, font, whitePixel, camera, ambientSoundSource, actor.animationSet, actor.position, actor.facingLeft);
			}

			foreach (var shim in this.gameState.currentLevel.shims)
			{
				if (shim.AmbientSound != null)
					this.DrawAmbientSound(sb, font, whitePixel, camera, shim, shim.AnimationSet, shim.Position, shim.FacingLeft);
			}

			sb.End();
		}

		/// <summary>
		/// Volume falls off linearly, 1 − distance / radius, clamped to 0..1. With radius 200 and
		/// distance 50 it is 0.75, shown by the P format as "75.00 %". Labels are white while
		/// audible and red at zero volume.
		/// </summary>
		private void DrawAmbientSound(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, IAmbientSoundSource ambientSoundSource, AnimationSet animationSet, Position position, bool facingLeft)
		{
			if (ambientSoundSource.AmbientSound == null)
				return;

			string name = "(no name available)";
			if (ambientSoundSource.AmbientSound.soundEffect.soundEffect != null)
				name = ambientSoundSource.AmbientSound.soundEffect.soundEffect.Name ?? "(null)";

			var ownerName = ambientSoundSource.ToString();
			// Shims get a descriptive owner built from their animation set name and
			// ambientSoundSource instead of ToString.
			if (ambientSoundSource is Shim shim)
				ownerName = "Shim \"" + shim.AnimationSet.friendlyName + "\" (\"" + shim.ambientSoundSource + "\")";

			int radius = ambientSoundSource.AmbientSound.radius;
			double distance = Math.Sqrt(AmbientSoundManager.GetDistanceSquaredToLocalPlayer(animationSet, position, facingLeft, this.gameState, int.MaxValue));
			double volume = MathHelper.Clamp(1 - (float)distance / radius, 0, 1);

			string label = string.Format(
				"Owner: {4}\nName: {0}\nRadius: {1}\nDistance: {2:0.00}\nVolume: {3:P}",
				name,
				radius,
				distance,
				volume,
				ownerName
				);

			this.DrawLabel(sb, font, whitePixel, camera, position, label, volume > 0 ? Color.White : Color.Red, new Vector2(0.5f, 1f));
		}

		/// <summary>
		/// The label is the current state's type name with a trailing "State" removed, so a type
		/// named FooState shows as Foo.
		/// </summary>
		private void DrawActorStates(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			foreach (var actor in this.gameState.actors)
			{
				string name = actor.CurrentState.GetType().Name;
				if (name.EndsWith("State"))
					name = name.Substring(0, name.Length - "State".Length);

				this.DrawActorLabel(sb, font, whitePixel, camera, actor, name);
			}
		}

		/// <summary>
		/// Only Ambulators are labelled with their team; Characters also show the player and boss
		/// flags.
		/// </summary>
		private void DrawTeamInfo(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			foreach (var actor in this.gameState.actors)
			{
				if (actor is Ambulator ambulator)
				{
					var label = ambulator.team.ToString();
					if (ambulator is Character)
					{
						var ch = (Character)ambulator;
						var isPlayer = actor.IsPlayer;
						var isBoss = ch.IsBoss;
						label = $"{label} (IsPlayer: {isPlayer}, IsBoss: {isBoss})";
					}
					this.DrawActorLabel(sb, font, whitePixel, camera, actor, label);
				}
			}
		}

		/// <summary>
		/// A lazy sequence of actor and navigator pairs. The actor itself is tried first, then its
		/// controller. As a last step, and only when gameState is the one held by updateContext and
		/// the behaviour reports story mode, the story controller registered for that actor is
		/// tried. Holders whose GetNavigator returns null are skipped.
		/// </summary>
		private static IEnumerable<KeyValuePair<Actor, Navigator>> GetAllNavigators(IXNOLIXGameState gameState, UpdateContext updateContext)
		{
			var levelBehaviour = gameState.currentLevelBehaviour;

			foreach (var actor in gameState.actors)
			{
				IHasNavigator navHolder = actor as IHasNavigator;

				if (navHolder == null && actor is Ambulator a && a.controller != null)
					navHolder = a.controller as IHasNavigator;

				// Actors fetched through teleporters, gates and doors aren't attached to a
				// StoryController but are given a BlockController, so look up their story controller.

				if (navHolder == null && object.ReferenceEquals(gameState, updateContext.GameState))
				{
					// IsInStoryMode is reached through updateContext.GameState while
					// storyControllers is read from levelBehaviour. The ReferenceEquals check
					// above makes these the same behaviour.
					if (actor is Ambulator ambulator &&
						updateContext.GameState.currentLevelBehaviour.IsInStoryMode(updateContext, ambulator.controller, ambulator) &&
						levelBehaviour.storyControllers.TryGetValue(ambulator, out var storyController) &&
						storyController != null)
					{
						navHolder = storyController;
					}
				}

				if (navHolder != null)
				{
					var navigator = navHolder.GetNavigator();
					if (navigator != null)
						yield return new KeyValuePair<Actor, Navigator>(actor, navigator);
				}
			}

			yield break;
		}

		/// <summary>
		/// Labels each actor that has a navigator with "Idle" or its current strategy name.
		/// </summary>
		private void DrawNavigatorStrategies(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			foreach (var kv in StateDebugView.GetAllNavigators(this.gameState, updateContext))
			{
				var navigator = kv.Value;
				var strategy = navigator.Idle ? "Idle" : navigator.CurrentStrategy.ToString();

				this.DrawActorLabel(sb, font, whitePixel, camera, kv.Key, strategy);
			}
		}

		/// <summary>
		/// Only actors whose current frame has a trigger list are labelled. The label hangs below
		/// the actor position because its anchor Y is 0.
		/// </summary>
		private void DrawAnimationTriggers(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera)
		{
			foreach (var actor in this.gameState.actors)
			{
				if (actor.CurrentFrame.triggers != null)
				{
					var color = actor.currentAnimation.tick == 0 ? Color.Lime : Color.DarkBlue; // Highlight if this is the frame that triggers the trigger
					string text = string.Join(", ", actor.CurrentFrame.triggers) + " (" + actor.currentAnimation.tick + ")";
					this.DrawLabel(sb, font, whitePixel, camera, actor.position, text, color, new Vector2(0.5f, 0f));
				}
			}
		}

		/// <summary>
		/// The label is centred horizontally and sits with its bottom 10 units above the top of the
		/// actor's physics height.
		/// </summary>
		private void DrawActorLabel(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, Actor actor, string label)
		{
			var pos = new Position(actor.position.X, actor.position.Y + actor.animationSet.physicsHeight + 10, actor.position.Z);
			var color = Color.DarkBlue;
			this.DrawLabel(sb, font, whitePixel, camera, pos, label, color, new Vector2(0.5f, 1));
		}

		/// <summary>
		/// An arrow runs from each owned weapon to its owner's position.
		/// </summary>
		private void DrawWeaponOwners(SpriteBatch sb, Camera camera)
		{
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			foreach (var actor in this.gameState.actors)
			{
				if (actor is Weapon weapon && weapon.owner != null)
				{
					sb.DrawDebugArrow(weapon.position, weapon.owner.position, Color.White, 16 / camera.RenderContentZoom);
				}
			}
			sb.End();
		}

		/// <summary>
		/// moveHistoryBuffer is shown as eight 2-bit entries, highest pair first, because the shift
		/// binds before the mask. For example, 0x1B gives "0 0 0 0 0 1 2 3". Characters controlled
		/// by a PlayerController get an extra standing-still line placed above.
		/// </summary>
		private void DrawBoringState(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			string label;
			foreach (var actor in this.gameState.actors)
			{
				if (actor is Character character)
				{
					label = string.Format("Boring Count: {0}   ({1})\nBuffer: {2} {3} {4} {5} {6} {7} {8} {9}",
						character.boringMoveCounter, character.boringMoveTimer,
						character.moveHistoryBuffer >> 14 & 3,
						character.moveHistoryBuffer >> 12 & 3,
						character.moveHistoryBuffer >> 10 & 3,
						character.moveHistoryBuffer >> 8 & 3,
						character.moveHistoryBuffer >> 6 & 3,
						character.moveHistoryBuffer >> 4 & 3,
						character.moveHistoryBuffer >> 2 & 3,
						character.moveHistoryBuffer & 3);
					var autoController = character.controller as PlayerController;
					if (autoController != null)
						label = string.Format("Standing: {1} ({2})\n{0}", label, autoController.standingStill, autoController.standingStillTimer);
					this.DrawActorLabel(sb, font, whitePixel, camera, actor, label);
				}
			}
		}

		/// <summary>
		/// Ambulators show their team. Characters with a controller also show the move table owner,
		/// controller type, stamina and energy. CombatControllers add their personality, state and
		/// dodge timers, plus the selected move. Indices 250 to 255 are the named special
		/// selections, lower values are looked up in the move table, and any other value prints
		/// "&lt;output error&gt;".
		/// </summary>
		private void DrawCombatInfo(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			foreach (var actor in this.gameState.actors)
			{
				if (actor is Ambulator ambulator)
				{
					var label = ambulator.team.ToString();
					if (actor is Character character && character.controller != null)
					{
						label += "   (" + character.GetMoveTable().ownerName + ")";
						label += "\n" + character.controller.GetType().Name + " (stam = " + character.stamina + "; enrg = " + character.energy + ")";
						if (character.controller is CombatController)
						{
							var combatController = (CombatController)character.controller;
							label += "\nPersonality: \"" + combatController.personality.name + (combatController.personality.fromDefinitions ? "\"" : "\" (from loose file)");
							label += "\n" + combatController.currentState + " (tire = " + combatController.dodgeTiredness + "; react = " + combatController.dodgeReactionTimer + ")";
							label += "\n";
							if (combatController.Target == null)
								label += "(No Target)";
							else if (combatController.moveSelectionIndex == 255)
								label += "<No Move...> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex == 254)
								label += "<Avoid> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex == 253)
								label += "<Run Back> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex == 252)
								label += "<Turtle Block> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex == 251)
								label += "<Side Swap Left> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex == 250)
								label += "<Side Swap Right> (" + combatController.moveSelectionTimeLeft + ")";
							else if (combatController.moveSelectionIndex < 250)
							{
								var moveTable = character.GetMoveTable();
								label += "Move: " + moveTable.GetMoveName(combatController.moveSelectionIndex) + " (" + combatController.moveSelectionTimeLeft + ")\nAim Flags: " + combatController.moveAim.flags;
							}
							else
								label += "<output error> (" + combatController.moveSelectionTimeLeft + ")";

							if (combatController.moveBestEffort)
								label += "\n[move best effort]";
						}
					}
					this.DrawActorLabel(sb, font, whitePixel, camera, actor, label);
				}
			}
		}

		/// <summary>
		/// For Characters whose CombatController has a target and a real move index below 250, the
		/// aimed move's ground hit bounds are drawn. They are mirrored when facing left, offset by
		/// the actor position and flipped in Y for display.
		/// </summary>
		private void DrawCombatPredictions(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, camera.ViewMatrix);

			foreach (var actor in this.gameState.actors)
			{
				if (actor is Character character)
				{
					var cc = character.controller as CombatController;
					if (cc != null && cc.Target != null && cc.moveSelectionIndex < 250)
					{
						var attackBounds = cc.moveAim.GroundHitBounds.MaybeFlipX(character.facingLeft) + character.position.ToWorldZero;
						sb.Draw(whitePixel, attackBounds.AsXNARectangle().FlipYNonIndexable(), Color.DarkCyan * 0.3f);
					}
				}
			}
			sb.End();
		}

		/// <summary>
		/// The thick arrow to the target is yellow for a secondary attacker and red otherwise, at
		/// half strength. The thin white arrow points to the navigator goal.
		/// </summary>
		private void DrawCombatTargets(SpriteBatch sb, Camera camera)
		{
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			foreach (var actor in this.gameState.actors)
			{
				if (actor is Character character)
				{
					var controller = character.controller as CombatController;
					if (controller != null && controller.Target != null)
					{
						var targetColor = controller.IsSecondaryAttacker ? Color.Yellow : Color.Red;
						sb.DrawDebugArrow(character.position, controller.Target.position, targetColor * 0.5f, 32 / camera.RenderContentZoom);
						sb.DrawDebugArrow(character.position, controller.GetNavigator().Goal, Color.White, 16 / camera.RenderContentZoom);
					}
				}
			}
			sb.End();
		}

		/// <summary>
		/// regions is walked as groups keyed by name. Each zone is labelled with its group key at
		/// its mask offset, with the mask Y offset used as world Z and height 0.
		/// </summary>
		private void DrawRegionLabels(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera)
		{
			sb.Begin();

			foreach (var hashes in this.gameState.currentLevel.regions)
			{
				var hash = hashes.Key;
				foreach (var zone in hashes)
				{
					this.DrawLabel(sb, font, whitePixel, camera, new Position(zone.mask.OffsetX, 0, zone.mask.OffsetY), hash, Color.White, new Vector2(0.5f, 1));
				}
			}

			sb.End();
		}

		/// <summary>
		/// Navigation sector display lazily generated and disposed
		/// </summary>
		Sprite navigationSectorsFlat;
		/// <summary>
		/// Cached 3D counterpart of navigationSectorsFlat; both are disposed together when the
		/// level navigation object changes.
		/// </summary>
		Sprite navigationSectors3D;
		/// <summary>
		/// A change in the navigation object, checked by reference, unbinds slot 0 and disposes
		/// both cached sprites. Only the sprite for the current mode is then generated, once, and
		/// kept until the next change, so toggling flatMode builds the other on first use. The
		/// sprite is drawn at 60% opacity unless Control is held.
		/// </summary>
		private void DrawNavigationSectors(SpriteBatch sb, Camera camera, WorldPhysics worldPhysics)
		{
			if (!object.ReferenceEquals(this.gameState.currentLevel.navigation, this.lastLevelNavigation))
			{
				// The texture is unbound from the device before the cached textures are disposed.
				sb.GraphicsDevice.Textures[0] = null;
				if (this.navigationSectorsFlat.texture != null)
					this.navigationSectorsFlat.texture.Dispose();
				this.navigationSectorsFlat.texture = null;
				if (this.navigationSectors3D.texture != null)
					this.navigationSectors3D.texture.Dispose();
				this.navigationSectors3D.texture = null;
			}
			this.lastLevelNavigation = this.gameState.currentLevel.navigation;

			if (lastLevelNavigation != null)
			{
				if (this.flatMode)
				{
					if (this.navigationSectorsFlat.texture == null)
						this.navigationSectorsFlat = this.lastLevelNavigation.GenerateSectorMapVisualisationFlat().MakeSpriteFromWorld(sb.GraphicsDevice);
				}
				else
				{
					if (this.navigationSectors3D.texture == null)
						this.navigationSectors3D = this.lastLevelNavigation.GenerateSectorMapVisualisation3D(worldPhysics).MakeSpriteFromWorld(sb.GraphicsDevice);
				}
				sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, camera.ViewMatrix);
				var displaySprite = this.flatMode ? this.navigationSectorsFlat : this.navigationSectors3D;

				sb.DrawWorld(displaySprite, Position.Zero, GlobalInput.Input.Control ? Color.White : Color.White * 0.6f, false);
				sb.End();
			}
		}
		/// <summary>
		/// The navigation object the cached sector sprites were built from; while it is null, no
		/// sectors are drawn.
		/// </summary>
		private LevelNavigation lastLevelNavigation = null;

		/// <summary>
		/// A white arrow runs to each navigator's goal. While pathfinding with a non-empty path,
		/// pink arrows also link the centre of each path edge's region. For example, X 100..140 and
		/// Z 20..40 give the point (120, y, 30), with y the topmost ground height, or 0 in flat
		/// mode. A faded arrow closes the path to the goal.
		/// </summary>
		private void DrawNavigatorTargets(SpriteBatch sb, Camera camera, UpdateContext updateContext)
		{
			var levelNavigation = this.gameState.currentLevel.navigation;
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);
			foreach (var kv in GetAllNavigators(this.gameState, updateContext))
			{
				var navGoal = kv.Value.Goal;
				var actorPos = kv.Key.position;
				if (this.flatMode)
				{
					navGoal.Y = 0;
					actorPos.Y = 0;
				}

				// Draw finish point
				sb.DrawDebugArrow(actorPos, navGoal, Color.White, 16 / camera.RenderContentZoom);

				// Draw path
				var nav = kv.Value;
				if (nav.CurrentStrategy == Navigator.Strategy.Pathfind &&
					nav.path != null && nav.path.Count > 0)
				{
					var previousPoint = actorPos;
					foreach (var edge in nav.path)
					{
						var navRegion = levelNavigation.navEdges[edge.navEdgeIndex].region;

						var edgePoint = new Position((navRegion.endX + navRegion.startX) / 2, 0, (navRegion.endZ + navRegion.startZ) / 2);
						if (!this.flatMode)
							edgePoint.Y = Pixel3D.Physics.CharacterPhysics.TopmostGroundHeight(ref Pathfinding.commonCPI, updateContext.physics, edgePoint.X, edgePoint.Z, true);

						sb.DrawDebugArrow(previousPoint, edgePoint, Color.Pink, 16 / camera.RenderContentZoom);
						previousPoint = edgePoint;
					}
					sb.DrawDebugArrow(previousPoint, navGoal, Color.Pink * 0.5f, 16 / camera.RenderContentZoom);
				}
			}
			sb.End();
		}

		/// <summary>
		/// Teleporters with a gate get an arrow from their region target to the gate. Gates that
		/// are not Doors are orange. A Door is cyan if DemandOpen holds, otherwise lime if CanOpen
		/// holds, otherwise red.
		/// </summary>
		private void DrawTeleporterDoors(SpriteBatch sb, Camera camera, UpdateContext updateContext)
		{
			var level = this.gameState.currentLevel;
			var zones = level.teleporters;
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);

			foreach (var zone in zones)
			{
				var door = NavigationHelpers.GetGateForTeleporter(zone, this.gameState);

				if (door != null)
				{
					int regionIndex = zone.regionIndex;
					var region = level.navigation.regionTargets[regionIndex];
					var color = Color.Orange;

					if (door is Door realDoor)
					{
						if (realDoor.DemandOpen(updateContext)) color = Color.Cyan;
						else if (realDoor.CanOpen(updateContext)) color = Color.Lime;
						else color = Color.Red;
					}

					sb.DrawDebugArrow(region, door.position, color, 20 / camera.RenderContentZoom);
				}
			}

			sb.End();
		}

		/// <summary>
		/// Each teleporter's label sits 20 units above its region target and names the target level
		/// and spawn. Door and gate lines report the squared distance from the target, not the
		/// plain distance.
		/// </summary>
		private void DrawTeleporterInfo(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			var level = this.gameState.currentLevel;
			var zones = level.teleporters;
			foreach (var zone in zones)
			{
				int regionIndex = zone.regionIndex;
				var region = level.navigation.regionTargets[regionIndex];
				var label = (!zone.neverSelectAtRandom ? "Teleporter: \n" : "Teleporter (never select at random): \n") + zone.TargetLevel + "\n" + zone.targetSpawn;
				var door = NavigationHelpers.GetGateForTeleporter(zone, this.gameState);
				var color = Color.DarkBlue;

				if (door is Door realDoor)
				{
					if (realDoor.DemandOpen(updateContext)) color = Color.DarkCyan;
					else if (realDoor.CanOpen(updateContext)) color = Color.DarkGreen;
					else color = Color.DarkRed;
					label += "\n-> Has Door \"" + realDoor.ToString() + "\" @ " + Position.DistanceSquared(region, realDoor.position);
				}
				else if (door != null)
				{
					color = Color.DarkOrange;
					label += "\n-> Has Gate \"" + door.ToString() + "\" @ " + Position.DistanceSquared(region, door.position);
				}

				DrawLabel(sb, font, whitePixel, camera, region + new Position(0, 20, 0), label, color, new Vector2(0.5f, 1f));
			}
		}

		/// <summary>
		/// The first actor whose alpha mask covers the mouse is chosen; if that actor is not a
		/// Character, nothing is drawn. For each Character it will target, the personal-space
		/// rating is checked at points 28 units left and right.
		/// </summary>
		private void DrawTargetingOverlay(SpriteBatch sb, Camera camera, UpdateContext updateContext)
		{
			var actors = this.gameState.actors;
			var mousePos = camera.ScreenToWorldZero(GlobalInput.Input.MousePosition);
			Character forActor = null;
			foreach (var actor in actors)
			{
				var character = actor as Character;
				var mask = actor.GetAlphaMask();
				if (mask.GetOrDefault(mousePos.X, mousePos.Y, false))
				{
					forActor = character;
					break;
				}
			}

			if (forActor == null)
				return;

			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, camera.ViewMatrix);

			foreach (var actor in actors)
			{
				if (object.ReferenceEquals(actor, forActor))
					continue;
				var character = actor as Character;
				if (character == null || !forActor.team.WillTarget(character.team))
					continue;

				for (int s = 0; s < 2; s++)
				{
					var spacePos = character.position;
					if (s == 0)
						spacePos.X -= 28;
					else
						spacePos.X += 28;

					int spaceR = AI.PersonalSpace.GetRating(forActor, character, spacePos.X, spacePos.Z, 40, 28, this.gameState.actors);
					Color rayColor = Color.Red;

					// int.MaxValue gives a red arrow. Any other rating blends from lime toward
					// yellow by rating / 1600, so a rating of 800 lands halfway.
					if (spaceR != int.MaxValue)
						rayColor = Color.Lerp(Color.Lime, Color.Yellow, spaceR / 40f / 40f);
					sb.DrawDebugArrow(forActor.position, spacePos, rayColor, 8);
				}
			}
			sb.End();
		}

		/// <summary>
		/// Runs inside Draw's shared batch. Each Good-team Character gets two fixed rectangles
		/// offset from its ground position: the smaller one in lime and the larger one in red.
		/// </summary>
		private void DrawWaitPositionBounds(SpriteBatch sb, Camera debugCamera, UpdateContext updateContext)
		{
			Bounds positioningBounds = new Bounds(-70, 70, -37, 27);
			Bounds repositioningBounds = new Bounds(-190, 190, -80, 80);
			foreach (var actor in this.gameState.actors)
			{
				var good = actor as Character;
				if (good == null || good.team != Team.Good)
					continue;

				sb.DrawDebugWorldRectangleInset(debugCamera, (positioningBounds + good.position.ToWorldZero).AsXNARectangle(), Color.Lime);
				sb.DrawDebugWorldRectangleInset(debugCamera, (repositioningBounds + good.position.ToWorldZero).AsXNARectangle(), Color.Red);
			}
		}

		private void DrawCombatLines(SpriteBatch sb, Camera camera, UpdateContext updateContext)
		{
		}

		/// <summary>
		/// −1 unless Control is held; otherwise the mouse X divided by 4 with integer division, so
		/// X = 203 selects frame 50.
		/// </summary>
		private int DangerBufferDrawFrame =>
			GlobalInput.Input.Control ? GlobalInput.Input.MousePosition.X / 4 : -1;

		/// <summary>
		/// Draws the selected danger frame number outlined at the view centre, and draws nothing
		/// while no frame is selected.
		/// </summary>
		private void DrawDangerFrameNumber(SpriteBatch sb, SpriteFont gameFont, Camera debugCamera, UpdateContext updateContext)
		{
			int dangerDrawFrame = this.DangerBufferDrawFrame;
			if (dangerDrawFrame < 0)
				return;

			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, debugCamera.ViewMatrix);
			{
				var text = dangerDrawFrame.ToString();
				var textCenter = debugCamera.DisplayBounds.Center.AsVector2();
				var textSize = gameFont.MeasureString(text);

				sb.DrawString(gameFont, text, textCenter - textSize * 0.5f + Vector2.UnitX, Color.Black);
				sb.DrawString(gameFont, text, textCenter - textSize * 0.5f - Vector2.UnitX, Color.Black);
				sb.DrawString(gameFont, text, textCenter - textSize * 0.5f + Vector2.UnitY, Color.Black);
				sb.DrawString(gameFont, text, textCenter - textSize * 0.5f - Vector2.UnitY, Color.Black);
				sb.DrawString(gameFont, text, textCenter - textSize * 0.5f, Color.White);
			}
			sb.End();
		}

		/// <summary>
		/// Marked unsafe because the aim setup lives on the stack and is passed to the live move
		/// prediction by pointer. The actor height used is the ground height under the character
		/// plus its Z.
		/// </summary>
		private unsafe void DrawLiveMoveAim(SpriteBatch sb, SpriteFont font, Texture2D whitePixel, Camera camera, UpdateContext updateContext)
		{
			sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, camera.ViewMatrix);

			int dangerDrawFrame = DangerBufferDrawFrame;

			foreach (var actor in this.gameState.actors)
			{
				var character = actor as Character;
				if (character != null)
				{
					int actorZ = character.GroundHeight(updateContext.physics) + character.position.Z;
					var aim = new AI.AimSetup(character.position.ToWorldZero, actorZ);
					MovePrediction.GetMovePredictionLive(character, 0, updateContext.physics, updateContext.Definitions, null, &aim);
					// Ground hit bounds are drawn only when the aim holds a ground hit (AimFlags.Set).
					if ((aim.aim.flags & AI.AimFlags.Set) != 0)
					{
						var aimBounds = aim.aim.GroundHitBounds + character.position.ToWorldZero;
						sb.Draw(whitePixel, aimBounds.AsXNARectangle().FlipYNonIndexable(), Color.DarkCyan * 0.5f);
					}
					// The aim's last X and Y are truncated to whole units and added to the
					// character position; the arrow shows that offset.
					var aimPos = character.position + new Position((int)aim.aim.lastPositionX, (int)aim.aim.lastPositionY, 0);
					sb.DrawDebugArrow(character.position, aimPos, Color.White, 2f);
				}
			}
			sb.End();
		}
	}
}
