/*
 * Implements the Chris fighter: nested attack-state classes supply damage, points and animation
 * symbols, a static move table binds inputs to them, and StateMethod-tagged methods handle begin,
 * update, trigger, prediction and end events. Base attacks redirect to an angry tier while IsAngry
 * holds, and some can be promoted to a charged tier on the Charge trigger. Anger lives in the
 * animation set itself: Update starts BecomeAngryState once stamina drops to half of max power,
 * the end of that state swaps in the angry set, and BecomeNotAngry restores the calm set after a
 * timeout or after Ultimate Fury. Bulldog, Headbomb and Wrecking Ball chain grapple states through
 * triggers, finished animations and ground contact.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;

namespace IXNOLIX.Engine.Actors.Heroes
{
	/// <summary>
	/// A character whose attack states are the nested classes below. Each state class only supplies
	/// numbers and symbols; the matching behaviour is in the StateMethod-tagged methods of this
	/// class. Every instance shares one static move table. Per-instance state covers the calm skin,
	/// the anger timer and latch, and the two charge-permission flags.
	/// </summary>
	public class Chris: Character, ICanBeCloned, IAmFemale
	{
		/// <summary>
		/// Selects a skin for the Create overload that takes a type. GetAnimationSetForType maps
		/// each value to one animation set from definitions and throws for any value outside the
		/// four listed.
		/// </summary>
		public enum ChrisType
		{
			Story,
			Red,
			Brown,
			Purple
		};

		public enum Move
		{
			Punch = -1,
			PunchCharged = -1,
			Backhand = -1,
			BackhandCharged = -1,
			Headbutt = -1,
			HeadbuttCharged = -1,
			SideKick = -1,
			SideKickCharged = -1,
			HighKick = -1,
			HighKickCharged = -1,
			LoungeKick = -1,
			LoungeKickCharged = -1,
			JumpPunch = -1,
			JumpKick = -1,
			BackElbow = -1,
			Bulldog = -1,
			WreckingBall = -1,
			StrikeoutKick = -1,
			Chriskoken = -1,
			NegaNoogie = -1,
			Headbomb = -1,
			GeigerBreaker = -1,
			UltimateFury = -1
		};

		/// <summary>
		/// Horizontal spacing between the three Geiger effects spawned by Geiger Breaker. They
		/// appear at 45, 90 and 135 units along DirectionX, and the move prediction uses the same
		/// multiples.
		/// </summary>
		private const int GeigerX = 45;
		/// <summary>
		/// Stagger passed as the last Geiger constructor argument, giving 0, 15 and 30 for the
		/// three spawns, and mirrored as the third Offset argument in the prediction. It also
		/// serves as the Points value of GeigerBreakerState and ChriskokenState, so changing it
		/// changes both.
		/// </summary>
		private const int GeigerInterval = 15;

		/// <summary>
		/// Animation set to return to when anger ends. The constructor stores the set the character
		/// was built with. BecomeAngry's Update fills it only if it is still null. BecomeCalm falls
		/// back to the story skin from definitions when it is null.
		/// </summary>
		AnimationSet calmChrisAnimationSet;
		/// <summary>
		/// Latch that stops anger from retriggering. It is set when BecomeAngryState begins and
		/// cleared by ShouldBeAngry only once stamina is back above the threshold, so stamina must
		/// recover and then drop again before a second transformation.
		/// </summary>
		bool angryModeDisabled = false;

		/// <summary>
		/// Shared by all instances. SetupMoveTable assigns it through the out parameter of its
		/// MoveTableBuilder, and GetMoveTable hands it out.
		/// </summary>
		static MoveTable moveTable;

		/// <summary>
		/// Allows a base punch-family attack (punch, backhand, headbutt) to become its charged
		/// version. BeginState sets it, Update clears it as soon as the Punch button is up, and the
		/// AnimationTriggers handlers check it, so the button must stay held from the start of the
		/// attack until the Charge trigger.
		/// </summary>
		bool canDoChargePunchMove;
		/// <summary>
		/// Kick counterpart of the flag above, used by side kick, high kick, lounge kick and
		/// running lounge kick, and cleared by Update when the Kick button is up.
		/// </summary>
		bool canDoChargeKickMove;

		public override CharacterType Type
		{
			get
			{
				return CharacterType.Chris;
			}
		}

		/// <summary>
		/// Returns the calm skin even while the angry set is active, so callers asking for the
		/// regular look do not get the angry one. If no calm set is stored, the current set is
		/// returned.
		/// </summary>
		public override AnimationSet RegularSkin
		{
			get
			{
				return calmChrisAnimationSet ?? animationSet;
			}
		}

		/// <summary>
		/// This is an explicit interface implementation, so it is reachable only through an
		/// ICanBeCloned reference, as in CreateClone. The unqualified IsClone used by IsAngry and
		/// by the transformation does not bind to this property, because explicit implementations
		/// are not in scope by simple name.
		/// </summary>
		bool ICanBeCloned.IsClone
		{
			get;
			set;
		}
		
        /// <summary>
        /// Restores the calm animation set. When nothing was stored, it first caches the story skin
        /// from definitions, so the result is then the story skin whichever skin was chosen at
        /// creation.
        /// </summary>
        private void BecomeCalm(UpdateContext updateContext)
        {
			if (calmChrisAnimationSet == null)
			{
				calmChrisAnimationSet = updateContext.Definitions.chris;
			}

			animationSet = calmChrisAnimationSet;
		}

		/// <summary>
		/// Taunting is refused for as long as the angry animation set is in use, because IsAngry
		/// reads the set directly.
		/// </summary>
		public override bool CanTaunt(UpdateContext updateContext)
		{
			return !IsAngry(updateContext);
		}

		/// <summary>
		/// Base punch, the first tier of a three-tier pattern repeated for backhand, headbutt, side
		/// kick, high kick and lounge kick. Base states deal 2, charged states 5 and angry states
		/// 10; lounge kick's base already deals 5. Only base states appear in the move table.
		/// Charged ones are entered from the base state's AnimationTriggers, and angry ones from
		/// its BeginState.
		/// </summary>
		private class PunchState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Punch;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class PunchChargedState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.PunchCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		/// <summary>
		/// Angry tier of the punch. It reuses the plain Punch symbol, deals 10 and, like the other
		/// angry ground attacks, also implements IIgnoreMoveList.
		/// </summary>
		private class PunchAngryState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Punch;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class BackhandState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Backhand;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		/// <summary>
		/// Backhand used from a back grapple. It inherits damage 2 and the Backhand symbol, adds
		/// IIgnoreMoveList, and is bound to both Punch and Kick under MoveFlags.GrappleBack.
		/// </summary>
		private class GrappleBackhandState: BackhandState, IIgnoreMoveList
		{
			public override int UnlockIndex
			{
				get
				{
					return -1;  // Available from the start
				}
			}
		}

		private class BackhandChargedState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.BackhandCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class BackhandAngryState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Backhand;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class HeadbuttState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Headbutt;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class HeadbuttChargedState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HeadbuttCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class HeadbuttAngryState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Headbutt;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		/// <summary>
		/// The plain lounge kick and its charged form both deal 5 and implement IProtoAttack; the
		/// charged tier changes the symbol, not the damage.
		/// </summary>
		private class LoungeKickState: AttackState, IProtoAttack
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class LoungeKickChargedState: AttackState, IProtoAttack
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKickCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class LoungeKickAngryState : AttackState, IProtoAttack, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}
		/// <summary>
		/// Kick while running. This state and its charged and angry forms override ApplyGravity and
		/// SlideStop to false. Its base damage is 2, lower than the 5 of the standing lounge kick.
		/// </summary>
		private class RunningLoungeKickState : RunningAttackState, IProtoAttack
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool SlideStop
			{
				get
				{
					return false;
				}
			}
		}

		private class RunningLoungeKickChargedState : RunningAttackState, IProtoAttack
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKickCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;  // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool SlideStop
			{
				get
				{
					return false;
				}
			}
		}

		private class RunningLoungeKickAngryState : RunningAttackState, IProtoAttack, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.LoungeKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool SlideStop
			{
				get
				{
					return false;
				}
			}
		}

		private class SideKickState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.SideKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		private class SideKickChargedState : AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.SideKickCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		private class SideKickAngryState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.SideKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		private class HighKickState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HighKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		private class HighKickChargedState: AttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HighKickCharged;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		private class HighKickAngryState : AttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HighKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}
		}

		/// <summary>
		/// Bound to Punch and Kick pressed together on the ground. It scores 7 points and overrides
		/// CanCancel to false, while Geiger Breaker and Strikeout Kick set it to true.
		/// </summary>
		private class BackElbowState: SecondaryAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override byte Points
			{
				get
				{
					return 7;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.BackElbow;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool CanCancel
			{
				get
				{
					return false;
				}
			}
		}

        /// <summary>
        /// The angry tier only changes damage from 2 to 5. Symbol, points and CanCancel come from
        /// BackElbowState.
        /// </summary>
        private class BackElbowAngryState : BackElbowState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}
		}

		/// <summary>
		/// Air attacks use two tiers: jump kick deals 2 and its angry form 5, jump punch deals 5
		/// and its angry form 10, and each angry class derives from its base class.
		/// </summary>
		private class JumpKickState: AirAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.JumpKick;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class JumpKickAngryState : JumpKickState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}
		}

		private class JumpPunchState: AirAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.JumpPunch;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class JumpPunchAngryState : JumpPunchState
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}
		}

		/// <summary>
		/// First part of a three-state split move: this start state (gravity off), BulldogFallState
		/// (gravity on) and BulldogLandState (gravity off). FallingSymbol names the fall part, and
		/// State_Bulldog_Update switches to the fall state when this animation finishes.
		/// </summary>
		private class BulldogState: GrappleAttackState, IAmASplitMoveStart, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Bulldog;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public string FallingSymbol
			{
				get { return Symbols.BulldogFall; }
			}
		}

		private class BulldogAngryState : BulldogState
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}
		}

		/// <summary>
		/// Adds nothing to BulldogState. It lets a second input reach a BeginState that turns the
		/// character around before the grapple.
		/// </summary>
		private class BulldogBackwardsState : BulldogState
		{
		}

		/// <summary>
		/// Middle part. With gravity on, State_BulldogFall_Update waits for OnGround before moving
		/// to the land state named by LandingSymbol.
		/// </summary>
		private class BulldogFallState: GrappleAttackState, IAmASplitMoveFall, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get
				{
					return Symbols.BulldogFall;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public string LandingSymbol
			{
				get { return Symbols.BulldogLand; }
			}
		}

		/// <summary>
		/// Final part, in which the ThrowRelease trigger lets go of the victim.
		/// InterruptedByRelease is overridden to false here, as in the Headbomb states where the
		/// release happens earlier.
		/// </summary>
		private class BulldogLandState: GrappleAttackState, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get
				{
					return Symbols.BulldogLand;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool InterruptedByRelease
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Front-grapple move on Punch; the angry tier raises damage from 2 to 5.
		/// </summary>
		private class NegaNoogieState: GrappleAttackState
		{
            public override byte BaseDamage
            {
                get { return 2; }
            }

			public override string Symbol
			{
				get
				{
					return Symbols.NegaNoogie;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		private class NegaNoogieAngryState : NegaNoogieState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}
		}

		/// <summary>
		/// Start of the Headbomb split move. Unlike Bulldog, the victim is released on ThrowRelease
		/// during this first part, and this state, the fall state and the land state all override
		/// InterruptedByRelease to false. InterruptedByVictimDefeat is also false here. The angry
		/// tier keeps the same damage of 10.
		/// </summary>
		private class HeadbombState: GrappleAttackState, IAmASplitMoveStart, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Headbomb;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool InterruptedByVictimDefeat
			{
				get
				{
					return false;
				}
			}

			public override bool InterruptedByRelease
			{
				get
				{
					return false;
				}
			}

			public string FallingSymbol
			{
				get { return Symbols.HeadbombFall; }
			}
		}

		private class HeadbombAngryState : HeadbombState
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}
		}

		/// <summary>
		/// Adds nothing to HeadbombState. It gives the Left input its own BeginState, which flips
		/// facing first.
		/// </summary>
		private class HeadbombBackwardsState : HeadbombState
		{
		}

		/// <summary>
		/// Gravity is on here, and State_HeadbombFall_Update moves to HeadbombLandState once the
		/// character is on the ground.
		/// </summary>
		private class HeadbombFallState: GrappleAttackState, IAmASplitMoveFall, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HeadbombFall;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public override bool InterruptedByRelease
			{
				get
				{
					return false;
				}
			}

			public string LandingSymbol
			{
				get { return Symbols.HeadbombLand; }
			}
		}

		/// <summary>
		/// Closing part with gravity off. State_HeadbombLand_Update leaves for a general state when
		/// its animation finishes.
		/// </summary>
		private class HeadbombLandState: GrappleAttackState, IAmASplitMove
		{
			public override byte BaseDamage
			{
				get { return 10; }
			}

			public override string Symbol
			{
				get
				{
					return Symbols.HeadbombLand;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool InterruptedByRelease
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Running Punch starts here. If the GrabCharacter trigger finds a target,
		/// State_WreckingBallFail_AnimationTriggers moves to WreckingBallGrabState. FallingSymbol
		/// and the fall state's LandingSymbol link this state to WreckingBallFailFallState and
		/// WreckingBallFailLandState.
		/// </summary>
		private class WreckingBallFailState : SplitRunningAttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;  // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool SlideStop
			{
				get
				{
					return false;
				}
			}

			public override string Symbol
			{
				get { return Symbols.WreckingBallFail; }
			}

			public override string FallingSymbol
			{
				get { return Symbols.WreckingBallFailFall; }
			}
		}

		/// <summary>
		/// Fall part of the missed Wrecking Ball, with gravity on; it names
		/// WreckingBallFailLandState as its landing.
		/// </summary>
		private class WreckingBallFailFallState : SplitFallAttackState
		{
			public override string Symbol
			{
				get { return Symbols.WreckingBallFailFall; }
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;  // Available from the start
				}
			}

			public override string LandingSymbol
			{
				get { return Symbols.WreckingBallFailLand; }
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Landing part of the missed Wrecking Ball. It only supplies its symbol and unlock index.
		/// </summary>
		private class WreckingBallFailLandState : SplitLandAttackState
		{
			public override string Symbol
			{
				get { return Symbols.WreckingBallFailLand; }
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;  // Available from the start
				}
			}
		}

		/// <summary>
		/// Grab part entered from the running punch. It overrides ReleaseWhenDone to false, while
		/// the roll that follows overrides it to true. The roll's Update still reads HeldActor, so
		/// the grab must not end the hold.
		/// </summary>
		private class WreckingBallGrabState: GrappleAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override string Symbol
			{
				get { return Symbols.WreckingBallGrab; }
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}

			public override bool ReleaseWhenDone
			{
				get
				{
					return false;
				}
			}
		}
		
		/// <summary>
		/// Roll that carries the grabbed actor. It deals no damage itself (0) and restarts itself
		/// each time its animation finishes. It ends only when horizontal movement is blocked.
		/// </summary>
		private class WreckingBallRollState: GrappleAttackState, IIgnoreMoveList
		{
			public override byte BaseDamage
			{
				get
				{
					return 0;
				}
			}

			public override string Symbol
			{
				get { return Symbols.WreckingBallRoll; }
			}

			public override int UnlockIndex
			{
				get
				{
					return -1; // Available from the start
				}
			}

			public override bool ReleaseWhenDone
			{
				get
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Special attack bound to Special on the ground. Its ThrowRelease trigger spawns three
		/// Geiger effects that each receive this state through GetState. Points equal
		/// GeigerInterval, CanCancel is true, and the angry tier raises damage from 5 to 10.
		/// </summary>
		public class GeigerBreakerState: SpecialAttackState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GeigerBreaker;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override byte Points
			{
				get
				{
					return GeigerInterval;
				}
			}

			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override bool CanCancel
			{
				get
				{
					return true;
				}
			}
		}

		public class GeigerBreakerAngryState : GeigerBreakerState
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}
		}

		/// <summary>
		/// Airborne Special with gravity off for the state. ThrowRelease spawns a Koken projectile.
		/// Points equal GeigerInterval, and the angry tier raises damage from 5 to 10.
		/// </summary>
		public class ChriskokenState: SpecialAirAttackState
		{
			public override byte Points
			{
				get
				{
					return GeigerInterval;
				}
			}

			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.Chriskoken;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}
		}

		public class ChriskokenAngryState: ChriskokenState
		{
			public override byte BaseDamage
			{
				get
				{
					return 10;
				}
			}
		}

		/// <summary>
		/// Up plus Special on the ground: a split special attack that also implements
		/// IAmAPinnedAttack. Its falling and landing parts are StrikeoutKickFallState and
		/// StrikeoutKickLandState. Gravity is off here and on in the fall part, and the angry tier
		/// raises damage from 2 to 5.
		/// </summary>
		private class StrikeoutKickState: SplitSpecialAttackState, IAmAPinnedAttack
		{
			public override byte Points
			{
				get
				{
					return 7;
				}
			}

			public override byte BaseDamage
			{
				get
				{
					return 2;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.StrikeoutKick;
				}
			}

			public override string FallingSymbol
			{
				get
				{
					return Symbols.StrikeoutKickFall;
				}
			}

			public override bool CanCancel
			{
				get
				{
					return true;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}
		}

		private class StrikeoutKickAngryState : StrikeoutKickState
		{
			public override byte BaseDamage
			{
				get
				{
					return 5;
				}
			}
		}

		/// <summary>
		/// Fall part of the strikeout kick, with gravity on; it names StrikeoutKickLandState as its
		/// landing.
		/// </summary>
		private class StrikeoutKickFallState : SplitSpecialAttackFallState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.StrikeoutKickFall;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}

			public override string LandingSymbol
			{
				get
				{
					return Symbols.StrikeoutKickLand;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}
		}

		private class StrikeoutKickLandState : SplitSpecialAttackLandState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.StrikeoutKickLand;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

        /// <summary>
        /// Transformation state. It has no members of its own; its behaviour comes from the
        /// interfaces it lists and from the BeginState and Update methods registered for it below.
        /// </summary>
        private class BecomeAngryState: StateProvider.State, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput
        {
        }

		/// <summary>
		/// Frame at which the transformation began, or -1 when the anger timer is not running. Only
		/// Update, which starts it, and BecomeNotAngry, which clears it, write this field.
		/// </summary>
		int angryModeStartedAt = -1;

		/// <summary>
		/// Remembers the construction skin as the calm set, so that anger can be undone back to it.
		/// </summary>
		public Chris(AnimationSet animationSet) : base(animationSet)
		{
			this.calmChrisAnimationSet = animationSet;
		}

		/// <summary>
		/// Builds a canonically named Chris with a single skin chosen by chrisType, passed to the
		/// factory as a one-element array.
		/// </summary>
		public static Chris Create(UpdateContext updateContext, Position position, ChrisType chrisType, ControllerType controllerType, Team team)
		{
			Chris character = CharacterFactory.Character<Chris>(updateContext, position, NamingType.Canonical, controllerType, team, new [] { GetAnimationSetForType(chrisType, updateContext) });
			return character;
		}

		/// <summary>
		/// Works like the overload above, but passes the whole chrisSkins list from definitions to
		/// the factory instead of one chosen skin.
		/// </summary>
		public static Chris Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Chris character = CharacterFactory.Character<Chris>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.chrisSkins);
			return character;
		}

		/// <summary>
		/// Builds an unnamed character with the clone skin. It then sets IsClone through an
		/// ICanBeCloned cast, because the property is an explicit implementation; code run inside
		/// the factory call still sees the default false.
		/// </summary>
		public static Chris CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Chris character = CharacterFactory.Character<Chris>(updateContext, position, NamingType.None, controllerType, team, new [] { updateContext.GameState.definitions.chrisClone });

			((ICanBeCloned)character).IsClone = true;

			return character;
		}

		/// <summary>
		/// Runs the base update first. Then, each call, it drops charge permissions when a button
		/// is released, starts the transformation when the conditions hold, and ends anger once its
		/// timer expires.
		/// </summary>
		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);

			// Releasing the button at any point before the Charge trigger blocks the charged tier
			// for the current attack, because only the next attack's BeginState sets the flag
			// again.
			if (canDoChargePunchMove && !updateContext.input.IsDown(PlayerButton.Punch))
			{
				canDoChargePunchMove = false;
			}

			if (canDoChargeKickMove && !updateContext.input.IsDown(PlayerButton.Kick))
			{
				canDoChargeKickMove = false;
			}

			// Thanks to short-circuiting, ShouldBeAngry, and with it the latch reset, runs only
			// while Chris is calm and not already transforming. While angry, the latch therefore
			// stays set, and after anger ends with stamina still low it still blocks a new
			// transformation.
			if (!(CurrentState is BecomeAngryState) && !IsAngry(updateContext) && ShouldBeAngry(updateContext))
			{
				SetState<BecomeAngryState>(updateContext, false);
				// The timer starts here, when the transformation animation starts, so that
				// animation counts toward the anger period.
				angryModeStartedAt = updateContext.GameState.frameCounter;
			}

			// Ends anger once TimeElapsed reports a span of 20 * 60 = 1200 since the
			// transformation began. While no timer runs the field is -1, so calm characters skip
			// the check.
			if (angryModeStartedAt > -1 && updateContext.TimeElapsed(angryModeStartedAt, 20 * 60))
			{
				BecomeNotAngry(updateContext);
			}
		}

		/// <summary>
		/// Returns true when stamina is at or below half of max power and the latch is clear. As a
		/// side effect, it clears the latch whenever stamina is above that threshold.
		/// </summary>
		private bool ShouldBeAngry(UpdateContext updateContext)
		{
			short maxPower = GetMaxPower(updateContext.GameState);
			// Worked example: maxPower 40 gives a threshold of 20, so stamina 20 triggers anger
			// and 21 does not. For maxPower 1 the half is 0.5, which the next line raises to 1, so
			// the threshold never drops below 1.
			var minStamina = (Fixed65536.FromPercentage(50) * maxPower);
			minStamina = minStamina < 1 ? 1 : minStamina;
			bool shouldBeAngry = stamina <= minStamina;

			// Recovering above the threshold re-arms the transformation, so the next drop to half
			// stamina can trigger it again.
			if (!shouldBeAngry)
			{
				angryModeDisabled = false;
			}

			return !angryModeDisabled && shouldBeAngry;
		}
		
		/// <summary>
		/// Both charge times are 90, overriding the base values for punches and for kicks.
		/// </summary>
		protected override int ChargePunchTime
		{
			get
			{
				return 90;
			}
		}

		protected override int ChargeKickTime
		{
			get
            {
				return 90;
            }
        }

		protected override void FlashTick(UpdateContext updateContext)
		{
			// Prevent fatigue flashing because Chris has animations to indicate increased power
		}

		/// <summary>
		/// Anger is detected by reference equality between the current animation set and the angry
		/// set from definitions, using the clone's angry set when IsClone holds. Any code that
		/// replaces animationSet therefore also changes this result.
		/// </summary>
		public bool IsAngry(UpdateContext updateContext)
		{
			return animationSet == (IsClone ? updateContext.Definitions.chrisAngryClone : updateContext.Definitions.chrisAngry);
		}

		/// <summary>
		/// Returns the static table stored by SetupMoveTable; it is the same object for every
		/// Chris.
		/// </summary>
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		/// <summary>
		/// Builds the shared move table in this order: standard moves, front- and back-grapple
		/// bindings, grounded combo chains, running moves and airborne moves. Angry and charged
		/// states are not registered here; they are reached only by redirection from the base
		/// states' handlers.
		/// </summary>
		[MoveTableSetup, SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This method is big and complicated by design"), SuppressMessage("Microsoft.Readability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId="moveTable")]
		private static MoveTable SetupMoveTable()
		{
            // The builder writes the table it fills into the static field through the out
            // parameter, and the method returns that same field at the end.
            MoveTableBuilder<Chris> builder = new MoveTableBuilder<Chris>(
                out moveTable);

            MoveTableAddStandardMoves(builder);

			// Front grapple: Punch alone gives the noogie, and Kick or Punch with a direction
			// gives Bulldog or Headbomb. The Left variants use the Backwards states, which turn
			// around first.
			builder.Add<NegaNoogieState>(MoveFlags.GrappleFront, PlayerButton.Punch);
			builder.Add<BulldogState>(MoveFlags.GrappleFront, Combine(PlayerButton.Kick, PlayerButton.Right));
			builder.Add<BulldogBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Kick, PlayerButton.Left));
			builder.Add<HeadbombState>(MoveFlags.GrappleFront, Combine(PlayerButton.Punch, PlayerButton.Right));
			builder.Add<HeadbombBackwardsState>(MoveFlags.GrappleFront, Combine(PlayerButton.Punch, PlayerButton.Left));

			// Back grapple: Punch alone and Kick alone both give the grapple backhand.
			builder.Add<GrappleBackhandState>(MoveFlags.GrappleBack, PlayerButton.Punch);
			builder.Add<GrappleBackhandState>(MoveFlags.GrappleBack, PlayerButton.Kick);
			// Directions are swapped compared with the front grapple: here Kick+Left gives the
			// plain Bulldog and Kick+Right the backwards one.
			builder.Add<BulldogState>(MoveFlags.GrappleBack, Combine(PlayerButton.Kick, PlayerButton.Left));
			builder.Add<BulldogBackwardsState>(MoveFlags.GrappleBack, Combine(PlayerButton.Kick, PlayerButton.Right));

			MoveSequencer<Chris> grounded = builder.CreateSequencer(
                MoveFlags.Grounded,
                255);

            // Each chain below is a combo of grounded attacks entered one press at a time. Several
            // chains start with the same presses (Punch, Punch in one and Punch, Kick in two;
            // Kick, Kick in two), so the sequencer is given overlapping paths.
            grounded
				.Sequence<PunchState>(PlayerButton.Punch)
				.Sequence<PunchState>(PlayerButton.Punch)
				.Sequence<BackhandState>(PlayerButton.Punch)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<LoungeKickState>(PlayerButton.Kick);

			grounded
				.Sequence<PunchState>(PlayerButton.Punch)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<BackhandState>(PlayerButton.Punch)
				.Sequence<HeadbuttState>(PlayerButton.Punch);

			grounded
				.Sequence<PunchState>(PlayerButton.Punch)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<LoungeKickState>(PlayerButton.Kick);

			grounded
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<PunchState>(PlayerButton.Punch)
				.Sequence<BackhandState>(PlayerButton.Punch)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<HighKickState>(PlayerButton.Kick);

			grounded
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<SideKickState>(PlayerButton.Kick)
				.Sequence<HighKickState>(PlayerButton.Kick);

			// Single-entry grounded moves: Punch+Kick for the back elbow, Up+Special for the
			// strikeout kick, Special for Geiger Breaker and Punch+Special for Ultimate Fury.
			grounded.Sequence<BackElbowState>(Combine(PlayerButton.Punch, PlayerButton.Kick));

			grounded.Sequence<StrikeoutKickState>(Combine(PlayerButton.Up, PlayerButton.Special));

			grounded.Sequence<GeigerBreakerState>(PlayerButton.Special);
			// Ultimate Fury is registered unconditionally, but its MoveCondition handler allows it
			// only while IsAngry holds.
			grounded.Sequence<UltimateFuryState>(Combine(PlayerButton.Punch, PlayerButton.Special));

			// While running, Kick gives the running lounge kick and Punch starts the Wrecking
			// Ball. The Wrecking Ball begins in its fail state and becomes a grab only if a target
			// is caught.
			MoveSequencer<Chris> running = builder.CreateSequencer(
                MoveFlags.Running,
                255);

            running.Sequence<RunningLoungeKickState>(PlayerButton.Kick);
			running.Sequence<WreckingBallFailState>(PlayerButton.Punch);

			// Bulldog can also start from a run with Grab, with
			// MoveFlags.HintRequireDownedCharacter added. Nothing is held at that point, so
			// MoveFindVictims must supply the target.
			builder.Add<BulldogState>(MoveFlags.Running | MoveFlags.HintRequireDownedCharacter, PlayerButton.Grab);

			// In the air, Punch and Kick give the jump attacks and Special gives Chriskoken.
			MoveSequencer<Chris> airborne = builder.CreateSequencer(
                MoveFlags.Airborne,
                255);

            airborne.Sequence<JumpPunchState>(PlayerButton.Punch);
			airborne.Sequence<JumpKickState>(PlayerButton.Kick);

			airborne.Sequence<ChriskokenState>(PlayerButton.Special);

            return moveTable;
		}

		/// <summary>
		/// Pattern for each charge-capable base attack: allow charging, then, if angry, redirect to
		/// the angry tier and return so the base animation is not reset; otherwise play the base
		/// animation. The charge flag is set even on the angry path, but no angry state in this
		/// class has a trigger handler that reads it.
		/// </summary>
		[StateMethod(typeof(PunchState), StateMethodType.BeginState)]
		protected void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargePunchMove = true;

			if (IsAngry(updateContext))
			{
				SetState<PunchAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.Punch);
		}

		/// <summary>
		/// Runs the shared attack trigger handling first. It then promotes to the charged punch
		/// when the animation emits Charge, charging is still allowed, and the base reports that a
		/// punch charge is building.
		/// </summary>
		[StateMethod(typeof(PunchState), StateMethodType.AnimationTriggers)]
		protected void State_Punch_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargePunchMove && triggers.Contains(Symbols.Charge) && IsBuildingPunchCharge(updateContext))
			{
				SetState<PunchChargedState>(updateContext);
			}
		}

		/// <summary>
		/// Entering the charged punch resets lastPunchButtonTime to -1 before playing the charged
		/// animation; the angry punch does the same.
		/// </summary>
		[StateMethod(typeof(PunchChargedState), StateMethodType.BeginState)]
		protected void State_PunchCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			lastPunchButtonTime = -1;

			ResetAnimation(updateContext, Symbols.PunchCharged);
		}

		[StateMethod(typeof(PunchAngryState), StateMethodType.BeginState)]
		protected void State_PunchAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			lastPunchButtonTime = -1;

			ResetAnimation(updateContext, Symbols.Punch);
		}

		/// <summary>
		/// Same tier pattern as the punch, except that the non-angry path calls the generic
		/// State_Attack_BeginState instead of resetting a named animation.
		/// </summary>
		[StateMethod(typeof(BackhandState), StateMethodType.BeginState)]
		protected void State_Backhand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
            canDoChargePunchMove = true;

			if (IsAngry(updateContext))
            {
				SetState<BackhandAngryState>(updateContext);
			}
            else
            {
				State_Attack_BeginState(updateContext, previousState);
            }
		}

		[StateMethod(typeof(BackhandState), StateMethodType.AnimationTriggers)]
		protected void State_Backhand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargePunchMove && triggers.Contains(Symbols.Charge) && IsBuildingPunchCharge(updateContext))
			{
				SetState<BackhandChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(BackhandChargedState), StateMethodType.BeginState)]
		protected void State_BackhandCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.BackhandCharged);
		}

		[StateMethod(typeof(BackhandAngryState), StateMethodType.BeginState)]
		protected void State_BackhandAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Backhand);
		}

		[StateMethod(typeof(HeadbuttState), StateMethodType.BeginState)]
		protected void State_Headbutt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargePunchMove = true;

			if (IsAngry(updateContext))
			{
				SetState<HeadbuttAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.Headbutt);
		}

		[StateMethod(typeof(HeadbuttState), StateMethodType.AnimationTriggers)]
		protected void State_Headbutt_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargePunchMove && triggers.Contains(Symbols.Charge) && IsBuildingPunchCharge(updateContext))
			{
				SetState<HeadbuttChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(HeadbuttChargedState), StateMethodType.BeginState)]
		protected void State_HeadbuttCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.HeadbuttCharged);
		}

		[StateMethod(typeof(HeadbuttAngryState), StateMethodType.BeginState)]
		protected void State_HeadbuttAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Headbutt);
		}

		/// <summary>
		/// Kick-family attacks follow the same pattern, using canDoChargeKickMove and
		/// IsBuildingKickCharge instead of the punch versions.
		/// </summary>
		[StateMethod(typeof(LoungeKickState), StateMethodType.BeginState)]
		protected void State_LoungeKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargeKickMove = true;

			if (IsAngry(updateContext))
			{
				SetState<LoungeKickAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.LoungeKick);
		}

		[StateMethod(typeof(LoungeKickState), StateMethodType.AnimationTriggers)]
		protected void State_LoungeKick_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargeKickMove && triggers.Contains(Symbols.Charge) && IsBuildingKickCharge(updateContext))
			{
				SetState<LoungeKickChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(LoungeKickChargedState), StateMethodType.BeginState)]
		protected void State_LoungeKickCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.LoungeKickCharged);
		}

		[StateMethod(typeof(LoungeKickAngryState), StateMethodType.BeginState)]
		protected void State_LoungeKickAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.LoungeKick);
		}

		/// <summary>
		/// Running version: the non-angry path delegates to State_RunningAttack_BeginState, and the
		/// trigger handler below promotes to the running charged kick.
		/// </summary>
		[StateMethod(typeof(RunningLoungeKickState), StateMethodType.BeginState)]
		protected void State_RunningLoungeKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargeKickMove = true;

			if (IsAngry(updateContext))
			{
				SetState<RunningLoungeKickAngryState>(updateContext);
				return;
			}

			State_RunningAttack_BeginState(updateContext, previousState);
		}

		[StateMethod(typeof(RunningLoungeKickState), StateMethodType.AnimationTriggers)]
		protected void State_RunningLoungeKick_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargeKickMove && triggers.Contains(Symbols.Charge) && IsBuildingKickCharge(updateContext))
			{
				SetState<RunningLoungeKickChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(SideKickState), StateMethodType.BeginState)]
		protected void State_SideKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargeKickMove = true;

			if (IsAngry(updateContext))
			{
				SetState<SideKickAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.SideKick);
		}

		[StateMethod(typeof(SideKickState), StateMethodType.AnimationTriggers)]
		protected void State_SideKick_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargeKickMove && triggers.Contains(Symbols.Charge) && IsBuildingKickCharge(updateContext))
			{
				SetState<SideKickChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(SideKickChargedState), StateMethodType.BeginState)]
		protected void State_SideKickCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.SideKickCharged);
		}

		[StateMethod(typeof(SideKickAngryState), StateMethodType.BeginState)]
		protected void State_SideKickAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.SideKick);
		}

		[StateMethod(typeof(HighKickState), StateMethodType.BeginState)]
		protected void State_HighKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			canDoChargeKickMove = true;

			if (IsAngry(updateContext))
			{
				SetState<HighKickAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.HighKick);
		}

		[StateMethod(typeof(HighKickState), StateMethodType.AnimationTriggers)]
		protected void State_HighKick_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			State_Attack_AnimationTriggers(triggers, updateContext);

			if (canDoChargeKickMove && triggers.Contains(Symbols.Charge) && IsBuildingKickCharge(updateContext))
			{
				SetState<HighKickChargedState>(updateContext);
			}
		}

		[StateMethod(typeof(HighKickChargedState), StateMethodType.BeginState)]
		protected void State_HighKickCharged_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.HighKickCharged);
		}

		[StateMethod(typeof(HighKickAngryState), StateMethodType.BeginState)]
		protected void State_HighKickAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.HighKick);
		}

		[StateMethod(typeof(BackElbowAngryState), StateMethodType.BeginState)]
		protected void State_BackElbowAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.BackElbow);
		}

		/// <summary>
		/// Back elbow has an angry tier but no charged one, so it touches neither charge flag; the
		/// jump attacks below follow the same shape.
		/// </summary>
		[StateMethod(typeof(BackElbowState), StateMethodType.BeginState)]
		protected void State_BackElbow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<BackElbowAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.BackElbow);
		}

		[StateMethod(typeof(JumpKickAngryState), StateMethodType.BeginState)]
		protected void State_JumpKickAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpKick);
		}

		[StateMethod(typeof(JumpKickState), StateMethodType.BeginState)]
		protected void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<JumpKickAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.JumpKick);
		}

		[StateMethod(typeof(JumpPunchAngryState), StateMethodType.BeginState)]
		protected void State_JumpPunchAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpPunch);
		}

		[StateMethod(typeof(JumpPunchState), StateMethodType.BeginState)]
		protected void State_JumpPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<JumpPunchAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.JumpPunch);
		}

		/// <summary>
		/// Angry Bulldog starts the grapple directly, with BulldogVictimState as the type argument
		/// and the Bulldog tag.
		/// </summary>
		[StateMethod(typeof(BulldogAngryState), StateMethodType.BeginState)]
		protected void State_BulldogAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<BulldogVictimState>(updateContext, new TagSet(Symbols.Bulldog));

			// After a running entry (didRun), playback jumps to frame 4, skipping the opening
			// frames.
			if (this.didRun)
			{
				this.currentAnimation.frame = 4;
			}
		}

		/// <summary>
		/// Turns the character round before anything else, so both the angry redirect and the plain
		/// grapple use the flipped facing; the angry Bulldog's BeginState does not flip again.
		/// </summary>
		[StateMethod(typeof(BulldogBackwardsState), StateMethodType.BeginState)]
		protected void State_BulldogBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			facingLeft = !facingLeft;
			if (IsAngry(updateContext))
			{
				SetState<BulldogAngryState>(updateContext);
			}
			else
			{
				ExecuteGrapple<BulldogVictimState>(updateContext, new TagSet(Symbols.Bulldog));
			}

			if (this.didRun)
			{
				this.currentAnimation.frame = 4;
			}
		}

		/// <summary>
		/// Chooses the victim: a held Character when there is one (the grapple entry), otherwise
		/// the result of a grab search on GrabCharacter (the running Grab entry). When the search
		/// returns null, the list stays empty.
		/// </summary>
		[StateMethod(typeof(BulldogState), StateMethodType.MoveFindVictims)]
		private void State_Bulldog_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList)
		{
			if (this.HeldActor is Character)
			{
				moveVictimList.Add(this.HeldActor);
				return;
			}

			var grabTarget = FindGrabCharacter(updateContext, Symbols.GrabCharacter, null);
			if (grabTarget != null)
			{
				moveVictimList.Add(grabTarget);
			}
		}	

		/// <summary>
		/// When no character is held, Chris takes hold of the first victim found by
		/// MoveFindVictims, which relies on that list having at least one entry.
		/// </summary>
		[StateMethod(typeof(BulldogState), StateMethodType.BeginState)]
		protected void State_Bulldog_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (!(this.HeldActor is Character))
			{
				this.AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
			}

			if (IsAngry(updateContext))
			{
				SetState<BulldogAngryState>(updateContext);
			}
			else
			{
				ExecuteGrapple<BulldogVictimState>(updateContext, new TagSet(Symbols.Bulldog));
			}

			if (this.didRun)
			{
				this.currentAnimation.frame = 4;
			}
		}
		
		/// <summary>
		/// Advances the split move: once the start animation is done, it switches to the fall part.
		/// </summary>
		[StateMethod(typeof(BulldogState), StateMethodType.Update)]
		private void State_Bulldog_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (this.currentAnimation.Done)
			{
				this.SetState<BulldogFallState>(updateContext);
			}
		}

		[StateMethod(typeof(BulldogFallState), StateMethodType.BeginState)]
		private void State_BulldogFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.BulldogFall), updateContext);
		}

		/// <summary>
		/// Stays in the fall part, with gravity applied, until OnGround holds.
		/// </summary>
		[StateMethod(typeof(BulldogFallState), StateMethodType.Update)]
		private void State_BulldogFall_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (OnGround)
			{
				this.SetState<BulldogLandState>(updateContext);
			}
		}

		[StateMethod(typeof(BulldogLandState), StateMethodType.BeginState)]
		private void State_BulldogLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.BulldogLand), updateContext);
		}

		/// <summary>
		/// After landing, returns to a general state, or a jump, when the land animation finishes.
		/// </summary>
		[StateMethod(typeof(BulldogLandState), StateMethodType.Update)]
		private void State_BulldogLand_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (this.currentAnimation.Done)
			{
				this.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// ThrowRelease lets go of the held character and flips its facing. A held actor that is
		/// not a Character is left alone.
		/// </summary>
		[StateMethod(typeof(BulldogLandState), StateMethodType.AnimationTriggers)]
		private void State_BulldogLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var character = this.HeldActor as Character;
				if (character != null)
				{
					this.ReleaseHoldOn(updateContext, character);
					character.facingLeft = !character.facingLeft;
				}
			}
		}

		/// <summary>
		/// The angry noogie starts the same victim state and tag as the plain one; only the damage
		/// differs.
		/// </summary>
		[StateMethod(typeof(NegaNoogieAngryState), StateMethodType.BeginState)]
		protected void State_NegaNoogieAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.ExecuteGrapple<NegaNoogieVictimState>(updateContext, new TagSet(Symbols.NegaNoogie));
		}

		[StateMethod(typeof(NegaNoogieState), StateMethodType.BeginState)]
		protected void State_NegaNoogie_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<NegaNoogieAngryState>(updateContext);
				return;
			}

			this.ExecuteGrapple<NegaNoogieVictimState>(updateContext, new TagSet(Symbols.NegaNoogie));
		}

		[StateMethod(typeof(HeadbombAngryState), StateMethodType.BeginState)]
		protected void State_HeadbombAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.ExecuteGrapple<HeadbombVictimState>(updateContext, new TagSet(Symbols.Headbomb));
		}

		[StateMethod(typeof(HeadbombState), StateMethodType.BeginState)]
		protected void State_Headbomb_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<HeadbombAngryState>(updateContext);
				return;
			}

			this.ExecuteGrapple<HeadbombVictimState>(updateContext, new TagSet(Symbols.Headbomb));
		}

		/// <summary>
		/// Flips facing first, then redirects to the angry state or runs the grapple, like
		/// BulldogBackwards but returning right after the redirect.
		/// </summary>
		[StateMethod(typeof(HeadbombBackwardsState), StateMethodType.BeginState)]
		protected void State_HeadbombBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			facingLeft = !facingLeft;
			if (IsAngry(updateContext))
			{
				SetState<HeadbombAngryState>(updateContext);
				return;
			}

			this.ExecuteGrapple<HeadbombVictimState>(updateContext, new TagSet(Symbols.Headbomb));
		}

		[StateMethod(typeof(HeadbombState), StateMethodType.Update)]
		private void State_Headbomb_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (this.currentAnimation.Done)
			{
				this.SetState<HeadbombFallState>(updateContext);
			}
		}

		/// <summary>
		/// Headbomb releases the victim during its start part, before the fall, and flips the
		/// victim's facing as Bulldog's land part does. The following states still call
		/// State_GrappleAttack_Update on every update.
		/// </summary>
		[StateMethod(typeof(HeadbombState), StateMethodType.AnimationTriggers)]
		private void State_Headbomb_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				var character = this.HeldActor as Character;
				if (character != null)
				{
					this.ReleaseHoldOn(updateContext, character);
					character.facingLeft = !character.facingLeft;
				}
			}
		}

		[StateMethod(typeof(HeadbombFallState), StateMethodType.BeginState)]
		private void State_HeadbombFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.HeadbombFall), updateContext);
		}
		
		[StateMethod(typeof(HeadbombFallState), StateMethodType.Update)]
		private void State_HeadbombFall_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (OnGround)
			{
				this.SetState<HeadbombLandState>(updateContext);
			}
		}

		[StateMethod(typeof(HeadbombLandState), StateMethodType.BeginState)]
		private void State_HeadbombLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(Symbols.HeadbombLand), updateContext);
		}

		[StateMethod(typeof(HeadbombLandState), StateMethodType.Update)]
		private void State_HeadbombLand_Update(UpdateContext updateContext)
		{
			this.State_GrappleAttack_Update(updateContext);

			if (this.currentAnimation.Done)
			{
				this.ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// GrabCharacter marks the frame on which a running punch tries to seize someone. A
		/// non-null result from TryGrabCharacter switches to the grab part.
		/// </summary>
		[StateMethod(typeof(WreckingBallFailState), StateMethodType.AnimationTriggers)]
		private void State_WreckingBallFail_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.GrabCharacter))
			{
				var grabTarget = TryGrabCharacter(updateContext);
				if (grabTarget != null)
				{
					SetState<WreckingBallGrabState>(updateContext);
				}
			}
		}

		/// <summary>
		/// Starts the grapple with WreckingBallGrabVictimState as the type argument and the
		/// WreckingBallGrab tag.
		/// </summary>
		[StateMethod(typeof(WreckingBallGrabState), StateMethodType.BeginState)]
		private void State_WreckingBallGrab_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<WreckingBallGrabVictimState>(updateContext, new TagSet(Symbols.WreckingBallGrab));
		}

		/// <summary>
		/// Once the animation is done, requests the roll state, still runs the grapple update, and
		/// then lets the character drop toward the ground.
		/// </summary>
		[StateMethod(typeof(WreckingBallGrabState), StateMethodType.Update)]
		private void State_WreckingBallGrab_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
				this.SetState<WreckingBallRollState>(updateContext);
			}

			this.State_GrappleAttack_Update(updateContext);

			this.MoveTryFallToGround(updateContext);
		}

		[StateMethod(typeof(WreckingBallRollState), StateMethodType.BeginState)]
		private void State_WreckingBallRoll_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ExecuteGrapple<WreckingBallRollVictimState>(updateContext, new TagSet(Symbols.WreckingBallRoll));
		}

		/// <summary>
		/// Each finished roll animation restarts this same state with the second SetState argument
		/// true and adds the held actor to hitByContinuousEffect. Between restarts, the grapple
		/// update runs instead.
		/// </summary>
		[StateMethod(typeof(WreckingBallRollState), StateMethodType.Update)]
		private void State_WreckingBallRoll_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
            {
                this.SetState<WreckingBallRollState>(updateContext, true);
				this.hitByContinuousEffect.Add(this.HeldActor);
			}
			else
			{
				this.State_GrappleAttack_Update(updateContext);
			}

			this.MoveTryFallToGround(updateContext);

			// Moves 4 units per update in the facing direction (DirectionX * 4). When that move
			// fails, the held character, if any, is knocked down and Chris goes to KnockDownState,
			// the only exit from the roll in this class.
			if (!this.MoveTryHorizontal(updateContext, DirectionX * 4, 0))
			{
				var character = this.HeldActor as Character;
				if (character != null)
				{
					character.KnockDown(updateContext, this);
				}
				
				this.SetState<KnockDownState>(updateContext);
			}
		}

		[StateMethod(typeof(GeigerBreakerAngryState), StateMethodType.BeginState)]
		protected void State_GeigerBreakerAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.GeigerBreaker);
		}

		/// <summary>
		/// Redirects to the angry tier when angry; otherwise plays the Geiger Breaker animation.
		/// </summary>
		[StateMethod(typeof(GeigerBreakerState), StateMethodType.BeginState)]
		protected void State_GeigerBreaker_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<GeigerBreakerAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.GeigerBreaker);
		}

		/// <summary>
		/// On ThrowRelease, spawns three Geiger effects at 1, 2 and 3 times GeigerX along
		/// DirectionX, with last arguments 0, GeigerInterval and twice GeigerInterval. Worked
		/// example with DirectionX of 1: x offsets 45, 90 and 135, paired with 0, 15 and 30. Each
		/// effect is given the GeigerBreakerState instance.
		/// </summary>
		[StateMethod(typeof(GeigerBreakerState), StateMethodType.AnimationTriggers)]
		private void State_GeigerBreaker_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				updateContext.Spawn(new Geiger(updateContext, this, GetState<GeigerBreakerState>(), position + new Position(GeigerX * DirectionX, 0, 0), facingLeft, 0));
				updateContext.Spawn(new Geiger(updateContext, this, GetState<GeigerBreakerState>(), position + new Position(GeigerX * DirectionX * 2, 0, 0), facingLeft, GeigerInterval));
				updateContext.Spawn(new Geiger(updateContext, this, GetState<GeigerBreakerState>(), position + new Position(GeigerX * DirectionX * 3, 0, 0), facingLeft, GeigerInterval * 2));
			}
		}

		/// <summary>
		/// Prediction counterpart of the trigger above, written against raw buffers. For a
		/// ThrowRelease frame it adds the Explode animation of each of the three Geigers, grounded
		/// at groundY and offset by the same multiples. Any change to the spawn positions or
		/// stagger should be mirrored here. triggers may be null, hence the check.
		/// </summary>
		[StateMethod(typeof(GeigerBreakerState), StateMethodType.MovePrediction)]
		private unsafe void State_GeigerBreaker_MovePrediction(
			PredictionStart start,
			int groundY,
			Animation animation,
			int frameNumber,
			List<string> triggers,
			Definitions definitions,
			byte* dangerBuffer,
			AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(
						definitions.geiger[Symbols.Explode],
						start
							.Grounded(groundY)
							.Offset(GeigerX, 0, 0),
						dangerBuffer,
						aim);
				MovePrediction.GetPredictionForEffectAnimation(
						definitions.geiger[Symbols.Explode],
						start
							.Grounded(groundY)
							.Offset(GeigerX * 2, 0, GeigerInterval),
						dangerBuffer,
						aim);
				MovePrediction.GetPredictionForEffectAnimation(
						definitions.geiger[Symbols.Explode],
						start
							.Grounded(groundY)
							.Offset(GeigerX * 3, 0, GeigerInterval * 2),
						dangerBuffer,
						aim);
			}
		}

		[StateMethod(typeof(ChriskokenAngryState), StateMethodType.BeginState)]
		protected void State_ChriskokenAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			State_SpecialAirAttack_BeginState(updateContext, previousState);
		}

		[StateMethod(typeof(ChriskokenState), StateMethodType.BeginState)]
		protected void State_Chriskoken_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<ChriskokenAngryState>(updateContext);
				return;
			}

			State_SpecialAirAttack_BeginState(updateContext, previousState);
		}

		/// <summary>
		/// On ThrowRelease, spawns a Koken with arguments 1, -15, 0 and 3. The prediction below
		/// uses the same offset (1, -15) and the same 0 and 3, so the two must change together.
		/// </summary>
		[StateMethod(typeof(ChriskokenState), StateMethodType.AnimationTriggers)]
		private void State_Chriskoken_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				updateContext.Spawn(new Koken(updateContext, this, GetState<ChriskokenState>(), 1, -15, 0, 3));
			}
		}

		[StateMethod(typeof(ChriskokenState), StateMethodType.MovePrediction)]
		private unsafe void State_Chriskoken_MovePrediction(
			PredictionStart start,
			int groundY,
			Animation animation,
			int frameNumber,
			List<string> triggers,
			Definitions definitions,
			byte* dangerBuffer,
			AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				Koken.Predict(definitions, start.Offset(1, -15, 0), groundY, 0, 3, dangerBuffer, aim);
			}
		}

		[StateMethod(typeof(StrikeoutKickAngryState), StateMethodType.BeginState)]
		protected void State_StrikeoutKickAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.StrikeoutKick);
		}

		/// <summary>
		/// Redirects to the angry tier when angry; otherwise plays the strikeout kick animation.
		/// </summary>
		[StateMethod(typeof(StrikeoutKickState), StateMethodType.BeginState)]
		protected void State_StrikeoutKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			if (IsAngry(updateContext))
			{
				SetState<StrikeoutKickAngryState>(updateContext);
				return;
			}

			ResetAnimation(updateContext, Symbols.StrikeoutKick);
		}

        /// <summary>
        /// Sets the latch first so ShouldBeAngry cannot request a second transformation, then plays
        /// the BecomeAngry animation.
        /// </summary>
        [StateMethod(typeof(BecomeAngryState), StateMethodType.BeginState)]
        private void State_BecomeAngry_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
			angryModeDisabled = true;
            SetAnimation(new TagSet(Symbols.BecomeAngry), updateContext);
        }

        /// <summary>
        /// Keeps the character falling to the ground during the animation. When the animation is
        /// done, it caches the current set as the calm set if none was stored, switches to the
        /// angry set matching IsClone, and returns to a general state. IsAngry starts returning
        /// true only from this point.
        /// </summary>
        [StateMethod(typeof(BecomeAngryState), StateMethodType.Update)]
        private void State_BecomeAngry_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);

            if (currentAnimation.Done)
            {
				if (calmChrisAnimationSet == null)
				{
					calmChrisAnimationSet = animationSet;
				}

				if (IsClone)
				{
					animationSet = updateContext.Definitions.chrisAngryClone;
				}
				else
				{
					animationSet = updateContext.Definitions.chrisAngry;
				}

                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

		/// <summary>
		/// Entering the sauna restores the calm skin before the base sauna handling. Unlike
		/// BecomeNotAngry it leaves the timer running, so Update still calls BecomeNotAngry later,
		/// which restores the calm skin again.
		/// </summary>
		[StateMethod(typeof(SaunaState), StateMethodType.BeginState)]
		private void State_Sauna_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.BecomeCalm(updateContext);

			base.State_Sauna_BeginState(updateContext, previousState);
		}

		/// <summary>
		/// Makes Ultimate Fury available only while angry; the moveSelection argument is not
		/// consulted.
		/// </summary>
		[StateMethod(typeof(UltimateFuryState), StateMethodType.MoveCondition)]
		private bool State_UltimateFury_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
		{
			return IsAngry(updateContext);
		}

		/// <summary>
		/// On ThrowRelease, spawns the Ultimate Fury effect at offset (31, -11); the prediction
		/// below uses the same offset.
		/// </summary>
		[StateMethod(typeof(UltimateFuryState), StateMethodType.AnimationTriggers)]
		private void State_UltimateFury_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				updateContext.Spawn(new UltimateFuryEffect(updateContext, this, GetState<UltimateFuryState>(), 31, -11));
			}
		}

		[StateMethod(typeof(UltimateFuryState), StateMethodType.MovePrediction)]
		private unsafe void State_UltimateFury_MovePrediction(
			PredictionStart start,
			int groundY,
			Animation animation,
			int frameNumber,
			List<string> triggers,
			Definitions definitions,
			byte* dangerBuffer,
			AimSetup* aim)
		{
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease))
			{
				MovePrediction.GetPredictionForEffectAnimation(
						definitions.ultimateFury.DefaultAnimation,
						start.Offset(31, -11, 0),
						dangerBuffer,
						aim);
			}
		}

		/// <summary>
		/// Ends anger as soon as Ultimate Fury leaves its state, whatever the next state is, after
		/// the standard attack cleanup.
		/// </summary>
		[StateMethod(typeof(UltimateFuryState), StateMethodType.EndState)]
		private void State_UltimateFury_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			State_Attack_EndState(updateContext, nextState);
			BecomeNotAngry(updateContext);
		}

		/// <summary>
		/// Stops the anger timer and restores the calm skin. It is called from the timeout in
		/// Update and from Ultimate Fury's EndState.
		/// </summary>
		private void
		BecomeNotAngry(UpdateContext updateContext)
		{
			angryModeStartedAt = -1;
			BecomeCalm(updateContext);
		}

		/// <summary>
		/// Deals 20, the highest base damage in this class, and awards 0 points.
		/// </summary>
		public class UltimateFuryState: SpecialAttackState
		{
			public override byte BaseDamage
			{
				get
				{
					return 20;
				}
			}

			public override byte Points
			{
				get
				{
					return 0;
				}
			}

			public override string Symbol
			{
				get
				{
					return Symbols.UltimateFury;
				}
			}

			public override int UnlockIndex
			{
				get
				{
					return -1;   // Available from the start
				}
			}
		}

		/// <summary>
		/// Maps each ChrisType to its animation set from definitions; only the Create overload that
		/// takes a type uses it.
		/// </summary>
		private static AnimationSet GetAnimationSetForType(ChrisType type, UpdateContext updateContext)
		{
			switch(type)
			{
				case ChrisType.Story:
					return updateContext.Definitions.chris;
				case ChrisType.Red:
					return updateContext.Definitions.chrisRed;
				case ChrisType.Brown:
					return updateContext.Definitions.chrisBrown;
				case ChrisType.Purple:
					return updateContext.Definitions.chrisPurple;
				// Any value not declared in ChrisType, such as a cast integer, throws here.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
