// Stand-in for Mono.Android's Android.App system pieces: PendingIntent, AlarmManager, Notification(+Builder),
// NotificationManager, Service/IntentService and the manifest attributes.
using System;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Android.App
{
	[Flags]
	public enum PendingIntentFlags { OneShot = 0x40000000, CancelCurrent = 0x10000000 }

	public sealed class PendingIntent : Java.Lang.Object
	{
		readonly Intent intent;
		readonly PendingIntentFlags flags;
		bool used;
		PendingIntent(Intent intent, PendingIntentFlags flags) { this.intent = intent; this.flags = flags; }
		/// <summary>
		/// The request code and the CancelCurrent flag are ignored, and each call gives a new
		/// object, unlike Android, where matching intents share one PendingIntent and CancelCurrent
		/// cancels the earlier one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);

		/// <summary>Starts the intent's activity, as the system does for the app.</summary>
		public void Send()
		{
			if (used) throw new CanceledException();
			if ((flags & PendingIntentFlags.OneShot) != 0) used = true;
			Device.StartActivity(Device.Application, intent, -1, null);
		}
		internal Intent Intent => intent;

		public class CanceledException : Exception { }
	}

	public enum AlarmType { Rtc = 1 }

	public class AlarmManager : Java.Lang.Object
	{
		internal AlarmManager() { }
		/// <summary>Rtc alarms fire at the wall-clock time (ms since 1970), even after the app has exited.</summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(triggerAtMillis, operation);
	}

	[Flags]
	public enum NotificationDefaults { Sound = 1, Vibrate = 2 }

	public class Notification : Java.Lang.Object
	{
		internal string Title, Text;
		internal bool AutoCancel;
		public PendingIntent ContentIntent { get; set; }

		public class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			/// <summary>
			/// Icons and defaults are dropped in this stub, unlike Android's builder, which puts
			/// them on the notification.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
			public Builder SetDefaults(NotificationDefaults defaults) => this;
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			public Notification Build() => n;
		}

		internal string ScreenText => Title + ": " + Text;
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal NotificationManager() { }
		public void Notify(int id, Notification notification) => Device.Notify(id, notification);
		public void Cancel(int id) => Device.Notifications.RemoveAll(x => x.id == id);
	}

	public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
	[Flags]
	public enum StartCommandFlags { }

	public abstract class Service : ContextWrapper
	{
		protected Service() : base(null) { }
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }
		public void StopSelf() => Device.ServiceStopped(this);
	}

	/// <summary>Handles each intent on its one worker thread, one after the other, then stops.</summary>
	public abstract class IntentService : Service
	{
		readonly object gate = new object();
		System.Threading.Tasks.Task worker = System.Threading.Tasks.Task.CompletedTask;
		int pending;

		protected IntentService() { }
		protected IntentService(string name) { }
		protected abstract void OnHandleIntent(Intent intent);

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			lock (gate) {
				pending++;
				// Each intent runs as a thread-pool continuation, in order but not always on the
				// same thread, unlike Android's IntentService, which uses one dedicated worker
				// thread.
				worker = worker.ContinueWith(_ => {
					try { OnHandleIntent(intent); }
					finally {
						bool last;
						lock (gate) last = --pending == 0;
						if (last) UiLoop.Post(() => { lock (gate) if (pending == 0) StopSelf(); });
					}
				}, System.Threading.Tasks.TaskScheduler.Default);
			}
			return StartCommandResult.NotSticky;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class PermissionAttribute : Attribute { public string Name { get; set; } }

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class UsesPermissionAttribute : Attribute { public string Name { get; set; } }
}

namespace Android.Content
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute { public string Permission { get; set; } }
}
