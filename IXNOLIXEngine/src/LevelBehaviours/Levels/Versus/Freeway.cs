/*
 * Runs a versus stage set on a moving freeway with three vehicle lanes and a scrolling backdrop.
 * BeginLevel fills two lanes with generated vehicles and a third with six blue cars. Every
 * BeforeUpdate then scrolls the backdrop offset, carries grounded characters and weapons along the
 * road, and cycles the blue cars. It also moves the two generated lanes left, removing a vehicle
 * that has passed the left edge and topping each lane back up to TargetWidth. Players or CPU
 * fighters carried past the edges are damaged and placed on top of a lane vehicle. Other actors
 * that go past the edges are destroyed. An engine loop is exposed as the level's ambient sound.
 */
using System.Collections.Generic;
using Pixel3D;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
    class Freeway : VersusLevel, IAmbientSoundSource
	{
		/// <summary>
		/// The combined width of vehicle animation bounds that each generated lane is refilled to.
		/// </summary>
		const int TargetWidth = 1600;
		const int Lane1Z = 2;
		const int Lane2Z = 50;
		const int Lane3Z = 120;

		/// <summary>
		/// X offset applied to shim index 1, advanced and wrapped in BeforeUpdate to scroll the
		/// city backdrop.
		/// </summary>
		Position cityScapeDelta;

        /// <summary>
        /// The generated vehicles of the first two lanes, in the order they were added; they are
        /// kept in step with the game's actor list.
        /// </summary>
        readonly List<FreewayVehicle> lane1 = new List<FreewayVehicle>();
        readonly List<FreewayVehicle> lane2 = new List<FreewayVehicle>();

        AmbientSound engineAmbientSound;

        public override bool IsOutdoors
        {
            get { return true; }
        }

		public override bool HasReliableGround
		{
			get { return false; }
		}

		public override bool TryGetShimPosition(int i, Shim shim, out Pixel3D.Position position)
		{
			// Only shim index 1 is shifted, and only along X; every other shim keeps the base
			// position.
			if (i == 1)
			{
				position = new Pixel3D.Position(
					x: shim.Position.X + cityScapeDelta.X,
					y: shim.Position.Y,
					z: shim.Position.Z);
				return true;
			}

			return base.TryGetShimPosition(i, shim, out position);
		}

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // The sound is built on the first BeginLevel only and reused if the level begins
            // again.
            if (engineAmbientSound == null)
            {
                var cue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                var sound = updateContext.Definitions.GetSound(cue);
                engineAmbientSound = new AmbientSound(sound, -1, cue.volume, cue.pitch, cue.pan);
            }
            
            // Both players start facing right; a missing player is skipped.
            var players = updateContext.GameState.GetAllPlayers(false);
            if (players.p1 != null)
                players.p1.facingLeft = false;
            if (players.p2 != null)
                players.p2.facingLeft = false;

            // Each lane gets its own vehicle type and its own start value, then every generated
            // vehicle is added to the world.
            FreewayVehicleGenerator.FillLane(updateContext, TargetWidth, 241, Lane1Z, FreewayVehicleType.FoodTruck, lane1, true);

            foreach (var vehicle in lane1)
            {
                updateContext.GameState.actors.Add(vehicle);
			}
			
			FreewayVehicleGenerator.FillLane(updateContext, TargetWidth, -235, Lane2Z, FreewayVehicleType.MilitaryTruck, lane2, true);

            foreach (var vehicle in lane2)
            {
                updateContext.GameState.actors.Add(vehicle);
            }
			
			// Six blue cars are placed 175 apart, from -350 to 525, in the third lane.
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(-350, 0, Lane3Z)));
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(-175, 0, Lane3Z)));
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(0, 0, Lane3Z)));
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(175, 0, Lane3Z)));
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(350, 0, Lane3Z)));
			updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(525, 0, Lane3Z)));

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            // The backdrop moves 3 on frames where DutyCycle(8) is true. Once past 327 it jumps
            // back by 710, so 330 becomes -380 and the scroll loops.
            if (updateContext.DutyCycle(8))
            {
                cityScapeDelta.X += 3;
            }

            if (cityScapeDelta.X > 327)
            {
                cityScapeDelta.X -= 710;
            }

            // The road first carries loose actors, then the blue cars and lanes move, and the base
            // update runs last.
            RoadkillTick(updateContext, 7);
			BlueCarsTick(updateContext);
			FreewayVehicleTick(updateContext);

			base.BeforeUpdate(updateContext);
        }

		void FreewayVehicleTick(UpdateContext updateContext)
		{
            LaneMotionTick(updateContext, lane1, Lane1Z);
            LaneMotionTick(updateContext, lane2, Lane2Z);
        }

        /// <summary>
        /// Moves every vehicle in the lane 1 to the left and sums their widths. It keeps two
        /// references: lastVehicle is the first entry in the list, and firstVehicle is the one
        /// furthest right. The lane must not be empty, because both are dereferenced after the
        /// loop.
        /// </summary>
        void LaneMotionTick(UpdateContext updateContext, List<FreewayVehicle> lane, int laneZ)
        {
            FreewayVehicle lastVehicle = null;
            FreewayVehicle firstVehicle = null;
            var totalWidth = 0;
            foreach (var vehicle in lane)
            {
                totalWidth += vehicle.currentAnimation.animation.cachedBounds.Width;

                if (lastVehicle == null)
                    lastVehicle = vehicle;
                if (firstVehicle == null || vehicle.position.X > firstVehicle.position.X)
                    firstVehicle = vehicle;

                vehicle.position.X -= 1;
            }
            var firstVehicleWidth = lastVehicle.currentAnimation.animation.cachedBounds.Width;
            var lastVehicleBounds = firstVehicle.currentAnimation.animation.cachedBounds;
            var lastVehicleWidth = lastVehicleBounds.Width;
            // Removal happens once the list's first vehicle is past -450 minus half its width. For
            // a vehicle 100 wide, that is X below -500. It is destroyed and dropped from the list.
            if (lastVehicle.position.X < (-450 - firstVehicleWidth / 2))
            {
                updateContext.Destroy(lastVehicle);
                lane.Remove(lastVehicle);
                totalWidth -= lastVehicleWidth;
            }

            // New vehicles are appended after the furthest-right vehicle and its bounds.
            SpawnVehicles(updateContext, TargetWidth, lane, laneZ, totalWidth, firstVehicle, lastVehicleBounds);
        }

        /// <summary>
        /// Repeats until the lane's summed width reaches targetWidth. Each new vehicle starts at
        /// the previous vehicle's X plus its bounds endX, and the previous vehicle's type is passed
        /// in. The new vehicle then becomes the reference for the next one.
        /// </summary>
        void SpawnVehicles(UpdateContext updateContext, int targetWidth, List<FreewayVehicle> lane, int laneZ, int totalWidth, FreewayVehicle lastVehicle, Bounds lastVehicleBounds)
        {
            while (totalWidth < targetWidth)
            {
                var newVehicle = FreewayVehicle.Create(
                    updateContext,
								new Position(lastVehicle.position.X + lastVehicleBounds.endX, 0, laneZ),
									versusMode: true,
									lastType: lastVehicle.type

				);
				var newVehicleBounds = newVehicle.currentAnimation.animation.cachedBounds;
                var mask1 = newVehicle.GetAlphaMask();
                var mask0 = lastVehicle.GetAlphaMask();
                // Nudges the new vehicle right one pixel at a time until its alpha mask no longer
                // overlaps the previous vehicle's.
                while (mask1.CollidesWith(mask0))
                {
                    newVehicle.position.X += 1;
                    mask1 = newVehicle.GetAlphaMask();
                
                    mask0 = lastVehicle.GetAlphaMask();
                }

                // A bronco is pushed 3 further along Z than the lane's own Z.
                if (newVehicle.animationSet == updateContext.Definitions.bronco)
                {
                    newVehicle.position.Z += 3;
                }
				
				lastVehicle = newVehicle;
                
                // The width comes from the animation bounds, not from the gap created by nudging,
                // so the loop ends on summed widths alone.
                totalWidth += newVehicleBounds.Width;
                
                updateContext.GameState.actors.Add(newVehicle);
                lane.Add(newVehicle);
            }
		}

		/// <summary>
		/// Moves blue cars 1 to the left, testing DutyCycle(2) separately for each car. It tracks
		/// the first blue car found in actor order and the one furthest right.
		/// </summary>
		static void BlueCarsTick(UpdateContext updateContext)
		{
			BlueCar first = null;
			BlueCar last = null;
			
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is BlueCar)
				{
					if (updateContext.DutyCycle(2))
					{
						actor.position.X -= 1;
					}
					
					if (first == null)
						first = (BlueCar)actor;
						
					if (last == null || (actor.position.X > last.position.X))
						last = (BlueCar)actor;
				}
			}
			
			// Once the furthest-right car drops below X 280, a new car is added 8 past its right
			// edge. For example, a car at 279 that is 100 wide gives a new car at 387. The first
			// car found is then destroyed, so the count stays the same.
			if (last != null && (last.position.X < 280))
			{
				var newBlueCarPositionX = last.position.X + last.currentAnimation.animation.cachedBounds.Width + 8;
				updateContext.GameState.actors.Add(BlueCar.Create(updateContext, new Position(newBlueCarPositionX, 0, Lane3Z)));

				updateContext.Destroy(first);
			}
		}

		/// <summary>
		/// Applies to every actor except lane vehicles and blue cars. Characters below height 3 are
		/// put in RoadkillState, held by physics and pushed roadSpeed to the right each tick.
		/// </summary>
		void RoadkillTick(UpdateContext updateContext, int roadSpeed)
		{
            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor is FreewayVehicle)
                    continue;
                    
                if (actor is BlueCar)
                    continue;

                var character = actor as Actors.Character;
                if (character != null && character.position.Y < 3)
                {
                    if (!(character.CurrentState is Actors.Character.RoadkillState))
                    {
						character.SetState<Actors.Character.RoadkillState>(updateContext);
                    }

                    updateContext.physics.SetAsDoNotMove(character);

					character.position.X += roadSpeed;

					// Every fourth frame, a character at Z above Lane2Z, or between Lane1Z and
					// Lane2Z - 10, steps 1 toward smaller Z. Characters at Z 40 to 50, or at 2 and
					// below, stay where they are.
					if (updateContext.GameState.frameCounter % 4 == 0)
					{
						if (actor.position.Z > Lane2Z || (actor.position.Z < (Lane2Z - 10) && (actor.position.Z > Lane1Z)))
						{
							actor.position.Z -= 1;
						}
					}
				}
				
				var weapon = actor as Weapon;
				// Weapons lying at exactly height 0 are held by physics and carried along the road
				// the same way.
				if (weapon != null && weapon.position.Y == 0)
				{
					updateContext.physics.SetAsDoNotMove(weapon);
					weapon.position.X += roadSpeed;
				}

                // Outside X -400 to 400, a player or CPU-controlled character (cpuPlayerIndex
                // above -1) is respawned. Any other actor is destroyed.
                if (actor.position.X < -400 || actor.position.X > 400)                
                {
                    if (character != null)
                    {
						if (character.IsPlayer || character.cpuPlayerIndex > -1)
						{
							RespawnCharacter(updateContext, character);
							continue;
						}
					}
					
                    updateContext.Destroy(actor);
                }
            }
		}

        /// <summary>
        /// A character with no health is destroyed instead of respawned. Otherwise it takes pit
        /// damage and is placed on a vehicle in the lane nearest its Z: lane1 below Lane2Z, else
        /// lane2.
        /// </summary>
        void RespawnCharacter(UpdateContext updateContext, Actors.Character character)
        {
            if (character.HasNoHealth)
            {
                updateContext.Destroy(character);
                return;
            }

            updateContext.GameState.currentLevelBehaviour.TakePitDamage(updateContext, character);

            // Vehicles whose landing point would put the character's physics end past the walkable
            // area's end are skipped.
            var backLimit = updateContext.GameState.currentLevel.Walkable.EndX - character.animationSet.physicsEndX;
			var lane = character.position.Z < Lane2Z ? lane1 : lane2;

			Position position = new Position(0, 100, 26);
			// Scans from the most recently added vehicle backwards. It takes the first one whose
			// landing point, on top of the vehicle at its physics centre in X and Z, is below
			// backLimit. If no vehicle qualifies, the character is placed at (0, 100, 26).
			for (int i = lane.Count - 1; i >= 0; i--)
			{
				var actor = lane[i];
				var animationSet = actor.animationSet;
				var halfWidth = (animationSet.physicsEndX + animationSet.physicsStartX) / 2;
				var candidate = actor.position + new Position(halfWidth, animationSet.physicsHeight, (animationSet.physicsEndZ + animationSet.physicsStartZ) / 2);
				
				if (candidate.X < backLimit)
				{
					position = candidate;
					break;
				}
			}

            character.position =  position;

            // After the move, the character is told its position was set externally, made
            // invincible after respawn, and given a general or jump state.
            character.PositionWasSetExternally(updateContext, true);
            character.BecomeInvincibleAfterRespawn(updateContext, true);
            character.ReplaceWithGeneralStateOrJump(updateContext);
        }

        /// <summary>
        /// The engine loop plays as if from the world origin, facing right, with no animation set.
        /// </summary>
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return engineAmbientSound; }
        }
        
        Pixel3D.Position IAmbientSoundSource.Position
        {
            get { return Pixel3D.Position.Zero; }
        }
        
        bool IAmbientSoundSource.FacingLeft
        {
            get { return false; }
        }

        Pixel3D.Animations.AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }
    }
}
