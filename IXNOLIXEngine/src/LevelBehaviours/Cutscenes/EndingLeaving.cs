/*
 * Runs the final leaving scene with scrolling credits. BeginLevel builds the border and front row,
 * creates the engine ambient sound if there is none, counts the Credits strings for the current
 * language and seeds lineIndices. BeforeUpdate moves the credit block along Y and, every 10 pixels
 * past distanceTarget, appends the next index and drops the oldest until the strings run out. Any
 * button from the four players, or the end of the credits, calls CueExit. CueExit swaps in the
 * leaving animation and drops the engine sound. The scene is done when that animation finishes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using Common;

namespace IXNOLIX.Engine.LevelBehaviours.Cutscenes
{
	class EndingLeaving : CutsceneBehaviour, IAmbientSoundSource
	{
		const int MaxLines = 15;

		/// <summary>
		/// These are indices into the Credits strings, drawn from last to first. After ResetLines
		/// the list holds 17 entries, 0 to 16.
		/// </summary>
		readonly List<int> lineIndices = new List<int>(MaxLines);

		Position topLinePosition;

		int yDistanceTravelled;
		int distanceTarget;

		int stringCount;

		Language language;

		AnimationPlayer frontRow;
		AnimationPlayer border;
		bool exitCued;

		/// <summary>
		/// This sound is exposed through IAmbientSoundSource at the origin with no animation set.
		/// It is null after CueExit.
		/// </summary>
		AmbientSound engineAmbientSound;
		AmbientSound IAmbientSoundSource.AmbientSound { get { return engineAmbientSound; } }
		Position IAmbientSoundSource.Position { get { return Position.Zero; } }
		bool IAmbientSoundSource.FacingLeft { get { return false; } }
		AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);

			border = new AnimationPlayer(updateContext.Definitions.cutsceneEndingClassroom[new TagSet(Symbols.EndingClassroomBorder)]);
			frontRow = new AnimationPlayer(updateContext.Definitions.cutsceneEndingLeaving[new TagSet(Symbols.One)]);

			topLinePosition = new Position(-130, -125, 0);

			if(engineAmbientSound == null)
			{
				var cue = updateContext.Definitions.GetCue(CueName.EngineLoopForEndingSound, this);
				var sound = updateContext.Definitions.GetSound(cue, 0);
				engineAmbientSound = new AmbientSound(sound, -1, cue.volume, cue.pitch, cue.pan);
			}

			distanceTarget = 173;
			stringCount = updateContext.Definitions.GetStringCount(Symbols.Credits, updateContext.GameState.language);

			ResetLines(updateContext);
		}

		protected override void SetCutscene(UpdateContext updateContext)
		{
			updateContext.GameState.SetBackgroundPlayer(updateContext.Definitions.cutsceneEndingLeaving.DefaultAnimation);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			// The language is cached for DrawLines, which looks up credit strings with it.
			language = updateContext.GameState.language;

			var anyButtons = updateContext.AllPlayerInputs[0].AnythingWentDown()
				|| updateContext.AllPlayerInputs[1].AnythingWentDown()
				|| updateContext.AllPlayerInputs[2].AnythingWentDown()
				|| updateContext.AllPlayerInputs[3].AnythingWentDown();

			if (anyButtons)
				CueExit(updateContext);
			else if(IsCutsceneDone(updateContext) && !updateContext.GameState.HasPendingTeleport)
				OnTeleport(updateContext);

			border.Tick();
			TickWithCue(updateContext, ref frontRow);

			int targetPixel = 173;
			// Worked: Y starts at -125, so the first list step comes after 174 pixels travelled,
			// with Y at 49.
			if (updateContext.DutyCycle(5) && topLinePosition.Y < targetPixel)
			{
				topLinePosition.Y += 1;
				yDistanceTravelled += 1;
			}

			// Each step adds 10 to distanceTarget, pulls Y back 10 and removes index 0. Worked:
			// AddLines(1) makes the count 18, so the oldest entry is dropped and the count returns
			// to 17. Once the last index reaches stringCount nothing is added, the count stays 17
			// and the exit is cued.
			if (yDistanceTravelled > distanceTarget)
			{
				if (lineIndices.Count == 0)
				{
					CueExit(updateContext);
				}
				else if (lineIndices.Count > MaxLines)
				{
					AddLines(1);

					if (lineIndices.Count > MaxLines + 2)
					{

						distanceTarget += 10;
						topLinePosition.Y -= 10;

						lineIndices.RemoveAt(0);
					}
					else
					{
						CueExit(updateContext);
					}
				}
			}
		}

		private void CueExit(UpdateContext updateContext)
		{
			if(!exitCued)
			{
				engineAmbientSound = null;
				frontRow = new AnimationPlayer(updateContext.GameState.definitions.cutsceneEndingLeaving[new TagSet(Symbols.EndingLeaving)]);
				exitCued = true;
			}
		}

		protected override bool IsCutsceneDone(UpdateContext updateContext)
		{
			return exitCued && frontRow.Done;
		}

		public override void AfterDraw(CustomDrawContext drawContext)
		{
			base.AfterDraw(drawContext);

			frontRow.CurrentFrame.Draw(drawContext, Position.Zero, false);
			
			DrawLines(drawContext);

			border.CurrentFrame.Draw(drawContext, Position.Zero, false);
		}

		private void DrawLines(CustomDrawContext drawContext)
		{
			var position = topLinePosition;
			for (int i = lineIndices.Count - 1; i >= 0; i--)
			{
				// Y is negated for the rectangle. Each later entry is one font line further along,
				// so lineIndices[0] lands farthest from topLinePosition.
				var rect = new Rectangle(position.X, -position.Y + 4, 400, drawContext.defaultFont.LineSpacing);

				var stringIndex = lineIndices[i];

				// Indices at or past stringCount draw nothing but still take a line of space.
				// Lines starting with an asterisk are tinted ColumbiaBlue.
				if (stringIndex < stringCount)
				{
					var text = drawContext.definitions.GetIndexedString(Symbols.Credits, language, stringIndex);
					Color color = text.StartsWith("*") ? NESColors.ColumbiaBlue : NESColors.White;

					drawContext.DrawAlignedString(drawContext.defaultFont, text, rect, CustomDrawContext.Alignment.Center, color);
				}
			   

				position.Y += drawContext.defaultFont.LineSpacing;
			}
		}

		void ResetLines(UpdateContext updateContext)
		{
			lineIndices.Clear();
			lineIndices.Add(0);
			lineIndices.Add(1);

			AddLines(MaxLines);
		}

		void AddLines(int linesToAdd)
		{
			if (lineIndices.Count == 0)
				return;

			int lastIndex = lineIndices[lineIndices.Count - 1];

			// Adding stops only once the last index reaches stringCount. One call can still append
			// indices past the last string, and DrawLines leaves those blank.
			if (lastIndex >= stringCount)
				return;

			int nextIndex = lastIndex + 1;

			for (int i = 0; i < linesToAdd; i++)
				lineIndices.Add(nextIndex + i);
		}

		private static void TickWithCue(UpdateContext updateContext, ref AnimationPlayer animation)
		{
			var cue = animation.CueThisTick();
			if (!string.IsNullOrWhiteSpace(cue))
				updateContext.PlayCueGlobal(cue, null);

			animation.Tick();
		}
	}
}
