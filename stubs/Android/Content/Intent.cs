// Stand-in for Mono.Android's Android.Content.Intent and ActivityFlags.
using System;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x04000000, ClearTask = 0x00008000 }

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		public Bundle Extras { get; private set; }

		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		Bundle Put(string name, object value) { (Extras ??= new Bundle()).Put(name, value); return Extras; }
		public Intent PutExtra(string name, bool value) { Put(name, value); return this; }
		public Intent PutExtra(string name, int value) { Put(name, value); return this; }
		public Intent PutExtra(string name, long value) { Put(name, value); return this; }
		public Intent PutExtra(string name, double value) { Put(name, value); return this; }
		public Intent PutExtra(string name, string value) { Put(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { Put(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Put(name, value); return this; }
		public Intent PutExtra(string name, IParcelable[] value) { Put(name, value); return this; }
		public Intent PutExtras(Bundle extras) { foreach (var k in extras.KeySet()) Put(k, extras.Get(k)); return this; }

		public bool GetBooleanExtra(string name, bool defaultValue) => Extras != null && Extras.Get(name) is bool b ? b : defaultValue;
		public string GetStringExtra(string name) => Extras?.Get(name) as string;

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		/// <summary>A one-line description for the host's screen.</summary>
		public override string ToString()
		{
			// This differs from Android's Intent.toString, which prints a braced act=/dat= form.
			// Here the action loses its android.intent.action. prefix, falling back to the
			// component's class name or "intent". Then come the data, the type and each extra
			// without its prefix, arrays joined in brackets. For example, ActionSend with type
			// text/plain and ExtraText "hi" gives "SEND type=text/plain TEXT=hi".
			var sb = new System.Text.StringBuilder((Action ?? Component?.ClassName ?? "intent").Replace("android.intent.action.", ""));
			if (Data != null) sb.Append(' ').Append(Data);
			if (Type != null) sb.Append(" type=").Append(Type);
			if (Extras != null)
				foreach (var k in Extras.KeySet()) {
					var v = Extras.Get(k);
					string text = v is Array a ? "[" + string.Join(", ", System.Linq.Enumerable.Cast<object>(a)) + "]" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
					sb.Append(' ').Append(k.Replace("android.intent.extra.", "")).Append("=").Append(text);
				}
			return sb.ToString();
		}
	}
}
