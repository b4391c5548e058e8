/*
 * Static helpers for time conversion, currency and phone formatting, name splitting, and Android
 * UI feedback. Every UI helper reads SharedContext, so it must be set to the current Activity
 * before any spinner, toast or dialog is shown. Spinner and toast calls are posted to the content
 * view's queue with zero delay rather than run inline.
 */
using System;
using System.Linq;
using Android.Views;
using Android.App;
using Java.Util;
using Java.Text;
using Android.Widget;

namespace HotspotShared
{
	public static class Utilities
	{
		public static Activity SharedContext;
		public static View SharedView { get { return SharedContext.Window.DecorView.FindViewById (Android.Resource.Id.Content); }}

		/// <summary>
		/// The seconds are truncated to whole seconds before scaling, and the result counts from
		/// DateTime's minimum value. For example, 5400.9 becomes 01:30:00 on the first day of that
		/// range, a time-of-day value, which is how DealViewModel uses it.
		/// </summary>
		public static DateTime ConvertSecondsToTime (double seconds)
		{
			var ticks = (long)seconds * TimeSpan.TicksPerSecond;
			var time = new DateTime (ticks, DateTimeKind.Utc);

			return time;
		}

		/// <summary>
		/// The epoch is taken in local time and the stamp's seconds are added to it; one hour is
		/// added when the result falls in daylight saving time.
		/// </summary>
		public static DateTime ParseUnixTimeStamp (double stamp)
		{
			// Unix timestamp is seconds past epoch
			DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0).ToLocalTime();
			DateTime val = dtDateTime.AddSeconds(stamp);
			if (System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(val)){
				val = val.AddHours (1);
			}
			return val;
		}

		public static string FormatCurrency (double price)
		{
			// A fractional price such as 4.5 is shown with two decimals in the current culture's
			// currency format; a whole price such as 4 is shown with none.
			if (price % 1 != 0) {
				// cents
				return price.ToString ("C2");
			} else {
				return price.ToString ("C0");
			}
		}

		public static long GetUnixTimestampFromDateTime (DateTime time)
		{
			// Local times are converted to UTC first, and the cast cuts off fractional seconds.
			return (long) (time.ToUniversalTime () - new DateTime (1970, 1, 1)).TotalSeconds;
		}

		public static string GetNowTimestamp ()
		{
			return GetUnixTimestampFromDateTime (DateTime.Now).ToString ();
		}

		public static string SplitStringInTwoLines (string inputString)
		{
			string l1, l2;
			Utilities.SplitStringInTwoLines (inputString, out l1, out l2);
			return l1 + "\n" + l2;
		}

		/// <summary>
		/// Words are split on spaces with empty entries removed, and the first line takes the
		/// larger half: four words split 2 and 2, three words split 2 and 1. A single word goes to
		/// line two alone, and a name with no words leaves both lines empty.
		/// </summary>
		public static void SplitStringInTwoLines (string name, out string lineOne, out string lineTwo)
		{
			string[] nameWords = name.Split (new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			lineOne = string.Empty;
			lineTwo = string.Empty;
			if (nameWords.Length == 1) {
				lineTwo = nameWords [0];
			} else {
				int midPoint = (int)Math.Ceiling (nameWords.Length / 2.0);
				var lineOneArray = nameWords.Skip (0).Take (midPoint).ToArray ();
				var lineTwoArray = nameWords.Skip (midPoint).Take (nameWords.Length - midPoint).ToArray ();
				lineOne = string.Join (" ", lineOneArray);
				lineTwo = string.Join (" ", lineTwoArray);
			}
		}

		public static string NormalizeAndValidatePhoneNumber (string num)
		{
			// Keeps digits only, drops one leading 1 and returns null unless exactly ten digits
			// remain, so an 11-digit input starting with 1 passes as its last ten digits.
			string normalized = new string (num.Where (char.IsDigit).ToArray ());

			// Strip hanging '1' if it is there
			if (normalized.Length > 0 && normalized [0] == '1') {
				normalized = normalized.Substring (1);
			}

			// if it isn't ten digits at this point, it's invalid
			if (normalized.Length != 10) {
				return null;
			}
			return normalized;
		}

		public static void ShowSpinner(string message)
		{
			// Posting with zero delay runs the show on the view's UI thread, even when the call
			// comes from a background continuation.
			SharedView.PostDelayed (() => {
				AndroidHUD.AndHUD.Shared.Show (SharedContext, message, -1, AndroidHUD.MaskType.Black, null, null, true, null);
			}, 0);
		}

		public static void ShowSpinner()
		{
			// Skips showing when a HUD dialog is already up, so repeated callers do not stack
			// spinners.
			if (AndroidHUD.AndHUD.Shared.CurrentDialog == null ||
				!AndroidHUD.AndHUD.Shared.CurrentDialog.IsShowing) {
				ShowSpinner (string.Empty);
			}
		}

		public static void HideSpinner()
		{
			SharedView.PostDelayed (() => {
				AndroidHUD.AndHUD.Shared.Dismiss ();
			}, 0);
		}

		public static void ShowToast(string message, int durationMS)
		{
			SharedView.PostDelayed(() => {
				AndroidHUD.AndHUD.Shared.ShowToast(SharedContext, message, AndroidHUD.MaskType.Clear, TimeSpan.FromMilliseconds(durationMS));
			}, 0);
		}

		public static void ShowError(string message, string title = "Error")
		{
			ShowDialog (message, title);
		}

		/// <summary>
		/// Builds the dialog on SharedContext and shows it inline, so this must run on the UI
		/// thread. A negative button appears only when its title is non-null, and a button with a
		/// null action just closes the dialog.
		/// </summary>
		public static void ShowDialog(string message, string title, string positiveButtonTitle = "OK", Action positiveButtonAction = null,  string negativeButtonTitle = null, Action negativeButtonAction = null)
		{
			var dialog = new AlertDialog.Builder (SharedContext, AlertDialog.ThemeDeviceDefaultLight)
				.SetTitle (title)
					.SetMessage (message)
					.SetPositiveButton (positiveButtonTitle, (s, e) => {
						if (positiveButtonAction != null) {
							positiveButtonAction();
						}
					});
			
			if (negativeButtonTitle != null) {
				dialog.SetNegativeButton (negativeButtonTitle, (s, e) => {
					if (negativeButtonAction != null) {
						negativeButtonAction();
					}
				});
			}

			dialog.Show ();
		}
	}
}
