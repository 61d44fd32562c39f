/*
 * Drives one level per frame: it spawns actors at level start and during play, handles falls into
 * pits, shows one-off tutorial pop-ups, runs timed arena rounds and guides story characters who
 * lead the players between levels. BeginLevel fills the level from its authored things, gang
 * settings and weather, then flushes deferred spawns and removals. Each frame, BeforeUpdate runs
 * pop-ups, tag-alongs, hiding and arena checks, and runs dynamic spawning only while no scenario
 * step is active. A separate StoryTick advances currentScenarioStep, the shared state that gates
 * tutorials, arena phases, player input and spawning. LevelWillChange hands weather, arena state
 * and the planned tag-along level to the next level's behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Common.Collections;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.NPCs.Animals;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels.Versus;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Unlocks;
using PlayerController = IXNOLIX.Engine.Controllers.PlayerController;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// Base behaviour of a level: spawning, pits, tutorial pop-ups, arena matches and tag-along characters.
	/// </summary>
	public class LevelBehaviour : IAmbientSoundSource
	{
		/// <summary>
		/// An actor waiting to enter the level, with the door it must use (or null) and a countdown
		/// in ticks that starts only once that door is open or absent.
		/// </summary>
		public struct PendingSpawn
		{
			public Actor actor;
			public Door door;
			public byte countdown;
		}

		/// <summary>
		/// Drained by UpdatePendingSpawns, which runs only while no scenario is active.
		/// AllEnemiesDefeated also reads it, so a hostile still queued here keeps the level
		/// uncleared.
		/// </summary>
		public List<PendingSpawn> pendingSpawns = new List<PendingSpawn>();

		/// <summary>
		/// Values are scenario step numbers written into currentScenarioStep. Each tutorial takes
		/// two consecutive values: the base shows the pop-up and base + 1 waits for it to close.
		/// StoryOrPopUpTick claims 70–127 for tutorials, so a subclass's own story steps must avoid
		/// that range or they go to a tutorial handler instead of ScenarioTick.
		/// </summary>
		protected enum UniversalScenarios : sbyte
		{
			Fighting = -1,
			StartArena = 0,
			MatchOver = 3,
			SuddenDeath = 4,
			Agents = 70,
			Clones = 80,
			Night = 90,
			Special = 92,
			Running = 94,
			LevelUp = 100,
			KarmaJolt = 102,
			Inventory = 104,
			Xp = 106,
			BlockPush = 108,
			Hideout = 110,
			Boss = 112,
			FizzyFuzz = 114,
			PorkPop = 116,
			JoySauce = 118,
			Death = 120,
			Stamina = 122,
			Willpower = 124,
			Energy = 126
		}

		/// <summary>
		/// Step value meaning no scenario is running; SetScenarioIfNotStarted accepts a new
		/// scenario only from this value.
		/// </summary>
		protected const sbyte Done = -1;

		/// <summary>
		/// Wave cooldowns in update ticks: 30 * 60 = 1800 for ordinary levels, 3600 for police
		/// waves and 1200 on turf levels.
		/// </summary>
		public const int DefaultWaveCooldown = 30 * 60;
		public const int PoliceWaveCooldown = 60 * 60;
		public const int TurfWaveCooldown = 20 * 60;
		/// <summary>
		/// Maps an actor to the controller that scripts its input during story scenes.
		/// GetStoryModeControl matches keys by reference, and GetStoryControllerFor creates entries
		/// on demand.
		/// </summary>
		public readonly OrderedDictionary<Ambulator, StoryController> storyControllers = new OrderedDictionary<Ambulator, StoryController>();
		/// <summary>
		/// Counts ticks during which every player hides while wanted; HidingPlacesTick keeps it
		/// below 242, so the byte cannot overflow.
		/// </summary>
		public byte hidingTicks;
		/// <summary>
		/// Non-null from PopUp until the hide transition finishes, and tutorial steps stay on their
		/// waiting step until then.
		/// </summary>
		public DrawableGameMenu popupMenu;
		/// <summary>
		/// Set once the pop-up starts hiding; PopUpControllerTick uses it to clear popupMenu after
		/// the transition completes.
		/// </summary>
		private bool exitingPopUp;
		public byte popUpPlayerIndex;
		public sbyte currentScenarioStep = (sbyte) LevelBehaviour.UniversalScenarios.Fighting;
		/// <summary>
		/// One byte per player slot; 1 means that player has already spoken in the current round of
		/// CycleRandomPlayer. It is a field so the rotation carries over between calls.
		/// </summary>
		protected byte[] speakerState = new byte[4];

		/// <summary>
		/// Non-null only on arena levels, which makes IsArena true. LevelWillChange and the arena
		/// flow pass the same instance on, so scores survive level changes.
		/// </summary>
		public ArenaState arenaState;

		protected AmbientSound countdownAmbientSound;
		protected AmbientSound policeAmbientSound;

		/// <summary>
		/// Counts StoryTick calls. Only SetScenario and SetScenarioIfNotStarted reset it, so
		/// WaitFor measures from the tick it was first asked.
		/// </summary>
		private int timeInScenarioStep;
		/// <summary>
		/// Absolute value of timeInScenarioStep at which the current WaitFor ends; null while no
		/// wait is running.
		/// </summary>
		private int? lastWait;

		/// <summary>
		/// Actor the camera follows during a tutorial or a backer's helicopter landing; null means
		/// no override.
		/// </summary>
		internal Actor cameraTarget;

		public WeatherType weatherType;
		public SpawningState gangSpawnState;
		public SpawningState copsSpawningState;

		/// <summary>
		/// True when the level's gang list names one real gang. It shortens the gang wave cooldown,
		/// stops police waves and adds a turf subtitle.
		/// </summary>
		public bool isTurf;

		/// <summary>
		/// Teleporter the tag-along (Proto or a kingpin) used or is heading for. Chase checks
		/// compare the players' teleporter against it.
		/// </summary>
		public Teleporter tagalongTeleporter;
		/// <summary>
		/// Level the current tag-along is expected to reach next. It travels to the next behaviour
		/// through LevelWillChange.
		/// </summary>
		public Level tagAlongLevel;

		/// <summary>
		/// Makes the wrong-teleporter line play once per behaviour instance instead of every time a
		/// player touches a wrong teleporter.
		/// </summary>
		private bool saidTheThingAboutItBeingTheWrongTeleporter;

		/// <summary>
		/// Queues the actor without spawning it. Nothing checks for duplicates, so adding the same
		/// actor twice queues two spawns.
		/// </summary>
		public void AddPendingSpawn(UpdateContext updateContext, Actor actor, Door door, byte countdown)
		{
			pendingSpawns.Add(new PendingSpawn
			{
				actor = actor,
				door = door,
				countdown = countdown
			});
		}

		/// <summary>
		/// Note that this needs to account for the possibility of a user switching levels.
		/// </summary>
		public void UpdatePendingSpawns(UpdateContext updateContext)
		{
			// Index-based loop that advances i only when an entry stays. After a removal, whatever
			// now fills slot i is checked next. An open door gets WillUseDoor every tick and then
			// lets the countdown run. An opening door is only told, and the entry waits. A door
			// that can't open, can't be forced and isn't a KrugerOfficeDoor drops the request. Any
			// other closed door is opened and the entry waits. Example: countdown 3 behind an open
			// door spawns on the fourth tick.
			for (var i = 0; i < pendingSpawns.Count;)
			{
				var pendingSpawn = pendingSpawns[i];
				if (pendingSpawn.door != null)
				{
					if (pendingSpawn.door.IsOpen)
					{
						pendingSpawn.door.WillUseDoor(pendingSpawn.countdown);
					}
					else if (pendingSpawn.door.IsOpening)
					{
						pendingSpawn.door.WillUseDoor(pendingSpawn.countdown);
						i++;
						continue;
					}
					else if (!pendingSpawn.door.CanOpen(updateContext)
					         && !pendingSpawn.door.DemandOpen(updateContext)
					         && !(pendingSpawn.door is KrugerOfficeDoor))
					{
						// The door is never going to open, remove the spawn request
						pendingSpawns.RemoveAtUnordered(i);
						continue;
					}
					else
					{
						pendingSpawn.door.Open(updateContext);
						i++;
						continue;
					}
				}

				// Countdown starts only after the door checks above let the entry through, so time
				// spent waiting on a door does not count.
				if (pendingSpawn.countdown > 0)
				{
					pendingSpawn.countdown--;
					pendingSpawns[i] = pendingSpawn; // since we can't edit in place.
					i++;
				}
				else
				{
					// SpawnRecursive is given the stored actor, and the entry is then removed, so
					// each queued actor spawns once.
					updateContext.SpawnRecursive(pendingSpawns[i].actor);
					pendingSpawns.RemoveAtUnordered(i);
				}
			}
		}

		/// <summary>
		/// Called from BeforeUpdate only while no scenario step is active. Gang waves use the turf
		/// or default cooldown. Police waves run only off turf, while something is wanted, and on
		/// levels that don't implement IDontReportCrime. No waves run while the Alex-and-Ryan
		/// tag-along is active or dialogue is still pending.
		/// </summary>
		public virtual void DynamicSpawnTick(UpdateContext updateContext)
		{
			// Check for spawns
			// ...but not if the player has started following someone
			if (updateContext.GameState.storyProgress.tagAlong != TagAlong.AlexAndRyan
				&& updateContext.GameState.dialogue.FinishedAllDialog)
			{
				var opposition = this.isTurf ? TurfWaveCooldown : DefaultWaveCooldown;
				SpawnFactory.SpawnGangsDuringLevel(updateContext,
					SpawnPositionStrategy.PlayerNearestTeleporter,
					opposition,
					null);
				if (!this.isTurf
				    && updateContext.GameState.storyProgress.wantedFor != WantedFor.Nothing
				    && !(this is IDontReportCrime))
					SpawnFactory.SpawnCopsDuringLevel(updateContext, PoliceWaveCooldown);
			}

			// only done once per crime
			if (updateContext.GameState.queuePoliceResponse)
			{
				SpawnFactory.SpawnCopsByWantedLevel(updateContext, WantedLevel.One, true);
				updateContext.GameState.queuePoliceResponse = false;
			}
		}

		/// <summary>
		/// Makes a random number of attempts drawn from Next(3, 6). An attempt that finds no spawn
		/// position adds nothing, so fewer citizens can appear. Nothing spawns in Act 3 until the
		/// game is won.
		/// </summary>
		protected virtual void SpawnCitizens(UpdateContext updateContext)
		{
			var isActChildrenOrWon =
				updateContext.GameState.storyProgress.Act == 3 && !updateContext.GameState.storyProgress.WonTheGame;

			if (isActChildrenOrWon)
			{
				return;
			}

			for (int i = updateContext.random.Next(3, 6), j = 0; j < i; j++)
			{
				Position position;
				if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out position))
				{
					var citizen = Citizen.Create(updateContext, position);
					updateContext.GameState.actors.Add(citizen);
				}
			}
		}

		/// <summary>
		/// Virtual so a level can change how its starting gangs appear. The base spawns evil combat
		/// gangs on spawn regions or walkable ground and keeps out of avoidRegion, which
		/// DoGameplaySpawning builds around the player spawns.
		/// </summary>
		protected virtual void SpawnEnemies(UpdateContext updateContext, string[] gangChoices,
			Rectangle? avoidRegion)
		{
			SpawnFactory.SpawnGangsAtBeginningOfLevel(updateContext, this, gangChoices, ControllerType.Combat,
				Team.Evil, SpawnPositionStrategy.RandomOnSpawnRegionOrWalkable, null, avoidRegion);
		}

		protected virtual void SpawnCops(UpdateContext updateContext)
		{
			SpawnFactory.SpawnCopsAtBeginningOfLevel(updateContext);
		}

		/// <summary>
		/// Lowers the wanted level while every player stays hidden, and updates the dumpster heads.
		/// </summary>
		public void HidingPlacesTick(UpdateContext updateContext)
		{
			// Hiding only lasts while the wanted level is above zero. With no wanted level
			// hidingTicks becomes 0 and every player's hiding is cancelled. Only when all players
			// hide does the counter climb. It starts at 1, so 241 more ticks pass before it
			// exceeds 16 * 15 + 1 = 241, returns to 1 and lowers wanted by one. If only some
			// players hide, it is held at 1, which keeps their hiding without progress.
			var numberHiding = 0;

			foreach (var player in updateContext.players)
			{
				if (player.CurrentState is Character.HidingState)
					numberHiding += 1;
			}

			if (numberHiding == 0)
				hidingTicks = 0;
			else if (updateContext.GameState.storyProgress.wantedLevel > 0)
			{
				if (numberHiding == updateContext.players.Count)
				{
					hidingTicks += 1;
					if (hidingTicks > 16 * 15 + 1)
					{
						hidingTicks = 1;
						updateContext.GameState.storyProgress.wantedLevel--;
					}
				}
				else
					hidingTicks = 1;
			}
			else
				hidingTicks = 0;

			if (numberHiding > 0 && hidingTicks == 0)
			{
				foreach (var player in updateContext.players)
					player.CancelHiding(updateContext);
				// Resetting the count makes the dumpster show no heads on the same tick that
				// hiding is cancelled.
				numberHiding = 0;
			}

			// The dumpster's heads reflect how many players hide, at most two, and change only
			// while it is closed.
			var dumpster = GetActor<Dumpster>(updateContext);
			if (dumpster != null && dumpster.IsClosed)
			{
				if (numberHiding >= 2)
					dumpster.TwoHeads(updateContext);
				else if (numberHiding >= 1)
					dumpster.OneHead(updateContext);
				else
					dumpster.NoHeads(updateContext);
			}
		}

		/// <summary>
		/// Called by PitTick for actors at height 0. Non-ambulators are destroyed. Mortal hosts
		/// that aren't characters respawn, and other ambulators are destroyed. Defeated characters
		/// are left alone, and the rest drop what they carry. Allies, arena fighters and bosses
		/// take pit damage and respawn unless their stamina hits 0. Every other character dies in
		/// the pit at once.
		/// </summary>
		protected void HandleInDeadlyPit(UpdateContext updateContext, Actor actor)
		{
			if (actor is ISurvivePits)
			{
				return;
			}

			// Subclasses can use the virtual hook to return weapons instead of destroying them.
			if (actor is Weapon weapon)
			{
				WeaponDidFallInPit(updateContext, weapon);
			}

			var ambulator = actor as Ambulator;
			if (ambulator == null)
			{
				updateContext.Destroy(actor);
				return;
			}

			var character = ambulator as Character;
			if (character == null)
			{
				if (ambulator is MortalHost mortalZone)
					RespawnMortal(updateContext, mortalZone);
				else
					updateContext.Destroy(ambulator);
				return;
			}

			if (character.IsDefeated)
				return;

			character.DropEverything(updateContext, 1, 1);

			if (character.IsPlayer)
			{
				if (updateContext.achievementTracker != null)
					updateContext.achievementTracker.RegisterPitfall(character.GetPlayerIndex());
			}

			if (character.team == Team.Good || character.team.IsArena() || character.IsBoss)
			{
				TakePitDamage(updateContext, character);

				if (character.stamina == 0)
					CharacterDidDieInPit(updateContext, character);
				else
					RespawnMortal(updateContext, character);
			}
			else
			{
				CharacterDidDieInPit(updateContext, character);
			}
		}

		/// <summary>
		/// Returns true only for players, which tells PitTeleportTick to move everyone to the next
		/// level. Other characters are defeated in the pit, and non-characters are destroyed. Slick
		/// as a boss is destroyed and his next location is set one level back along a fixed chain.
		/// For example, falling on OldSchoolLevelTwo records OldSchoolLevelOne. On levels outside
		/// the chain the recorded location is unchanged.
		/// </summary>
		protected bool HandleInTeleportPit(UpdateContext updateContext, Actor actor)
		{
			if (actor is ISurvivePits)
			{
				return false;
			}

			var character = actor as Character;
			if (character == null)
			{
				updateContext.Destroy(actor);
				return false;
			}

			if (character.IsPlayer)
			{
				return true;
			}

			if (character.IsBoss && character is Slick)
			{
				var thisLevel = updateContext.GameState.currentLevelBehaviour.GetType().Name;
				switch (thisLevel)
				{
					case nameof(OldSchoolRooftop):
						updateContext.GameState.storyProgress.lastSlickLocation = nameof(OldSchoolLevelThree);
						break;
					case nameof(OldSchoolLevelThree):
						updateContext.GameState.storyProgress.lastSlickLocation = nameof(OldSchoolLevelTwo);
						break;
					case nameof(OldSchoolLevelTwo):
						updateContext.GameState.storyProgress.lastSlickLocation = nameof(OldSchoolLevelOne);
						break;
				}
				updateContext.Destroy(character);
			}
			else
			{
				character.SetState<Character.DefeatedInPitState>(updateContext);
			}

			return false;
		}

		/// <summary>
		/// Records where the owner may respawn after a pit fall. It runs only for controllers that
		/// can respawn, only on pit levels, and only on ticks that pass DutyCycle(2) while the
		/// owner is grounded. The spot counts only if ground exists under both edges of the physics
		/// footprint and the highest ground across it equals the owner's height. Standing half over
		/// a pit or beside a step is therefore never recorded.
		/// </summary>
		public void PitRespawnTick(UpdateContext updateContext, Ambulator owner)
		{
			if (!(owner.controller is ICanRespawn))
			{
				return;
			}

			if (!updateContext.GameState.currentLevel.isAPitLevel)
				return;

			if (updateContext.DutyCycle(2) && owner.OnGround)
			{
				var isOk = true;
				if (updateContext.physics.GetGroundHeightAt(
						owner.position.X + owner.animationSet.physicsStartX,
						owner.position.Z, owner.position.Y, owner.position.Y + owner.animationSet.physicsHeight,
						owner)
					== 0)
					isOk = false;
				else if (updateContext.physics.GetGroundHeightAt(
						owner.position.X + owner.animationSet.physicsEndX - 1,
						owner.position.Z, owner.position.Y, owner.position.Y + owner.animationSet.physicsHeight,
						owner)
					== 0)
					isOk = false;

				if (updateContext.physics.GetGroundHeightInXRange(
					owner.position.X + owner.animationSet.physicsStartX,
					owner.position.X + owner.animationSet.physicsEndX,
					owner.position.Z,
					owner.position.Y, owner.position.Y + owner.animationSet.physicsHeight, owner) !=
				    owner.position.Y)
					isOk = false;

				if (isOk)
					((ICanRespawn) owner.controller).LastSafeRespawnPosition = owner.position;
			}
		}

		/// <summary>
		/// Height 0 counts as having fallen into the pit. Called from AfterUpdate on pit levels, so
		/// it acts after the frame's movement.
		/// </summary>
		protected void PitTick(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor.position.Y == 0)
					HandleInDeadlyPit(updateContext, actor);
			}
		}

		protected virtual void WeaponDidFallInPit(UpdateContext updateContext, Weapon weapon)
		{
			updateContext.Destroy(weapon);
		}

		/// <summary>
		/// Scans actors until the first player at height 0. Non-players met before that player go
		/// through HandleInTeleportPit and are removed or defeated. When a player fell, the whole
		/// game moves to the level and spawn named in the NextLevel properties. With
		/// useFallingLocation, that player is then placed under the first ceiling above their head
		/// at the same X and Z, so they drop in from above. The position is set after the level
		/// change so the spawn point doesn't overwrite it.
		/// </summary>
		protected void PitTeleportTick(UpdateContext updateContext, bool useFallingLocation)
		{
			Character firstPlayerThatFell = null;
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor.position.Y == 0 && HandleInTeleportPit(updateContext, actor) && (firstPlayerThatFell = actor.AsPlayer) != null)
					break;
			}

			if (firstPlayerThatFell != null)
			{
				Position? fallingLocation = null;
				if (useFallingLocation)
				{
					var position = firstPlayerThatFell.position;
					var physicsInfo =
						new CharacterPhysicsInfo(firstPlayerThatFell.animationSet, firstPlayerThatFell);
					var y = firstPlayerThatFell.position.Y + physicsInfo.height;
					var bestHeight =
						updateContext.physics.GetCeilingHeightInXRange(
							firstPlayerThatFell.position.X + physicsInfo.startX,
							firstPlayerThatFell.position.X + physicsInfo.endX, firstPlayerThatFell.position.Z, y, 10000,
							firstPlayerThatFell, false
						);
					// 10000 is the search limit passed above; getting it back means no ceiling
					// within range.
					if (bestHeight == 10000)
						// No ceiling found, fall back to a fixed height
						bestHeight = 400;
					fallingLocation = new Position(position.X, bestHeight, position.Z);
				}

				var nextLevel = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties, Symbols.NextLevel);
				var nextSpawn = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties, Symbols.NextLevelSpawn);
				var level = updateContext.Definitions.levels[nextLevel];
				updateContext.GameState.SetAsCurrentLevel(level, nextSpawn, updateContext);
				if (fallingLocation.HasValue)
					firstPlayerThatFell.position = fallingLocation.Value;
			}
		}

		/// <summary>
		/// Starts from the last safe spot that PitRespawnTick recorded. If the level has PitRespawn
		/// markers, the result is the marker that Position.Closer reports as nearest to that spot,
		/// with distance carrying the best result so far. With no markers, the safe spot itself is
		/// used.
		/// </summary>
		protected static Position GetRespawnPosition(UpdateContext updateContext, MortalHost mortal)
		{
			var respawnPosition = ((ICanRespawn) mortal.controller).LastSafeRespawnPosition;
			if (updateContext.GameState.currentLevel.positions.TryGetValue(Symbols.PitRespawn, out var positions)
				&& positions.Count > 0)
			{
				Position goal = respawnPosition;
				var distance = Int32.MaxValue;
				foreach (var p in positions)
				{
					if (Position.Closer(ref goal, ref p.position, ref distance))
						respawnPosition = p.position;
				}
			}

			return respawnPosition;
		}

		/// <summary>
		/// Damage is half the current stamina, at least 15. For example, stamina 40 takes 20, and
		/// stamina 20 takes 15. A player who survives is knocked face down and the coach logic
		/// runs. Every player also gets a willpower check, even one left with no health.
		/// </summary>
		public void TakePitDamage(UpdateContext updateContext, Character character)
		{
			character.TakeDamage(updateContext, (short) Math.Max(15, character.stamina / 2), null, true);
			if (character.IsPlayer)
			{
				if (!character.HasNoHealth)
				{
					character.SetState<Character.FaceDownState>(updateContext);
					updateContext.GameState.CoachTick(updateContext);
				}

				var playerController = (PlayerController) character.controller;
				playerController.WillpowerCheck(updateContext, character);
			}
		}

		/// <summary>
		/// Bosses are never left in the pit. They are moved to a respawn point and put into the
		/// defeated state there. Other characters enter DefeatedInPitState where they fell.
		/// </summary>
		protected virtual void CharacterDidDieInPit(UpdateContext updateContext, Character character)
		{
			if (character.IsBoss)
			{
				character.position = GetRespawnPosition(updateContext, character);
				character.PositionWasSetExternally(updateContext, true);
				character.SetState<Character.FaceUpState>(updateContext);
				character.SetState<Character.DefeatedState>(updateContext);
			}
			else
				character.SetState<Character.DefeatedInPitState>(updateContext);
		}

		public virtual void RespawnMortal(UpdateContext updateContext, MortalHost mortal)
		{
			mortal.SetState<Ambulator.IdleState>(updateContext);
			DoRespawn(updateContext, mortal, GetRespawnPosition(updateContext, mortal));
		}

		/// <summary>
		/// Sets idle before moving so the move happens from a neutral state.
		/// PositionWasSetExternally tells the actor about the teleport, and brief invincibility
		/// follows.
		/// </summary>
		protected static void DoRespawn(UpdateContext updateContext, MortalHost mortal, Position respawnPosition)
		{
			mortal.SetState<Ambulator.IdleState>(updateContext);
			mortal.position = respawnPosition;
			mortal.PositionWasSetExternally(updateContext, true);
			mortal.BecomeInvincibleAfterRespawn(updateContext, true);
		}

		/// <summary>
		/// Latches all input off, so buttons held when the pop-up opens don't act on it. Shows the
		/// menu to one player and pauses dialogue until PopUpTick sees the pop-up dismissed.
		/// </summary>
		public void PopUp(UpdateContext updateContext, int playerIndex, string tutorialSymbol, string titleSymbol = null)
		{
			updateContext.GameState.SetInputLatchOff(updateContext, uint.MaxValue);

			popupMenu = new DrawableGameMenu
			{
				host = new PopUpMenu(tutorialSymbol, titleSymbol)
			};
			popupMenu.Show(playerIndex);

			updateContext.GameState.dialogPause = true;
		}

		/// <summary>
		/// Drives the pop-up's input and animation. Once it is idle with item 0 selected, it starts
		/// hiding and dialogue resumes. popupMenu stays set until PopUpControllerTick sees the hide
		/// finish, so tutorial steps keep waiting until then.
		/// </summary>
		public void PopUpTick(UpdateContext updateContext)
		{
			if (popupMenu != null)
			{
				popupMenu.HandleInput(updateContext, updateContext.Definitions, updateContext, updateContext);
				popupMenu.Update(updateContext, updateContext.Definitions);
			}

			if (!exitingPopUp && popupMenu != null
			                  && !popupMenu.IsTransitioning
			                  && popupMenu.selectedItemIndex == 0)
			{
				// Exit the pop up menu.
				popupMenu.Hide();
				exitingPopUp = true;
				updateContext.GameState.dialogPause = false;
			}
		}

		/// <summary>
		/// A true result means the pop-up holds this actor's input this tick, and the actor gets no
		/// input. Non-players are frozen while a pop-up exists. The first player to tick after the
		/// hide transition ends clears the pop-up and gets control back. Until then, every player,
		/// including the one it belongs to, is frozen by the later checks.
		/// </summary>
		public bool PopUpControllerTick(UpdateContext updateContext, Ambulator owner, InputState lastInputState,
			out InputState nextInputState)
		{
			if (popupMenu != null)
			{
				if (!owner.IsPlayer)
				{
					nextInputState = InputState.None;
					return true;
				}

				if (exitingPopUp && !popupMenu.IsTransitioning)
				{
					popupMenu = null;
					exitingPopUp = false;
					nextInputState = InputState.None;
					return false;
				}

				if (updateContext.GetPlayerByIndex(popupMenu.playerIndex) != owner)
				{
					nextInputState = InputState.None;
					return true;
				}

				if (popupMenu != null)
				{
					nextInputState = InputState.None;
					return true;
				}
			}

			nextInputState = InputState.None;
			return false;
		}

		/// <summary>
		/// Sets or progresses the level's story scenario.
		/// </summary>
		private void StoryOrPopUpTick(UpdateContext updateContext)
		{
			// Each tutorial's step range goes to its handler, and the return value becomes the
			// next step. Agents and Clones cover 70–79 and 80–89. The others cover two values each
			// up to 127. Everything else goes to ScenarioTick, including Done, arena steps and the
			// unclaimed 96–99.
			if (currentScenarioStep >= 70 && currentScenarioStep < 80)
			{
				currentScenarioStep = AgentTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 80 && currentScenarioStep < 90)
			{
				currentScenarioStep = CloneTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 90 && currentScenarioStep < 92)
			{
				currentScenarioStep = NightTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 92 && currentScenarioStep < 94)
			{
				currentScenarioStep = SpecialTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 94 && currentScenarioStep < 96)
			{
				currentScenarioStep = RunningTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 100 && currentScenarioStep < 102)
			{
				currentScenarioStep = LevelUpTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 102 && currentScenarioStep < 104)
			{
				currentScenarioStep = KarmaJoltTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 104 && currentScenarioStep < 106)
			{
				currentScenarioStep = InventoryTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 106 && currentScenarioStep < 108)
			{
				currentScenarioStep = XpTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 108 && currentScenarioStep < 110)
			{
				currentScenarioStep = BlockPushTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 110 && currentScenarioStep < 112)
			{
				currentScenarioStep = HideoutTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 112 && currentScenarioStep < 114)
			{
				currentScenarioStep = BossTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 114 && currentScenarioStep < 116)
			{
				currentScenarioStep = FizzyFuzzTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 116 && currentScenarioStep < 118)
			{
				currentScenarioStep = PorkPopTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 118 && currentScenarioStep < 120)
			{
				currentScenarioStep = JoySauceTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 120 && currentScenarioStep < 122)
			{
				currentScenarioStep = DeathTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 122 && currentScenarioStep < 124)
			{
				currentScenarioStep = StaminaTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 124 && currentScenarioStep < 126)
			{
				currentScenarioStep = WillpowerTutorial(updateContext);
				return;
			}

			if (currentScenarioStep >= 126 && currentScenarioStep < 128)
			{
				currentScenarioStep = EnergyTutorial(updateContext);
				return;
			}

			currentScenarioStep = ScenarioTick(updateContext);
		}

		/// <summary>
		/// Records which player the pop-up belongs to even on an arena level, where no tutorial
		/// starts. The request goes to the current level's behaviour. If a scenario is already
		/// running it is dropped, not queued.
		/// </summary>
		public void StaminaPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Stamina);
		}

		public void SpecialPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Special);
		}

		public void InventoryPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Inventory);
		}

		public void XpPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Xp);
		}

		public void BlockPushPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.BlockPush);
		}

		public void WillpowerPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Willpower);
		}

		public void EnergyPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Energy);
		}

		public void LevelUpPopUp(UpdateContext updateContext, byte playerInFocus)
		{
			popUpPlayerIndex = playerInFocus;
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.LevelUp);
		}

		/// <summary>
		/// Unlike the pop-up methods that take a player index, this one doesn't set
		/// popUpPlayerIndex. The tutorials use the first player either way.
		/// </summary>
		public void FizzyFuzzPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.FizzyFuzz);
		}

		public void PorkPopPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.PorkPop);
		}

		public void JoySaucePopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.JoySauce);
		}

		public void KarmaJoltPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.KarmaJolt);
		}

		public void HideoutPopup(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Hideout);
		}

		public void BossPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Boss);
		}

		public void DeathPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Death);
		}

		public void AgentPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Agents);
		}

		public void ClonePopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Clones);
		}

		public void NightPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Night);
		}

		public void RunningPopUp(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.IsArena)
				return;
			updateContext.GameState.currentLevelBehaviour.SetScenarioIfNotStarted(updateContext,
				(sbyte) UniversalScenarios.Running);
		}

		/// <summary>
		/// Every tutorial handler works the same way. No players means Done. The base step opens
		/// the pop-up for the first player and moves to base + 1. That step repeats until popupMenu
		/// is cleared, then marks the story flag and returns Done. This handler doesn't read
		/// firstTimeLevelUp before showing, so each trigger shows it again.
		/// </summary>
		public sbyte LevelUpTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.LevelUp:
					playerController = (PlayerController) firstPlayer.controller;
					PopUp(updateContext, playerController.playerIndex, Symbols.LevelUpTutorial);
					return (sbyte) UniversalScenarios.LevelUp + 1;
				case (sbyte) UniversalScenarios.LevelUp + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.LevelUp + 1;
					updateContext.GameState.storyProgress.firstTimeLevelUp = true;
					return Done;
				default:
					return Done;
			}
		}

		/// <summary>
		/// Skips straight to Done when firstTimeInventoryItem is already set, so the pop-up appears
		/// once per save.
		/// </summary>
		public sbyte InventoryTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Inventory:
					if (!updateContext.GameState.storyProgress.firstTimeInventoryItem)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.InventoryTutorial);
						return (sbyte) UniversalScenarios.Inventory + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Inventory + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Inventory + 1;
					updateContext.GameState.storyProgress.firstTimeInventoryItem = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte XpTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Xp:
					if (!updateContext.GameState.storyProgress.firstTimeXp)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.XpTutorial);
						return (sbyte) UniversalScenarios.Xp + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Xp + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Xp + 1;
					updateContext.GameState.storyProgress.firstTimeXp = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte BlockPushTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.BlockPush:
					if (!updateContext.GameState.storyProgress.firstTimeBlockPush)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.BlockPushTutorial);
						return (sbyte) UniversalScenarios.BlockPush + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.BlockPush + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.BlockPush + 1;
					updateContext.GameState.storyProgress.firstTimeBlockPush = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte HideoutTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Hideout:
					if (!updateContext.GameState.storyProgress.firstTimeHideout)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.HideoutTutorial,
							Symbols.HideoutTutorialTitle);
						return (sbyte) UniversalScenarios.Hideout + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Hideout + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Hideout + 1;
					updateContext.GameState.storyProgress.firstTimeHideout = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte BossTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Boss:
					if (!updateContext.GameState.storyProgress.firstTimeBoss)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.BossTutorial);
						return (sbyte) UniversalScenarios.Boss + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Boss + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Boss + 1;
					updateContext.GameState.storyProgress.firstTimeBoss = true;
					return Done;
				default:
					return Done;
			}
		}

		/// <summary>
		/// The KarmaJolt, FizzyFuzz, PorkPop and JoySauce tutorials all check and set
		/// firstTimeSoda, so after any one of them is seen, none of the others shows.
		/// </summary>
		public sbyte KarmaJoltTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.KarmaJolt:
					if (!updateContext.GameState.storyProgress.firstTimeSoda)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.KarmaJoltTutorial);
						return (sbyte) UniversalScenarios.KarmaJolt + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.KarmaJolt + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.KarmaJolt + 1;
					updateContext.GameState.storyProgress.firstTimeSoda = true;
					return Done;
				default:
					return Done;
			}
		}
		public sbyte FizzyFuzzTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.FizzyFuzz:
					if (!updateContext.GameState.storyProgress.firstTimeSoda)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.FizzyFuzzTutorial);
						return (sbyte) UniversalScenarios.FizzyFuzz + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.FizzyFuzz + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.FizzyFuzz + 1;
					updateContext.GameState.storyProgress.firstTimeSoda = true;
					return Done;
				default:
					return Done;
			}
		}
		public sbyte PorkPopTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.PorkPop:
					if (!updateContext.GameState.storyProgress.firstTimeSoda)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.PorkPopTutorial);
						return (sbyte) UniversalScenarios.PorkPop + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.PorkPop + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.PorkPop + 1;
					updateContext.GameState.storyProgress.firstTimeSoda = true;
					return Done;
				default:
					return Done;
			}
		}
		public sbyte JoySauceTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.JoySauce:
					if (!updateContext.GameState.storyProgress.firstTimeSoda)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.JoySauceTutorial);
						return (sbyte) UniversalScenarios.JoySauce + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.JoySauce + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.JoySauce + 1;
					updateContext.GameState.storyProgress.firstTimeSoda = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte DeathTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Death:
					if (!updateContext.GameState.storyProgress.firstTimeDeath)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.DeathTutorial);
						return (sbyte) UniversalScenarios.Death + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Death + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Death + 1;
					updateContext.GameState.storyProgress.firstTimeDeath = true;
					return Done;
				default:
					return Done;
			}
		}

		/// <summary>
		/// Shows whenever triggered, because this handler doesn't read firstTimeStamina and only
		/// sets it after closing.
		/// </summary>
		public sbyte StaminaTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Stamina:
					playerController = (PlayerController) firstPlayer.controller;
					PopUp(updateContext, playerController.playerIndex, Symbols.StaminaTutorial);
					return (sbyte) UniversalScenarios.Stamina + 1;
				case (sbyte) UniversalScenarios.Stamina + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Stamina + 1;
					updateContext.GameState.storyProgress.firstTimeStamina = true;
					return Done;
				default:
					return Done;
			}
		}

		/// <summary>
		/// Shows whenever triggered, because this handler doesn't read firstTimeWillpower and only
		/// sets it after closing.
		/// </summary>
		public sbyte WillpowerTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Willpower:
					playerController = (PlayerController) firstPlayer.controller;
					PopUp(updateContext, playerController.playerIndex, Symbols.WillpowerTutorial);
					return (sbyte) UniversalScenarios.Willpower + 1;
				case (sbyte) UniversalScenarios.Willpower + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Willpower + 1;
					updateContext.GameState.storyProgress.firstTimeWillpower = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte EnergyTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Energy:
					if (!updateContext.GameState.storyProgress.firstTimeEnergy)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.EnergyTutorial);
						return (sbyte) UniversalScenarios.Energy + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Energy + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Energy + 1;
					updateContext.GameState.storyProgress.firstTimeEnergy = true;
					return Done;
				default:
					return Done;
			}
		}

		/// <summary>
		/// Also points the camera at the first Agent among the actors while the pop-up is open.
		/// Both the waiting step and any unexpected step fall out of the switch to the end. The
		/// camera is released and firstTimeAgents is set there, so the flag can be set without the
		/// pop-up ever showing.
		/// </summary>
		public sbyte AgentTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Agents:
					if (!updateContext.GameState.storyProgress.firstTimeAgents)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.AgentsTutorial,
							Symbols.AgentsTutorialTitle);
						foreach (var actor in updateContext.GameState.actors)
						{
							if (actor is Agent)
							{
								cameraTarget = actor;
								break;
							}
						}

						return (sbyte) UniversalScenarios.Agents + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Agents + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Agents + 1;
					break;
			}

			cameraTarget = null;
			updateContext.GameState.storyProgress.firstTimeAgents = true;
			return Done;
		}

		/// <summary>
		/// Same as the agent tutorial, but the camera targets the first cloned actor. Any step
		/// other than the base falls through to clearing the camera and setting firstTimeClones.
		/// </summary>
		public sbyte CloneTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Clones:
					if (!updateContext.GameState.storyProgress.firstTimeClones)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.ClonesTutorial,
							Symbols.ClonesTutorialTitle);
						foreach (var actor in updateContext.GameState.actors)
						{
							if (actor is ICanBeCloned clone && clone.IsClone)
							{
								cameraTarget = actor;
								break;
							}
						}

						return (sbyte) UniversalScenarios.Clones + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Clones + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Clones + 1;
					break;
			}

			cameraTarget = null;
			updateContext.GameState.storyProgress.firstTimeClones = true;
			return Done;
		}

		/// <summary>
		/// Shown only on outdoor levels. Indoors the step ends at once and leaves firstTimeNight
		/// unset, so the tutorial can still appear on a later outdoor level.
		/// </summary>
		public sbyte NightTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Night:
					if (IsOutdoors && !updateContext.GameState.storyProgress.firstTimeNight)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.NightTutorial,
							Symbols.NightTutorialTitle);
						return (sbyte) UniversalScenarios.Night + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Night + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Night + 1;
					updateContext.GameState.storyProgress.firstTimeNight = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte SpecialTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Special:
					if (!updateContext.GameState.storyProgress.firstTimeSpecial)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.SpecialTutorial);
						return (sbyte) UniversalScenarios.Special + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Special + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Special + 1;
					updateContext.GameState.storyProgress.firstTimeSpecial = true;
					return Done;
				default:
					return Done;
			}
		}

		public sbyte RunningTutorial(UpdateContext updateContext)
		{
			PlayerController playerController;
			var firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return Done;

			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.Running:
					if (!updateContext.GameState.storyProgress.firstTimeRunning)
					{
						playerController = (PlayerController) firstPlayer.controller;
						PopUp(updateContext, playerController.playerIndex, Symbols.RunningTutorial);
						return (sbyte) UniversalScenarios.Running + 1;
					}

					return Done;
				case (sbyte) UniversalScenarios.Running + 1:
					if (popupMenu != null) return (sbyte) UniversalScenarios.Running + 1;
					updateContext.GameState.storyProgress.firstTimeRunning = true;
					return Done;
				default:
					return Done;
			}
		}

		public bool IsArena => arenaState != null;

		/// <summary>
		/// The three kinds are told apart by behaviour type. An arena with a CutsceneBehaviour or
		/// MenuLevel subclass would be none of them as a story level.
		/// </summary>
		public bool IsCutscene => this is CutsceneBehaviour;

		public bool IsMenuLevel => this is MenuLevel;

		public bool IsStoryLevel
		{
			get { return !IsArena && !IsCutscene && !IsMenuLevel; }
		}

		/// <summary>
		/// Solo arena play, with one fighter counting humans and CPUs, has no timer, sudden death
		/// or winner.
		/// </summary>
		private void ArenaTick(UpdateContext updateContext)
		{
			var playerCount = updateContext.GameState.GetAllPlayers(true).Count;
			var cpuCount = arenaState.GetCpuPlayersCount();
			if (playerCount + cpuCount == 1)
				return;

			CheckIfMatchIsOver(updateContext);
		}

		/// <summary>
		/// Runs each fighting tick. The timer drops by one per tick, and the warning loop plays
		/// while 1–600 ticks remain. Sudden death starts only on the tick the timer goes from 1 to
		/// 0 and sets every fighter's stamina to 1. A winner is then looked for by last team
		/// standing or, at time-out, by highest total stamina. A winner gets a point, the info is
		/// snapshotted, living losers are stunned and MatchOver starts.
		/// </summary>
		private void CheckIfMatchIsOver(UpdateContext updateContext)
		{
			if (arenaState.timeLimit.HasValue)
			{
				// Value before this tick's decrement. Comparing it with 1 makes sudden death fire
				// on one tick only.
				var seconds = arenaState.timeRemaining;
				if (arenaState.timeRemaining.HasValue && arenaState.timeRemaining.Value > 0)
				{
					arenaState.timeRemaining = arenaState.timeRemaining.Value - 1;
				}

				if (0 < arenaState.timeRemaining.GetValueOrDefault() && arenaState.timeRemaining.GetValueOrDefault() <= 600)
				{
					if (countdownAmbientSound == null)
					{
						var cue = updateContext.Definitions.GetCue(CueName.ArenaTimeoutWarningSound, this);
						var sound = updateContext.Definitions.GetSound(cue);
						countdownAmbientSound = new AmbientSound(sound, -1, cue.volume, cue.pitch, cue.pan);
					}
				}
				else
				{
					countdownAmbientSound = null;
				}

				// If another scenario is running, the SuddenDeath step is not started, but stamina
				// still drops to 1 for every fighter of the round, human or CPU.
				if (arenaState.timeRemaining == 0 && seconds == 1)
				{
					// SUDDEN DEATH
					SetScenarioIfNotStarted(updateContext, (sbyte) UniversalScenarios.SuddenDeath);
					foreach (var actor in updateContext.GameState.actors)
					{
						var character = actor as Character;
						if (character != null && (character.IsPlayer || character.cpuPlayerIndex > -1))
							character.stamina = 1;
					}
				}
			}

			// Counts characters still among the actors on each team, using the CPU index or the
			// player index to look up the team. A team wins only when it is the only one with
			// anyone left. If no team has anyone, the result is -1 and the round goes on.
			if (arenaState.winningTeamIndex == -1)
			{
				// TEAM DEATHMATCH; last team standing gets the point
				int alive0 = 0, alive1 = 0, alive2 = 0, alive3 = 0;
				for (var i = 0; i < updateContext.GameState.actors.Count; i++)
				{
					var character = updateContext.GameState.actors[i] as Character;
					if (character != null)
					{
						var playerController = character.controller as PlayerController;
						var playerId = playerController == null ? character.cpuPlayerIndex : (sbyte) playerController.playerIndex;
						if (playerId != -1)
						{
							switch (arenaState.teamIndices[playerId])
							{
								case 0:
									alive0++;
									break;
								case 1:
									alive1++;
									break;
								case 2:
									alive2++;
									break;
								case 3:
									alive3++;
									break;
							}
						}
					}
				}

				sbyte winningTeam = -1;
				if (alive0 > 0 && alive1 == 0 && alive2 == 0 && alive3 == 0)
					winningTeam = 0;
				else if (alive1 > 0 && alive0 == 0 && alive2 == 0 && alive3 == 0)
					winningTeam = 1;
				else if (alive2 > 0 && alive0 == 0 && alive1 == 0 && alive3 == 0)
					winningTeam = 2;
				else if (alive3 > 0 && alive0 == 0 && alive1 == 0 && alive2 == 0)
					winningTeam = 3;
				arenaState.winningTeamIndex = winningTeam;
				if (arenaState.winningTeamIndex > -1)
				{
					SetScenario(updateContext, (sbyte) UniversalScenarios.MatchOver);
				}
			}

			// At time-out the team with strictly the highest stamina total wins, and any tie
			// leaves -1. Sudden death has just set every fighter's stamina to 1, so the sums
			// become head counts. Two fighters beat one, while one against one ties and the round
			// continues in sudden death until a hit breaks the tie.
			if (arenaState.winningTeamIndex == -1 && (arenaState.timeRemaining.HasValue && arenaState.timeRemaining.Value == 0))
			{
				// TEAM DEATHMATCH by stamina
				int lifeness0 = 0, lifeness1 = 0, lifeness2 = 0, lifeness3 = 0;
				for (var i = 0; i < updateContext.GameState.actors.Count; i++)
				{
					var character = updateContext.GameState.actors[i] as Character;
					if (character != null)
					{
						var playerController = character.controller as PlayerController;
						var playerId = playerController == null ? character.cpuPlayerIndex : (sbyte) playerController.playerIndex;
						if (playerId != -1)
						{
							switch (arenaState.teamIndices[playerId])
							{
								case 0:
									lifeness0 += character.stamina;
									break;
								case 1:
									lifeness1 += character.stamina;
									break;
								case 2:
									lifeness2 += character.stamina;
									break;
								case 3:
									lifeness3 += character.stamina;
									break;
							}
						}
					}
				}

				sbyte winningTeam;
				if (lifeness0 > lifeness1 && lifeness0 > lifeness2 && lifeness0 > lifeness3)
					winningTeam = 0;
				else if (lifeness1 > lifeness0 && lifeness1 > lifeness2 && lifeness1 > lifeness3)
					winningTeam = 1;
				else if (lifeness2 > lifeness0 && lifeness2 > lifeness1 && lifeness2 > lifeness3)
					winningTeam = 2;
				else if (lifeness3 > lifeness0 && lifeness3 > lifeness1 && lifeness3 > lifeness2)
					winningTeam = 3;
				else
					winningTeam = -1;

				arenaState.winningTeamIndex = winningTeam;
				if (arenaState.winningTeamIndex > -1)
				{
					SetScenario(updateContext, (sbyte) UniversalScenarios.MatchOver);
				}
			}
			// SetScenario(MatchOver) makes NotFighting true, so BeforeUpdate stops calling
			// ArenaTick and the point is added only once.
			if (arenaState.winningTeamIndex > -1)
			{
				arenaState.teamWins[arenaState.winningTeamIndex]++;
				UpdateArenaPlayerInfo(updateContext);

				foreach (var player in updateContext.players)
				{
					if (!player.HasNoHealth)
					{
						var controller = (PlayerController) player.controller;
						var teamIndex = arenaState.teamIndices[controller.playerIndex];
						if (teamIndex != arenaState.winningTeamIndex)
						{
							player.SetState<Character.StunnedState>(updateContext);
						}
					}
				}
			}
		}

		/// <summary>
		/// Snapshot for DrawPlayerNames between fights. Each of the four slots takes the human in
		/// that slot, or else the CPU for it. GetAllPlayers(true) is indexed 0–3 here with null for
		/// empty slots. The name is the gamer name if there is one, else the character name. Height
		/// is the current animation's bounds truncated to a byte.
		/// </summary>
		private void UpdateArenaPlayerInfo(UpdateContext updateContext)
		{
			arenaState.arenaPlayers[0].playerName = null;
			arenaState.arenaPlayers[1].playerName = null;
			arenaState.arenaPlayers[2].playerName = null;
			arenaState.arenaPlayers[3].playerName = null;

			var allPlayers = updateContext.GameState.GetAllPlayers(true);
			for (int i = 0; i < 4; i++)
			{
				var player = allPlayers[i];
				if (player == null)
				{
					player = arenaState.GetCpuPlayer(updateContext.GameState, i);
				}

				if (player != null)
				{
					arenaState.arenaPlayers[i].isAlive = !player.HasNoHealth;
					arenaState.arenaPlayers[i].position = player.position;
					arenaState.arenaPlayers[i].height =
						(byte) player.currentAnimation.animation.cachedBounds.Height;
					arenaState.arenaPlayers[i].playerName =
						(updateContext.GameState.gamerNames[i]) ?? player.Name;
				}
			}
		}

		/// <summary>
		/// StartArena takes three steps of 60 ticks each, so fighting begins 180 ticks after the
		/// level starts. MatchOver waits 240 ticks and then leaves for the next fight or the
		/// summary. SuddenDeath shows for 240 ticks while fighting goes on, since NotFighting
		/// treats it as fighting.
		/// </summary>
		private sbyte ArenaScenario(UpdateContext updateContext)
		{
			switch (currentScenarioStep)
			{
				case (sbyte) UniversalScenarios.StartArena:
					if (WaitFor(60))
						return (sbyte) UniversalScenarios.StartArena + 1;
					return (sbyte) UniversalScenarios.StartArena;
				case (sbyte) UniversalScenarios.StartArena + 1:
					if (WaitFor(60))
						return (sbyte) UniversalScenarios.StartArena + 2;
					return (sbyte) UniversalScenarios.StartArena + 1;
				case (sbyte) UniversalScenarios.StartArena + 2:
					if (WaitFor(60))
						return Done;
					return (sbyte) UniversalScenarios.StartArena + 2;
				case (sbyte) UniversalScenarios.MatchOver:
					if (WaitFor(240))
					{
						GoToNextArenaFightOrMatchSummary(updateContext);
						return Done;
					}

					return (sbyte) UniversalScenarios.MatchOver;
				case (sbyte) UniversalScenarios.SuddenDeath:
					if (WaitFor(240))
						return Done;
					return (sbyte) UniversalScenarios.SuddenDeath;
				default:
					return Done;
			}
		}

		/// <summary>
		/// Dismisses every pause modal and unpauses each player before the level change so nothing
		/// paused carries into the summary. The cast expects the match-summary level's behaviour to
		/// be a MatchSummaryLevel.
		/// </summary>
		public void AbandonMatch(UpdateContext updateContext, int playerIndex)
		{
			var gameState = updateContext.GameState;
			foreach (var pauseMenu in updateContext.GameState.pauseMenus)
			{
				pauseMenu.SetModalDismissed();
			}

			foreach (var player in updateContext.players)
			{
				if (player.controller != null)
				{
					var controller = (PlayerController) player.controller;
					gameState.UnpausePlayer(updateContext, controller.playerIndex);
				}
			}

			var level = updateContext.Definitions.levels["uilevels\\match-summary"];
			gameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);

			var matchSummary = (MatchSummaryLevel) gameState.currentLevelBehaviour;
			matchSummary.SetArenaState(updateContext, updateContext, arenaState);
		}

		/// <summary>
		/// The level is saved before any change so Manual mode can pass the arena just fought to
		/// the select screen. Between fights, dialogue is cleared, players idle and all meters
		/// refill. Then the mode picks the next level: the same arena, the next in rotation, a
		/// random one, or the arena-select screen. The new behaviour receives the same arenaState,
		/// so team wins and settings carry over.
		/// </summary>
		private void GoToNextArenaFightOrMatchSummary(UpdateContext updateContext)
		{
			var currentLevel = updateContext.GameState.currentLevel;
			if (arenaState.ShouldTransitionToMatchSummary)
			{
				var level =
					updateContext.Definitions.levels["uilevels\\match-summary"];
				updateContext.GameState.SetAsCurrentLevel(level, Symbols.DefaultSpawn, updateContext);
				var matchSummary = (MatchSummaryLevel) updateContext.GameState.currentLevelBehaviour;
				matchSummary.SetArenaState(updateContext, updateContext, arenaState);
			}
			else
			{
				arenaState.ResetForNextFight();
				updateContext.GameState.dialogue.Clear();
				foreach (var player in updateContext.players)
				{
					// Return each player to idle
					player.SetState<Ambulator.IdleState>(updateContext);
				}

				var allPlayers = updateContext.GameState.GetAllPlayers(true);
				foreach (var player in allPlayers)
				{
					RefillArenaMeters(player);
				}

				switch (arenaState.mode)
				{
					case ArenaMode.Marathon:
						var nextLevel = updateContext.GameState.currentLevel;
						updateContext.GameState.SetAsCurrentLevel(nextLevel, Symbols.DefaultSpawn,
							updateContext);
						updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
						break;
					case ArenaMode.RoundRobin:
						nextLevel = ArenaState.NextArena(updateContext);
						updateContext.GameState.SetAsCurrentLevel(nextLevel, Symbols.DefaultSpawn,
							updateContext);
						updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
						break;
					case ArenaMode.Random:
						var index = updateContext.random.Next(updateContext.Definitions.levelsList.Count);
						nextLevel = ArenaState.NextArena(updateContext, index);
						updateContext.GameState.SetAsCurrentLevel(nextLevel, Symbols.DefaultSpawn,
							updateContext);
						updateContext.GameState.currentLevelBehaviour.arenaState = arenaState;
						break;
					case ArenaMode.Manual:
						nextLevel =
							updateContext.Definitions.levels["uilevels\\arena-select"];
						updateContext.GameState.SetAsCurrentLevel(nextLevel, Symbols.DefaultSpawn,
							updateContext);
						var arenaSelect =
							(ArenaSelectLevel) updateContext.GameState.currentLevelBehaviour;
						arenaSelect.SetArenaState(updateContext, updateContext.Definitions, updateContext,
							arenaState, currentLevel, true);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Centres each living fighter's name on their position by subtracting half its measured
		/// width. The name sits 15 units above the top of their snapshotted height.
		/// </summary>
		private void DrawPlayerNames(CustomDrawContext drawContext)
		{
			foreach (var playerInfo in arenaState.arenaPlayers)
			{
				if (playerInfo.playerName == null || !playerInfo.isAlive)
					continue;
				var position = playerInfo.position;
				position.X -= (int) (drawContext.defaultFont.MeasureString(playerInfo.playerName).X / 2);
				position.Y += playerInfo.height + 15;
				drawContext.DrawString(drawContext.defaultFont, playerInfo.playerName, position.ToDisplay,
					NESColors.Jasmine);
			}
		}

		/// <summary>
		/// The police alarm takes precedence over the arena countdown, and the sound source is
		/// placed at world origin.
		/// </summary>
		AmbientSound IAmbientSoundSource.AmbientSound => policeAmbientSound ?? countdownAmbientSound;

		Position IAmbientSoundSource.Position => Position.Zero;

		bool IAmbientSoundSource.FacingLeft => false;

		AnimationSet IAmbientSoundSource.AnimationSet => null;

		public void PoliceHaveArrived()
		{
			policeAmbientSound = null;
		}

		/// <summary>
		/// Creates the loop only once, so repeated warnings don't restart it. Above wanted level
		/// One the blare loop plays, otherwise the siren. PoliceHaveArrived clears it.
		/// </summary>
		public void WarnThatPoliceAreComing(UpdateContext updateContext)
		{
			if (policeAmbientSound == null)
			{
				var sound = updateContext.GameState.storyProgress.wantedLevel > WantedLevel.One
					? CueName.BlareLoopSound
					: CueName.SirenLoopSound;
				var cue = updateContext.Definitions.GetCue(sound, this);
				var safeSoundEffect = updateContext.Definitions.GetSound(cue);
				policeAmbientSound =
					new AmbientSound(safeSoundEffect, 1000, cue.volume, cue.pitch,
						cue.pan);
			}
		}

		/// <summary>
		/// Picks a random unlocked CPU.
		/// </summary>
		public static Character PickRandomUnlockedCpuPlayer(byte slot, IReadOnlyContext context,
			XorShift random, Language language, out CharacterType characterType,
			out AnimationSet animationSet)
		{
			// When nothing is unlocked for anyone, a fixed built-in mask is used so a CPU can
			// still be picked. The character type is drawn from the set bits, and the skin index
			// comes from an unchecked random number.
			ulong unlocks = context.GameState.GetUnlockedForAnyoneBits();
			if (unlocks == 0)
			{
				unlocks = 63613344199737071ul;
			}

			characterType = UnlockCollection.MaskGetRandom(random, unlocks);
			animationSet = context.Definitions.GetAnimationSet(characterType,
				new UnsanitizedSkinIndex(random.Next()));
			return PickUnlockedCpuPlayer(context, animationSet, language);
		}

		/// <summary>
		/// Builds the character from the animation set, names it with the localised CPU string, and
		/// gives it a PendingCombatController.
		/// </summary>
		public static Character PickUnlockedCpuPlayer(IReadOnlyContext context, AnimationSet animationSet,
			Language language)
		{
			var character = CreateCharacterCache.CreateCharacter(animationSet);
			character.Name = context.Definitions.GetSingleString(Symbols.Cpu, language);
			character.controller = new PendingCombatController();
			return character;
		}

		#region Story integration

		protected virtual void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
		}

		/// <summary>
		/// Overriden in some child levels.
		/// </summary>
		public virtual bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// Any active step, tutorials included, counts as story mode in the base class.
			return currentScenarioStep != Done;
		}

		public bool IsInPopUp()
		{
			return popupMenu != null;
		}

		/// <summary>
		/// Only called while story mode is active. In an arena every actor is frozen, except that
		/// during MatchOver the winning team's players get their own input back. Elsewhere an actor
		/// with a registered story controller gets that controller's input, found by reference and
		/// one entry at a time. Any other actor gets a false result.
		/// </summary>
		public virtual bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner,
			InputState lastInputState, out InputState nextInputState)
		{
			if (IsArena)
			{
				if (currentScenarioStep == (sbyte) UniversalScenarios.MatchOver)
				{
					if (owner is Character character && character.IsPlayer)
					{
						var playerController = (PlayerController) character.controller;
						if (arenaState.winningTeamIndex > -1
						    && arenaState.teamIndices[playerController.playerIndex] ==
						    arenaState.winningTeamIndex)
						{
							nextInputState = InputState.None;
							return false;
						}
					}
				}

				nextInputState = InputState.None;
				return true;
			}
			
			foreach (var sc in storyControllers)
			{
				if (object.ReferenceEquals(sc.Key, owner))
				{
					nextInputState = sc.Value.Update(updateContext, sc.Key, lastInputState);
					return true;
				}
			}

			nextInputState = InputState.None;
			return false;
		}

		public bool HasStoryController(Ambulator owner)
		{
			return storyControllers.ContainsKey(owner);
		}

		/// <summary>
		/// Creates and registers a controller on first request, so every later lookup for the same
		/// actor returns the same instance.
		/// </summary>
		public StoryController GetStoryControllerFor(Ambulator owner)
		{
			if (storyControllers.TryGetValue(owner, out var storyController))
				return storyController;

			storyController = new StoryController();
			storyControllers.Add(owner, storyController);
			return storyController;
		}

		/// <summary>
		/// Narrative to direct actions of controllers.
		/// </summary>
		/// <param name="updateContext"></param>
		public virtual sbyte ScenarioTick(UpdateContext updateContext)
		{
			// Base scenario runner. Only arena steps from 0 up go to ArenaScenario. Done, the only
			// negative step, stays Done. Subclasses override this for their own story steps.
			if (IsArena && currentScenarioStep >= 0)
			{
				return ArenaScenario(updateContext);
			}

			return Done;
		}

		/// <summary>
		/// Generic level narrative behaviours.
		/// </summary>
		public void StoryTick(UpdateContext updateContext)
		{
			// Advancing the step first means the counter WaitFor reads grows by one after each
			// step is handled.
			StoryOrPopUpTick(updateContext);
			timeInScenarioStep++;
		}

		/// <summary>
		/// The first call fixes an end tick, and later calls with any argument test against it.
		/// Example: the first WaitFor(60) when timeInScenarioStep is 10 stores 70 and returns true
		/// on the call where the counter reaches 70. Clearing lastWait then lets the next step
		/// start its own wait.
		/// </summary>
		protected bool WaitFor(int ticks)
		{
			if (!lastWait.HasValue)
			{
				lastWait = timeInScenarioStep + ticks;
			}

			if (timeInScenarioStep >= lastWait)
			{
				lastWait = null;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the scenario. Updates the timer to play from its beginning.
		/// </summary>
		protected void SetScenario(UpdateContext updateContext, sbyte position)
		{
			// Overrides whatever scenario is running, unlike SetScenarioIfNotStarted.
			currentScenarioStep = position;
			timeInScenarioStep = 0;
		}

		/// <summary>
		/// Sets the scenario if it has not been started.
		/// </summary>
		protected void SetScenarioIfNotStarted(UpdateContext updateContext, sbyte position)
		{
			// Starts the scenario only when none is running; otherwise the request is dropped.
			if (currentScenarioStep != Done)
				return;

			currentScenarioStep = position;
			timeInScenarioStep = 0;
		}

		/// <summary>
		/// Returns the first match in actor-list order, and by default skips players.
		/// </summary>
		public T GetActor<T>(UpdateContext updateContext, bool nonPlayerOnly = true) where T : Actor
		{
			return GetActor<T>(updateContext.GameState, nonPlayerOnly);
		}

		public T GetActor<T>(IXNOLIXGameState gameState, bool nonPlayerOnly) where T : Actor
		{
			if (nonPlayerOnly)
				return GetNonPlayerActor<T>(gameState);

			foreach (var actor in gameState.actors)
			{
				if (actor is T)
					return (T) actor;
			}

			return null;
		}

		private static T GetNonPlayerActor<T>(IXNOLIXGameState gs) where T : Actor
		{
			foreach (var actor in gs.actors)
			{
				if (!actor.IsPlayer && actor is T)
					return (T) actor;
			}

			return null;
		}

		protected static bool OnLastLineOfDialogue(UpdateContext updateContext)
		{
			return !updateContext.GameState.dialogue.HasPendingDialog;
		}

		public bool FinishedAllDialogue(UpdateContext updateContext)
		{
			return updateContext.GameState.dialogue.FinishedAllDialog;
		}

		/// <summary>
		/// Returns true with no players, since no player has unfinished dialogue.
		/// </summary>
		protected static bool FinishedAllPlayerDialogue(UpdateContext updateContext)
		{
			var all = true;
			foreach (var player in updateContext.players)
			{
				all &= updateContext.GameState.dialogue.FinishedMyDialogue(player);
			}

			return all;
		}

		public static bool FinishedMyDialogue(Actor actor, UpdateContext updateContext)
		{
			return updateContext.GameState.dialogue.FinishedMyDialogue(actor);
		}

		public static void ClearMyDialogue(Actor actor, UpdateContext updateContext)
		{
			updateContext.GameState.dialogue.Clear(actor);
		}

		/// <summary>
		/// Returns `true` when an actor's present state is something other than a state it can resume from.
		/// </summary>
		/// <param name="character"></param>
		/// <param name="updateContext"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static bool WasInterrupted<T>(T character, UpdateContext updateContext) where T : Character
		{
			// A missing character counts as interrupted. Allies count as interrupted only while
			// being hurt. Anyone else counts as interrupted in any state outside the listed
			// movement, talking and entrance states. An interrupted boss from the listed set, last
			// damaged by a player, reports it to the achievement tracker.
			if (character == null)
				return true;

			var wasInterrupted = false;

			if (character.IsAlly)
			{
				wasInterrupted = character.CurrentState is Character.IAmBeingHurt;
			}
			else if (!(character.CurrentState is Ambulator.IdleState)
			         && !(character.CurrentState is Ambulator.WalkingState)
			         && !(character.CurrentState is Ambulator.RunningState)
			         && !(character.CurrentState is Ambulator.JumpingState)
			         && !(character.CurrentState is MortalHost.TalkingState)
			         && !(character.CurrentState is MortalHost.FlashInState)
			         && !(character.CurrentState is Character.EntranceState)
			        )
			{
				wasInterrupted = true;
			}

			if (wasInterrupted)
			{
				if (character is Ivan
				    || character is Otis
				    || character is Tex
				    || character is Randy
				    || character is Twin
				    || character is Simon)
				{
					var characterLastDamageSource = character.lastDamageSource;
					if (characterLastDamageSource != null &&
					    characterLastDamageSource.IsPlayer && updateContext.achievementTracker != null)
						updateContext.achievementTracker.RegisterBossFightInterrupted(
							characterLastDamageSource.GetPlayerIndex(), character.Type);
				}
			}

			return wasInterrupted;
		}

		/// <summary>
		/// Says the single line for the tag set if one exists, then turns the actor toward the
		/// nearest player even when no line was found. Returns the actor so calls can be chained,
		/// or null for a null actor.
		/// </summary>
		public static T CueLine<T>(UpdateContext updateContext, T actor, TagSet tagSet, Actor subject = null, bool addCharm = true)
			where T : Actor
		{
			if (actor == null)
				return null;

			var line = updateContext.GetSingleString(tagSet);
			if (line != null)
			{
				Speaker.SayLine(updateContext, actor, line, null, false, false, true, false, false, addCharm,
					subject, null, true);
			}

			FacingHelper.FaceClosestPlayerForStory(actor, updateContext);
			return actor;
		}

		/// <summary>
		/// With one player, that player speaks every line. With more, up to four lines are each
		/// spoken by a player chosen through CycleRandomPlayer. The shared speakerState spreads
		/// lines among players before anyone repeats.
		/// </summary>
		public void CueLinesToRandomPlayers(UpdateContext updateContext, TagSet tagSet, Actor speakingTo = null,
			bool addCharm = true)
		{
			var strings = updateContext.GetStrings(tagSet);
			if (updateContext.players.Count == 1)
			{
				CueLines(updateContext, GetFirstPlayer(updateContext), tagSet,speakingTo, addCharm);
				return;
			}

			for (int i = 0; i < Math.Min(4, strings.Count); i++)
			{
				var line = strings[i];
				var player = CycleRandomPlayer(updateContext, speakerState);
				Speaker.SayLine(updateContext, player, line, null, false, false, true, false, false, addCharm,
					speakingTo, null, true);
				FacingHelper.FaceClosestPlayerForStory(player, updateContext);
			}
		}

		/// <summary>
		/// Charm is added to the first line only. An actor that is an Ambulator or Teacher then
		/// faces speakingTo, or the nearest player when speakingTo is null.
		/// </summary>
		public static T CueLines<T>(UpdateContext updateContext, T actor, TagSet tagSet, Actor speakingTo = null, bool addCharm = true)
			where T : Actor
		{
			if (actor == null)
				return null;

			var strings = updateContext.GetStrings(tagSet);
			var addCharms = true;
			if (strings.Count > 0 && strings.Count > 0)
			{
				foreach (var line in strings)
				{
					Speaker.SayLine(updateContext, actor, line, null, false, false, true, false, false,
						addCharm && addCharms, speakingTo, null, true);
					addCharms = false;
				}
			}

			if (actor is Ambulator || actor is Teacher)
			{
				if (speakingTo != null)
				{
					NavigationHelpers.Face(actor, speakingTo);
				}
				else
				{
					FacingHelper.FaceClosestPlayerForStory(actor, updateContext);
				}
			}

			return actor;
		}

		public static void CueSentences(UpdateContext updateContext, TagSet tagSet,
			bool addPeriod = true, bool expires = true, bool centered = false, Actor subject = null)
		{
			var strings = updateContext.GetStrings(tagSet);
			if (strings.Count > 0 && strings.Count > 0)
			{
				foreach (var line in strings)
				{
					Speaker.Sentence(updateContext, line, null, null, addPeriod, expires, centered, subject);
				}
			}
		}

		public static Character GetRandomPlayer(UpdateContext updateContext)
		{
			if (updateContext.players.Count == 0)
				return null;

			if (updateContext.players.Count == 1)
				return updateContext.players[0];

			var randomIndex = updateContext.random.Next() % updateContext.players.Count;
			return updateContext.players[randomIndex];
		}

		/// <summary>
		/// Picks a random index among undefeated players and walks the list skipping defeated ones.
		/// Example: players A, B (defeated), C and index 1 give C. Returns null when all are
		/// defeated.
		/// </summary>
		public Character GetRandomAlivePlayer(UpdateContext updateContext)
		{
			var playersAlive = 0;
			foreach (var player in updateContext.players)
			{
				if (!player.IsDefeated)
					playersAlive += 1;
			}

			if (playersAlive == 0)
				return null;

			var randomIndex = updateContext.random.Next() % playersAlive;
			foreach (var player in updateContext.players)
			{
				if (player.IsDefeated)
					continue;
				if (randomIndex == 0)
					return player;
				randomIndex -= 1;
			}

			return null;
		}

		public static Character GetFirstPlayer(UpdateContext updateContext)
		{
			if (updateContext.players.Count > 0)
				return updateContext.players[0];
			return null;
		}

		/// <summary>
		/// Draws random slots until one that hasn't spoken this round comes up, marks it and
		/// returns that player. Once every current player has spoken, the whole state resets and
		/// drawing goes on. Example with two players: after A and B have each been returned, both
		/// flags reset. Player indices must stay within the four-entry speakerState.
		/// </summary>
		public static Character CycleRandomPlayer(UpdateContext updateContext, byte[] speakerState)
		{
			if (updateContext.players.Count == 0)
				return null;

			if (updateContext.players.Count == 1)
				return updateContext.players[0];

			while (true)
			{
				var index = updateContext.random.Next() % updateContext.players.Count;
				if (speakerState[index] == 0)
				{
					speakerState[index] = 1;
					return updateContext.players[index];
				}

				var allExhausted = true;
				for (int i = 0; i < updateContext.players.Count; i++)
				{
					var isThisPlayerExhausted = speakerState[i];
					if (isThisPlayerExhausted == 0)
						allExhausted = false;
				}

				if (allExhausted)
				{
					// Reset the speaker state and try again.
					for (var i = 0; i < speakerState.Length; i++)
					{
						speakerState[i] = 0;
					}
				}
			}
		}
		/// <summary>
		/// Returns true whenever a player is in range, even if another scenario was running and
		/// this one did not start.
		/// </summary>
		public bool TryStartScenarioIfAnyPlayerWithinXRangeOf(UpdateContext updateContext, Position position,
			int distanceX, sbyte scenario)
		{
			if (NavigationHelpers.IsAnyPlayerWithinXRangeOf(updateContext, position, distanceX))
			{
				SetScenarioIfNotStarted(updateContext, scenario);
				return true;
			}

			return false;
		}
		public bool TryStartScenarioIfAnyPlayerWithinXRangeOf<T>(UpdateContext updateContext, int distanceX,
			sbyte scenario) where T : Actor
		{
			var actor = GetActor<T>(updateContext);
			return actor != null &&
			       TryStartScenarioIfAnyPlayerWithinXRangeOf(updateContext, actor.position, distanceX, scenario);
		}

		/// <summary>
		/// Each squirrel gets a random goal position, and if none is found it stays on its spawn
		/// spot. A failed spawn position skips that squirrel.
		/// </summary>
		public void SpawnSquirrels(UpdateContext updateContext)
		{
			var squirrelsCount = updateContext.random.Next(0, 3);
			for (var i = 0; i < squirrelsCount; i++)
			{
				if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out var position))
				{
					var squirrel = new Squirrel(updateContext.Definitions.squirrel)
					{
						position = position,
					};
					squirrel.SetState<Ambulator.IdleState>(updateContext);
					if (!SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out squirrel.goalPosition))
						squirrel.goalPosition = squirrel.position;
					updateContext.GameState.actors.Add(squirrel);
				}
			}
		}

		#endregion

		#region LevelBehaviour configuration

		public virtual bool IsOutdoors => false;

		public virtual bool CanSpawnFromTheSky => false;

		public virtual int DynamicSpawnTimer => default;

		public virtual bool IsStreet => false;

		public virtual bool HasSquirrels => false;

		public virtual bool IsHelicopterZone => false;

		public virtual bool IsOnProtoPath => false;

		public virtual bool HasHiddenBook => false;

		public virtual MapDistrict District => MapDistrict.Missing;

		public virtual bool NoPlayers => false;

		/// <summary>
		/// The arena modifiers are re-rolled only when the arena already has modifiers enabled. The
		/// roll is masked to the low three bits of the flags.
		/// </summary>
		public void BeforeBeginLevel(UpdateContext updateContext)
		{
			if (IsArena && arenaState.modifiers.HasValue)
			{
				var modifiers = (ArenaModifiers) (byte) (7 & (updateContext.random.Next(7) + 1));
				arenaState.modifiers = modifiers;
			}

			updateContext.GameState.RegisterStartLevel(updateContext);
		}

		/// <summary>
		/// Spawning runs before SetWeather, so SpawnPigeons only sees weather carried over by
		/// LevelWillChange. BeginLevelSpawnCleanup must come last to add deferred spawns and drop
		/// removals made during setup.
		/// </summary>
		public virtual void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			SpawningAndTriggers(updateContext, targetSpawn);
			SetWeather(updateContext);
			SetRubble(updateContext);
			BeginLevelSpawnCleanup(updateContext);
		}

		public static void SaveLevelCheckpoint(UpdateContext updateContext, string targetSpawn)
		{
			updateContext.GameState.storyProgress.lastLevel = updateContext.GameState.currentLevel;
			updateContext.GameState.storyProgress.lastLevelTargetSpawn = targetSpawn;
		}

		/// <summary>
		/// Rubble only appears on outdoor streets from Act 3 onward (Act &gt; 2).
		/// </summary>
		protected void SetRubble(UpdateContext updateContext)
		{
			if (IsStreet && IsOutdoors && updateContext.GameState.storyProgress.Act > 2)
			{
				TrySpawnRubblePiles(updateContext);
			}
		}

		/// <summary>
		/// Weather only applies outdoors, and weather carried from the previous level is kept.
		/// Forced weather picks snow or rain by coin flip. Otherwise a NextBoolean(15) roll
		/// decides: it brings snow from Act 2 on, rain in Act 1, and nothing in Act 0. Snow also
		/// scatters snow piles.
		/// </summary>
		protected void SetWeather(UpdateContext updateContext)
		{
			if (!IsOutdoors)
			{
				weatherType = WeatherType.None;
				return;
			}

			// already set by previous level
			if (weatherType != WeatherType.None)
				return;

			if (updateContext.GameState.alwaysWeather)
			{
				weatherType = updateContext.random.NextBoolean() ? WeatherType.Snowing : WeatherType.Raining;
				if (weatherType == WeatherType.Snowing)
					TrySpawnSnowPiles(updateContext);
			}
			else if (updateContext.random.NextBoolean(15))
			{
				if (updateContext.GameState.storyProgress.Act >= 2)
				{
					weatherType = WeatherType.Snowing;
					TrySpawnSnowPiles(updateContext);
				}
				else if (updateContext.GameState.storyProgress.Act > 0)
				{
					weatherType = WeatherType.Raining;
				}
			}
		}

		/// <summary>
		/// One attempt per 250 units of walkable width; for example, width 1000 gives four
		/// attempts. Each placed pile picks one of two looks at random.
		/// </summary>
		private static void TrySpawnRubblePiles(UpdateContext updateContext)
		{
			var pileCount = updateContext.GameState.currentLevel.Walkable.Bounds.Width / 250;
			for (int _ = 0; _ < pileCount; _++)
			{
				if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out var position,
					PreferSpawnHeight.FlatGroundLevelOnly, null, null, updateContext.Definitions.rubblePile,
					true))
				{
					var rubble = new RubblePile(updateContext.Definitions.rubblePile);
					if (updateContext.random.NextBoolean())
						rubble.SetAnimation(new TagSet(Symbols.Two), updateContext);
					else
						rubble.SetAnimation(new TagSet(), updateContext);
					rubble.position = position;
					updateContext.GameState.actors.Add(rubble);
				}
			}
		}

		private static void TrySpawnSnowPiles(UpdateContext updateContext)
		{
			var pileCount = updateContext.GameState.currentLevel.Walkable.Bounds.Width / 250;
			for (int _ = 0; _ < pileCount; _++)
			{
				if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out var position,
					PreferSpawnHeight.FlatGroundLevelOnly, null, null, updateContext.Definitions.rubblePile,
					true))
				{
					var rubble = new SnowPile(updateContext.Definitions.snowPile);
					if (updateContext.random.NextBoolean())
						rubble.SetAnimation(new TagSet(Symbols.Small), updateContext);
					else
						rubble.SetAnimation(new TagSet(), updateContext);
					rubble.position = position;
					updateContext.GameState.actors.Add(rubble);
				}
			}
		}

		/// <summary>
		/// Spawns authored things and opens doors first, so enemy and title logic sees the level's
		/// fixed actors. Enemies spawn unless the level opts out; ArcadeMiniGolf and arenas with
		/// the Enemies modifier spawn them anyway. Story levels get a title looked up by behaviour
		/// type name. Arena levels face right-side players left and start the countdown. Story
		/// levels then get pigeons, tag-alongs and their own triggers.
		/// </summary>
		protected void SpawningAndTriggers(UpdateContext updateContext, string targetSpawn, bool spawnEnemies = true)
		{
			SpawnThings(updateContext);
			SetDoorTriggers(updateContext);

			var shouldSpawnEnemies = !(this is IDoNotAutoSpawnEnemies)
			                         || this is ArcadeMiniGolf
			                         || ArenaHasEnemies;
			if (shouldSpawnEnemies)
			{
				isTurf = TryGetGangChoices(updateContext, out var gangChoices);
				DoGameplaySpawning(updateContext, gangChoices, spawnEnemies, targetSpawn);

				if (IsStoryLevel)
				{
					var tagSet = new TagSet(GetType().Name);
					var level = updateContext.Definitions.GetSingleString(tagSet, updateContext.GameState.language);
					SetLevelTitles(updateContext, level, gangChoices != null && gangChoices.Length > 0 ? gangChoices[0]: null);
				}
			}

			if (updateContext.GameState.currentLevel.IsDefinedAsAnArena)
			{
				foreach (var player in updateContext.players)
				{
					// Players spawned right of center face left
					if (player.position.X > 0)
						player.facingLeft = true;
				}

				SetScenarioIfNotStarted(updateContext, (sbyte) UniversalScenarios.StartArena);
			}

			if (!IsArena && IsStoryLevel)
			{
				SpawnPigeons(updateContext);
				BeginLevelWithTagAlongs(updateContext, targetSpawn);
				BeginLevelStoryTriggers(updateContext);
			}
		}

		public static void RefillArenaMeters(Character player)
		{
			var playerController = (PlayerController) player.controller;
			player.stamina = playerController.maxStamina;
			player.energy = playerController.maxEnergy;
			playerController.specialPower = playerController.maxSpecialPower;
			// Fixed willpower refill of 16 * 2 = 32, not a per-player maximum.
			playerController.willPower = 16 * 2;
		}


		protected static void SetDoorTriggers(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is Door door && door.ShouldOpen(updateContext))
					door.SetAsOpened(updateContext);
			}
		}

		protected void SpawnThings(UpdateContext updateContext)
		{
			var currentLevel = updateContext.GameState.currentLevel;
			foreach (var thing in currentLevel.things)
			{
				if (thing != null)
					SpawnThing(thing, updateContext);
			}
		}

		/// <summary>
		/// A level is turf only when its gang list has exactly one entry that isn't the no-gangs or
		/// clones value. Example: a single gang name gives turf, while two names or the clones
		/// value do not.
		/// </summary>
		protected bool TryGetGangChoices(UpdateContext updateContext, out string[] gangChoices)
		{
			gangChoices = GetGangChoices(updateContext, updateContext.GameState.currentLevel);
			var turfGang = gangChoices.Length == 1 ? gangChoices[0] : null;
			isTurf = turfGang != null
			         && turfGang != updateContext.Definitions.NoGangsPropertyValue
			         && turfGang != updateContext.Definitions.ClonesPropertyValue;
			return isTurf;
		}

		protected static readonly string[] NoGangs = new string[0];

		protected static readonly WeaponType[] Commons = new[]
		{
			WeaponType.Crate,
			WeaponType.Bat,
			WeaponType.Rock,
			WeaponType.Baseball,
			WeaponType.Pipe,
			WeaponType.Tire,
			WeaponType.TrashCan
		};

		/// <summary>
		/// True only for an arena whose modifiers are set and include Enemies.
		/// </summary>
		protected bool ArenaHasEnemies
		{
			get { return IsArena && arenaState.modifiers.HasValue && arenaState.modifiers.Value.HasFlag(ArenaModifiers.Enemies); }
		}

		/// <summary>
		/// Menus, cutscenes, shops other than ArcadeMiniGolf, and trials always get the shared
		/// empty list. Other levels parse the level's Gangs property.
		/// </summary>
		public string[] GetGangChoices(UpdateContext updateContext, Level level)
		{
			if (this is MenuLevel)
				return NoGangs;
			if (this is CutsceneBehaviour)
				return NoGangs;
			if (this is ShopBehaviour && !(this is ArcadeMiniGolf))
				return NoGangs;
			if (this is Trial)
				return NoGangs;
			var choices = PropertiesExtensions.GetString(level.properties, Symbols.Gangs);
			return ParseGangChoices(updateContext, choices);
		}

		/// <summary>
		/// Splits on the definitions' separator, dropping empty entries, and trims each piece in
		/// place. Example: " A , B" becomes "A" and "B". A missing property gives the shared empty
		/// array, which callers must not modify.
		/// </summary>
		protected static string[] ParseGangChoices(UpdateContext updateContext,
			string authoredGangs)
		{
			if (authoredGangs == null)
				return NoGangs;

			var raw =
				authoredGangs.Split(updateContext.Definitions.PropertyValueSeparator,
					StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < raw.Length; i++)
			{
				raw[i] = raw[i].Trim();
			}

			return raw;
		}

		/// <summary>
		/// Removes pigeons in clear outdoor weather, each with a coin flip; it adds none.
		/// </summary>
		private void SpawnPigeons(UpdateContext updateContext)
		{
			if (IsOutdoors && weatherType == WeatherType.None)
			{
				foreach (var actor in updateContext.GameState.actors)
				{
					if (actor is Pigeon pigeon && updateContext.random.NextBoolean())
					{
						updateContext.Destroy(pigeon);
					}
				}
			}
		}

		/// <summary>
		/// Builds one centred line: the header, a space, then each active modifier separated by
		/// spaces. Example: Enemies and Drops give "header Enemies Drops", using the localised
		/// words. Dialogue is cleared first even when no flag is set and nothing is added.
		/// </summary>
		protected void SetArenaTitles(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevelBehaviour.arenaState.modifiers.HasValue)
			{
				updateContext.GameState.dialogue.Clear();
				var modifiers = updateContext.GameState.currentLevelBehaviour.arenaState.modifiers.Value;

				var language = updateContext.GameState.language;
				int i = 0;
				var sb = new StringBuilder(updateContext.Definitions.GetSingleString(Symbols.ModifiersHeader, language));
				sb.Append(" ");
				if (modifiers.HasFlag(ArenaModifiers.Enemies))
				{
					sb.Append(updateContext.Definitions.GetSingleString(Symbols.ModifierEnemies, language));
					i++;
				}
				if (modifiers.HasFlag(ArenaModifiers.Weapons))
				{
					if (i > 0)
						sb.Append(" ");
					sb.Append(updateContext.Definitions.GetSingleString(Symbols.ModifierWeapons, language));
					i++;
				}
				if (modifiers.HasFlag(ArenaModifiers.Drops))
				{
					if (i > 0)
						sb.Append(" ");
					sb.Append(updateContext.Definitions.GetSingleString(Symbols.ModifierDrops, language));
					i++;
				}

				if (i == 0)
					return;

				var headline = sb.ToString();

				var modifierString = new Dialogue
				{
					name = updateContext.Definitions.levelTextLeft,
					line = headline,
					suffix = updateContext.Definitions.levelTextRight,
					ignoreIfLineLastSpoken = false,
					nameIsInLine = true,
					expires = true,
					addPeriod = false,
					addQuotes = false,
					centred = true
				};
				updateContext.GameState.dialogue.Add(modifierString);
			}
		}

		/// <summary>
		/// Replaces all dialogue with a centred title. A named level gets its name, with a
		/// hideout-reached subtitle on hideouts or the gang's turf subtitle on turf. An empty name
		/// shows the fixed turf-only line with the turf subtitle. Missing localised strings fall
		/// back to the missing-gang text.
		/// </summary>
		protected void SetLevelTitles(UpdateContext updateContext, string level, string turfGang = null)
		{
			updateContext.GameState.dialogue.Clear();
			if (!string.IsNullOrWhiteSpace(level))
			{
				var levelDialogue = new Dialogue
				{
					name = updateContext.Definitions.levelTextLeft,
					line = level,
					suffix = updateContext.Definitions.levelTextRight,
					ignoreIfLineLastSpoken = false,
					nameIsInLine = true,
					expires = true,
					addPeriod = false,
					addQuotes = false,
					centred = true
				};

				if (this is HideoutBehaviour)
				{
					var hideout = updateContext.Definitions.GetSingleString(
						Symbols.HideoutReached, updateContext.GameState.language)
					              ?? updateContext.Definitions.MissingGangName;
					levelDialogue.sub = new Dialogue
					{
						name = null,
						line = hideout,
						suffix = null,
						ignoreIfLineLastSpoken = false,
						nameIsInLine = true,
						expires = true,
						addPeriod = false,
						addQuotes = false,
						centred = false
					};
				}
				else if (isTurf)
				{
					var tagSet = new TagSet(turfGang, Symbols.Turf);
					var sub = updateContext.Definitions.GetSingleString(tagSet, updateContext.GameState.language) ?? updateContext.Definitions.MissingGangName;
					levelDialogue.sub = new Dialogue
					{
						name = null,
						line = sub,
						suffix = null,
						ignoreIfLineLastSpoken = false,
						nameIsInLine = true,
						expires = true,
						addPeriod = false,
						addQuotes = false,
						centred = false
					};
				}

				updateContext.GameState.dialogue.Add(levelDialogue);
			}
			else
			{
				var levelDialogue = new Dialogue
				{
					name = null,
					line = updateContext.Definitions.OnlyTurfLine,
					suffix = null,
					ignoreIfLineLastSpoken = false,
					nameIsInLine = true,
					expires = true,
					addPeriod = false,
					addQuotes = false,
					centred = true
				};

				if (isTurf)
				{
					var tagSet = new TagSet(turfGang, Symbols.Turf);
					var sub = updateContext.Definitions.GetSingleString(tagSet, updateContext.GameState.language) ?? updateContext.Definitions.MissingGangName;
					levelDialogue.sub = new Dialogue
					{
						name = null,
						line = sub,
						suffix = null,
						ignoreIfLineLastSpoken = false,
						nameIsInLine = true,
						expires = true,
						addPeriod = false,
						addQuotes = false,
						centred = false
					};
				}

				updateContext.GameState.dialogue.Add(levelDialogue);
			}
		}

		/// <summary>
		/// The avoid region is the box around this spawn's player points, grown by 100 and 40. With
		/// a single point the box has no area, so no region is avoided. After the gangs, police
		/// come only while something is wanted, and extra thugs only on streets with several gang
		/// choices. AboboSmash toggles, citizens, weapon drops and squirrels then follow.
		/// </summary>
		private void DoGameplaySpawning(UpdateContext updateContext, string[] gangChoices, bool spawnEnemies,
			string targetSpawn)
		{
			Rectangle? avoidGangSpawns = null;
			if (spawnEnemies)
			{
				var playerSpawns = updateContext.GameState.currentLevel.GetPlayerSpawns(targetSpawn);
				if (playerSpawns != null)
				{
					var spawnBounds = Bounds.InfiniteInverse;
					foreach (var point in playerSpawns)
					{
						spawnBounds = spawnBounds.ExpandToContain(point.GetXZ());
					}

					if (spawnBounds.HasPositiveArea)
					{
						avoidGangSpawns = spawnBounds.Grow(100, 40).AsXNARectangle();
					}
				}
			}

			if (spawnEnemies && !updateContext.GameState.peaceful &&
				// Randomized modifiers will control whether to spawn enemies
			    (arenaState == null || ArenaHasEnemies))
			{
				SpawnEnemies(updateContext, gangChoices, avoidGangSpawns);
			}

			if (spawnEnemies && !updateContext.GameState.peaceful &&
			    updateContext.GameState.storyProgress.wantedFor != WantedFor.Nothing)
			{
				SpawnCops(updateContext);
			}

			if (spawnEnemies && !updateContext.GameState.peaceful && gangChoices.Length > 1 && IsStreet)
			{
				// Act 3 swaps the extra thugs for clones, whether or not the game has been won.
				var isActChildrenOrWon = updateContext.GameState.storyProgress.Act == 3;
				for (var i = updateContext.random.Next(1, 3); i > 0; i--)
				{
					if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out var position))
					{
						var thug = isActChildrenOrWon
							? Thug.CreateClone(updateContext, position, ControllerType.Combat, Team.Evil)
							: Thug.Create(updateContext, position, ControllerType.Combat, Team.Evil);
						updateContext.GameState.actors.Add(thug);
					}
				}
			}

			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is AboboSmash electro)
					electro.active = updateContext.random.NextBoolean(10);
			}

			if (gangChoices.Contains(Symbols.Citizen))
			{
				// spawn some harmless Citizens to brighten things up
				SpawnCitizens(updateContext);
			}

			SpawnWeaponDrops(updateContext);
			if (HasSquirrels)
				SpawnSquirrels(updateContext);
		}

		/// <summary>
		/// Counts WeaponDrop markers and turns at most min(markers, Next(0, 3)) of them into
		/// weapons. Markers are picked by coin flip in repeated passes until enough are converted.
		/// Already converted markers are in actorsToRemove and are skipped. The level's Weapons
		/// property fixes the type; Common, absent or unknown values draw from Commons. All markers
		/// are then destroyed.
		/// </summary>
		private static void SpawnWeaponDrops(UpdateContext updateContext)
		{
			var weaponDropCount = 0;
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor.animationSet.behaviour == nameof(WeaponDrop))
					weaponDropCount++;
			}

			if (weaponDropCount == 0)
				return;

			var count = Math.Min(weaponDropCount, updateContext.random.Next(0, 3));
			var weaponsSpawned = 0;
			while (weaponsSpawned < count)
			{
				foreach (var actor in updateContext.GameState.actors)
				{
					if (!updateContext.actorsToRemove.Contains(actor)
					    && weaponsSpawned < count
					    && actor.animationSet.behaviour == nameof(WeaponDrop)
					    && updateContext.random.NextBoolean())
					{
						var levelCenter =
							PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties, Symbols.Weapons) ??
							Symbols.Common;
						var weaponType =
							levelCenter switch
							{
								nameof(WeaponType.IceBlock) => WeaponType.IceBlock,
								nameof(WeaponType.Basketball) => WeaponType.Basketball,
								nameof(WeaponType.Dodgeball) => WeaponType.Dodgeball,
								nameof(Symbols.Common) => Commons[updateContext.random.Next() % Commons.Length],
								_ => Commons[updateContext.random.Next() % Commons.Length]
							};
						var weapon = Weapon.Create(updateContext, weaponType, actor.position);
						weapon.SetState<PhysicsActor.IdleState>(updateContext);
						weapon.onGround = true;
						updateContext.Spawn(weapon);
						updateContext.Destroy(actor);
						weaponsSpawned++;
					}
				}
			}

			// the rest are removed outright
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor.animationSet.behaviour == nameof(WeaponDrop))
					updateContext.Destroy(actor);
			}
		}

		/// <summary>
		/// Moves deferred spawns into the actor list and applies pending removals directly. Setup
		/// spawns and destroys therefore take effect before the first update.
		/// </summary>
		public static void BeginLevelSpawnCleanup(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.deferredSpawn)
			{
				updateContext.GameState.actors.Add(actor);
			}

			updateContext.deferredSpawn.Clear();

			foreach (var actor in updateContext.actorsToRemove)
			{
				updateContext.GameState.actors.Remove(actor);
			}

			updateContext.actorsToRemove.Clear();
		}

		public virtual Obstacle SpawnObstacle(UpdateContext context, AnimationSet animationSet)
		{
			var obstacle = new Obstacle(animationSet)
			{
				position = Position.Zero,
				facingLeft = false
			};
			context.Spawn(obstacle);
			return obstacle;
		}

		/// <summary>
		/// Exclusive weapons are added only when exclusive weapons are enabled, or when the weapon
		/// is a CompactDisc and exclusive music is enabled. The created actor is returned even when
		/// it wasn't added.
		/// </summary>
		public virtual Actor SpawnThing(Thing thing, UpdateContext updateContext)
		{
			var actor = CreateThingCache.CreateThing(thing.Behaviour, thing, updateContext);
			if (!(actor is Weapon weapon) || !weapon.IsExclusive || updateContext.GameState.exclusiveWeapons || (actor is CompactDisc && updateContext.GameState.exclusiveOst))
				updateContext.GameState.actors.Add(actor);

			return actor;
		}

		/// <summary>
		/// Per-frame order: pop-up, then tag-alongs, then hiding, then arena. Between arena fights
		/// the player info is only refreshed. Dynamic and pending spawns run only with no active
		/// scenario, so tutorials and cutscenes pause waves and door spawns.
		/// </summary>
		public virtual void BeforeUpdate(UpdateContext updateContext)
		{
			PopUpTick(updateContext);

			TagAlongTick(updateContext);
			HidingPlacesTick(updateContext);
			if (IsArena)
			{
				if (NotFighting)
				{
					UpdateArenaPlayerInfo(updateContext);
				}
				else
				{
					ArenaTick(updateContext);
				}
			}

			if (currentScenarioStep == Done)
			{
				DynamicSpawnTick(updateContext);
				UpdatePendingSpawns(updateContext);
			}

			if (HasHiddenBook)
				HiddenBookTick(updateContext);

			Common.GlobalInput.DevKey.WentDown(Common.GlobalInput.DevModes.Story, Keys.OemPlus, "Next scenario",
				updateContext.Definitions.CurrentScenarioKey);

			Common.GlobalInput.DevKey.WentDown(Common.GlobalInput.DevModes.Story, Keys.OemMinus, "Previous scenario",
				updateContext.Definitions.CurrentScenarioKey);
		}

		public void WarpToNextLevel(UpdateContext updateContext)
		{
			WarpToLevel(updateContext, Symbols.NextLevel, Symbols.NextLevelSpawn);
		}

		/// <summary>
		/// A missing spawn property falls back to the default spawn. A missing level property is
		/// passed to the levels lookup as is.
		/// </summary>
		public void WarpToLevel(UpdateContext updateContext, string nextLevelSymbol, string nextLevelSpawnSymbol)
		{
			var nextLevel = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties, nextLevelSymbol);
			var level = updateContext.Definitions.levels[nextLevel];
			var nextLevelSpawn = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties,
				nextLevelSpawnSymbol) ?? Symbols.DefaultSpawn;
			updateContext.GameState.SetAsCurrentLevel(level, nextLevelSpawn, updateContext);
		}

		public virtual void AfterUpdate(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevel.isAPitLevel)
				PitTick(updateContext);
		}

		public virtual void BeforeBackgroundDraw(CustomDrawContext drawContext)
		{
		}

		public virtual void CharacterWasDefeated(UpdateContext updateContext, Character character)
		{
		}

		/// <summary>
		/// Hiding the leaver's pop-up and setting its owner index to -1 means no player matches it
		/// in PopUpControllerTick. The arena slot is marked 0, and PlayerDidJoin sets it back to 1.
		/// </summary>
		public virtual void PlayerDidLeave(UpdateContext updateContext, int playerIndex)
		{
			if (popupMenu != null && popupMenu.playerIndex == playerIndex)
			{
				popupMenu.Hide();
				popupMenu.playerIndex = -1;
			}

			if (arenaState != null)
			{
				arenaState.slotStates[playerIndex] = 0;
			}
		}

		public virtual void PlayerDidJoin(UpdateContext updateContext, int playerIndex)
		{
			if (arenaState != null)
			{
				arenaState.slotStates[playerIndex] = 1;
			}
		}

		/// <summary>
		/// Clears input latches and the full-screen effect. Weather carries over when a
		/// NextBoolean(40) roll passes. The arena state and planned tag-along level are always
		/// handed to the next behaviour.
		/// </summary>
		public virtual void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
		{
			updateContext.GameState.SetInputLatchOff(updateContext, uint.MaxValue);
			updateContext.GameState.fullScreenEffect = null;
			if (weatherType != WeatherType.None && updateContext.random.NextBoolean(40))
				nextLevelBehaviour.weatherType = weatherType;
			nextLevelBehaviour.arenaState = arenaState;
			nextLevelBehaviour.tagAlongLevel = tagAlongLevel;
			updateContext.GameState.RegisterEndLevel(updateContext);
		}

		public virtual bool IsTvMenu => false;

		public virtual void DrawTvMenu(CustomDrawContext drawContext)
		{
		}

		public virtual void AfterDraw(CustomDrawContext drawContext)
		{
			if (IsArena && NotFighting)
			{
				DrawPlayerNames(drawContext);
			}
		}

		public virtual void DrawOverlays(CustomDrawContext drawContext)
		{
			if (popupMenu != null)
			{
				popupMenu.Draw(drawContext, true, true, true);
			}
		}

		/// <summary>
		/// True during the arena countdown and MatchOver. Done and SuddenDeath count as fighting.
		/// </summary>
		private bool NotFighting => currentScenarioStep != Done && currentScenarioStep != (sbyte) UniversalScenarios.SuddenDeath;

		public virtual bool TryGetMarqueePosition(CustomDrawContext context, Definitions definitions, Language language,
			out Position position)
		{
			position = Position.Zero;
			return false;
		}

		/// <summary>
		/// Hiding is allowed only when every character is on the good team, not counting anyone
		/// riding a helicopter.
		/// </summary>
		public bool PlayersCanHide(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is Character character
				    && character.CurrentState is Ambulator.RidingHelicopterState)
				{
					continue;
				}

				if (actor is Character character2 && character2.team != Team.Good)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Any Money left on the ground keeps the level uncleared, even after every enemy is gone.
		/// </summary>
		public virtual bool LevelIsCleared(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is Money)
					return false;
			}

			return AllEnemiesDefeated(updateContext);
		}

		/// <summary>
		/// A hostile still waiting in pendingSpawns also counts as not defeated.
		/// </summary>
		public bool AllEnemiesDefeated(UpdateContext updateContext)
		{
			foreach (var actor in updateContext.GameState.actors)
			{
				if (actor is Character character && character.team.IsHostile())
					return false;
			}

			foreach (var newActor in pendingSpawns)
			{
				if (newActor.actor is Character character && character.team.IsHostile())
					return false;
			}

			return true;
		}

		public virtual bool TryGetShimPosition(int i, Shim shim, out Position position)
		{
			position = shim.Position;
			return true;
		}

		/// <summary>
		/// Returns false only for an undefeated boss of type T that is still evil under a combat
		/// controller. Every other ambulator may teleport.
		/// </summary>
		public bool BossWantsToTeleport<T>(Ambulator ambulator, bool isBossDefeated, Teleporter teleporter,
			UpdateContext updateContext) where T : Ambulator
		{
			return isBossDefeated || !(ambulator is T) || !(ambulator.controller is CombatController) ||
			       ambulator.team != Team.Evil;
		}

		/// <summary>
		/// Runs at the start of story levels. Alex and Ryan spawn as good combat allies with all
		/// unlock flags set. Kingpins appear at the first player spawn and flee at once. Proto
		/// appears only on the proto path and walks toward the teleporter named by ProtoNextLevel.
		/// Backers come by helicopter on helicopter zones while their quest is active.
		/// </summary>
		public void BeginLevelWithTagAlongs(UpdateContext updateContext, string targetSpawn)
		{
			switch (updateContext.GameState.storyProgress.tagAlong)
			{
				case TagAlong.None:
					return;
				case TagAlong.AlexAndRyan:
				{
					var alexSpawn = SpawnHelpers.GetSpawnPositionFailSafe(updateContext);
					var alex = Alex.Create(updateContext, alexSpawn,
						ControllerType.Combat, Team.Good);
					updateContext.Spawn(alex);
					((CombatController) alex.controller).UnlockFlags = uint.MaxValue;
					var ryanSpawn = SpawnHelpers.GetSpawnPositionFailSafe(updateContext);
					var ryan = Ryan.Create(updateContext, ryanSpawn,
						ControllerType.Combat, Team.Good);
					updateContext.Spawn(ryan);
					((CombatController) ryan.controller).UnlockFlags = uint.MaxValue;
					break;
				}
				case TagAlong.KingpinRocko:
				{
					var position = updateContext.GameState.currentLevel.GetPlayerSpawns(targetSpawn)[0];
					var kingpin = OldRocko.Create(updateContext, position);
					kingpin.FleeFromPlayers(updateContext);
					updateContext.Spawn(kingpin);
					break;
				}
				case TagAlong.KingpinTex:
				{
					var position = updateContext.GameState.currentLevel.GetPlayerSpawns(targetSpawn)[0];
					var kingpin = OldTex.Create(updateContext, position);
					kingpin.FleeFromPlayers(updateContext);
					updateContext.Spawn(kingpin);
					break;
				}
				case TagAlong.KingpinIvan:
				{
					var position = updateContext.GameState.currentLevel.GetPlayerSpawns(targetSpawn)[0];
					var kingpin = OldIvan.Create(updateContext, position);
					kingpin.FleeFromPlayers(updateContext);
					updateContext.Spawn(kingpin);
					break;
				}
				case TagAlong.Proto:
				{
					if (IsOnProtoPath)
					{
						// Proto re-spawns only on the first level of the path or on arrival at the
						// expected level; taking any other route leaves him out.
						if (tagAlongLevel == null
						    || updateContext.GameState.currentLevel == tagAlongLevel)
						{
							var nextLevel = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties,
								Symbols.ProtoNextLevel);
							foreach (var tp in updateContext.GameState.currentLevel.teleporters)
							{
								if (tp.TargetLevel == nextLevel)
								{
									tagalongTeleporter = tp;
									tagAlongLevel = updateContext.Definitions.levels[nextLevel];
									var protoPosition =
										updateContext.GameState.currentLevel.positions[Symbols.Proto][0].position;
									var proto = Proto.CreateTagAlong(updateContext, protoPosition);
									proto.stamina = Int16.MaxValue;
									updateContext.Spawn(proto);
									var target = NavigationHelpers.GetTeleporterNavigationTarget(updateContext, tp);
									((TagAlongController) proto.controller).SetGoal(updateContext, proto, target);
									proto.SetState<Ambulator.WalkingState>(updateContext);
									break;
								}
							}
						}
					}
					break;
				}
				case TagAlong.Backers:
				{
					if (IsHelicopterZone && updateContext.GameState.storyProgress.BackerQuestIsActive)
					{
						if (tagAlongLevel == null)
						{
							if (updateContext.GameState.storyOnRails || updateContext.random.NextBoolean(30))
							{
								var teleporter = GetHelicopterApprovedTeleporter(updateContext);
								// The helicopter flies right when the chosen teleporter's mask
								// starts left of x = 0. Its target becomes the level where the
								// backer will be dropped.
								var flyRight = teleporter.mask.Bounds.Left < 0;
								var helicopter = SpawnFactory.CreateHelicopter(updateContext,
									HelicopterType.Military, flyRight);
								updateContext.Spawn(helicopter);
								tagAlongLevel = updateContext.Definitions.levels[teleporter.TargetLevel];
							}
						}
						else
						{
							if (updateContext.GameState.currentLevel == tagAlongLevel)
							{
								// Pick new one on arrival: there's no sense caching the instance
								tagAlongLevel = null;
								var backer = GetNextBacker(updateContext);
								if (backer == null)
								{
									updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
									break;
								}

								updateContext.Spawn(backer);
								var flyRight = updateContext.random.NextBoolean();
								var helicopter = SpawnFactory.CreateHelicopter(updateContext, HelicopterType.Military,
									flyRight, null, null, backer, null);
								updateContext.Spawn(helicopter);
							}
							else
							{
								tagAlongLevel = null;
							}
						}
					}
					else
					{
						tagAlongLevel = null;
					}
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Returns false, ending the chase, when Proto is still on the level without teleporting or
		/// the players used a different teleporter. In both cases tagAlong is cleared. While
		/// dialogue is paused the chase always continues.
		/// </summary>
		private bool TryChaseProto(Teleporter teleporter, UpdateContext updateContext)
		{
			if (!updateContext.GameState.dialogPause)
			{
				var proto = GetActor<Proto>(updateContext);
				if (proto != null && !proto.teleporting)
				{
					updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
					tagAlongLevel = null;
					return false;
				}

				if (tagalongTeleporter != teleporter)
				{
					updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
					// We've entered onto a different pathway
					tagAlongLevel = null;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same checks as TryChaseProto for the kingpin, but it leaves tagAlongLevel as it is.
		/// </summary>
		private bool TryChaseKingpin(Teleporter teleporter, UpdateContext updateContext)
		{
			if (!updateContext.GameState.dialogPause)
			{
				var kingpin = GetActor<Kingpin>(updateContext);
				if (kingpin != null && !kingpin.teleporting)
				{
					updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
					return false;
				}

				if (tagalongTeleporter != teleporter)
				{
					updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
					// We've entered onto a different pathway
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a mask with one bit per undefeated backer, Mel in bit 0 to Danny in bit 5. If all
		/// are defeated it returns null, which ends the backer tag-along. Otherwise it draws random
		/// types until one whose bit is set comes up and creates that backer as an evil boss at the
		/// origin.
		/// </summary>
		private static Backer GetNextBacker(UpdateContext updateContext)
		{
			uint bitflags = 0;
			if (!updateContext.GameState.storyProgress.backerMelDefeated)
				bitflags |= 1u;
			if (!updateContext.GameState.storyProgress.backerKevinDefeated)
				bitflags |= 2u;
			if (!updateContext.GameState.storyProgress.backerDallariaDefeated)
				bitflags |= 4u;
			if (!updateContext.GameState.storyProgress.backerLawrenceDefeated)
				bitflags |= 8u;
			if (!updateContext.GameState.storyProgress.backerJohnDefeated)
				bitflags |= 16u;
			if (!updateContext.GameState.storyProgress.backerDannyDefeated)
				bitflags |= 32u;
			if (bitflags == 0)
				return null;

			while (true)
			{
				var backerType = (BackerType) (byte) (updateContext.random.Next() % 7 - 1);
				if ((bitflags & (1u << (byte) backerType)) != 0)
				{
					switch (backerType)
					{
						case BackerType.Mel:
							return Mel.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.Kevin:
							return Kevin.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.Dallaria:
							return Dallaria.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.Lawrence:
							return Lawrence.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.John:
							return John.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.Danny:
							return Danny.CreateBoss(updateContext, Position.Zero, Team.Evil);
						case BackerType.Count:
							continue;
						case BackerType.Derrick:
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}
		}

		/// <summary>
		/// Runs every frame. Once all enemies are gone outside the auto shop, Alex and Ryan switch
		/// to a tag-along controller. They head for the teleporter to their expected level, or the
		/// nearest one. If their controller says they arrived but they aren't inside a teleporter,
		/// they are snapped onto the target. Backers steer the camera during the helicopter drop,
		/// and Proto follows the recorded teleporter the same way.
		/// </summary>
		public void TagAlongTick(UpdateContext updateContext)
		{
			var tagAlong = updateContext.GameState.storyProgress.tagAlong;
			switch (tagAlong)
			{
				case TagAlong.None:
					return;
				case TagAlong.AlexAndRyan:
				{
					if (!AllEnemiesDefeated(updateContext))
						return;

					if (updateContext.GameState.currentLevelBehaviour is AutoShopInside)
						return;

					var nextLevel = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties,
						Symbols.TagAlongAlexAndRyan);
					if (nextLevel == null)
						// If the level doesn't check out, we don't do anything.
						return;

					foreach (var actor in updateContext.GameState.actors)
					{
						if (actor is Character character && character.team == Team.Good)
						{
							if (character is Alex || character is Ryan)
							{
								if (!character.IsPlayer)
								{
									if (character.controller is CombatController)
									{
										character.controller = new TagAlongController();
										character.walkBackwards = false;
									}

									if (character.controller is TagAlongController tagAlongController
									    && tagAlongController.ReadyForMore)
									{
										var destinationPoint = updateContext.GameState.currentLevel.GetTeleporterByTargetLevel(nextLevel);
										Position navigationTarget;
										if (destinationPoint != null)
										{
											navigationTarget =
												NavigationHelpers.GetTeleporterNavigationTarget(
													updateContext,
													destinationPoint);
											tagAlongController.SetGoal(updateContext, character, navigationTarget);
										}
										else if (NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, actor.position, out navigationTarget))
										{
											tagAlongController.SetGoal(updateContext, character, navigationTarget);
										}

										if (tagAlongController.DidArriveGuaranteed(updateContext, character)
										    && !NavigationHelpers.IsInTeleporter(character, updateContext))
										{
											character.position = navigationTarget;
											character.PositionWasSetExternally(updateContext, true);
										}
									}
								}
							}
						}
					}

					break;
				}
				case TagAlong.KingpinRocko:
				case TagAlong.KingpinTex:
				case TagAlong.KingpinIvan:
					break;
				case TagAlong.Backers:
				{
					var helicopter = this.GetActor<Helicopter>(updateContext);
					if (!(cameraTarget is Backer) && helicopter != null && helicopter.IsDescending)
					{
						foreach (var actor in updateContext.GameState.actors)
						{
							if (actor is Backer)
								cameraTarget = actor;
						}
					}
					else if (cameraTarget is Backer && helicopter != null && helicopter.IsAscending)
					{
						// Stop following the Backer once the helicopter leaves
						cameraTarget = null;
					}

					break;
				}
				case TagAlong.Proto:
				{
					foreach (var actor in updateContext.GameState.actors)
					{
						if (actor is Proto proto && !actor.IsPlayer)
						{
							if (proto.controller is TagAlongController tagAlongController &&
							    tagAlongController.ReadyForMore)
							{
								var tp = tagalongTeleporter;
								Position navigationTarget;
								if (tp != null)
								{
									navigationTarget = NavigationHelpers.GetTeleporterNavigationTarget(
										updateContext,
										tp);
									tagAlongController.SetGoal(updateContext, proto, navigationTarget);
								}
								else if (NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, proto.position, out navigationTarget))
								{
									tagAlongController.SetGoal(updateContext, proto, navigationTarget);
								}

								if (tagAlongController.DidArriveGuaranteed(updateContext, proto)
								    && !NavigationHelpers.IsInTeleporter(proto, updateContext))
								{
									proto.position = navigationTarget;
									proto.PositionWasSetExternally(updateContext, true);
								}
							}
						}
					}
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Reads the first HiddenBook marker and the character it names. Each supported character
		/// maps to a fixed move index, and any other parse result stops here. A spawned HiddenBook
		/// actor marks the book as found, so the check stops. A player within 4 units on every axis
		/// tries the unlock. Only the first player in range is tried, even if nothing unlocks.
		/// </summary>
		private void HiddenBookTick(UpdateContext updateContext)
		{
			var position = updateContext.GameState.currentLevel.positions[Symbols.HiddenBook][0];
			if (!Enum.TryParse<CharacterType>(position.properties[Symbols.HiddenBook], out CharacterType characterType))
				return;

			int moveIndex;
			switch (characterType)
			{
				case CharacterType.Alex:
					moveIndex = 11;
					break;
				case CharacterType.Bruno:
					moveIndex = 22;
					break;
				case CharacterType.Glen:
					moveIndex = 8;
					break;
				case CharacterType.Mike:
					moveIndex = 20;
					break;
				case CharacterType.Paul:
					moveIndex = 13;
					break;
				case CharacterType.Provie:
					moveIndex = 6;
					break;
				case CharacterType.Rudy:
					moveIndex = 21;
					break;
				case CharacterType.Ryan:
					moveIndex = 9;
					break;
				case CharacterType.Chris:
				case CharacterType.Kunio:
				case CharacterType.Riki:
					// no hidden books for these fellows.
				default:
					return;
			}

			var bookOnLevel = GetActor<HiddenBook>(updateContext);
			if (bookOnLevel != null)
				return;

			foreach (var player in updateContext.players)
			{
				if (Math.Abs(position.position.X - player.position.X) < 4
				    && Math.Abs(position.position.Y - player.position.Y) < 4
				    && Math.Abs(position.position.Z - player.position.Z) < 4)
				{
					if (UnlockHiddenBookMove(updateContext, moveIndex, player, characterType))
					{
						updateContext.Spawn(HiddenBook.Create(updateContext, position.position));
						if (updateContext.achievementTracker != null)
							updateContext.achievementTracker.RegisterHiddenBookFound(player.GetPlayerIndex(), characterType, updateContext);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Unlocks the move bit, such as 1u &lt;&lt; 11 = 2048 for index 11. The finder gets it if
		/// it is their own character. Every other player of that character gets it next, then each
		/// player's stored hero of that type. Only one line is spoken, chosen by the first unlock
		/// that happens. The result is true when anything was unlocked.
		/// </summary>
		private static bool UnlockHiddenBookMove(UpdateContext updateContext, int moveIndex, Character whoFoundIt, CharacterType bookIsFor)
		{
			var wasInDialogue = false;

			if (whoFoundIt.Type == bookIsFor)
			{
				if (whoFoundIt.controller is PlayerController playerController &&
				    !playerController.IsMoveUnlocked(moveIndex))
				{
					playerController.UnlockMove(moveIndex);
					Speaker.SayLine(updateContext, whoFoundIt, updateContext.GetSingleString(Symbols.HiddenBookSelf),
						null, true, false, true, false, false, false, null, null, false);
					wasInDialogue = true;
				}
			}

			var players = updateContext.GameState.GetAllPlayers(true);
			foreach (var player in players)
			{
				if (object.ReferenceEquals(player, whoFoundIt))
					continue; // we did that above
				if (player.Type == bookIsFor)
				{
					var playerController = (PlayerController) player.controller;
					if (!playerController.IsMoveUnlocked(moveIndex))
					{
						playerController.UnlockMove(moveIndex);
						if (!wasInDialogue)
						{
							Speaker.SayLine(updateContext, whoFoundIt, updateContext.GetSingleString(Symbols.HiddenBook),
								player.Name, true, false, true, false, true, false, null, null, false);
							wasInDialogue = true;
						}
					}
				}
			}

			foreach (var player in players)
			{
				var playerController = (PlayerController) player.controller;
				var heroByCustomName = playerController.unlockCollection.GetHeroIfUnlockedLazyCreate(bookIsFor);
				if (heroByCustomName != null && (heroByCustomName.moveUnlockFlags & (1u << moveIndex)) == 0)
				{
					heroByCustomName.moveUnlockFlags |= 1u << moveIndex;

					if (!wasInDialogue)
					{
						Speaker.SayLine(updateContext, whoFoundIt, updateContext.GetSingleString(Symbols.HiddenBook),
							updateContext.GameState.GetCustomName(bookIsFor), true, false, true, false, true, false,
							null, null, false);
						wasInDialogue = true;
					}
				}
			}

			return wasInDialogue;
		}

		public virtual bool IsTeleporterAvailable(UpdateContext updateContext, Teleporter teleporter)
		{
			return true;
		}

		/// <summary>
		/// Flying or ballistic actors and those flagged neverLeftTeleport stay. Non-player Alex or
		/// Ryan allies refuse while hurt or at the wrong teleporter. A kingpin's first use records
		/// the teleporter and escape time, resets firstPlayerTeleportTime and counts a flight.
		/// After four flights the tag-along ends and that kingpin is marked escaped. Proto records
		/// its teleporter every time.
		/// </summary>
		public virtual bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter,
			UpdateContext updateContext)
		{
			if (ambulator.CurrentState is Character.FlyingState || ambulator.CurrentState is Character.BallisticState)
				return false;
			if (ambulator.neverLeftTeleport)
			{
				return false;
			}

			switch (updateContext.GameState.storyProgress.tagAlong)
			{
				case TagAlong.AlexAndRyan:
					if (ambulator.team == Team.Good)
					{
						if (ambulator is Alex || ambulator is Ryan)
						{
							if (!ambulator.IsPlayer)
							{
								if (ambulator.CurrentState is Character.IAmBeingHurt ||
								    !WentThroughTheRightTeleporter(updateContext, teleporter,
									    Symbols.TagAlongAlexAndRyan))
								{
									return false;
								}
							}
						}
					}

					break;
				case TagAlong.KingpinRocko:
					if (ambulator is Kingpin kingpin && kingpin.teleporting == false)
					{
						kingpin.teleporting = true;
						tagalongTeleporter = teleporter;
						updateContext.GameState.lastKingpinEscapeTime = updateContext.GameState.frameCounter;
						updateContext.GameState.firstPlayerTeleportTime = -1;
						updateContext.GameState.storyProgress.timesKingpinFled++;
						if (updateContext.GameState.storyProgress.timesKingpinFled >= 4)
						{
							updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
							updateContext.GameState.storyProgress.oldRockoEscaped = true;
						}
					}

					break;
				case TagAlong.KingpinTex:
					if (ambulator is Kingpin kingpin2 && kingpin2.teleporting == false)
					{
						kingpin2.teleporting = true;
						tagalongTeleporter = teleporter;
						updateContext.GameState.lastKingpinEscapeTime = updateContext.GameState.frameCounter;
						updateContext.GameState.firstPlayerTeleportTime = -1;
						updateContext.GameState.storyProgress.timesKingpinFled++;
						if (updateContext.GameState.storyProgress.timesKingpinFled >= 4)
						{
							updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
							updateContext.GameState.storyProgress.oldTexEscaped = true;
						}
					}

					break;
				case TagAlong.KingpinIvan:
					if (ambulator is Kingpin kingpin3 && kingpin3.teleporting == false)
					{
						kingpin3.teleporting = true;
						tagalongTeleporter = teleporter;
						updateContext.GameState.lastKingpinEscapeTime = updateContext.GameState.frameCounter;
						updateContext.GameState.firstPlayerTeleportTime = -1;
						updateContext.GameState.storyProgress.timesKingpinFled++;
						if (updateContext.GameState.storyProgress.timesKingpinFled >= 4)
						{
							updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
							updateContext.GameState.storyProgress.oldIvanEscaped = true;
						}
					}

					break;
				case TagAlong.Proto:
					if (ambulator is Proto proto)
					{
						proto.teleporting = true;

						// Remember which teleporter Proto went through.
						tagalongTeleporter = teleporter;
					}

					break;
			}

			ambulator.DismissCharms(updateContext);

			return true;
		}

		/// <summary>
		/// Blocks teleporting while flying, thrown, defeated or carrying a boss other than Slick.
		/// With Alex and Ryan, players wait until no ally remains and must use the expected
		/// teleporter; the wrong one plays a one-time line. For kingpins and Proto, a lost chase
		/// only sets the escaped flag and the player still teleports. The Proto chase isn't checked
		/// on RiverCityHighRooftop.
		/// </summary>
		public virtual bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			if (player.CurrentState is Character.FlyingState || player.CurrentState is Character.BallisticState)
				return false;

			if (player.IsDefeated)
				return false;
			
			if (player.HeldActor is Character heldCharacter && heldCharacter.IsBoss && !(heldCharacter is Slick))
				return false;
			
			switch (updateContext.GameState.storyProgress.tagAlong)
			{
				case TagAlong.AlexAndRyan:
				{
					var remainsAnyAlly = false;
					foreach (var actor in updateContext.GameState.actors)
					{
						if (actor is Ambulator ambulator && ambulator.IsAlly)
						{
							remainsAnyAlly = true;
							break;
						}
					}
					if (remainsAnyAlly)
						return false;

					if (!WentThroughTheRightTeleporter(updateContext, teleporter, Symbols.TagAlongAlexAndRyan))
					{
						if (!saidTheThingAboutItBeingTheWrongTeleporter)
						{
							var player1 = GetFirstPlayer(updateContext);
							if (player1 != null)
							{
								CueLine(updateContext, player1, new TagSet(Symbols.TagAlongAlexAndRyan,
									Symbols.WrongTeleporter));
								saidTheThingAboutItBeingTheWrongTeleporter = true;
							}
						}

						return false;
					}

					break;
				}
				case TagAlong.KingpinRocko:
				{
					if (!TryChaseKingpin(teleporter, updateContext))
						updateContext.GameState.storyProgress.oldRockoEscaped = true;
					break;
				}
				case TagAlong.KingpinTex:
				{
					if (!TryChaseKingpin(teleporter, updateContext))
						updateContext.GameState.storyProgress.oldTexEscaped = true;
					break;
				}
				case TagAlong.KingpinIvan:
				{
					if (!TryChaseKingpin(teleporter, updateContext))
						updateContext.GameState.storyProgress.oldIvanEscaped = true;
					break;
				}
				case TagAlong.Proto:
				{
					if (!(updateContext.GameState.currentLevelBehaviour is RiverCityHighRooftop))
					{
						if (!TryChaseProto(teleporter, updateContext))
							updateContext.GameState.storyProgress.protoEscaped = true;
					}

					break;
				}
			}

			return true;
		}

		/// <summary>
		/// Compares the teleporter's target level with the level named by the given property of the
		/// current level.
		/// </summary>
		private static bool WentThroughTheRightTeleporter(UpdateContext updateContext, Teleporter teleporter,
			string symbol)
		{
			var expectedTeleporter = PropertiesExtensions.GetString(updateContext.GameState.currentLevel.properties, symbol);
			var wentThroughTheRightTeleporter = teleporter.TargetLevel == expectedTeleporter;
			return wentThroughTheRightTeleporter;
		}

		/// <summary>
		/// Draws random teleporters until one that can be chosen at random leads to one of the
		/// listed levels.
		/// </summary>
		private static Teleporter GetHelicopterApprovedTeleporter(UpdateContext updateContext)
		{
			Teleporter selection;
			while (true)
			{
				var index = updateContext.random.Next() % updateContext.GameState.currentLevel.teleporters.Count;
				selection = updateContext.GameState.currentLevel.teleporters[index];
				if (!selection.neverSelectAtRandom)
				{
					switch (selection.TargetLevel)
					{
						case "levels\\hazel-ave":
						case "levels\\ocean-heights-neighborhood":
						case "levels\\ocean-heights-city-park":
						case "levels\\ocean-heights-buildings":
						case "levels\\adam-nightclub-entrance":
						case "levels\\bravo-fort":
							return selection; // okay, teleporter selected
					}
				}
			}
		}

		#endregion
	}
}
