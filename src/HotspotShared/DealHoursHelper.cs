using System;
using System.Collections.Generic;
using System.Linq;

namespace HotspotShared
{
	/// <summary>
	/// A block of deal hours as seconds from the start of the week; day 0 is Sunday, matching
	/// DayOfWeek.
	/// </summary>
	public class DealTime
	{
		public DealTime ()
		{
		}

		/// <summary>
		/// Start time since the beginning of the week in seconds.
		/// </summary>
		/// <value>The start time.</value>
		public double StartTime { get; set; }

		/// <summary>
		/// End time since the beginning of the week in seconds.
		/// </summary>
		/// <value>The end time.</value>
		public double EndTime { get; set; }

		public double DayStartTime {
			get {
				return this.StartTime % DealTime.DaySeconds;
			}
		}

		public double DayEndTime {
			get {
				return this.EndTime % DealTime.DaySeconds;
			}
		}

		public DayOfWeek StartDay {
			get {
				// Modulo 7 also maps the copies shifted one week later back to the right weekday.
				var day = (int)(StartTime / DealTime.DaySeconds);
				day %= 7;
				return (DayOfWeek)day;
			}
		}

		public static double DaySeconds = 24 * 60 * 60;
	}

	/// <summary>
	/// Deal hours helper.
	/// This class parses the dates that a deal is available and allows you to critically evaluate this information.
	/// </summary>
	public class DealHoursHelper
	{
		/// <summary>
		/// Keyed by start second, so blocks stay ordered and a start time can appear only once.
		/// </summary>
		SortedList<double, DealTime> weeklyTimes;

		public DealHoursHelper (List<HoursJsonModel> hours, string placeName)
		{
			weeklyTimes = new SortedList<double, DealTime> ();
			foreach (var model in hours) {
				var daysString = model.days;
				// HHMMTTW0 - only using it for the days of the week, so start at index 1.
				if (daysString.Length != 8) {
					System.Console.WriteLine ("Error retrieving date model");
					continue;
				}
				for (int i = 0; i < 7; i++) {
					// Characters 1 through 7 flag the days, Sunday first; e.g. "01000000" enables
					// only Sunday.
					if (daysString [i + 1] == '1') {
						// Start and end are seconds into the day; an end past midnight simply runs
						// into the next day's seconds.
						var startTime = model.start;
						var endTime = model.end;
						var dayOffset = i * DealTime.DaySeconds;
						var dayModel = new DealTime {
							StartTime = startTime + dayOffset,
							EndTime = endTime + dayOffset,
						};
						// A second block with the same start is dropped, not merged, even if its
						// end differs.
						if (weeklyTimes.ContainsKey (dayModel.StartTime)) {
							System.Console.WriteLine ("Duplicate entries for " + placeName);
							continue;
						} else {
							weeklyTimes.Add (dayModel.StartTime, dayModel);
							// Add the same block one week later, so lookups near the end of the week still find the next one.
							var weekLaterModel = new DealTime {
								StartTime = dayModel.StartTime + DealTime.DaySeconds * 7,
								EndTime = dayModel.EndTime + DealTime.DaySeconds * 7
							};
							weeklyTimes.Add (weekLaterModel.StartTime, weekLaterModel);
							// A block running past the end of the week also covers the first hours of the week.
							if (dayModel.EndTime > DealTime.DaySeconds * 7) {
								var weekEarlierModel = new DealTime {
									StartTime = dayModel.StartTime - DealTime.DaySeconds * 7,
									EndTime = dayModel.EndTime - DealTime.DaySeconds * 7
								};
								weeklyTimes.Add (weekEarlierModel.StartTime, weekEarlierModel);
							}
						}
					}
				}
			}
			// Check for HHs that are connected, join these together.
			for (int i = 0; i < weeklyTimes.Count - 1; i++) {
				var cur = weeklyTimes.ElementAt (i).Value;
				var next = weeklyTimes.ElementAt (i + 1).Value;
				// Blocks that touch or overlap are merged, keeping the earlier start and the later
				// end.
				if (cur.EndTime >= next.StartTime) {
					// Basically, if two times are overlapping, just take the later ending one and be done with it, in the event that either one of them deviates from the other.
					var newTime = new DealTime {
						StartTime = cur.StartTime,
						EndTime = (cur.EndTime > next.EndTime ? cur.EndTime : next.EndTime)
					};
					weeklyTimes.RemoveAt (i);
					weeklyTimes.RemoveAt (i); // index will shift since the last one was removed. So, it is still i.
					// The merged block reuses the first block's start, so the sorted position is
					// unchanged.
					weeklyTimes.Add (newTime.StartTime, newTime);
					// Stepping back rechecks the merged block against its new neighbour, so chains
					// of overlaps collapse into one.
					i--; // Force a "retry" of the same cycle, since this new one may also be half of an overlapping pair.
				}
			}
		}

		/// <summary>
		/// Converts a time to weeklydate double.
		/// </summary>
		/// <returns>The time to week double.</returns>
		/// <param name="t">The time.</param>
		private static double ConvertTimeToWeekDouble (DateTime t)
		{
			// E.g. Monday 01:00:30 becomes 86400 + 3630 = 90030.
			var ret = (int)t.DayOfWeek * DealTime.DaySeconds;
			ret += t.Second + t.Minute * 60 + t.Hour * 60 * 60;
			return ret;
		}

		public bool IsAvailableAtTime (DateTime t)
		{
			var availableTime = NextAvailableTime (t);
			var convertedDate = ConvertTimeToWeekDouble (t);
			// Open only when the returned block contains the time, not merely the next upcoming
			// one.
			return availableTime != null && availableTime.StartTime <= convertedDate && availableTime.EndTime >= convertedDate;
		}

		/// <summary>
		/// Gets the next available time for a particular date. By definition, if the date sits within an available time block, that block will be returned.
		/// </summary>
		/// <returns>The next available time.</returns>
		/// <param name="t">The time to check against.</param>
		public DealTime NextAvailableTime (DateTime t)
		{
			// First find the next happy hour time.
			var convertedDate = ConvertTimeToWeekDouble (t);
			DealTime availableTime = null;
			// Sorted order means the first block that contains or starts after the time is the
			// nearest; null if none.
			foreach (var time in weeklyTimes) {
				if (time.Value.StartTime <= convertedDate && time.Value.EndTime >= convertedDate) {
					// Our time is on an Happy Hour block. Pull this one.
					availableTime = time.Value;
					break;
				} else if (convertedDate < time.Value.StartTime) {
					// The time we found has started, this means its the next one!
					availableTime = time.Value;
					break;
				}
			}
			return availableTime;
		}
	}
}
