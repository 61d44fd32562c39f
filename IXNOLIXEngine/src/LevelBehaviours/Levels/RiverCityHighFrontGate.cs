/*
 * Drives two scenarios at the front gate that share currentScenarioStep. Steps 0 to 5 walk a
 * tag-along Proto through the iron gate and out by the nearest teleporter. Steps 6 to 10 run
 * Slick's return dialogue into a boss fight. BeginLevelStoryTriggers starts the Proto walk on
 * arrival, while BeforeUpdate spawns Slick once the level is cleared and starts his scenario when
 * a player comes near. ScenarioTick picks the routine by step range. The teleport overrides keep
 * players out of the courtyard while a boss Slick is present and pass Slick's own moves through
 * BossWantsToTeleport.
 */
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiverCityHighFrontGate : RCHSLevel, IAmActOneContent
	{
		/// <summary>
		/// Compared against teleporter.TargetLevel to find the door into the courtyard.
		/// </summary>
		static readonly string InsideSchoolLevel = "levels\\rchs-courtyard";

		enum Scenarios : sbyte 
		{
			None = -1,
			ProtoSchool = 0,
			/// <summary>
			/// SlickRedux starts at 6 so its steps follow ProtoSchool's 0 to 5, letting
			/// ScenarioTick tell the two apart by range.
			/// </summary>
			SlickRedux = 6,
		}
		
		/// <summary>
		/// Set after Slick is spawned, so the spawn runs once.
		/// </summary>
		bool slickAppeared;
		/// <summary>
		/// Set once the attempt to start scenario 6 succeeds; after that, no further start attempts
		/// are made.
		/// </summary>
		bool slickTriggered;
		
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.RCHSCentral;
			}
		}

		public override bool IsOutdoors
		{
			get
			{
				return true;
			}
		}

		public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext)
		{
			// While a Slick that is a boss is in the level, players cannot leave into the
			// courtyard. Other teleporters follow the base rules.
			if (teleporter.TargetLevel == InsideSchoolLevel)
			{
				Slick actor = GetActor<Slick>(updateContext, true);
				if (actor != null && actor.IsBoss)
				{
					return false;
				}
			}
			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);
			// Only a Proto tag-along is placed here. It drops to the ground at its marker and
			// starts ProtoSchool at step 0.
			if (updateContext.GameState.storyProgress.tagAlong == TagAlong.Proto)
			{
				Proto proto = Proto.CreateTagAlong(updateContext, updateContext.GameState.currentLevel.positions[Symbols.Proto][0].position);
				proto.facingLeft = true;
				updateContext.GameState.actors.Add(proto);
				proto.MoveTryFallToGround(updateContext);
				SetScenarioIfNotStarted(updateContext, 0);
			}
		}

		public override bool AmbulatorWantsToTeleport(Ambulator ambulator, Teleporter teleporter, UpdateContext updateContext)
		{
			if (!BossWantsToTeleport<Slick>(ambulator, updateContext.GameState.storyProgress.slickDefeatedAtFrontGate, teleporter, updateContext))
			{
				return false;
			}
			return base.AmbulatorWantsToTeleport(ambulator, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
			StoryProgress storyProgress = updateContext.GameState.storyProgress;
			bool complete = storyProgress.ShouldSlickAppearAgain;
			// This runs before the spawn below, so a Slick spawned on this tick can only trigger
			// the scenario from the next tick onward.
			if (!slickTriggered && TryStartScenarioIfAnyPlayerWithinXRangeOf<Slick>(updateContext, 150, (sbyte)6))
			{
				slickTriggered = true;
			}
			if (!slickAppeared && (complete && LevelIsCleared(updateContext)))
			{
				Position position = updateContext.GameState.currentLevel.positions[Symbols.Slick][0].position;
				Slick slick = Slick.CreateBoss(updateContext, position, Team.Evil);
				updateContext.GameState.actors.Add(slick);
				FacingHelper.FaceBestCombatTarget(slick, updateContext);
				slickAppeared = true;
			}
		}

		public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
		{
			// During SlickRedux only Slick is in story mode; during ProtoSchool the base rules
			// decide.
			if (currentScenarioStep >= 6)
			{
				return owner is Slick && currentScenarioStep != -1;
			}
			return base.IsInStoryMode(updateContext, controller, owner);
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			// Every owner other than Proto is frozen with an empty input, and so is a
			// player-controlled Proto below step 100. Any other Proto goes on to the checks below.
			if ((currentScenarioStep < 100 && owner.IsPlayer) || !(owner is Proto))
			{
				nextInputState = 0;
				return true;
			}
			Character character = owner as Character;
			// At step 100 and above, a Proto that is a boss is also frozen. Otherwise control is
			// handed to the base implementation.
			if (currentScenarioStep >= 100 && character.IsBoss)
			{
				nextInputState = 0;
				return true;
			}
			return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0 && currentScenarioStep < 6)
			{
				return ProtoSchool(updateContext);
			}
			if (currentScenarioStep >= 6)
			{
				return SlickRedux(updateContext);
			}
			return -1;
		}

		/// <summary>
		/// Step 0 sends Proto toward the Slick marker, and step 1 waits for arrival and opens the
		/// gate. Step 2 waits for the gate to open. Steps 3 and 4 walk Proto to the nearest
		/// teleporter, where it is destroyed and the gate is closed. Step 5 waits for the gate to
		/// close. Leaving the switch ends the walk and updates the story flags.
		/// </summary>
		public sbyte ProtoSchool(UpdateContext updateContext)
		{
			Proto proto = GetActor<Proto>(updateContext, true);
			// Proto may be missing from step 4 on, since step 4 destroys it. Before that, a
			// missing Proto aborts the scenario.
			if (proto == null && currentScenarioStep < 4)
			{
				return -1;
			}
			Character playerToTalkTo = LevelBehaviour.GetFirstPlayer(updateContext);
			if (playerToTalkTo == null)
			{
				return -1;
			}
			switch (currentScenarioStep)
			{
			case 0:
			{
				cameraTarget = proto;
				proto.SetState<Ambulator.WalkingState>(updateContext, false);
				Position position = updateContext.GameState.currentLevel.positions[Symbols.Slick][0].position;
				StoryController storyControllerFor = GetStoryControllerFor(proto);
				storyControllerFor.MoveTo(updateContext, proto, position);
				return 1;
			}
			case 1:
			{
				StoryController storyControllerFor2 = GetStoryControllerFor(proto);
				if (!storyControllerFor2.DidArriveGuaranteed(updateContext, proto))
				{
					return 1;
				}
				// An IronGate actor must exist in this level; it is opened as soon as Proto
				// arrives.
				IronGate actor = GetActor<IronGate>(updateContext, true);
				actor.Open(updateContext);
				return 2;
			}
			case 2:
			{
				IronGate actor2 = GetActor<IronGate>(updateContext, true);
				if (!actor2.IsOpen)
				{
					return 2;
				}
				return 3;
			}
			case 3:
			{
				if (proto == null)
				{
					return 5;
				}
				StoryController storyControllerFor3 = GetStoryControllerFor(proto);
				// Waits for the story controller to report arrival before sending Proto on toward
				// the nearest teleporter target.
				if (storyControllerFor3.DidArriveGuaranteed(updateContext, proto))
				{
					Position targetPosition;
					NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, proto.position, out targetPosition);
					storyControllerFor3.MoveTo(updateContext, proto, targetPosition);
					return 4;
				}
				return 3;
			}
			case 4:
			{
				if (proto == null)
				{
					return 5;
				}
				Position targetPosition2;
				// The target is recomputed and MoveTo is reissued on every tick of step 4, not
				// only once.
				NavigationHelpers.TryGetNearestTeleporterNavigationTarget(updateContext, proto.position, out targetPosition2);
				StoryController storyControllerFor4 = GetStoryControllerFor(proto);
				storyControllerFor4.MoveTo(updateContext, proto, targetPosition2);
				if (storyControllerFor4.DidArriveGuaranteed(updateContext, proto))
				{
					IronGate actor3 = GetActor<IronGate>(updateContext, true);
					actor3.Close(updateContext);
					// Closing is requested and Proto is removed in the same tick; step 5 then
					// waits for the gate to finish closing.
					updateContext.Destroy(proto);
					return 5;
				}
				return 4;
			}
			case 5:
			{
				IronGate actor4 = GetActor<IronGate>(updateContext, true);
				if (!actor4.IsClosed)
				{
					return 5;
				}
				break;
			}
			}
			// Clearing tagAlong ends the Proto follow, and followedProtoToSchool records that this
			// walk happened.
			cameraTarget = null;
			updateContext.GameState.storyProgress.tagAlong = TagAlong.None;
			updateContext.GameState.storyProgress.followedProtoToSchool = true;
			// While meDefeated is false, random players get the matching Proto lines.
			if (!updateContext.GameState.storyProgress.meDefeated)
			{
				CueLinesToRandomPlayers(updateContext, new TagSet(new[]
				{
					Symbols.TagAlongProto,
					Symbols.MeNotDefeated
				}), null, true);
			}
			return -1;
		}

		public sbyte SlickRedux(UpdateContext updateContext)
		{
			Slick slick = GetActor<Slick>(updateContext, true);
			if (slick == null)
			{
				return -1;
			}
			Character player = LevelBehaviour.GetFirstPlayer(updateContext);
			if (player == null)
			{
				return -1;
			}
			// An interruption at any step skips the remaining dialogue and starts the fight.
			if (LevelBehaviour.WasInterrupted<Slick>(slick, updateContext))
			{
				FightHelper.StartBossFight(this, slick, updateContext);
				return -1;
			}
			switch (currentScenarioStep)
			{
			// Dialogue alternates: Slick speaks at step 6, the first player replies at 7, Slick
			// speaks again at 8 and the players reply at 9. Step 10 starts the fight once everyone
			// is done. Each step waits for the line before it.
			case 6:
			{
				cameraTarget = slick;
				updateContext.GameState.dialogue.Clear();
				slick.SetState<MortalHost.TalkingState>(updateContext, false);
				LevelBehaviour.CueLines<Slick>(updateContext, slick, new TagSet(new[]
				{
					Symbols.SlickRedux,
					Symbols.Entrance,
					Symbols.One
				}), player, true);
				return 7;
			}
			case 7:
			{
				if (LevelBehaviour.FinishedMyDialogue(slick, updateContext))
				{
					LevelBehaviour.CueLine<Character>(updateContext, player, new TagSet(new[]
					{
						Symbols.SlickRedux,
						Symbols.Entrance,
						Symbols.One,
						Symbols.Reply
					}), slick, true);
					return 8;
				}
				return 7;
			}
			case 8:
			{
				if (FinishedAllDialogue(updateContext))
				{
					LevelBehaviour.CueLine<Slick>(updateContext, slick, new TagSet(new[]
					{
						Symbols.SlickRedux,
						Symbols.Entrance,
						Symbols.Two
					}), player, true);
					return 9;
				}
				return 8;
			}
			case 9:
			{
				if (LevelBehaviour.FinishedMyDialogue(slick, updateContext))
				{
					// With two or more players, the final reply is tagged Many and given to random
					// players. With one player, it is tagged Single and spoken by that player.
					bool multiplePlayers = updateContext.players.Count > 1;
					TagSet tagSet = new TagSet(new[]
					{
						Symbols.SlickRedux,
						Symbols.Entrance,
						Symbols.Two,
						Symbols.Reply,
						multiplePlayers ? Symbols.Many : Symbols.Single
					});
					if (multiplePlayers)
					{
						CueLinesToRandomPlayers(updateContext, tagSet, slick, true);
					}
					else
					{
						LevelBehaviour.CueLine<Character>(updateContext, player, tagSet, slick, true);
					}
					return 10;
				}
				return 9;
			}
			case 10:
			{
				// FinishedAllDialogue waits for every speaker, not only Slick, so the fight starts
				// only after the players' replies end.
				if (FinishedAllDialogue(updateContext))
				{
					FightHelper.StartBossFight(this, slick, updateContext);
					return -1;
				}
				return 10;
			}
			default:
			{
				return -1;
			}
			}
		}
	}
}
