// Stand-in for Mono.Android's Android.Telephony.TelephonyManager and Android.Provider.MediaStore (and the namespace
// Android.Views.InputMethods, which the app only imports).
namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		internal TelephonyManager() { }
		/// <summary>HOTSPOT_DEVICE_ID, default "000000000000000".</summary>
		public string DeviceId
		{
			get {
				var id = System.Environment.GetEnvironmentVariable("HOTSPOT_DEVICE_ID");
				return string.IsNullOrEmpty(id) ? "000000000000000" : id;
			}
		}
	}
}

namespace Android.Views.InputMethods { internal static class NamespaceMarker { } }

namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";
	}
}
