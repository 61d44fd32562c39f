/*
 * Builds a row of freeway vehicles along X at one Z. The first vehicle is placed at the given
 * start. Each new vehicle is created past the previous vehicle's bounds end, then slid right until
 * their alpha masks stop colliding, and vehicles are added until the summed bounds widths reach
 * the target. BuildLane wraps FillLane, which seeds the lane and hands off to GroomLane; GroomLane
 * can also extend an existing lane from its last vehicle and the width counted so far.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Navigation;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	public class FreewayVehicleGenerator
	{
		public static List<FreewayVehicle> BuildLane(UpdateContext updateContext, int targetWidth, int startX, int startZ, FreewayVehicleType startVehicle, bool versusMode)
		{
			List<FreewayVehicle> lane = new List<FreewayVehicle>();
			FillLane(updateContext, targetWidth, startX, startZ, startVehicle, lane, versusMode);
			return lane;
		}

		public static void FillLane(UpdateContext updateContext, int targetWidth, int startX, int startZ, FreewayVehicleType startVehicleType, List<FreewayVehicle> lane, bool versusMode)
		{
			FreewayVehicle lastVehicle = FreewayVehicle.Create(updateContext, new Position(startX, 0, startZ), versusMode, startVehicleType);
			FreewayVehicle firstVehicle = lastVehicle;
			FreewayVehicleType lastVehicleType = lastVehicle.type;
			lane.Add(lastVehicle);

			Bounds bounds = firstVehicle.currentAnimation.animation.cachedBounds;
			// If targetWidth is not above this first width, GroomLane adds nothing and the lane
			// holds one vehicle.
			int totalWidth = bounds.Width;
			GroomLane(updateContext, targetWidth, startZ, lane, totalWidth, firstVehicle, bounds, lastVehicleType, versusMode);
		}

		public static void GroomLane(UpdateContext updateContext, int targetWidth, int startZ, List<FreewayVehicle> lane, int totalWidth, FreewayVehicle lastVehicle, Bounds lastVehicleBounds, FreewayVehicleType lastVehicleType, bool versusMode)
		{
			// Extend the lane until it is target width or greater
			while (totalWidth < targetWidth)
			{
				// Position the new vehicle so that it is adjacent to some already-generated vehicle
				// while respecting offsets on both
				FreewayVehicle newVehicle = FreewayVehicle.Create(updateContext, new Position(lastVehicle.position.X + lastVehicleBounds.endX, 0, startZ), versusMode, null, lastVehicleType);
				Bounds newVehicleBounds = newVehicle.currentAnimation.animation.cachedBounds;
				// "Slide" the new vehicle to avoid overlapping
				while ((newVehicle.GetAlphaMask()).CollidesWith(lastVehicle.GetAlphaMask()))
				{
					newVehicle.position.X += 1;
				}
				if (newVehicle.animationSet == updateContext.Definitions.bronco)
				{
					newVehicle.position.Z += 3;
				}

				lastVehicle = newVehicle;
				lastVehicleType = newVehicle.type;
				// Only the bounds width is counted, not the distance slid. With a 120-wide first
				// vehicle, 100-wide later ones and target 300, the total goes 220 then 320, so the
				// loop stops after three vehicles.
				totalWidth += newVehicleBounds.Width;

				lane.Add(newVehicle);
			}
		}
	}
}
