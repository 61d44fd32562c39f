/*
 * A strafing jet that plays an appear animation, shifts its Y by +92 and then moves sideways for
 * 240 frames while facing the nearest living player and driving the level's MuzzleFlash, before
 * shifting back, playing a disappear animation and destroying itself. Create is the spawn path: it
 * starts the Appear state, records the spawn X used for crumple-zone clamping and builds the
 * engine ambient sound. Separately, once crashingStartedAt holds a frame number, Update tints the
 * jet red in bursts that quicken over time, and Draw applies that tint.
 */
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;


namespace IXNOLIX.Engine.Actors.Vehicles
{
	public class Harrier : Actor, IAmbientSoundSource, Effects.ISurvivePits
	{
		/// <summary>
		/// -1 means not crashing; any other value is the frame at which crashing began, which
		/// nothing in this class sets and Update reads.
		/// </summary>
		public int crashingStartedAt = -1;
		/// <summary>
		/// The ambient sound is null until Create builds it, so a Harrier made only through a
		/// constructor reports no engine sound.
		/// </summary>
		AmbientSound IAmbientSoundSource.AmbientSound => this.engineAmbientSound;
		Position IAmbientSoundSource.Position => this.position;
		bool IAmbientSoundSource.FacingLeft => false;
		AnimationSet IAmbientSoundSource.AnimationSet => null;

		public const int SpawnZ = 150;
		public const int SafeDistanceFromCrumpleZoneX = 50;
		public const int MinSpawnY = -130;
		public const int MaxSpawnY = -85;
		public const int CrumpleZoneLeftEdge = -197;
		public const int CrumpleZoneRightEdge = 200 + 3;
		public const int DifferenceInFloorHeight = 200;

		private int spawnedAtX;
		/// <summary>
		/// Stays -1 until the first Idle update, which stores the frame counter here; the 240-frame
		/// strafe is timed from it.
		/// </summary>
		private int strafingStartedAt = -1;

		/// <summary>
		/// While non-zero, GetSelfColor returns red; Update counts it down by one each frame.
		/// </summary>
		protected byte redFlashFrames = 0;
		private AmbientSound engineAmbientSound = null;

		// ------------------------ State fields ------------------------
		class IdleState : StateProvider.State { }

		class AppearState : StateProvider.State { }

		class DisappearState : StateProvider.State { }

		public Harrier(AnimationSet animationSet) : base(animationSet) { }

		public Harrier(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {}

		public static Harrier Create(UpdateContext updateContext, Position position)
		{
			Harrier harrier = new Harrier(updateContext.Definitions.harrier)
			{
				position = position,
			};
			harrier.SetState<Harrier.AppearState>(updateContext);
			// spawnedAtX stays fixed while position.X changes, so the KrugerOfficeC clamp can tell
			// which side of the crumple zone the jet came from.
			harrier.spawnedAtX = position.X;

			// assign these here as calling it during an actor constructor means
			// it would play before the ambient sound handler has been able to
			// cancel all other ambient sounds, resulting in all existing
			// helicopter sounds stopping when a new one is spawned
			if (harrier.engineAmbientSound == null)
			{
                Cue engineCue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, harrier);
                var engineSound = updateContext.Definitions.GetSound(engineCue, 0);
                harrier.engineAmbientSound = new AmbientSound(engineSound, 300, engineCue.volume, engineCue.pitch, engineCue.pan);
			}

			return harrier;
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			// Outside HarrierLevel the jet registers no physics at all, neither its mover nor the
			// base registration.
			if (!(updateContext.GameState.currentLevelBehaviour is LevelBehaviours.Levels.HarrierLevel))
				return;
			
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
			base.RegisterPhysics(updateContext);
		}

		public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
		{
			// In Kruger office levels, if a MuzzleFlash exists, the draw order between it and the
			// jet is forced before the jet is queued.
			if (readOnlyGameState.currentLevelBehaviour is LevelBehaviours.Levels.KrugerOfficeLevel)
			{
				IXNOLIX.Engine.Actors.Effects.MuzzleFlash muzzleFlash =
					readOnlyGameState.currentLevelBehaviour.GetActor<Effects.MuzzleFlash>(readOnlyGameState, true);

				if (muzzleFlash != null)
				{
					sortedDrawList.ForceDrawOrderDeferred(this, 0, muzzleFlash, 0);
				}
			}

			sortedDrawList.Add(this, 0, GetRenderPosition(sp), false, this.animationSet, this.currentAnimation.animation);
		}

		public Color GetSelfColor()
		{
			// Red with zero alpha while flashing, otherwise white, which leaves the sprite
			// untinted.
			return redFlashFrames != 0 ? new Color(255, 0, 0, 0) : Color.White;
		}

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			if (redFlashFrames > 0)
			{
				--redFlashFrames;
			}

