// Stand-in for Mono.Android's Android.Content: Context, ContextWrapper, BroadcastReceiver, ComponentName,
// ContentResolver, IDialogInterface.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";

		protected Context() { }
		protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

		public abstract Resources Resources { get; }
		public abstract Context ApplicationContext { get; }
		public abstract string PackageName { get; }
		public abstract PackageManager PackageManager { get; }
		public abstract ContentResolver ContentResolver { get; }
		public abstract Java.Lang.Object GetSystemService(string name);
		public abstract void StartActivity(Intent intent);
		public abstract ComponentName StartService(Intent service);
		public abstract void SendBroadcast(Intent intent);
		public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public virtual ApplicationInfo ApplicationInfo => Device.AppInfo;
	}

	public class ContextWrapper : Context
	{
		Context baseContext;
		/// <summary>
		/// Every member below answers from the shared Device, not from the wrapped context, which
		/// is stored here but never read; Android's ContextWrapper forwards each of these calls to
		/// its base context.
		/// </summary>
		public ContextWrapper(Context @base) { baseContext = @base; }
		protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

		public override Resources Resources => Device.Resources;
		public override Context ApplicationContext => Device.Application;
		public override string PackageName => Device.PackageName;
		public override PackageManager PackageManager => Device.PackageManager;
		public override ContentResolver ContentResolver => Device.ContentResolver;
		public override Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(this, name);
		public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1, null);
		public override ComponentName StartService(Intent service) => Device.StartService(this, service);
		public override void SendBroadcast(Intent intent) => Device.SendBroadcast(this, intent);
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type) { PackageName = context?.PackageName; ClassName = type.FullName; Type = type; }
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public string PackageName { get; }
		public string ClassName { get; }
		internal Type Type { get; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }
		protected BroadcastReceiver(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>Opens a picked file (file:// or a plain path) for reading.</summary>
		public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
		{
			var s = uri.ToString();
			if (s.StartsWith("file://")) s = new System.Uri(s).LocalPath;
			return System.IO.File.OpenRead(s);
		}
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public interface IDialogInterface : Android.Runtime.IJavaObject
	{
		void Dismiss();
		void Cancel();
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}
}

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }
}
