/*
 * Plays the closing sequence. A centred uppercase line that does not expire is queued as dialogue.
 * A background and a border then loop while a small state machine moves from a timed hold, to a
 * bikes animation, to a hand animation that brings in lightning. BeforeUpdate advances the stage
 * and its animations each frame, and AfterDraw draws only the layers that stage needs, between the
 * background and the border. intervalTimer marks when the current timed wait began. The cutscene
 * counts as done only after OnTeleport sets the shared story flag that BeginLevel clears.
 */
using System;
using Pixel3D.Animations;
using Microsoft.Xna.Framework.Content;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.LevelBehaviours.Cutscenes;
using IXNOLIX.Engine.Levels;
using Common;
using fwd.rollback;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    internal class EndingCredits : CutsceneBehaviour {
        /// <summary>
        /// Stages run in declaration order. BeforeUpdate only ever moves forward, and Lightning is
        /// the final stage.
        /// </summary>
        enum SceneState {
            TheEnd,
            Bikes,
            Hand,
            Lightning
        }

        private AnimationPlayer background;
        private AnimationPlayer bikes;
        private AnimationPlayer hand;
        private AnimationPlayer lightning;
        private AnimationPlayer lightningHand;
        private AnimationPlayer border;
        private SceneState state;
        private bool drawHand;
        /// <summary>
        /// -1 means no start frame has been recorded yet; the first BeforeUpdate stores the current
        /// frame counter here.
        /// </summary>
        private int intervalTimer = -1;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, String targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            background = new AnimationPlayer(updateContext.Definitions.cutsceneEndingCredits.DefaultAnimation);
            bikes = new AnimationPlayer(updateContext.Definitions.cutsceneEndingCredits[new TagSet(Symbols.EndingCreditsBikes)]);
            hand = new AnimationPlayer(updateContext.Definitions.cutsceneEndingCredits[new TagSet(Symbols.EndingCreditsHand)]);
            lightning = new AnimationPlayer(updateContext.Definitions.cutsceneEndingCredits[new TagSet(Symbols.EndingCreditsLightning)]);
            lightningHand = new AnimationPlayer(updateContext.Definitions.cutsceneEndingCredits[new TagSet(Symbols.EndingCreditsLightningHand)]);
            border = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomBorder)]);
            // Cleared so that IsCutsceneDone stays false until OnTeleport sets it again, even if
            // an earlier run left it true.
            updateContext.GameState.storyProgress.lastCutscenePlayed = false;
            var line = updateContext.Definitions.GetSingleStringUppercase(Symbols.TheEnd, updateContext.Language);
            // The line is marked not to expire, so it stays up through the hold and the bikes
            // until the Hand stage clears the dialogue at hand frame 7.
            var dialog = new Dialogue {
                name = updateContext.Definitions.levelTextLeft,
                line = line,
                suffix = updateContext.Definitions.levelTextRight,
                ignoreIfLineLastSpoken = false,
                nameIsInLine = true,
                expires = false,
                addPeriod = false,
                addQuotes = false,
                centred = true
            };
            updateContext.GameState.dialogue.Add(dialog);
        }

        protected override void SetCutscene(UpdateContext updateContext) {
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            // Background and border tick every frame in every stage, so they keep moving across
            // all of them.
            background.Tick();
            border.Tick();
            // The start frame is filled in lazily, because the field initialiser can't read the
            // frame counter.
            if (intervalTimer == -1) {
                intervalTimer = updateContext.GameState.frameCounter;
            }
            switch (state) {
                case SceneState.TheEnd:
                    // wait 3 seconds, then go to bikes
                    if (updateContext.TimeElapsed(intervalTimer, 180)) {
                        state = SceneState.Bikes;
                        intervalTimer = updateContext.GameState.frameCounter;
                    }
                    break;
                case SceneState.Bikes:
                    // The stage changes on the frame bikes reports Done, without ticking it again,
                    // and the music is turned off at the same moment.
                    if (bikes.Done) {
                        state = SceneState.Hand;
                        updateContext.GameState.SetMusicToOff();
                        break;
                    }
                    TickWithCue(updateContext, ref bikes);
                    break;
                case SceneState.Hand:
                    // wait 3 seconds, then go to hand
                    if (!updateContext.TimeElapsed(intervalTimer, 180)) {
                        // This hold is measured from intervalTimer, which was last reset when
                        // Bikes began, so time spent in Bikes counts toward it; the hand stays
                        // hidden until the hold ends.
                        drawHand = false;
                        break;
                    }
                    drawHand = true;
                    // Once hand reaches frame 7 the stage changes and the dialogue is cleared.
                    // From then on the Lightning stage uses plain Tick, so cues on frame 7 and
                    // later are never played.
                    if (hand.frame == 7) {
                        state = SceneState.Lightning;
                        intervalTimer = updateContext.GameState.frameCounter;
                        updateContext.GameState.dialogue.Clear();
                        break;
                    }
                    TickWithCue(updateContext, ref hand);
                    // Lightning starts advancing only once hand is at frame 5 or later, checked
                    // after hand has ticked this frame. AfterDraw uses the same threshold, so
                    // lightning is drawn exactly while it is moving.
                    if (hand.frame >= 5) {
                        TickWithCue(updateContext, ref lightning);
                    }
                    break;
                case SceneState.Lightning:
                    // All three layers tick here without playing cues. lightningHand was never
                    // ticked before this stage, so it starts from its first frame now.
                    hand.Tick();
                    lightning.Tick();
                    lightningHand.Tick();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reads the cue for the current frame before advancing, so the sound belongs to the frame
        /// that was just shown; empty or whitespace cues are skipped.
        /// </summary>
        private static void TickWithCue(UpdateContext updateContext, ref AnimationPlayer animation) {
            string bikesCue = animation.CueThisTick();
            if (!String.IsNullOrWhiteSpace(bikesCue)) {
                updateContext.PlayCueGlobal(bikesCue, null);
            }
            animation.Tick();
        }

        public override void OnTeleport(UpdateContext updateContext) {
            base.OnTeleport(updateContext);
            updateContext.GameState.storyProgress.lastCutscenePlayed = true;
        }

        /// <summary>
        /// Layers are drawn back to front: background, then the stage's layers, then the border on
        /// top.
        /// </summary>
        public override void AfterDraw(CustomDrawContext drawContext) {
            base.AfterDraw(drawContext);
            background.CurrentFrame.Draw(drawContext, Position.Zero, false);
            switch (state) {
                case SceneState.TheEnd:
                    break;
                case SceneState.Bikes:
                    bikes.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    break;
                case SceneState.Hand:
                    // Lightning sits behind the hand and appears from hand frame 5, the same frame
                    // at which BeforeUpdate starts ticking it.
                    if (hand.frame >= 5) {
                        lightning.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    }
                    if (drawHand) {
                        hand.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    }
                    break;
                case SceneState.Lightning:
                    // lightningHand and lightning each stop drawing once Done, but hand is always
                    // drawn in this stage.
                    if (!lightningHand.Done) {
                        lightningHand.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    }
                    if (!lightning.Done) {
                        lightning.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    }
                    hand.CurrentFrame.Draw(drawContext, Position.Zero, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            border.CurrentFrame.Draw(drawContext, Position.Zero, false);
        }

        /// <summary>
        /// Only OnTeleport ends this cutscene; nothing in the stage machine sets the flag.
        /// </summary>
        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            return updateContext.GameState.storyProgress.lastCutscenePlayed;
        }
    }
}
