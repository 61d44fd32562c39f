/*
 * Each frame picks a world-zero point for the camera and writes it to camera.WorldTarget. Update
 * first refreshes per-player idle times, then chooses what to follow: a level behaviour's camera
 * target overrides everything, else the player given by the caller, else one player or a group
 * that fits on screen, preferring last frame's group. A followed actor gets an X deadzone and Y
 * smoothing, a change of what is followed starts a 30-frame tween, and the result is clamped to
 * the level and shaken. Positions and states are saved at the end, so idle checks always compare
 * against the previous Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

using Vec3 = Pixel3D.Position;

namespace IXNOLIX.Engine
{
	public class CameraDirector
	{
		/// <summary>
		/// Static, so it applies to every director; when false, ConstrainTargetToLevel returns the
		/// target unchanged.
		/// </summary>
		public static bool enableConstrainCamera = true;

		/// <summary>
		/// Length of a camera tween in frames; also the "recently active" limit used when deciding
		/// to drop a tracked group of idle players.
		/// </summary>
		const int tweenTimeOut = 30;
		/// <summary>
		/// Frames with no movement and no state change after which a player is left out of group
		/// framing, except as the first player of a set.
		/// </summary>
		const int doNotCareTimeout = 600;

		/// <summary>
		/// Indexed by player slot; idle times are updated at the start of Update and positions and
		/// states are saved at its end.
		/// </summary>
		private readonly TrackedPlayer[] trackedPlayers = new TrackedPlayer[IXNOLIXGameState.maxPlayers];
		/// <summary>
		/// Player slots sorted from least to most idle, rebuilt each frame; absent players have
		/// idle time int.MaxValue and so sort last.
		/// </summary>
		private readonly int[] playerIndiciesByIdleTime = new int[IXNOLIXGameState.maxPlayers];

		// Track across frames:
		private TrackType lastTrackType;
		private Type lastTrackCustomActorType; // set when type changes and lastTrackType==CustomActor; initialized to null though
		private Level lastLevel;
		/// <summary>
		/// Raw targets of the last three frames, stored before tweening, level clamping and shake
		/// are applied.
		/// </summary>
		private Point lastCameraTarget, secondLastCameraTarget, thirdLastCameraTarget;
		private bool tweenInProgress;
		private int tweenTime;
		private Vector2 tweenStart, tweenVelocity;
		private int lastFocusPlayerIndex;
		// For Y...
		private bool lastPlayerGroundState;
		/// <summary>
		/// Y of the followed actor on the last frame it was on the ground or climbing; airborne
		/// height is measured from here.
		/// </summary>
		private int lastPlayerOnGroundPositionY;
		/// <summary>
		/// Smoothed Y outputs of the last two frames; their difference is the vertical speed
		/// carried into a landing tween.
		/// </summary>
		private int lastPlayerTargetY, secondLastPlayerTargetY;
		private int playerXDeadPosition; // used (in single player mode) to implement a hysteresis west-east deadzone
		/// <summary>
		/// Landing tween: start Y, per-frame velocity, length in frames, and a timer that can begin
		/// negative to hold the camera still first.
		/// </summary>
		private int playerYTweenStart, playerYTweenVelocity, playerYTweenFrameCount, playerYTweenTimer;

		// Used when framing several players together.
		private uint lastTrackAllPlayersBits; // always specified in terms of original player indicies; if none match, reset to 0
		/// <summary>
		/// Centre of the tracked group's bounds last frame, without allPlayersOffset.
		/// </summary>
		private Point lastAllPlayersTarget;
		/// <summary>
		/// Added to the group centre so the view does not jump when the set changes; it then drifts
		/// back to zero.
		/// </summary>
		private Point allPlayersOffset;

		/// <summary>
		/// Pixel nudges used by ConstrainTargetToLevel near a horizontal edge; with 70 entries
		/// ending in 18, safeOffset is 19.
		/// </summary>
		private static readonly int[] edgeSmoothingTable = new int[] {
			// Chosen according to a rather epic spreadsheet calculation.
			1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
			2, 2, 2, 2, 2, 2, 2,
			2, 3, 3, 3, 3, 3, 3,
			4, 4, 4, 4, 4,
			5, 5, 5, 5,
			6, 6, 6, 6,
			7, 7, 7, 7,
			8, 8, 8,
			9, 9, 9,
			10, 10, 10,
			11, 11, 11,
			12, 12, 13, 13,
			14, 14,
			15, 15,
			16, 16,
			17, 17,
			18, 18,
		};

		public Camera camera; // used for rendering, also used to offset target from middle

		/// <summary>
		/// Tweens from the previous frame's raw target; Update calls this before shifting the
		/// target history, so lastCameraTarget still holds that frame's value.
		/// </summary>
		private void StartTween()
		{
			this.tweenInProgress = true;
			this.tweenTime = 0;
			this.tweenStart = lastCameraTarget.AsVector2();
			this.tweenVelocity = (this.tweenStart - this.thirdLastCameraTarget.AsVector2()) / 2f;
		}

		private void ResetTween()
		{
			this.tweenInProgress = false;
		}

		private int GetPlayerTargetY(int yPosition)
		{
			int doubleDelta = yPosition - this.lastPlayerOnGroundPositionY;
			
			float unsmoothedResult = this.lastPlayerOnGroundPositionY + doubleDelta / 2f;

			if (this.playerYTweenTimer < this.playerYTweenFrameCount)
			{
				float proportion = (float)this.playerYTweenTimer / this.playerYTweenFrameCount;
				float target = this.playerYTweenStart + this.playerYTweenVelocity * this.playerYTweenTimer;
				unsmoothedResult = MathHelper.SmoothStep(unsmoothedResult, target, proportion);
			}

			return (int)Math.Round(unsmoothedResult);
		}

		/// <summary>
		/// A focusPlayerIndex of -1 lets the director choose whom to follow; otherwise it names a
		/// player slot.
		/// </summary>
		public void Update(IXNOLIXGameState gameState, int focusPlayerIndex)
		{
			if (focusPlayerIndex < -1 || focusPlayerIndex >= IXNOLIXGameState.maxPlayers)
				throw new ArgumentOutOfRangeException("focusPlayerIndex");

			EnumerablePlayers players = gameState.GetAllPlayers(false);
			uint allPlayersBits = players.Bits;
			int allPlayersCount = players.Count;

			// Update idle times for all players

			GatherAllPlayersIdleTimes(trackedPlayers, playerIndiciesByIdleTime, players);

			// Decide where to focus

			Point target = this.lastCameraTarget;

			// TrackType.Initialize makes this frame jump straight to its target with no tween and
			// fills the whole target history with it.
			if (gameState.currentLevel != this.lastLevel)
			{
				// Completely reset tracking state, and reset any tweening:
				this.lastTrackType = TrackType.Initialize;
				this.lastTrackAllPlayersBits = 0;
				this.lastFocusPlayerIndex = 0;
				target = Point.Zero;
			}
			
			// If no players remain, the index is kept, and the caller-focus branch below finds a
			// null player and tracks nothing.
			if (focusPlayerIndex != -1 && players[focusPlayerIndex] == null && players.Count > 0)
			{
				// The player to follow has been removed from the game
				focusPlayerIndex = -1;
			}

			Ambulator followPlayerWithGroundInfo = null; // if set, use its Y position so we can have hysteresis vertical behaviour
			TrackType trackType = TrackType.None;

			// Set when what is followed changes; it resets the deadzone and Y smoothing and,
			// except on a level's first frame, starts a tween rather than jumping.
			bool forceInstantSnap = false;

			if (gameState.currentLevelBehaviour != null && gameState.currentLevelBehaviour.cameraTarget != null)
			{
				trackType = TrackType.CustomActor; // *overrides* all else
				Actor cameraTarget = gameState.currentLevelBehaviour.cameraTarget;
				Type cameraTargetType = cameraTarget.GetType();
				if (cameraTargetType != this.lastTrackCustomActorType) forceInstantSnap = true;
				this.lastTrackCustomActorType = cameraTargetType;

				// Only an Ambulator gets the deadzone and ground-based Y smoothing below; a target
				// that is neither an Ambulator nor IAmInterestingToTheCamera leaves the target at
				// last frame's value.
				followPlayerWithGroundInfo = cameraTarget as Ambulator;
				if (followPlayerWithGroundInfo != null || cameraTarget is IAmInterestingToTheCamera)
				{
					target = cameraTarget.position.ToWorldZero;
				}
			}
			else if (focusPlayerIndex == -1)
			{
				// Figure out who we want to focus the camera on...

				if (allPlayersCount == 1) focusPlayerIndex = players.GetFirstPlayerIndex();
				else if (allPlayersCount != 0)
				{
					// Figure out who is currently eligible for framing...

					if (this.lastTrackAllPlayersBits != 0)
					{
						// Find players who have been idle long enough not to matter.
						uint indulgedPlayerBits = 0U;
						// Bit i is set for each slot idle at least doNotCareTimeout frames; absent
						// slots count as idle since their time is int.MaxValue.
						for (int playerIndex = 0; playerIndex < IXNOLIXGameState.maxPlayers; playerIndex++)
						{
							if (trackedPlayers[playerIndex].idleTime >= doNotCareTimeout)
								indulgedPlayerBits |= 1U << playerIndex;
						}

						// Index 0 of the sorted list is the player with the smallest idle time.
						int highestIdlePlayerIndex = playerIndiciesByIdleTime[0];

						// The set is dropped when every tracked player is past doNotCareTimeout
						// while the least idle player, who is present, changed within tweenTimeOut
						// frames.
						if ((indulgedPlayerBits & lastTrackAllPlayersBits) == this.lastTrackAllPlayersBits
							&& trackedPlayers[highestIdlePlayerIndex].idleTime < tweenTimeOut
							&& players[highestIdlePlayerIndex] != null)
						{
							// Everyone tracked is idle while someone else is active: drop the tracked set.
							this.lastTrackAllPlayersBits = 0;
						}
					}
							
					// Note that these values do not necessarily match what is visible on the display, because the board can be scaled larger.
					Rectangle screen = camera.WorldZeroBounds;

					// Example: with 480x270 bounds a group fits if its box is under 460x250, and
					// the pickup frame below is 455x245.
					int screenWidth = screen.Width;
					int screenHeight = screen.Height;
					int screenBorderReduction = 20;
					int maxWidth = screenWidth - screenBorderReduction;
					int maxHeight = screenHeight - screenBorderReduction;
					int borderReduction = 25;
					int width = screenWidth - borderReduction;
					int height = screenHeight - borderReduction;

					// See if those players are all on screen together (optimisation: if just one such player, we'll get the actor)...

					uint newPlayersBits = 0;
					if (this.lastTrackAllPlayersBits != 0)
					{
						// Favour pre-existing players!
						// (This fixes problems caused by players joining offscreen.)
						newPlayersBits = HelperGetBoundsForSomePlayersOnScreen(ref players, this.lastTrackAllPlayersBits,
							trackedPlayers, playerIndiciesByIdleTime, out _, maxWidth, maxHeight, out Bounds playersBounds);

						// Holds only previously tracked players that still exist and fit together;
						// zero if none do.
						if (newPlayersBits != 0)
						{
							// Pick up other active players who are already inside the current frame
							Point center = playersBounds.Center;
							// Centred on the group centre plus offset, the same point the target
							// is built from.
							Rectangle frame = new Rectangle(center.X - width / 2 + allPlayersOffset.X, center.Y - height / 2 + allPlayersOffset.Y, width, height);
							for (int i = 0; i < IXNOLIXGameState.maxPlayers; i++)
							{
								// Walks in idle order, adding a player only if untracked, present,
								// idle under doNotCareTimeout and inside the frame; the bounds
								// grow to include each one.
								int playerIndex = playerIndiciesByIdleTime[i];
								bool notYetTracked = (this.lastTrackAllPlayersBits & (1U << playerIndex)) == 0;
								if (notYetTracked && players[playerIndex] != null && trackedPlayers[playerIndex].idleTime < doNotCareTimeout)
								{
									Point playerPosition = players[playerIndex].position.ToWorldZero;
									if (frame.Contains(playerPosition))
									{
										newPlayersBits |= 1U << playerIndex;
										playersBounds = playersBounds.ExpandToContain(playerPosition);
									}
								}
							}
							// Adding (previous centre - new centre) keeps centre + offset equal to
							// the previous centre + old offset. Example: old centre X 100, new
							// 130, offset 0 → offset -30, target X stays 100.
							center = playersBounds.Center;

							// When the set changes, keep the view where it was and drift back to the centre
							if (newPlayersBits != this.lastTrackAllPlayersBits)
								allPlayersOffset = allPlayersOffset.Add(lastAllPlayersTarget.Subtract(center));

							if (allPlayersOffset != Point.Zero)
							{
								// Drift no faster than the tracked players move
								int stepX = 0, stepY = 0;
								// Step per axis is the largest movement of any tracked player
								// since last frame, capped at 2, so the offset drifts only while
								// players move. Example: offset X -7, a player moved 5 px → step
								// 2, offset -5.
								for (int playerIndex = 0; playerIndex < IXNOLIXGameState.maxPlayers; playerIndex++)
								{
									if ((newPlayersBits & (1U << playerIndex)) != 0)
									{
										Point currentPosition = players[playerIndex].position.ToWorldZero;
										Point previousPosition = trackedPlayers[playerIndex].lastPosition.ToWorldZero;
										stepX = Math.Max(stepX, Math.Min(2, Math.Abs(currentPosition.X - previousPosition.X)));
										stepY = Math.Max(stepY, Math.Min(2, Math.Abs(currentPosition.Y - previousPosition.Y)));
									}
								}

								// Moves each component toward zero without overshooting.
								if (allPlayersOffset.X < 0)
									allPlayersOffset.X += Math.Min(stepX, -allPlayersOffset.X);
								else if (allPlayersOffset.X > 0)
									allPlayersOffset.X -= Math.Min(stepX, allPlayersOffset.X);

								if (allPlayersOffset.Y < 0)
									allPlayersOffset.Y += Math.Min(stepY, -allPlayersOffset.Y);
								else if (allPlayersOffset.Y > 0)
									allPlayersOffset.Y -= Math.Min(stepY, allPlayersOffset.Y);
							}

							lastAllPlayersTarget = center;
							target = center.Add(allPlayersOffset);
							this.lastTrackAllPlayersBits = newPlayersBits;
							trackType = TrackType.MultiPlayer;
						}
					}

					// Tests every present player, least idle first, greedily adding those that
					// still fit.
					if (newPlayersBits == 0)
					{
						// Fall back to any set of players that fits on screen together
						newPlayersBits = HelperGetBoundsForSomePlayersOnScreen(ref players, uint.MaxValue,
							trackedPlayers, playerIndiciesByIdleTime, out int onlyPlayerIndex, maxWidth, maxHeight, out Bounds bounds2);

						// Exactly one fitted, so it is followed as a single player below.
						if (onlyPlayerIndex != -1)
						{
							focusPlayerIndex = onlyPlayerIndex;
						}
						else if (newPlayersBits != 0)
						{
							// If we seeked a larger set...
							allPlayersOffset = Point.Zero; // when the set changes, we want to centre that set immediately for neatness
							target = bounds2.Center;
							lastAllPlayersTarget = target;
							lastTrackAllPlayersBits = newPlayersBits;
							// A freshly chosen group counts as a snap, so the camera tweens to its
							// centre.
							forceInstantSnap = true;
							trackType = TrackType.MultiPlayer;
						}
					}
				}

				if (focusPlayerIndex != -1)
				{
					trackType = TrackType.SinglePlayer;
					followPlayerWithGroundInfo = players[focusPlayerIndex];
					// Switching to a different player counts as a snap.
					if (focusPlayerIndex != this.lastFocusPlayerIndex) forceInstantSnap = true;
					this.lastTrackAllPlayersBits = 1u << focusPlayerIndex;
				}
			}
			else
			{
				// Focussed on one player specified by the caller.
				followPlayerWithGroundInfo = players[focusPlayerIndex];
				// If the caller's player is absent, trackType stays None and the target stays at
				// last frame's value.
				if (followPlayerWithGroundInfo != null)
				{
					trackType = TrackType.SinglePlayer;
					if (focusPlayerIndex != this.lastFocusPlayerIndex) forceInstantSnap = true;
					this.lastTrackAllPlayersBits = 1u << focusPlayerIndex;
				}
				else
				{
					this.lastTrackAllPlayersBits = 0;
				}

			}

			// Any change of tracking mode between frames counts as a snap.
			if (this.lastTrackType != trackType)
				forceInstantSnap = true;

			if (followPlayerWithGroundInfo != null)
			{
				target = followPlayerWithGroundInfo.position.ToWorldZero;
				// An eighth of the content width, e.g. 320 → 40.
				int xDeadzone = camera.ContentSize.X / 8;
				if (this.lastTrackType == TrackType.MultiPlayer && target.X >= this.lastCameraTarget.X - xDeadzone && this.lastCameraTarget.X < this.lastCameraTarget.X + xDeadzone)
				{
					this.playerXDeadPosition = this.lastCameraTarget.X;
				}
				else if (forceInstantSnap)
				{
					this.playerXDeadPosition = target.X;
				}
				// Once the actor leaves the zone, the dead position trails it by exactly
				// xDeadzone. Example: dead position 500, deadzone 40, actor X 545 → 505; actor X
				// 520 leaves it at 500.
				if (target.X > playerXDeadPosition + xDeadzone)
					this.playerXDeadPosition = target.X - xDeadzone;
				else if (target.X < playerXDeadPosition - xDeadzone)
					this.playerXDeadPosition = target.X + xDeadzone;

				target.X = this.playerXDeadPosition;

				// Climbing counts as grounded, so Y is followed fully while climbing.
				bool groundState = followPlayerWithGroundInfo.OnGround || followPlayerWithGroundInfo.CurrentState is Ambulator.ClimbingState;

				if (forceInstantSnap)
				{
					this.lastPlayerGroundState = groundState;
					this.lastPlayerOnGroundPositionY = target.Y;
					secondLastPlayerTargetY = this.lastPlayerTargetY = target.Y;
					this.playerYTweenFrameCount = 0;
					this.playerYTweenTimer = 0;
				}
				else
				{
					// On landing at a new height, a tween continues last frame's vertical motion
					// and eases into the grounded Y.
					if (groundState && !this.lastPlayerGroundState && target.Y != this.lastPlayerOnGroundPositionY)
					{
						this.playerYTweenVelocity = this.lastPlayerTargetY - secondLastPlayerTargetY;
						this.playerYTweenStart = this.lastPlayerTargetY;
						this.playerYTweenTimer = 0;
						// Keeping the same speed lands exactly on the target, so no tween is
						// needed.
						if (this.lastPlayerTargetY + this.playerYTweenVelocity == target.Y)
						{
							this.playerYTweenFrameCount = 0;
						}
						else if (this.playerYTweenVelocity == 0)
						{
							this.playerYTweenFrameCount = 15;
						}
						else if (Math.Sign(target.Y - this.playerYTweenStart) != Math.Sign(this.playerYTweenVelocity))
						{
							// Last motion points away from the new height: the timer starts at -10
							// and SmoothStep clamps the negative weight to 0, so Y holds at the
							// start for 10 frames, then eases over 20.
							this.playerYTweenTimer = -10;
							this.playerYTweenVelocity = 0;
							this.playerYTweenFrameCount = 20;
						}
						else
						{
							// Frames needed at the current speed, 0 to 15. Example: start 100,
							// velocity 4, target 130 → floor(7.5) = 7 frames.
							this.playerYTweenFrameCount = IntegerExtensions.Clamp((int)Math.Floor((float)(target.Y - this.playerYTweenStart) / this.playerYTweenVelocity), 0, 15);
						}
					}
					this.lastPlayerGroundState = groundState;
					if (this.lastPlayerGroundState)
						this.lastPlayerOnGroundPositionY = target.Y;

					// While airborne the camera follows half the height change since the ground Y,
					// e.g. ground Y 100, actor Y 140 → 120; when grounded the ground Y was just
					// set to the actor's Y, so the result equals it.
					int doubleDelta = target.Y - this.lastPlayerOnGroundPositionY;
					float unsmoothedResult = this.lastPlayerOnGroundPositionY + doubleDelta / 2f;

					if (this.playerYTweenTimer < this.playerYTweenFrameCount)
					{
						// The timer rises before use, so the weight runs from 1/count up to 1,
						// blending from the extrapolated Y (start + velocity × timer) to the
						// normal result.
						this.playerYTweenTimer++;
						float proportion = (float)this.playerYTweenTimer / this.playerYTweenFrameCount;
						float target2 = this.playerYTweenStart + this.playerYTweenVelocity * this.playerYTweenTimer;
						unsmoothedResult = MathHelper.SmoothStep(target2, unsmoothedResult, proportion);
					}

					secondLastPlayerTargetY = this.lastPlayerTargetY;
					this.lastPlayerTargetY = target.Y = (int)Math.Round(unsmoothedResult);

				}
			}

			// Only the first frame after a level change jumps directly; other snaps become tweens,
			// and TrackType.None never starts one.
			if (this.lastTrackType == TrackType.Initialize)
			{
				ResetTween();
				forceInstantSnap = true;
			}
			else if (forceInstantSnap && trackType != TrackType.None)
			{
				StartTween();
			}

			if (this.lastTrackType == TrackType.Initialize)
			{
				this.thirdLastCameraTarget = this.secondLastCameraTarget = this.lastCameraTarget = target;
			}
			else
			{
				this.thirdLastCameraTarget = this.secondLastCameraTarget;
				this.secondLastCameraTarget = this.lastCameraTarget;
				// The stored target is the raw one, before tween, clamp and shake.
				this.lastCameraTarget = target;
			}

			if (this.tweenInProgress)
			{
				// Incremented before use, so the first tween frame already weighs 1/30, and once
				// tweenTime reaches 30 the raw target is used.
				this.tweenTime++;
				if (tweenTime >= tweenTimeOut)
				{
					this.tweenInProgress = false;
				}
			}

			if (tweenInProgress)
			{
				Vector2 tween1 = this.tweenStart;
				Vector2 tween2 = target.AsVector2();
				Vector2 result = Vector2.SmoothStep(tween1, tween2, tweenTime / (float)tweenTimeOut);
				target = new Point((int)Math.Round(result.X), (int)Math.Round(result.Y));
			}

			if (gameState.currentLevel != null)
			{
				// Passing true turns on the table-based X edge nudge.
				target = ConstrainTargetToLevel(this.camera, gameState.currentLevel, target, true);
			}

			// Deal with expiring rumbles, i.e. modulate the camera shake...

			float amount = Math.Min(gameState.rumbleCountdownTime / 60f, 1f);

			// A level behaviour implementing IRumbleLevel can raise the rumble above the
			// countdown.
			if (gameState.currentLevelBehaviour is IRumbleLevel rumblee)
			{
				amount = Math.Max(amount, rumblee.Rumble);
			}

			// UpdateCameraShake ignores amplitudes at or below 1, and amplitude is this squared
			// value times 5, so e.g. a countdown of 30 → 0.5 → 0.25 → 1.25 shakes, while 24 → 0.16
			// → 0.8 does not.
			amount *= amount;

			// Full thump while 10 or more frames remain, then it falls off with the square: 5
			// frames left → 0.25.
			float amount2 = Math.Min(gameState.thumpCountdownTime / 10f, 1f);

			amount2 *= amount2;

			target = target.Add(UpdateCameraShake(amount * 5, amount2));

			// Z is always 0.
			camera.WorldTarget = new Vec3(target, 0);

			this.lastTrackType = trackType;
			this.lastFocusPlayerIndex = focusPlayerIndex;
			this.lastLevel = gameState.currentLevel;

			// Gather state for all players

			GatherAllPlayersState(trackedPlayers, playerIndiciesByIdleTime, players);
		}

		/// <summary>
		/// Greedy: skips players that would push the box to maxWidth or maxHeight and keeps trying
		/// later ones. The first player added can have any idle time; later ones need less than
		/// doNotCareTimeout. singlePlayerIndex is set only when exactly one player is added.
		/// </summary>
		private static uint HelperGetBoundsForSomePlayersOnScreen(ref EnumerablePlayers players, uint playersMaskBits,
			TrackedPlayer[] trackedPlayers, int[] playerIndiciesByIdleTime,
			out int singlePlayerIndex, int maxWidth, int maxHeight, out Bounds bounds)
		{
			uint result = 0;
			bounds = Bounds.InfiniteInverse;

			// Players are tested in order of idle time, least idle first.
			singlePlayerIndex = -1;
			int playerCount = 0;
			for (int i = 0; i < IXNOLIXGameState.maxPlayers; i++)
			{
				int playerIndex = playerIndiciesByIdleTime[i];
				bool playerInMask = ((playersMaskBits & (1U << playerIndex)) != 0);

				if (playerInMask && players[playerIndex] != null)
				{
					if (playerCount == 0 || trackedPlayers[playerIndex].idleTime < doNotCareTimeout)
					{
						Bounds newBounds = bounds.ExpandToContain(players[playerIndex].position.ToWorldZero);
						if (newBounds.Width < maxWidth && newBounds.Height < maxHeight)
						{
							bounds = newBounds;
							result |= 1U << playerIndex;
							playerCount++;
							singlePlayerIndex = playerIndex;
						}
					}
				}
			}
			if (playerCount != 1) singlePlayerIndex = -1;
		
			return result;
		}

		/// <summary>
		/// Saves this frame's positions and states for the next idle check and group drift step;
		/// absent slots are cleared with lastExists false, so a returning player starts at idle 0.
		/// </summary>
		private static void GatherAllPlayersState(TrackedPlayer[] trackedPlayers, int[] playerIndiciesByIdleTime, EnumerablePlayers players)
		{
			for (int playerIndex = 0; playerIndex < IXNOLIXGameState.maxPlayers; playerIndex++)
			{
				if ((trackedPlayers[playerIndex].lastExists = (players[playerIndex] != null)) == true)
				{
					trackedPlayers[playerIndex].lastPosition = players[playerIndex].position;
					trackedPlayers[playerIndex].lastState = players[playerIndex].CurrentState;
				}
				else
				{
					trackedPlayers[playerIndex].lastPosition = Vec3.Zero;
					trackedPlayers[playerIndex].lastState = null;
				}
			}
		}

		/// <summary>
		/// Idle time grows by one each frame a present player was also present last frame with
		/// identical position and state; any change or a fresh arrival resets it to 0.
		/// </summary>
		private static void GatherAllPlayersIdleTimes(TrackedPlayer[] trackedPlayers, int[] playerIndiciesByIdleTime, EnumerablePlayers players)
		{
			// Update idle times for all players, and keep a list of players in order of their least-idle to most-idle...
			for (int playerIndex = 0; playerIndex < IXNOLIXGameState.maxPlayers; playerIndex++)
			{
				if (players[playerIndex] != null)
				{
					if (trackedPlayers[playerIndex].lastExists
						&& trackedPlayers[playerIndex].lastPosition == players[playerIndex].position
						&& trackedPlayers[playerIndex].lastState == players[playerIndex].CurrentState)
					{
						trackedPlayers[playerIndex].idleTime++;
					}
					else
					{
						trackedPlayers[playerIndex].idleTime = 0;
					}
				}
				else
				{
					trackedPlayers[playerIndex].idleTime = int.MaxValue;
				}

				// Insertion sort...
				int index;
				// Scans left past entries with strictly greater idle time, so ties keep the lower
				// slot first; Array.Copy shifts those entries right by one to make room.
				for (index = playerIndex; index > 0 && trackedPlayers[playerIndex].idleTime < trackedPlayers[playerIndiciesByIdleTime[index - 1]].idleTime; index--) ;
				Array.Copy(playerIndiciesByIdleTime, index, playerIndiciesByIdleTime, index + 1, playerIndex - index);
				playerIndiciesByIdleTime[index] = playerIndex;
			}
		}

		// Keeps the target inside the level's camera bounds, unless constraining is disabled
		private static Point ConstrainTargetToLevel(Camera camera, Level level, Point targetW0, bool smoothing)
		{
			if (!enableConstrainCamera)
				return targetW0;

			// With the 70-entry table, safeOffset is 19 and smoothingEnd is 19 - 70 = -51.
			Rectangle bounds = level.cameraBounds;
			int safeOffset = edgeSmoothingTable[edgeSmoothingTable.Length - 1] + 1, smoothingEnd = safeOffset - edgeSmoothingTable.Length;
			// Level narrower than the view: X is fixed at the level centre shifted by half the
			// content size minus ContentTargetInPixels.X.
			if (bounds.Width < camera.ContentSize.X)
			{
				targetW0.X = bounds.X + bounds.Width / 2 - camera.ContentTargetInPixels.X + camera.ContentSize.X / 2;
			}
			else
			{
				int target_MarginWest = camera.ContentTargetInPixels.X;
				int target_MarginEast = camera.ContentSize.X - target_MarginWest;
				if (smoothing)
				{
					// What if the camera is just a little off the edge here?
					// Favour smoothly nudging the camera back.
					int dWestEdge = (bounds.X + target_MarginWest), dEastEdge = (bounds.X + bounds.Width - target_MarginEast);
					// A negative west distance or a positive east distance means the target is
					// past that limit.
					int distranceToWest = (targetW0.X - dWestEdge), distanceToEast = targetW0.X - dEastEdge;

					// From 51 px inside to 18 px past the west limit, X moves east by the entry at
					// index 51 - d: d = 51 → 1, d = 0 → 10, d = -18 → 18, landing exactly on the
					// limit; further past, X moves onto the limit.
					if (distranceToWest > -safeOffset && distranceToWest <= -smoothingEnd)
						targetW0.X += edgeSmoothingTable[-distranceToWest - smoothingEnd];
					else if (distranceToWest <= -safeOffset)
						targetW0.X -= distranceToWest;

					// Mirror of the west case, indexing with d + 51 and moving west.
					if (distanceToEast < safeOffset && distanceToEast >= smoothingEnd)
						targetW0.X -= edgeSmoothingTable[distanceToEast - smoothingEnd];
					else if (distanceToEast >= safeOffset)
						targetW0.X -= distanceToEast;
				}
				// Hard clamp applied after the nudge.
				if (targetW0.X < bounds.X + target_MarginWest)
				{
					targetW0.X = bounds.X + target_MarginWest;
				}
				if (targetW0.X > bounds.X + bounds.Width - target_MarginEast)
				{
					targetW0.X = bounds.X + bounds.Width - target_MarginEast;
				}
			}
			// Y gets no smoothing, only centring or clamping.
			if (bounds.Height < camera.ContentSize.Y)
			{
				targetW0.Y = bounds.Y + bounds.Height / 2 - camera.ContentTargetInPixels.Y + camera.ContentSize.Y / 2;
			}
			else
			{
				int target_MarginNorth = camera.ContentTargetInPixels.Y;
				int target_MarginSouth = camera.ContentSize.Y - target_MarginNorth;
				if (targetW0.Y < bounds.Y + target_MarginSouth)
				{
					targetW0.Y = bounds.Y + target_MarginSouth;
				}
				if (targetW0.Y > bounds.Y + bounds.Height - target_MarginNorth)
				{
					targetW0.Y = bounds.Y + bounds.Height - target_MarginNorth;
				}
			}
			return targetW0;
		}

		/// <summary>
		/// Direction keys, Catmull-Rom interpolated across an 8-frame cycle.
		/// </summary>
		int shakeAngleTime;
		float shakeAngle0, shakeAngle1, shakeAngle2, shakeAngle3;

		int shakeAmountTime;
		float shakeAmount0, shakeAmount1, shakeAmount2, shakeAmount3;
		Random random = new Random();

		int shakePerpTime;

		/// <summary>
		/// Returns a pixel offset; when amplitude is at most 1 and thump is negligible it returns
		/// zero without advancing any timer.
		/// </summary>
		private Point UpdateCameraShake(float amplitude, float thumpAmount)
		{
			if (amplitude <= 1f && thumpAmount < 0.0001f) return Point.Zero;

			shakeAngleTime++;

			if (shakeAngleTime >= 8)
			{
				shakeAngleTime = 0;
				shakeAngle0 = shakeAngle1;
				shakeAngle1 = shakeAngle2;
				shakeAngle2 = shakeAngle3;
				// Random walk of up to ±π/4 every 8 frames.
				shakeAngle3 += (((float)random.NextDouble() * 2f) - 1f) * (MathHelper.Pi / 4f);

				// All four keys shift by the same 2π, so the interpolated angle keeps its cosine
				// and sine.
				if (shakeAngle3 > Math.PI)
				{
					shakeAngle0 -= ((float)Math.PI * 2);
					shakeAngle1 -= ((float)Math.PI * 2);
					shakeAngle2 -= ((float)Math.PI * 2);
					shakeAngle3 -= ((float)Math.PI * 2);
				}
				else
				{
					shakeAngle0 += ((float)Math.PI * 2);
					shakeAngle1 += ((float)Math.PI * 2);
					shakeAngle2 += ((float)Math.PI * 2);
					shakeAngle3 += ((float)Math.PI * 2);
				}
			}

			float progress = shakeAngleTime / 8f;
			float currentAngle = MathHelper.CatmullRom(shakeAngle0, shakeAngle1, shakeAngle2, shakeAngle3, progress);

			shakeAmountTime++;

			if (shakeAmountTime >= 5)
			{
				shakeAmountTime = 0;
				this.shakeAmount0 = shakeAmount1;
				this.shakeAmount1 = shakeAmount2;
				this.shakeAmount2 = shakeAmount3;
				this.shakeAmount3 = (float)random.NextDouble();
			}

			float progress2 = this.shakeAmountTime / 5f;

			// Magnitude along the direction follows a sine over a 5-frame cycle.
			float currentAmount = (float)Math.Sin(progress2 * ((float)Math.PI * 2));

			shakePerpTime++;

			if (shakePerpTime >= 2)
			{
				shakePerpTime = 0;
			}

			float progress3 = shakePerpTime / 2f;

			float currentPerpitude = (float)Math.Sin(progress3 * ((float)Math.PI * 2)) * 0.6f;

			float cosAngle = (float)Math.Cos(currentAngle);
			float sinAngle = (float)Math.Sin(currentAngle);

			// Rotates (currentAmount, currentPerpitude) by currentAngle and scales the result by
			// amplitude.
			float real = amplitude * (currentAmount * cosAngle + currentPerpitude * (-sinAngle));
			float imag = amplitude * (currentAmount * sinAngle + currentPerpitude * cosAngle);

			// At full thump the offset becomes (0, 10) whatever the rumble.
			real = MathHelper.Lerp(real, 0f, thumpAmount);
			imag = MathHelper.Lerp(imag, 10f, thumpAmount);

			// The casts truncate toward zero.
			return new Point(
				(int)(real),
				(int)(imag));
		}

		/// <summary>
		/// Stored in lastTrackType; a change between frames forces a snap.
		/// </summary>
		enum TrackType
		{
			Initialize, // the level just loaded; tracking state is reset
			None, // nothing to follow
			CustomActor, // *overrides* all else
			SinglePlayer, // following one player
			MultiPlayer, // framing multiple players
		}

		/// <summary>
		/// One per player slot, written by both gather methods.
		/// </summary>
		struct TrackedPlayer
		{
			public bool lastExists;
			public Vec3 lastPosition;
			public StateProvider.State lastState;
			public int idleTime;
		}
	}
}
