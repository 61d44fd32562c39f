/*
 * Seats the players in the sauna. Each player is put in a sauna state at a fixed position, the
 * steam animation drives the music cue, and the scene ends 60 frames after all dialogue finishes.
 * The behaviour ticks each player's animation itself and keeps the resulting motion in
 * positionDeltas instead of moving the players. AfterDraw then draws each player, with a shadow,
 * at position plus delta. When the level changes, every player is returned to its general state.
 * playersInSauna can be set before BeginLevel; otherwise it falls back to the current players.
 */
using System.Collections.Generic;
using Common;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes {
    internal class Sauna : CutsceneBehaviour, IRetainDialogue, IAmActOneContent {
        private AnimationPlayer steam;
        private int startedAt = -1;
        /// <summary>
        /// One accumulated offset per player slot, with four slots, indexed in step with
        /// playersInSauna.
        /// </summary>
        private readonly Position[] positionDeltas = new Position[4];
        public List<Character> playersInSauna;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn) {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            var steamAnimation = updateContext.Definitions.cutsceneSauna[Symbols.Steam];
            updateContext.GameState.SetMusicToCue(updateContext, updateContext.Definitions.cutsceneSauna.cue, steamAnimation);
            steam = new AnimationPlayer(steamAnimation);
            // A list assigned before BeginLevel is kept; only a null list is replaced.
            if (playersInSauna == null) {
                playersInSauna = updateContext.players;
            }

            for(var i = 0; i < playersInSauna.Count; i++) {
                playersInSauna[i].SetState<Character.SaunaState>(updateContext, false);
                // Players are spaced 40 units apart starting at x = -65, giving -65, -25, 15 and
                // 55 for four players.
                playersInSauna[i].position = new Position(-65 + 40 * i, 0, 22);
                // Deltas are reset so that motion from an earlier run is not carried over.
                positionDeltas[i] = Position.Zero;
            }
        }

        protected override bool IsCutsceneDone(UpdateContext updateContext) {
            // The 60-frame wait counts from startedAt, which BeforeUpdate sets when dialogue first
            // finishes.
            return updateContext.TimeElapsed(startedAt, 60);
        }

        public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour) {
            base.LevelWillChange(updateContext, nextLevelBehaviour);
            foreach (var player in playersInSauna) {
                player.GoToGeneralState(updateContext);
            }
        }

        protected override void SetCutscene(UpdateContext updateContext) {
            updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneSauna.DefaultAnimation);
        }

        public override void BeforeUpdate(UpdateContext updateContext) {
            base.BeforeUpdate(updateContext);
            steam.Tick();

            if (startedAt == -1 && FinishedAllDialogue(updateContext)) {
                startedAt = updateContext.GameState.frameCounter;
            }

            for (var i = 0; i < playersInSauna.Count; i++) {
                // Each player's animation is advanced here, and its movement for this frame is
                // added to the delta, so position itself stays unchanged.
                playersInSauna[i].currentAnimation.Tick();
                positionDeltas[i] += playersInSauna[i].currentAnimation.PositionDeltaThisTick();
            }
        }

        public override void AfterDraw(CustomDrawContext drawContext) {
            base.AfterDraw(drawContext);
            // Players are drawn only if the shadow sprite resolves; shadow layer 10 supplies the
            // same shadow for all of them.
            if (drawContext.definitions.characterShadow.shadowLayers[10].shadowSpriteRef.ResolveBestEffort(out var shadowSprite)) {
                for (var i = 0; i < playersInSauna.Count; i++) {
                    var player = playersInSauna[i];
                    var playerPosition = player.position + positionDeltas[i];
                    drawContext.DrawWorld(shadowSprite, playerPosition + player.CurrentFrame.shadowOffset, Color.White, false);
                    player.currentAnimation.CurrentFrame.Draw(drawContext, playerPosition, false);
                }
            }
        }
    }
}
