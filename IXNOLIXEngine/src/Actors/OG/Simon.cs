/*
 * Defines a playable and boss fighter whose moves are declared as nested attack states and wired
 * into a static move table built by SetupMoveTable. Per-state hooks named State_<Name>_BeginState,
 * Update and EndState drive animations and transitions. A double jump becomes the Acro Circus
 * special, which hits on alternating trigger sets while airborne. Telekinesis spawns up to five
 * random weapons that move through three lists across frames: juggling while the move is held,
 * then homing once thrown at a target, then inactive once grounded, and finally destroyed by
 * Update. A looping ambient sound exists only while the Telekinesis state is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.OG
{
	public sealed class Simon : Character, ICanAcroCircus, IAmbientSoundSource
	{
		public class PunchState : AttackState
		{
			public override string Symbol { get { return Symbols.Punch; } }
			/// <summary>
			/// Kept equal to Punch damage; Punch can turn into the stronger Uppercut when a
			/// vulnerable target is in reach.
			/// </summary>
			public override byte BaseDamage { get { return 2; } }
		}

		class KickState : AttackState
		{
			public override string Symbol { get { return Symbols.Kick; } }
			public override byte BaseDamage { get { return 2; } }
		}

		/// <summary>
		/// Used while grappling; its begin hook lets go of the held actor after starting the kick
		/// animation.
		/// </summary>
		class GrappleKickState : AttackState
		{
			public override string Symbol { get { return Symbols.Kick; } }
			public override byte BaseDamage { get { return 2; } }
		}

		class UppercutState : AttackState
		{
			public override string Symbol { get { return Symbols.Uppercut; } }
			public override byte BaseDamage { get { return 5; } }
		}

		class RunningPunchState : RunningAttackState
		{
			public override string Symbol { get { return Symbols.Punch; } }
			public override byte BaseDamage { get { return 2; } }
		}

		class RunningKickState : RunningAttackState
		{
			public override string Symbol { get { return Symbols.Kick; } }
			public override byte BaseDamage { get { return 2; } }
		}

		class JumpKickState : AirAttackState
		{
			public override string Symbol { get { return Symbols.JumpKick; } }
			public override byte BaseDamage { get { return 2; } }
		}

		/// <summary>
		/// Points is the special-power cost taken from a human player when a double jump starts the
		/// Acro Circus; damage is read through GetSpecialMoveDamage in AcroCircusTick.
		/// </summary>
		public class AcroCircusState : SpecialAttackState, Ambulator.ICanBeJumpedOn
		{
			public override string Symbol { get { return Symbols.Rolling; } }
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
		}

		class FatalStepsState : SpecialAttackState
		{
			public override string Symbol { get { return Symbols.FatalSteps; } }
			public override byte BaseDamage { get { return 2; } }
			public override byte Points { get { return 7; } }
			/// <summary>
			/// Together with DownedHitsOnly this attack lands only on characters that are already
			/// down, matching the move table flag for downed targets.
			/// </summary>
			public override bool AllowDownedHits { get { return true; } }
			public override bool DownedHitsOnly { get { return true; } }
		}

		/// <summary>
		/// Opening of the telekinesis chain, and the only one of its three states that costs points
		/// (15); the other two are entered by code, not by buttons.
		/// </summary>
		class TelekinesisStartState : SpecialAttackState, ICantRecoverSpecial, IIgnoreMoveList
		{
			public override string Symbol { get { return Symbols.TelekinesisStart; } }
			public override byte BaseDamage { get { return 5; } }
			public override byte Points { get { return 15; } }
		}

		public class TelekinesisState : AttackState, ICantRecoverSpecial
		{
			public override string Symbol { get { return Symbols.Telekinesis; } }
		}

		class TelekinesisEndState : AttackState, ICantRecoverSpecial, IIgnoreMoveList
		{
			public override string Symbol { get { return Symbols.TelekinesisEnd; } }
		}

		public Simon(AnimationSet animationSet) : base(animationSet)
		{

		}

		public Simon(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{

		}

		/// <summary>
		/// Builds the boss variant from the game's Simon definition via the character factory; team
		/// and position are passed straight through.
		/// </summary>
		public static Simon CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Simon simon = CharacterFactory.Boss<Simon>(updateContext, position, team, updateContext.GameState.definitions.simon);

			return simon;
		}

		/// <summary>
		/// Defeating Simon pays no money, whether boss or not.
		/// </summary>
		public override int GetMoneyReward(UpdateContext updateContext)
		{
			return 0;
		}

		/// <summary>
		/// Bosses cue a line chosen by the first player's behaviour name, followed by a generic
		/// hurt line; non-bosses use the base dialogue. For example a player with behaviour "Riki"
		/// gets the Simon/Hurt/Riki tag set, while any name not listed falls to Future.
		/// </summary>
		protected override void CueDefeatedDialogue(UpdateContext updateContext)
		{
			if (!IsBoss)
			{
				base.CueDefeatedDialogue(updateContext);
				return;
			}

			Character player = LevelBehaviour.GetFirstPlayer(updateContext);
			if (player == null)
				return; // This shouldn't happen -- just being safe.

			// Main dialogue:
			string postfix;
			switch (player.animationSet.behaviour)
			{
				case "Ivan":
				case "Otis":
				case "Tex":
				case "Randy":
				case "Andy":
				case "Squid":
				case "Plague":
				case "Cowboy":
					postfix = Symbols.Flashback;
					break;
				case "Kunio":
					postfix = Symbols.Kunio;
					break;
				case "Riki":
					postfix = Symbols.Riki;
					break;
				case "Alex":
				case "Ryan":
					postfix = Symbols.Old;
					break;
				default:
					postfix = Symbols.Future;
					break;
			}

			// The postfix narrows the Simon/Hurt lines to the one matching the opponent; the next
			// call cues the plain Simon/Hurt tag set as well.
			TagSet tagSet = new TagSet(Symbols.Simon, Symbols.Hurt, postfix);
			LevelBehaviour.CueLines(updateContext, this, tagSet, player, true);

			// In OG, he said this:
			LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.Simon, Symbols.Hurt), player, true);
		}

		public override bool CanDoubleJump { get { return true; } }

		/// <summary>
		/// Advances all three telekinesis weapon lists before running the base update, so weapons
		/// react to Simon's state as of the previous frame's transitions.
		/// </summary>
		public override void Update(UpdateContext updateContext)
		{
			// Juggling telekinesis weapons:
			if (jugglingWeapons.Count > 0)
			{
				// Where should the weapons fly towards?

				Character telekinesisTarget = GetTelekinesisTarget(updateContext);

				// jugglingWeapons might be modified inside this list; backwards iteration for safety!
				for (int i = jugglingWeapons.Count - 1; i >= 0; i--)
				{
					// Each juggled weapon gets its own physics info so ground height and movement
					// use that weapon's shape, not Simon's.
					Weapon weapon = jugglingWeapons[i];

					CharacterPhysicsInfo info = new CharacterPhysicsInfo(weapon.animationSet, weapon);

					// How high is the ground?
					int groundHeight = CharacterPhysics.GroundHeight(ref info, updateContext.physics, weapon.position, true);

					// Weapon bounces up if it is close to the ground:
					if (weapon.position.Y < groundHeight + 70)
						if (updateContext.random.NextBoolean())
							weapon.velocityY.WholeVelocity = 3;

					// Telekinesis:
					if (telekinesisTarget != null)
						// Weapon drifts towards the target's Z:
						if (updateContext.DutyCycle(3))
						{
							// Math.Sign yields a single step of -1, 0 or 1 in Z, so a weapon
							// already at the target's Z stays put; X and Y are left to the
							// weapon's own ballistics.
							Position enemyDirection = new Position(0, 0, Math.Sign(telekinesisTarget.position.Z - weapon.position.Z));
							CharacterPhysics.TryMove(ref info, updateContext.physics, enemyDirection, false, ref weapon.position, false);
						}
				}
			}

			// Homing weapons, "getting close":
			for (int i = homingWeapons.Count - 1; i >= 0; i--)
			{
				// A thrown weapon that lands is moved to the inactive list and flashes for 12
				// frames before removal.
				Weapon weapon = homingWeapons[i];
				if (weapon.OnGround(updateContext))
				{
					homingWeapons.RemoveAt(i);
					inactiveWeapons.Add(weapon);
					weapon.whiteFlashFrames = 12;
				}
			}

			// Inactive weapons:
			for (int i = inactiveWeapons.Count - 1; i >= 0; i--)
			{
				Weapon weapon = inactiveWeapons[i];

				// Destruction waits until the flash has reached zero; before that, standers are
				// knocked down and any connections on the weapon are broken so nothing keeps a
				// link to it.
				if (weapon.whiteFlashFrames == 0)
				{
					Prop.TryKnockDownStanders(weapon, updateContext);

					weapon.ExternalBreakIncomingConnection(updateContext);
					weapon.ExternalBreakOutgoingConnection(updateContext);

					updateContext.Destroy(weapon);
					inactiveWeapons.RemoveAt(i);
				}
			}


			base.Update(updateContext);
		}

		/// <summary>
		/// Returns the AI controller's current character target if there is one; otherwise the
		/// nearest character that counts as a target for Simon within 20 units of his Z, or null
		/// when none qualifies.
		/// </summary>
		Character GetTelekinesisTarget(UpdateContext updateContext)
		{
			// Does the telekinesis have a clear target?

			// 1. Software controll, prioritizes the boss's target:
			CombatController combatController = this.controller as CombatController;
			if (combatController != null)
			{
				Character target = combatController.Target as Character;
				if (target != null)
					return target;
			}

			// 2. Human control, selects the closest character: (It sounds wrong, but telekinesis target may be "an enemy in range")
			int minDistance = int.MaxValue;
			Character telekinesisTarget = null;
			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character character = actor as Character;
				if (character != null && character != this && character.IsTargetFor(this, updateContext))
				{
					int Z = Math.Abs(character.position.Z - this.position.Z);
					// Position.Closer updates minDistance as it goes, so after the loop
					// telekinesisTarget holds the closest candidate seen.
					if (Z <= 20 && Position.Closer(ref character.position, ref position, ref minDistance))
						telekinesisTarget = character;
				}
			}
			return telekinesisTarget;
		}


		/// <summary>
		/// Caps how many weapons Telekinesis spawns; the three lists are sized to it.
		/// </summary>
		const int MaxWeapons = 5;
		readonly List<Weapon> jugglingWeapons = new List<Weapon>(MaxWeapons);
		readonly List<Weapon> inactiveWeapons = new List<Weapon>(MaxWeapons);
		readonly List<Weapon> homingWeapons = new List<Weapon>(MaxWeapons);

		/// <summary>
		/// Shared by every Simon and filled by SetupMoveTable, which must have run before
		/// GetMoveTable returns anything but null.
		/// </summary>
		static MoveTable moveTable;
		public override CharacterType Type { get { return CharacterType.Simon; } }

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		static MoveTable SetupMoveTable()
		{
			// The builder hands the new table out through moveTable immediately, so the Add and
			// Sequence calls below fill the static field in place.
			MoveTableBuilder<Simon> moveTableBuilder = new MoveTableBuilder<Simon>(out moveTable);

			MoveTableAddStandardMoves(moveTableBuilder);

			// Standard:
			moveTableBuilder.Add<UppercutState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
			moveTableBuilder.Add<GrappleKickState>(MoveFlags.GrappleBoth, PlayerButton.Kick);
			MoveSequencer<Simon> standing = moveTableBuilder.CreateSequencer(MoveFlags.Grounded);
			// Pressing Punch and Kick together on the ground opens the telekinesis chain; it is
			// registered before the single-button standing moves.
			standing.Sequence<TelekinesisStartState>(Combine(PlayerButton.Punch, PlayerButton.Kick));
			standing.Sequence<PunchState>(PlayerButton.Punch);
			standing.Sequence<KickState>(PlayerButton.Kick);
			moveTableBuilder.Add<FatalStepsState>(MoveFlags.Grounded | MoveFlags.CouldAttackHitADownedCharacter, PlayerButton.Kick);


			MoveSequencer<Simon> running = moveTableBuilder.CreateSequencer(MoveFlags.Running);
			running.Sequence<RunningPunchState>(PlayerButton.Punch);
			running.Sequence<RunningKickState>(PlayerButton.Kick);

			MoveSequencer<Simon> airborne = moveTableBuilder.CreateSequencer(MoveFlags.Airborne);
			// Both buttons map to the same jump kick while airborne.
			airborne.Sequence<JumpKickState>(PlayerButton.Punch);
			airborne.Sequence<JumpKickState>(PlayerButton.Kick);

			return moveTable;
		}

		/// <summary>
		/// If the punch could hit a vulnerable character, the state is swapped straight to Uppercut
		/// before the punch plays.
		/// </summary>
		void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Punch);

			if (CouldAttackHitAVulnerableCharacter(CurrentState, updateContext))
				SetState<UppercutState>(updateContext, false);
			else
				ResetAnimation(updateContext, Symbols.Punch);
		}

		void State_Kick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Kick);
		}

		void State_GrappleKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Kick);
			ReleaseHoldOn(updateContext, this.HeldActor);
		}

		void State_Uppercut_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.Uppercut);
		}

		void State_JumpKick_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.JumpKick);
		}


		/// <summary>
		/// The double jump is allowed once per jump and only while the jump button is still pending
		/// and held in mid-air. A human player pays AcroCircusState.Points (7) from special power;
		/// with 5 points the call reports the shortfall and returns false so no jump happens.
		/// AI-controlled Simon, having no PlayerController, jumps for free.
		/// </summary>
		protected override bool TryReplaceWithDoubleJump(UpdateContext updateContext)
		{
			if (!CanDoubleJump || didDoubleJump)
				return false;

			// Finish normal jump:
			if (pendingJumpButton && updateContext.input.IsDown(PlayerButton.Jump) && !OnGround)
			{
				// Deduce special power points:
				AcroCircusState acro = this.GetState<AcroCircusState>();
				PlayerController playerController = this.controller as PlayerController;
				if (playerController != null) // human player has special power points:
				{
					byte acroPoints = acro.Points;
					if (playerController.specialPower < acroPoints)
					{
						NotEnoughSpecialPower(updateContext, this);
						return false; // To prevent the jumping
					}
					else
						playerController.specialPower -= acroPoints;
				}

				// didDoubleJump being set is what IsInAcroCircus reports, which turns on the hit
				// checks in AcroCircusTick for the rest of the jump.
				pendingJumpButton = false;
				didDoubleJump = true;
				this.SetState<Ambulator.JumpingState>(updateContext, true);

				// To create the jumping animation now, since this was cueued in the update of a different jumping state:
				State_Jumping_Update(updateContext);

				// Simon's special sound:
				updateContext.PlayCueWorld(CueName.JumpSound, this);

				return true;
			}

			return false;
		}

		/// <summary>
		/// On the double jump the frame counter starts over so the even/odd trigger alternation
		/// begins fresh.
		/// </summary>
		void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			base.State_Jumping_BeginState(updateContext, previousState);

			if (didDoubleJump)
			{
				this.acroCircusLastFrame = null;
				this.acroCircusFrameCount = 0;
			}
		}

		void State_Jumping_Update(UpdateContext updateContext)
		{
			// Hit anybody on the way?
			AcroCircusTick(updateContext);

			base.State_Jumping_Update(updateContext);
		}

		void State_JumpFalling_Update(UpdateContext updateContext)
		{
			AcroCircusTick(updateContext);

			base.State_JumpFalling_Update(updateContext);
		}


		/// <summary>
		/// After an Acro Circus landing the attack state is reset so the move list is usable again.
		/// </summary>
		void State_JumpFalling_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			State_Falling_EndState(updateContext, nextState);

			// To recover move list:
			if (didDoubleJump)
				ResetAttackState();
		}


		/// <summary>
		/// Mirrors didDoubleJump; the double jump is the Acro Circus.
		/// </summary>
		public bool IsInAcroCircus { get { return didDoubleJump; } }

		int acroCircusFrameCount;
		AnimationFrame acroCircusLastFrame;

		/// <summary>
		/// Counts animation frame changes and alternates between two trigger lists by the count's
		/// parity. From a reset, the first tick sees a new frame, counts 1 and uses the odd list;
		/// ticks that stay on the same frame keep the same list. Each successful hit is recorded as
		/// a landed special.
		/// </summary>
		void AcroCircusTick(UpdateContext updateContext)
		{
			// Hit anybody on the way?
			if (IsInAcroCircus)
			{
				if (this.CurrentFrame != this.acroCircusLastFrame)
					this.acroCircusFrameCount++;
				this.acroCircusLastFrame = this.CurrentFrame;

				List<string> triggers = (acroCircusFrameCount % 2) == 0 ? Original.AcroCircusTriggersEven : Original.AcroCircusTriggersOdd;
				short damage = this.GetSpecialMoveDamage<AcroCircusState>(updateContext);
				if (TryHitSomething(updateContext, triggers, false, false, damage, false, false))
					TrackSpecialsLanded(updateContext);
			}
		}

		void State_FatalSteps_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.FatalSteps);
		}

		void State_TelekinesisStart_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			ResetAnimation(updateContext, Symbols.TelekinesisStart);
		}

		/// <summary>
		/// Start runs its animation once and then hands over to the looping Telekinesis state.
		/// </summary>
		void State_TelekinesisStart_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
				SetState<TelekinesisState>(updateContext, false);
		}

		/// <summary>
		/// Non-null only between the Telekinesis begin and end hooks; exposed through
		/// IAmbientSoundSource.
		/// </summary>
		AmbientSound magicAmbientSound;

		void State_Telekinesis_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Spawn magic sound effect:
			if (magicAmbientSound == null)
			{
				Cue cue = updateContext.Definitions.GetCue(CueName.TireSquealLoopSound, this);
				SafeSoundEffect sfx = updateContext.Definitions.GetSound(cue, 0);
				magicAmbientSound = new AmbientSound(sfx, 600, cue.volume, cue.pitch, cue.pan);
			}

			SetAnimation(new TagSet(Symbols.Telekinesis), updateContext);
			// Fills the juggling list up to MaxWeapons, rerolling whenever the random type is
			// blacklisted for the current difficulty.
			while (jugglingWeapons.Count < MaxWeapons)
			{
				// Create random weapon:
				WeaponType type = (WeaponType)updateContext.random.Next(0, 35);

				// Weapons blacklisted in the given difficulty cannot be spawned:
				if (StoryProgress.IsOnWeaponBlackList(updateContext, type))
					continue;

				// Create random position:
				Rectangle visibleArea = updateContext.GameState.currentLevel.cameraBounds;
				// X is drawn within 75 of Simon and kept at least 75 inside the camera bounds.
				int x = updateContext.random.Next(Math.Max(visibleArea.Left + 75, position.X - 75), Math.Min(visibleArea.Right - 75, position.X + 75));
				int minZ = Math.Max(visibleArea.Top + 20, position.Z - 20);
				int maxZ = Math.Min(visibleArea.Bottom - 20, position.Z + 20);
				// Z works the same way with a margin of 20; the bounds are ordered so the lower
				// one goes first. For example, with Simon at Z 10 and the camera top at 0, minZ is
				// 20 and maxZ at most 30, so z falls near 20 to 30.
				int z = updateContext.random.Next(minZ < maxZ ? minZ : maxZ, minZ < maxZ ? maxZ : minZ);
				CharacterPhysicsInfo characterPhysicsInfo = new CharacterPhysicsInfo(this.animationSet, null);
				int gy = CharacterPhysics.GroundHeight(ref characterPhysicsInfo, updateContext.physics, this.position);
				// Weapons appear one physics height above the ground under Simon, not under the
				// weapon's own x and z.
				int y = gy + this.animationSet.physicsHeight;
				Position pos = new Position(x, y, z);

				// Create weapon:
				Weapon weapon = Weapon.Create(updateContext, type, pos);
				// Ballistic state lets the weapon fall and bounce under Update's juggling pushes.
				weapon.SetState<PhysicsActor.BallisticState>(updateContext, false);
				weapon.whiteFlashFrames = 6;
				weapon.fromTelekinesis = true; // Since it is "falling", and then telekinesis "takes over", it MUST be from telekinesis

				// Create telekinesis chain (See: TelekinesisActor.CreateTelekinesisChain):
				weapon.SetOwner(null); // This weapon is destined to stay alive passed Simon, so it won't be "owned"
				weapon.hitByContinuousEffect.Add(this);

				// Add weapon:
				updateContext.Spawn(weapon);
				jugglingWeapons.Add(weapon);
			}
		}

		/// <summary>
		/// The loop continues while both buttons are held; releasing either ends it, but only on
		/// the animation's last tick so the loop finishes cleanly.
		/// </summary>
		void State_Telekinesis_Update(UpdateContext updateContext)
		{
			bool endTelekinesis = !updateContext.input.IsDown(PlayerButton.Punch) || !updateContext.input.IsDown(PlayerButton.Kick);

			if (this.currentAnimation.OnLastTickOfCurrentLoop)
				if (endTelekinesis)
					SetState<TelekinesisEndState>(updateContext, false);
		}

		/// <summary>
		/// With a target, each juggled weapon is given velocities toward it; with none, the weapons
		/// keep their current motion. Either way they all move to the homing list.
		/// </summary>
		void State_Telekinesis_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{
			// Destroy magic sound effect:
			magicAmbientSound = null;

			// Sends all the weapons into their destination:
			Character telekinesisTarget = GetTelekinesisTarget(updateContext);
			if (telekinesisTarget != null)
			{
				Position pos = telekinesisTarget.position;
				pos.Y += 15; // source: First obj in weapon's tree: -145+130=-15
				foreach (Weapon weapon in jugglingWeapons)
				{
					// Shift binds looser than subtraction, so the difference is shifted by 8: a
					// target 100 units to the right gives 25600, and dividing by 40 resets X
					// velocity to 640.
					int diffX = pos.X - weapon.position.X << 8;
					int diffY = pos.Y - weapon.position.Y << 8;
					weapon.velocityX.Reset(diffX / 40);
					weapon.velocityY.Reset((diffY + 40800) / 40);
				}
			}

			homingWeapons.AddRange(jugglingWeapons);
			jugglingWeapons.Clear();
		}

		void State_TelekinesisEnd_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.TelekinesisEnd), updateContext);
		}

		/// <summary>
		/// Once the closing animation is done Simon returns to a general state, or a jump if one
		/// applies.
		/// </summary>
		void State_TelekinesisEnd_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
				ReplaceWithGeneralStateOrJump(updateContext);
		}

		AmbientSound IAmbientSoundSource.AmbientSound { get { return magicAmbientSound; } }
		Position IAmbientSoundSource.Position { get { return this.position; } }
		/// <summary>
		/// The sound source reports a fixed facing and no animation set; only its position follows
		/// Simon.
		/// </summary>
		bool IAmbientSoundSource.FacingLeft { get { return false; } }
		AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }
	}
}
