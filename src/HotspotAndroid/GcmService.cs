/*
 * Handles GCM callbacks. On registration it reads the device id from the telephony service and
 * sends it, with the registration id, to the Hotspot API on a background task, logging only the
 * outcome. Each incoming message that has extras becomes a notification that reopens
 * LaunchActivity. Unregistration and errors are ignored, and recoverable errors are left to the
 * base class.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Gcm.Client;
using Android.Telephony;

namespace HotspotAndroid
{
	[Service]
	public class GcmService : GcmServiceBase
	{
		public GcmService () : base(GcmBroadcastReceiver.SENDER_IDS) {
		}
			
		protected override void OnRegistered(Context context, string registrationId)
		{
			var telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
			string imei = telephonyManager.DeviceId;

			// The API call runs off the callback thread, and a failure is written to the console
			// without any retry.
			System.Threading.Tasks.Task.Run (() => {
				var response = HotspotShared.HotspotApi.Instance.Push_RegisterGcmDevice(registrationId, imei);

				if (response.Success) {
					Console.WriteLine("Registration succeeded: " + response.Result.message);
				} else {
					Console.WriteLine("Registration failed: " + response.ErrorMessage);
				}
			});
		}
			
		protected override void OnUnRegistered(Context context, string registrationId) {
		}

		protected override void OnMessage(Context context, Intent intent)
		{
			if (intent != null && intent.Extras != null) {
				// Pull out relevant data from the push notification.
				var uiIntent = new Intent(this, typeof(LaunchActivity));
				// If LaunchActivity is already in the task, the activities above it are closed
				// instead of a new copy being stacked.
				uiIntent.AddFlags(ActivityFlags.ClearTop);
				var pendingIntent = PendingIntent.GetActivity(this, 0, uiIntent, PendingIntentFlags.OneShot);

				// The type is only logged; the message becomes the notification text under a fixed
				// title.
				var type = intent.Extras.GetString ("type");
				var message = intent.Extras.GetString("message");
				var title = "Hotspot";
			
				System.Console.WriteLine ("Message type was: " + (type ?? "NULL"));
				// Create notification to be shown with push.
				var notification = new Notification.Builder(this)
				    .SetSmallIcon(Resource.Drawable.IconForNotifications)
				    .SetContentTitle(title)
				    .SetContentText(message)
				    .SetAutoCancel(true)
				    .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate)
					.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.NotificationImage))
					.SetContentIntent(pendingIntent)
				    .Build();
				
				var manager = (NotificationManager)GetSystemService(Context.NotificationService);
				// NOTIFY_ID is always 0, so each new push replaces the previous notification
				// rather than adding another.
				manager.Notify(NOTIFY_ID, notification);
			}
		}

		protected override bool  OnRecoverableError(Context context, string errorId)
		{
			return base.OnRecoverableError(context, errorId);
		}

		protected override void OnError(Context context, string errorId)
		{
		}

		const int NOTIFY_ID = 0;
	}
}
