/*
 * Starts a character's move from its move table and declares the state types a character passes
 * through when it is knocked down, thrown, grappled or sent flying. TryGoToMoveDirectly runs a
 * fixed chain of checks against the move-table entry at one index and returns false at the first
 * one that fails. If every check passes, it resets per-move tracking and then either runs a
 * stateless action or switches to the entry's state. Most state classes below have no members.
 * They carry meaning through the marker interfaces they implement, which other code tests with
 * `is`, as the two victim predicates do. Grapple states also override virtual properties whose
 * defaults are set in GrappleAttackState and GrappledState.
 */
using System;
using Pixel3D;
using System.Diagnostics.Contracts;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Weapons;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;

namespace IXNOLIX.Engine.Actors
{
	public abstract partial class Character : MortalHost, IHaveAName, IXNOLIX.Engine.Actors.Weapons.ICanHoldThings
	{
		/// <summary>
		/// The index i selects one entry in the table's parallel arrays: flags, priorMoveIndex,
		/// unlockIndex, extraData and states. The checks run cheapest-first, and no character state
		/// changes until every check has passed. A false result therefore leaves the character
		/// exactly as it was. If target is null, only the downed-target check is skipped.
		/// </summary>
		public bool TryGoToMoveDirectly(UpdateContext updateContext, int i, Character target)
		{
			// With no move table there is nothing to look up, so no move can start.
			MoveTable moveTable = GetMoveTable();
			
			if (moveTable == null)
			{
				return false;
			}
			
			MoveFlags flags = moveTable.flags[i];
			
			// The move's flags need at least one bit in common with the current move types;
			// GetCurrentMoveTypes is called here with false. A move whose type bits are all absent
			// from the current set is rejected.
			if ((flags & GetCurrentMoveTypes(moveTable, false)) == 0)
			{
				return false;
			}
			
			// Same rule as above, applied to the current move categories: at least one shared bit
			// is required.
			if ((flags & GetCurrentMoveCategories()) == 0)
			{
				return false;
			}
			
			// Both sides are masked by the move's own flags, so two things must hold. Each of
			// NoGround, CrouchMove and NoAir that the move sets must be present in the current
			// conditions. The current conditions must also share no other bit with the move's
			// flags. Example: a move flagged only CrouchMove passes when the current conditions
			// contain CrouchMove, and fails when they do not.
			if ((flags & GetCurrentFixedMoveConditions()) != (flags & (MoveFlags.NoGround | MoveFlags.CrouchMove | MoveFlags.NoAir)))
			{
				return false;
			}
			
			// This check applies only when the table has alt moves. The move's AltMove bit must
			// then match UseAltMoves(), so at any moment either the alt entries or the plain
			// entries are eligible, never both.
			if (moveTable.hasAltMoves && ((flags & MoveFlags.AltMove) != 0) != UseAltMoves())
			{
				return false;
			}
			
			// 0xFF marks an entry with no prior-move requirement. Any other value must equal the
			// index this character stored when it last committed a move, which lets moves chain.
			// Example: priorMoveIndex[i] == 3 passes only right after entry 3 started.
			if (moveTable.priorMoveIndex[i] != 0xFF && moveTable.priorMoveIndex[i] != this.priorMoveIndex)
			{
				return false;
			}
			
			// The unlock index is consulted only when the HasUnlockIndex flag is set; other
			// entries ignore unlockIndex[i].
			if ((flags & MoveFlags.HasUnlockIndex) != 0 && !IsMoveUnlocked(moveTable.unlockIndex[i]))
			{
				return false;
			}
			
			// The moveCondition delegate is invoked only when HasMoveCondition is set. It receives
			// the entry's state and false as its last argument, and a false result rejects the
			// move.
			if ((flags & MoveFlags.HasMoveCondition) != 0 && !moveTable.extraData[i].moveCondition(this, moveTable.states[i], updateContext, false))
			{
				return false;
			}
			
			if (target != null && (flags & MoveFlags.AllRequireDownedCharacter) != 0 && !(target.CurrentState is Character.IAmDowned))
			{
				return false;
			}
			
			// This check is optional and runs only for entries that carry the
			// IsOverADownedCharacter flag.
			if ((flags & MoveFlags.IsOverADownedCharacter) != 0 && !IsOverADownedCharacter(updateContext))
			{
				return false;
			}
			
			// Also optional: the test runs against the state the move would enter, not the
			// character's current state.
			if ((flags & MoveFlags.CouldAttackHitADownedCharacter) != 0 && !CouldAttackHitADownedCharacter(moveTable.states[i], updateContext))
			{
				return false;
			}
			
			// moveVictimList lives on the UpdateContext, so it is shared scratch storage. It is
			// cleared first so that entries left by an earlier caller are not counted as victims
			// of this move.
			if ((flags & MoveFlags.HasMoveFindVictims) != 0)
			{
				updateContext.moveVictimList.Clear();
				
				moveTable.extraData[i].moveFindVictims(this, moveTable.states[i], updateContext, updateContext.moveVictimList);
				
				// The move is rejected when the victim finder returns nothing.
				if (updateContext.moveVictimList.Count == 0)
				{
					return false;
				}
			}
			
			// This runs before priorMoveIndex is overwritten below, so while it executes the
			// character still holds the previous move's index.
			UpdateBoringMoveStatus(moveTable, (byte)i);
			
			// Per-move hit tracking restarts for the move being committed.
			lastMoveHit = false;
			lastMoveHitButWasBoring = false;
			
			// This value is what the prior-move check compares against on the next call. Because
			// it is stored as a byte, i is expected to fit in 0–255.
			priorMoveIndex = (byte)i;
			
			specialTimer = 0;
			
			StateProvider.State newState;
			
			// A stateless action performs the move without a state change, so the current state
			// stays as it is.
			if ((flags & MoveFlags.HasStatelessAction) != 0)
			{
				newState = null;
				moveTable.extraData[i].statelessAction(this, updateContext);
			}
			else
			{
				newState = moveTable.states[i];
				// The entry's state becomes current; true is passed to _DirectlySetState.
				_DirectlySetState(newState, updateContext, true);
			}
			
			// The shared victim list is cleared after commit. The finder's results were therefore
			// available only to the action or state change made above during this call.
			updateContext.moveVictimList.Clear();
			
			return true;
		}
		
