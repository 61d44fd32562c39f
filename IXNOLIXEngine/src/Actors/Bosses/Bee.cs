/*
 * Defines the shared behaviour of the bee boss characters: the move table each concrete bee
 * builds, the handler methods for their kick, jump, Scissor Exploder and Boston Crab states, and
 * the nested attack state classes those moves use. The state classes link their phases through
 * symbols: a start state names its falling symbol, and the fall state names its landing symbol.
 * The Scissor Exploder runs as a chain of grapple states, each with a paired victim state. When a
 * boss bee is defeated in act 2 or later, it waits until no bee has health left and then cues
 * paired dialogue for the purple and pink bees once, tracked by stopBit on both.
 */
using System;
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Bosses
{
	public abstract class Bee : Character, IAnimalWhisperer
	{
        /// <summary>
        /// Set on both the purple and pink bee once the defeat-dialogue block runs, so later calls
        /// on either bee cue no further lines.
        /// </summary>
        private bool stopBit;

		/// <summary>
		/// Every bee can double jump, whatever its subclass.
		/// </summary>
		public override bool CanDoubleJump
		{
			get { return true; }
		}

		protected Bee(AnimationSet animationSet)
			: base(animationSet)
		{ }

		protected Bee(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{ }

		/// <summary>
		/// Bees skip any entrance animation and go straight into TalkingState.
		/// </summary>
		private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetState<TalkingState>(updateContext);
		}


        /// <summary>
        /// Non-boss bees, or boss bees before act 2, use the base dialogue. Otherwise the method
        /// waits for the last bee to fall, finds both halves of the purple/pink pair (creating one
        /// if missing), and cues their shared lines once.
        /// </summary>
        protected override void CueDefeatedDialogue(UpdateContext updateContext)
        {
            if (!IsBoss)
            {
                base.CueDefeatedDialogue(updateContext);
                return;
            }

            if (updateContext.GameState.storyProgress.Act < 2)
            {
                base.CueDefeatedDialogue(updateContext);
                return;
            }

            // Counts every Bee in the actor list that still has health, including this one. If any
            // survivor remains, the method returns early, so the pair's lines wait until all bees
            // are down.
            int count = 0;
            foreach (Actor a in updateContext.GameState.actors)
            {
                Bee b = a as Bee;
                if (b != null && !b.HasNoHealth)
                {
                    count++;
                }
            }

            if (count > 0)
            {
                return;
            }

            // Returns before stopBit is set, so a later call made when a player exists can still
            // cue the lines.
            Character p = LevelBehaviour.GetFirstPlayer(updateContext);
            if (p == null)
            {
                return;
            }

            // Whichever of the pair this bee is, it is cast into its own slot, and the partner is
            // fetched from the level behaviour. For example, a defeated PurpleBee with no PinkBee
            // present gets a new PinkBee at Position.Zero, so both lines have a speaker.
            PurpleBee purple = null;
            PinkBee pink = null;
            if (this is PurpleBee)
            {
                pink = updateContext.GameState.currentLevelBehaviour.GetActor<PinkBee>(updateContext, true);
                if (pink == null)
                {
                    pink = PinkBee.Create(updateContext, Position.Zero, ControllerType.Docile, Team.Evil);
                    purple = (PurpleBee)this;
                }
                else
                {
                    purple = (PurpleBee)this;
                }
            }

            if (this is PinkBee)
            {
                purple = updateContext.GameState.currentLevelBehaviour.GetActor<PurpleBee>(updateContext, true);
                if (purple == null)
                {
                    purple = PurpleBee.Create(updateContext, Position.Zero, ControllerType.Docile, Team.Evil);
                    pink = (PinkBee)this;
                }
                else
                {
                    pink = (PinkBee)this;
                }
            }



            // Both flags are checked because either bee may have been the one whose earlier call
            // set them.
            if (!purple.stopBit && !pink.stopBit)
            {
                // On the first defeat, both forest flags are still false. The else branch plays
                // the Hurt One/Two lines with purple first, then marks both bees as defeated in
                // the forest. Any later defeat plays the Vanquished One/Two lines with pink first.
                if (updateContext.GameState.storyProgress.pinkBeeDefeatedInForest && updateContext.GameState.storyProgress.purpleBeeDefeatedInForest)
                {
                    LevelBehaviour.CueLines<PinkBee>(updateContext, pink, new TagSet(new string[] { Symbols.Bees, Symbols.Hurt, Symbols.Vanquished, Symbols.One }), p, true);
                    LevelBehaviour.CueLines<PurpleBee>(updateContext, purple, new TagSet(new string[] { Symbols.Bees, Symbols.Hurt, Symbols.Vanquished, Symbols.Two }), p, true);
                }
                else
                {
                    LevelBehaviour.CueLines<PurpleBee>(updateContext, purple, new TagSet(new string[] { Symbols.Bees, Symbols.Hurt, Symbols.One }), p, true);
                    LevelBehaviour.CueLines<PinkBee>(updateContext, pink, new TagSet(new string[] { Symbols.Bees, Symbols.Hurt, Symbols.Two }), p, true);
                    updateContext.GameState.storyProgress.pinkBeeDefeatedInForest = true;
                    updateContext.GameState.storyProgress.purpleBeeDefeatedInForest = true;
                }
            }
            // Both flags are set whether or not lines were cued just now, so the pair speaks at
            // most once.
            purple.stopBit = true;
            pink.stopBit = true;
        }

		/// <summary>
		/// Builds the move table for the concrete bee type T. The builder fills moveTable through
		/// its out parameter, and the same table is returned. Grappled slaps come first, then the
		/// grounded, Boston Crab, running and airborne moves.
		/// </summary>
		protected static MoveTable BeeSetupMoveTableInternal<T>(out MoveTable moveTable) where T : Bee
		{
			MoveTableBuilder<T> builder = new MoveTableBuilder<T>(out moveTable);
			MoveTableAddStandardMoves<T>(builder);
			builder.Add<SlapState>(MoveFlags.GrappleBoth, PlayerButton.Punch, byte.MaxValue, null, null, null);
			builder.Add<SlapState>(MoveFlags.GrappleBoth, PlayerButton.Kick, byte.MaxValue, null, null, null);
			MoveSequencer<T> moveSequencer = builder.CreateSequencer(MoveFlags.Grounded, byte.MaxValue);
			// The type checks are exact, so only T equal to PurpleBee or PinkBee gets a
			// plain-Special megaton move. Any other T, including a subclass, gets none.
			if (typeof(T) == typeof(PurpleBee))
			{
				moveSequencer.Sequence<PurpleBee.MegatonKickState>(PlayerButton.Special);
			}
			if (typeof(T) == typeof(PinkBee))
			{
				moveSequencer.Sequence<PinkBee.MegatonClotheslineState>(PlayerButton.Special);
			}
			moveSequencer.Sequence<KickState>(PlayerButton.Kick);
			moveSequencer.Sequence<SlapState>(PlayerButton.Punch);
			// Direction-plus-Special inputs choose the Comet Drop (up) and the Scissor Exploder
			// grab (right).
			moveSequencer.Sequence<CometDropState>(Combine(PlayerButton.Up, PlayerButton.Special));
			moveSequencer.Sequence<ScissorExploderGrabState>(Combine(PlayerButton.Right, PlayerButton.Special));
			// The crab start needs a downed target. The crab proper can only follow from
			// BostonCrabStartState once its animation is done, while grappling from the front or
			// back.
			builder.Add<BostonCrabStartState>(MoveFlags.Grounded | MoveFlags.HintRequireDownedCharacter, PlayerButton.Punch, byte.MaxValue, null, null, null);
			builder.Add<BostonCrabState>(MoveFlags.State | MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.CurrentAnimationDone, PlayerButton.Punch, byte.MaxValue, typeof(BostonCrabStartState), null, null);
			// Running and airborne moves each get their own sequencer, keyed by movement flags
			// rather than by grounded state.
			MoveSequencer<T> moveSequencer3 = builder.CreateSequencer(MoveFlags.Running, byte.MaxValue);
			moveSequencer3.Sequence<TorpedoState>(PlayerButton.Punch);
			moveSequencer3.Sequence<CrescentKickState>(PlayerButton.Kick);
			MoveSequencer<T> moveSequencer4 = builder.CreateSequencer(MoveFlags.Airborne, byte.MaxValue);
			moveSequencer4.Sequence<JumpPunchState>(PlayerButton.Punch);
			moveSequencer4.Sequence<JumpKickState>(PlayerButton.Kick);
			return moveTable;
		}

		private void State_Kick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Kick);
		}

		private void State_JumpPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpPunch);
		}

		private void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpKick);
		}

		/// <summary>
		/// After the common special-attack setup, the bee is lifted 8 units vertically through the
		/// physics system, which may stop it short. The position is updated by reference.
		/// </summary>
		public void State_ScissorExploderGrab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			State_SpecialAttack_BeginState(updateContext, previousState);
			CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, this);
			int distance = 8;
			CharacterPhysics.TryMoveVertical(ref physicsInfo, updateContext.physics, distance, ref position, false);
		}

		/// <summary>
		/// Grab triggers are checked in both the grab and grab-fall states, so the grab can connect
		/// while rising or falling.
		/// </summary>
		private void State_ScissorExploderGrab_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			TryToScissor(triggers, updateContext);
		}

		private void State_ScissorExploderGrabFall_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			TryToScissor(triggers, updateContext);
		}

		/// <summary>
		/// On a GrabCharacter trigger, a successful grab moves the bee and its victim into matching
		/// ScissorExploder states together. A miss leaves the current state running.
		/// </summary>
		private void TryToScissor(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				Character target = TryGrabCharacter(updateContext, false, false);
				if (target != null)
				{
					SetState<ScissorExploderState>(updateContext);
					target.SetState<ScissorExploderVictimState>(updateContext);
				}
			}
		}

		/// <summary>
		/// The Scissor Exploder chain runs Exploder, then Fall once its animation ends, then Land
		/// on touching ground, then a general state or jump when Land finishes. Each begin step
		/// plays the matching victim state through ExecuteGrapple.
		/// </summary>
		protected void State_ScissorExploder_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<ScissorExploderVictimState>(updateContext, new TagSet
			{
				Symbols.ScissorExploder
			});
		}

		private void State_ScissorExploder_Update(UpdateContext updateContext)
		{
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done)
			{
				SetState<ScissorExploderFallState>(updateContext);
			}
		}

		private void State_ScissorExploderFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<ScissorExploderVictimFallState>(updateContext, new TagSet
			{
				Symbols.ScissorExploderFall
			});
		}

		/// <summary>
		/// Unlike the other phases, the fall ends on contact with the ground rather than when the
		/// animation finishes.
		/// </summary>
		private void State_ScissorExploderFall_Update(UpdateContext updateContext)
		{
			State_GrappleAttack_Update(updateContext);
			if (OnGround)
			{
				SetState<ScissorExploderLandState>(updateContext);
			}
		}

		private void State_ScissorExploderLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<ScissorExploderVictimLandState>(updateContext, new TagSet
			{
				Symbols.ScissorExploderLand
			});
		}

		private void State_ScissorExploderLand_Update(UpdateContext updateContext)
		{
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// On ThrowRelease, the held character is let go and turned to face the other way.
		/// ScissorExploderLandState sets InterruptedByRelease to false alongside this release.
		/// </summary>
		private void State_ScissorExploderLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				Character character = HeldActor as Character;
				if (character != null)
				{
					ReleaseHoldOn(updateContext, character);
					character.facingLeft = !character.facingLeft;
				}
			}
		}

		/// <summary>
		/// Looks for a downed character within feet range of the bee. The victim list is left
		/// untouched when none is found.
		/// </summary>
		private void State_BostonCrabStart_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
		{
			Character target = FindGrabCharacter(updateContext, Symbols.BostonCrabStart, null, true, true, GrabRangeFlags.DownedFeet);
			if (target != null)
			{
				moveVictimList.Add(target);
			}
		}

		/// <summary>
		/// A new hold is taken on the first found victim only when the bee is not already holding a
		/// Character. Re-entering this state from BostonCrab keeps the existing hold, while a fresh
		/// start relies on moveVictimList having an entry.
		/// </summary>
		public void State_BostonCrabStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (HeldActor as Character == null)
			{
				AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
			}
			ExecuteGrapple<BostonCrabStartVictimState>(updateContext, new TagSet
			{
				Symbols.BostonCrabStart
			});
		}

		public void State_BostonCrab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<BostonCrabVictimState>(updateContext, new TagSet
			{
				Symbols.BostonCrab
			});
		}

		/// <summary>
		/// When the crab animation ends, the bee drops back to the start state and returns before
		/// the grapple update for that tick. Pressing Punch again can then re-enter the crab.
		/// </summary>
		public void State_BostonCrab_Update(UpdateContext updateContext)
		{
			if (currentAnimation.Done)
			{
				SetState<BostonCrabStartState>(updateContext);
				// The start animation jumps to its final frame instead of replaying the lead-in.
				// This final frame is the point the CurrentAnimationDone requirement on
				// BostonCrabState checks.
				currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
				return;
			}
			State_GrappleAttack_Update(updateContext);
		}

		public class KickState : AttackState
		{
			public override string Symbol
			{
				get { return Symbols.Kick; }
			}

			public override byte BaseDamage
			{
				get { return 2; }
			}
		}

		/// <summary>
		/// SlapState is used both for the grappled Punch/Kick moves and for the grounded Punch
		/// sequence.
		/// </summary>
		public class SlapState : AttackState
		{
			public override string Symbol
			{
				get { return Symbols.Slap; }
			}

			public override byte BaseDamage
			{
				get { return 5; }
			}
		}

		protected class JumpPunchState : AirAttackState
		{
			public override string Symbol
			{
				get { return Symbols.JumpPunch; }
			}

			public override byte BaseDamage
			{
				get { return 2; }
			}
		}

		protected class JumpKickState : AirAttackState
		{
			public override string Symbol
			{
				get { return Symbols.JumpKick; }
			}

			public override byte BaseDamage
			{
				get { return 5; }
			}
		}

		/// <summary>
		/// Runs without gravity or a slide stop. It then hands over to CrescentKickFallState
		/// through FallingSymbol, which lands into CrescentKickLandState through LandingSymbol.
		/// </summary>
		protected class CrescentKickState : SplitRunningAttackState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.CrescentKick; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}

			public override bool SlideStop
			{
				get { return false; }
			}

            public override string FallingSymbol
			{
				get { return Symbols.CrescentKickFall; }
			}
		}

		private class CrescentKickFallState : SplitFallAttackState
		{
			public override string Symbol
			{
				get { return Symbols.CrescentKickFall; }
			}

			public override string LandingSymbol
			{
				get { return Symbols.CrescentKickLand; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}
		}

		private class CrescentKickLandState : SplitLandAttackState
		{
			public override string Symbol
			{
				get { return Symbols.CrescentKickLand; }
			}
		}

		/// <summary>
		/// Follows the same running, fall, land chain as the crescent kick, with the Torpedo
		/// symbols.
		/// </summary>
		protected class TorpedoState : SplitRunningAttackState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.Torpedo; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}

			public override bool SlideStop
			{
				get { return false; }
			}

            public override string FallingSymbol
			{
				get { return Symbols.TorpedoFall; }
			}
		}

		private class TorpedoFallState : SplitFallAttackState
		{
			public override string Symbol
			{
				get { return Symbols.TorpedoFall; }
			}

			public override string LandingSymbol
			{
				get { return Symbols.TorpedoLand; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}
		}

		private class TorpedoLandState : SplitLandAttackState
		{
			public override string Symbol
			{
				get { return Symbols.TorpedoLand; }
			}
		}

		/// <summary>
		/// Sets no damage of its own. The 10-point hits come from the ScissorExploder grapple
		/// states that follow a successful grab.
		/// </summary>
		protected class ScissorExploderGrabState : SplitSpecialAttackState, IIgnoreMoveList
		{
			public override byte Points
			{
				get { return 31; }
			}

			public override string Symbol
			{
				get { return Symbols.ScissorExploderGrab; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}

            public override string FallingSymbol
			{
				get { return Symbols.ScissorExploderGrabFall; }
			}
		}

		private class ScissorExploderGrabFallState : SplitFallAttackState
		{
			public override string Symbol
			{
				get { return Symbols.ScissorExploderGrabFall; }
			}

			public override string LandingSymbol
			{
				get { return Symbols.ScissorExploderGrabLand; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}
		}

		private class ScissorExploderGrabLandState : SplitLandAttackState
		{
			public override string Symbol
			{
				get { return Symbols.ScissorExploderGrabLand; }
			}
		}

		/// <summary>
		/// As a grapple state, it takes its split-move role from the IAmASplitMove interfaces, so
		/// FallingSymbol is a plain property rather than an override.
		/// </summary>
		private class ScissorExploderState : GrappleAttackState, IAmASplitMove, IAmASplitMoveStart
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.ScissorExploder; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}

			public string FallingSymbol
			{
				get { return Symbols.ScissorExploderFall; }
			}
		}

		private class ScissorExploderFallState : GrappleAttackState, IAmASplitMove, IAmASplitMoveFall
		{
			public override byte BaseDamage
			{
                get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.ScissorExploderFall; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}

			public string LandingSymbol
			{
				get { return Symbols.ScissorExploderLand; }
			}
		}

		private class ScissorExploderLandState : GrappleAttackState, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.ScissorExploderLand; }
			}

			public override bool InterruptedByRelease
			{
				get { return false; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}
		}

		/// <summary>
		/// Both crab states deal 2 damage and keep gravity on while grappling.
		/// </summary>
		protected class BostonCrabStartState : GrappleAttackState, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override string Symbol
			{
				get { return Symbols.BostonCrabStart; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}
		}

		protected class BostonCrabState : GrappleAttackState, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}

			public override string Symbol
			{
				get { return Symbols.BostonCrabStart; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}
		}

		/// <summary>
		/// The Comet Drop can hit downed characters in every phase. It deals 10 at the start and 5
		/// in the fall and landing, and only the start phase can be cancelled.
		/// </summary>
		protected class CometDropState : SplitSpecialAttackState
		{
			public override byte Points
			{
				get { return 31; }
			}

			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get { return Symbols.CometDrop; }
			}

            public override string FallingSymbol
			{
				get { return Symbols.CometDropFall; }
			}

			public override bool ApplyGravity
			{
				get { return false; }
			}

			public override bool AllowDownedHits
			{
				get { return true; }
			}

			public override bool CanCancel
			{
				get { return true; }
			}
		}

		private class CometDropFallState : SplitSpecialAttackFallState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.CometDropFall; }
			}

			public override string LandingSymbol
			{
				get { return Symbols.CometDropLand; }
			}

			public override bool ApplyGravity
			{
				get { return true; }
			}

			public override bool AllowDownedHits
			{
				get { return true; }
			}
		}

		private class CometDropLandState : SplitSpecialAttackLandState
		{
			public override byte BaseDamage
			{
				get { return 5; }
			}

			public override string Symbol
			{
				get { return Symbols.CometDropLand; }
			}

			public override bool AllowDownedHits
			{
				get { return true; }
			}
		}
	}
}
