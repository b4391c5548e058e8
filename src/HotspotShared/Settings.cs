/*
 * Exposes the settings plugin's persistent key-value store as static typed properties. They hold
 * the logged-in user as a JSON string, flags for dismissed info blurbs and shown check-in
 * publicity, the last-read feed timestamp and a staging-server switch. Each getter reads through
 * CrossSettings.Current and falls back to its default when the key is absent.
 */
using Plugin.Settings.Abstractions;

namespace HotspotShared
{
	public class Settings
	{
		public Settings ()
		{
		}

		private static ISettings AppSettings
		{
			get
			{
				return Plugin.Settings.CrossSettings.Current;
			}
		}

		#region Setting Constants

		private const string UserKey = "user_key";
		private const string lastFeedReadTime = "last_feed_read";
		private const string dealInfoVisibleKey = "deal_info_visible";
		private const string happyHourInfoVisibleKey = "happy_hour_info_visible";
		private const string checkInPublicityInfoShownKey = "check_in_publicity_info_shown";
		private const string UsingStagingServerKey = "using_staging_server";

		/// <summary>
		/// With an empty default, a missing user key reads as no saved user.
		/// </summary>
		private static readonly string UserNameDefault = string.Empty;

		#endregion

		/// <summary>
		/// Gets or sets the saved user as json string
		/// </summary>
		private static string SavedUserJson
		{
			get {
				return AppSettings.GetValueOrDefault (UserKey, UserNameDefault);
			}
			set {
				AppSettings.AddOrUpdateValue (UserKey, value);
			}
		}

		/// <summary>
		/// Gets or sets the saved user.
		/// </summary>
		/// <value>The saved user.</value>
		public static UserProfileJsonModel SavedUser
		{
			get {
				var userAsJson = SavedUserJson;
				// Setting SavedUser to null stores an empty string rather than removing the key,
				// and this check treats empty and missing alike as logged out.
				if (string.IsNullOrEmpty (userAsJson)) {
					return null;
				}
				// Deserialized anew on every read, so each call returns a separate object, and
				// changes to it are not saved until it is assigned back.
				var profile = Newtonsoft.Json.JsonConvert.DeserializeObject<UserProfileJsonModel> (userAsJson);
				return profile;
			}
			set {
				if (value == null) {
					SavedUserJson = string.Empty;
				} else {
					var userAsJson = Newtonsoft.Json.JsonConvert.SerializeObject (value);
					SavedUserJson = userAsJson;
				}
			}
		}

		/// <summary>
		/// Determines whether this instance is logged in.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</returns>
		public static bool IsLoggedIn {
			get {
				// Deserializes the stored JSON on every check.
				return SavedUser != null;
			}
		}

		public static bool DealInfoVisible
		{
			get {
				// Defaults to true, so the blurb shows until it is first dismissed.
				return AppSettings.GetValueOrDefault (dealInfoVisibleKey, true);
			}
			set {
				AppSettings.AddOrUpdateValue (dealInfoVisibleKey, value);
			}
		}

		public static bool HappyHourInfoVisible
		{
			get {
				return AppSettings.GetValueOrDefault (happyHourInfoVisibleKey, true);
			}
			set {
				AppSettings.AddOrUpdateValue (happyHourInfoVisibleKey, value);
			}
		}

		public static bool CheckinPublicityShown
		{
			get {
				// Defaults to false until something records that the publicity info was shown.
				return AppSettings.GetValueOrDefault (checkInPublicityInfoShownKey, false);
			}
			set {
				AppSettings.AddOrUpdateValue (checkInPublicityInfoShownKey, value);
			}
		}

		public static double LastFeedReadTimeStamp
		{
			get {
				// With a default of 0, a fresh install treats any feed item with a positive
				// date_created as unread in ShowingNewFeedIcon.
				return AppSettings.GetValueOrDefault (lastFeedReadTime, 0d);
			}
			set {
				AppSettings.AddOrUpdateValue (lastFeedReadTime, value);
			}
		}

		public static bool UsingStagingServer
		{
			get {
				return AppSettings.GetValueOrDefault (UsingStagingServerKey, false);
			}
			set {
				AppSettings.AddOrUpdateValue (UsingStagingServerKey, value);
			}
		}
	}
}