		/// <summary>
		/// Speeds are exact Fraction values. Compared with MilkMoveRate, both X speeds are lower
		/// (walk 1/1 against 5/4, run 5/3 against 11/6) and both Z speeds are the same.
		/// </summary>
		protected static readonly CharacterMoveRate SlowWithHeavyWeaponMoveRate = new CharacterMoveRate()
		{
			walkSpeedX = new Fraction(1, 1),
			walkSpeedZ = new Fraction(2, 3),
			runSpeedX = new Fraction(5, 3),
			runSpeedZ = new Fraction(1, 2)
		};
		
		/// <summary>
		/// Unlike the rate above, this one is public, so it can be read outside the Character
		/// hierarchy.
		/// </summary>
		public static readonly CharacterMoveRate MilkMoveRate = new CharacterMoveRate()
		{
			walkSpeedX = new Fraction(5, 4),
			walkSpeedZ = new Fraction(2, 3),
			runSpeedX = new Fraction(11, 6),
			runSpeedZ = new Fraction(1, 2)
		};
		
		/// <summary>
		/// The delegate is cached in a static readonly field so one instance is reused. A victim
		/// matches when its current state implements IAmDowned, as KnockDownLandState and its
		/// subclasses do.
		/// </summary>
		private static readonly Func<Character, bool> DownedCharacterCriteriaFunction = victim => victim.CurrentState is Character.IAmDowned;
		
