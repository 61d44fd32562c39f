/*
 * Sets up a hideout level when it is entered and tears it down when it is left. On entry it resets
 * the base-destruct timer, drops any kingpin tag-along, saves a checkpoint and a local autosave,
 * respawns the weapons recorded for this level, and places sleeping gnomes for unlocked OG and
 * hero types that no player is using. Every update, a gnome whose type matches a player's
 * character flashes out. On leaving, every loose weapon is recorded for this level, capped at 50.
 * Subclasses can narrow gnomes and weapons through the virtual filter hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.LevelBehaviours
{
	public abstract class HideoutBehaviour : LevelBehaviour, IAmUniversalContent, IAmActZeroContent, IAmActOneContent, IAmActTwoContent, IAmActThreeContent
	{
		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);

			// HideoutPopup is called on the current level behaviour, not on this instance, and
			// only while firstTimeHideout is still false.
			if (!updateContext.GameState.storyProgress.firstTimeHideout)
				updateContext.GameState.currentLevelBehaviour.HideoutPopup(updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			// Reset to -1 before the base call, so base.BeginLevel already sees the cleared value.
			updateContext.GameState.storyProgress.baseDestructStartedAt = (sbyte)-1;

			// Only the three kingpin tag-alongs are dropped on arrival; any other tag-along value
			// is kept.
			switch (updateContext.GameState.storyProgress.tagAlong)
			{
				case TagAlong.KingpinRocko:
				case TagAlong.KingpinTex:
				case TagAlong.KingpinIvan:
					updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
					break;
			}

			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (updateContext.GameState.storyProgress.arrivedAtAutoShopInsideInAct1)
				updateContext.GameState.storyProgress.LoseTheCops();

			// The checkpoint and autosave run after base setup but before stored weapons and
			// gnomes are added to the level.
			SaveLevelCheckpoint(updateContext, targetSpawn);
			LocalData.SaveGame.AutoSaveLocallyAfterEnteringHideout(updateContext, updateContext.GameState, updateContext.Definitions);

			LoadStoredWeapons(updateContext);

			PopulateGnomes(updateContext);
		}

		/// <summary>
		/// Receives the candidate gnome bits after the 0x0fff mask and after the playing characters
		/// are removed; returning 0 places no gnomes at all.
		/// </summary>
		protected virtual ulong GnomeFilter(ulong gnomeBits)
		{
			return gnomeBits;
		}

		void PopulateGnomes(UpdateContext updateContext)
		{
			var unlocked = updateContext.GameState.GetUnlockedForAnyoneBits();
			// only OGs and Heroes gnomes
			unlocked &= 0x0fff;
			// Clears each player's own unlock bit, so no gnome duplicates a character in play; for
			// example, candidates 0b111 with a player bit of 0b010 leave 0b101.
			foreach (var pl in updateContext.GameState.GetAllPlayers(true))
			{
				unlocked &= ~pl.Type.GetUnlockBit();
			}
			unlocked = GnomeFilter(unlocked);

			if (unlocked == 0) return;

			List<LevelPosition> poss;
			if (updateContext.GameState.currentLevel.positions.TryGetValue(Symbols.SleepingGnome, out poss))
			{
				foreach (var pos in poss)
				{
					// Picks one type from the remaining set bits; if it yields the default type,
					// this position stays empty.
					var characterType = updateContext.random.MaskGetRandom(unlocked);
					if (characterType != default(CharacterType))
					{
						var c = SpawnGnome(updateContext, characterType, pos.position);
						if (c != null)
						{
							c.SetState<Character.SleepingGnomeState>(updateContext, false);
							updateContext.Spawn(c);
						}

						// The bit is cleared even when SpawnGnome returned null, so each type is
						// tried at most once.
						unlocked &= ~characterType.GetUnlockBit();
					}
					// Stops once every candidate is used, so any positions left over stay empty.
					if (unlocked == 0) return;
				}
			}
		}

		/// <summary>
		/// Every gnome has no controller; Chris joins Team.Friendly while the others join
		/// Team.Dummy, and any type not listed gives null.
		/// </summary>
		Character SpawnGnome(UpdateContext updateContext, CharacterType characterType, Position position)
		{
			switch (characterType)
			{
				case CharacterType.Alex: return Actors.Heroes.Alex.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Bruno: return Actors.Heroes.Bruno.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Chris: return Actors.Heroes.Chris.Create(updateContext, position, Actors.ControllerType.None, Team.Friendly);
				case CharacterType.Glen: return Actors.Heroes.Glen.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Mike: return Actors.Heroes.Mike.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Paul: return Actors.Heroes.Paul.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Provie: return Actors.Heroes.Provie.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Rudy: return Actors.Heroes.Rudy.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Ryan: return Actors.Heroes.Ryan.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Wes: return Actors.Heroes.Wes.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Kunio: return Actors.OG.Kunio.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);
				case CharacterType.Riki: return Actors.OG.Riki.Create(updateContext, position, Actors.ControllerType.None, Team.Dummy);

				default: return null;
			}
		}

		/// <summary>
		/// Upper bound on the weapons kept per level, enforced at the end of SaveStoredWeapons.
		/// </summary>
		const int MaxStoredWeapons = 50;
		public override void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
		{
			var plCollection = updateContext.GameState.GetAllPlayers(true);
			var player = plCollection[playerIndex];
			if (player == null) return;

			// Removes a gnome at once when a newly joined player uses the same character type.
			MaybeRemoveGnome(updateContext, player);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			foreach (var player in updateContext.players)
			{
				MaybeRemoveGnome(updateContext, player);
			}
		}

		/// <summary>
		/// Scans all actors and flashes out every one whose current state is a gnome state and
		/// whose type equals the player's.
		/// </summary>
		private static void MaybeRemoveGnome(UpdateContext updateContext, Character player)
		{
			foreach (var a in updateContext.GameState.actors)
			{
				var ch = a as Actors.Character;
				if (ch != null && ch.CurrentState is Actors.IAmAGnome)
				{
					if (ch.Type == player.Type)
					{
						ch.FlashOut(updateContext);
					}
				}
			}
		}

		void LoadStoredWeapons(UpdateContext updateContext)
		{
			List<StoredWeapon> storedWeapons;
			// The list is only read here; weapons stay recorded, so they return on each visit
			// until SaveStoredWeapons overwrites the list.
			if (updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons))
			{
				// Iterates from the end, so weapons are added to the actors in reverse of their
				// stored order; the load hook can skip a type.
				for (int i = storedWeapons.Count - 1; i >= 0; i--)
				{
					var sw = storedWeapons[i];
					if (AboutToLoadStoredWeapon(updateContext, sw.type))
					{
						var weapon = Actors.Weapons.Weapon.Create(updateContext, sw.type, sw.position);
						weapon.facingLeft = sw.facingLeft;
						updateContext.GameState.actors.Add(weapon);
						// Do NOT remove the weapon from the stored weapons, this way the weapons will be back the next time you visit this location, just like in Pixel Gear Ultra
					}
				}
			}
		}

		public virtual bool AboutToLoadStoredWeapon(UpdateContext updateContext, Story.WeaponType weaponType)
		{
			return true;
		}

		public virtual bool AboutToSaveStoredWeapon(UpdateContext updateContext, Story.WeaponType weaponType)
		{
			return true;
		}

		public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
		{
			// Weapons are recorded before the base level change runs, while this level's actors
			// are still present.
			SaveStoredWeapons(updateContext);

			base.LevelWillChange(updateContext, nextLevelBehaviour);
		}

		public void SaveStoredWeapons(UpdateContext updateContext)
		{
			List<StoredWeapon> storedWeapons;
			// Looks up the existing list for this level; if there is none, a list is only created
			// once a weapon qualifies.
			updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons);
			if (storedWeapons != null)
			{
				// we CLEAR EVERYTHING beforehand, that way weapons that player collected will never respawn!
				// Also, this is for weapon descriptions: We don't save 'em, just remove them when we change the level!
				storedWeapons.Clear();
			}

			foreach (var a in updateContext.GameState.actors)
			{
				var ac = a as Weapon;
				// Records only weapons no one is holding; the class name must match a WeaponType
				// member exactly, or Enum.Parse throws.
				if (ac != null && !ac.IsHeld)
				{
					var weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), ac.GetType().Name);
					if (AboutToSaveStoredWeapon(updateContext, weaponType))
					{
						var storedWeapon = new StoredWeapon(weaponType, ac.position, ac.facingLeft);
						if (storedWeapons == null)
						{
							storedWeapons = new List<StoredWeapon>();
							updateContext.GameState.storyProgress.storedWeapons.Add(updateContext.GameState.currentLevel, storedWeapons);
						}
						storedWeapons.Add(storedWeapon);
					}
				}
			}

			if (storedWeapons != null)
			{
				// Removes random entries until the cap is met; for example, 53 recorded weapons
				// lose 3 chosen at random.
				while (storedWeapons.Count > MaxStoredWeapons)
				{
					int j = updateContext.random.Next() % storedWeapons.Count;
					storedWeapons.RemoveAt(j);
				}
			}
		}
	}
}
