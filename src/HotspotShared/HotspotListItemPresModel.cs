/*
 * Holds the display data for one hotspot list row and offers static helpers that turn times and
 * distances into the row's upper-case label strings. The Format helpers build on FormatDate and
 * FormatDistance, so changing those two changes every label.
 */
namespace HotspotShared {
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using Xamarin.Geolocation;

	public class HotspotListItemPresModel {
        public HotspotListItemPresModel()
        {
            this.IsFollowed = false;
            this.HideFollowButton = false;
        }

		public string LineOne { get; set; }

		public string LineTwo { get; set; }

		public AttributedText Description { get; set; }

		/// <summary>
		/// Checks only for null, so an empty Description still counts as visible, unlike
		/// HasBackgroundUrl.
		/// </summary>
		public bool IsDescriptionVisible {
			get {
				return this.Description != null;
			}
		}

		public ColorWrapper BackgroundColor { get; set; }

		public string TimeDescription { get; set; }

		public bool IsTimeDescriptionVisible {
			get {
				return this.TimeDescription != null;
			}
		}

		public string BackgroundUrl { get; set; }

		public bool HasBackgroundUrl
		{
			get
			{
				return !String.IsNullOrEmpty(this.BackgroundUrl);
			}
		}

		public List<String> BackgroundUrls { get; set; }

		/// <summary>
		/// True for any non-null list, even one that is empty or has a single URL.
		/// </summary>
		public bool HasMultipleBackgroundUrls
		{
			get
			{
				return this.BackgroundUrls != null;
			}
		}

		public Position Location { get; set; }

        public bool IsFollowed { get; set; }

        public string FollowButtonText { get; set; }

        public bool HideFollowButton { get; set; }

        public int DealPlaceId { get; set; }

        public HomePageViewModel.CurrentItemType ItemType { get; set; }

        public string Id { get; set; }

		/// <summary>
		/// Picks "TODAY" for today's date, "MMM d" for starts at least 7 whole days ahead, and
		/// otherwise the weekday name. For example, a start tomorrow at 21:00 ending at 0:00 gives
		/// "&lt;WEEKDAY&gt;, 9:00PM - midnight".
		/// </summary>
		public static string FormatDateAndDay (DateTime startTime, DateTime endTime) 
		{
			string day = string.Empty;
			if (startTime.Date == DateTime.Now.Date) {
				day = "TODAY";
			} else if ((startTime - DateTime.Now).Days >= 7) {
				day = startTime.ToString ("MMM d").ToUpper();
			}
			else
			{
				// Uses the current culture, so day names follow the device language.
				CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
				day = culture.DateTimeFormat.GetDayName (startTime.DayOfWeek).ToUpper();
			}

			return String.Format ("{0}, {1} - {2}", day, FormatDate (startTime), FormatDate (endTime));
		}

		public static string FormatDate (DateTime time) 
		{
			// Only 0:00 itself prints as "midnight"; 0:30 prints as 12:30AM.
			if (time.Hour == 0 && time.Minute == 0) {
				return "midnight";
			}
			// No leading zero and no space before the designator: 21:05 becomes "9:05PM" under a
			// culture with AM/PM designators.
			return time.ToString ("h:mmtt");
		}

		public static string FormatDistance (double distance)
		{
			// Keeps at most one decimal, dropping a trailing zero: 2.46 gives "2.5 mi" and 3.0
			// gives "3 mi".
			var text = distance.ToString ("0.#");
			text += " mi";
			return text;
		}

		public static string FormatStartEndString (DateTime start, DateTime end) 
		{
			return String.Format ("{0}-{1}", FormatDate (start).ToUpper(), FormatDate (end).ToUpper());
		}

		/// <summary>
		/// For example, 18:00, 0:00, "downtown" and 1.24 give "6:00PM-MIDNIGHT — DOWNTOWN | 1.2
		/// mi".
		/// </summary>
		public static string FormatStartEndString (DateTime start, DateTime end, string neighborhood, double distance) 
		{
			return String.Format ("{0}-{1} — {2}", FormatDate (start).ToUpper(), FormatDate (end).ToUpper(), FormatNeighborhoodAndDistance (neighborhood, distance));
		}

		public static string FormatEndsAtString (DateTime end) 
		{
			return String.Format ("ENDS AT {0}", FormatDate (end).ToUpper());
		}

		public static string FormatEndsAtString (DateTime end, string neighborhood, double distance) 
		{
			return String.Format ("ENDS AT {0} — {1}", FormatDate (end).ToUpper(), FormatNeighborhoodAndDistance (neighborhood, distance));
		}

		/// <summary>
		/// A null or empty neighborhood shows only the distance, so no stray separator appears.
		/// </summary>
		public static string FormatNeighborhoodAndDistance (string neighborhood, double distance)
		{
			if (!String.IsNullOrEmpty (neighborhood)) {
				return String.Format ("{0} | {1}", neighborhood.ToUpper (), FormatDistance (distance));
			} else {
				return FormatDistance (distance);
			}
		}
	}
}
