/*
 * Shows the newspaper ending. The background animation is chosen by the symbol of the game
 * winner's character type, and an Abobo layer is drawn over it. BeginLevel cues the
 * EndingNewspaper sentences and builds both players. BeforeUpdate ticks them and plays any sound
 * cue the background raises. The scene ends when dialogue has finished, the game state reports the
 * cutscene done playing, and DutyCycle(180) passes.
 */
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes
{
	class EndingNewspaper : CutsceneBehaviour
	{
		AnimationPlayer background;
		AnimationPlayer abobo;

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			CharacterType winnerCharacterType;
			updateContext.GameState.storyProgress.TryGetCharacterTypeForGameWinner(out winnerCharacterType);
			background = new AnimationPlayer(updateContext.Definitions.cutsceneEndingNewspaper[Definitions.GetSymbol(winnerCharacterType)]);
			abobo = new AnimationPlayer(updateContext.Definitions.cutsceneEndingNewspaper[new TagSet(Symbols.Abobo)]);

			Engine.Levels.LevelBehaviour.CueSentences(updateContext, new TagSet(Symbols.EndingNewspaper), false);
		}

		protected override void SetCutscene(UpdateContext updateContext)
		{
			updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneEndingNewspaper.DefaultAnimation);
		}

		protected override bool IsCutsceneDone(UpdateContext updateContext)
		{
			// All three conditions must hold on the same update, so the end waits for a tick where
			// DutyCycle(180) passes after the other two are true.
			return FinishedAllDialogue(updateContext) && updateContext.GameState.IsCutsceneDonePlaying && updateContext.DutyCycle(180);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			TickWithCue(updateContext, ref background);
			abobo.Tick();
		}

		public override void AfterDraw(CustomDrawContext drawContext)
		{
			base.AfterDraw(drawContext);

			background.CurrentFrame.Draw(drawContext, Position.Zero, false);
			abobo.CurrentFrame.Draw(drawContext, Position.Zero, false);
		}

		private static void TickWithCue(UpdateContext updateContext, ref AnimationPlayer animation)
		{
			// The cue is read before ticking, so a cue on the current frame plays before the
			// player advances.
			var cue = animation.CueThisTick();
			if (!string.IsNullOrWhiteSpace(cue))
				updateContext.PlayCueGlobal(cue, null);

			animation.Tick();
		}
	}
}
