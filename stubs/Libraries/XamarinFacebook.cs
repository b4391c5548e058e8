// Stand-in for the Xamarin.Facebook Android SDK (Xamarin.Facebook, .Login, .Login.Widget, .AppEvents,
// .Applinks, .Share.Model): a plain stand-in of a sign-in service that is not rebuilt. A login (a click on
// the LoginButton or LoginManager.LogInWithReadPermissions) completes at once for the test user of env
// HOTSPOT_FACEBOOK_USER (JSON {"id","name","email","token"}): the SDK's login activity answers at once, and
// the result reaches the callback registered with the CallbackManager through the activity's
// OnActivityResult. The current access token is kept in facebook.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
	public static class FacebookSdk
	{
		public static void SdkInitialize (Context applicationContext)
		{
		}
	}

	public class FacebookException : Java.Lang.RuntimeException
	{
		public FacebookException (string message) : base (message)
		{
		}
	}

	public sealed class AccessToken : Java.Lang.Object
	{
		static readonly object gate = new object ();

		internal AccessToken (string token, string userId, DateTime expires)
		{
			Token = token;
			UserId = userId;
			Expires = expires;
		}

		public string Token { get; private set; }
		internal string UserId { get; private set; }
		internal DateTime Expires { get; private set; }
		public bool IsExpired { get { return DateTime.UtcNow >= Expires; } }

		static string FilePath { get { return Path.Combine (Hotspot.Libraries.DataFolder.Path, "facebook.json"); } }

		/// <summary>The signed-in token, kept in the data folder as the SDK keeps it on the device.</summary>
		public static AccessToken CurrentAccessToken {
			get {
				lock (gate) {
					var path = FilePath;
					if (!File.Exists (path))
						return null;
					var saved = JsonSerializer.Deserialize<Saved> (File.ReadAllText (path));
					return saved == null || string.IsNullOrEmpty (saved.token) ? null : new AccessToken (saved.token, saved.userId, saved.expires);
				}
			}
			set {
				lock (gate) {
					var path = FilePath;
					if (value == null)
						File.Delete (path);
					else
						File.WriteAllText (path, JsonSerializer.Serialize (new Saved { token = value.Token, userId = value.UserId, expires = value.Expires }));
				}
			}
		}

		class Saved
		{
			public string token { get; set; }
			public string userId { get; set; }
			public DateTime expires { get; set; }
		}
	}

	public interface ICallbackManager : IJavaObject
	{
		bool OnActivityResult (int requestCode, int resultCode, Intent data);
	}

	public interface IFacebookCallback : IJavaObject
	{
		void OnCancel ();
		void OnError (FacebookException error);
		void OnSuccess (Java.Lang.Object result);
	}

	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create ()
		{
			return new CallbackManagerImpl ();
		}
	}

	/// <summary>Hands activity results to the callback registered for their request code.</summary>
	sealed class CallbackManagerImpl : Java.Lang.Object, ICallbackManager
	{
		readonly Dictionary<int, Func<int, Intent, bool>> callbacks = new Dictionary<int, Func<int, Intent, bool>> ();

		internal void RegisterCallback (int requestCode, Func<int, Intent, bool> callback)
		{
			lock (callbacks)
				callbacks [requestCode] = callback;
		}

		public bool OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			Func<int, Intent, bool> callback;
			lock (callbacks)
				if (!callbacks.TryGetValue (requestCode, out callback))
					return false;
			return callback (resultCode, data);
		}
	}

	/// <summary>The SDK's login activity: signs in the test user at once and answers with the token, or with
	/// an error when the test user has none.</summary>
	public class FacebookActivity : Activity
	{
		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var data = new Intent ();
			try {
				var user = TestUser.Read ();
				if (user == null || string.IsNullOrEmpty (user.token) || string.IsNullOrEmpty (user.id))
					throw new FormatException ("the test user has no id or token");
				data.PutExtra (LoginManager.ExtraToken, user.token);
				data.PutExtra (LoginManager.ExtraUserId, user.id);
			} catch (Exception e) {
				data.PutExtra (LoginManager.ExtraError, "Log in failed: " + e.Message);
			}
			SetResult (Result.Ok, data);
			Finish ();
		}
	}

	/// <summary>The test user of env HOTSPOT_FACEBOOK_USER.</summary>
	sealed class TestUser
	{
		public string id { get; set; }
		public string name { get; set; }
		public string email { get; set; }
		public string token { get; set; }

		internal static TestUser Read ()
		{
			var json = Environment.GetEnvironmentVariable ("HOTSPOT_FACEBOOK_USER");
			if (string.IsNullOrWhiteSpace (json))
				json = "{\"id\":\"10001\",\"name\":\"Test User\",\"email\":\"test.user@example.com\",\"token\":\"fb-token-1\"}";
			return JsonSerializer.Deserialize<TestUser> (json);
		}
	}
}

