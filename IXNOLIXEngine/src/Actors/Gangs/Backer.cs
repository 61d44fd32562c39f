/*
 * Implements an abstract fighter on the Evil team that shares one move table and several
 * story-mode behaviours across its subclasses. The constructor installs a combat controller and
 * starts idle. After that, `State_` methods whose names match the nested state classes supply the
 * begin, update, end and trigger logic for the kicks, grapples, arm-bar counter and suplex.
 * Outside arenas, a computer-controlled instance salutes once after landing. On defeat it may give
 * a player an inventory item, set a `storyProgress` flag for its subtype and cue follow-up lines.
 * Achievement hooks fire for interrupted salutes and for defeats by special moves.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Gangs
{
	/// <summary>
	/// Base for the fighters that set `backer*Defeated` flags; concrete subtypes supply animations
	/// and call `BackerSetupMoveTableInternal` with their own type.
	/// </summary>
	public abstract class Backer : Character
	{
		/// <summary>
		/// Set when a salute begins outside an arena, and checked on landing. A non-player instance
		/// therefore salutes at most once per level, while in arenas the flag never changes.
		/// </summary>
		private bool saluted = false;

		protected Backer(AnimationSet animationSet) : base(animationSet) { }

		/// <summary>
		/// The controller and team are assigned before entering `IdleState`, so the first state
		/// already sees an Evil combatant with a combat controller.
		/// </summary>
		protected Backer(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			this.controller = CharacterFactory.BuildCombatController(updateContext, this);
			this.team = Team.Evil;
			this.SetState<Ambulator.IdleState>(updateContext);
		}

		public override bool CanTaunt(UpdateContext updateContext)
		{
			return true;
		}

		/// <summary>
		/// Lets the taunt be chosen as a move only when a player controls this character.
		/// Computer-controlled instances reach `TauntAttemptState` only through
		/// `State_Landing_Update`.
		/// </summary>
		protected bool State_TauntAttempt_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return IsPlayer;
		}

		/// <summary>
		/// Keeps pulling the character to the ground every frame, and makes its decision only once
		/// the landing animation has finished.
		/// </summary>
		protected void State_Landing_Update(UpdateContext updateContext)
		{
			MoveTryFallToGround(updateContext);
			if (currentAnimation.Done)
			{
				// A salute needs all four conditions: computer-controlled, not an arena, not yet
				// saluted, and the story has not recorded Derrick as defeated. In any other case
				// the character goes straight back to its general state or a jump.
				if (!IsPlayer && !updateContext.GameState.currentLevelBehaviour.IsArena && !saluted && !updateContext.GameState.storyProgress.backerDerrickDefeated)
				{
					this.SetState<TauntAttemptState>(updateContext);
				}
				else
				{
					this.ReplaceWithGeneralStateOrJump(updateContext);
				}
			}
		}

		/// <summary>
		/// `saluted` is set at the start of the salute rather than at its end, so an interrupted
		/// salute still counts and is not retried on the next landing.
		/// </summary>
		private void State_TauntAttempt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (!updateContext.GameState.currentLevelBehaviour.IsArena)
			{
				saluted = true;
			}
			SetAnimation(new TagSet(Symbols.Salute), updateContext);
		}

		/// <summary>
		/// The salute cannot loop; when the Salute animation ends, the character returns to its
		/// general state.
		/// </summary>
		private void State_TauntAttempt_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				this.GoToGeneralState(updateContext);
			}
		}

		/// <summary>
		/// Reports an interrupted salute only outside arenas, only when the next state is a hurt
		/// state, and only when a damage source is known. It credits the player index of that
		/// source.
		/// </summary>
		private void State_TauntAttempt_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			if (!updateContext.GameState.currentLevelBehaviour.IsArena && nextState is IAmBeingHurt && lastDamageSource != null && updateContext.achievementTracker != null)
			{
				updateContext.achievementTracker.RegisterTauntAttemptInterrupted(lastDamageSource.GetPlayerIndex(), Type);
			}
		}

		/// <summary>
		/// 90 is also the charge length given to the arm-bar charge move in the move table.
		/// </summary>
		protected override int ChargePunchTime
		{
			get { return 90; }
		}

		protected override void FlashTick(UpdateContext updateContext)
		{
			FlashTickPunch(updateContext);
		}

		/// <summary>
		/// In arena, player-controlled or post-Derrick cases, only the base dialogue plays. The
		/// story branch below adds item rewards and flags.
		/// </summary>
		protected override void CueDefeatedDialogue(UpdateContext updateContext)
		{
			if (IsPlayer || updateContext.GameState.currentLevelBehaviour.IsArena || updateContext.GameState.storyProgress.backerDerrickDefeated)
			{
				base.CueDefeatedDialogue(updateContext);
			}
			else
			{
				// Pending dialogue is cleared first, so the defeat lines from the base call and
				// the item announcement are not queued behind older speech.
				updateContext.GameState.dialogue.Clear();
				base.CueDefeatedDialogue(updateContext);
				// Derrick never awards the item or sets a defeat flag here; `BackerWasDefeated`
				// has no Derrick branch either.
				if (!(this is Derrick))
				{
					bool found = false;
					Character lastDamageMe = this.lastDamageSource;
					// The player who dealt the last damage gets first claim, provided their
					// controller reports room in the inventory.
					if (lastDamageMe != null && lastDamageMe.IsPlayer)
					{
						PlayerController playerController = (PlayerController)lastDamageMe.controller;
						if (playerController.CanAddInventory)
						{
							// Adds a Story-type shop item with id 0, then announces it using the
							// player's name and the DogTags name string.
							playerController.AddInventory(updateContext, ShopType.Story, 0);
							found = true;
							string name = updateContext.GetSingleString(new TagSet(Symbols.DogTags, Symbols.Name));
							string sentence = updateContext.GetRandomString(Symbols.ShopPurchaseFound);
							Speaker.Sentence(updateContext, sentence, lastDamageMe.Name, name, true, true, false, lastDamageMe);
						}
					}
					// Fallback: the first player in `updateContext.players` order with inventory
					// room gets the item. The `break` ensures only one player receives it.
					if (!found)
					{
						foreach (Character player in updateContext.players)
						{
							PlayerController playerController = (PlayerController)player.controller;
							if (playerController.CanAddInventory)
							{
								playerController.AddInventory(updateContext, ShopType.Story, 0);
								found = true;
								string name = updateContext.GetSingleString(new TagSet(Symbols.DogTags, Symbols.Name));
								string sentence = updateContext.GetRandomString(Symbols.ShopPurchaseFound);
								Speaker.Sentence(updateContext, sentence, player.Name, name, true, true, false, player);
								break;
							}
						}
					}
					// The defeat flag and the Derrick cue depend on an item having been handed
					// out. If every player is full, only the not-enough-slots line plays and the
					// story flag stays unset, so this backer's defeat is not recorded.
					if (found)
					{
						this.BackerWasDefeated(updateContext);
						if (updateContext.GameState.storyProgress.ShouldDerrickAppear)
						{
							updateContext.GameState.currentLevelBehaviour.CueLinesToRandomPlayers(updateContext, new TagSet(Symbols.DogTags, Symbols.Defeated), null, true);
						}
					}
					else
					{
						Speaker.Sentence(updateContext, updateContext.GetRandomString(Symbols.DogTagsNotEnoughSlots), null, null, true, true, false, null);
					}
				}
			}
		}

		/// <summary>
		/// Maps the runtime subtype to its story flag. A subtype with no branch here sets nothing.
		/// </summary>
		private void BackerWasDefeated(UpdateContext updateContext)
		{
			if (this is Mel)
			{
				updateContext.GameState.storyProgress.backerMelDefeated = true;
			}
			else if (this is Lawrence)
			{
				updateContext.GameState.storyProgress.backerLawrenceDefeated = true;
			}
			else if (this is Danny)
			{
				updateContext.GameState.storyProgress.backerDannyDefeated = true;
			}
			else if (this is Dallaria)
			{
				updateContext.GameState.storyProgress.backerDallariaDefeated = true;
			}
			else if (this is Kevin)
			{
				updateContext.GameState.storyProgress.backerKevinDefeated = true;
			}
			else if (this is John)
			{
				updateContext.GameState.storyProgress.backerJohnDefeated = true;
			}
		}

		/// <summary>
		/// Runs after the base damage handling, so `stamina` and `lastDamageSource` already reflect
		/// this hit. Zero stamina is treated as the defeat that earns the special-move achievement.
		/// </summary>
		public override void TakeDamage(UpdateContext updateContext, short damage, Actor attacker, bool knockDownOnDefeat)
		{
			base.TakeDamage(updateContext, damage, attacker, knockDownOnDefeat);
			if (!updateContext.GameState.currentLevelBehaviour.IsArena && lastDamageSource != null && stamina == 0 && WasHitBySpecialAttack() && updateContext.achievementTracker != null)
			{
				updateContext.achievementTracker.RegisterDefeatedBackerWithSpecialMove(lastDamageSource.GetPlayerIndex(), Type);
			}
		}

		/// <summary>
		/// Builds the move table shared by every subtype `T`. Grapple punch or kick performs the
		/// clutch. Grounded special starts the suplex, and Up+Special does the Bravo Flip. Kick,
		/// Kick, Kick chains WeakKick, WeakKick, FrontKick. Punch then Kick chains KnifeChop into
		/// FrontKick. Running and airborne punch or kick map to the knee and clothesline. Holding
		/// Punch for 90 starts the arm-bar counter.
		/// </summary>
		protected static MoveTable BackerSetupMoveTableInternal<T>(out MoveTable moveTable) where T : Backer
		{
			MoveTableBuilder<T> builder = new MoveTableBuilder<T>(out moveTable);

			MoveTableAddStandardMoves<T>(builder);

			builder.Add<BackerClutchState>(MoveFlags.GrappleBoth, PlayerButton.Punch, Byte.MaxValue);
			builder.Add<BackerClutchState>(MoveFlags.GrappleBoth, PlayerButton.Kick, Byte.MaxValue);

			MoveSequencer<T> sequencer = builder.CreateSequencer(MoveFlags.Grounded, Byte.MaxValue);
			sequencer.Sequence<FlashpointSuplexStartState>(PlayerButton.Special);
			sequencer.Sequence<BravoFlipState>(Combine(PlayerButton.Up, PlayerButton.Special));
			// Each `Sequence` call returns the sequencer for the next press, which is how the
			// three-kick chain is built one step at a time.
			MoveSequencer<T> kickSequencer = sequencer.Sequence<WeakKickState>(PlayerButton.Kick);
			MoveSequencer<T> weakSequencer = kickSequencer.Sequence<WeakKickState>(PlayerButton.Kick);
			weakSequencer.Sequence<FrontKickState>(PlayerButton.Kick);
			MoveSequencer<T> knifeSequencer = sequencer.Sequence<KnifeChopState>(PlayerButton.Punch);
			knifeSequencer.Sequence<FrontKickState>(PlayerButton.Kick);
			// This is an exact type comparison, so only a table built for `Derrick` itself gains
			// Right+Special Knife Edge; other subtypes never get it.
			if (typeof(T) == typeof(Derrick))
			{
				sequencer.Sequence<KnifeEdgeState>(Combine(PlayerButton.Right, PlayerButton.Special));
			}

			MoveTableAddGroundPound<T>(builder);

			MoveSequencer<T> runSequencer = builder.CreateSequencer(MoveFlags.Running, Byte.MaxValue);
			runSequencer.Sequence<RussianKneeState>(PlayerButton.Punch);
			runSequencer.Sequence<RussianKneeState>(PlayerButton.Kick);

			MoveSequencer<T> airSequencer = builder.CreateSequencer(MoveFlags.Airborne, Byte.MaxValue);
			airSequencer.Sequence<JumpingClotheslineState>(PlayerButton.Punch);
			airSequencer.Sequence<JumpingClotheslineState>(PlayerButton.Kick);

			builder.AddChargeMove<ArmBarReversalStartState>(MoveFlags.Grounded, PlayerButton.Punch, 90);

			return moveTable;
		}

		private void State_WeakKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.WeakKick);
		}

		private void State_FrontKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.FrontKick);
		}

		private void State_KnifeChop_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.KnifeChop);
		}

		private void State_BackerClutch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<BackerClutchVictimState>(updateContext, new TagSet(Symbols.BackerClutch));
		}

		/// <summary>
		/// Releases the hold when the animation emits ThrowRelease; if the held actor is not a
		/// `Character`, nothing happens.
		/// </summary>
		private void State_BackerClutch_AnimationTriggers(List<String> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character victim = HeldActor as Character;
				if (victim != null)
				{
					this.ReleaseHoldOn(updateContext, victim);
				}
			}
		}

		/// <summary>
		/// The hit records are cleared on entry, so the counter check in `EndState` reacts only to
		/// a hit taken during this stance.
		/// </summary>
		private void State_ArmBarReversalStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			State_SpecialAttack_BeginState(updateContext, previousState);
			lastHitBy = null;
			lastDamageSource = null;
		}

		/// <summary>
		/// If the stance runs its whole animation without being hit, the character drops into
		/// `TiredState`. That is the cost of a missed counter.
		/// </summary>
		private void State_ArmBarReversalStart_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				this.SetState<TiredState>(updateContext);
			}
			else
			{
				State_SpecialAttack_Update(updateContext);
			}
		}

		/// <summary>
		/// The counter fires only when the same character both hit and damaged this one during the
		/// stance, and the stance is ending in a hurt or knockdown state. That attacker must also
		/// be within Z range and within the X reach. With `physicsStartX` 10 and `physicsEndX` 30,
		/// for example, the reach is 2*30-10 = 50.
		/// </summary>
		private void State_ArmBarReversalStart_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			State_SplitSpecialAttack_EndState(updateContext, nextState);
			if (lastDamageSource != null && lastHitBy == lastDamageSource)
			{
				if (nextState is IAmBeingHurt || nextState is IAmBeingKnockedDown)
				{
					int twiceAttackEndX = 2 * animationSet.physicsEndX - animationSet.physicsStartX;
					bool inZRange = lastDamageSource.IsInAttackZRangeOf(this);
					if (inZRange && NavigationHelpers.IsWithinXRangeOf(lastDamageSource.position, position, twiceAttackEndX))
					{
						// The attacker is grabbed and both hit records are cleared before
						// switching. This leaves the attacker off this character's damage-source
						// fields while the reversal runs, and it replaces the hurt state that was
						// about to start.
						AcquireHoldOn(updateContext, lastDamageSource);
						lastHitBy = null;
						lastDamageSource = null;
						this.SetState<ArmBarReversalState>(updateContext);
					}
				}
			}
		}

		private void State_ArmBarReversal_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<ArmBarReversalVictimState>(updateContext, new TagSet(Symbols.ArmBarReversal));
		}

		private void State_ArmBarReversal_AnimationTriggers(List<String> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character victim = HeldActor as Character;
				if (victim != null)
				{
					this.ReleaseHoldOn(updateContext, victim);
				}
			}
		}

		/// <summary>
		/// The grab is attempted only on the GrabCharacter trigger. A successful grab continues
		/// into the full suplex, and a miss plays the fail animation.
		/// </summary>
		private void State_FlashpointSuplexStart_AnimationTriggers(List<String> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				Character grabbed = TryGrabCharacter(updateContext);
				if (grabbed != null)
				{
					this.SetState<FlashpointSuplexState>(updateContext);
				}
				else
				{
					this.SetState<FlashpointSuplexFailState>(updateContext);
				}
			}
		}

		/// <summary>
		/// Runs the ordinary attack update every frame and leaves once the fail animation finishes.
		/// </summary>
		private void State_FlashpointSuplexFail_Update(UpdateContext updateContext)
		{
			State_Attack_Update(updateContext);
			if (currentAnimation.Done)
			{
				this.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		private void State_FlashpointSuplex_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<FlashpointSuplexVictimState>(updateContext, new TagSet(Symbols.FlashpointSuplex));
		}

		private void State_FlashpointSuplex_AnimationTriggers(List<String> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character victim = HeldActor as Character;
				if (victim != null)
				{
					this.ReleaseHoldOn(updateContext, victim);
				}
			}
		}

		private void State_KnifeEdge_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.KnifeEdge);
		}

		/// <summary>
		/// Base damage values in this file: weak kick and knife chop 2, most others 5, Knife Edge
		/// 10.
		/// </summary>
		protected class WeakKickState : AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override String Symbol
			{
				get { return Symbols.WeakKick; }
			}
		}

		protected class FrontKickState : AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.FrontKick; }
			}
		}

		protected class KnifeChopState : AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override String Symbol
			{
				get { return Symbols.KnifeChop; }
			}
		}

		/// <summary>
		/// This is the first part of a three-state chain. `FallingSymbol` names
		/// `RussianKneeFallState`, whose `LandingSymbol` names `RussianKneeLandState`. Gravity is
		/// off during this part and turned on in the fall.
		/// </summary>
		protected class RussianKneeState : SplitRunningAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override Boolean ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override Boolean SlideStop
			{
				get
				{
					return false;
				}
			}

			public override String Symbol
			{
				get { return Symbols.RussianKnee; }
			}

			public override String FallingSymbol
			{
				get { return Symbols.RussianKneeFall; }
			}
		}

		private class RussianKneeFallState : SplitFallAttackState
		{
			public override String Symbol
			{
				get { return Symbols.RussianKneeFall; }
			}

			public override String LandingSymbol
			{
				get { return Symbols.RussianKneeLand; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		private class RussianKneeLandState : SplitLandAttackState
		{
			public override String Symbol
			{
				get { return Symbols.RussianKneeLand; }
			}
		}

		protected class JumpingClotheslineState : AirAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.JumpingClothesline; }
			}
		}

		/// <summary>
		/// Like the other grapples here, it releases the victim when done and is not cut short by a
		/// release. `ThrowRelease` triggers may also release the victim earlier.
		/// </summary>
		private class BackerClutchState : GrappleAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.BackerClutch; }
			}

			public override Boolean ReleaseWhenDone
			{
				get { return true; }
			}

			public override Boolean InterruptedByRelease
			{
				get { return false; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		/// <summary>
		/// This is the counter stance reached only from the charge move. It scores 15 points and is
		/// interrupted by gravity.
		/// </summary>
		private class ArmBarReversalStartState : SpecialAttackState, IIgnoreMoveList
		{
			public override String Symbol
			{
				get { return Symbols.ArmBarReversalStart; }
			}

			public override byte Points
			{
				get { return 15; }
			}

			public override Boolean InterruptedByGravity
			{
				get { return true; }
			}
		}

		private class ArmBarReversalState : GrappleAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.ArmBarReversal; }
			}

			public override Boolean ReleaseWhenDone
			{
				get { return true; }
			}

			public override Boolean InterruptedByRelease
			{
				get { return false; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		private class FlashpointSuplexStartState : SpecialAttackState, IIgnoreMoveList
		{
			public override String Symbol
			{
				get { return Symbols.FlashpointSuplexStart; }
			}

			public override byte Points
			{
				get { return 15; }
			}

			public override Boolean InterruptedByGravity
			{
				get { return true; }
			}
		}

		/// <summary>
		/// The character is locked in the whiff animation without responding to outside input until
		/// `State_FlashpointSuplexFail_Update` exits it.
		/// </summary>
		private class FlashpointSuplexFailState : AttackState, ICantRespondToOutsideInput, IIgnoreMoveList
		{
			public override String Symbol
			{
				get { return Symbols.FlashpointSuplexFail; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		private class FlashpointSuplexState : GrappleAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.FlashpointSuplex; }
			}

			public override Boolean ReleaseWhenDone
			{
				get { return true; }
			}

			public override Boolean InterruptedByRelease
			{
				get { return false; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		/// <summary>
		/// This is a cancelable special worth 15 points. Like the knee, it hands off to a falling
		/// and then a landing state through its symbols.
		/// </summary>
		protected class BravoFlipState : SplitSpecialAttackState
		{
			public override byte Points
			{
				get
				{
					return 15;
				}
			}

			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override String Symbol
			{
				get { return Symbols.BravoFlip; }
			}

			public override String FallingSymbol
			{
				get { return Symbols.BravoFlipFall; }
			}

			public override Boolean CanCancel
			{
				get { return true; }
			}

			public override Boolean ApplyGravity
			{
				get { return false; }
			}
		}

		private class BravoFlipFallState : SplitSpecialAttackFallState
		{
			public override String Symbol
			{
				get { return Symbols.BravoFlipFall; }
			}

			public override String LandingSymbol
			{
				get { return Symbols.BravoFlipLand; }
			}

			public override Boolean ApplyGravity
			{
				get { return true; }
			}
		}

		private class BravoFlipLandState : SplitSpecialAttackLandState
		{
			public override String Symbol
			{
				get { return Symbols.BravoFlipLand; }
			}
		}

		/// <summary>
		/// At 31 points and 10 damage it is the strongest move here, added to the table only for
		/// `Derrick`.
		/// </summary>
		private class KnifeEdgeState : SpecialAttackState
		{
			public override byte Points
			{
				get
				{
					return 31;
				}
			}

			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override String Symbol
			{
				get { return Symbols.KnifeEdge; }
			}

			public override Boolean CanCancel
			{
				get { return true; }
			}
		}
	}
}
