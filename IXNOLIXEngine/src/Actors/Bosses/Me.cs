/*
 * Defines the boss character Me. It has two construction paths and a static move table that maps
 * button inputs and move contexts to nested state classes. Callbacks named after those states
 * (State_Windmill_Update and so on) hold the per-phase behaviour. Each move is a small state class
 * giving its animation symbol, its damage and flags such as gravity or downed hits. Two moves loop
 * by re-entering their own state, with counter fields (windmillCount, chainsawCount) limiting the
 * repeats, and those counters are reset when a run starts or ends. The shark driver chains Start,
 * Fall, Bounce and Land states that share an effect animation player and an anchored start
 * position, which the drawing, shadow and move prediction code read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Bosses
{
	public sealed partial class Me : Character
	{
		public override CharacterType Type => CharacterType.Me;

		/// <summary>
		/// Builds the effect player from the passed animation set only; unlike the other
		/// constructor it does not enter a starting state.
		/// </summary>
		public Me(AnimationSet animationSet) : base(animationSet)
		{
			// Make animation players
			sharkDriverEffectPlayer = new AnimationPlayer(animationSet[SharkDriverEffectTagSet]);
		}
		/// <summary>
		/// Level-spawn path: the effect player comes from the shared boss definitions, and SetState
		/// runs last, so nothing reached from the idle state finds the player unset.
		/// </summary>
		public Me(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			sharkDriverEffectPlayer = new AnimationPlayer(updateContext.Definitions.me[SharkDriverEffectTagSet]);
			// We're ready to go. Lets start our base state!
			SetState<IdleState>(updateContext);
		}

		/// <summary>
		/// The entrance phase only switches to the Idle animation.
		/// </summary>
		private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}

		/// <summary>We need to call through to the library to physically create it.
		/// It's just a little more complicated than us calling "new Me(...)",
		/// and requires some special injection about things like Position and whether
		/// it's a player. </summary>
		public static Me CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			var me = CharacterFactory.Boss<Me>(updateContext, position, team, updateContext.GameState.definitions.me);
			return me;
		}

		/// <summary>
		/// Charge time used by the base punch charge handling; the PopUpHammer charge move below is
		/// also registered with 90.
		/// </summary>
		protected override int ChargePunchTime => 90;

		/// <summary>
		/// Flash ticks go through the punch variant of the base flash handling.
		/// </summary>
		protected override void FlashTick(UpdateContext updateContext)
		{
			FlashTickPunch(updateContext);
		}

		#region Special Move Stuff
		#region Move Table Setup

		/// <summary>
		/// Shared by every Me; filled by SetupMoveTable through the builder's out parameter and
		/// read back by GetMoveTable.
		/// </summary>
		private static MoveTable moveTable;

		public override MoveTable GetMoveTable() => moveTable;
		/// <summary>
		/// Each entry registers a state type against move flags (the context required: grounded,
		/// running, airborne, grappling, or a current state) and a button or button combination.
		/// Standard moves go in first, then the grapple moves, where GrappleButt answers to either
		/// Kick or Down+Punch.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			// grapple moves
			var b = new MoveTableBuilder<Me>(out moveTable);
			MoveTableAddStandardMoves(b);
			b.Add<GrappleButtState>(MoveFlags.GrappleFront,
				PlayerButton.Kick);
			b.Add<GrappleButtState>(MoveFlags.GrappleFront,
				Combine(PlayerButton.Down, PlayerButton.Punch));
			b.Add<GrappleTossState>(MoveFlags.GrappleBoth,
				PlayerButton.Punch);

			// BellyFlop and SkullStomp both listen for Kick on the ground; only SkullStomp carries
			// CouldAttackHitADownedCharacter, matching its DownedHitsOnly state.
			b.Add<BellyFlopState>(MoveFlags.Grounded,
				PlayerButton.Kick);
			b.Add<SkullStompState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter,
				PlayerButton.Kick);

			// Special on the ground starts the chainsaw chain: WhipOut, then three Blitz loops,
			// then ChainsawEnd, driven by the chainsaw update methods.
			b.Add<ChainsawWhipOutState>(MoveFlags.Grounded,
				PlayerButton.Special);
			// Unlike the other entries, the finale carries MoveFlags.State together with the
			// ChainsawBlitzState type, so it is keyed to a current state as well as to the
			// grounded, airborne and running contexts.
			b.Add<ChainsawFinaleState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running,
				PlayerButton.Special,
				255, typeof(ChainsawBlitzState));

			{
				// Grounded sequencer: each Sequence call adds a step reached by its input, and the
				// returned node lets a later step follow it, so the calls below build a tree of
				// combos from this root.
				var move = b.CreateSequencer(MoveFlags.Grounded);
				{
					// Three single-step specials hang off the root, told apart by what is pressed
					// with Special: Down, Up or Punch.
					move.Sequence<PaladinsThunderState>(Combine(PlayerButton.Down, PlayerButton.Special));
				}
				move.Sequence<AvengingGrabStartState>(Combine(PlayerButton.Up, PlayerButton.Special));
				move.Sequence<SharkDriverStartState>(Combine(PlayerButton.Punch, PlayerButton.Special));
				// west coast series
				{
					// Jab, Jab, Belly Flop
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<JabPunchState>(PlayerButton.Punch);
					// Kick after two jabs ends in BellyFlop, the same state the plain grounded
					// Kick entry reaches.
					jj.Sequence<BellyFlopState>(PlayerButton.Kick);
				}
				// east coast series
				{
					// Jab, Jab, Uppercut, Left Hook, Double Hammer
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<JabPunchState>(PlayerButton.Punch);
					// Punch as the third input instead leads to Uppercut, so the west and east
					// coast series part at this step.
					var jjh = jj.Sequence<UppercutState>(PlayerButton.Punch);
					var jjhk = jjh.Sequence<LeftHookState>(PlayerButton.Kick);
					jjhk.Sequence<DoubleHammerState>(PlayerButton.Kick);
				}
				// mixed series
				{
					// Jab, Hook, Left Hook, Up Punch
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<HookState>(PlayerButton.Kick);
					// After Jab, Hook, a Kick leads to LeftHook here and in the common series; the
					// fourth input decides between them, Kick for UpPunch and Punch for Headbutt.
					var jjhk = jj.Sequence<LeftHookState>(PlayerButton.Kick);
					jjhk.Sequence<UpPunchState>(PlayerButton.Kick);
				}
				// common series
				{
					// Jab, Hook, Left Hook, Headbutt, Banana Knife, Donkey Kick
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<HookState>(PlayerButton.Kick);
					var jjhk = jj.Sequence<LeftHookState>(PlayerButton.Kick);
					// Headbutt and BananaKnife follow Punch here, while the uncommon series
					// reaches the same two states with Kick.
					var jjhkh = jjhk.Sequence<HeadbuttState>(PlayerButton.Punch);
					var jjhkhb = jjhkh.Sequence<BananaKnifeState>(PlayerButton.Punch);
					jjhkhb.Sequence<DonkeyKickState>(PlayerButton.Kick);
				}
				// common->ending series
				{
					// Jab, Hook, Hammer Fist, Uppercut, Hammer Fist
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<HookState>(PlayerButton.Kick);
					// Punch as the third input after Jab, Hook picks HammerFist instead of
					// LeftHook; this series and the next share Jab, Hook, HammerFist, Uppercut and
					// part on the fifth input, Punch for a second HammerFist and Kick for
					// Headbutt.
					var jjhk = jj.Sequence<HammerFistState>(PlayerButton.Punch);
					var jjhkh = jjhk.Sequence<UppercutState>(PlayerButton.Kick);
					jjhkh.Sequence<HammerFistState>(PlayerButton.Punch);
				}
				// uncommon series
				{
					// Jab, Hook, Hammer, Uppercut, Headbutt, Banana Knife, Belly Flop
					var jj = move.Sequence<JabPunchState>(PlayerButton.Punch).Sequence<HookState>(PlayerButton.Kick);
					var jjhk = jj.Sequence<HammerFistState>(PlayerButton.Punch);
					var jjhkh = jjhk.Sequence<UppercutState>(PlayerButton.Kick);
					// Every input after Uppercut in this series is Kick, ending in BellyFlop.
					var jjhkhh = jjhkh.Sequence<HeadbuttState>(PlayerButton.Kick);
					var jjhkhhb = jjhkhh.Sequence<BananaKnifeState>(PlayerButton.Kick);
					jjhkhhb.Sequence<BellyFlopState>(PlayerButton.Kick);
				}
			}
			{
				// Running sequencer: Kick gives the running belly flop and Punch starts the
				// windmill run.
				var move = b.CreateSequencer(MoveFlags.Running);
				move.Sequence<RunningBellyFlopState>(PlayerButton.Kick);
				move.Sequence<WindmillState>(PlayerButton.Punch);
			}
			// The windmill repeat is a stateless action: it enters no state and runs
			// WindmillRepeatAction, which only cues the next lap, while
			// WindmillRepeatMoveCondition gates it on the lap count. It is registered across
			// nearly every context flag plus AiRepeatAction, is tied to IWindmillCanRepeat and is
			// triggered by Punch.
			b.AddStatelessAction(WindmillRepeatAction,
				MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Weapon | MoveFlags.Running
					| MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.FullNelson | MoveFlags.AiRepeatAction,
				default(InputState),
				PlayerButton.Punch.AsInput(),
				255,
				typeof(IWindmillCanRepeat),
				WindmillRepeatMoveCondition,
				null);
			{
				// Airborne sequencer: Punch, Kick and Special give Corkscrew, the running belly
				// flop state (reused from the running table) and LawnDart.
				var move = b.CreateSequencer(MoveFlags.Airborne);
				move.Sequence<CorkscrewState>(PlayerButton.Punch);
				move.Sequence<RunningBellyFlopState>(PlayerButton.Kick);
				move.Sequence<LawnDartState>(PlayerButton.Special);
			}

			// PopUpHammer is a charge move on Punch while grounded, registered with a charge value
			// of 90.
			b.AddChargeMove<PopUpHammerState>(MoveFlags.Grounded, PlayerButton.Punch, 90);

			return moveTable;
		}

		/// <summary>
		/// While the shark driver effect has fired and is still playing during
		/// SharkDriverStartState, an extra entry with tag -1 is queued so that Draw renders the
		/// effect; ForceDrawOrder(0, 1) is called just before it is added.
		/// </summary>
		public override void RegisterToDraw(SortedDrawList sortedDrawList,
			IXNOLIXGameState readOnlyGameState,
			ISortSmoothProvider sp)
		{
			if (sharkDriverEffectTriggered)
			{
				// The effect entry stops once the player reports Done or the state is left, even
				// before State_SharkDriverStart_EndState clears the trigger flag.
				if (CurrentState is SharkDriverStartState 
					&& !sharkDriverEffectPlayer.Done)
				{
					// fg
					sortedDrawList.ForceDrawOrder(0, 1);
					sortedDrawList.Add(this, -1, GetRenderPosition(sp), facingLeft, animationSet, sharkDriverEffectPlayer.animation);
				}
			}
			// The character itself is registered in every case, with or without the effect.
			base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
		}

		/// <summary>
		/// Tag -1 is the effect entry queued in RegisterToDraw; any other tag is the normal
		/// character drawing.
		/// </summary>
		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			if (tag == -1)
			{
				// Drawn at sharkDriverStartPosition, captured on entering the start state, rather
				// than at the live position, so the effect stays where the move began; the
				// smoothing provider is not used here.
				sharkDriverEffectPlayer.CurrentFrame.Draw(drawContext, sharkDriverStartPosition, facingLeft);
			}
			else
				base.Draw(drawContext, tag, sp);
		}
		#endregion
		
		#region Windmill Stuff
		/// <summary>
		/// Number of windmill laps started in the current run; raised in State_Windmill_BeginState
		/// and limited by WindmillRepeatMoveCondition.
		/// </summary>
		private byte windmillCount;
		/// <summary>
		/// Set when the repeat action fires and cleared when the next lap begins.
		/// </summary>
		private bool windmillCued;

		/// <summary>
		/// The state and moveSelection arguments are ignored. Trace: laps begin with the count at
		/// 0, 1, 2, 3, 4 and leave it at 1 to 5, so a repeat is allowed after laps one to four and
		/// refused after the fifth.
		/// </summary>
		private static bool WindmillRepeatMoveCondition(Character self, StateProvider.State unused, UpdateContext updateContext,
			bool moveSelection)
		{
			var me = (Me)self;
			return me.windmillCount < 5;
		}

		/// <summary>
		/// Only records the request; the restart itself happens in the windmill update methods.
		/// </summary>
		private static void WindmillRepeatAction(Character self, UpdateContext updateContext)
		{
			var me = (Me)self;
			me.windmillCued = true;
		}

		// Windmill can be repeated all the way around, to up to 5 times.
		// Outside of windmill, we need to reset some things when entering other states.
		private void WindmillMaybeReset(StateProvider.State nextState)
		{
			// jumping to the fall state keeps stuff alive
			if (nextState is IWindmillCanRepeat)
				return;
			// Any other next state, including WindmillLandState, which lacks IWindmillCanRepeat,
			// ends the run, so the next windmill starts from its first frame with all five laps
			// available.
			windmillCount = 0;
			windmillCued = false;
		}
		
		// Windmill doesn't keep track of the "start animation" phase.
		//   Each new trip around, we naively pick up right where
		//   windmill repeated.
		
		private void State_Windmill_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Base special-attack setup runs first; then, on repeat laps (count above zero), the
			// frame is moved to 2 so the start-up frames are not played again.
			State_SpecialAttack_BeginState(updateContext, previousState);
			if (windmillCount > 0)
			{
				// skip the first bit of the animation
				currentAnimation.frame = 2;
			}
			// Counting here means each lap is counted when it actually starts; clearing the cue
			// keeps one accepted Punch from driving more than one extra lap.
			windmillCount++;
			windmillCued = false;
		}

		private void State_Windmill_Update(UpdateContext updateContext)
		{
			// A cued lap starts only once the current lap's animation has finished; until then the
			// split special attack update runs as normal.
			if (currentAnimation.Done && windmillCued)
			{
				// Re-entering WindmillState: the end step sees an IWindmillCanRepeat next state
				// and keeps the counters.
				SetState<WindmillState>(updateContext, true);
				return;
			}
			State_SplitSpecialAttack_Update(updateContext);
		}

		private void State_Windmill_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Counters survive only into WindmillState or WindmillFallState; the base end step
			// runs afterwards in both cases.
			WindmillMaybeReset(nextState);
			State_SplitSpecialAttack_EndState(updateContext, nextState);
		}

		private void State_WindmillFall_Update(UpdateContext updateContext)
		{
			// In the falling phase a cued repeat does not wait for the animation and restarts the
			// windmill at once.
			if (windmillCued)
			{
				SetState<WindmillState>(updateContext, true);
				return;
			}
			State_SplitFallAttack_Update(updateContext);
		}

		private void State_WindmillFall_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			WindmillMaybeReset(nextState);
			State_SplitFallAttack_EndState(updateContext, nextState);
		}
		#endregion
		#region Attacks
		#region Corkscrew
		private void State_Corkscrew_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Corkscrew);
		}
		#endregion
		#region GrappleButt
		private void State_GrappleButt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// ExecuteGrapple pairs the attacker's GrappleButt animation with
			// GrappleButtVictimState for the held victim.
			ExecuteGrapple<GrappleButtVictimState>(updateContext, new TagSet(Symbols.GrappleButt));
		}

		/// <summary>
		/// On the ThrowRelease trigger a held Character is released; if the held actor is not a
		/// Character, or nothing is held, the move is dropped through
		/// ReplaceWithGeneralStateOrJump.
		/// </summary>
		private void State_GrappleButt_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// Release for the throw starts here
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				if (HeldActor is Character victim)
				{
					// Only character victims are okay. We should
					// just break out if there's no character left at this point.
					ReleaseHoldOn(updateContext, HeldActor);
				}
				else
				{
					ReplaceWithGeneralStateOrJump(updateContext);
				}
			}
		}
		#endregion
		#region GrappleSlam
		private void State_GrappleSlam_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<GrappleSlamVictimState>(updateContext, new TagSet(Symbols.GrappleSlam));
		}

		private void State_GrappleSlam_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				if (HeldActor is Character victim)
				{
					// Only character victims are okay. We should
					// just break out if there's no character left at this point.
					ReleaseHoldOn(updateContext, HeldActor);
				}
				else
				{
					ReplaceWithGeneralStateOrJump(updateContext);
				}
			}
		}
		#endregion
		#region GrappleToss
		private void State_GrappleToss_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<GrappleTossVictimState>(updateContext, new TagSet(Symbols.GrappleToss));
		}

		private void State_GrappleToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// Release for the throw starts here
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				if (HeldActor is Character victim)
				{
					// The victim is put into BackFlipTossState before the hold is released, so the
					// release acts on a victim already in the toss state.
					victim.SetState<BackFlipTossState>(updateContext);
					// Only character victims are okay. We should
					// just break out if there's no character left at this point.
					ReleaseHoldOn(updateContext, HeldActor);
				}
				else
				{
					ReplaceWithGeneralStateOrJump(updateContext);
				}
			}
		}
		#endregion
		#region ChainsawWhipOut
		/// <summary>
		/// Counts finished Blitz loops; zeroed when WhipOut finishes so each chainsaw run starts
		/// from zero.
		/// </summary>
		private byte chainsawCount;

		private void State_ChainsawWhipOut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.ChainsawWhipOut);
		}

		private void State_ChainsawWhipOut_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				// Reset before Blitz is entered so this run gets its full three loops.
				chainsawCount = 0;
				SetState<ChainsawBlitzState>(updateContext);
			}
			State_SpecialAttack_Update(updateContext);
		}
		#endregion
		#region ChainsawBlitz
		private void State_ChainsawBlitz_Update(UpdateContext updateContext)
		{
			// Blitz moves the character horizontally by DirectionX * 2 every tick, with no
			// vertical change, for as long as the loop plays.
			MoveTryHorizontal(updateContext, DirectionX * 2, 0);
			if (currentAnimation.Done)
			{
				// Trace: the first Blitz ends with the count at 1 and the second at 2, both
				// restarting Blitz; the third reaches 3 and goes to ChainsawEnd.
				chainsawCount++;
				// Two more after this! Three total
				if (chainsawCount < 3)
				{
					SetState<ChainsawBlitzState>(updateContext, true);
				}
				else
				{
					SetState<ChainsawEndState>(updateContext);
				}
			}
			else
			{
				// The special attack update runs only while the current loop is still playing.
				State_SpecialAttack_Update(updateContext);
			}
		}

		private void State_ChainsawBlitz_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Ends through the plain attack end step, matching Blitz being an AttackState rather
			// than a special attack state.
			State_Attack_EndState(updateContext, nextState);
		}
		#endregion
		#region ChainsawFinale
		private void State_ChainsawFinale_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.ChainsawFinale);
		}
		#endregion
		#region AvengingGrab
		/// <summary>
		/// Reaching the end of the landing animation without a grab is a miss; a successful grab
		/// leaves this state from the trigger handler first.
		/// </summary>
		private void State_AvengingGrabStartLand_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				// Missed the grab!
				SetState<GrabFailState>(updateContext);
			}
			else
				State_SplitLandAttack_Update(updateContext);
		}

		private void State_AvengingGrabStartLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// A null result leaves the state running, which can then end in GrabFailState.
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				var grabbed = TryGrabCharacter(updateContext);
				if (grabbed != null)
				{
					SetState<AvengingGrabState>(updateContext);
				}
			}
			// Release for the throw starts here
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// Unlike the grapple throws, a ThrowRelease here with no Character held does
				// nothing.
				if (HeldActor is Character victim)
				{
					// Only character victims are okay. We should
					// just break out if there's no character left at this point.
					ReleaseHoldOn(updateContext, victim);
				}
			}
		}


		private void State_AvengingGrab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// AvengingGrabState releases when done and is not interrupted by the victim's defeat,
			// per its overrides below.
			ExecuteGrapple<AvengingGrabVictimState>(updateContext, new TagSet(Symbols.AvengingGrab));
		}
		#endregion
		#endregion
		/// <summary>
		/// During the shark driver start and fall the default shadow is replaced by the team shadow
		/// plus a fixed-size character shadow at the render position, using the frame's shadow
		/// offset and the physics X extents.
		/// </summary>
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			if (CurrentState is SharkDriverStartState || CurrentState is SharkDriverFallState)
			{
				Position renderPosition = GetRenderPosition(sp);
				RegisterTeamShadow(shadowCasterList, definitions, renderPosition);
				shadowCasterList.AddShadowCaster(definitions.fixedSizedShadow,
					definitions.characterShadow.cachedShadowBounds,
					this.animationSet.physicsStartX,
					this.animationSet.physicsEndX,
					renderPosition,
					CurrentFrame.shadowOffset,
					this.facingLeft);
			}
			else
				base.RegisterShadow(shadowCasterList, definitions, sp);
		}
		#region Bananas
		#region SharkDriverStart
		/// <summary>
		/// Plays the effect animation alongside the start state; ticked only after the trigger
		/// frame and rewound in State_SharkDriverStart_EndState.
		/// </summary>
		private AnimationPlayer sharkDriverEffectPlayer;
		/// <summary>
		/// Set at the first tick of frame 2 of the start animation; gates both ticking and drawing
		/// of the effect.
		/// </summary>
		private bool sharkDriverEffectTriggered;
		/// <summary>
		/// Position when the start state began; the effect is drawn here even if the character
		/// moves.
		/// </summary>
		private Position sharkDriverStartPosition;

		/// <summary>
		/// Static so both constructors look the effect animation up with the same tag.
		/// </summary>
		private static readonly TagSet SharkDriverEffectTagSet = new TagSet(Symbols.SharkDriverEffect);
		private void State_SharkDriverStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			sharkDriverStartPosition = position; // Anchored
			ResetAnimation(updateContext, Symbols.SharkDriverStart);
		}

		private void State_SharkDriverStart_Update(UpdateContext updateContext)
		{
			// Checking tick 0 as well as frame 2 makes the flag flip once, when frame 2 begins,
			// rather than on every tick of that frame.
			if (currentAnimation.tick == 0 && currentAnimation.frame == 2)
			{
				// Trigger is on the first tick of the frame
				sharkDriverEffectTriggered = true;
			}
			// Semi-ordered effects must all tick before end check
			if (sharkDriverEffectTriggered)
				sharkDriverEffectPlayer.Tick();

			if (currentAnimation.Done == true)
			{
				// When the start animation ends the character is moved vertically by 3000 before
				// switching to the fall state.
				MoveTryVertical(updateContext, 3000);
				SetState<SharkDriverFallState>(updateContext);
			}
		}

		private void State_SharkDriverStart_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Rewinding the player and clearing the flag means the next shark driver plays the
			// effect from its first frame and draws nothing until triggered again.
			sharkDriverEffectPlayer.frame = 0;
			sharkDriverEffectPlayer.tick = 0;
			sharkDriverEffectTriggered = false;
			ResetAttackState();
		}

		private unsafe void State_SharkDriverStart_MovePrediction(PredictionStart start, int groundY,
			Animation animation, int frameNumber, List<string> triggers,
			Definitions definitions, byte* dangerBuffer,
			AimSetup* aim)
		{
			// On the start animation's last frame, the shark effect animation's danger area is
			// written into the prediction buffers at the grounded start offset by (0, 30, 120).
			if (animation.FrameCount - 1 == frameNumber)
			{
				// Last frame, gets physical shark
				MovePrediction.GetPredictionForEffectAnimation(definitions.me[Symbols.SharkDriverShark],
					start.Grounded(groundY).Offset(0, 30, 120),
					dangerBuffer, aim);
			}
		}
		#endregion
		#region SharkDriverFall

		private void State_SharkDriverFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.SharkDriverFall);
		}

		private void State_SharkDriverFall_Update(UpdateContext updateContext)
		{
			// Simple movement!
			var inputMovement = updateContext.input.GetSimpleMovement();
			// Each tick of the fall steers horizontally from input, then checks hits from the
			// current frame's triggers.
			MoveHorizontalByInput(updateContext, inputMovement, true);
			TryHitSomething(updateContext, CurrentFrame.triggers, true);
			bool onGround;
			// Before frame 4 the character is not pulled down and only current ground contact
			// counts; from frame 4 MoveTryFallToGround is called with -256 and its result decides
			// landing.
			if (currentAnimation.frame >= 4)
				onGround = MoveTryFallToGround(updateContext, -256);
			else
				onGround = OnGround;
			if (onGround)
			{
				// Bounce Baby!
				SetState<SharkDriverBounceState>(updateContext);
			}
		}

		private unsafe void State_SharkDriverFall_MovePrediction(PredictionStart start, int groundY,
			Animation animation, int frameNumber, List<string> triggers,
			Definitions definitions, byte* dangerBuffer,
			AimSetup* aim)
		{
			// Same shark prediction as the start state, but at offset (0, 30, 100).
			if (animation.FrameCount - 1 == frameNumber)
			{
				// Last frame, gets physical shark
				MovePrediction.GetPredictionForEffectAnimation(definitions.me[Symbols.SharkDriverShark],
					start.Grounded(groundY).Offset(0, 30, 100),
					dangerBuffer, aim);
			}
		}
		#endregion
		#region SharkDriverBounce
		private void State_SharkDriverBounce_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.SharkDriverBounce);
		}

		private void State_SharkDriverBounce_Update(UpdateContext updateContext)
		{
			TryHitSomething(updateContext, CurrentFrame.triggers, true);
			// Landing needs both the bounce animation to be done and MoveTryFallToGround to report
			// ground; otherwise the check repeats next tick.
			if (currentAnimation.Done && MoveTryFallToGround(updateContext, -256))
				SetState<SharkDriverLandState>(updateContext);
		}

		private void State_SharkDriverBounce_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				// The shark gets the start state instance and an offset of (32, -8), the same
				// offset the bounce move prediction uses.
				var shark = new Shark(updateContext, this, GetState<SharkDriverStartState>(), 32, -8); // logical attacking center
				updateContext.Spawn(shark);
			}
		}

		private unsafe void State_SharkDriverBounce_MovePrediction(PredictionStart start, int groundY,
			Animation animation, int frameNumber, List<string> triggers,
			Definitions definitions, byte* dangerBuffer,
			AimSetup* aim)
		{
			// triggers is checked for null before Contains; the prediction mirrors the spawned
			// shark's (32, -8) offset.
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(definitions.me[Symbols.SharkDriverShark],
					start.Offset(32, -8),
					dangerBuffer, aim);
			}
		}

		#endregion
		#region SharkDriverLand
		private void State_SharkDriverLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(new TagSet(Symbols.SharkDriverLand), updateContext);
			// Clears pendingJumpButton on landing, dropping a jump press still pending from
			// earlier in the move.
			pendingJumpButton = false;
		}
		#endregion
		#endregion
		#endregion

		#region States
		/// <summary>
		/// Combo hits mostly deal 2 damage; Uppercut, DoubleHammer and BananaKnife deal 5.
		/// </summary>
		private class JabPunchState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.JabPunch;
		}

		private class HookState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.Hook;
		}

		private class HammerFistState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.HammerFist;
		}

		private class LeftHookState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.LeftHook;
		}

		private class UppercutState : AttackState
		{
			public override byte BaseDamage => 5;
			public override string Symbol => Symbols.MeUppercut;
		}

		private class DoubleHammerState : AttackState
		{
			public override byte BaseDamage => 5;
			public override string Symbol => Symbols.DoubleHammer;
		}

		private class DonkeyKickState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.DonkeyKick;
		}

		private class UpPunchState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.UpPunch;
		}

		private class HeadbuttState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.Headbutt;
		}

		/// <summary>
		/// Split attacks come as start, fall and land states named through FallingSymbol and
		/// LandingSymbol; BellyFlop allows hits on downed characters and, with DownedHitsOnly
		/// false, still hits standing ones.
		/// </summary>
		private class BellyFlopState : SplitAttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.BellyFlop;
			public override string FallingSymbol => Symbols.BellyFlopFall;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class BellyFlopStateFallState : SplitFallAttackState
		{
			public override string Symbol => Symbols.BellyFlopFall;
			public override string LandingSymbol => Symbols.BellyFlopLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class BellyFlopStateLandState : SplitLandAttackState
		{
			public override string Symbol => Symbols.BellyFlopLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class BananaKnifeState : AttackState
		{
			public override byte BaseDamage => 5;
			public override string Symbol => Symbols.BananaKnife;
		}

		private class PopUpHammerState : AttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.PopUpHammer;
			public override bool CanCancel => true;
		}

		/// <summary>
		/// With DownedHitsOnly true, SkullStomp hits only downed characters.
		/// </summary>
		private class SkullStompState : AttackState
		{
			public override string Symbol => Symbols.SkullStomp;
			public override byte BaseDamage => 2;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => true;
		}

		/// <summary>
		/// Running start phase: no slide stop and no gravity; gravity returns in its fall and land
		/// states.
		/// </summary>
		private class RunningBellyFlopState : SplitRunningAttackState
		{
			public override byte BaseDamage => 5;
			public override string Symbol => Symbols.RunningBellyFlop;
			public override string FallingSymbol => Symbols.RunningBellyFlopFall;
			public override bool SlideStop => false;
			public override bool ApplyGravity => false;
			public override bool AllowDownedHits => true;
		}

		private class RunningBellyFlopStateFallState : SplitFallAttackState
		{
			public override string Symbol => Symbols.RunningBellyFlopFall;
			public override string LandingSymbol => Symbols.RunningBellyFlopLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class RunningBellyFlopStateLandState : SplitLandAttackState
		{
			public override string Symbol => Symbols.RunningBellyFlopLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		/// <summary>
		/// IWindmillCanRepeat is what keeps the lap counters alive when moving into this state or
		/// WindmillFallState; WindmillLandState lacks it and so ends the run.
		/// </summary>
		private class WindmillState : SplitSpecialRunningAttackState, IWindmillCanRepeat
		{
			public override byte BaseDamage => 2;
			public override byte Points => 7;
			public override string Symbol => Symbols.Windmill;
			public override string FallingSymbol => Symbols.WindmillFall;
			public override bool SlideStop => false;
			public override bool ApplyGravity => false;
			public override bool AllowDownedHits => true;
		}

		private class WindmillFallState : SplitFallAttackState, IWindmillCanRepeat
		{
			public override string Symbol => Symbols.WindmillFall;
			public override string LandingSymbol => Symbols.WindmillLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class WindmillLandState : SplitLandAttackState
		{
			public override string Symbol => Symbols.WindmillLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
			public override bool DownedHitsOnly => false;
		}

		private class CorkscrewState : AirAttackState
		{
			public override string Symbol => Symbols.Corkscrew;
		}

		private class GrappleButtState : GrappleAttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.GrappleButt;
		}

		private class GrappleSlamState : GrappleAttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.GrappleSlam;
		}

		/// <summary>
		/// Adds IAmAThrowingAttack to its interface list, unlike the other grapple attacks here.
		/// </summary>
		private class GrappleTossState : GrappleAttackState, IAmAThrowingAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.GrappleToss;
		}

		private class ChainsawWhipOutState : SpecialAttackState, IIgnoreMoveList
		{
			public override byte BaseDamage => 5;
			public override byte Points => 15;
			public override string Symbol => Symbols.ChainsawWhipOut;
		}

		private class ChainsawEndState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage => 5;
			public override string Symbol => Symbols.ChainsawEnd;
		}

		/// <summary>
		/// Blitz has no damage override, unlike the whip-out and end states around it.
		/// </summary>
		private class ChainsawBlitzState : AttackState
		{
			public override string Symbol => Symbols.ChainsawBlitz;
		}

		private class ChainsawFinaleState : SpecialAttackState
		{
			public override byte BaseDamage => 10;
			public override byte Points => 31;
			public override string Symbol => Symbols.ChainsawFinale;
		}

		/// <summary>
		/// The start of the grab deals no damage itself; its fall and land phases deal 2.
		/// </summary>
		private class AvengingGrabStartState : SplitSpecialAttackState, IIgnoreMoveList
		{
			public override byte Points => 31;
			public override byte BaseDamage => 0;
			public override string Symbol => Symbols.AvengingGrabStart;
			public override string FallingSymbol => Symbols.AvengingGrabStartFall;
			public override bool ApplyGravity => false;
		}

		private class AvengingGrabStartFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.AvengingGrabStartFall;
			public override string LandingSymbol => Symbols.AvengingGrabStartLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
		}

		private class AvengingGrabStartLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.AvengingGrabStartLand;
			public override bool AllowDownedHits => true;
		}

		/// <summary>
		/// Released automatically when done, and kept running even if the victim is defeated.
		/// </summary>
		private class AvengingGrabState : GrappleAttackState
		{
			public override byte BaseDamage => 2;
			public override string Symbol => Symbols.AvengingGrab;
			public override bool ReleaseWhenDone => true;
			public override bool InterruptedByVictimDefeat => false;
		}

		private class LawnDartState : SplitSpecialAttackState
		{
			public override byte Points => 31;
			public override byte BaseDamage => 10;
			public override string Symbol => Symbols.LawnDart;
			public override string FallingSymbol => Symbols.LawnDartFall;
			public override bool ApplyGravity => false;
			public override bool AllowDownedHits => true;
		}

		private class LawnDartFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage => 10;
			public override string Symbol => Symbols.LawnDartFall;
			public override string LandingSymbol => Symbols.LawnDartLand;
			public override bool ApplyGravity => true;
			public override bool AllowDownedHits => true;
		}

		private class LawnDartLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage => 10;
			public override string Symbol => Symbols.LawnDartLand;
			public override bool AllowDownedHits => true;
		}

		private class PaladinsThunderState : SpecialAttackState
		{
			public override string Symbol => Symbols.PaladinsThunder;
			public override byte Points => 31;
			public override byte BaseDamage => 10;
			public override bool CanCancel => true;
		}

		/// <summary>
		/// Public, unlike the other states; an instance of it is passed to the spawned Shark and
		/// checked by the draw and shadow code.
		/// </summary>
		public class SharkDriverStartState : SpecialAttackState
		{
			public override byte BaseDamage => 10;
			public override byte Points => 31;
			public override string Symbol => Symbols.SharkDriverStart;
			public override bool ApplyGravity => false;
		}

		/// <summary>
		/// Gravity is off, so vertical motion during the fall comes from MoveTryFallToGround in
		/// State_SharkDriverFall_Update.
		/// </summary>
		private class SharkDriverFallState : AttackState, ICantRespondToOutsideInput
		{
			public override string Symbol => Symbols.SharkDriverFall;
			public override bool ApplyGravity => false;
		}

		private class SharkDriverBounceState : AttackState, IIgnoreMoveList
		{
			public override string Symbol => Symbols.SharkDriverBounce;
		}

		/// <summary>
		/// Adds nothing to the base landing state; State_SharkDriverLand_BeginState supplies its
		/// animation.
		/// </summary>
		private class SharkDriverLandState : LandingState
		{
		}
		#endregion
	}
}
