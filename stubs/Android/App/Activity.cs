// Stand-in for Mono.Android's Android.App.Activity, Application, ActionBar and the activity attributes.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : ContextWrapper
	{
		public Activity() : base(null) { }
		protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Intent Intent { get; set; }
		internal bool IsFinishing, IsDestroyed;
		internal bool Created, Resumed;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal int RequestCodeFromCaller = -1;
		internal object Caller; // the activity or fragment that asked for a result

		FragmentManager fragmentManager;
		public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this, null);
		Window window;
		public Window Window => window ??= new Window(this);
		ActionBar actionBar;
		public ActionBar ActionBar => actionBar ??= new ActionBar(this);
		internal ActionBar ActionBarIfAny => actionBar;
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		protected virtual void OnCreate(Bundle savedInstanceState) { Created = true; }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		internal void PerformCreate(Bundle b)
		{
			OnCreate(b);
			if (!Created) throw new SuperNotCalledException("Activity " + GetType().FullName + " did not call through to super.onCreate()");
			FragmentManager.DispatchActivityCreated();
		}
		/// <summary>
		/// Start only runs queued transactions here, so fragments stay at the created state until
		/// resume, unlike Android, which starts them at this point.
		/// </summary>
		internal void PerformStart() => FragmentManager.ExecutePendingTransactions();
		internal void PerformResume() { Resumed = true; FragmentManager.DispatchResume(); }
		internal void PerformPause() { Resumed = false; FragmentManager.DispatchPause(); }
		/// <summary>
		/// Stopping leaves the fragments where they are in this stub, unlike Android, where the
		/// activity's stop also stops its fragments.
		/// </summary>
		internal void PerformStop() { }
		internal void PerformDestroy() { IsDestroyed = true; FragmentManager.DispatchDestroy(); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

		public virtual void OnBackPressed()
		{
			if (!FragmentManager.PopBackStackImmediate()) Finish();
		}

		public virtual void Finish() => Device.FinishActivity(this);

		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

		public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode, this);

		public void SetContentView(int layoutResID)
		{
			var content = Window.ContentFrame;
			content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, content, true);
		}

		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

		public void RunOnUiThread(Action action)
		{
			if (UiLoop.IsUiThread) action(); else UiLoop.Post(action);
		}

		public override string ToString() => GetType().Name;
	}

	internal sealed class SuperNotCalledException : Exception
	{
		public SuperNotCalledException(string message) : base(message) { }
	}

	public class Application : ContextWrapper
	{
		public Application() : base(null) { }
		protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public virtual void OnCreate() { }
	}

	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar(Activity activity) { this.activity = activity; }
		readonly Activity activity;
		bool showCustom;
		public View CustomView { get; private set; }
		/// <summary>The custom view, when the bar shows it (for the screen).</summary>
		internal View ShownCustomView => showCustom && !activity.Window.NoTitle ? CustomView : null;

		public void SetDisplayShowCustomEnabled(bool showCustom) { this.showCustom = showCustom; }
		/// <summary>
		/// The title and home flags are ignored in this stub, unlike Android's ActionBar, which
		/// shows or hides the title and the home icon with them.
		/// </summary>
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetCustomView(View view, LayoutParams layoutParams)
		{
			if (CustomView?.Parent is ViewGroup old) old.RemoveView(CustomView);
			view.LayoutParameters = layoutParams;
			CustomView = view;
		}

		public class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ServiceAttribute : Attribute { }
}
