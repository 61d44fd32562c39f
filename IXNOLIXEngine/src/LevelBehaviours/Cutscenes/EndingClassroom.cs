/*
 * Plays a scrolling classroom ending with five animation layers, four of which slide along X while
 * the border stays fixed and is drawn last. Each BeforeUpdate ticks every layer and adds one to a
 * layer's offset whenever that layer's DutyCycle check passes. AfterDraw subtracts those offsets
 * from fixed start positions. The first sentences are cued in BeginLevel and the second set once
 * dialogue has finished and DutyCycle(300) passes.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes
{
	class EndingClassroom : CutsceneBehaviour
	{
		int backgroundX;
		int backRowX;
		int middleRowX;
		int frontRowX;

		AnimationPlayer background;
		AnimationPlayer border;
		AnimationPlayer backRow;
		AnimationPlayer middleRow;
		AnimationPlayer frontRow;

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			background = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom.DefaultAnimation);
			border = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomBorder)]);
			backRow = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomBackRow)]);
			middleRow = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomMiddleRow)]);
			frontRow = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomFrontRow)]);

			Engine.Levels.LevelBehaviour.CueSentences(updateContext, new TagSet(Symbols.EndingClassroom, Symbols.One), false);
		}

		protected override void SetCutscene(UpdateContext updateContext)
		{
			
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			background.Tick();
			border.Tick();
			backRow.Tick();
			middleRow.Tick();
			frontRow.Tick();

			// Each layer uses its own DutyCycle argument (2, 4, 18, 28), so the layers drift at
			// different speeds. Only the front row offset decides when the scene ends.
			if(updateContext.DutyCycle(2))
				frontRowX += 1;

			if (updateContext.DutyCycle(4))
				middleRowX += 1;

			if (updateContext.DutyCycle(18))
				backRowX += 1;

			if (updateContext.DutyCycle(28))
				backgroundX += 1;

			if (FinishedAllDialogue(updateContext) && updateContext.DutyCycle(300))
				Engine.Levels.LevelBehaviour.CueSentences(updateContext, new TagSet(Symbols.EndingClassroom, Symbols.Two), false);
		}

		protected override bool IsCutsceneDone(UpdateContext updateContext)
		{
			// The scene ends when frontRowX reaches 531. At that point the front row is drawn at x
			// 275 - 531 = -256.
			return frontRowX > 530;
		}

		public override void AfterDraw(CustomDrawContext drawContext)
		{
			base.AfterDraw(drawContext);
			
			background.CurrentFrame.Draw(drawContext, new Position(-backgroundX, 29, 0), false);
			backRow.CurrentFrame.Draw(drawContext, new Position(100-backRowX, 33, 0), false);
			middleRow.CurrentFrame.Draw(drawContext, new Position(225-middleRowX, 30, 0), false);
			frontRow.CurrentFrame.Draw(drawContext, new Position(275-frontRowX, 29, 0), false);
			border.CurrentFrame.Draw(drawContext, Position.Zero, false);
		}
	}
}
