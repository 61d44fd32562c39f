/*
 * Defines a hero-side character with a slim form and a timed fat form, built through a factory as
 * either a canonical or a clone instance. Each update, eating three food while any fat move is
 * unlocked starts a transform state. Once TimeElapsed reports 1800 past the frame stamped when
 * fattening finished, a reverse transform runs. While fat, the character swaps animation sets,
 * uses a slower move rate, adds a Fat context tag and uses the alternate moves registered in
 * SetupMoveTable. Each move is a nested state class holding its symbol, unlock index, damage and
 * points. Methods named State_<Name>_<Phase> give that state its behaviour, and several grapples
 * chain start, fall and land states on animation end and ground contact.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.Heroes {
	/// <summary>
	/// Also serves as an ICanBeCloned and IAmHeroAlly. Its fat form is tracked by fatStartedAt and
	/// foodEaten, and the slim skin is kept in slimAnimationSet so it can be restored after
	/// animationSet has been swapped.
	/// </summary>
	public class Mike : Character, ICanBeCloned, IAmHeroAlly {
		public override CharacterType Type { get { return CharacterType.Mike; } }
		/// <summary>
		/// Holds -1 while slim. Otherwise it holds the GameState.frameCounter value taken when the
		/// BecomeFat animation finished. BecomeNotFat resets it to -1 only when its own animation
		/// ends, so IsFat stays true for the whole reverse transform.
		/// </summary>
		public int fatStartedAt = -1;
		/// <summary>
		/// Food counter checked in Update. Each transform takes away exactly three, so any extra
		/// carries over. For example, 4 becomes 1 and 1 piece remains for next time. It is public,
		/// so it is written to from outside this class.
		/// </summary>
		public byte foodEaten;
		/// <summary>
		/// Set once in the constructor from the animation set the factory passed in. It is not
		/// replaced when the character fattens, so it keeps the slim skin while animationSet holds
		/// the fat one.
		/// </summary>
		private Pixel3D.Animations.AnimationSet slimAnimationSet;
		/// <summary>
		/// Falls back to the current animationSet only when no slim set was stored. This lets
		/// GetFatAnimationSet pick a colour variant from the slim skin even if called while fat.
		/// </summary>
		public override AnimationSet RegularSkin { get { return slimAnimationSet ?? animationSet; } }

		/// <summary>
		/// Gates the food-driven transform in Update. If none of these six fat moves is unlocked,
		/// eating never makes the character fat, however much food piles up.
		/// </summary>
		public bool HasAFatMove {
			get { return IsMoveUnlocked((byte)Move.FatCartwheelie) || IsMoveUnlocked((byte)Move.FatBullet) || IsMoveUnlocked((byte)Move.FatJumpAttack) || IsMoveUnlocked((byte)Move.BellyBump) || IsMoveUnlocked((byte)Move.BellyBoop) || IsMoveUnlocked((byte)Move.SuperBarf); }
		}

		#region Creation
		/// <summary>
		/// Creates the main instance with canonical naming and the mike definition as its animation
		/// set, which the constructor then stores as the slim skin.
		/// </summary>
		public static Mike Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var c = CharacterFactory.Character<Mike>(updateContext, position, NamingType.Canonical, controllerType, team, updateContext.GameState.definitions.mike);
			return c;
		}
		/// <summary>
		/// Creates a clone with no naming and the mikeClone definition. IsClone is set only after
		/// the factory returns, so anything run during factory construction still sees it as false.
		/// </summary>
		public static Mike CreateClone(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			var c = CharacterFactory.Character<Mike>(updateContext, position, NamingType.None, controllerType, team, updateContext.GameState.definitions.mikeClone);

			// The cast is needed because IsClone is implemented explicitly below and cannot be
			// reached through a Mike-typed reference.
			ICanBeCloned self = c;
			self.IsClone = true;

			return c;
		}

		/// <summary>
		/// Explicit interface auto-property. CreateClone is the only code here that sets it.
		/// </summary>
		bool ICanBeCloned.IsClone { get; set; }

		/// <summary>
		/// Taunting is allowed in every situation, without looking at the update context.
		/// </summary>
		public override bool CanTaunt(UpdateContext updateContext) { return true; }
		public bool IsFat { get { return fatStartedAt > -1; } }
		/// <summary>
		/// Ties alternate-move use to the fat form. The fat moves registered on the alternate
		/// builder in SetupMoveTable therefore apply while fatStartedAt is set.
		/// </summary>
		public override bool UseAltMoves() { return IsFat; }

		/// <summary>
		/// Adds the Fat symbol on top of whatever context the base class adds, so tag-based lookups
		/// made through this method see a Fat tag while the character is fat.
		/// </summary>
		public override TagSet AddContextTo(TagSet tagSet) {
			tagSet = base.AddContextTo(tagSet);

			if (IsFat) {
				return new TagSet(tagSet, Symbols.Fat);
			}

			return tagSet;
		}
		#endregion

		#region Code

		/// <summary>
		/// Whatever set is passed in becomes both the live animationSet (through the base
		/// constructor) and the slim skin used to undo the fat form.
		/// </summary>
		public Mike(Pixel3D.Animations.AnimationSet animationSet):base(animationSet) {
			this.slimAnimationSet = animationSet;
		}

		/// <summary>
		/// 90 matches the charge length given to the SumoStomp and ThumbPunch charge moves in
		/// SetupMoveTable.
		/// </summary>
		protected override int ChargePunchTime { get { return 90; } }
		protected override int ChargeKickTime { get { return 90; } }

		#region Update
		/// <summary>
		/// The base update runs first. After it, food is checked before the fat timer. The food
		/// check does not look at IsFat, so three more food while already fat enters BecomeFatState
		/// again. When that finishes, fatStartedAt is stamped anew and the 1800 window restarts.
		/// </summary>
		public override void Update(UpdateContext updateContext) {
			base.Update(updateContext);

			// Subtracting 3 cannot underflow the byte, because the branch only runs when foodEaten
			// is at least 3. For example, 5 becomes 2.
			if (foodEaten >= 3 && HasAFatMove) {
				foodEaten -= 3;
				SetState<BecomeFatState>(updateContext);
			}

			// fatStartedAt keeps its value until BecomeNotFatState finishes its animation, so this
			// condition stays true during the reverse transform.
			if (fatStartedAt > -1 && updateContext.TimeElapsed(fatStartedAt, 1800)) {
				SetState<BecomeNotFatState>(updateContext);
			}
		}
		#endregion

		#region Movement
		/// <summary>
		/// Fat speeds as fractions: walking 1 on X and 2/3 on Z, running 2 on X and 1/2 on Z. Slim
		/// speeds come from the base class.
		/// </summary>
		static readonly CharacterMoveRate MikeFatMoveRate = new CharacterMoveRate { walkSpeedX = new Fraction(1, 1), walkSpeedZ = new Fraction(2, 3), runSpeedX = new Fraction(2, 1), runSpeedZ = new Fraction(1, 2) };
		public override CharacterMoveRate GetMoveRate()
		{
			// Uses the same test as IsFat, because fatStartedAt only ever holds -1 or a
			// frame-counter value.
			if (fatStartedAt != -1) { return MikeFatMoveRate; }
			return base.GetMoveRate();
		}

		/// <summary>
		/// Grab-jumping is switched off whenever the character is fat, even when CanJump allows a
		/// jump.
		/// </summary>
		protected override bool CanGrabJump { get { return CanJump && !IsFat; } }
		#endregion

		#region Moves
		#region Move Tables
		/// <summary>
		/// Shared by every Mike. SetupMoveTable fills it through the builder's out parameter, and
		/// GetMoveTable returns null until that method has run.
		/// </summary>
		static MoveTable moveTable;
		/// <summary>
		/// Values are unlock indices passed to IsMoveUnlocked and returned by UnlockIndex. The
		/// first six all share -1, so counting restarts after Chomp: Backslap is 0, InchPunch 1,
		/// and so on up to SuperBarf at 26.
		/// </summary>
		public enum Move : int {
			EyePoke = -1,
			QuickKick = -1,
			TummyDummy = -1,
			JumpPalm = -1,
			JumpKick = -1,
			Chomp = -1,
			Backslap,
			InchPunch,
			CircusKick,
			ButtBounce,
			PlumberJumpKick,
			Backhand,
			SpinnyThing,
			HurlyBurly,
			JumpHurlyBurly,
			SumoStomp,
			ThumbPunch,
			SpikeyMikey,
			HackeySack,
			Cartwheelie,
			Bobsled,
			FlipFatter,
			AlleyOop,
			BarrelToss,
			SpineMoosher,
			TanookiDrop,
			TwirlyNoodle,
			BellyBump,
			BellyBoop,
			FatJumpAttack,
			FatCartwheelie,
			FatBullet,
			SuperBarf
		}

		#region Move Implementation
		/// <summary>
		/// Starter moves like this one return -1 as UnlockIndex instead of a Move value. The other
		/// moves return their own Move entry.
		/// </summary>
		class EyePokeState : AttackState {
			public override string Symbol { get { return Symbols.EyePoke; } }
			public override int UnlockIndex { get { return -1; } }
			public override byte BaseDamage { get { return 2; } }
		}
		class BackslapState : AttackState {
			public override string Symbol { get { return Symbols.Backslap; } }
			public override int UnlockIndex { get { return (int)Move.Backslap; } }
			public override byte BaseDamage { get { return 2; } }
		}
		class InchPunchState : AttackState {
			public override string Symbol { get { return Symbols.InchPunch; } }
			public override int UnlockIndex { get { return (int)Move.InchPunch; } }
			public override byte BaseDamage { get { return 5; } }
		}
		class QuickKickState : AttackState {
			public override string Symbol { get { return Symbols.QuickKick; } }
			public override int UnlockIndex { get { return -1; } }
			public override byte BaseDamage { get { return 2; } }
		}
		class CircusKickState : AttackState {
			public override string Symbol { get { return Symbols.CircusKick; } }
			public override int UnlockIndex { get { return (int)Move.CircusKick; } }
			public override byte BaseDamage { get { return 5; } }
			/// <summary>
			/// Gravity is switched off for this kick, which the leap sequence at the Airborne step
			/// builds on before InchPunch.
			/// </summary>
			public override bool ApplyGravity { get { return false; } }
		}
		/// <summary>
		/// Reuses the whole CircusKick setup as a grapple follow-up bound to Kick at both front and
		/// back grabs. Its -1 index and IIgnoreMoveList set it apart from the listed CircusKick.
		/// </summary>
		class GrappleCircusKickState : CircusKickState, IIgnoreMoveList {
			public override int UnlockIndex { get { return -1; } }
		}
		class TummyDummyState : RunningAttackState {
			public override string Symbol { get { return Symbols.TummyDummy; } }
			public override int UnlockIndex { get { return -1; } }
			public override byte BaseDamage { get { return 2; } }
		}
		class ButtBounceState : RunningAttackState {
			public override string Symbol { get { return Symbols.ButtBounce; } }
			public override int UnlockIndex { get { return (int)Move.ButtBounce; } }
			public override byte BaseDamage { get { return 2; } }
			/// <summary>
			/// Gravity and slide stop are both off. The untracked Kick entry in SetupMoveTable can
			/// restart this state from within itself.
			/// </summary>
			public override bool ApplyGravity { get { return false; } }
			public override bool SlideStop { get { return false; } }
		}
		class JumpPalmState : AirAttackState {
			public override string Symbol { get { return Symbols.JumpPalm; } }
			public override int UnlockIndex { get { return -1; } }
			public override byte BaseDamage { get { return 2; } }
		}
		class JumpKickState : AirAttackState {
			public override string Symbol { get { return Symbols.JumpKick; } }
			public override int UnlockIndex { get { return -1; } }
			public override byte BaseDamage { get { return 5; } }
		}
		class BackhandState : SecondaryAttackState {
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
			public override string Symbol { get { return Symbols.BackhandFlipX; } }
			public override int UnlockIndex { get { return (int)Move.Backhand; } }
		}
		/// <summary>
		/// Both horizontal motion and gravity from the base are off, because
		/// State_PlumberJumpKick_Update moves the character itself by input and by
		/// MoveTryFallToGround.
		/// </summary>
		class PlumberJumpKickState : SpecialAirAttackState {
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.PlumberJumpKick; } }
			public override int UnlockIndex { get { return (int)Move.PlumberJumpKick; } }
			public override bool CanCancel { get { return true; } }
			public override bool ApplyHorizontalMotion { get { return false; } }
			public override bool ApplyGravity { get { return false; } }
		}
		/// <summary>
		/// Allows one PlumberJumpKick per airtime. BeginState clears it, and
		/// State_Landing_BeginState sets it again. The move condition reads it.
		/// </summary>
		bool canPlumberJumpKick = true;
		class ChompState : GrappleAttackState {
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.Chomp; } }
			public override int UnlockIndex { get { return -1; } }
		}
		class SpinnyThingState : GrappleAttackState {
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.SpinnyThing; } }
			public override int UnlockIndex { get { return (int)Move.SpinnyThing; } }
			public override bool ReleaseWhenDone { get { return true; } }
			public override bool ApplyGravity { get { return true; } }
		}
		/// <summary>
		/// Uses -1 as its unlock index even though the Move enum has a HurlyBurly entry. The throw
		/// itself happens in State_HurlyBurly_AnimationTriggers.
		/// </summary>
		class HurlyBurlyState : GrappleAttackState, IAmAThrowingAttack {
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.HurlyBurly; } }
			public override int UnlockIndex { get { return -1; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		/// <summary>
		/// Has no members of its own. The only difference is its BeginState, which turns the
		/// character around before running the HurlyBurly grapple.
		/// </summary>
		class HurlyBurlyBackwardsState : HurlyBurlyState {
		}
		class JumpHurlyBurlyState : GrappleAttackState, IAmAThrowingAttack {
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.JumpHurlyBurly; } }
			public override int UnlockIndex { get { return (int)Move.JumpHurlyBurly; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		class JumpHurlyBurlyBackwardsState : JumpHurlyBurlyState {
		}
		class HackeySackState : GrappleAttackState {
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.HackeySack; } }
			public override int UnlockIndex { get { return (int)Move.HackeySack; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		class SpikeyMikeyState : GrappleAttackState, IAmAThrowingAttack {
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
			public override string Symbol { get { return Symbols.SpikeyMikey; } }
			public override int UnlockIndex { get { return (int)Move.SpikeyMikey; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		class BarrelTossState : GrappleAttackState, IAmAThrowingAttack {
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
			public override int UnlockIndex { get { return (int)Move.BarrelToss; } }
			public override string Symbol { get { return Symbols.BarrelToss; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		class AlleyOopState : GrappleAttackState, IAmAThrowingAttack {
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.AlleyOop; } }
			public override int UnlockIndex { get { return (int)Move.AlleyOop; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		class CartwheelieState : RunningAttackState {
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.Cartwheelie; } }
			public override int UnlockIndex { get { return (int)Move.Cartwheelie; } }
			public override bool SlideStop { get { return false; } }
			public override bool InterruptedByGravity { get { return false; } }
		}
		/// <summary>
		/// Special air attack that only hits downed characters. Its fall and land halves carry the
		/// same unlock index and are reached through FallingSymbol and LandingSymbol.
		/// </summary>
		class TanookiDropState : SplitSpecialAttackState {
			public override int UnlockIndex { get { return (int)Move.TanookiDrop; } }
			public override string Symbol { get { return Symbols.TanookiDrop; } }
			public override string FallingSymbol { get { return Symbols.TanookiDropFall; } }
			public override bool ApplyGravity { get { return true; } }
			public override bool AllowDownedHits { get { return true; } }
			public override bool DownedHitsOnly { get { return true; } }
			public override byte Points { get { return 15; } }
			public override byte BaseDamage { get { return 5; } }
		}
		class TanookiDropStateFallState : SplitSpecialAttackFallState {
			public override string Symbol { get { return Symbols.TanookiDropFall; } }
			public override int UnlockIndex { get { return (int)Move.TanookiDrop; } }
			public override string LandingSymbol { get { return Symbols.TanookiDropLand; } }
		}
		class TanookiDropStateLandState : SplitSpecialAttackLandState {
			public override string Symbol { get { return Symbols.TanookiDropLand; } }
			public override int UnlockIndex { get { return (int)Move.TanookiDrop; } }
		}
		/// <summary>
		/// Public, unlike the other move states, and marked IProtoAttack. Its animation triggers
		/// spawn a SumoStomp effect rather than hitting directly.
		/// </summary>
		public class SumoStompState : SpecialAttackState, IProtoAttack {
			public override string Symbol { get { return Symbols.SumoStomp; } }
			public override int UnlockIndex { get { return (int)Move.SumoStomp; } }
			public override byte Points { get { return 31; } }
			public override byte BaseDamage { get { return 10; } }
			public override bool CanCancel { get { return true; } }
		}
		class ThumbPunchState : SpecialAttackState {
			public override string Symbol { get { return Symbols.ThumbPunch; } }
			public override int UnlockIndex { get { return (int)Move.ThumbPunch; } }
			public override byte Points { get { return 7; } }
			public override byte BaseDamage { get { return 2; } }
			public override bool CanCancel { get { return true; } }
		}
		/// <summary>
		/// Special running attack that opens Bobsled and TwirlyNoodle. Its own index is -1 and it
		/// ignores the move list, while its fall and land halves report Bobsled's index. Its move
		/// condition needs either Bobsled or TwirlyNoodle unlocked.
		/// </summary>
		class BobsledFailState : SplitSpecialRunningAttackState, IIgnoreMoveList {
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
			public override int UnlockIndex { get { return -1; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool SlideStop { get { return false; } }
			public override string Symbol { get { return Symbols.BobsledFail; } }
			public override string FallingSymbol { get { return Symbols.BobsledFailFall; } }
		}
		class BobsledFailFallState : SplitFallAttackState {
			public override string Symbol { get { return Symbols.BobsledFailFall; } }
			public override int UnlockIndex { get { return (int)Move.Bobsled; } }
			public override string LandingSymbol { get { return Symbols.BobsledFailLand; } }
			public override bool ApplyGravity { get { return true; } }
		}
		/// <summary>
		/// Landing from a Bobsled miss leaves the character face down and downed. It cannot be
		/// grabbed, and AI deprioritises it as a target.
		/// </summary>
		class BobsledFailLandState : SplitLandAttackState, IAmFaceDown, IAmDowned, ICantBeGrabbed, IWhenAiDeprioritiseTarget {
			public override string Symbol { get { return Symbols.BobsledFailLand; } }
			public override int UnlockIndex { get { return (int)Move.Bobsled; } }
		}
		/// <summary>
		/// Deals no base damage. State_Bobsled_Update keeps it looping until a wall stops the
		/// slide.
		/// </summary>
		class BobsledState : GrappleAttackState, IAmAThrowingAttack {
			public override byte BaseDamage { get { return 0; } }
			public override string Symbol { get { return Symbols.Bobsled; } }
			public override int UnlockIndex { get { return (int)Move.Bobsled; } }
			public override bool ReleaseWhenDone { get { return true; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
		}
		/// <summary>
		/// First of five TwirlyNoodle states: start, fall, land, land-fall, land-land. Each later
		/// state is set by the update methods when its animation ends or the character reaches the
		/// ground.
		/// </summary>
		class TwirlyNoodleState : GrappleAttackState, IAmASplitMoveStart {
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
			public override string Symbol { get { return Symbols.TwirlyNoodle; } }
			public override int UnlockIndex { get { return (int)Move.TwirlyNoodle; } }
			public override bool ReleaseWhenDone { get { return true; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
			public string FallingSymbol { get { return Symbols.TwirlyNoodleFall; } }
		}
		class TwirlyNoodleFallState : GrappleAttackState, IAmASplitMoveFall {
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.TwirlyNoodleFall; } }
			public override int UnlockIndex { get { return (int)Move.TwirlyNoodle; } }
			public override bool ApplyGravity { get { return true; } }
			public string LandingSymbol { get { return Symbols.TwirlyNoodleLand; } }
		}
		class TwirlyNoodleLandState : GrappleAttackState, IAmASplitMove {
			public override byte BaseDamage { get { return 2; } }
			public override string Symbol { get { return Symbols.TwirlyNoodleLand; } }
			public override int UnlockIndex { get { return (int)Move.TwirlyNoodle; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool ForceDamageOnAttackFrame { get { return true; } }
		}
		class TwirlyNoodleLandFallState : GrappleAttackState, IAmASplitMoveFall {
			public override byte BaseDamage { get { return 0; } }
			public override string Symbol { get { return Symbols.TwirlyNoodleLandFall; } }
			public override int UnlockIndex { get { return (int)Move.TwirlyNoodle; } }
			public override bool ApplyGravity { get { return true; } }
			public string LandingSymbol { get { return Symbols.TwirlyNoodleLandLand; } }
		}
		class TwirlyNoodleLandLandState : GrappleAttackState, IAmASplitMove {
			public override byte BaseDamage { get { return 0; } }
			public override string Symbol { get { return Symbols.TwirlyNoodleLandLand; } }
			public override int UnlockIndex { get { return (int)Move.TwirlyNoodle; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool ApplyGravity { get { return true; } }
		}
		/// <summary>
		/// First of five FlipFatter states, with the same start, fall, land, land-fall, land-land
		/// chain as TwirlyNoodle. The land state carries the heaviest hit, at 10, and forces damage
		/// on its attack frame.
		/// </summary>
		class FlipFatterState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMoveStart {
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
			public override string Symbol { get { return Symbols.FlipFatter; } }
			public override int UnlockIndex { get { return (int)Move.FlipFatter; } }
			public override bool ApplyGravity { get { return false; } }
			public string FallingSymbol { get { return Symbols.FlipFatterFall; } }
		}
		class FlipFatterFallState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMoveFall {
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.FlipFatterFall; } }
			public override int UnlockIndex { get { return (int)Move.FlipFatter; } }
			public override bool ApplyGravity { get { return true; } }
			public string LandingSymbol { get { return Symbols.FlipFatterLand; } }
		}
		class FlipFatterLandState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMove {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.FlipFatterLand; } }
			public override int UnlockIndex { get { return (int)Move.FlipFatter; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool ForceDamageOnAttackFrame { get { return true; } }
		}
		class FlipFatterLandFallState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMoveFall {
			public override byte BaseDamage { get { return 0; } }
			public override string Symbol { get { return Symbols.FlipFatterLandFall; } }
			public override int UnlockIndex { get { return (int)Move.FlipFatter; } }
			public override bool ApplyGravity { get { return true; } }
			public string LandingSymbol { get { return Symbols.FlipFatterLandLand; } }
		}
		class FlipFatterLandLandState : GrappleAttackState, IAmAThrowingAttack, IAmASplitMove {
			public override byte BaseDamage { get { return 0; } }
			public override string Symbol { get { return Symbols.FlipFatterLandLand; } }
			public override int UnlockIndex { get { return (int)Move.FlipFatter; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool ApplyGravity { get { return false; } }
		}
		/// <summary>
		/// Opening swing for SpineMoosher, bound to Up plus Special. Any of its three phases turns
		/// into SpineMoosherState as soon as a grab trigger catches someone.
		/// </summary>
		class SpineMoosherFailState : SplitSpecialAttackState, IIgnoreMoveList {
			public override byte BaseDamage { get { return 10; } }
			public override byte Points { get { return 31; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
			public override bool ApplyGravity { get { return false; } }
			public override string Symbol { get { return Symbols.SpineMoosherFail; } }
			public override string FallingSymbol { get { return Symbols.SpineMoosherFailFall; } }
		}
		class SpineMoosherFailFallState : SplitFallAttackState {
			public override string Symbol { get { return Symbols.SpineMoosherFailFall; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
			public override string LandingSymbol { get { return Symbols.SpineMoosherFailLand; } }
			public override bool ApplyGravity { get { return true; } }
		}
		class SpineMoosherFailLandState : SplitLandAttackState {
			public override string Symbol { get { return Symbols.SpineMoosherFailLand; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
		}
		/// <summary>
		/// Runs after a successful SpineMoosherFail grab. Neither release nor victim defeat
		/// interrupts it, and it chains into fall and land states.
		/// </summary>
		class SpineMoosherState : GrappleAttackState, IAmASplitMoveStart {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.SpineMoosher; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
			public override bool ReleaseWhenDone { get { return true; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool InterruptedByVictimDefeat { get { return false; } }
			public string FallingSymbol { get { return Symbols.SpineMoosherFall; } }
		}
		class SpineMoosherFallState : GrappleAttackState, IAmASplitMoveFall {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.SpineMoosherFall; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
			public override bool ApplyGravity { get { return true; } }
			public string LandingSymbol { get { return Symbols.SpineMoosherLand; } }
		}
		class SpineMoosherLandState : GrappleAttackState, IAmASplitMove {
			public override byte BaseDamage { get { return 10; } }
			public override string Symbol { get { return Symbols.SpineMoosherLand; } }
			public override int UnlockIndex { get { return (int)Move.SpineMoosher; } }
			public override bool InterruptedByRelease { get { return false; } }
			public override bool ApplyGravity { get { return false; } }
			public override bool ForceDamageOnAttackFrame { get { return true; } }
		}
		/// <summary>
		/// Both transform states block hits, grabs and outside input while they play, so the form
		/// change cannot be cut short.
		/// </summary>
		class BecomeFatState : State, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput { }
		class BecomeNotFatState : State, ICantBeHit, ICantBeGrabbed, ICantRespondToOutsideInput { }
		class BellyBumpState : AttackState {
			public override string Symbol { get { return Symbols.BellyBump; } }
			public override int UnlockIndex { get { return (int)Move.BellyBump; } }
			public override byte BaseDamage { get { return 5; } }
		}
		class BellyBoopState : AttackState {
			public override string Symbol { get { return Symbols.BellyBoop; } }
			public override int UnlockIndex { get { return (int)Move.BellyBoop; } }
			public override byte BaseDamage { get { return 5; } }
		}
		class FatJumpAttackState : AirAttackState {
			public override string Symbol { get { return Symbols.FatJumpAttack; } }
			public override int UnlockIndex { get { return (int)Move.FatJumpAttack; } }
			public override byte BaseDamage { get { return 5; } }
		}
		/// <summary>
		/// Shares the Cartwheelie symbol but has its own fat unlock index. It is bound to both Kick
		/// and Punch while running in the fat table.
		/// </summary>
		class FatCartwheelieState : RunningAttackState {
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.Cartwheelie; } }
			public override int UnlockIndex { get { return (int)Move.FatCartwheelie; } }
			public override bool SlideStop { get { return false; } }
			public override bool InterruptedByGravity { get { return false; } }
		}
		class FatBulletState : RunningAttackState {
			public override byte BaseDamage { get { return 5; } }
			public override string Symbol { get { return Symbols.FatBullet; } }
			public override int UnlockIndex { get { return (int)Move.FatBullet; } }
			public override bool SlideStop { get { return false; } }
			public override bool InterruptedByGravity { get { return false; } }
		}
		/// <summary>
		/// The only grapple move here marked as a special attack. It has 20 base damage and 255
		/// points, the largest value a byte can hold.
		/// </summary>
		class SuperBarfState : GrappleAttackState, IAmASpecialAttack {
			public override byte BaseDamage { get { return 20; } }
			public override byte Points { get { return 255; } }
			public override string Symbol { get { return Symbols.SuperBarf; } }
			public override int UnlockIndex { get { return (int)Move.SuperBarf; } }
			public override bool ReleaseWhenDone { get { return true; } }
		}
		#endregion

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}

		/// <summary>
		/// Builds the slim and fat move tables in one pass and returns the static table the builder
		/// fills. Order matters where sequencer chains start again from entries added earlier.
		/// </summary>
		static MoveTable SetupMoveTable()
		{
			// The builder hands the table it creates back through the out parameter, which is how
			// the static field is set before any entries are added.
			var moveTableBuilder = new MoveTableBuilder<Mike>(out moveTable);

			MoveTableAddStandardMoves(moveTableBuilder);

			// special side grab moves
			moveTableBuilder.Add<ChompState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Punch);
			// Front grabs on the ground pick a throw by direction plus button. Right and Left with
			// Punch choose the forward and backwards HurlyBurly.
			moveTableBuilder.Add<HackeySackState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Up | PlayerButton.Kick);
			moveTableBuilder.Add<AlleyOopState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Up | PlayerButton.Punch);
			moveTableBuilder.Add<HurlyBurlyState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Right | PlayerButton.Punch);
			moveTableBuilder.Add<HurlyBurlyBackwardsState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Left | PlayerButton.Punch);
			moveTableBuilder.Add<BarrelTossState>(MoveFlags.GrappleFront | MoveFlags.IsOnGround, PlayerButton.Down | PlayerButton.Punch);
			moveTableBuilder.Add<FlipFatterState>(MoveFlags.GrappleBack | MoveFlags.IsOnGround, PlayerButton.Punch);
			// Kick from either side of a ground grab gives the grapple version of CircusKick.
			moveTableBuilder.Add<GrappleCircusKickState>(MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.IsOnGround, PlayerButton.Kick);

			// special air grab moves
			moveTableBuilder.Add<JumpHurlyBurlyState>(MoveFlags.GrappleFront | MoveFlags.IsInAir, PlayerButton.Right | PlayerButton.Kick);
			moveTableBuilder.Add<JumpHurlyBurlyBackwardsState>(MoveFlags.GrappleFront | MoveFlags.IsInAir, PlayerButton.Left | PlayerButton.Kick);
			moveTableBuilder.Add<SpikeyMikeyState>(MoveFlags.GrappleFront | MoveFlags.IsInAir, PlayerButton.Punch);

			#region Grounded Button Sequences
			// Each Sequence call adds a combo step after the previous one. Calls made straight on
			// normalSequencer start a combo from neutral on the ground.
			var normalSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);
			normalSequencer.Sequence<QuickKickState>(PlayerButton.Kick);
			normalSequencer.Sequence<EyePokeState>(PlayerButton.Punch);
			normalSequencer.Sequence<SpinnyThingState>(PlayerButton.Kick);
			normalSequencer.Sequence<CartwheelieState>(PlayerButton.Special);

			// backslap 
			var backslapSequencer = normalSequencer.Sequence<QuickKickState>(PlayerButton.Kick).Sequence<BackslapState>(PlayerButton.Punch);
			backslapSequencer.Sequence<InchPunchState>(PlayerButton.Punch);

			// circus kick
			normalSequencer.Sequence<QuickKickState>(PlayerButton.Kick).Sequence<CircusKickState>(PlayerButton.Kick);

			// Punch, Punch gives EyePoke then Backslap, and the next line lets Kick finish the
			// chain with CircusKick.
			var comboKickSequencer = normalSequencer.Sequence<EyePokeState>(PlayerButton.Punch).Sequence<BackslapState>(PlayerButton.Punch);

			// combo kick
			comboKickSequencer.Sequence<CircusKickState>(PlayerButton.Kick);

			// leap punch
			var leapSequencer = normalSequencer.Sequence<EyePokeState>(PlayerButton.Punch).Sequence<CircusKickState>(PlayerButton.Kick);
			// After EyePoke and CircusKick, the airborne flag is added so the final Punch for
			// InchPunch is taken while in the air.
			leapSequencer.AddFlags(MoveFlags.Airborne).Sequence<InchPunchState>(PlayerButton.Punch);

			// backhand
			normalSequencer.Sequence<BackhandState>(PlayerButton.Punch | PlayerButton.Kick);

			// spine moosher failure
			normalSequencer.Sequence<SpineMoosherFailState>(PlayerButton.Up | PlayerButton.Special);
			#endregion

			#region Running Button Sequences
			// Running inputs have their own sequencer. Special while running tries BobsledFail,
			// whose move condition needs Bobsled or TwirlyNoodle.
			var runningSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Running);
			runningSequencer.Sequence<TummyDummyState>(PlayerButton.Punch);
			runningSequencer.Sequence<ButtBounceState>(PlayerButton.Kick);
			runningSequencer.Sequence<BobsledFailState>(PlayerButton.Special);
			#endregion

			#region Airborne Button Sequences
			var airSequencer = moveTableBuilder.CreateSequencer(MoveFlags.Airborne);
			// Grab in the air leads to SpikeyMikey. State_SpikeyMikey_MoveFindVictims handles both
			// holding someone already and grabbing someone new.
			airSequencer.Sequence<SpikeyMikeyState>(PlayerButton.Grab);
			airSequencer.Sequence<PlumberJumpKickState>(PlayerButton.Punch | PlayerButton.Kick);
			airSequencer.Sequence<JumpPalmState>(PlayerButton.Punch);
			airSequencer.Sequence<JumpKickState>(PlayerButton.Kick);
			airSequencer.Sequence<TanookiDropState>(PlayerButton.Special);
			#endregion

			#region Untracked Actions
			// butt bounce
			moveTableBuilder.Add<ButtBounceState>(MoveFlags.State | MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running, PlayerButton.Kick, 255, typeof(ButtBounceState), delegate (Character self, State state, UpdateContext updateContext, bool moveSelection) { return moveSelection || (self.currentAnimation.frame > 10 && self.currentAnimation.frame < 13); });
			#endregion

			#region ChargeMoves
			// Holding Kick or Punch on the ground for 90 charges SumoStomp or ThumbPunch, matching
			// ChargeKickTime and ChargePunchTime.
			moveTableBuilder.AddChargeMove<SumoStompState>(MoveFlags.Grounded, PlayerButton.Kick, 90);
			moveTableBuilder.AddChargeMove<ThumbPunchState>(MoveFlags.Grounded, PlayerButton.Punch, 90);
			#endregion

			#region Altmoves
			// The alternate builder gets the standard moves as well, so the fat form keeps the
			// shared basics alongside its own attacks.
			var fatMoveTableBuilder = moveTableBuilder.CreateAltMoveBuilder();
			MoveTableAddStandardMoves(fatMoveTableBuilder);

			// fat moves
			fatMoveTableBuilder.Add<BellyBumpState>(MoveFlags.Grounded, PlayerButton.Punch);
			fatMoveTableBuilder.Add<BellyBoopState>(MoveFlags.Grounded, PlayerButton.Kick);
			fatMoveTableBuilder.Add<FatBulletState>(MoveFlags.Grounded, PlayerButton.Right | PlayerButton.Special);
			// Running and airborne fat attacks map Punch and Kick to the same state.
			fatMoveTableBuilder.Add<FatCartwheelieState>(MoveFlags.Running, PlayerButton.Kick);
			fatMoveTableBuilder.Add<FatCartwheelieState>(MoveFlags.Running, PlayerButton.Punch);
			fatMoveTableBuilder.Add<FatBulletState>(MoveFlags.Running, PlayerButton.Special);
			fatMoveTableBuilder.Add<FatJumpAttackState>(MoveFlags.Airborne, PlayerButton.Kick);
			fatMoveTableBuilder.Add<FatJumpAttackState>(MoveFlags.Airborne, PlayerButton.Punch);
			#endregion
			return moveTable;
		}
		#endregion

		#region Move Code
		void State_EyePoke_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.EyePoke);
		}
		void State_Backslap_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.Backslap);
		}
		void State_InchPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.InchPunch);
		}
		void State_QuickKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.QuickKick);
		}
		void State_ButtBounce_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			State_RunningAttack_BeginState(updateContext, previousState);
			// When ButtBounce restarts from itself through the untracked Kick entry, the animation
			// skips ahead to frame 3 instead of starting from the beginning.
			if (previousState is Mike.ButtBounceState) { currentAnimation.frame = 3; }
		}
		void State_JumpPalm_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.JumpPalm);
		}
		void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.JumpKick);
		}
		protected void State_Backhand_BeginState(UpdateContext updateContext, StateProvider.State previousState) { ResetAnimation(updateContext, Symbols.BackhandFlipX); }

		protected override void State_Landing_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			base.State_Landing_BeginState(updateContext, previousState);

			canPlumberJumpKick = true;
		}
		bool State_PlumberJumpKick_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection) {
			return canPlumberJumpKick;
		}
		/// <summary>
		/// walkFrameCounter is used as a repeat counter. Starting at 2, the update replays the
		/// animation at most twice more, each time with fresh upward thrust, so the kick plays up
		/// to three times in one jump.
		/// </summary>
		void State_PlumberJumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.walkFrameCounter = 2;

			ResetAnimation(updateContext, Symbols.PlumberJumpKick);
			ApplyPlumberKickThruster();

			canPlumberJumpKick = false;
			// Marks the airtime as a jump by the user and uses up the one kick allowed before
			// landing.
			this.didUserJump = true;
		}

		void ApplyPlumberKickThruster() {
			// 3 * 198 = 594, written straight into the Y velocity's Velocity256 field on each play
			// of the kick.
			const int k_PlumberKickSpeed = 3 * 198;
			this.velocityY.Velocity256 = k_PlumberKickSpeed;
		}

		/// <summary>
		/// Hit tests run on every frame. When the animation ends with repeats left, it counts down
		/// (2, then 1, then 0), restarts the animation and adds thrust again. Horizontal motion
		/// follows the simple input direction.
		/// </summary>
		void State_PlumberJumpKick_Update(UpdateContext updateContext) {
			TryHitSomething(updateContext, CurrentFrame.triggers, false, false);

			if (currentAnimation.Done && walkFrameCounter > 0) {
				walkFrameCounter--;
				ResetAnimation(new TagSet(Symbols.PlumberJumpKick), updateContext);
				ApplyPlumberKickThruster();
			}

			var simpleMovement = updateContext.input.GetSimpleMovement();
			this.movement = simpleMovement;

			MoveHorizontalByInput(updateContext, movement);
			// The argument works out to 30 - 76 = -46. Touching down ends the kick through
			// LandingState, whose BeginState lets the kick be used again.
			if (MoveTryFallToGround(updateContext, 30 - 76)) {
				SetState<LandingState>(updateContext);
			}
		}

		protected void State_Chomp_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<ChompVictimState>(updateContext, new TagSet(Symbols.Chomp));
		}

		/// <summary>
		/// Finds a victim by reaching for a downed character's head. The victim list stays empty
		/// when nothing is in range.
		/// </summary>
		void State_SpinnyThing_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList) {
			Character grabVictim = FindGrabCharacter(updateContext, Symbols.SpinnyThing, null, true, true, GrabRangeFlags.DownedHead);
			if (null != grabVictim) { 
        moveVictimList.Add(grabVictim);
      }
		}
		/// <summary>
		/// Takes the first victim found by MoveFindVictims. Which way the head was facing is read
		/// before ExecuteGrapple replaces the victim's state, because the value comes from the
		/// victim's old state.
		/// </summary>
		protected void State_SpinnyThing_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
			var oldCharacterController = HeldActor.CurrentState as IHaveHeadDirection;
			var characterHadHeadOnTheLeft = oldCharacterController != null ? oldCharacterController.HeadOnLeft : false;

			ExecuteGrapple<SpinnyThingVictimState>(updateContext, new TagSet(Symbols.SpinnyThing));

			// If the head was on the left, the victim is turned around. The character then faces
			// the same way as the victim.
			if (characterHadHeadOnTheLeft) HeldActor.facingLeft = !HeldActor.facingLeft;
			this.facingLeft = HeldActor.facingLeft;

			// Places the character so its HoldingCharacter attachment meets the victim's matching
			// incoming attachment. Each side is flipped for its own facing.
			var holdingCharacterAttachment = this.currentAnimation.CurrentFrame.outgoingAttachments[Symbols.HoldingCharacter];
			var heldCharacterAttachment = HeldActor.currentAnimation.CurrentFrame.incomingAttachments[holdingCharacterAttachment.targetAttachmentContext.MaybeFlip(this.facingLeft != HeldActor.facingLeft)].MaybeFlipX(HeldActor.facingLeft);
			var holderAttachment = holdingCharacterAttachment.position.MaybeFlipX(this.facingLeft);

			// For example, with the victim at X 100, the holder offset at 12 and the held offset
			// at 4, the character lands at X 100 - (12 - 4) = 92.
			this.position = HeldActor.position - (holderAttachment - heldCharacterAttachment);
		}

		void State_HurlyBurlyBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Turning around before the shared grapple makes the throw go the opposite way, while
			// using the same animation and victim state.
			this.facingLeft = !this.facingLeft;
			State_HurlyBurly_BeginState(updateContext, previousState);
		}
		void State_HurlyBurly_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<HurlyBurlyVictimState>(updateContext, new TagSet(Symbols.HurlyBurly));
		}
		/// <summary>
		/// At ThrowRelease, a held actor that isn't a Character turns the move into GrabFailState.
		/// Otherwise the victim is let go, moved 20 along X and 15 up from the character on the
		/// same Z, and thrown as a cannonball for this move's damage.
		/// </summary>
		void State_HurlyBurly_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					ReleaseHoldOn(updateContext, otherCharacter);
					otherCharacter.position.X = this.position.X + 20;
					otherCharacter.position.Y = this.position.Y + 15;
					otherCharacter.position.Z = this.position.Z;
					ThrowCharacterLikeCannonBall(updateContext, otherCharacter, this.GetDamage(updateContext));
				}
			}
		}

		void State_JumpHurlyBurlyBackwards_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.facingLeft = !this.facingLeft;
			State_JumpHurlyBurly_BeginState(updateContext, previousState);
		}
		void State_JumpHurlyBurly_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<JumpHurlyBurlyVictimState>(updateContext, new TagSet(Symbols.JumpHurlyBurly));
		}

		/// <summary>
		/// Landing ends the air throw straight away through ReplaceWithGeneralStateOrJump. Until
		/// then, the grapple update drives it.
		/// </summary>
		void State_JumpHurlyBurly_Update(UpdateContext updateContext) {
			if (OnGround) {
				ReplaceWithGeneralStateOrJump(updateContext);
			} else {
				State_GrappleAttack_Update(updateContext);
			}
		}
		/// <summary>
		/// Same release as the ground HurlyBurly: the same offsets and the same cannonball throw
		/// with this state's damage.
		/// </summary>
		void State_JumpHurlyBurly_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					ReleaseHoldOn(updateContext, otherCharacter);
					otherCharacter.position.X = this.position.X + 20;
					otherCharacter.position.Y = this.position.Y + 15;
					otherCharacter.position.Z = this.position.Z;
					ThrowCharacterLikeCannonBall(updateContext, otherCharacter, this.GetDamage(updateContext));
				}
			}
		}

		/// <summary>
		/// The grapple is only started when the current state is HackeySackState itself. Otherwise
		/// only the animation is reset.
		/// </summary>
		void State_HackeySack_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.HackeySack);
			if (CurrentState is Mike.HackeySackState) {
				ExecuteGrapple<HackeySackVictimState>(updateContext, new TagSet(Symbols.HackeySack));
			}
		}
		void State_HackeySack_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					ReleaseHoldOn(updateContext, otherCharacter);
					// X is left where it was. The victim is raised 35 above the character on the
					// same Z, and then thrown with the hackey-sack throw.
					otherCharacter.position.Y = this.position.Y + 35;
					otherCharacter.position.Z = this.position.Z;
					ThrowCharacterLikeHackeySack(updateContext, otherCharacter, this.GetDamage(updateContext));
				}
			}
		}

		/// <summary>
		/// When a grapple is already held, as in the air front-grab Punch entry, that same actor
		/// becomes the victim. Otherwise a new grab is tried, and the list stays empty if it fails.
		/// </summary>
		void State_SpikeyMikey_MoveFindVictims(StateProvider.State state, UpdateContext updateContext, List<Actor> moveVictimList) {
			if (HeldActor is Character) {
				moveVictimList.Add(HeldActor);
			} else {
				Character grabVictim = FindGrabCharacter(updateContext, Symbols.SpikeyMikey, null);
				if (null != grabVictim) {
					moveVictimList.Add(grabVictim);
				}
			}
		}
		/// <summary>
		/// Takes hold of the found victim only when nothing is held yet, so an existing hold is
		/// reused as it is.
		/// </summary>
		void State_SpikeyMikey_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			if (HeldActor == null) {
				AcquireHoldOn(updateContext, updateContext.moveVictimList[0]);
			}
			ExecuteGrapple<SpikeyMikeyVictimState>(updateContext, new TagSet(Symbols.SpikeyMikey));
		}
		void State_SpikeyMikey_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					ReleaseHoldOn(updateContext, otherCharacter);
					// Thrown with rolling forced and the rolling animation, after the hold is let
					// go.
					ThrowCharacter(updateContext, otherCharacter, 0, 1024, -1024, 0, ThrowFlags.UseRollingAnimation | ThrowFlags.ForceRolling);
				}
			}
		}

		void State_BarrelToss_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<BarrelTossVictimState>(updateContext, new TagSet(Symbols.BarrelToss));
		}
		void State_BarrelToss_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					// Both BarrelToss and AlleyOop line the victim up on the character's Z before
					// throwing. They use NoBounce together with forced rolling.
					ReleaseHoldOn(updateContext, otherCharacter);
					otherCharacter.position.Z = this.position.Z;
					ThrowCharacter(updateContext, otherCharacter, 0, -512, 1024, 0, ThrowFlags.UseRollingAnimation | ThrowFlags.NoBounce | ThrowFlags.ForceRolling);
				}
			}
		}

		void State_AlleyOop_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<AlleyOopVictimState>(updateContext, new TagSet(Symbols.AlleyOop));
		}
		void State_AlleyOop_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				var otherCharacter = HeldActor as Character;
				if (otherCharacter == null) {
					SetState<GrabFailState>(updateContext);
				} else {
					ReleaseHoldOn(updateContext, otherCharacter);
					otherCharacter.position.Z = this.position.Z;
					ThrowCharacter(updateContext, otherCharacter, 0, 384, 1536, 0, ThrowFlags.UseRollingAnimation | ThrowFlags.NoBounce | ThrowFlags.ForceRolling);
				}
			}
		}

		void State_SumoStomp_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				// The stomp effect spawns 55 along X times DirectionX, at the character's own Y
				// and Z. It gets this state, the facing and 30 hunger points.
				var pos = this.position + new Position(55 * DirectionX, 0, 0);
				const byte k_HungerPointsOnFull = 30;
				updateContext.Spawn(new SumoStomp(updateContext, this, GetState<SumoStompState>(), pos,  facingLeft, k_HungerPointsOnFull));
			}
		}

		/// <summary>
		/// Prediction for the AI mirrors the spawn. On the ThrowRelease trigger it projects the
		/// stored SumoStomp effect animation from the grounded start, offset by 55 forward, into
		/// the danger buffer.
		/// </summary>
		unsafe void State_SumoStomp_MovePrediction(PredictionStart start, int groundY, Animation animation, int frameNumber, List<string> triggers, Definitions definitions, byte* dangerBuffer, AimSetup* aim) {
			if (triggers != null && triggers.Contains(Symbols.ThrowRelease)) {
				var splash = definitions.geiger[Symbols.SumoStomp];
				MovePrediction.GetPredictionForEffectAnimation(splash, start.Grounded(groundY).Offset(55, 0, 30), dangerBuffer, aim);
			}
		}

		/// <summary>
		/// BobsledFail can only be chosen when at least one of its two follow-ups is unlocked.
		/// </summary>
		bool State_BobsledFail_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection) {
			return IsMoveUnlocked((byte)Move.Bobsled) || IsMoveUnlocked((byte)Move.TwirlyNoodle);
		}
		void State_BobsledFail_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.GrabCharacter)) {
				// Bobsled is tried first, with the grab reaching downed characters too. If that finds nobody
				// or Bobsled is locked, a second grab with the default reach may lead to
				// TwirlyNoodle. If neither connects, the fail state plays on.
				var otherCharacter = TryGrabCharacter(updateContext, allowDownedGrabs: true);
				if (otherCharacter != null) {
					if (IsMoveUnlocked((byte)Move.Bobsled)) {
						SetState<BobsledState>(updateContext);
						return;
					}
				}

				otherCharacter = TryGrabCharacter(updateContext);
				if (otherCharacter != null) {
					if (IsMoveUnlocked((byte)Move.TwirlyNoodle)) {
						SetState<TwirlyNoodleState>(updateContext);
					}
				}
			}
		}

		void State_Bobsled_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<BobsledVictimState>(updateContext, new TagSet(Symbols.Bobsled));
		}
		/// <summary>
		/// Each time the animation ends, the state is set again with true, the held actor is added
		/// to the continuous-effect hit set, and the animation goes back to frame 1. This loops the
		/// slide.
		/// </summary>
		void State_Bobsled_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				SetState<BobsledState>(updateContext, true);
				hitByContinuousEffect.Add(HeldActor);
				currentAnimation.frame = 1;
			} else {
				State_GrappleAttack_Update(updateContext);
			}
			MoveTryFallToGround(updateContext);
			// Moves 2 along X per update in the facing direction. When that is blocked, a held
			// Character is knocked down and the character goes into KnockDownState too, which is
			// how the bobsled ends.
			if (!MoveTryHorizontal(updateContext, DirectionX * 2, 0)) {
				var victimAsCharacter = HeldActor as Character;
				if (null != victimAsCharacter)
					victimAsCharacter.KnockDown(updateContext, this);
				SetState<KnockDownState>(updateContext);
			}
		}

		void State_TwirlyNoodle_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<TwirlyNoodleVictimState>(updateContext, new TagSet(Symbols.TwirlyNoodle));
		}
		/// <summary>
		/// The end of the start animation moves the chain to the fall state, and until then the
		/// grapple update runs.
		/// </summary>
		void State_TwirlyNoodle_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				SetState<TwirlyNoodleFallState>(updateContext);
			} else {
				State_GrappleAttack_Update(updateContext);
			}
		}
		void State_TwirlyNoodleFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.TwirlyNoodleFall), updateContext);
		}
		void State_TwirlyNoodleFall_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (OnGround) {
				SetState<TwirlyNoodleLandState>(updateContext);
			}
		}
		void State_TwirlyNoodleLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.TwirlyNoodleLand), updateContext);
		}
		void State_TwirlyNoodleLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done) {
				SetState<TwirlyNoodleLandFallState>(updateContext);
			}
		}
		void State_TwirlyNoodleLandFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.TwirlyNoodleLandFall), updateContext);
		}
		/// <summary>
		/// Unlike the other phases, this fall does not run the grapple update. It only falls, then
		/// moves on to the last landing when it touches ground.
		/// </summary>
		void State_TwirlyNoodleLandFall_Update(UpdateContext updateContext) {
			MoveTryFallToGround(updateContext);
			if (OnGround) {
				SetState<TwirlyNoodleLandLandState>(updateContext);
			}
		}
		void State_TwirlyNoodleLandLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.TwirlyNoodleLandLand), updateContext);
		}
		/// <summary>
		/// After the last landing animation, control returns to the general state or a jump.
		/// </summary>
		void State_TwirlyNoodleLandLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done) {
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		void State_FlipFatter_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<FlipFatterVictimState>(updateContext, new TagSet(Symbols.FlipFatter));
		}
		/// <summary>
		/// The same start, fall, land, land-fall, land-land chain as TwirlyNoodle, with each state
		/// moving on when its animation ends or the ground is reached.
		/// </summary>
		void State_FlipFatter_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				SetState<FlipFatterFallState>(updateContext);
			} else {
				State_GrappleAttack_Update(updateContext);
			}
		}

		void State_FlipFatterFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.FlipFatterFall), updateContext);
		}
		void State_FlipFatterFall_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (OnGround)
				SetState<FlipFatterLandState>(updateContext);
		}
		void State_FlipFatterLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.FlipFatterLand), updateContext);
		}
		void State_FlipFatterLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done) {
				SetState<FlipFatterLandFallState>(updateContext);
			}
		}
		void State_FlipFatterLandFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.FlipFatterLandFall), updateContext);
		}
		void State_FlipFatterLandFall_Update(UpdateContext updateContext) {
			MoveTryFallToGround(updateContext);
			if (OnGround) {
				SetState<FlipFatterLandLandState>(updateContext);
			}
		}
		void State_FlipFatterLandLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.FlipFatterLandLand), updateContext);
		}
		void State_FlipFatterLandLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done) {
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// When the landing animation ends without a grab, the move ends in GrabFailState. Until
		/// then, the normal split-land update runs.
		/// </summary>
		void State_SpineMoosherFailLand_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				SetState<GrabFailState>(updateContext);
			} else {
				State_SplitLandAttack_Update(updateContext);
			}
		}
		/// <summary>
		/// All three fail phases share TryDoSpineMoosher, so a grab trigger in any of them can
		/// catch someone.
		/// </summary>
		void State_SpineMoosherFail_AnimationTriggers(List<string> triggers, UpdateContext updateContext) { TryDoSpineMoosher(triggers, updateContext); }
		void State_SpineMoosherFailFall_AnimationTriggers(List<string> triggers, UpdateContext updateContext) { TryDoSpineMoosher(triggers, updateContext); }
		void State_SpineMoosherFailLand_AnimationTriggers(List<string> triggers, UpdateContext updateContext) { TryDoSpineMoosher(triggers, updateContext); }
		/// <summary>
		/// On a GrabCharacter trigger, a successful grab goes straight to SpineMoosherState. A miss
		/// leaves the current fail phase running.
		/// </summary>
		void TryDoSpineMoosher(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.GrabCharacter)) {
				var otherCharacter = TryGrabCharacter(updateContext);
				if (otherCharacter != null) {
					SetState<SpineMoosherState>(updateContext);
				}
			}
		}

		void State_SpineMoosher_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ExecuteGrapple<SpineMoosherVictimState>(updateContext, new TagSet(Symbols.SpineMoosher));
		}
		void State_SpineMoosher_Update(UpdateContext updateContext) {
			if (currentAnimation.Done) {
				SetState<SpineMoosherFallState>(updateContext);
			} else {
				State_GrappleAttack_Update(updateContext);
			}
		}
		void State_SpineMoosherFall_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.SpineMoosherFall), updateContext);
		}
		void State_SpineMoosherFall_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (OnGround)
				SetState<SpineMoosherLandState>(updateContext);
		}
		void State_SpineMoosherLand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.SpineMoosherLand), updateContext);
		}
		void State_SpineMoosherLand_Update(UpdateContext updateContext) {
			State_GrappleAttack_Update(updateContext);
			if (currentAnimation.Done) {
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

		/// <summary>
		/// The fat animation is played with the set still in place when the transform starts.
		/// </summary>
		void State_BecomeFat_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			SetAnimation(new TagSet(Symbols.BecomeFat), updateContext);
		}
		void State_BecomeFat_Update(UpdateContext updateContext) {
			MoveTryFallToGround(updateContext);
			if (currentAnimation.Done) {
				// The timer is stamped only when the animation ends, so the 1800 window in Update
				// counts from the end of the transform. The fat skin is swapped in at the same
				// time.
				fatStartedAt = updateContext.GameState.frameCounter;
				animationSet = GetFatAnimationSet(updateContext);
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		/// <summary>
		/// The slim set is put back before the BecomeNotFat animation is chosen, so that animation
		/// comes from the slim set.
		/// </summary>
		void State_BecomeNotFat_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			var notFatAnimationSet = GetNotFatAnimationSet(updateContext);

			animationSet = notFatAnimationSet;
			SetAnimation(new TagSet(Symbols.BecomeNotFat), updateContext);
		}
		void State_BecomeNotFat_Update(UpdateContext updateContext) {
			MoveTryFallToGround(updateContext);
			if (currentAnimation.Done) {
				// Clearing fatStartedAt here, at the end, keeps IsFat, the fat move rate and the
				// Fat tag in force while the transform plays.
				fatStartedAt = -1;
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}
		/// <summary>
		/// Returns the stored slim set whenever one exists. Without one, clones get mikeClone, each
		/// fat colour maps back to its slim colour, and anything else gets the plain mike set.
		/// </summary>
		AnimationSet GetNotFatAnimationSet(UpdateContext updateContext) {
			if (this.slimAnimationSet != null) {
				return slimAnimationSet;
			} else {
				if (IsClone) { return updateContext.Definitions.mikeClone; }
				if (animationSet == updateContext.Definitions.mikeFatBlue) { return updateContext.Definitions.mikeBlue; }
				if (animationSet == updateContext.Definitions.mikeFatGreen) { return updateContext.Definitions.mikeGreen; }
				if (animationSet == updateContext.Definitions.mikeFatGrey) { return updateContext.Definitions.mikeGrey; }
				return updateContext.Definitions.mike;
			}
		}
		/// <summary>
		/// Picks the fat skin from RegularSkin, so the slim colour decides it even if called while
		/// fat. Clones always get mikeFatClone. For example, mikeGreen maps to mikeFatGreen, and
		/// any skin not listed gets mikeFat.
		/// </summary>
		AnimationSet GetFatAnimationSet(UpdateContext updateContext) {
			var skin = this.RegularSkin;

			if (IsClone) { return updateContext.Definitions.mikeFatClone; }

			if (skin == updateContext.Definitions.mikeBlue) { return updateContext.Definitions.mikeFatBlue; }
			if (skin == updateContext.Definitions.mikeGreen) { return updateContext.Definitions.mikeFatGreen; }
			if (skin == updateContext.Definitions.mikeGrey) { return updateContext.Definitions.mikeFatGrey; }

			return updateContext.Definitions.mikeFat;
		}

		void State_BellyBump_BeginState(UpdateContext updateContext, State previousState) { ResetAnimation(updateContext, Symbols.BellyBump); }

		void State_BellyBoop_BeginState(UpdateContext updateContext, State previousState) { ResetAnimation(updateContext, Symbols.BellyBoop); }

		void State_FatJumpAttack_BeginState(UpdateContext updateContext, State previousState) {
			ResetAnimation(updateContext, Symbols.FatJumpAttack);
		}

		/// <summary>
		/// While slim, grabbing is left to the base class. While fat, a GrabCharacter trigger that
		/// catches someone leads to SuperBarf if it is unlocked. If it is locked or the grab
		/// missed, a weapon snatch is tried, and GrabFailState follows only if that also fails.
		/// </summary>
		protected void State_GrabCharacter_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (IsFat) {
				if (triggers.Contains(Symbols.GrabCharacter)) {
					var otherCharacter = TryGrabCharacter(updateContext);

					if (otherCharacter != null) {
						if (IsMoveUnlocked((byte)Move.SuperBarf)) {
							SetState<SuperBarfState>(updateContext);
							return;
						}
					}

					if (!TryToSnatchWeapon(updateContext)) {
						SetState<GrabFailState>(updateContext);
						return;
					}
				}
			} else {
				base.State_GrabCharacter_AnimationTriggers(triggers, updateContext);
			}
		}

		/// <summary>
		/// The barf grapple starts only when the current state is SuperBarfState. The barf is
		/// reported to the achievement tracker only if one is present.
		/// </summary>
		protected void State_SuperBarf_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			ResetAnimation(updateContext, Symbols.SuperBarf);
			if (CurrentState is SuperBarfState)
				ExecuteGrapple<SuperBarfVictimState>(updateContext, new TagSet(Symbols.SuperBarf));

			if (null != updateContext.achievementTracker) {
				updateContext.achievementTracker.RegisterMikeBarf(base.GetPlayerIndex());
			}
		}
		/// <summary>
		/// At ThrowRelease, every Provie that is on the ground, still has health and is in its idle
		/// state is turned to face the character and made to barf.
		/// </summary>
		protected void State_SuperBarf_AnimationTriggers(List<string> triggers, UpdateContext updateContext) {
			if (triggers.Contains(Symbols.ThrowRelease)) {
				// idle Provies on the ground turn to face Mike and barf too
				foreach (var a in updateContext.GameState.actors) {
					var provie = a as Provie;
					if (provie != null && provie.OnGround && !provie.HasNoHealth && provie.CurrentState is Ambulator.IdleState) {
						NavigationHelpers.Face(provie, this);
						provie.SetState<Provie.BarfState>(updateContext);
					}
				}


				// If the held actor isn't a Character, the move ends through
				// ReplaceWithGeneralStateOrJump. Otherwise the hold is let go, and since
				// ReleaseWhenDone is set the state plays out.
				var victimAsCharacter = HeldActor as Character;
				if (victimAsCharacter == null) {
					ReplaceWithGeneralStateOrJump(updateContext);
				} else {
					ReleaseHoldOn(updateContext, HeldActor);
				}
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