		/// <summary>
		/// Same pattern as above, matching states that implement IAmVulnerable.
		/// </summary>
		private static readonly Func<Character, bool> VulnerableCharacterCriteriaFunction = victim => victim.CurrentState is Character.IAmVulnerable;
		
		/// <summary>
		/// Has no members; its effect comes from other code testing for these markers. It cannot be
		/// hit, grabbed or hurt.
		/// </summary>
		public class SleepingGnomeState : StateProvider.State, Ambulator.ICantBeHit, Character.ICantBeGrabbed, Ambulator.ICantBeHurt, IAmAGnome
		{
		}
		
		public class StoryCrouchingState : StateProvider.State, Ambulator.ICantBeHit
		{
		}
		
		public class PhysicsState : StateProvider.State
		{
		}
		
		/// <summary>
		/// Both gravity values default to -51. The no-bounce variants change GravityDown to -102,
		/// and the cannonball victim states change it to -17. No subclass shown overrides
		/// GravityUp, so it stays -51 in all of them.
		/// </summary>
		public class BallisticState : PhysicsState, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget
		{
			public virtual int GravityUp { get { return -51; } }
			public virtual int GravityDown { get { return -51; } }
			public virtual bool CanBounce { get { return true; } }
			public virtual bool ForceRoll { get { return false; } }
			public virtual bool SelfInitiated { get { return false; } }
		}
		
		/// <summary>
		/// Adds only the marker for states that must be reset after respawning; the physics values
		/// are the base defaults.
		/// </summary>
		public class StoryBallisticState : BallisticState, Character.INeedToResetAfterRespawning
		{
		}
		
		public class BallisticForceRollState : BallisticState
		{
			public override bool ForceRoll { get { return true; } }
		}
		
		public class BallisticNoBounceState : BallisticState
		{
			public override int GravityDown { get { return -102; } }
			public override bool CanBounce { get { return false; } }
		}
		
		/// <summary>
		/// This class derives from BallisticState, not from BallisticNoBounceState, so it repeats
		/// -102 and CanBounce false itself. Changing BallisticNoBounceState will not affect it.
		/// </summary>
		public class BallisticNoBounceForceRollState : BallisticState
		{
			public override int GravityDown { get { return -102; } }
			public override bool CanBounce { get { return false; } }
			public override bool ForceRoll { get { return true; } }
		}
		
		/// <summary>
		/// Inherits -102 gravity, no bounce and forced roll. It is the only ballistic state shown
		/// that reports SelfInitiated as true.
		/// </summary>
		public class BallisticBarrelRollState : BallisticNoBounceForceRollState
		{
			public override bool SelfInitiated { get { return true; } }
		}
		
		/// <summary>
		/// Falls with GravityDown -17 and forces a roll. The CanBounce override only repeats the
		/// base value of true.
		/// </summary>
		public class BallisticCannonballVictimState : BallisticState
		{
			public override int GravityDown { get { return -17; } }
			public override bool ForceRoll { get { return true; } }
			public override bool CanBounce { get { return true; } }
		}
		
		/// <summary>
		/// Keeps -17 gravity and the forced roll from its parent, and only turns bouncing off.
		/// </summary>
		public class BallisticNoBounceCannonballVictimState : BallisticCannonballVictimState
		{
			public override bool CanBounce { get { return false; } }
		}
		
		/// <summary>
		/// Blocks outside input, unlike RollingState, which adds no markers to PhysicsState.
		/// </summary>
		public class FlyingState : PhysicsState, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		public class RollingState : PhysicsState
		{
		}
		
		/// <summary>
		/// Subclasses inherit all three markers. Those that also implement ICanAirPush add it
		/// themselves; ClotheslinedState, SpinningFallState, the fire states and the electrocute
		/// state do not.
		/// </summary>
		protected class KnockDownState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget
		{
		}
		
