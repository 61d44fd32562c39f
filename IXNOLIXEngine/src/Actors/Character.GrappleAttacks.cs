/*
 * Runs the victim's side of each grapple move as per-frame state handlers on Character, each named
 * for its move and phase. Most moves follow the same path: a Victim state calls
 * State_Grappled_Update while the grabber holds it, then a Fall state plays a ragdoll animation
 * until OnGround, then a Land state calls EndRagDoll and waits for the animation before ending in
 * FaceUpState or FaceDownState. The handlers share the grabbedBy link, currentAnimation.Done,
 * facingLeft, downedStartedAt and the ragdoll flag, and they move between phases only through
 * SetState. A forced-running state also lives here; after 70 frames it knocks the character down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Physics;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// physics-enabled figure with AI or player controller
	/// </summary>
	public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
	{
		#region AttackerVictimPairs
		#region HammerThrow
		/// <summary>
		/// Ends the hammer-throw hold when the animation finishes. While still held, the victim is
		/// turned to face away from the grabber and blown back. Otherwise it drops straight into
		/// FaceUpState.
		/// </summary>
		private void State_HammerThrowVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				// Cleared to -1 before either exit branch, so the following state sees -1 however
				// the hold ended.
				downedStartedAt = -1;

				if (grabbedBy != null) 
				{
					// Facing is set from the grabber's facing, not flipped from the victim's own.
					// If the grabber faces left, the victim ends up facing right.
					this.facingLeft = !grabbedBy.facingLeft;
					SetState<BlownBackState> (updateContext);
					// The victim enters BlownBackState first and the hold is released after it.
					// The return then skips State_Grappled_Update, since the victim is no longer
					// held.
					grabbedBy.ReleaseHoldOn (updateContext, this);
					return;
				} 
				else 
				{
					// With no grabber left at the end of the animation, there is nothing to
					// release, so the victim goes straight to lying face up.
					SetState<FaceUpState> (updateContext);
				}
			}
			// This runs on every frame except the one where the held branch returns, including the
			// frame the victim enters FaceUpState.
			State_Grappled_Update(updateContext);
		}
		#endregion

		/// <summary>
		/// Never calls State_Grappled_Update. The victim only waits out its animation and then
		/// back-flips, whether or not it is still held.
		/// </summary>
		private void State_GrapplePopKickVictim_Update(UpdateContext updateContext) 
		{
			if (currentAnimation.Done) 
			{
				SetState<BackFlipState> (updateContext);
			}
		}

		#region GrappleHammerKnifeSlam
		/// <summary>
		/// Slam victim. Once released, it falls under its own movement. At the end of the animation
		/// it lies face down, but only if it has landed or is still held.
		/// </summary>
		private void State_HammerKnifeSlamVictim_Update(UpdateContext updateContext)
		{
			// A released victim must fall by itself here, otherwise it could hang in mid-air after
			// the grabber lets go.
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}

			if (currentAnimation.Done) 
			{
				// A victim that was released in the air keeps falling past the end of the
				// animation and switches only on the first frame it is OnGround.
				if (OnGround || grabbedBy != null) 
				{
					SetState<FaceDownState> (updateContext);
					
					// Break from wall, if needed.
					var moveData = new CharacterPhysicsInfo(animationSet, this);
					// Shifts the victim 2 units along negative X with moveThroughSolids set,
					// matching the break-from-wall comment above. It runs only on the frame the
					// face-down switch happens.
					CharacterPhysics.TryMoveHorizontalDidHitWall(ref moveData, updateContext.physics, -2, 0, moveThroughSolids: true, position: ref position);
				}
			}
		}
		#endregion
		#region PistonPress
		/// <summary>
		/// Same fall-then-settle pattern as the knife slam, but it ends face up and makes no wall
		/// correction.
		/// </summary>
		private void State_PistonPressVictim_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround(updateContext);
			}
			
			if (currentAnimation.Done) 
			{
				if (OnGround || grabbedBy != null) 
				{
					SetState<FaceUpState> (updateContext);
				}
			}
		}

#endregion
		#region GrappleMindMeeting
		/// <summary>
		/// Sets the mind-meeting animation by tag directly instead of calling
		/// State_Grappled_BeginState, unlike the toss moves below.
		/// </summary>
		protected void State_MindMeetingVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			//Begin new animation
			SetAnimation(new TagSet(Symbols.MindMeetingVictim), updateContext);
		}
		
		/// <summary>
		/// State_Grappled_Update runs before the Done check, so it also runs on the frame the
		/// victim switches to FaceUpState.
		/// </summary>
		protected void State_MindMeetingVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				SetState<FaceUpState> (updateContext);
			}
		}
#endregion
		#region GrappleJavelinMan
		/// <summary>
		/// Shared shape used by several single-phase moves: update as grappled, then on Done clear
		/// downedStartedAt and lie face down.
		/// </summary>
		void State_JavelinManVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		
		/// <summary>
		/// Starts the ragdoll here. No state in this group calls EndRagDoll for the flying phase,
		/// so ending it falls to whichever state follows.
		/// </summary>
		void State_JavelinManVictimFlying_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.StartRagDoll ();
			
			SetAnimation(new TagSet(Symbols.FaceDown), updateContext);
		}

		protected void State_JavelinManVictimFlying_Update(UpdateContext updateContext)
		{
			// Each frame advances flight through FlyingTick with the fixed arguments -51 and 0.
			// This state never changes state itself.
			this.FlyingTick (updateContext, -51, 0);
		}
		#endregion
		#region GrappleRollingToss
		/// <summary>
		/// The victim stays in the grapple for the whole throw animation and then moves to the
		/// separate fall phase.
		/// </summary>
		protected void State_RollingTossVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				SetState<RollingTossVictimFallState> (updateContext);
			}
		}
		
		protected void State_RollingTossVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.RollingTossVictimFall), updateContext);
		}
		
		/// <summary>
		/// While falling, the victim can hit others as a ragdoll through TryHitAsRagDoll. Unlike
		/// the hip-toss fall, this update makes no MoveTryFallToGround call, so it switches only
		/// once something else has brought it to OnGround.
		/// </summary>
		protected void State_RollingTossVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			
			if (OnGround) 
			{
				SetState<RollingTossVictimLandState> (updateContext);
			}
		}

		/// <summary>
		/// EndRagDoll comes before the land animation, so ragdoll hits stop on the first landed
		/// frame.
		/// </summary>
		protected void State_RollingTossVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.RollingTossVictimLand), updateContext);
		}
		
		/// <summary>
		/// Land-phase pattern repeated by most moves below: a released victim keeps falling, and
		/// Done counts only once it is grounded or still held.
		/// </summary>
		protected void State_RollingTossVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					// Reset before FaceUpState, like the face-down exits, so each exit from the
					// land phase starts with downedStartedAt at -1.
					downedStartedAt = -1;
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleAcornBreaker
		/// <summary>
		/// The if/else means State_Grappled_Update is skipped on the frame the animation finishes.
		/// The victim leaves the hold phase without one more grappled tick.
		/// </summary>
		protected void State_AcornBreakerVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				SetState<AcornBreakerVictimFallState> (updateContext);
			} 
			else 
			{
				State_Grappled_Update(updateContext);
			}
		}
		
		protected void State_AcornBreakerVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.AcornBreakerVictimFall), updateContext);
		}
		
		/// <summary>
		/// The victim lands only by reaching OnGround. No timeout exists, so a victim that never
		/// lands stays in this state.
		/// </summary>
		protected void State_AcornBreakerVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			
			if (OnGround) 
			{
				SetState<AcornBreakerVictimLandState> (updateContext);
			}
		}

		protected void State_AcornBreakerVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.AcornBreakerVictimLand), updateContext);
		}
		
		/// <summary>
		/// Ends face down with downedStartedAt cleared, where the rolling toss ends face up.
		/// </summary>
		protected void State_AcornBreakerVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					downedStartedAt = -1;
					SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion

		#region GrappleHipToss
		/// <summary>
		/// Flips the victim's facing once before the shared grapple setup runs. The flip happens
		/// before State_Grappled_BeginState, so that setup sees the new facing.
		/// </summary>
		protected void State_HipTossVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			facingLeft = !facingLeft;
			State_Grappled_BeginState (updateContext, previousState);
		}

		protected void State_HipTossVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				SetState<HipTossVictimFallState> (updateContext);
			}
		}
		
		protected void State_HipTossVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.HipTossVictimFall), updateContext);
		}
		
		/// <summary>
		/// Calls both ragdoll hit checks and MoveTryFallToGround each frame, so this victim brings
		/// itself to the ground.
		/// </summary>
		protected void State_HipTossVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<HipTossVictimLandState> (updateContext);
			}
		}
		
		protected void State_HipTossVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.HipTossVictimLand), updateContext);
		}
		
		/// <summary>
		/// On Done the victim flips facing again before lying face up. With the flip at the start
		/// of the hold, the victim's facing changes twice over the whole move, so it ends with its
		/// starting facing unless something in between changes it.
		/// </summary>
		protected void State_HipTossVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		
		/// <summary>
		/// Forwards the land animation's triggers to VictimTriggers. This is the only state in this
		/// file that wires triggers up.
		/// </summary>
		protected void State_HipTossVictimLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			this.VictimTriggers(triggers, updateContext);
		}

		/// <summary>
		/// Reacts to two trigger names from the current animation frame. Each check is separate, so
		/// both shakes can fire on the same frame.
		/// </summary>
		private void VictimTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// Both shakes need OnGround. A trigger that fires while the victim is still airborne
			// or held above ground is ignored, not delayed.
			if (triggers.Contains(Symbols.Shake) && OnGround)
			{
				updateContext.ScreenShake();
			}
			if (triggers.Contains(Symbols.GroundSmash) && OnGround)
			{
				updateContext.GroundThumpScreenShake();
			}
		}
		#endregion
		#region GrappleKickToss
		/// <summary>
		/// Same setup as the hip toss: a facing flip, then the shared grapple begin.
		/// </summary>
		protected void State_KickTossVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			facingLeft = !facingLeft;
			State_Grappled_BeginState (updateContext, previousState);
		}

		protected void State_KickTossVictim_Update(UpdateContext updateContext)
		{
			this.State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				this.SetState<KickTossVictimFallState> (updateContext);
			}
		}
		
		protected void State_KickTossVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.KickTossVictimFall), updateContext);
		}
		
		protected void State_KickTossVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<KickTossVictimLandState> (updateContext);
			}
		}
		
		protected void State_KickTossVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.KickTossVictimLand), updateContext);
		}
		
		/// <summary>
		/// Mirrors the hip-toss land phase, including the final facing flip before FaceUpState.
		/// </summary>
		protected void State_KickTossVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleHurricanrana
		/// <summary>
		/// Single-phase move that ends face down with downedStartedAt cleared.
		/// </summary>
		void State_HurricanranaVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion
		#region GrappleBusterDriver
		/// <summary>
		/// Held for the whole animation, then handed to the fall phase. The final grappled tick
		/// runs on the same frame as the switch.
		/// </summary>
		protected void State_BusterDriverVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				SetState<BusterDriverVictimFallState> (updateContext);
			}
		}
		
		protected void State_BusterDriverVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.BusterDriverVictimFall), updateContext);
		}
		
		/// <summary>
		/// Hits as a ragdoll but does not call MoveTryFallToGround itself, the same as the
		/// rolling-toss fall.
		/// </summary>
		protected void State_BusterDriverVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			
			if (OnGround) 
			{
				SetState<BusterDriverVictimLandState> (updateContext);
			}
		}

		protected void State_BusterDriverVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.BusterDriverVictimLand), updateContext);
		}
		
		/// <summary>
		/// Ends face down but, unlike the acorn breaker, leaves downedStartedAt unchanged.
		/// </summary>
		protected void State_BusterDriverVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleAtomicDrop
		/// <summary>
		/// Checks for the end first. If the animation is done and the victim is grounded or held,
		/// it goes face up and returns before State_Grappled_Update, so the grappled tick is
		/// skipped on that frame.
		/// </summary>
		void State_AtomicDropVictim_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					SetState<FaceUpState> (updateContext);
					return;
				}
			}
			// Runs when the animation is still going, or when it is done but the victim is free
			// and airborne, so a released victim keeps its grappled update until it lands.
			State_Grappled_Update (updateContext);
		}
		#endregion
		#region GrappleMoonstalker
		/// <summary>
		/// Flips facing before the shared grapple begin, as in the other toss setups.
		/// </summary>
		protected void State_MoonstalkerVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			facingLeft = !facingLeft;
			State_Grappled_BeginState (updateContext, previousState);
		}
		
		/// <summary>
		/// Uses the if/else shape, so the grappled update stops on the frame the fall phase starts.
		/// </summary>
		protected void State_MoonstalkerVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				this.SetState<MoonstalkerVictimFallState> (updateContext);
			} 
			else 
			{
				State_Grappled_Update(updateContext);
			}
		}
		
		protected void State_MoonstalkerVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.MoonstalkerVictimFall), updateContext);
		}
		
		/// <summary>
		/// The grappled update keeps running while falling, so the victim still follows its
		/// grabber. It lands when whoever carries the fall touches down: the grabber's OnGround
		/// while held, its own OnGround once released.
		/// </summary>
		protected void State_MoonstalkerVictimFall_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			
			//See if attacker is on the ground
			if ((this.grabbedBy != null && this.grabbedBy.OnGround) ||
				(this.grabbedBy == null && this.OnGround))
			{
				SetState<MoonstalkerVictimLandState> (updateContext);
			}
		}
		
		/// <summary>
		/// Waits for both release and the end of the animation. While still held, the victim stays
		/// here even after the animation is done.
		/// </summary>
		protected void State_MoonstalkerVictimLand_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null && this.currentAnimation.Done) 
			{
				SetState<MoonstalkerVictimLandFallState> (updateContext);
			} 
		}
		
		protected void State_MoonstalkerVictimLandFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.MoonstalkerVictimLandFall), updateContext);
		}
		
		/// <summary>
		/// Ragdoll hits happen only after release, but the fall movement runs every frame, held or
		/// not.
		/// </summary>
		protected void State_MoonstalkerVictimLandFall_Update(UpdateContext updateContext)
		{
			// A victim still held does not strike others as a ragdoll, even though it is falling.
			if (this.grabbedBy == null)
			{
				this.TryHitAsRagDoll (updateContext);
			}
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<MoonstalkerVictimLandLandState> (updateContext);
			}
		}
		
		/// <summary>
		/// EndRagDoll before the final landing animation, as in every other land BeginState.
		/// </summary>
		protected void State_MoonstalkerVictimLandLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.MoonstalkerVictimLandLand), updateContext);
		}
		
		/// <summary>
		/// No MoveTryFallToGround here. The previous state switches only when OnGround, so the
		/// victim enters already grounded.
		/// </summary>
		protected void State_MoonstalkerVictimLandLand_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleCitizensElbow
		/// <summary>
		/// Flips facing as the hold ends. The fall BeginState flips it back, so the two flips
		/// cancel across the switch and the fall starts with the facing the victim had in the hold.
		/// </summary>
		protected void State_CitizensElbowVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				// Example: facing left at the end of the hold, this makes it right, and the fall
				// BeginState restores left.
				this.facingLeft = !this.facingLeft;
				SetState<CitizensElbowVictimFallState> (updateContext);
			}
		}
		
		/// <summary>
		/// Second half of the flip pair started in the hold update. Removing either one leaves the
		/// fall animation facing the wrong way.
		/// </summary>
		protected void State_CitizensElbowVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.facingLeft = !this.facingLeft;
			SetAnimation (new TagSet (Symbols.CitizensElbowVictimFall), updateContext);
		}
		
		protected void State_CitizensElbowVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<CitizensElbowVictimLandState> (updateContext);
			}
		}
		
		protected void State_CitizensElbowVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.CitizensElbowVictimLand), updateContext);
		}
		
		/// <summary>
		/// A final flip, then downedStartedAt is cleared before lying face down.
		/// </summary>
		protected void State_CitizensElbowVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					this.downedStartedAt = -1;
					SetState<FaceDownState> (updateContext);
				}
			}
		}

		#endregion
	
		#region Forced Running
		/// <summary>
		/// Starts a run the character is made to take, records whether it came straight from
		/// landing, and stamps the frame the run began.
		/// </summary>
		protected void State_ForcedRunning_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Marks the run as real at the start. The update clears didRun again if the character
			// becomes suspended.
			this.didRun = true;
			// True only when the previous state is exactly an Ambulator.LandingState, for example
			// a forced run that begins right after a jump lands.
			this.jumpToRun = previousState is Ambulator.LandingState;
		
			SetAnimation(new TagSet(Symbols.Run), updateContext);

			// Frame count read by the 70-frame limit in the update. It is written only here, so
			// the limit restarts each time this state begins.
			forcedRunStartedAt = updateContext.GameState.frameCounter;
		}

		/// <summary>
		/// Each frame: knock down after the time limit, push the character along its facing, and
		/// hand off to falling when it leaves the ground.
		/// </summary>
		protected void State_ForcedRunning_Update(UpdateContext updateContext)
		{
			// Example: if the run began at frame 1000, this branch fires around frame 1070. The
			// character is knocked down by lastDamageSource and the rest of the update is skipped.
			if (updateContext.TimeElapsed (forcedRunStartedAt, 70)) 
			{
				// Set before KnockDown so the knockdown sees this as a hit from behind.
				pendingHitBehind = true;
				KnockDown (updateContext, lastDamageSource);
				return;
			}

			Point acceleration = new Point(0, 0);

			//See if we're being convinced not to run.
			acceleration.X += DirectionX;
			// The acceleration is always one step of DirectionX, not player input. A false result
			// from RunMotionTick ends this frame's update before facing and fall checks.
			if (!RunMotionTick (updateContext, ref acceleration, false)) 
			{
				return;
			}

			// While suspended the run no longer counts. A player's controller is told to slide to
			// a stop when the run turns to idle.
			if (Suspended) 
			{
				didRun = false;
				if (IsPlayer) {
					(controller as IXNOLIX.Engine.Controllers.PlayerController).runToIdleSlideStop = true;
				}
			}
			// Facing follows the forced acceleration, so the character keeps facing the way it is
			// being driven.
			ApplyInputFacing(updateContext, acceleration.X);

			// Leaving the ground starts a fall, except when the incoming connection is another
			// Character.
			if (!OnGround && !(IncomingConnection is Character)) 
			{
				SetState<Ambulator.FallingState>(updateContext);
			}
			// Clears the slide-stop flag for players again unless the state is idle by now, so the
			// flag set above stays true only on a frame that ends in IdleState.
			if (!(CurrentState is Ambulator.IdleState) && IsPlayer) 
			{
				(controller as IXNOLIX.Engine.Controllers.PlayerController).runToIdleSlideStop = false;
			}
		}
		#endregion
	
		/// <summary>
		/// Marks the coming hit as from behind, then runs the shared grapple setup.
		/// </summary>
		private void State_GrappleSlapVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			pendingHitBehind = true;
			State_Grappled_BeginState (updateContext, previousState);
		}

		/// <summary>
		/// Same as the slap victim: a hit from behind is flagged before the grapple begins.
		/// </summary>
		private void State_HairGrabVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			pendingHitBehind = true;
			State_Grappled_BeginState (updateContext, previousState);
		}

		#region GrappleScoopSlam
		/// <summary>
		/// Same check-first shape as the atomic drop, ending face up.
		/// </summary>
		void State_ScoopSlamVictim_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					SetState<FaceUpState> (updateContext);
					return;
				}
			}
			State_Grappled_Update (updateContext);
		}
		#endregion

		#region GrappleHammerbomb
		/// <summary>
		/// Check-first shape, with a facing flip before lying face down.
		/// </summary>
		void State_HammerbombVictim_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					// Flipped on the exit frame only. The return below also skips the grappled
					// tick on that frame.
					facingLeft = !facingLeft;
					SetState<FaceDownState> (updateContext);
					return;
				}
			}
			State_Grappled_Update (updateContext);
		}
		#endregion
		#region GrappleBellySuplex
		/// <summary>
		/// Three-phase toss: hold, ragdoll fall with its own fall movement, then land.
		/// </summary>
		protected void State_BellySuplexVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				SetState<BellySuplexVictimFallState> (updateContext);
			}
		}
		
		protected void State_BellySuplexVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.BellySuplexVictimFall), updateContext);
		}
		
		protected void State_BellySuplexVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<BellySuplexVictimLandState> (updateContext);
			}
		}
		
		protected void State_BellySuplexVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.BellySuplexVictimLand), updateContext);
		}
		
		protected void State_BellySuplexVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					this.downedStartedAt = -1;
					SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion

		#region GrappleTowelWhip
		/// <summary>
		/// Like the knife slam without the wall nudge. A released victim falls, and a finished
		/// animation ends face down only once grounded or held.
		/// </summary>
		void State_TowelWhipVictim_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			// A finished animation alone is not enough. An airborne, released victim stays in this
			// state until it lands.
			if (currentAnimation.Done) 
			{
				if (OnGround || grabbedBy != null) 
				{
					SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleTossup
		/// <summary>
		/// Only the shared grapple setup runs, with no facing flip, unlike the other toss victims.
		/// </summary>
		protected void State_TossupVictimBehind_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			State_Grappled_BeginState (updateContext, previousState);
		}

		/// <summary>
		/// The behind variant reuses the front update, so both versions follow the same fall and
		/// land states.
		/// </summary>
		protected void State_TossupVictimBehind_Update(UpdateContext updateContext)
		{
			State_TossupVictim_Update(updateContext);
		}

		/// <summary>
		/// Flips facing on the exit frame. The fall BeginState flips it back, the same cancelling
		/// pair as the citizens elbow.
		/// </summary>
		protected void State_TossupVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				this.facingLeft = !this.facingLeft;
				SetState<TossupVictimFallState> (updateContext);
			}
		}
		
		protected void State_TossupVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Undoes the flip from the hold update before the fall animation is set.
			this.facingLeft = !this.facingLeft;
			SetAnimation (new TagSet (Symbols.TossupVictimFall), updateContext);
		}
		
		protected void State_TossupVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<TossupVictimLandState> (updateContext);
			}
		}
		
		protected void State_TossupVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.TossupVictimLand), updateContext);
		}
		
		/// <summary>
		/// Final flip, downedStartedAt cleared, then face down, matching the citizens elbow ending.
		/// </summary>
		protected void State_TossupVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					this.downedStartedAt = -1;
					SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion
		#region GrapplePiledriver
		/// <summary>
		/// Flips facing before the shared grapple setup.
		/// </summary>
		protected void State_PiledriverVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.facingLeft = !this.facingLeft;
			State_Grappled_BeginState (updateContext, previousState);
		}
		
		/// <summary>
		/// Uses the if/else shape, so no grappled tick runs on the frame the fall begins.
		/// </summary>
		protected void State_PiledriverVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				this.SetState<PiledriverVictimFallState> (updateContext);
			} 
			else 
			{
				State_Grappled_Update(updateContext);
			}
		}
		
		protected void State_PiledriverVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.PiledriverVictimFall), updateContext);
		}
		
		/// <summary>
		/// Lands when the grabber is grounded while held, or when the victim is grounded once free,
		/// the same rule as the moonstalker fall.
		/// </summary>
		protected void State_PiledriverVictimFall_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			
			//See if attacker is on the ground
			if ((this.grabbedBy != null && this.grabbedBy.OnGround) ||
				(this.grabbedBy == null && this.OnGround))
			{
				SetState<PiledriverVictimLandState> (updateContext);
			}
		}
		
		/// <summary>
		/// Waits until the grabber has let go and the animation is done, then drops the victim from
		/// the hold into a separate fall.
		/// </summary>
		protected void State_PiledriverVictimLand_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null && this.currentAnimation.Done) 
			{
				SetState<PiledriverDropVictimFallState> (updateContext);
			}
		}
		
		protected void State_PiledriverDropVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.PiledriverDropVictimFall), updateContext);
		}
		
		/// <summary>
		/// Ragdoll hits are limited to a released victim. Falling movement always runs.
		/// </summary>
		protected void State_PiledriverDropVictimFall_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null)
			{
				this.TryHitAsRagDoll (updateContext);
			}
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<PiledriverDropVictimLandState> (updateContext);
			}
		}
		
		protected void State_PiledriverDropVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.PiledriverDropVictimLand), updateContext);
		}
		
		/// <summary>
		/// Entered only on OnGround, so the condition here normally holds and the switch waits on
		/// Done.
		/// </summary>
		protected void State_PiledriverDropVictimLand_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion
		#region GrapplePavementBreaker
		/// <summary>
		/// The grappled tick runs before the Done check, so it also runs on the exit frame.
		/// </summary>
		protected void State_PavementBreakerVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (this.currentAnimation.Done) 
			{
				this.SetState<PavementBreakerVictimFallState> (updateContext);
			}
		}
		
		protected void State_PavementBreakerVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.PavementBreakerVictimFall), updateContext);
		}
		
		/// <summary>
		/// Like the buster driver fall, this update hits as a ragdoll but moves the victim no
		/// further itself.
		/// </summary>
		protected void State_PavementBreakerVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);

			if (this.OnGround) 
			{
				this.SetState<PavementBreakerVictimLandState> (updateContext);
			}
		}
		
		protected void State_PavementBreakerVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.PavementBreakerVictimLand), updateContext);
		}

		/// <summary>
		/// A released victim falls, and at the end of the animation it flips facing and lies face
		/// down.
		/// </summary>
		protected void State_PavementBreakerVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (this.currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					this.SetState<FaceDownState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleRudySalad
		/// <summary>
		/// Held for the animation, then handed to the ragdoll fall.
		/// </summary>
		protected void State_RudySaladVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);
			if (currentAnimation.Done) 
			{
				this.SetState<RudySaladVictimFallState> (updateContext);
			}
		}
		
		protected void State_RudySaladVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.RudySaladVictimFall), updateContext);
		}
		
		protected void State_RudySaladVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);

			if (this.OnGround) 
			{
				this.SetState<RudySaladVictimLandState> (updateContext);
			}
		}
		
		protected void State_RudySaladVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.RudySaladVictimLand), updateContext);
		}
		
		/// <summary>
		/// Ends face up after a final facing flip.
		/// </summary>
		protected void State_RudySaladVictimLand_Update(UpdateContext updateContext)
		{
			if (grabbedBy == null)
			{
				MoveTryFallToGround (updateContext);
			}
			if (OnGround || grabbedBy != null) 
			{
				if (this.currentAnimation.Done) 
				{
					this.facingLeft = !this.facingLeft;
					this.SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion
		#region GrappleTornadoDdt
		/// <summary>
		/// Flips facing before the shared grapple begin.
		/// </summary>
		protected void State_TornadoDdtVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.facingLeft = !this.facingLeft;
			State_Grappled_BeginState (updateContext, previousState);
		}

		protected void State_TornadoDdtVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				this.SetState<TornadoDdtVictimFallState> (updateContext);
			} 
			else 
			{
				State_Grappled_Update(updateContext);
			}
		}
		
		protected void State_TornadoDdtVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.TornadoDdtVictimFall), updateContext);
		}
		
		/// <summary>
		/// Follows the grabber while held. The landing rule picks the grabber's OnGround while held
		/// and the victim's own once released.
		/// </summary>
		protected void State_TornadoDdtVictimFall_Update(UpdateContext updateContext)
		{
			State_Grappled_Update(updateContext);

			//See if attacker is on the ground
			if ((this.grabbedBy != null && this.grabbedBy.OnGround) ||
			    (this.grabbedBy == null && this.OnGround))
			{
				SetState<TornadoDdtVictimLandState> (updateContext);
			}
		}
		
		/// <summary>
		/// Stays put until both release and Done. A victim held past its animation does not
		/// advance.
		/// </summary>
		protected void State_TornadoDdtVictimLand_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null && this.currentAnimation.Done) 
			{
				this.SetState<TornadoDdtVictimLandFallState> (updateContext);
			} 
		} 
		
		protected void State_TornadoDdtVictimLandFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.TornadoDdtVictimLandFall), updateContext);
		}
		
		/// <summary>
		/// Ragdoll hits only after release. The fall movement runs every frame.
		/// </summary>
		protected void State_TornadoDdtVictimLandFall_Update(UpdateContext updateContext)
		{
			if (this.grabbedBy == null)
			{
				this.TryHitAsRagDoll (updateContext);
			}
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<TornadoDdtVictimLandLandState> (updateContext);
			}
		}

		protected void State_TornadoDdtVictimLandLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.TornadoDdtVictimLandLand), updateContext);
		}
		
		/// <summary>
		/// No fall movement here. Landing already needed OnGround, so only Done moves the victim to
		/// face up.
		/// </summary>
		protected void State_TornadoDdtVictimLandLand_Update(UpdateContext updateContext)
		{
			if (OnGround || grabbedBy != null) 
			{
				if (currentAnimation.Done) 
				{
					SetState<FaceUpState> (updateContext);
				}
			}
		}
		#endregion

		#region GrappleSpinnyThing
		/// <summary>
		/// Single-phase move ending face up. Unlike the face-down single-phase moves, it leaves
		/// downedStartedAt unchanged.
		/// </summary>
		void State_SpinnyThingVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				SetState<FaceUpState> (updateContext);
			}
		}
		#endregion

		#region GrappleHurlyBurly
		/// <summary>
		/// Grappled for the animation, then downedStartedAt is reset and the victim lies face down.
		/// </summary>
		void State_HurlyBurlyVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion
		#region GrappleJumpHurlyBurly
		void State_JumpHurlyBurlyVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion
		#region GrappleHackeySack
		/// <summary>
		/// Same single-phase face-down exit as the hurly-burly victims.
		/// </summary>
		void State_HackeySackVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion
		#region GrappleSpikeyMikey
		void State_SpikeyMikeyVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion
		#region GrappleBarrelToss
		/// <summary>
		/// Same single-phase face-down exit with downedStartedAt cleared.
		/// </summary>
		void State_BarrelTossVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion

		#region GrappleAlleyOop
		/// <summary>
		/// Same face-down exit, after grappled ticks for the length of the animation.
		/// </summary>
		void State_AlleyOopVictim_Update(UpdateContext updateContext)
		{
			State_Grappled_Update (updateContext);
			
			if (currentAnimation.Done) 
			{
				downedStartedAt = -1;
				SetState<FaceDownState> (updateContext);
			}
		}
		#endregion

		#region GrappleFlipFatter
		/// <summary>
		/// Uses the if/else shape, so the grappled tick stops on the frame the fall phase begins.
		/// </summary>
		protected void State_FlipFatterVictim_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done) 
			{
				SetState<FlipFatterVictimFallState> (updateContext);
			}
			else 
			{
				State_Grappled_Update(updateContext);
			}
		}
		
		/// <summary>
		/// Exiting this state does nothing extra. Nothing is reset when the hold phase hands over
		/// to the fall.
		/// </summary>
		protected void State_FlipFatterVictim_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			//No op
		}
		
		protected void State_FlipFatterVictimFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation (new TagSet (Symbols.FlipFatterVictimFall), updateContext);
		}
		
		/// <summary>
		/// Brings itself down with MoveTryFallToGround and can strike others as a ragdoll until
		/// OnGround.
		/// </summary>
		protected void State_FlipFatterVictimFall_Update(UpdateContext updateContext)
		{
			this.TryHitAsRagDoll (updateContext);
			this.MoveTryFallToGround (updateContext);
			
			if (OnGround) 
			{
				SetState<FlipFatterVictimLandState> (updateContext);
			}
		}

		/// <summary>
		/// Stops the ragdoll before the landing animation, as every land BeginState in this file
		/// does.
		/// </summary>
		protected void State_FlipFatterVictimLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			EndRagDoll ();
			SetAnimation (new TagSet (Symbols.FlipFatterVictimLand), updateContext);
		}
		#endregion
		#endregion
	}
}
