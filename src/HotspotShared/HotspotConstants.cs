/*
 * Shared constants: fixed location-accuracy and map-zoom values, a color palette, settings-page
 * link and email strings, the two backend view-type codes and push-notification type labels. It
 * also holds ColorWrapper, which parses "#AARRGGBB" strings into a System.Drawing.Color and
 * converts that color for Android. Each color property parses its string again on every read and
 * returns a new ColorWrapper.
 */
using System.Drawing;

namespace HotspotShared
{
	public static class Constants
	{
		public static double LocationAccuracyMeters { get { return 2000; } }

		public static float MapStartingZoomLevel { get { return 13; } }

		public static ColorWrapper HappyHourPurple { get { return ColorWrapper.ParseRgb("#ffa23ce9"); } }

		public static ColorWrapper DealGreen { get { return ColorWrapper.ParseRgb("#ff1fba62"); } }

		public static ColorWrapper DealBlue { get { return ColorWrapper.ParseRgb("#ff445183"); } }

		public static ColorWrapper HotspotOrange { get { return ColorWrapper.ParseRgb("#ffd73f3a"); } }

		public static ColorWrapper LightGray { get { return ColorWrapper.ParseRgb("#ffBBBBBB"); } }

		public static ColorWrapper ExtraLightGray { get { return ColorWrapper.ParseRgb("#ffDDDDDD"); } }

		public static ColorWrapper MiddleGray { get { return ColorWrapper.ParseRgb("#ff8f8f8f"); } }

		public static ColorWrapper DarkGray { get { return ColorWrapper.ParseRgb("#ff333333"); } }

		public static ColorWrapper VoucherGreen { get { return ColorWrapper.ParseRgb("#ff497344"); } }

		public static ColorWrapper VoucherGray { get { return ColorWrapper.ParseRgb("#ff999999"); } }

		public static ColorWrapper Black { get { return ColorWrapper.ParseRgb("#ff000000"); } }

		public static ColorWrapper White { get { return ColorWrapper.ParseRgb("#ffffffff"); } }

		public static string PlaceKey { get { return "place"; } }

		public static string TermsUrl { get { return "http://www.venueapp.example/terms"; } }

		public static string PrivacyUrl { get { return "http://www.venueapp.example/privacy"; } }

		public static string FeedbackEmail { get { return "info@venueapp.example"; } }

		/// <summary>
		/// HotspotViewModelBase.NotifyDetailsViewed compares BackendItemType with this code to
		/// decide whether a deal's active state is fetched.
		/// </summary>
		public static string DealViewType { get { return "HT"; } }

		public static string HappyHourViewType { get { return "HH"; } }

		public static class Push
		{
			public static string MESSAGE { get { return "Message"; } }

			public static string Hotspot_JOIN { get { return "Hotspot Join"; } }

			public static string Hotspot_CHECK_IN { get { return "Hotspot Check in"; } }

			public static string Hotspot_UPDATE { get { return "Hotspot Update"; } }

			public static string GENERAL { get { return "General"; } }

			public static string Hotspot_RECOMMENDATION { get { return "Recommendation"; } }
		}
	}

	public class ColorWrapper
	{
		public ColorWrapper(Color c)
		{
			C = c;
		}

		public Color C { get; private set; }

		/// <summary>
		/// Android.Graphics.Color takes red, green, blue, alpha in that order, unlike the ARGB
		/// layout used by ParseRgb.
		/// </summary>
		public Android.Graphics.Color AndroidColor { get { return new Android.Graphics.Color(C.R, C.G, C.B, C.A); } }

		/// <summary>
		/// GetHue returns the hue in degrees, from 0 up to 360.
		/// </summary>
		public float Hue() { return C.GetHue(); }

		public static ColorWrapper ParseRgb(string colorCode)
		{
			// Trace: "#ff000000" loses its '#', and "ff000000" is read as hex into the int bit
			// pattern 0xFF000000, which is negative as an int. FromArgb takes the top byte as
			// alpha, giving opaque black. A six-digit code has no alpha byte and comes out fully
			// transparent, and a non-hex string throws FormatException.
			var k = int.Parse(colorCode.Replace("#",string.Empty),System.Globalization.NumberStyles.HexNumber);
			var colorRet = new ColorWrapper(Color.FromArgb(k));
			return colorRet;
		}
	}
}
