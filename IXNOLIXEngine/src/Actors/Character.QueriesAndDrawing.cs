/*
 * Computes a character's combat numbers, draws it, and keeps track of what it holds. Damage,
 * timing and threshold queries branch on the controller: a PlayerController's stats, a
 * CombatController's personality, or fixed values for each story act. Holding is a two-way link,
 * with HeldActor on the holder and grabbedBy on the held character. AcquireHoldOn, ReleaseHoldOn
 * and DropEverything keep both sides in step. RegisterToDraw picks the draw tags and order, and
 * Draw renders each tag, so the constants in the two methods must stay matched.
 */
namespace IXNOLIX.Engine.Actors
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Common;
	using Controllers;
	using Gangs;
	using Levels;
	using Pixel3D;
	using Pixel3D.Animations;
	using Pixel3D.Physics;
	using Pixel3D.Sorting;
	using Projectiles;
	using Weapons;
using IXNOLIX.Engine.Story;

	public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
	{
		/// <summary>
		/// Actors listed here are checked by hit code elsewhere. DropEverything adds to the
		/// same-named list on a dropped weapon so that the dropper and its last attacker are not
		/// hit again by it.
		/// </summary>
		public readonly List<Actor> hitByContinuousEffect = new List<Actor>();

		protected Character(AnimationSet animationSet) : base(animationSet) { }
		protected Character(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public virtual AnimationSet RegularSkin => animationSet;

		/// <summary>
		/// A held weapon takes priority and uses the weapon formula. Next comes an attacking state,
		/// then a weapon throw with base 2. Anything else deals a flat 2.
		/// </summary>
		public virtual short GetDamage(UpdateContext updateContext)
		{
			Weapon weapon = HeldActor as Weapon;
			if (weapon != null)
			{
				return GetWeaponDamage(updateContext, weapon);
			}

			{
				IAmAttacking iAmAttacking = CurrentState as IAmAttacking;
				if (iAmAttacking != null)
				{
					byte baseDamage = iAmAttacking.BaseDamage;
					PlayerController playerController = controller as PlayerController;
					if (playerController != null)
					{
						// The first matching state type picks the stat, so a state that is both an
						// air attack and a throw uses agility.
						byte amount = CurrentState is AirAttackState ? playerController.agility
							: CurrentState is IAmAThrowingAttack ? playerController.throwing
							: CurrentState is IAmASpecialAttack ? playerController.attack
							: playerController.strength;
						// Integer division, so stat growth comes in steps. With a stat of 27 and a
						// divisor of 9, growth is 3, and with a base of 4 the result is 7.
						short growth = (short)(amount / RPG.damageFactor);
						return (short)(growth + baseDamage);
					}
					else
					{
						CombatController combatController = controller as CombatController;
						if (combatController != null)
						{
							// Non-player fighters get no stat growth. Their personality scales the
							// base damage instead.
							return (short)combatController.personality.TranslateDamage(baseDamage, updateContext);
						}
					}
					// Reached when the controller is neither a player nor a combat controller, so
					// the raw base damage is used.
					return baseDamage;
				}
			}
			if (CurrentState is ThrowWeaponState)
			{
				byte baseDamage = 2;
				PlayerController playerController = controller as PlayerController;
				if (playerController != null)
				{
					byte amount = playerController.throwing;
					short growth = (short)(amount / RPG.damageFactor);
					return (short)(growth + baseDamage);
				}
				else
				{
					CombatController combatController = controller as CombatController;
					if (combatController != null)
					{
						return (short)combatController.personality.TranslateDamage(baseDamage, updateContext);
					}
				}
				return baseDamage;
			}

			return 2;
		}

		/// <summary>
		/// T must be an attacking state that this character can provide. Its BaseDamage is the
		/// starting point, and the stat added to it depends on which special move T is.
		/// </summary>
		public short GetSpecialMoveDamage<T>(UpdateContext updateContext)
			where T : StateProvider.State, Character.IAmAttacking, new()
		{
			T state = this.GetState<T>();
			short baseDamage = state.BaseDamage;
			PlayerController playerController = controller as PlayerController;
			if (playerController != null)
			{
				byte amount;
				if (state is Heroes.Glen.RockingDemonState)
				{
					// I'm making this one only count for offense
					amount = playerController.attack;
				}
				else if (state is OG.Original.AcroCircusState || state is Bosses.Alexis.AcroCircusState || state is Gangs.Vixen.AcroCircusState || state is OG.Simon.AcroCircusState)
				{
					// I'm making this one only count for agility because it's supposed to speed you up
					amount = playerController.agility;
				}
				else if (state is Bosses.Calvin.MightyThrowState)
				{
					// This one is super simple
					amount = playerController.throwing;
				}
				else
				{
					// We require some default stat.
					amount = 27;
				}
				// Same growth formula as GetDamage. In the default branch a stat of 27 is always
				// used, whatever the player's real stats are.
				short growth = (short)(amount / RPG.damageFactor);
				return (short)(growth + baseDamage);
			}
			else
			{
				CombatController combatController = controller as CombatController;
				if (combatController != null)
				{
					return (short)combatController.personality.TranslateDamage(baseDamage, updateContext);
				}
			}
			return baseDamage;
		}

		public short GetProjectileDamage(Actor projectile, UpdateContext updateContext)
		{
			short baseDamage = GetProjectileBaseDamage(projectile, updateContext);
			PlayerController playerController = controller as PlayerController;
			if (playerController != null)
			{
				// Projectiles count for both weapon skill and throwing skill
				var amount = (byte)((playerController.weapon + playerController.throwing) / 2);
				short growth = (short)(amount / RPG.damageFactor);
				return (short)(growth + baseDamage);
			}
			else
			{
				CombatController combatController = controller as CombatController;
				if (combatController != null)
				{
					return (short)combatController.personality.TranslateDamage(baseDamage, updateContext);
				}
			}
			return baseDamage;
		}

		/// <summary>
		/// Returns 0 unless the projectile is an IDamageSource whose source is an IDoDamage. A
		/// projectile with no damage source therefore gets only stat growth from
		/// GetProjectileDamage.
		/// </summary>
		public short GetProjectileBaseDamage(Actor projectile, UpdateContext updateContext)
		{
			var damageSource = projectile as IDamageSource;
			if (damageSource != null)
			{
				var iDoDamage = damageSource.DamageSource as IDoDamage;
				if (iDoDamage != null)
				{
					return iDoDamage.BaseDamage;
				}
			}
			return 0;
		}

		/// <summary>
		/// Players use their damage protection cooldown. Bosses and allies get 60, and everyone
		/// else gets 90.
		/// </summary>
		public int GetTiredDuration(UpdateContext updateContext)
		{
			if (IsPlayer)
				return damageProtectionCooldown;
			if (IsBoss || IsAlly)
				return 60;
			return 90;
		}

		public int GetWindedDuration(UpdateContext updateContext)
		{
			if (IsPlayer)
				return 60;
			if (IsBoss || IsAlly)
				return 90;
			return 120;
		}

		public int GetDownedDuration(UpdateContext updateContext)
		{
			// Note: I don't know if it makes sense to mix players and enemies, but this'll do for now
			if (IsPlayer)
			{
				var pc = (PlayerController)controller;
				return pc.GetDownedDuration();
			}
			else
			{
				// Enemies recover faster in later acts: act 3 gives 60, act 2 gives 90, and act 1
				// or any other act gives 120.
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					return 60;
				case 2:
					return 90;
				default:
					return 120;
				}
			}
		}

		/// <summary>
		/// Players get the count from their controller. For others, later acts need fewer taps,
		/// with act 3 at 4 and any act below 2 at 6.
		/// </summary>
		public int GetEscapeTaps(UpdateContext updateContext)
		{
			// Note: I don't know if it makes sense to mix players and enemies, but this'll do for now
			if (IsPlayer)
			{
				var pc = (PlayerController)controller;
				return pc.GetEscapeTaps();
			}
			else
			{
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					return 4;
				case 2:
					return 5;
				default:
					return 6;
				}
			}
		}

		/// <summary>
		/// The grabber decides the result, not this character. A player grabber's controller
		/// supplies it, with a separate value when the grabber is Heroes.Rudy.
		/// </summary>
		public int GetGrabDuration(UpdateContext updateContext, Character grappledBy)
		{
			if (grappledBy.IsPlayer)
			{
				var pc = (PlayerController)grappledBy.controller;
				// Rudy is REALLY STRONG! His grabs have their own duration.
				if (!(grappledBy is Heroes.Rudy))
				{
					return pc.GetGrabDuration(updateContext);
				}

				return pc.GetRudyGrabDuration(updateContext);
			}
			else
			{
				// Later acts make it harder on you to escape the enemy.
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					return 240;
				case 2:
					return 180;
				default:
					return 120;
				}
			}
		}

		/// <summary>
		/// Virtual so subclasses can replace it. Non-player durations drop from 180 to 60 as the
		/// act rises.
		/// </summary>
		public virtual int GetStunnedDuration(UpdateContext updateContext)
		{
			if (IsPlayer)
			{
				var pc = (PlayerController)controller;
				return pc.GetStunnedDuration(this);
			}
			else
			{
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					return 60;
				case 2:
					return 120;
				default:
					return 180;
				}
			}
		}

		/// <summary>
		/// The enemy threshold is a percentage of current stamina, not maximum. In act 3 with 100
		/// stamina, 2% gives 2.
		/// </summary>
		public Fixed65536 GetWindedThreshold(UpdateContext updateContext)
		{
			// What percent of the stamina left will trigger a 'winded' event (passing out)
			if (IsPlayer)
			{
				var pc = (PlayerController)controller;
				return pc.GetWindedThreshold(this);
			}
			else
			{
				int percentage;
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					percentage = 2;
					break;
				case 2:
					percentage = 3;
					break;
				default:
					percentage = 4;
					break;
				}
				return Fixed65536.FromPercentage(percentage) * (int)stamina;
			}
		}

		/// <summary>
		/// Works like GetWindedThreshold but with higher percentages (7–9%), so the tired threshold
		/// is reached before the winded one.
		/// </summary>
		public Fixed65536 GetTiredThreshold(UpdateContext updateContext)
		{
			if (IsPlayer)
			{
				var pc = (PlayerController)controller;
				return pc.GetTiredThreshold(this);
			}
			else
			{
				int percentage;
				switch (updateContext.GameState.storyProgress.Act)
				{
				case 3:
					percentage = 7;
					break;
				case 2:
					percentage = 8;
					break;
				default:
					percentage = 9;
					break;
				}
				return Fixed65536.FromPercentage(percentage) * (int)stamina;
			}
		}

		/// <summary>
		/// Unlike the winded and tired thresholds, this one scales from maximum power. With a max
		/// of 50, 20% gives 10.
		/// </summary>
		public Fixed65536 GetHeavyDamageThreshold(UpdateContext updateContext)
		{
			// What percent of the stamina will trigger a 'heavy hit' animation after a round of damage has been done.
			return Fixed65536.FromPercentage(20) * (int)GetMaxPower(updateContext.GameState);
		}

		/// <summary>
		/// Returns 0 for victims on the lazy enemy team or whose animation set is a hero's.
		/// Otherwise the amount comes from CalculateXpDrop, which does not depend on the victim.
		/// </summary>
		private int GetXpReward(UpdateContext updateContext, Character victim)
		{
			if (victim.team == Team.EvilButLazy)
			{
				// No XP for beating up Lazy enemies
				return 0;
			}

			if (updateContext.Definitions.IsHero(victim.animationSet))
			{
				// No XP for beating up Hero allies
				return 0;
			}

			var xpAmount = CalculateXpDrop(updateContext);

			return xpAmount;
		}

		public bool IsDefeated => WillDie || AllDead;
		/// <summary>
		/// Needs both a downed state and no health. A character with zero stamina that is still
		/// standing does not count.
		/// </summary>
		public bool WillDie => CurrentState is IAmDowned && HasNoHealth;
		/// <summary>
		/// Players stay alive while they have will power left. Only zero stamina and zero will
		/// power together count as no health.
		/// </summary>
		public bool HasNoHealth
		{
			get
			{
				if (IsPlayer)
				{
					var pc = (PlayerController)controller;
					return stamina == 0 && pc.willPower == 0;
				}
				return stamina == 0;
			}
		}
		/// <summary>
		/// Players use their own allDead flag. Every other character falls back to WillDie.
		/// </summary>
		public bool AllDead
		{
			get
			{
				if (IsPlayer)
					return allDead;
				return WillDie;
			}
		}

		private int nitrogenStartedAt = -1;
		private int forcedRunStartedAt = -1;
		private bool bounceFaceUp = true;
		private int stunnedStarted = -1;
		private int downedStartedAt = -1;

		public string Name { get; set; }

		/// <summary>
		/// -1 means no button press has been recorded. The charge checks treat it as not charging.
		/// </summary>
		public int lastPunchButtonTime = -1;
		public int lastKickButtonTime = -1;

		/// <summary>
		/// These history slots start at byte.MaxValue.
		/// </summary>
		private byte moveHistory1 = byte.MaxValue;
		private byte moveHistory2 = byte.MaxValue;
		private byte moveHistory3 = byte.MaxValue;

		public byte priorMoveIndex = byte.MaxValue;

		/// <summary>
		/// Returns -1 for any character without a PlayerController.
		/// </summary>
		public int GetPlayerIndex()
		{
			var playerController = controller as PlayerController;
			if (playerController == null)
				return -1;
			return playerController.playerIndex;
		}

		public bool IsPlayer => controller is PlayerController;

		public bool IsClone => this is ICanBeCloned && ((ICanBeCloned)this).IsClone;

		/// <summary>
		/// No energy blocks nothing. With a heavy weapon, AI control, or a player controller that
		/// disallows weapon blocking, blocking is refused. Holding anything that is not a weapon,
		/// or being in a grab, also prevents it.
		/// </summary>
		public virtual bool CanBlock
		{
			get
			{
				var playerController = controller as PlayerController;
				if (energy == 0)
					return false;

				if (HeldActor is Weapon)
				{
					if ((HeldActor as Weapon).IsHeavy)
						return false;
					if (playerController == null)
						return false;
					if (!playerController.CanBlockWithWeapon)
						// The blocking mechanism doesn't work that well with weapons
						return false;
				}
				else if (HeldActor != null)
					return false;

				if (CurrentState is GrabCharacterState)
					return false;

				return true;
			}
		}

		/// <summary>
		/// A defeated character also counts as invisible to AI, whatever its state.
		/// </summary>
		public bool IsInvisibleToAi => CurrentState is IAmInvisibleToAi || IsDefeated;

		public bool WhenAiWillLoseTarget => CurrentState is IWhenAiLoseTarget || IsDefeated;

		public virtual void EmoteFlee(UpdateContext updateContext, Character fleeFrom)
		{
			Speaker.Flee(updateContext, this, fleeFrom);
			// Adds a shock charm on top of the spoken flee line, lasting 5 * 60.
			Effects.Charm.Create(updateContext, this, CharmType.Shock, 5 * 60);
		}

		public void DoInterruptionBlockPush(UpdateContext updateContext)
		{
			// Any grabber is returned to a general state and lets go first, so the push does not
			// begin while the grab link is still set.
			if (grabbedBy != null)
			{
				grabbedBy.GoToGeneralState(updateContext);
				grabbedBy.ReleaseHoldOn(updateContext, this);
			}

			// First, set the fall-back animation. This makes it so transitioning away from block will blend correctly.
			SetAnimation(new TagSet(Symbols.Block), updateContext);
			// Next, skip the animation to Block's last frame.
			currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
			// Go to block push!
			this.SetState<BlockPushState>(updateContext, true);
			// CombatController-driven characters are told about the block from outside, since it
			// was not their own choice.
			var cc = controller as CombatController;
			if (cc != null)
			{
				cc.ExternalSetBlock();
			}
		}

		public bool IsBoss => isABoss;
		public override bool CanRun => true;
		public virtual bool CanTaunt(UpdateContext updateContext)
		{
			return false;
		}
		public override CharacterMoveRate GetMoveRate()
		{
			// Holding milk replaces the normal move rate entirely.
			if (HeldActor is Milk) return MilkMoveRate;
			return base.GetMoveRate();
		}

		/// <summary>
		/// A character cannot climb while holding something or while being grabbed.
		/// </summary>
		public override bool CanClimb => HeldActor == null && grabbedBy == null && base.CanClimb;

		protected virtual bool CanJumpOnHeads => true;

		public bool CanEvasiveRoll
		{
			get
			{
				if (IsPlayer)
				{
					var pc = (PlayerController)controller;
					// Players need at least 27 agility to evasive roll. Non-players can always
					// roll.
					if (pc.agility < 27)
						return false;
				}
				return true;
			}
		}

		protected virtual bool CanHeadBeJumpedOn => HeldActor == null && controller is PlayerController;
		protected virtual bool CanGrabJump => false;

		/// <summary>
		/// The hold link feeds the generic connection system: what we hold is outgoing, and whoever
		/// holds us is incoming.
		/// </summary>
		public override Actor OutgoingConnection => HeldActor;
		public override Actor IncomingConnection => grabbedBy;

		protected override void InternalBreakOutgoingConnection(UpdateContext updateContext)
		{
			// Breaking the outgoing link drops the held actor through the full drop path, not a
			// plain release.
			DropEverything(updateContext);
		}

		protected override void InternalBreakIncomingConnection(UpdateContext updateContext)
		{
			// Just forget the reference -- we'll keep animating as normal until we end our grab state
			grabbedBy = null;
		}

		/// <summary>
		/// HeldActor is one end of a two-way link. For characters, grabbedBy on the held character
		/// is its other end.
		/// </summary>
		public Actor HeldActor { get; protected set; }

		/// <summary>
		/// A new hold first releases any current one, so only one actor is ever held. A character
		/// grabbed away from someone else is released by its old grabber. If that grabber was in a
		/// grab state, it is moved out of it so it is not left holding nothing.
		/// </summary>
		public void AcquireHoldOn(UpdateContext updateContext, Actor actorToHold)
		{
			if (HeldActor != null) ReleaseHoldOn(updateContext, HeldActor);
			HeldActor = actorToHold;
			var asCharacter = actorToHold as Character;
			if (asCharacter != null)
			{
				var oldGrabber = asCharacter.grabbedBy;
				if (oldGrabber != null)
				{
					oldGrabber.ReleaseHoldOn(updateContext, asCharacter);
					if (oldGrabber.CurrentState is GrabCharacterState)
					{
						oldGrabber.ReplaceWithGeneralStateOrJump(updateContext);
					}
				}
				asCharacter.grabbedBy = this;
			}

			var asWeapon = actorToHold as Weapon;
			if (asWeapon != null)
			{
				// Weapons record the new owner so their hits can be credited to this character.
				asWeapon.SetOwner(this);
			}
		}

		/// <summary>
		/// HeldActor is cleared whatever actor is passed in. A released weapon returns to physics
		/// idle only if it was still in its held state.
		/// </summary>
		public virtual void ReleaseHoldOn(UpdateContext updateContext, Actor actorToRelease)
		{
			var asCharacter = actorToRelease as Character;
			if (asCharacter != null)
			{
				asCharacter.AboutToBeReleased();
				asCharacter.grabbedBy = null;
			}
			var asWeapon = actorToRelease as Weapon;
			if (asWeapon != null && asWeapon.CurrentState is Weapon.HeldState)
			{
				asWeapon.SetState<PhysicsActor.IdleState>(updateContext, false);
			}
			HeldActor = null;
		}

		/// <summary>
		/// The scale factors multiply a base throw velocity of 256 on each axis. The horizontal
		/// part points against DirectionX. With the defaults that is 256 backward and 256 on the
		/// second axis.
		/// </summary>
		public void DropEverything(UpdateContext updateContext, int xScale = 1, int yScale = 1)
		{
			if (HeldActor != null)
			{
				// Avoid getting multi-hit by the same thrown object we just dropped.
				var heldWeapon = HeldActor as Weapon;
				if (heldWeapon != null)
				{
					if (lastHitBy != null)
					{
						heldWeapon.hitByContinuousEffect.Add(lastHitBy);
						var hitByWeapon = lastHitBy as Weapon;
						if (hitByWeapon != null && hitByWeapon.owner != null)
						{
							heldWeapon.hitByContinuousEffect.Add(hitByWeapon.owner);
						}
					}

					// The dropper is always added so the weapon does not hit it right after the
					// drop.
					heldWeapon.hitByContinuousEffect.Add(this);
					// WARNING: this will say you last let it go
					heldWeapon.Throw(updateContext, xScale * 256 * -DirectionX, yScale * 256);
				}

				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null)
				{
					// How a held character is let go depends on its state. Someone riding on the
					// holder is knocked down, a downed one is dropped weakly, and any other is
					// left tired.
					if (heldCharacter.CurrentState is Ambulator.IAmOnSomeone)
					{
						heldCharacter.KnockDown(updateContext, lastHitBy);
					}
					else if (heldCharacter.CurrentState is IAmDowned)
					{
						DropCharacterWeakly(updateContext, heldCharacter);
					}
					else
					{
						heldCharacter.SetState<TiredState>(updateContext, false);
					}
				}
				// The link is cleared last, after the held actor's state has been set.
				ReleaseHoldOn(updateContext, HeldActor);
			}
		}

		/// <summary>
		/// The weapon is put into idle and held before the hold link is made. With deferred, it
		/// joins the world through the spawn queue. Otherwise it goes straight into the actor list.
		/// </summary>
		public void EquipWeapon(UpdateContext updateContext, WeaponType weaponType, bool deferred = true)
		{
			var weapon = Weapon.Create(updateContext, weaponType, this.position);
			weapon.SetState<PhysicsActor.IdleState>(updateContext, false);
			weapon.BecomeHeld(this, updateContext);
			weapon.whiteFlashFrames = 8;
			this.AcquireHoldOn(updateContext, weapon);
			this.SetState<Ambulator.IdleState>(updateContext, true);
			if (deferred)
			{
				updateContext.Spawn(weapon);
			}
			else
			{
				updateContext.GameState.actors.Add(weapon);
			}
		}

		/// <summary>
		/// A held character turns whenever the holder turns, so the two stay visually attached.
		/// </summary>
		public override bool SetFacingFromMotion(int motionX)
		{
			bool didChangeFacing = base.SetFacingFromMotion(motionX);
			if (didChangeFacing)
			{
				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null)
				{
					heldCharacter.facingLeft = facingLeft;
				}
			}
			return didChangeFacing;
		}

		public override TagSet AddContextTo(TagSet tagSet)
		{
			string inAir = Symbols.InAir;
			string onGround = Symbols.OnGround;
			string holdingCharacterTag = Symbols.HoldingCharacter;
			string holdingHeavyItemTag = Symbols.HoldingHeavyItem;
			string holdingLightItemTag = Symbols.HoldingLightItem;
			string holdingNothingTag = Symbols.HoldingNothing;

			// Every tag set gains one position tag (ground or air) and one held-item tag, which
			// the animation lookup uses to pick variants.
			string spaceTag = OnGround ? onGround : inAir;
			string heldTag;
			var weapon = HeldActor as Weapon;
			if (weapon != null)
			{
				heldTag = weapon.IsHeavy ? holdingHeavyItemTag : holdingLightItemTag;
			}
			else
			{
				var heldCharacter = HeldActor as Character;
				if (heldCharacter != null)
				{
					// A held character uses the character tag only while swinging or throwing.
					// Otherwise the holder animates as if carrying a heavy item.
					heldTag = CurrentState is SwingWeaponState || CurrentState is ThrowWeaponState ? holdingCharacterTag : holdingHeavyItemTag;
				}
				else
				{
					heldTag = holdingNothingTag;
				}
			}
			return new TagSet(tagSet, spaceTag, heldTag);
		}

		/// <summary>
		/// Non-players keep int.MinValue as the id and are told apart only by controller type.
		/// Players use their player index.
		/// </summary>
		public override SmoothingIdentifiers GetSmoothingIdentifier()
		{
			var res = new SmoothingIdentifiers { id = int.MinValue };
			if (controller != null)
			{
				res.type = controller.GetType();
				var playerController = controller as PlayerController;
				if (playerController != null)
				{
					res.id = playerController.playerIndex;
				}
			}
			return res;
		}

		/// <summary>
		/// These tag values must match the constants in Draw: 0 is normal, 1 draws the held item, 1
		/// + 2 is the full nelson, and 4 is eating.
		/// </summary>
		public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
		{
			const int grabbed = 0;
			const int grabbing = 1;
			const int takeout = 4;

			if (CurrentState is HidingState)
				return;

			// Bounds come from the current animation frame at the smoothed render position, facing
			// the current way.
			Position rp = GetRenderPosition(sp);

			Bounds bounds = currentAnimation.animation.GetBoundsInWorld(rp, facingLeft);

			if (HeldActor != null)
			{
				Position heldRp = HeldActor.GetRenderPosition(sp);
				Bounds heldBounds = HeldActor.currentAnimation.animation.GetBoundsInWorld(heldRp, HeldActor.facingLeft);
				// A held actor with a heightmap is sorted on its own under the grabbing tag at its
				// position. One without a heightmap is drawn inside our normal tag instead.
				if (HeldActor.animationSet.Heightmap != null)
				{
					// The held can be above or below, depending on whether it has completed the necessary upswing to come in front
					if (currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees)
					{
						// Once the frame allows layers above attachees, the held item draws after
						// us. Its bounds grow to cover ours so sorting keeps them together.
						sortedDrawList.ForceDrawOrder(grabbing, grabbed);
						heldBounds = heldBounds.Combine(bounds);
					}
					else if (HeldActor.animationSet.physicsStartZ == rp.Z - heldRp.Z)
					{
						// The held item is drawn behind only when it hangs exactly at its physics
						// start height below us.
						sortedDrawList.ForceDrawOrder(grabbed, grabbing);
					}

					// Both of our items belong in the same place, because we're rigidly attached
					sortedDrawList.ForceInheritDrawOrders(grabbing, grabbed);
					sortedDrawList.Add(this, grabbing, heldRp, HeldActor.facingLeft, HeldActor.animationSet, heldBounds);
				}
				else
				{
					var asCharacter = HeldActor as Character;
					if (asCharacter != null && asCharacter.CurrentState is IAmBeingFullNelsoned)
					{
						sortedDrawList.ForceDrawOrder(grabbing, grabbed);
						sortedDrawList.Add(this, grabbing + 2,
							rp, facingLeft, animationSet, bounds);
					}
					// The combined bounds make our normal entry cover the held actor that Draw
					// renders with it.
					bounds = bounds.Combine(heldBounds);
				}
			}
			else if (CurrentState is TakeoutState || CurrentState is BeforeEatState || CurrentState is FakeEatState)
			{
				sortedDrawList.ForceDrawOrder(grabbed, grabbing);
				sortedDrawList.Add(this, takeout, rp, facingLeft, animationSet, bounds);
			}

			if (CurrentState is Ambulator.RidingHelicopterState)
				return;

			// A grabbed character adds no normal entry of its own, so it is drawn only through its
			// grabber.
			if (grabbedBy == null)
				sortedDrawList.Add(this, 0, rp, facingLeft, animationSet, bounds);
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			const int normal = 0;
			const int cookHeldItem = 1;
			const int useFullNelsonOnSomeone = 3;
			const int eatAttempt = 4;

			Position rp = GetRenderPosition(sp);
			// BlinkOff hides our own layers but does not skip held items or the fade pairing.
			bool drawSelf = !BlinkOff;
			int fadeLevel = GetFadeLevel();
			// Each BeginFade is matched by an EndFade at the end with the same level, so every tag
			// is drawn inside the fade.
			if (fadeLevel > 0)
				drawContext.BeginFade(fadeLevel);
			Microsoft.Xna.Framework.Color c = GetSelfColor();
			switch (tag)
			{
			case normal:
				if (drawSelf)
					currentAnimation.CurrentFrame.DrawBeforeAttachment(drawContext, rp, facingLeft, c);
				if (HeldActor != null && HeldActor.animationSet.Heightmap == null)
				{
					// A held item without a heightmap is hidden during a double jump's rise and
					// fall. It still draws during every other state.
					if (!didDoubleJump || !(CurrentState is Ambulator.JumpingState || CurrentState is Ambulator.JumpFallingState))
						HeldActor.Draw(drawContext, normal, sp);
				}
				if (drawSelf)
				{
					// The top layers are skipped here when a heightmap-held item allows layers
					// above attachees, because the cookHeldItem tag draws them instead.
					if (HeldActor == null || HeldActor.animationSet.Heightmap == null || !currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees)
						currentAnimation.CurrentFrame.DrawAfterAttachment(drawContext, rp, facingLeft, c);
				}
				break;
			// Only registered for heightmap-held items. It draws the item and then our top layers
			// so they appear over it.
			case cookHeldItem:
				if (drawSelf && HeldActor != null)
				{
					HeldActor.Draw(drawContext, normal, sp); // draw held by us position
				}
				if (drawSelf && currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees)
				{
					currentAnimation.CurrentFrame.DrawAfterAttachment(drawContext, rp, facingLeft, c);
				}

				break;
			case useFullNelsonOnSomeone:
				{
					// Only registered when HeldActor is a Character in a full nelson state, which
					// makes the cast valid.
					var heldCharacter = (Character)HeldActor;
					var heldRp = HeldActor.GetRenderPosition(sp);
					var backIncomingAttachment = heldCharacter.CurrentFrame.outgoingAttachments.GetBaseFallback(); // You better have a back attachment!
					if (backIncomingAttachment != null)
					{
						var heldAnimation = heldCharacter.animationSet.animations[backIncomingAttachment.targetAnimationContext];
						var heldAnimationFrame = heldAnimation.Frames[heldCharacter.currentAnimation.frame];
						TagSet targetContext = backIncomingAttachment.targetAttachmentContext;
						Position targetAttachmentOffset = heldAnimationFrame.incomingAttachments[targetContext];
						Position flippedTargetAttachmentOffset = targetAttachmentOffset.MaybeFlipX(facingLeft);
						Position flippedBackAttachmentOffset = backIncomingAttachment.position.MaybeFlipX(facingLeft);
						// The held frame is placed by matching our back attachment point to the
						// held frame's incoming point. Both offsets are flipped by our facing
						// before subtraction.
						Position heldDrawPosition = heldRp + (flippedBackAttachmentOffset - flippedTargetAttachmentOffset);
						heldAnimationFrame.Draw(drawContext, heldDrawPosition,
						           heldCharacter.facingLeft, heldCharacter.GetSelfColor());
					}
				}
				break;
			case eatAttempt:
				{
					var backAttachment = CurrentFrame.outgoingAttachments.GetBaseFallback(); // You better have a back attachment!
					if (drawSelf && backAttachment != null)
					{
						var playerController = controller as PlayerController;
						if (playerController != null)
						{
							var customDrawContext = (CustomDrawContext)drawContext;
							InventoryItem inventoryItem;
							// A takeout box always shows the shop part item instead of the
							// selected inventory item.
							if (CurrentState is TakeoutBoxState)
								inventoryItem = customDrawContext.definitions.shopPartItem;
							else
								inventoryItem = playerController.GetInventoryItem(customDrawContext.definitions, playerController.itemIndex);
							// If it has a storedWeapon, take their weapon! Else, get their food.
							var animationFrame = inventoryItem.storedWeapon.HasValue
								? Weapon.GetAnimationSetFor(customDrawContext.definitions, inventoryItem.storedWeapon.Value)[new TagSet(Symbols.Grabbed)].Frames[0]
								: customDrawContext.definitions.food[inventoryItem.itemTag].Frames[0];
							animationFrame.Draw(drawContext, rp + backAttachment.position.MaybeFlipX(facingLeft),
								facingLeft, Microsoft.Xna.Framework.Color.White);
						}
						else
						{
							var customDrawContext = (CustomDrawContext)drawContext;
							// The first item in the Shop Items bank stands in for non-players
							var inventoryItem = customDrawContext.definitions.shopItemsBank[0][0];
							var animationFrame = customDrawContext.definitions.food[inventoryItem.itemTag].Frames[0];
							animationFrame.Draw(drawContext, rp + backAttachment.position.MaybeFlipX(facingLeft),
								facingLeft, Microsoft.Xna.Framework.Color.White);
						}
					}
				}
				break;
			}
			if (fadeLevel > 0)
				drawContext.EndFade(fadeLevel);
		}

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			// Checks run from cheapest rejection to full registration. The team ring is added
			// before either the custom or the default shadow.
			Position rp = GetRenderPosition(sp);
			if (CurrentState is ICastNoShadow)
				return;
			// Frames with zero-width masks cast no shadow.
			if (CurrentFrame.masks.HasBaseFallback && CurrentFrame.masks.GetBaseFallback().Bounds.Width == 0)
				return;
			RegisterTeamShadow(shadowCasterList, definitions, rp);
			// Characters with their own shadow layers use the base shadow. All others use the
			// shared character shadow.
			if (animationSet.shadowLayers != null)
			{
				base.RegisterShadow(shadowCasterList, definitions, sp);
				return;
			}
			shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, rp, CurrentFrame.shadowOffset, facingLeft);
		}

		protected virtual void RegisterTeamShadow(ShadowCasterList shadowCasterList, Definitions definitions, Position rp)
		{
			// Only arena teams get a ring. Each of the four arena teams maps to one ring slot, and
			// any other arena team throws.
			if (TeamHelpers.IsArena(team))
			{
				List<ShadowLayer> layers;
				switch (team)
				{
				default:
					throw new ArgumentOutOfRangeException();
				case Team.Arena1:
					layers = definitions.shadowRings[0];
					break;
				case Team.Arena2:
					layers = definitions.shadowRings[1];
					break;
				case Team.Arena3:
					layers = definitions.shadowRings[2];
					break;
				case Team.Arena4:
					layers = definitions.shadowRings[3];
					break;
				}
				shadowCasterList.AddShadowCaster(layers, definitions.shadowRingBounds, animationSet.physicsStartX, animationSet.physicsEndX, rp,
					CurrentFrame.shadowOffset, facingLeft, Microsoft.Xna.Framework.Color.White, -1);
			}
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			// Prevent collisions between ourselves and whatever we're holding, because that's usually not what we want
			if (HeldActor != null)
			{
				updateContext.physics.AddIgnoredPair(this, HeldActor);
			}

			// After the bounce animation ends, the mover uses the nitrogen victim set instead of
			// our own.
			if (CurrentState is NitrogenVictimBounceState && currentAnimation.Done)
			{
				updateContext.physics.AddMover(this, updateContext.Definitions.nitrogenVictim, false, false, false, false);
			}
			else if (CurrentState is IDontMove)
			{
				// The four true flags are passed only for states marked as not moving.
				updateContext.physics.AddMover(this, animationSet, true, true, true, true);
			}
			else
			{
				updateContext.physics.AddMover(this, animationSet, false, false, false, false);
			}
		}

		/// <summary>
		/// True while Punch is held within ChargePunchTime of the last press. With a time of 60 and
		/// a press at frame 100, this holds through frame 159. A charge time of 0 disables it.
		/// </summary>
		protected bool IsBuildingPunchCharge(UpdateContext updateContext)
		{
			int chargePunchTime = ChargePunchTime;
			return chargePunchTime != 0 && lastPunchButtonTime != -1 &&
			       updateContext.input.IsDown(PlayerButton.Punch) &&
			       updateContext.GameState.frameCounter < lastPunchButtonTime + chargePunchTime;
		}

		protected bool IsBuildingKickCharge(UpdateContext updateContext)
		{
			int chargeKickTime = ChargeKickTime;
			return chargeKickTime != 0 && lastKickButtonTime != -1 &&
			       updateContext.input.IsDown(PlayerButton.Kick) &&
			       updateContext.GameState.frameCounter < lastKickButtonTime + chargeKickTime;
		}

		/// <summary>
		/// Combines the punch and kick checks with OR, so holding either button is enough.
		/// </summary>
		protected bool IsBuildingCharge(UpdateContext updateContext)
		{
			int chargePunchTime = ChargePunchTime;
			int chargeKickTime = ChargeKickTime;
			return chargePunchTime != 0 && lastPunchButtonTime != -1 &&
			       updateContext.input.IsDown(PlayerButton.Punch) &&
			       updateContext.GameState.frameCounter < lastPunchButtonTime + chargePunchTime ||
			       chargeKickTime != 0 && lastKickButtonTime != -1 &&
			       updateContext.input.IsDown(PlayerButton.Kick) &&
			       updateContext.GameState.frameCounter < lastKickButtonTime + chargeKickTime;
			}

		/// <summary>
		/// Virtual so characters can change the charge flash. The default runs punch then kick, and
		/// a later whiteFlashFrames write wins.
		/// </summary>
		protected virtual void FlashTick(UpdateContext updateContext)
		{
			FlashTickPunch(updateContext);
			FlashTickKick(updateContext);
		}

		protected void FlashTickKick(UpdateContext updateContext)
		{
			// Reaching full charge gives a 6-frame flash. Otherwise, outside arena levels, the
			// kick build-up flashes. The punch version has no arena check.
			if (ChargeKickTime != 0 && DidKickBecomeCharged(updateContext))
			{
				whiteFlashFrames = 6;
			}
			else if (!updateContext.GameState.currentLevelBehaviour.IsArena && IsBuildingKickCharge(updateContext) && ChargeKickTime != 0)
			{
				ChargeKickTick(updateContext);
			}
		}

		protected void FlashTickPunch(UpdateContext updateContext)
		{
			if (ChargePunchTime != 0 && DidPunchBecomeCharged(updateContext))
			{
				whiteFlashFrames = 6;
			}
			else if (IsBuildingPunchCharge(updateContext) && ChargePunchTime != 0)
			{
				ChargePunchTick(updateContext);
			}
		}

		/// <summary>
		/// Duration is counted from the last press, not from when charging started.
		/// </summary>
		protected void ChargePunchTick(UpdateContext updateContext)
		{
			int punchButtonDuration = updateContext.GameState.frameCounter - lastPunchButtonTime;
			ChargePunchShouldFlash(punchButtonDuration);
		}

		/// <summary>
		/// The flash pulses faster as the charge nears full. With ChargePunchTime 60, durations
		/// over 30 flash 4 of every 8, over 20 flash 8 of every 16, and over 15 flash 16 of every
		/// 32. At 36, 36 % 8 = 4, so it flashes.
		/// </summary>
		private void ChargePunchShouldFlash(int punchButtonDuration)
		{
			if ((Fixed65536)punchButtonDuration > Fixed65536.FromDivision(ChargePunchTime, 2))
			{
				if (punchButtonDuration % 8 >= 4)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
			else if ((Fixed65536)punchButtonDuration > Fixed65536.FromDivision(ChargePunchTime, 3))
			{
				if (punchButtonDuration % 16 >= 8)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
			else if ((Fixed65536)punchButtonDuration > Fixed65536.FromDivision(ChargePunchTime, 4))
			{
				if (punchButtonDuration % 32 >= 16)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
		}

		protected void ChargeKickTick(UpdateContext updateContext)
		{
			int kickButtonDuration = updateContext.GameState.frameCounter - lastKickButtonTime;
			ChargeKickShouldFlash(kickButtonDuration);
		}

		/// <summary>
		/// Same pulse schedule as the punch, keyed to ChargeKickTime. A duration at or below a
		/// quarter of the charge time never flashes.
		/// </summary>
		protected void ChargeKickShouldFlash(int kickButtonDuration)
		{
			if ((Fixed65536)kickButtonDuration > Fixed65536.FromDivision(ChargeKickTime, 2))
			{
				if (kickButtonDuration % 8 >= 4)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
			else if ((Fixed65536)kickButtonDuration > Fixed65536.FromDivision(ChargeKickTime, 3))
			{
				if (kickButtonDuration % 16 >= 8)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
			else if ((Fixed65536)kickButtonDuration > Fixed65536.FromDivision(ChargeKickTime, 4))
			{
				if (kickButtonDuration % 32 >= 16)
				{
					whiteFlashFrames = 2;
					return;
				}
			}
		}
	}
}
