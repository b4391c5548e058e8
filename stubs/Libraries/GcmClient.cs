// Stand-in for Gcm.Client (Google Cloud Messaging client): a plain stand-in of push, a service that is not
// rebuilt. Register broadcasts a new registration id as the GCM service would; the app's receiver
// (GcmBroadcastReceiverBase<TService>) starts its GcmServiceBase, which hands it to OnRegistered.
// DeliverMessage (the host's `push <message>`) broadcasts a message the same way, for OnMessage.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Gcm.Client
{
	public static class Constants
	{
		public const string PERMISSION_GCM_INTENTS = "com.google.android.c2dm.permission.SEND";
		public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
		public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
		public const string INTENT_FROM_GCM_LIBRARY_RETRY = "com.google.android.gcm.intent.RETRY";
		internal const string EXTRA_REGISTRATION_ID = "registration_id";
		internal const string EXTRA_MESSAGE = "message";
	}

	public static class GcmClient
	{
		static readonly object gate = new object ();
		static Context registeredContext;

		public static void CheckDevice (Context context)
		{
			if (context == null)
				throw new ArgumentNullException ("context");
		}

		/// <summary>Checks that the app has a receiver for GCM's intents, guarded by GCM's permission.</summary>
		public static void CheckManifest (Context context)
		{
			var receivers = context.GetType ().Assembly.GetTypes ().Where (t => !t.IsAbstract && IsGcmReceiver (t)).ToList ();
			if (receivers.Count == 0)
				throw new InvalidOperationException ("No receiver for package " + context.PackageName);
			foreach (var action in new [] { Constants.INTENT_FROM_GCM_MESSAGE, Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK })
				if (!receivers.Any (t => t.GetCustomAttribute<BroadcastReceiverAttribute> ()?.Permission == Constants.PERMISSION_GCM_INTENTS
					&& t.GetCustomAttributes<IntentFilterAttribute> ().Any (f => f.Actions.Contains (action))))
					throw new InvalidOperationException ("No receiver allowed to receive " + action);
		}

		static bool IsGcmReceiver (Type t)
		{
			for (var b = t.BaseType; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericTypeDefinition () == typeof (GcmBroadcastReceiverBase<>))
					return true;
			return false;
		}

		/// <summary>Registers the device: GCM answers with a new registration id, broadcast to the app.</summary>
		public static void Register (Context context, params string[] senderIds)
		{
			if (senderIds == null || senderIds.Length == 0 || senderIds.Any (string.IsNullOrEmpty))
				throw new ArgumentException ("No senderIds");
			var app = context.ApplicationContext ?? context;
			lock (gate)
				registeredContext = app;
			var intent = new Intent (Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK);
			intent.PutExtra (Constants.EXTRA_REGISTRATION_ID, "APA91b" + Guid.NewGuid ().ToString ("N") + Guid.NewGuid ().ToString ("N"));
			app.SendBroadcast (intent);
		}

		/// <summary>Host control (not the library's API): a push message with the "message" extra arrives for the
		/// app. False when the app never registered for push in this process.</summary>
		public static bool DeliverMessage (string message)
		{
			Context app;
			lock (gate)
				app = registeredContext;
			if (app == null)
				return false;
			var intent = new Intent (Constants.INTENT_FROM_GCM_MESSAGE);
			intent.PutExtra (Constants.EXTRA_MESSAGE, message);
			app.SendBroadcast (intent);
			return true;
		}
	}

	/// <summary>The app's receiver: each GCM intent starts the service TService with it.</summary>
	public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
	{
		public override void OnReceive (Context context, Intent intent)
		{
			var serviceIntent = new Intent (context, typeof (TService)).SetAction (intent.Action);
			if (intent.Extras != null)
				serviceIntent.PutExtras (intent.Extras);
			context.StartService (serviceIntent);
		}
	}

	/// <summary>The app's service: GCM intents are handled on the service's worker thread.</summary>
	public abstract class GcmServiceBase : IntentService
	{
		protected GcmServiceBase (params string[] senderIds) : base ("GCMIntentService")
		{
		}

		protected abstract void OnRegistered (Context context, string registrationId);
		protected abstract void OnUnRegistered (Context context, string registrationId);
		protected abstract void OnMessage (Context context, Intent intent);
		protected abstract void OnError (Context context, string errorId);

		protected virtual bool OnRecoverableError (Context context, string errorId)
		{
			return true;
		}

		protected override void OnHandleIntent (Intent intent)
		{
			var context = ApplicationContext;
			switch (intent.Action) {
			case Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK:
				var id = intent.GetStringExtra (Constants.EXTRA_REGISTRATION_ID);
				if (id != null)
					OnRegistered (context, id);
				break;
			case Constants.INTENT_FROM_GCM_MESSAGE:
				OnMessage (context, intent);
				break;
			}
		}
	}
}