		protected class KnockDownFallState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Every subclass inherits IAmDowned, so DownedCharacterCriteriaFunction matches it. Those
		/// subclasses are the tripped, clotheslined, blown-back and both wall-hit landing states.
		/// Because the base is Ambulator.LandingState, these also inherit whatever that landing
		/// behaviour does.
		/// </summary>
		protected class KnockDownLandState : Ambulator.LandingState, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, Character.IAmFaceUp, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		protected class StandardKnockDownState : KnockDownState, ICanAirPush
		{
		}
		
		protected class TrippedState : KnockDownState, ICanAirPush
		{
		}
		
		protected class TrippedFallState : KnockDownState, ICanAirPush
		{
		}
		
		protected class TrippedLandState : KnockDownLandState
		{
		}
		
		protected class ClotheslinedState : KnockDownState
		{
		}
		
		/// <summary>
		/// This is the only subclass of KnockDownFallState shown here; the other fall states derive
		/// elsewhere.
		/// </summary>
		protected class ClotheslinedFallState : KnockDownFallState
		{
		}
		
		protected class ClotheslinedLandState : KnockDownLandState
		{
		}
		
		protected class BackFlipState : KnockDownState, ICanAirPush
		{
		}
		
		protected class BackFlipTossState : BackFlipState
		{
		}
		
		/// <summary>
		/// Inherits ICanAirPush and the knock-down markers through BackFlipState.
		/// </summary>
		protected class TimeFluxBackFlipState : BackFlipState
		{
		}
		
		protected class TimeFluxBackFlipFallState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget, ICanAirPush
		{
		}
		
		protected class BackFlipFallState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget, ICanAirPush
		{
		}
		
		/// <summary>
		/// Marks only the loss of outside input. Unlike KnockDownLandState, it is not treated as
		/// downed or ungrabbable.
		/// </summary>
		protected class BackFlipLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class TwistState : KnockDownState, ICanAirPush
		{
		}
		
		protected class TwistFallState : KnockDownState, ICanAirPush
		{
		}
		
		protected class SpinningFallState : KnockDownState
		{
		}
		
		protected class BlownBackState : KnockDownState, ICanAirPush
		{
		}
		
		protected class BlownBackLandState : KnockDownLandState
		{
		}
		
		/// <summary>
		/// Carries the same three markers as KnockDownState but does not derive from it, so a test
		/// for KnockDownState will not match the wall-hit states.
		/// </summary>
		protected class WallHitState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget
		{
		}
		
		protected class WallHitFaceState : WallHitState
		{
		}
		
		protected class WallHitFallState : StateProvider.State, IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, IWhenAiDeprioritiseTarget
		{
		}
		
		protected class WallHitFaceFallState : WallHitFallState
		{
		}
		
		protected class WallHitLandState : KnockDownLandState
		{
		}
		
		protected class WallHitFaceLandState : WallHitLandState
		{
		}
		
		protected class FireDamageState : KnockDownState
		{
		}
		
		protected class FireDamageFallingState : KnockDownState
		{
		}
		
		protected class ElectrocuteState : KnockDownState
		{
		}
		
		/// <summary>
		/// Unlike plain KnockDownState, it counts as downed and ungrabbable during the knock-down
		/// phase itself, not only after landing.
		/// </summary>
		protected class KoPunchState : KnockDownState, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// This class and the land state below have no access modifier, so they are private to
		/// Character. The land state marks itself with Ambulator.IAmLanding rather than deriving
		/// from LandingState.
		/// </summary>
		class KoPunchFallState : StateProvider.State, Character.IAmBeingKnockedDown, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		class KoPunchLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.IAmLanding
		{
		}
		
		/// <summary>
		/// Headbutted and FaceSmashed both add the downed and ungrabbable markers on top of
		/// KnockDownState.
		/// </summary>
		protected class HeadbuttedState : KnockDownState, IAmDowned, Character.ICantBeGrabbed, IWhenAiDeprioritiseTarget
		{
		}
		
		protected class FaceSmashedState : KnockDownState, IAmDowned, Character.ICantBeGrabbed, IWhenAiDeprioritiseTarget
		{
		}
		
