/*
 * Scrolls a credits roll drawn before the background. A list of line codes is seeded when the
 * level begins. Negative codes stand for a blank line, the game title or a "starring" heading, and
 * other codes pick a backer name. Updates move the roll one pixel at a time on DutyCycle(5)
 * frames. Each time the travelled distance passes a target, the newest line is appended and the
 * oldest is dropped, so the list length stays at MaxLines.
 */
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using Microsoft.Xna.Framework;
using Common;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    class MovieTheatre : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.FlatironsEast; } }
        /// <summary>
        /// Four header entries plus ten random backers from ResetLines; BeforeUpdate adds one and
        /// removes one, which keeps this count.
        /// </summary>
        const int MaxLines = 14;
        private readonly List<int> lineIndices = new List<int>(MaxLines);
        private Pixel3D.Position topLinePosition;
        private int yDistanceTravelled;
        private int distanceTarget;

        public override void DynamicSpawnTick(UpdateContext updateContext)
        {
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            ResetLines(updateContext);
            topLinePosition = new Pixel3D.Position(-195, -15, 0);
            distanceTarget = 143;
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            if (updateContext.DutyCycle(5))
            {
                if (topLinePosition.Y < 129)
                {
                    topLinePosition.Y++;
                    yDistanceTravelled++;
                }
            }
            // Y starts at -15, so the first swap comes after 144 steps: Y reaches 129, travel is
            // 144 and passes 143. The target then rises to 153 and Y drops back to 119, so each
            // later swap takes another 10 steps.
            if (yDistanceTravelled > distanceTarget)
            {
                distanceTarget += 10;
                topLinePosition.Y -= 10;
                AddLines(updateContext, 1);
                lineIndices.RemoveAt(0);
            }
        }

        public override void BeforeBackgroundDraw(CustomDrawContext drawContext)
        {
            DrawLines(drawContext);
        }

        private void DrawLines(CustomDrawContext drawContext)
        {
            var drawPosition = topLinePosition;
            // Walks from the newest entry to the oldest. Each earlier entry sits one line spacing
            // further along Y, and the negated rectangle top places it higher, so index 0 is the
            // top line that BeforeUpdate removes.
            for (int i = lineIndices.Count - 1; i >= 0; i--)
            {
                var textArea = new Rectangle(drawPosition.X, -drawPosition.Y + 4, 400, drawContext.defaultFont.LineSpacing);
                string line;
                switch (lineIndices[i])
                {
                    case -1:
                        line = string.Empty;
                        break;
                    case -2:
                        line = drawContext.definitions.GetSingleString(Symbols.GameTitle, drawContext.localSettings.language);
                        break;
                    case -3:
                        line = drawContext.definitions.GetSingleString(Symbols.Starring, drawContext.localSettings.language);
                        break;
                    default:
                        // The unsigned cast makes negative codes fail the same bound check as
                        // too-large ones, so any other value draws a fixed fallback name.
                        line = (uint)lineIndices[i] < BackerStrings.backers.Length ? BackerStrings.backers[lineIndices[i]] : "Offen Bywone";
                        break;
                }
                // A line that fails to draw is logged with its text, and the remaining lines still
                // draw.
                try
                {
                    drawContext.DrawAlignedString(drawContext.defaultFont, line, textArea, CustomDrawContext.Alignment.Center, NESColors.White);
                }
                catch (Exception)
                {
                    Log.Current.Fatal("Contact backer who wrote this: " + line);
                }
                drawPosition.Y += drawContext.defaultFont.LineSpacing;
            }
        }

        private void ResetLines(UpdateContext updateContext)
        {
            lineIndices.Clear();
            lineIndices.Add(-2);
            lineIndices.Add(-1);
            lineIndices.Add(-3);
            lineIndices.Add(-1);
            AddLines(updateContext, MaxLines - 4);
        }

        private void AddLines(UpdateContext updateContext, int linesToAdd)
        {
            for (int i = 0; i < linesToAdd; i++)
            {
                lineIndices.Add(updateContext.random.Next(0, BackerStrings.backers.Length));
            }
        }
    }
}
