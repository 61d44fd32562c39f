/*
 * Keeps an in-game clock of ticks, seconds, minutes and hours that Tick advances by timeScale
 * ticks per call. Crossing into day restocks the pawn shop, and crossing into night may show a
 * popup. Tick also drives subway arrivals on a frame duty cycle.
 */
using IXNOLIX.Engine.LevelBehaviours.Levels.Subways;

namespace IXNOLIX.Engine
{
	public class Clock
	{
		public const int HandPositions = 8;

		const byte TicksPerSecond = 60;
		const byte SecondsPerMinute = 8;
		const byte MinutesPerHour = 8;
		const byte HoursPerDay = 16;

		public byte ticks = 0;
		public byte seconds = 0;
		public byte minutes = 0;
		public byte hours = 1;

		public bool IsNight => !IsDay;
		/// <summary>
		/// Day is hours 1 to 8; hour 0 and hours 9 to 15 are night.
		/// </summary>
		public bool IsDay => hours > 0 && hours < 9;

		public byte timeScale = 1;

		public void Tick(UpdateContext updateContext)
		{
			// In act 3 the clock restarts at hour 0 on every call, so it stays at night.
			if (updateContext.GameState.storyProgress.Act == 3)
			{
				ticks = 0;
				seconds = 0;
				minutes = 0;
				hours = 0;
			}

			bool wasDay = IsDay;
			bool wasNight = IsNight;

			ticks += timeScale;

			// With timeScale 120, ticks 0 becomes 120, which carries two seconds and leaves 0
			// ticks.
			while (ticks >= TicksPerSecond)
			{
				seconds += 1; ticks -= TicksPerSecond;
			}

			if (seconds == SecondsPerMinute)
			{ minutes += 1; seconds = 0; }

			if (minutes == MinutesPerHour)
			{ hours += 1; minutes = 0; }

			if (hours == HoursPerDay)
			{ hours = 0; }

			if (wasNight && IsDay)
			{
				Story.StoryProgress.RestockPawnShopInventory(updateContext);
			}

			if (wasDay && IsNight)
			{
				if (updateContext.GameState.storyProgress.Act > 0 &&
					updateContext.GameState.currentLevelBehaviour.IsOutdoors &&
					updateContext.GameState.currentLevelBehaviour.popupMenu == null && 
					!updateContext.GameState.storyProgress.firstTimeNight)
				{
					updateContext.GameState.currentLevelBehaviour.NightPopUp(updateContext);
				}
			}

			if (updateContext.DutyCycle(Actors.Vehicles.Subway.DurationBetweenArrivals))
			{
				updateContext.GameState.storyProgress.lastSubwayArrivedAt = updateContext.GameState.frameCounter;

				var station = updateContext.GameState.currentLevelBehaviour as SubwayStation;
				if (station != null)
				{
					station.IncomingArrival(updateContext);
				}
			}
		}

		public void ChangeTimeOfDay()
		{
			// Hour 9 is the first night hour, and hour 1 is the first day hour.
			hours = (byte)(IsDay ? 9 : 1);
		}
	}
}