		protected class UppercuttedState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class BelowTheBeltState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		/// <summary>
		/// Both nitrogen victim states hide the character from AI and block grabbing, but neither
		/// is marked as unhittable.
		/// </summary>
		protected class NitrogenVictimState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.ICantBeGrabbed, IAmInvisibleToAi
		{
		}
		
		protected class NitrogenVictimBounceState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.ICantBeGrabbed, IAmInvisibleToAi
		{
		}
		
		protected class NitrogenBreakerState : StateProvider.State
		{
		}
		
		/// <summary>
		/// This state is public. It cannot be hit or grabbed, and it is flagged for reset after
		/// respawning.
		/// </summary>
		public class RoadkillState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Ambulator.ICantBeHit, Character.ICantBeGrabbed, INeedToResetAfterRespawning
		{
		}
		
		/// <summary>
		/// Each concrete grapple attack must supply Symbol. The defaults are no damage, no points,
		/// UnlockIndex -1, nudging disabled and gravity off. Such an attack is interrupted by
		/// release and by the victim's defeat, but not by gravity. Of the subclasses shown,
		/// GroundPoundState overrides BaseDamage to 2, and ShoulderLiftState overrides only Symbol.
		/// BaseDamage and Points are bytes, limited to 0–255.
		/// </summary>
		public abstract class GrappleAttackState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, IAmASpecialAttack, IAmAGrappleAttack, IAmAttacking, StateProvider.IHaveSymbol, IDoDamage
		{
			public abstract string Symbol
			{
				get;
			}
			public virtual int UnlockIndex
			{
				get { return -1; }
			}
			public virtual byte BaseDamage
			{
				get { return 0; }
			}
			public virtual byte Points
			{
				get { return 0; }
			}
			public virtual bool NoNudge
			{ 
				get { return true; }
			}
			public virtual bool ApplyGravity
			{
				get { return false; }
			}
			public virtual bool AllowCancelling
			{
				get { return false; }
			}
			public virtual bool AllowDownedHits
			{
				get { return false; }
			}
			public virtual bool InterruptedByGravity
			{
				get { return false; }
			}
			public virtual bool InterruptedByRelease
			{
				get { return true; }
			}
			public virtual bool ReleaseWhenDone
			{
				get { return false; }
			}
			public virtual bool ForceDamageOnAttackFrame
			{
				get { return false; }
			}
			public virtual bool InterruptedByVictimDefeat
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// The defaults are FlipX on, FlipAfterDowned on and ApplyGravity on; every other flag is
		/// off. ApplyGravity defaults the opposite way from GrappleAttackState. Every subclass
		/// shown relies on the implicit constructor, so each passes loopAnimation true. Several
		/// overrides below only repeat a default and change nothing.
		/// </summary>
		protected abstract class GrappledState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{	
			protected GrappledState(bool loopAnimation = true) : base(loopAnimation)
			{
			}

			public abstract string Symbol
			{
				get;
			}
			public virtual bool FlipX
			{
				get { return true; }
			}
			public virtual bool ReverseAfterCompleting
			{
				get { return false; }
			}
			public virtual bool InterruptedByGravity
			{
				get { return false; }
			}
			public virtual bool DeferSetState
			{
				get { return false; }
			}
			public virtual bool EndInDownedState
			{
				get { return false; }
			}
			public virtual bool ResetDownedTimer
			{
				get { return false; }
			}
			public virtual bool FlipAfterDowned
			{
				get { return true; }
			}
			public virtual bool ApplyGravity
			{
				get { return true; }
			}
			public virtual bool ActiveRagDoll
			{
				get { return false; }
			}
		}
		
		protected class GroundPoundState : GrappleAttackState
		{
			public override byte BaseDamage
			{
				get { return 2; }
			}
			
			public override string Symbol
			{
				get { return Symbols.GroundPound; }
			}
		}
		
