/*
 * Plays an ending cutscene built from three animation layers. BeginLevel builds a background, a
 * front row and the classroom border, and cues the EndingAlexRyan sentences. BeforeUpdate ticks
 * the background and front row and plays any sound cue the front row raises. AfterDraw paints
 * background, then front row offset by 55 on Y, then the border on top. The scene ends once all
 * dialogue has finished and the front row animation is done.
 */
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes
{
	class EndingAlexRyan : CutsceneBehaviour
	{
		AnimationPlayer background;
		AnimationPlayer frontRow;
		AnimationPlayer border;

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			background = new AnimationPlayer(updateContext.Definitions.cutsceneEndingAlexRyan.DefaultAnimation);
			frontRow = new AnimationPlayer(updateContext.Definitions.cutsceneEndingAlexRyan[new TagSet(Symbols.One)]);
			border = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomBorder)]);

			Engine.Levels.LevelBehaviour.CueSentences(updateContext, new TagSet(Symbols.EndingAlexRyan), false);
		}

		protected override bool IsCutsceneDone(UpdateContext updateContext)
		{
			return FinishedAllDialogue(updateContext) && frontRow.Done;
		}

		/// <summary>
		/// No background player is set here, so every visible layer comes from AfterDraw.
		/// </summary>
		protected override void SetCutscene(UpdateContext updateContext)
		{

		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			var cue = frontRow.CueThisTick();
			if(!string.IsNullOrWhiteSpace(cue))
				updateContext.PlayCueGlobal(cue, null);

			background.Tick();
			frontRow.Tick();
		}

		public override void AfterDraw(CustomDrawContext drawContext)
		{
			base.AfterDraw(drawContext);

			background.CurrentFrame.Draw(drawContext, Position.Zero, false);
			frontRow.CurrentFrame.Draw(drawContext, new Position(0, 55,0), false);
			border.CurrentFrame.Draw(drawContext, Position.Zero, false);
		}
	}
}