			int deltaFrames = updateContext.GameState.frameCounter - crashingStartedAt;

			// Timing by frames since the crash began: from 46 on, red in the second half of each
			// 8-frame cycle; from 31 to 45, the second half of each 16-frame cycle; from 23 to 30,
			// every frame; before that, none. Setting 2 after the countdown keeps red one frame
			// past each window: at delta 52 to 55 it is set, at 56 it falls to 1 (still red), at
			// 57 to 0.
			if (crashingStartedAt > -1)
			{
				if (deltaFrames > Fixed65536.FromDivision(90, 2))
				{
					if (deltaFrames % 8 >= 4)
						redFlashFrames = (1 + 1);		// two frames on
				}
				else if (deltaFrames > (Fixed65536.FromDivision(90, 3)))
				{
					if (deltaFrames % 16 >= 8)
						redFlashFrames = (1 + 1);     // two frames on
				}
				else if (deltaFrames > (Fixed65536.FromDivision(90, 4)))
				{
					if (deltaFrames % 32 >= 16)
						redFlashFrames = (1 + 1);     // two frames on
				}
			}
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			// Draws only the current frame, never flipped, tinted by GetSelfColor; base.Draw is
			// not called.
			Color selfColour = GetSelfColor();
			this.currentAnimation.CurrentFrame.Draw(drawContext, GetRenderPosition(sp), false, selfColour);
		}

		// ------------------------ Animation control & callbacks ------------------------
		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
			
			// Each entry into Idle spawns a new MuzzleFlash tied to this jet.
			MuzzleFlash muzzleFlash = MuzzleFlash.Create(updateContext, this);
			updateContext.Spawn(muzzleFlash);
		}

		void State_Idle_Update(UpdateContext updateContext)
		{
			// Facing changes only when a living player-team opponent exists; otherwise the last
			// facing is kept.
			Character closestOpponent = NavigationHelpers.GetClosestAliveOpponent(this, this.position, Team.Player, updateContext);

			if (closestOpponent != null)
			{
				facingLeft = closestOpponent.position.X < position.X;
			}

			// update actor position
			if (strafingStartedAt == -1)
			{
				strafingStartedAt = updateContext.GameState.frameCounter;

				IXNOLIX.Engine.Actors.Effects.MuzzleFlash muzzleFlash =
					updateContext.GameState.currentLevelBehaviour.GetActor<Effects.MuzzleFlash>(updateContext);
				
				muzzleFlash.StartFiring(updateContext);
			}

			// Moves by DirectionX every Idle frame; the clamps below run after this move.
			position.X += DirectionX;
			
			if (updateContext.GameState.currentLevelBehaviour is LevelBehaviours.Levels.KrugerOfficeC)
			{
				// A jet spawned left of the zone (X < -197) is held at X <= -217, and one spawned
				// right of it (X > 203) at X >= 223; spawned at -300 and moving right, it stops at
				// -217.
				if (spawnedAtX < CrumpleZoneLeftEdge)
				{
					if (position.X > (CrumpleZoneLeftEdge - 20))
					{
						position.X = CrumpleZoneLeftEdge - 20;
					}
				}

				if (spawnedAtX > CrumpleZoneRightEdge)
				{
					if (position.X < (CrumpleZoneRightEdge + 20))
					{
						position.X = CrumpleZoneRightEdge + 20;
					}
				}
			}
			
			// Keeps the jet within X -546 to 548 in Kruger office levels.
			if (updateContext.GameState.currentLevelBehaviour is LevelBehaviours.Levels.KrugerOfficeLevel)
			{
				var offSetRight = 548;
				var offSetLeft = -546;

				if (position.X > offSetRight)
				{
					position.X = offSetRight;
				}

				if (position.X < offSetLeft)
				{
					position.X = offSetLeft;
				}
			}

			// end condition
			if (updateContext.TimeElapsed(strafingStartedAt, 240))
			{
				SetState<DisappearState>(updateContext);
			}
		}

		void State_Appear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Appear), updateContext);
		}

		void State_Appear_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				SetState<IdleState>(updateContext);
				// This +92 Y shift made on leaving Appear is undone when Disappear begins.
				position.Y += 92;
			}
		}

		void State_Disappear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Disappear), updateContext);

			position.Y -= 92;

			IXNOLIX.Engine.Actors.Effects.MuzzleFlash muzzleFlash =
				updateContext.GameState.currentLevelBehaviour.GetActor<Effects.MuzzleFlash>(updateContext);

			// The flash is stopped before it is destroyed; if the level has none, this step is
			// skipped.
			if (muzzleFlash != null)
			{
				muzzleFlash.StopFiring(updateContext);
				updateContext.Destroy(muzzleFlash);
			}
		}

		void State_Disappear_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				// Removed only after the disappear animation finishes.
				updateContext.Destroy(this);
			}
		}
	}
}