namespace Xamarin.Facebook.Login
{
	public sealed class LoginResult : Java.Lang.Object
	{
		internal LoginResult (AccessToken token)
		{
			AccessToken = token;
		}

		public AccessToken AccessToken { get; private set; }
	}

	public class LoginManager : Java.Lang.Object
	{
		internal const int LoginRequestCode = 64206;
		internal const string ExtraToken = "access_token", ExtraUserId = "user_id", ExtraError = "error";
		static readonly LoginManager instance = new LoginManager ();

		LoginManager ()
		{
		}

		public static LoginManager Instance { get { return instance; } }

		public void RegisterCallback (ICallbackManager callbackManager, IFacebookCallback callback)
		{
			var manager = callbackManager as CallbackManagerImpl;
			if (manager == null)
				throw new FacebookException ("Unexpected CallbackManager, please use the provided Factory.");
			manager.RegisterCallback (LoginRequestCode, (resultCode, data) => OnLoginResult (resultCode, data, callback));
		}

		/// <summary>Starts the SDK's login activity for a result; its answer reaches the activity's
		/// OnActivityResult, which the app hands to its CallbackManager.</summary>
		public void LogInWithReadPermissions (Activity activity, ICollection<string> permissions)
		{
			activity.StartActivityForResult (new Intent (activity, typeof (FacebookActivity)), LoginRequestCode);
		}

		static bool OnLoginResult (int resultCode, Intent data, IFacebookCallback callback)
		{
			if (resultCode != (int)Result.Ok || data == null) {
				callback?.OnCancel ();
				return true;
			}
			var error = data.GetStringExtra (ExtraError);
			if (error != null) {
				callback?.OnError (new FacebookException (error));
				return true;
			}
			var token = new AccessToken (data.GetStringExtra (ExtraToken), data.GetStringExtra (ExtraUserId), DateTime.UtcNow.AddDays (60));
			AccessToken.CurrentAccessToken = token;
			callback?.OnSuccess (new LoginResult (token));
			return true;
		}
	}
}

namespace Xamarin.Facebook.Login.Widget
{
	/// <summary>com.facebook.login.widget.LoginButton: a click signs in with the read permissions set on it.</summary>
	[Register ("com/facebook/login/widget/LoginButton")]
	public class LoginButton : Button
	{
		List<string> readPermissions = new List<string> ();

		public LoginButton (Context context) : this (context, null)
		{
		}

		public LoginButton (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			if (string.IsNullOrEmpty (Text))
				Text = "Log in with Facebook";
			Click += delegate {
				var activity = Context as Activity;
				if (activity != null)
					LoginManager.Instance.LogInWithReadPermissions (activity, readPermissions);
			};
		}

		public void SetReadPermissions (params string[] permissions)
		{
			readPermissions = permissions.ToList ();
		}

		public void RegisterCallback (ICallbackManager callbackManager, IFacebookCallback callback)
		{
			LoginManager.Instance.RegisterCallback (callbackManager, callback);
		}
	}
}

namespace Xamarin.Facebook.AppEvents
{
	public static class AppEventsLogger
	{
		public static void ActivateApp (Context context)
		{
		}
	}
}

namespace Xamarin.Facebook.Applinks
{
	/// <summary>Present only so the app's using directive resolves; the app calls nothing here.</summary>
	public sealed class AppLinkData : Java.Lang.Object
	{
		AppLinkData ()
		{
		}
	}
}

namespace Xamarin.Facebook.Share.Model
{
	/// <summary>Present only so the app's using directive resolves; the app calls nothing here.</summary>
	public sealed class ShareLinkContent : Java.Lang.Object
	{
		ShareLinkContent ()
		{
		}
	}
}
