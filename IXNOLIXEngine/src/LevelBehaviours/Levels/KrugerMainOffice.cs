/*
 * Runs a one-time showdown cutscene with Merv in this office level, driven by the base behaviour's
 * scenario step counter. BeforeUpdate starts the scenario once a player comes near Merv.
 * ScenarioTick then calls MervShowdown each tick, which returns the step to run next. The steps
 * walk players into place, play dialogue, spawn Chris, a puppy and Wes at marked level positions,
 * launch every player past the right camera bound, and finally warp to the next level.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs.Animals;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
  class KrugerMainOffice : LevelBehaviour, IAmActTwoContent {
    enum Scenarios : sbyte {
      None = -1,
      MervShowdown
    }

    /// <summary>
    /// Set on the first MervShowdown tick so BeforeUpdate stops trying to start the scenario.
    /// Nothing shown here clears it, so the showdown starts at most once per instance.
    /// </summary>
    bool mervTriggered;

    public override MapDistrict District { get {
      return MapDistrict.MervilleCentral;
    } }

    public override void BeforeUpdate(UpdateContext updateContext) {
      base.BeforeUpdate(updateContext);

      // Until the showdown has run, each tick checks for a player within an X range of 100 of Merv
      // and starts the MervShowdown scenario if one is found.
      if (!mervTriggered) {
        TryStartScenarioIfAnyPlayerWithinXRangeOf<Merv>(updateContext, 100, (sbyte)Scenarios.MervShowdown);
      }
    }

    /// <summary>
    /// True only while a step is running (currentScenarioStep is not -1) and the owner is Wes,
    /// Chris or a player; any other owner gets false.
    /// </summary>
    public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner) {
      return (owner is Wes || owner is Chris || owner.IsPlayer) && (currentScenarioStep != -1);
    }

    /// <summary>
    /// Any non-negative step is handed to MervShowdown and its step number is returned; a step of
    /// -1 returns -1.
    /// </summary>
    public override sbyte ScenarioTick(UpdateContext updateContext) {
      if (currentScenarioStep >= 0)
        return MervShowdown(updateContext);

      return -1;
    }

    /// <summary>
    /// A teleporter aimed at the lobby level is refused. Any other teleporter destroys the player
    /// instead of moving them. Both cases return false.
    /// </summary>
    public override bool PlayerWantsToTeleport(Character player, Teleporter teleporter, UpdateContext updateContext) {
      if (teleporter.TargetLevel == "levels\\kruger-office-lobby")
        return false;

      updateContext.Destroy(player);
      return false;
    }

    /// <summary>
    /// Returning the current number, or breaking out to the final return, retries that step on the
    /// next tick. The scenario aborts with -1 if Merv or a first player is missing. mervTriggered
    /// is set before those checks, so BeforeUpdate does not retry an aborted start.
    /// </summary>
    public sbyte MervShowdown(UpdateContext updateContext) {
      mervTriggered = true;

      var merv = GetActor<Merv>(updateContext, true);
      if (merv == null)
        return -1;

      var player = GetFirstPlayer(updateContext);
      if (player == null)
        return -1;

      // Captured before the switch so that waiting cases that break out fall through and return
      // this same step.
      sbyte currentStep = currentScenarioStep;
      Pixel3D.TagSet dialogueTags;
      switch (currentStep) {
        case 0:
          // Player i is sent to fake spawn i, so the level needs at least as many FakeSpawn
          // entries as there are players.
          var fakeSpawns = updateContext.GameState.currentLevel.playerSpawns[Symbols.FakeSpawn];
          for (int i = 0; i < updateContext.players.Count; i++) {
            var p = updateContext.players[i];

            var sc = GetStoryControllerFor(p);
            sc.MoveTo(updateContext, p, fakeSpawns[i]);
          }
          return 1;

        case 1:
          // One player whose story controller has not reported arrival keeps the whole step at 1.
          foreach (var p in updateContext.players) {
            var sc = GetStoryControllerFor(p);
            if (!sc.DidArriveGuaranteed(updateContext, p))
              return 1;
          }

          foreach (var p in updateContext.players) {
            // Players standing on someone keep that state; everyone else is reset to standing, and
            // then each player turns to face Merv.
            if (!(p.CurrentState is Character.StandingOnSomeoneState))
              p.SetState<Character.StandingState>(updateContext);

            Navigation.NavigationHelpers.Face(p, merv);
          }

          return 2;

        case 2:
          FacingHelper.FaceClosestPlayerForStory(merv, updateContext);

          merv.SetState<Merv.AngryState>(updateContext);

          // Picks the variant by player count: one player adds Single, two or more add Many. The
          // next cue uses only the shared MervShowdown and One tags.
          dialogueTags = new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.One, updateContext.players.Count == 1 ? Symbols.Single : Symbols.Many);
          CueLines(updateContext, merv, dialogueTags, player, true);
          CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.One), player, true);
          return 3;

        case 3:
          // Like the later dialogue steps, this waits until every cued line has finished before
          // cueing the next set.
          if (FinishedAllDialogue(updateContext)) {
            merv.SetState<Merv.TalkingState>(updateContext);
            CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Two), player, true);
            return 4;
          }
          break;

        case 4:
          if (FinishedAllDialogue(updateContext)) {
            merv.SetState<Merv.IdleState>(updateContext);

            foreach (var p in updateContext.players)
              Navigation.NavigationHelpers.Face(p, merv);

            // Uses the same Single/Many choice as step 2, but cues player lines through
            // CueLinesToRandomPlayers with Merv as the listener.
            dialogueTags = new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Player, Symbols.One, updateContext.players.Count == 1 ? Symbols.Single : Symbols.Many);
            CueLinesToRandomPlayers(updateContext, dialogueTags, merv, true);
            CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Player, Symbols.One), merv, true);
            return 5;
          }
          break;

        case 5:
          if (FinishedAllDialogue(updateContext)) {
            // Neither this step nor step 6 checks the door for null, so the level must contain a
            // Door actor.
            var door = GetActor<Door>(updateContext, true);
            door.Open(updateContext);

            cameraTarget = door;
            return 6;
          }
          break;

        case 6:
          var realDoor = GetActor<Door>(updateContext, true);
          if (realDoor.IsOpen)
            return 7;

          break;

        case 7:
          if (FinishedAllDialogue(updateContext)) {
            // Chris flashes in at the first Door position and walks to the first Chris position.
            // Both position lists need at least one entry.
            var openedSpawn = updateContext.GameState.currentLevel.positions[Symbols.Door][0].position;
            var chris = Chris.Create(updateContext, openedSpawn, Chris.ChrisType.Story, ControllerType.Docile, Team.Evil);
            chris.SetState<MortalHost.FlashInState>(updateContext);
            var chrisMind = GetStoryControllerFor(chris);
            chrisMind.MoveTo(updateContext, chris, updateContext.GameState.currentLevel.positions[Symbols.Chris][0].position);
            updateContext.Spawn(chris);

            cameraTarget = chris;
            return 8;
          }
          break;

        case 8:
          var chrisToFace = GetActor<Chris>(updateContext, true);

          // Stays on step 8 while no Chris actor can be found.
          if (chrisToFace == null)
            return 8;

          Navigation.NavigationHelpers.Face(player, chrisToFace);

          CueLines(updateContext, player, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Player, Symbols.Two), chrisToFace, true);
          return 9;

        case 9:
          if (FinishedAllDialogue(updateContext)) {
            var chrisToCue = GetActor<Chris>(updateContext, true);

            CueLines(updateContext, chrisToCue, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Chris, Symbols.One), player, true);
            return 10;
          }
          break;

        case 10:
          if (FinishedAllDialogue(updateContext)) {
            merv.SetState<Merv.AngryState>(updateContext);
            cameraTarget = merv;

            CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Three), player, true);

            return 11;
          }
          break;

        case 11:
          if (FinishedAllDialogue(updateContext)) {
            merv.SetState<Merv.IdleState>(updateContext);

            var chrisSpoke = GetActor<Chris>(updateContext, true);
            CueLines(updateContext, chrisSpoke, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Chris, Symbols.Two), merv, true);
            cameraTarget = chrisSpoke;
            return 12;
          }
          break;

        case 12:
          if (FinishedAllDialogue(updateContext)) {
            var chrisHit = GetActor<Chris>(updateContext, true);

            // The puppy appears at Chris's X and Y, 10 lower on Z, facing the same way, with a
            // 6-frame white flash.
            var puppy = new Puppy(updateContext.Definitions.puppy);
            puppy.facingLeft = chrisHit.facingLeft;
            puppy.position = new Position(chrisHit.position.X, chrisHit.position.Y, chrisHit.position.Z - 10);
            puppy.whiteFlashFrames = 6;
            puppy.SetState<Ambulator.WalkingState>(updateContext);
            updateContext.Spawn(puppy);

            cameraTarget = puppy;
            return 13;
          }
          break;

        case 13:
          var puppyMoved = GetActor<Puppy>(updateContext, true);

          if (puppyMoved == null)
            return 13;

          var puppyController = GetStoryControllerFor(puppyMoved);
          puppyMoved.controller = puppyController;
          puppyController.MoveTo(updateContext, puppyMoved, updateContext.GameState.currentLevel.positions[Symbols.Puppy][0].position);

          merv.SetState<Merv.ShockedState>(updateContext);

          foreach (var p in updateContext.players)
            p.SpawnCharm(updateContext, CharmType.HighconFistGift3);

          CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Four), puppyMoved, true);
          return 14;

        case 14:
          var arrivedPuppy = GetActor<Puppy>(updateContext, true);
          var pc = GetStoryControllerFor(arrivedPuppy);

          // Waits for the puppy to arrive, then destroys it, moves Merv to ShockedEndState and
          // clears the camera target.
          if (!pc.DidArriveGuaranteed(updateContext, arrivedPuppy))
            return 14;

          updateContext.Destroy(arrivedPuppy);

          merv.SetState<Merv.ShockedEndState>(updateContext);
          merv.SpawnCharm(updateContext, CharmType.HolySymbol);

          cameraTarget = null;

          var chrisFinish1 = GetActor<Chris>(updateContext, true);

          player.DismissCharms(updateContext);

          CueLines(updateContext, player, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Player, Symbols.Three), chrisFinish1, true);
          CueLines(updateContext, chrisFinish1, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Chris, Symbols.Three), player, true);
          return 15;

        case 15:
          if (FinishedAllDialogue(updateContext)) {
            var chrisFinishHappy = GetActor<Chris>(updateContext, true);

            CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Five), chrisFinishHappy, true);

            merv.SetState<Merv.HappyState>(updateContext);
            merv.SpawnCharm(updateContext, CharmType.HighconFistGift1);

            foreach (var p in updateContext.players)
              Navigation.NavigationHelpers.Face(p, merv);

            return 16;
          }
          break;

        case 16:
          if (FinishedAllDialogue(updateContext)) {
            merv.SetState<Merv.HappyState>(updateContext);

            var openedSpawn = updateContext.GameState.currentLevel.positions[Symbols.Door][0].position;
            // Wes spawns as a boss on the evil team at the same door position Chris used. He
            // speaks to Merv and walks to the Wes position.
            var wes = Wes.CreateBoss(updateContext, openedSpawn, Team.Evil);
            wes.SetState<MortalHost.FlashInState>(updateContext);
            updateContext.Spawn(wes);

            cameraTarget = wes;

            var wm = GetStoryControllerFor(wes);
            CueLines(updateContext, wes, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Wes), merv, true);
            wm.MoveTo(updateContext, wes, updateContext.GameState.currentLevel.positions[Symbols.Wes][0].position);
            return 17;
          }
          break;

        case 17:
          var wesArrived = GetActor<Wes>(updateContext, true);

          if (wesArrived == null)
            return 21; //they already did the most of this until spawning the elephant stuff.  This just skips the extra unnecessary step of them running towards Merv.

          var wesController = GetStoryControllerFor(wesArrived);

          if (!wesController.DidArriveGuaranteed(updateContext, wesArrived))
            return 17;

          wesArrived.DismissCharms(updateContext);

          // Once Wes arrives, his charms are dismissed and he enters FakeElephantTuskState, whose
          // animation step 18 watches.
          wesArrived.SetState<Wes.FakeElephantTuskState>(updateContext);
          return 18;

        case 18:
          var wesThrowed = GetActor<Wes>(updateContext, true);

          if (wesThrowed == null)
            return 19;

          // Nothing happens until the ThrowRelease trigger fires on this tick, so the launch lines
          // up with that frame of Wes's animation.
          var tosses = wesThrowed.currentAnimation.TriggersThisTick();

          if (tosses != null && tosses.Contains(Symbols.ThrowRelease)) {
            merv.SetState<Merv.ScaredState>(updateContext);
            cameraTarget = GetActor<KrugerMainWindow>(updateContext, true);

            foreach (var p in updateContext.players) {
              // facingLeft is cleared first, so DirectionX on the next line is the same for every
              // player. Each player gets a horizontal speed of 2000, the Rolling animation and
              // StoryBallisticState.
              p.facingLeft = false;
              p.velocityX = new PackedVelocity(2000 * p.DirectionX);
              p.velocityY = PackedVelocity.ToReachHeight(25, -230);
              p.SetAnimation(new Pixel3D.TagSet(Symbols.Rolling), updateContext);
              p.SetState<Character.StoryBallisticState>(updateContext);
            }

            updateContext.PlayCueWorld(CueName.PunchSound, player);

            var wm = GetStoryControllerFor(wesThrowed);
            wm.MoveTo(updateContext, wesThrowed, updateContext.GameState.currentLevel.positions[Symbols.Jump][0].position);
            return 19;
          }
          break;

        case 19:
          int charactersDone = 0;

          foreach (var p in updateContext.players) {
            // Any player past X 165 breaks the window; the null-conditional skips the call when no
            // window is found.
            if (p.position.X > 165) {
              var window = GetActor<KrugerMainWindow>(updateContext, true);
              window?.ForceBreak(updateContext);
            }

            // A player is done once past cameraBounds.Right + 50; with a right bound of 400 that
            // means X > 450. Their horizontal speed is then reset. The count restarts at zero each
            // tick, so the step advances only when all players are past the line together.
            if (p.position.X > updateContext.GameState.currentLevel.cameraBounds.Right + 50) {
              charactersDone++;
              p.velocityX.Reset();
            }
          }

          if (charactersDone < updateContext.players.Count)
            return 19;

          cameraTarget = merv;
          return 20;

        case 20:
          var wesJump = GetActor<Wes>(updateContext, true);

          if (wesJump == null)
            return 21;

          // Wes walks to the Jump position set in step 18. He is then launched with speed 1024 and
          // the same vertical arc as the players.
          var wesController2 = GetStoryControllerFor(wesJump);

          if (!wesController2.DidArriveGuaranteed(updateContext, wesJump))
            return 20;

          wesJump.velocityX = new PackedVelocity(1024 * wesJump.DirectionX);
          wesJump.velocityY = PackedVelocity.ToReachHeight(25, -230);
          wesJump.SetAnimation(new Pixel3D.TagSet(Symbols.Rolling), updateContext);
          wesJump.SetState<Character.StoryBallisticState>(updateContext);
          updateContext.PlayCueWorld(CueName.JumpSound, wesJump);

          return 21;

        case 21:
          var wesFinish = GetActor<Wes>(updateContext, true);

          // Steps 21 and 22 both stop Wes once he passes the same right-bound + 50 line, because
          // step 21 can end while he is still flying.
          if (wesFinish != null && wesFinish.position.X > updateContext.GameState.currentLevel.cameraBounds.Right + 50) {
            wesFinish.velocityX.Reset();
          }

          // Holds until WaitFor(120) reports done, then cues Merv's closing lines and then
          // Chris's.
          if (!WaitFor(120))
            return 21;

          var chrisFinish = GetActor<Chris>(updateContext, true);
          CueLines(updateContext, merv, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Six), chrisFinish, true);
          CueLines(updateContext, chrisFinish, new Pixel3D.TagSet(Symbols.MervShowdown, Symbols.Chris, Symbols.Four), merv, true);
          return 22;

        case 22:
          var wesFinish2 = GetActor<Wes>(updateContext, true);

          if (wesFinish2 != null && wesFinish2.position.X > updateContext.GameState.currentLevel.cameraBounds.Right + 50) {
            wesFinish2.velocityX.Reset();
          }

          // Step 22 never advances; it keeps returning 22 and warps once all dialogue has
          // finished.
          if (FinishedAllDialogue(updateContext)) {
            WarpToNextLevel(updateContext);
          }

          return 22;

        default:
          return -1;
      }

      return currentStep;
    }
  }
}
