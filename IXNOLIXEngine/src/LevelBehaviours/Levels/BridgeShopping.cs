/*
 * Scripts the bridge shopping street with two scenarios chosen by ScenarioTick from the step
 * ranges in Scenarios: an Alexis encounter and a camera shot of Proto. BeforeUpdate starts them:
 * it queues the Proto scenario once Proto exists, and spawns Alexis and Vixens when a player nears
 * the milk crate in the right story window. Each scenario method returns the next step, or -1 to
 * end. Below the ProtoAppeared step, Alexis and Vixens get no input.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using static IXNOLIX.Engine.Actors.Ambulator;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Controllers;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Galaxy.Api;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.UI.Helpers;

internal class BridgeShopping : LevelBehaviour, IAmActOneContent {
    /// <summary>
    /// These are latches set in BeforeUpdate, so each trigger fires at most once for this behaviour
    /// instance, even if its condition stays true.
    /// </summary>
    bool alexisAppeared, protoAppeared;

    public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, InputState lastInputState,
        out InputState nextInputState) {
        // This covers every step below 5, including None (-1). So Vixen and Alexis stand still
        // both before the encounter starts and throughout it, while other actors fall through to
        // the base control.
        if (this.currentScenarioStep < (sbyte)Scenarios.ProtoAppeared) {
            if (owner is Vixen || owner is Alexis) {
                nextInputState = InputState.None;
                return true;
            }
        }
        return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
    }

    /// <summary>
    /// The values are step numbers. Steps 0 to 4 belong to the Alexis encounter and 5 upward to the
    /// Proto shot, which is how ScenarioTick picks a method.
    /// </summary>
    enum Scenarios : sbyte {
        None = -1,
        AlexisEncounter = 0,
        ProtoAppeared = 5,
    }

    public override sbyte ScenarioTick(UpdateContext updateContext) {
        if (currentScenarioStep >= (sbyte)Scenarios.AlexisEncounter && currentScenarioStep < (sbyte)Scenarios.ProtoAppeared) {
            return AlexisEncounter(updateContext);
        }
        else if (currentScenarioStep >= (sbyte)Scenarios.ProtoAppeared) {
            return ProtoAppeared(updateContext);
        }
        return -1;
    }


    public sbyte AlexisEncounter(UpdateContext updateContext) {
        // Returning -1 when Alexis or the first player is missing ends the scenario without
        // setting sawAlexisAtMall.
        Alexis alexis = GetActor<Alexis>(updateContext, true);

        if (alexis == null) return -1;
        Character firstPlayer = GetFirstPlayer(updateContext);
        if (firstPlayer == null) return -1;
        switch (currentScenarioStep) {
            case (sbyte)Scenarios.AlexisEncounter:
                cameraTarget = alexis;
                alexis.SetState<TalkingState>(updateContext, false);
                TagSet tags = new TagSet(Symbols.AlexisEncounter,
                    Symbols.Alexis,
                    Symbols.One,
                    Symbols.Player);
                CueLines(updateContext, alexis, tags, firstPlayer, true);
                return (sbyte)Scenarios.AlexisEncounter + 1;
            case (sbyte)Scenarios.AlexisEncounter + 1:
                // Steps 1 to 3 each wait until the current speaker finishes. An interruption of
                // Alexis or a Vixen at step 1 or 2 jumps straight to step 4, skipping the rest of
                // the talk.
                if (!FinishedMyDialogue(alexis, updateContext) && !WasAnyoneInterrupted(updateContext)) {
                    return (sbyte)Scenarios.AlexisEncounter + 1;
                }
                if (WasAnyoneInterrupted(updateContext)) {
                    return (sbyte)Scenarios.AlexisEncounter + 4;
                }
                tags = updateContext.players.Count > 1 ? new TagSet(Symbols.AlexisEncounter, Symbols.Player, Symbols.Many) : new TagSet(Symbols.AlexisEncounter, Symbols.Player, Symbols.Single);
                CueLines(updateContext, firstPlayer, tags, alexis, true);
                return (sbyte)Scenarios.AlexisEncounter + 2;
            case (sbyte)Scenarios.AlexisEncounter + 2:
                if (!FinishedMyDialogue(firstPlayer, updateContext) && !WasAnyoneInterrupted(updateContext)) {
                    return (sbyte)Scenarios.AlexisEncounter + 2;
                }
                if (WasAnyoneInterrupted(updateContext)) {
                    return (sbyte)Scenarios.AlexisEncounter + 4;
                }
                
                tags = new TagSet(Symbols.AlexisEncounter,
                   Symbols.Alexis,
                   Symbols.Two);
                
                CueLines(updateContext, alexis, tags, firstPlayer, true);
                cameraTarget = null;
                return (sbyte)Scenarios.AlexisEncounter + 3;
            case (sbyte)Scenarios.AlexisEncounter + 3:
                if (!FinishedMyDialogue(alexis, updateContext) && !WasAnyoneInterrupted(updateContext)) {
                    return (sbyte)Scenarios.AlexisEncounter + 3;
                }
                return (sbyte)Scenarios.AlexisEncounter + 4;
            case (sbyte)Scenarios.AlexisEncounter + 4:
                StartBossFight(alexis, updateContext);
                break;
        }
        // This is reached only after step 4 breaks out of the switch, so the flag is set once the
        // fight starts.
        updateContext.GameState.storyProgress.sawAlexisAtMall = true;
        return -1;

    }

    /// <summary>
    /// Only non-player Alexis and Vixen characters are checked, and the first one found interrupted
    /// returns true.
    /// </summary>
    static bool WasAnyoneInterrupted(UpdateContext updateContext) {
        foreach (var actor in updateContext.GameState.actors) {
            if (actor is Character c && !c.IsPlayer) {
                if (c is Alexis or Vixen) {
                    if (WasInterrupted<Character>(c, updateContext)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    void StartBossFight(Alexis alexis, UpdateContext updateContext) {
        cameraTarget = null;
        ClearMyDialogue(alexis, updateContext);
        // A BlockPushSpark is spawned on Alexis only if she was interrupted, before she flashes
        // out and every Vixen is set back to idle.
        if (WasInterrupted(alexis, updateContext)) {
            updateContext.Spawn(BlockPushSpark.Create(updateContext, alexis));
        }
        alexis.FlashOut(updateContext);
        foreach (var actor in updateContext.GameState.actors) {
            if (actor is Vixen) {
                actor.SetState<Ambulator.IdleState>(updateContext, false);
            }
        }
    }

    public sbyte ProtoAppeared(UpdateContext updateContext) {
        Character firstPlayer = GetFirstPlayer(updateContext);
        if (firstPlayer == null) return -1;
        Proto proto = GetActor<Proto>(updateContext, true);

        // If Proto is gone, the camera is released and the scenario ends at once.
        if (proto == null) {
            cameraTarget = null;
            return -1;
        }
        // show proto...
        switch (currentScenarioStep) {
            case (sbyte)Scenarios.ProtoAppeared:
                // Step 5 only points the camera at Proto. Step 6 then keeps returning 6 until
                // WaitFor(90) reports done, after which the camera is freed.
                cameraTarget = proto;
                return (sbyte)Scenarios.ProtoAppeared + 1;
            case (sbyte)Scenarios.ProtoAppeared + 1:
                if (!WaitFor(90)) {
                    return (sbyte)Scenarios.ProtoAppeared + 1;
                }
                break;

        }


        cameraTarget = null;
        return -1;
    }


    public override IXNOLIX.Engine.LevelBehaviours.MapDistrict District => MapDistrict.SticksvilleCentral;
    public override bool IsOutdoors => true;
    public override bool IsOnProtoPath => true;
    public override bool IsStreet => true;

    public override void BeginLevel(UpdateContext updateContext, IXNOLIX.Engine.Levels.Level previousLevel, string targetSpawn) {
        base.BeginLevel(updateContext, previousLevel, targetSpawn);
        // The milk crate is destroyed on entry unless arrivedAtCyndisHouse is set, so the crate
        // that triggers the Alexis encounter exists only after that point in the story.
        bool milkOutside = updateContext.GameState.storyProgress.arrivedAtCyndisHouse;
        if (!milkOutside) {
            MilkCrate milkCrate = GetActor<MilkCrate>(updateContext, true);
            if (milkCrate != null) updateContext.Destroy(milkCrate);
        }
        BeginLevelSpawnCleanup(updateContext);
    }
    public override void BeforeUpdate(UpdateContext updateContext) {
        base.BeforeUpdate(updateContext);
        // The encounter is ready only between arrivedAtCyndisHouse and deliveredMilk, and only if
        // Alexis has not been seen yet.
        bool alexisEncounterReady =updateContext.GameState.storyProgress.arrivedAtCyndisHouse && !updateContext.GameState.storyProgress.deliveredMilk && !updateContext.GameState.storyProgress.sawAlexisAtMall;
        if (!protoAppeared) {
            Proto proto = GetActor<Proto>(updateContext, true);
            if (proto != null) {
                SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ProtoAppeared);
                protoAppeared = true;
            }
        }
        if (!alexisAppeared) {
            if (alexisEncounterReady) {
                // Alexis spawns at the first position tagged Alexis in the level, so that list
                // needs at least one entry while the encounter is ready.
                Position otherAlexisPosition = updateContext.GameState.currentLevel.positions[Symbols.Alexis][0].position;

                // The spawn happens only on the tick the encounter starts, when a player comes
                // within 150 on X of the milk crate.
                if (TryStartScenarioIfAnyPlayerWithinXRangeOf<MilkCrate>(updateContext, 150, (sbyte)Scenarios.AlexisEncounter)) {

                    Alexis alexis = Alexis.CreateBoss(updateContext, otherAlexisPosition, Team.Evil);
                    alexis.SetState<FlashInState>(updateContext, false);

                    updateContext.GameState.actors.Add(alexis);
                    FacingHelper.FaceBestCombatTarget(alexis, updateContext);
                    foreach (var pos in updateContext.GameState.currentLevel.positions[Symbols.Vixen]) {
                        Vixen vixen = Vixen.Create(updateContext, pos.position, ControllerType.Combat, Team.Evil);
                        // Each Vixen faces Alexis's spawn point: a Vixen at X 200 with Alexis at X
                        // 120 gets facingLeft true.
                        vixen.facingLeft = vixen.position.X > otherAlexisPosition.X;
                        updateContext.GameState.actors.Add(vixen);
                        vixen.SetState<FlashInState>(updateContext, false);
                    }
                    alexisAppeared = true;
                }
            }
        }
    }
}
