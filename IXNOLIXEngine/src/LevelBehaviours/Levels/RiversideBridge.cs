/*
 * Street level behaviour that runs a scripted scene when Proto is present. At night, if the story
 * says Proto should appear, BeginLevel makes Proto the tag-along before the base start runs, then
 * records whether a Proto actor exists. BeforeUpdate starts the ProtoAppeared scenario from that
 * flag, and ScenarioTick advances it one step per tick through ProtoAppeared. GetStoryModeControl
 * zeroes the input of every non-civilian character, except that Proto gets normal control back
 * from step 2.
 */
using Common;
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	internal class RiversideBridge : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District => MapDistrict.SticksvilleCentral;

		/// <summary>
		/// Scenario step values; the later steps are written as offsets from ProtoAppeared (+1,
		/// +2).
		/// </summary>
		private enum Scenarios : sbyte
		{
			None = -1,
			ProtoAppeared = 0
		}
		
		#region Level.cs Refactor Transition

		public override bool IsOutdoors => true;
		public override bool IsStreet => true;
		public override bool IsOnProtoPath => true;

		#endregion
		
		/// <summary>
		/// True when BeginLevel found Proto, false again once ProtoAppeared finds him gone; it
		/// gates whether BeforeUpdate starts the scenario.
		/// </summary>
		private bool protoIsOnScreen;
		
		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			// Always have proto with the player if it's night when they get here.
			if (updateContext.GameState.storyProgress.clock.IsNight 
				&& updateContext.GameState.storyProgress.ShouldProtoAppear)
				updateContext.GameState.storyProgress.tagAlong = TagAlong.Proto;
			
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			if (GetActor<Proto>(updateContext) != null)
				protoIsOnScreen = true;
		}

		public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState)
		{
			// After Proto has spawned in, override everyone's movement except for his.
			if (currentScenarioStep >= (sbyte) Scenarios.ProtoAppeared + 2
			    && owner is Proto)
				return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);

			// Civilians always keep base control; any other team gets a zeroed input state and
			// true.
			if (owner.team == Team.Civilian) 
				return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
			else
			{
				nextInputState = 0;
				return true;
			}
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if (protoIsOnScreen)
				SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ProtoAppeared);
		}

		/// <summary>
		/// ProtoAppeared is the only scenario, so any non-negative step is handed to it, and -1
		/// means none is running.
		/// </summary>
		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
				return ProtoAppeared(updateContext);

			return (sbyte) Scenarios.None;
		}

		/// <summary>
		/// Returns the next step, or -1 to end. Step 0 clears dialogue, aims the camera at Proto,
		/// and gives each player an OhNo charm and a yelp. It then cues tag-along lines, tagged
		/// Escaped if Proto escaped, and moves to 1. Step 1 waits for all dialogue to finish before
		/// moving to 2. Step 2 holds there.
		/// </summary>
		public sbyte ProtoAppeared(UpdateContext updateContext)
		{
			Character player = GetFirstPlayer(updateContext);
			// With no player the scenario ends at once.
			if (player == null)
				return -1;

			Proto proto = GetActor<Proto>(updateContext);

			if (proto == null)
			{
				// proto vanished!
				protoIsOnScreen = false;
				// Dropping the camera target keeps the camera from following a missing actor.
				cameraTarget = null;
				return -1;
			}

			switch (currentScenarioStep)
			{
				case 0:
				{
					updateContext.GameState.dialogue.Clear();
					cameraTarget = proto;

					foreach (Character character in updateContext.players)
					{
						character.SpawnCharm(updateContext, CharmType.OhNo);
						updateContext.PlayCueWorld(CueName.YelpSound, character);
					}
					
					TagSet tags;
					if (updateContext.GameState.storyProgress.protoEscaped)
						tags = new TagSet(Symbols.TagAlongProto, Symbols.Escaped);
					else
						tags = new TagSet(Symbols.TagAlongProto);
					
					CueLinesToRandomPlayers(updateContext, tags);
					return (sbyte) Scenarios.ProtoAppeared + 1;
				}
				case 1:
				{
					if (FinishedAllDialogue(updateContext))
						return (sbyte) Scenarios.ProtoAppeared + 2;
					
					return (sbyte) Scenarios.ProtoAppeared + 1;
				}
				case (sbyte) Scenarios.ProtoAppeared + 2:
					return (sbyte) Scenarios.ProtoAppeared + 2;
			}
			// Any unexpected step ends the scenario.
			return -1;
		}
	}
}