		/// <summary>
		/// This is the grabber's side of the full nelson and it blocks hits. The grabbed and hurt
		/// states below share the IAmBeingFullNelsoned marker.
		/// </summary>
		public class FullNelsonState : StateProvider.State, IBlockHits
		{
		}
		
		public class ShoulderLiftState : GrappleAttackState
		{
			public override string Symbol
			{
				get { return Symbols.ShoulderLift; }
			}
		}
		
		public class FullNelsonGrabbedState : StateProvider.State, Character.IAmBeingFullNelsoned, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class FullNelsonHurtState : StateProvider.State, Character.IAmBeingFullNelsoned, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		/// <summary>
		/// Turns off the X flip. The ReverseAfterCompleting override repeats the default of false.
		/// </summary>
		protected class ShoulderLiftVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.ShoulderLiftVictim; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return false; }
			}
		}
		
		protected class KneeSmashVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.KneeSmashVictim; }
			}
		}
		
		protected class GrappleKickbackVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.GrappleKickbackVictim; }
			}
		}
		
		/// <summary>
		/// Ends in the downed state and reverses after completing. It also implements the downed
		/// markers, so the victim already counts as downed while the grapple plays.
		/// </summary>
		protected class ElbowSmashVictimState : GrappledState, Character.IAmFaceDown, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{	
			public override string Symbol
			{
				get { return Symbols.ElbowSmashVictim; }
			}
			public override bool EndInDownedState
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// Defers setting state, reverses nothing and resets the downed timer. Its Fall and Land
		/// classes follow; only the Land class carries the downed markers.
		/// </summary>
		protected class ShoulderThrowVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.ShoulderThrowVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class ShoulderThrowVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class ShoulderThrowVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Like ShoulderThrowVictimState but without the X flip, and with its own Fall and Land
		/// classes.
		/// </summary>
		protected class TrashThrowVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.TrashThrowVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class TrashThrowVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class TrashThrowVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// One of three grapple victim states shown with an active rag doll, alongside Suplex and
		/// BusterDriver. It keeps the default X flip.
		/// </summary>
		protected class HammerThrowVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.HammerThrowVictim; }
			}
			public override bool ActiveRagDoll
			{
				get { return true; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class GrapplePopKickVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.GrapplePopKickVictim; }
			}
		}
		
		protected class HammerKnifeSlamVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.HammerKnifeSlamVictim; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
		}
		
		protected class PistonPressVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.PistonPressVictim; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
		}
		
		/// <summary>
		/// Face-up and downed during the grapple, with no X flip, and it ends in the downed state.
		/// </summary>
		protected class MindMeetingVictimState : GrappledState, Character.IAmFaceUp, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{	
			public override string Symbol
			{
				get { return Symbols.MindMeetingVictim; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool EndInDownedState
			{
				get { return true; }
			}
		}
		
		protected class GrapplePunchVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.GrapplePunchVictim; }
			}
		}
		
		/// <summary>
		/// Carries the downed markers but leaves EndInDownedState at false. It resets the downed
		/// timer, and it has a separate FlyingState subclass below.
		/// </summary>
		protected class JavelinManVictimState : GrappledState, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{	
			public override string Symbol
			{
				get { return Symbols.JavelinManVictim; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class JavelinManVictimFlyingState : FlyingState
		{	
		}
		
		/// <summary>
		/// Sets every behaviour flag except gravity and rag doll, and has matching Fall and Land
		/// classes.
		/// </summary>
		protected class RollingTossVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.RollingTossVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class RollingTossVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class RollingTossVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Same flags as ShoulderThrowVictimState except that the X flip is off.
		/// </summary>
		protected class AcornBreakerVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.AcornBreakerVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class AcornBreakerVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class AcornBreakerVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Sets every flag except gravity changes and rag doll, and is face-up and downed while
		/// grappled.
		/// </summary>
		protected class BackGrappleKickVictimState : GrappledState, Character.IAmFaceUp, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
			public override string Symbol
			{
				get { return Symbols.BackGrappleKickVictim; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool EndInDownedState
			{
				get { return true; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class ClinchPunchVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.ClinchPunchVictim; }
			}
		}
		
		/// <summary>
		/// The only grapple victim state shown that overrides InterruptedByGravity to true.
		/// </summary>
		protected class ClinchThrowVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.ClinchThrowVictim; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool InterruptedByGravity
			{
				get { return true; }
			}
		}
		
		protected class GlenGrabPunchVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.GlenGrabPunchVictim; }
			}
		}
		
		/// <summary>
		/// Turns gravity off for the throw, turns the X flip off, and defers the state set.
		/// </summary>
		protected class HipTossVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.HipTossVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ApplyGravity
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class HipTossVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class HipTossVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Same flags as HipTossVictimState; the ReverseAfterCompleting override repeats the
		/// default.
		/// </summary>
		protected class KickTossVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.KickTossVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return false; }
			}
			public override bool ApplyGravity
			{
				get { return false; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		protected class KickTossVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class KickTossVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		protected class BbtVictimState : GrappledState, Character.IAmFaceUp, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
			public override string Symbol
			{
				get { return Symbols.BbtVictim; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool EndInDownedState
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// Like BbtVictimState but with an active rag doll.
		/// </summary>
		protected class SuplexVictimState : GrappledState, Character.IAmFaceUp, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
			public override string Symbol
			{
				get { return Symbols.SuplexVictim; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool EndInDownedState
			{
				get { return true; }
			}
			public override bool ActiveRagDoll
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// Downed and ungrabbable while grappled, and resets the downed timer. It leaves
		/// EndInDownedState false.
		/// </summary>
		protected class HurricanranaVictimState : GrappledState, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
			public override string Symbol
			{
				get { return Symbols.HurricanranaVictim; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ResetDownedTimer
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// Defers the state set and uses an active rag doll; it keeps gravity on.
		/// </summary>
		protected class BusterDriverVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.BusterDriverVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return false; }
			}
			public override bool ActiveRagDoll
			{
				get { return true; }
			}
		}
		
		protected class BusterDriverVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class BusterDriverVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		protected class AtomicDropVictimState : GrappledState
		{	
			public override string Symbol
			{
				get { return Symbols.AtomicDropVictim; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
		}
		
		/// <summary>
		/// This throw uses three GrappledState subclasses. The first turns gravity off. The Fall
		/// class restates gravity on, which is the default, and the Land class turns the X flip
		/// off. Plain LandFall and LandLand classes follow, and the last of these carries the
		/// downed markers.
		/// </summary>
		protected class MoonstalkerVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.MoonstalkerVictim; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool ApplyGravity
			{
				get { return false; }
			}
		}
		
		protected class MoonstalkerVictimFallState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.MoonstalkerVictimFall; }
			}
			public override bool ApplyGravity
			{
				get { return true; }
			}
		}
		
		protected class MoonstalkerVictimLandState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.MoonstalkerVictimLand; }
			}
			public override bool FlipX
			{
				get { return false; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
		}
		
		protected class MoonstalkerVictimLandFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
		}
		
		protected class MoonstalkerVictimLandLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IAmDowned, Character.ICantBeGrabbed, Character.IWhenAiDeprioritiseTarget
		{
		}
		
		/// <summary>
		/// Defers the state set, flips and reverses, with gravity turned off. No Fall or Land
		/// classes are declared for it here.
		/// </summary>
		protected class CitizensElbowVictimState : GrappledState
		{
			public override string Symbol
			{
				get { return Symbols.CitizensElbowVictim; }
			}
			public override bool FlipX
			{
				get { return true; }
			}
			public override bool DeferSetState
			{
				get { return true; }
			}
			public override bool ReverseAfterCompleting
			{
				get { return true; }
			}
			public override bool ApplyGravity
			{
				get { return false; }
			}
		}
	}
}
