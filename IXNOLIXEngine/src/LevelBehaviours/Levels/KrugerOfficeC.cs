/*
 * Stages a one-time Harrier appearance. When a player crosses a trigger line, a CrumpleZone actor
 * is activated, marked windows break partway through its animation and the screen flashes white on
 * two frames. Once the crumple zone is gone, hidden actors are revealed. The story flag
 * harrierAppearedOnLevelC limits the event to one run, and BeginLevel uses it to load a revisited
 * level already in its exploded layout.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Obstacles;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
  class KrugerOfficeC : KrugerOfficeLevel, IFullScreenEffect, IAmActTwoContent {
    enum Scenarios : sbyte {
      None = -1,
      HarrierAppearance
    }

    CrumpleZone crumpleZone;
    /// <summary>
    /// True from the trigger tick until the scenario ends; it gates both the white flash and story
    /// mode.
    /// </summary>
    bool inScene;

    public override MapDistrict District { get {
      return MapDistrict.MervilleCentral;
    } }

    public void DrawFullScreenEffect(Camera camera, CustomDrawContext context, IXNOLIXGameState readOnlyGameState, IDrawSmoothProvider sp) {
      if (!inScene)
        return;
      if (crumpleZone == null)
        return;

      // Fills the whole camera display with white on frames 13 and 15 only; step 0 starts breaking
      // windows from frame 14.
      if (crumpleZone.currentAnimation.frame == 13 || crumpleZone.currentAnimation.frame == 15) {
        var b = camera.DisplayBounds;
        context.DrawFilledRectangle(new Vector2(b.X, b.Y), new Vector2(b.Width, b.Height), Color.White, 0f);
      }
    }

    public override bool TryGetShimPosition(int i, Shim shim, out Position position) {
      if (crumpleZone != null) {
        // Shims tagged 3 are disabled in two cases: the zone is idle with its animation done, or
        // it is exploding with its animation still playing. When crumpleZone is null, every shim
        // reports its own position.
        if (
          (!crumpleZone.IsExploding && crumpleZone.currentAnimation.Done) ||
          (crumpleZone.IsExploding && !crumpleZone.currentAnimation.Done)
        ) {
          if (shim.tag == 3) {
            position = Position.Zero;
            return false;
          }
        }
      }

      position = shim.Position;
      return true;
    }

    public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
      base.BeginLevel(updateContext, previousLevel, targetSpawn);

      updateContext.GameState.fullScreenEffect = this;

      crumpleZone = GetActor<CrumpleZone>(updateContext, true);

      var storyProgress = updateContext.GameState.storyProgress;
      // On a return visit the flag is already set, so the level goes straight to its exploded
      // state with firstTime false, which destroys the marked windows.
      if (storyProgress.harrierAppearedOnLevelC) {
        SetAsExploded(updateContext, false);
      }

      BeginLevelSpawnCleanup(updateContext);
    }

    public override void BeforeUpdate(UpdateContext updateContext) {
      base.BeforeUpdate(updateContext);

      // Refreshed every tick; once this lookup yields null, step 0 of HarrierAppearance finishes
      // the scene.
      crumpleZone = GetActor<CrumpleZone>(updateContext, true);

      if (!updateContext.GameState.storyProgress.harrierAppearedOnLevelC && AtLeastOnePlayerInTriggerArea(updateContext)) {
        SetScenario(updateContext, (sbyte)Scenarios.HarrierAppearance);
        updateContext.GameState.storyProgress.harrierAppearedOnLevelC = true;
        inScene = true;
      }
    }

    /// <summary>
    /// Removes the crumple zone directly from the actors list. It destroys marked windows only on a
    /// return visit, then makes every HideableActor except the CameraTarget visible and active.
    /// </summary>
    void SetAsExploded(UpdateContext updateContext, bool firstTime) {
      if (crumpleZone != null)
        updateContext.GameState.actors.Remove(crumpleZone);

      if (!firstTime)
        RemoveWindows(updateContext);

      foreach (var actor in updateContext.GameState.actors) {
        if (actor is CameraTarget)
          continue;

        var hActor = actor as HideableActor;
        if (hActor != null) {
          hActor.visible = true;
          hActor.active = true;
        }
      }
    }

    /// <summary>
    /// A KrugerWindow counts when it sits exactly on a level thing that has the Appear property. It
    /// is broken if firstTime is set and destroyed otherwise. Non-window actors give null, so the
    /// comparison is false.
    /// </summary>
    static void RemoveWindows(UpdateContext updateContext, bool firstTime = false) {
      foreach (var thing in updateContext.GameState.currentLevel.things) {
        if (thing.properties.ContainsKey(Symbols.Appear)) {
          foreach (var actor in updateContext.GameState.actors) {
            var window = actor as KrugerWindow;

            if (window?.position == thing.Position) {
              if (firstTime) {
                window.ForceBreak(updateContext);
              } else {
                updateContext.Destroy(actor);
              }
            }
          }
        }
      }
    }

    static bool AtLeastOnePlayerInTriggerArea(UpdateContext updateContext) {
      foreach (var player in updateContext.players) {
        // The trigger area is everything right of X = -375; one player there is enough.
        if (player.position.X > -375)
          return true;
      }

      return false;
    }

    public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner) {
      // Every owner, not only players, is in story mode while the scene runs.
      return inScene;
    }

    public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState, out InputState nextInputState) {
      // we don't allow any control.
      nextInputState = 0;
      return true;
    }

    public override sbyte ScenarioTick(UpdateContext updateContext) {
      if (currentScenarioStep >= 0)
        return HarrierAppearance(updateContext);

      return -1;
    }

    /// <summary>
    /// The only step, 0, repeats while the crumple zone exists: it activates the zone if it is not
    /// exploding, otherwise breaks windows once the frame passes 13. When the zone is gone, it
    /// reveals actors, releases the camera, records the frame counter and returns -1.
    /// </summary>
    public sbyte HarrierAppearance(UpdateContext updateContext) {
      sbyte currentStep = currentScenarioStep;
      switch (currentStep) {
        case 0:
          cameraTarget = GetActor<CameraTarget>(updateContext, true);

          if (crumpleZone != null) {
            if (!crumpleZone.IsExploding) {
              crumpleZone.Activate(updateContext);
            } else {
              var f = crumpleZone.currentAnimation.frame;
              if (f > 13)
                RemoveWindows(updateContext, true);
            }

            return 0;
          }

          SetAsExploded(updateContext, true);
          inScene = false;
          cameraTarget = null;
          lastHarrierAppearedAt = updateContext.GameState.frameCounter;
          return -1;
      }

      return -1;
    }
  }
}
