/*
 * Keeps one lane of junk freeway vehicles scrolling left and exposes a looping engine ambience.
 * BeginLevel fills the lane and adds its vehicles to the actors. Each BeforeUpdate moves every
 * vehicle one unit left, drops the first listed vehicle once it is past the camera's left edge,
 * and appends vehicles at the back until the summed widths reach targetWidth. Every add and remove
 * touches both the lane list and the actor list, keeping them in step.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class FreewayTunnel : LevelBehaviour, IAmbientSoundSource, IAmActOneContent
	{
		/// <summary>
		/// Sum of vehicle bounds widths the lane is topped up to; gaps or overlaps between vehicles
		/// are not counted.
		/// </summary>
		const int targetWidth = 1900;
		const int laneZ = 55;

		AmbientSound engineAmbientSound;
		readonly List<FreewayVehicle> lane1 = new List<FreewayVehicle>();

		public override MapDistrict District { get { return MapDistrict.SticksvilleEast; } }
		public override bool IsStreet { get { return true; } }

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			// Built once and reused on later entries.
			if (engineAmbientSound == null)
			{
				Cue engineCue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
				var engineSfx = updateContext.Definitions.GetSound(engineCue);
				engineAmbientSound = new AmbientSound(engineSfx, -1, engineCue.volume, engineCue.pitch, engineCue.pan);
			}

			FreewayVehicleGenerator.FillLane(updateContext, targetWidth, updateContext.GameState.currentLevel.cameraBounds.Left, laneZ, FreewayVehicleType.Junk, lane1, false);

			foreach (var vehicle in lane1)
				updateContext.GameState.actors.Add(vehicle);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			LaneMotionTick(updateContext, lane1, laneZ);
		}

		private void LaneMotionTick(UpdateContext updateContext, List<FreewayVehicle> lane, int laneZ)
		{
			// Only the first list entry is checked for removal, while the vehicle with the
			// greatest X is where new ones attach. The lane must hold a vehicle here, since both
			// are dereferenced below.
			FreewayVehicle firstVehicle = null;
			FreewayVehicle lastVehicle = null;
			int totalWidth = 0;
			foreach (var vehicle in lane)
			{
				totalWidth += vehicle.currentAnimation.animation.cachedBounds.Width;
				if (firstVehicle == null)
					firstVehicle = vehicle;

				if (lastVehicle == null || (vehicle.position.X > lastVehicle.position.X))
					lastVehicle = vehicle;

				vehicle.position.X--;
			}

			int firstVehicleWidth = firstVehicle.currentAnimation.animation.cachedBounds.Width;
			Bounds lastVehicleBounds = lastVehicle.currentAnimation.animation.cachedBounds;
			int lastVehicleWidth = lastVehicleBounds.Width;

			// Removed once X is more than half its width left of the camera bounds: with Left 0
			// and width 80, when X drops below -40.
			if (firstVehicle.position.X < updateContext.GameState.currentLevel.cameraBounds.Left - firstVehicleWidth / 2)
			{
				updateContext.Destroy(firstVehicle);
				lane.Remove(firstVehicle);
				totalWidth -= firstVehicleWidth;
			}

			SpawnVehicles(updateContext, targetWidth, lane, laneZ, totalWidth, lastVehicle, lastVehicleBounds);
		}

		private void SpawnVehicles(UpdateContext updateContext, int targetWidth, List<FreewayVehicle> lane, int laneZ, int totalWidth, FreewayVehicle lastVehicle, Bounds lastVehicleBounds)
		{
			// Example: totalWidth 1750 with new vehicles 120 and 90 wide gives 1870, then 1960, so
			// two are added.
			while (totalWidth < targetWidth)
			{
				FreewayVehicle newVehicle = FreewayVehicle.Create(
					updateContext,
					new Position(lastVehicle.position.X + lastVehicleBounds.endX, 0, laneZ),
					false,
					lastType: lastVehicle.type);

				var newVehicleBounds = newVehicle.currentAnimation.animation.cachedBounds;

				// adjust so we overlap
				var newTest = newVehicle.GetAlphaMask();
				var lastTest = lastVehicle.GetAlphaMask();

				// NOTE: don't worry about slopes I guess...

				while (newTest.CollidesWith(lastTest))
				{
					// Nudged right one unit at a time until its alpha mask no longer overlaps the
					// previous vehicle's.
					newVehicle.position.X++;
					newTest = newVehicle.GetAlphaMask();
				}

				lastVehicle = newVehicle;

				totalWidth += newVehicleBounds.Width;
				updateContext.GameState.actors.Add(newVehicle);
				lane.Add(newVehicle);
			}
		}

		AmbientSound IAmbientSoundSource.AmbientSound { get { return engineAmbientSound; } }
		Position IAmbientSoundSource.Position { get { return Position.Zero; } }
		bool IAmbientSoundSource.FacingLeft { get { return false; } }
		Pixel3D.Animations.AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }
	}
}
