/*
 * Declares the app's push-messaging permissions. It registers a broadcast receiver for GCM
 * message, registration-callback and library-retry intents, which hands them to GcmService through
 * its generic base type. The receiver accepts only broadcasts sent with the GCM intents
 * permission.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;

using Newtonsoft.Json.Linq;

using Gcm.Client;

[assembly: Permission(Name = "com.companyname.Hotspot_Android.permission.C2D_MESSAGE")]
[assembly: UsesPermission(Name = "com.companyname.Hotspot_Android.permission.C2D_MESSAGE")]

//GET_ACCOUNTS is needed only for Android versions 4.0.3 and below
[assembly: UsesPermission(Name = "android.permission.GET_ACCOUNTS")]
[assembly: UsesPermission(Name = "android.permission.INTERNET")]
[assembly: UsesPermission(Name = "android.permission.WAKE_LOCK")]

namespace HotspotAndroid
{
	[BroadcastReceiver(Permission=Gcm.Client.Constants.PERMISSION_GCM_INTENTS)]
	[IntentFilter(new string[] { Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter(new string[] { Gcm.Client.Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter(new string[] { Gcm.Client.Constants.INTENT_FROM_GCM_LIBRARY_RETRY }, Categories = new string[] { "@PACKAGE_NAME@" })]
	public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
	{
		// Read by GcmService's constructor and passed to GcmServiceBase as the sender ids for
		// registration.
		public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
	}
}
