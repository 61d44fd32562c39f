/*
 * Maintains a per-column danger map: one byte header plus five byte planes of equal stride,
 * holding for each X column the earliest danger start tick, the lowest and highest Y offset, the
 * latest end tick, and direction flags. Callers size the memory with BytesToAllocate, align it
 * with AlignUp, clear it with Initialize, then merge predicted hazards in through Write
 * (FillDangerBuffer gathers them from the actors). MinkowskiExpansion then widens each column by
 * the victim's body width, so that later queries can treat the victim as a single point. Walk, the
 * crossing-bounds methods and WillAvoidDanger read the map to choose or test movement, and
 * Render/RenderFlags draw it.
 */
using Pixel3D;
using System;
using System.Linq;
using Common;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.AI
{
	/// <summary>
	/// Result of Walk: the nearest safe column found on each side of the start, plus how many
	/// columns on that side held danger coming toward the walker.
	/// </summary>
	public struct WalkLeftRight
	{
		public WalkInfo left;
		public WalkInfo right;

		/// <summary>
		/// Both sides share one position with no bad pixels, so SafePositionX returns positionX
		/// whichever side it picks.
		/// </summary>
		public static WalkLeftRight GetSafeDefault(int positionX)
		{
			var WalkInfo = new WalkInfo
			{
				positionX = positionX,
				badDirectionPixels = 0,
				safe = true
			};

			return new WalkLeftRight
			{
				left = WalkInfo,
				right = WalkInfo
			};
		}

		public static WalkLeftRight GetUnsafeDefault(int positionX)
		{
			var WalkInfo = new WalkInfo
			{
				positionX = positionX,
				badDirectionPixels = 0,
				safe = false
			};

			return new WalkLeftRight
			{
				left = WalkInfo,
				right = WalkInfo
			};
		}

		/// <summary>
		/// True when at least one direction reached a safe column.
		/// </summary>
		public bool IsSafe
		{
			get
			{
				return left.safe || right.safe;
			}
		}

		/// <summary>
		/// Prefers the right side unless the left is also safe and crosses strictly fewer
		/// bad-direction columns, so a tie goes right; when neither side is safe the left position
		/// is returned.
		/// </summary>
		public int SafePositionX
		{
			get
			{
				if (right.safe)
				{
					if (left.safe && left.badDirectionPixels < right.badDirectionPixels)
						return left.positionX;
					return right.positionX;
				}
				return left.positionX;
			}
		}
	};

	public static class DangerBuffer
	{
		[System.Runtime.InteropServices.DllImport("msvcrt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static unsafe extern void* memset(void* dest, int c, UIntPtr count);

		/// <summary>
		/// Five byte planes of size bytes each, 16 bytes ahead of them for the header, and 15 spare
		/// bytes so that AlignUp can move the start onto a 16-byte boundary and still fit.
		/// </summary>
		public static int BytesToAllocate(int size)
		{
			return 5 * size + 16 + 15;
		}

		/// <summary>
		/// Advances to the next multiple of 16: an address ending in 3 moves forward 13 bytes, and
		/// one already ending in 0 moves by (16 - 0) &amp; 15 = 0.
		/// </summary>
		public static unsafe byte* AlignUp(byte* buffer)
		{
			return buffer + ((16 - ((int)buffer & 15)) & 15);
		}

		/// <summary>
		/// Must run before any Write or query; stride equals the initial width and stays fixed, so
		/// the plane offsets stay valid after MinkowskiExpansion narrows width.
		/// </summary>
		public static unsafe void Initialize(byte* dangerBuffer, Range rangeX, int y)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;
			int size = rangeX.Size;

			dangerBufferInfo[0].x = rangeX.start;
			dangerBufferInfo[0].y = y;
			dangerBufferInfo[0].width = size;
			dangerBufferInfo[0].stride = size;

			// 2 * size bytes set to 0xFF cover the start-time and min-Y planes, so 255 marks "no
			// danger" and the min comparisons in Write start from the top.
			memset(dangerBuffer + sizeof(DangerBufferInfo), 0xFF, (UIntPtr)(size * sizeof(short)));
			// Starts 2 * size bytes in and clears the max-Y, end-time and flag planes; this also
			// clears the 0x80 data bit that HasData reads.
			memset((short*)(dangerBuffer + sizeof(DangerBufferInfo)) + size, 0, (UIntPtr)(size * (sizeof(short) + sizeof(byte))));
		}

		/// <summary>
		/// Reports whether Write has touched any column since Initialize, by testing the 0x80 bit
		/// that Write sets on the first flag byte.
		/// </summary>
		public static unsafe bool HasData(byte* dangerBuffer)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			// Skipping 4 * stride bytes from the first plane lands on the fifth plane, which holds
			// the flags.
			byte* flagsBuffer = (byte*)((int*)(dangerBuffer + sizeof(DangerBufferInfo)) + dangerBufferInfo[0].stride);

			return ((*flagsBuffer & 0x80) != 0);
		}

		/// <summary>
		/// Replaces each column with the union of the deltaX columns starting at it (min of starts,
		/// max of ends, OR of flags). Afterwards column i stands for a victim position whose body
		/// span [victimStartX, victimEndX) overlaps any of those columns. The work is done in
		/// place; this is sound because column i is written only after it is read, and later
		/// windows read only columns above i.
		/// </summary>
		public static unsafe void MinkowskiExpansion(byte* dangerBuffer, int victimStartX, int victimEndX)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimes = dangerBuffer + sizeof(DangerBufferInfo);
			byte* startY = startTimes + dangerBufferInfo[0].stride;
			byte* endY = startY + dangerBufferInfo[0].stride;
			byte* endTimes = endY + dangerBufferInfo[0].stride;
			byte* flags = endTimes + dangerBufferInfo[0].stride;

			int deltaX = victimEndX - victimStartX;

			// A width of 10 with deltaX 3 leaves 8 columns, since a 3-wide body fits in 8
			// positions; shifting x by victimStartX makes column i's world X the body origin
			// rather than the body's left edge.
			dangerBufferInfo[0].width -= (deltaX - 1);
			dangerBufferInfo[0].x -= victimStartX;

			for (int i = 0; i < dangerBufferInfo[0].width; ++i)
			{
				byte startTime = 255, startYW0 = 255, endTime = 0, endYW0 = 0, flags2 = 0;

				for (int j = 0; j < deltaX; ++j)
				{
					int k = i + j;
					if (startTimes[k] < startTime)
						startTime = startTimes[k];
					if (startY[k] < startYW0)
						startYW0 = startY[k];
					if (endY[k] > endYW0)
						endYW0 = endY[k];
					if (endTimes[k] > endTime)
						endTime = endTimes[k];
					flags2 |= flags[k];
				}

				startTimes[i] = startTime;
				startY[i] = startYW0;
				endY[i] = endYW0;
				endTimes[i] = endTime;
				flags[i] = flags2;
			}
		}

		/// <summary>
		/// Walks from startX toward one end at the given speed and returns the world box covering
		/// every column whose danger window contains the tick at which the walker arrives there.
		/// </summary>
		public static unsafe Bounds GetCrossingBounds(byte* dangerBuffer, int startX, Fraction speed, int direction)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			int endIndex = direction < 0 ? -1 : dangerBufferInfo[0].width;

			int localStartX = startX - dangerBufferInfo[0].x;
			// A start outside the buffer sets the loop start to its end value, so the loop never
			// runs and the inverted initial box is returned.
			if (localStartX < 0 || localStartX >= dangerBufferInfo[0].width)
				localStartX = endIndex;

			// The box starts inverted (start past end on both axes), so the first accepted column
			// sets every edge and an empty result stays recognisably empty.
			var bounds = new Bounds(dangerBufferInfo[0].width + 1, -1, 256, -1);

			for (int x = localStartX; x != endIndex; x += direction)
			{
				int distance = Math.Abs(x - localStartX);

				// Distance from the start is turned into an arrival tick through speed; a column
				// only counts if that tick falls in [start, end).
				int t = speed.InverseMultiplyTruncate(distance);
				if (t < startTimePixels[x] || t >= endTimePixels[x])
					continue;

				if (x < bounds.startX)
					bounds.startX = x;
				if (x + 1 > bounds.endX)
					bounds.endX = x + 1;
				if (minYW0Pixels[x] < bounds.startY)
					bounds.startY = minYW0Pixels[x];
				if (maxYW0Pixels[x] > bounds.endY)
					bounds.endY = maxYW0Pixels[x];
			}

			// Converts the local column and Y offsets back to world coordinates, including for the
			// empty box.
			bounds.startX += dangerBufferInfo[0].x;
			bounds.endX += dangerBufferInfo[0].x;
			bounds.startY += dangerBufferInfo[0].y;
			bounds.endY += dangerBufferInfo[0].y;

			return bounds;
		}

		/// <summary>
		/// For a walker that does not move in X: returns the danger at its own column, with the X
		/// slots holding the start and end ticks and the Y slots holding world Y, or
		/// InfiniteInverse when the column is outside the buffer or holds no danger.
		/// </summary>
		public static unsafe Bounds GetPerpendicularCrossingBounds(byte* dangerBuffer, int startX)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			int localStartX = startX - dangerBufferInfo[0].x;
			if (localStartX < 0 || localStartX >= dangerBufferInfo[0].width || startTimePixels[localStartX] == 255)
				return Bounds.InfiniteInverse;

			return new Bounds(startTimePixels[localStartX], endTimePixels[localStartX], minYW0Pixels[localStartX] + dangerBufferInfo[0].y, maxYW0Pixels[localStartX] + dangerBufferInfo[0].y);
		}

		/// <summary>
		/// Scans from startX leftward and then rightward for the closest column whose danger is
		/// over or out of reach, stopping early at a danger the walker would hit before it ends.
		/// ignoreAboveYW0 excludes danger whose lowest point lies above that Y, and
		/// ignoreBeforeTick counts any danger ending by then as over. The walk on each side goes at
		/// least as far as the target, so a safe spot is sought past it.
		/// </summary>
		public static unsafe WalkLeftRight Walk(byte* dangerBuffer, int ignoreAboveYW0, int ignoreBeforeTick, int startX, Fraction speedX, int previousGoalX, int? targetX)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			// Both inputs become local so they can be compared with plane values and column
			// indices.
			ignoreAboveYW0 -= dangerBufferInfo[0].y;
			startX -= dangerBufferInfo[0].x;

			int firstDangerPixel = startX.Clamp(0, dangerBufferInfo[0].width - 1);
			// A zero speed gives no usable arrival time, so one pixel per tick is assumed.
			if (speedX.numerator == 0)
				speedX = new Fraction(1, 1);

			int previousGoalPixel = previousGoalX - dangerBufferInfo[0].x;
			// Columns between the start and the previous goal are judged exactly; beyond that
			// span, timing gets one tick of slack either way. With start 10 and previous goal 4,
			// the slack applies to columns 3 and lower and 11 and higher.
			int firstLessSafe = Math.Min(firstDangerPixel, previousGoalPixel);
			int lastLessSafe = Math.Max(firstDangerPixel, previousGoalPixel);

			int firstGoalPixel, lastGoalPixel;
			// With a target, the search on each side must pass the target before a safe column may
			// end it; without one, the first safe column ends it.
			if (targetX != null)
			{
				int targetPixelX = targetX.Value - dangerBufferInfo[0].x;
				firstGoalPixel = Math.Min(firstDangerPixel, targetPixelX);
				lastGoalPixel = Math.Max(firstDangerPixel, targetPixelX);
			}
			else
			{
				firstGoalPixel = firstDangerPixel;
				lastGoalPixel = firstDangerPixel;
			}

			WalkInfo left = new WalkInfo();

			int pixel, xDistance, maxTime, minTime2, maxTime2;

			// The distance is measured from the unclamped start, so a walker outside the buffer
			// still has its true travel time counted.
			for (pixel = firstDangerPixel; pixel >= 0; --pixel)
			{
				xDistance = Math.Abs(startX - pixel);
				maxTime = speedX.InverseMultiplyTruncate(xDistance);

				if (pixel < firstLessSafe)
				{
					minTime2 = maxTime - 1;
					maxTime2 = maxTime + 1;
				}
				else
				{
					minTime2 = maxTime;
					maxTime2 = maxTime;
				}

				// Safe when the danger ends by the later of ignoreBeforeTick and the
				// (slack-reduced) arrival tick, or when its lowest Y lies above the ignored
				// height.
				if (endTimePixels[pixel] <= Math.Max(ignoreBeforeTick, minTime2) || minYW0Pixels[pixel] > ignoreAboveYW0)
				{
					left.safe = true;
					left.positionX = pixel;

					// Keeps scanning past safe columns until the goal span is covered, so
					// positionX ends at the farthest safe column reached up to that point.
					if (pixel <= firstGoalPixel)
						break;
				}
				else
				{
					// Arriving at or after the danger has begun means the walker would be caught
					// here, so nothing beyond this column can be reached.
					if (maxTime2 >= startTimePixels[pixel])
						break;

					// Only the two direction bits are compared, so the 0x80 data bit on the first
					// column does not spoil the match; a value of 3 (both directions) never
					// counts.
					if ((flagsPixels[pixel] & 3) == (byte)DangerFlags.FromLeft) // From left
						++left.badDirectionPixels;
				}
			}

			// A side that found no safe column keeps positionX 0, which becomes the buffer's left
			// edge in world X.
			left.positionX += dangerBufferInfo[0].x;

			WalkInfo right = new WalkInfo();

			for (pixel = firstDangerPixel; pixel < dangerBufferInfo[0].width; ++pixel)
			{
				xDistance = Math.Abs(startX - pixel);
				maxTime = speedX.InverseMultiplyTruncate(xDistance);

				int minTime;
				int maxTime3;
				if (pixel > lastLessSafe)
				{
					minTime = maxTime - 1;
					maxTime3 = maxTime + 1;
				}
				else
				{
					minTime = maxTime;
					maxTime3 = maxTime;
				}

				if (endTimePixels[pixel] <= Math.Max(ignoreBeforeTick, minTime) || minYW0Pixels[pixel] > ignoreAboveYW0)
				{
					right.safe = true;
					right.positionX = pixel;

					if (pixel >= lastGoalPixel)
						break;
				}
				else
				{
					if (maxTime3 >= startTimePixels[pixel])
						break;

					if ((flagsPixels[pixel] & 3) == (byte)DangerFlags.FromRight) // From right
						++right.badDirectionPixels;
				}
			}
			right.positionX += dangerBufferInfo[0].x;

			return new WalkLeftRight()
			{
				left = left,
				right = right
			};
		}

		/// <summary>
		/// Tests a straight move from startX to endX taking time ticks, with arrival at each column
		/// linearly interpolated, against each column's danger window widened by timeSlop on both
		/// sides.
		/// </summary>
		public static unsafe bool WillAvoidDanger(byte* dangerBuffer, int startX, int endX, int time, int timeSlop)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			int localStart = startX - dangerBufferInfo[0].x;
			int localEnd = endX - dangerBufferInfo[0].x;
			int startIndex = localStart.Clamp(0, dangerBufferInfo[0].width - 1);
			int endIndex = localEnd.Clamp(0, dangerBufferInfo[0].width - 1);
			int direction = Math.Sign(endIndex - startIndex);

			// When both ends clamp to the same column, only that column's emptiness decides.
			if (direction == 0)
			{
				return startTimePixels[endIndex] == 255; // Check infinity
			}

			// Interpolation uses the unclamped span: moving 10 columns in 20 ticks reaches a
			// column 5 away at tick 20 * 5 / 10 = 10.
			int cols_d = Math.Abs(localEnd - localStart);
			for (int x = startIndex; x != endIndex; x += direction)
			{
				if (startTimePixels[x] == 255) // Infinity
					continue;

				int xDistance = Math.Abs(x - localStart);
				int timeToConsumePixels = time * xDistance / cols_d;

				// Returns false as soon as one column's widened window contains the arrival tick.
				if (startTimePixels[x] - timeSlop <= timeToConsumePixels && timeToConsumePixels < endTimePixels[x] + timeSlop)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Columns outside the buffer report no flags; inside, the raw byte is returned, including
		/// the 0x80 data bit on the first column.
		/// </summary>
		public static unsafe DangerFlags GetFlags(byte* dangerBuffer, int x)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			x -= dangerBufferInfo[0].x;

			if (x < 0 || x >= dangerBufferInfo[0].width)
				return (DangerFlags)0;

			return (DangerFlags)flagsPixels[x];
		}

		/// <summary>
		/// Returns 255, the "no danger" value, for columns outside the buffer.
		/// </summary>
		public static unsafe byte GetDangerStartTime(byte* dangerBuffer, int x)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			x -= dangerBufferInfo[0].x;

			if (x < 0 || x >= dangerBufferInfo[0].width)
				return 255;

			return startTimePixels[x];
		}

		/// <summary>
		/// Draws each column holding danger as a vertical line over its Y span, coloured by start
		/// or end tick; a drawFrame of zero or more shows only columns whose danger is active on
		/// that tick.
		/// </summary>
		public static unsafe void Render(byte* dangerBuffer, int z, VoxelRenderer voxelRenderer, bool drawEndTime, int drawFrame)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			// Y offsets are stored relative to header y, so w rebases them for drawing at depth z.
			var w = (dangerBufferInfo[0].y - z);

			for (int x = 0; x < dangerBufferInfo[0].width; ++x)
			{
				if (startTimePixels[x] == 0xFF)
					continue;

				if (drawFrame >= 0 && (drawFrame < startTimePixels[x] || drawFrame >= endTimePixels[x]))
					continue;

				var color = ColorGradientExtension.GetColorFromGradient(ColorGradientExtension.dangerZoneGradient, drawEndTime ? endTimePixels[x] : startTimePixels[x]);
				// maxYW0 is an exclusive bound, hence the minus one for the last drawn row.
				voxelRenderer.DrawLine(new Position(x + dangerBufferInfo[0].x, w + minYW0Pixels[x], z), new Position(x + dangerBufferInfo[0].x, w + maxYW0Pixels[x] - 1, z), color);
			}
		}

		/// <summary>
		/// Draws one pixel per column: faint black with no direction bits, cyan for FromLeft,
		/// magenta for FromRight, white when both are set, tinted toward red when IsJump is set.
		/// </summary>
		public static unsafe void RenderFlags(byte* dangerBuffer, int z, VoxelRenderer voxelRenderer)
		{
			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			int stride = dangerBufferInfo[0].stride;

			var w = (dangerBufferInfo[0].y - z);

			for (int x = 0; x < dangerBufferInfo[0].width; ++x)
			{
				var flags = (DangerFlags)(flagsPixels[x] & 3);

				Microsoft.Xna.Framework.Color color;
				switch (flags)
				{
					case 0:
						{
							color = Microsoft.Xna.Framework.Color.Black * 0.2f;
							break;
						}
					case DangerFlags.FromLeft:
						{
							color = Microsoft.Xna.Framework.Color.Cyan;
							break;
						}
					case DangerFlags.FromRight:
						{
							color = Microsoft.Xna.Framework.Color.Magenta;
							break;
						}

					default:
						color = Microsoft.Xna.Framework.Color.White;
						break;
				}

				if ((flagsPixels[x] & (int)DangerFlags.IsJump) != 0)
				{
					color = Microsoft.Xna.Framework.Color.Lerp(color, Microsoft.Xna.Framework.Color.Red, 0.25f);
				}

				voxelRenderer.DrawPixel(new Position(dangerBufferInfo[0].x + x, w, z), color);
			}
		}

		/// <summary>
		/// Facing left means the threat comes toward the victim from the right.
		/// </summary>
		public static DangerFlags FlagForDirection(bool facingLeft)
		{
			return facingLeft ? DangerFlags.FromRight : DangerFlags.FromLeft;
		}

		/// <summary>
		/// Negative direction maps to FromRight, positive to FromLeft, and zero to no flag.
		/// </summary>
		public static DangerFlags FlagForDirection(int direction)
		{
			switch (Math.Sign(direction))
			{
				case -1:
					return DangerFlags.FromRight;

				case 1:
					return DangerFlags.FromLeft;
			}
			return (DangerFlags)0;
		}

		/// <summary>
		/// Merges one hazard into every column of boundsW0 (world space, exclusive ends): start
		/// tick and min Y take the minimum, end tick and max Y the maximum, and flags are ORed.
		/// Each column therefore holds an envelope over all hazards written to it, not separate
		/// intervals.
		/// </summary>
		public static unsafe void Write(byte* dangerBuffer, Bounds boundsW0, int startTime, int endTime, DangerFlags flags, int? sourceX = null)
		{
			// 255 is the "no danger" marker, so hazards starting then or later are dropped; other
			// times are clamped into the 0..255 byte range.
			if (startTime >= 255)
				return;

			if (startTime < 0)
				startTime = 0;

			// A reversed window collapses to zero length at startTime.
			if (endTime < startTime)
				endTime = startTime;

			if (endTime > 255)
				endTime = 255;

			var dangerBufferInfo = (DangerBufferInfo*)dangerBuffer;

			byte* startTimePixels = dangerBuffer + sizeof(DangerBufferInfo);
			byte* minYW0Pixels = startTimePixels + dangerBufferInfo[0].stride;
			byte* maxYW0Pixels = minYW0Pixels + dangerBufferInfo[0].stride;
			byte* endTimePixels = maxYW0Pixels + dangerBufferInfo[0].stride;
			byte* flagsPixels = endTimePixels + dangerBufferInfo[0].stride;

			// Hazards wholly below the header y, or starting 255 or more above it, cannot be
			// stored as byte offsets and are skipped.
			if (boundsW0.endY <= dangerBufferInfo[0].y)
				return;

			if (boundsW0.startY >= dangerBufferInfo[0].y + 0xFF)
				return;

			// X is clamped to [0, width] because endX is exclusive; Y is clamped to 0..255 to fit
			// the byte planes.
			int startX = (boundsW0.startX - dangerBufferInfo[0].x).Clamp(0, dangerBufferInfo[0].width);
			int endX = (boundsW0.endX - dangerBufferInfo[0].x).Clamp(0, dangerBufferInfo[0].width);
			int startY = (boundsW0.startY - dangerBufferInfo[0].y).Clamp(0, 255);
			int endY = (boundsW0.endY - dangerBufferInfo[0].y).Clamp(0, 255);

			// A direction is derived only when the caller gave none and supplied sourceX: a source
			// left of a column marks it FromLeft, and any other source, including one in the same
			// column, marks it FromRight.
			bool computeFacingBasedFlags = sourceX != null && (((byte)flags & 3) == 0);
			int sourceX2 = computeFacingBasedFlags  ? sourceX.Value - dangerBufferInfo[0].x : 0;

			for (int x = startX; x < endX; ++x)
			{
				if (startTime < startTimePixels[x])
					startTimePixels[x] = (byte)startTime;
				if (startY < minYW0Pixels[x])
					minYW0Pixels[x] = (byte)startY;
				if (endY > maxYW0Pixels[x])
					maxYW0Pixels[x] = (byte)endY;
				if (endTime > endTimePixels[x])
					endTimePixels[x] = (byte)endTime;

				int computedFacing = computeFacingBasedFlags ? (sourceX2 < x ? (int)DangerFlags.FromLeft : (int)DangerFlags.FromRight) : 0;
				flagsPixels[x] = (byte)(flagsPixels[x] | (byte)flags | computedFacing);
			}

			// Marks the buffer as holding data once any column was written; HasData reads this
			// bit.
			if (endX - startX > 0)
				*flagsPixels = (byte)(*flagsPixels | 0x80);
		}

		/// <summary>
		/// Adds move predictions for every actor within zRange that can hit the owner (or every
		/// such actor when owner is null). Characters go through MovePrediction, and other actors
		/// that implement IDodgableActor predict themselves. The buffer should already be
		/// initialised, since the result comes from HasData.
		/// </summary>
		public static unsafe bool FillDangerBuffer(byte* dangerBuffer, Character owner, Range zRange, int tickOffset, UpdateContext updateContext)
		{
			var localOpponents = updateContext.GameState.actors;

			foreach (var actor in localOpponents)
			{
				if (!zRange.Contains(actor.position.Z))
					continue;

				Character characterOpponent = actor as Character;
				if (characterOpponent != null)
				{
					if (owner == null || owner.IsTargetFor(characterOpponent, updateContext))
						MovePrediction.GetMovePredictionLive(characterOpponent, tickOffset, updateContext.physics, updateContext.Definitions, dangerBuffer);
				}
				else
				{
					var dodgableOpponent = actor as IDodgableActor;
					if (dodgableOpponent == null)
						continue;

					var dodgableOwner = dodgableOpponent.Owner;

					// Dodgable actors with no owner are always included, as are all actors when
					// the AI has no owner.
					if (owner == null || dodgableOwner == null || owner.IsTargetFor(dodgableOwner, updateContext))
						dodgableOpponent.GetMovePrediction(updateContext, tickOffset, dangerBuffer);
				}
			}

			return HasData(dangerBuffer);
		}


		/// <summary>
		/// Returns the tick at which to start a jump to height jumpToHeight so that the airborne
		/// period is centred on the danger window, or -1 when that height cannot be reached or
		/// cleared in time. The fixed-point constants come from the jump arc and are used as they
		/// stand.
		/// </summary>
		public static int TimeToJumpDanger(int jumpToHeight, int dangerStartTime, int dangerEndTime)
		{
			// Don't know how to reach
			if (jumpToHeight >= Ambulator.MaxJumpHeight)
				return -1;

			var jumpToPeakY = new Fixed65536(-23552 * jumpToHeight + 1413721);

			// Imaginary
			if (jumpToPeakY.value65536 < 0)
				return -1;

			var timeFromPeakToReachHeightFraction = Fixed65536.Sqrt(jumpToPeakY);
			// Shifting the 16.16 value right by 8 puts it in 1/256 units, matching
			// JumpStartVelocity256.
			var timeFromInitialJumpToReachHeight = ((timeFromPeakToReachHeightFraction.value65536 >> 8) - Ambulator.JumpStartVelocity256) / -46;
			if (timeFromInitialJumpToReachHeight > dangerStartTime)
				return -1;

			var fallingTimeBelowFrames = new Fixed65536(-328965 * (jumpToHeight - 60));

			var timeSpentBelow = Fixed65536.Sqrt(fallingTimeBelowFrames).WholePart;

			// maxTime is the length of time the jump spends at or above the target height; the
			// danger must fit within it.
			var maxTime = timeSpentBelow + (25 - timeFromInitialJumpToReachHeight);

			var dangerTime = dangerEndTime - dangerStartTime;
			if (maxTime < dangerTime)
				return -1;

			// Half of the spare time is placed before the danger: with danger from 20 to 30,
			// maxTime 16 and a rise of 4 ticks, slop is 3 and the jump starts at 20 - 4 - 3 = 13,
			// never before 0.
			var slopTime = (maxTime - dangerTime) / 2;
			var jumpTime = Math.Max(0, dangerStartTime - timeFromInitialJumpToReachHeight - slopTime);
			return jumpTime;
		}

	}
}
