/*
 * Builds debug palettes. ColorFromHSV converts hue, saturation and value into a Color, and
 * GetFillColors uses it to spread count colors over the hue circle and then shuffles them.
 */
using System;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine
{
	public static class DebugColors
	{
		/// <summary>
		/// Hue is in degrees. The sector 0..5 picks which channel gets chroma and which gets x. For
		/// example, hue 90 gives sector 1.5 and x = chroma * 0.5, so case 1 applies. Hue 360 or a
		/// negative hue falls through to Transparent.
		/// </summary>
		public static Color ColorFromHSV(float hue, float saturation, float value)
		{
		    var sector = hue / 60f;
		    var chroma = value * saturation;
		    var x = chroma * (1f - Math.Abs(sector % 2f - 1f));
		    var m = value - chroma;
		 
		    switch ((int)Math.Floor(sector))
		    {
		        case 0: return new Color(chroma + m, x + m, m);
		        case 1: return new Color(x + m, chroma + m, m);
		        case 2: return new Color(m, chroma + m, x + m);
		        case 3: return new Color(m, x + m, chroma + m);
		        case 4: return new Color(x + m, m, chroma + m);
		        case 5: return new Color(chroma + m, m, x + m);
		    }
		    return Color.Transparent;
		}

		public static Color[] GetFillColors(int count)
		{
			Color[] ret = new Color[count];

			// Colors come in rings of 11 hues. Each later ring shifts hue by part of a step and
			// dims the color. With count 22 there are 3 rings, and i = 13 gets saturation about
			// 0.87 and value about 0.83.
			var threadsPerRev = (count / 11) + 1;

			for(int i = 0; i < count; i++)
			{
				var phase = (float)(i % 11) / 11f + ((float)(i/11) / (float)(threadsPerRev) * (1/11f));
				var threadPhase = (float)(i / 11) / (float)threadsPerRev;
				ret[i] = ColorFromHSV(phase * 360f, 0.8f + threadPhase * 0.2f, 1f - threadPhase * 0.5f);
			}

			// The fixed seed gives the same shuffled order on every call with the same count.
			Random r = new Random(0);

			for (int i = 0; i < ret.Length; i++)
			{
				int swap = r.Next(i, ret.Length);
				var c = ret[i];
				ret[i] = ret[swap];
				ret[swap] = c;
			}

			return ret;
		}
	}
}
