// Part of the stand-in of the Android host: the host-control API the host program and the tests use to start the
// app, wait until it is idle, read the screen and act as the person holding the phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	/// <summary>A command the host cannot carry out (no such view, no open dialog...).</summary>
	public class HostCommandException : Exception
	{
		public HostCommandException(string message) : base(message) { }
	}

	public static class AndroidDevice
	{
		/// <summary>Starts the app's [Activity(MainLauncher = true)] activity on the UI thread; forgets any earlier run.
		/// The device's locale is en-US (for this process's threads).</summary>
		public static void Start(Assembly appAssembly)
		{
			var locale = System.Globalization.CultureInfo.GetCultureInfo("en-US");
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = locale;
			System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = locale;
			System.Globalization.CultureInfo.CurrentCulture = locale;
			// Work left running by an earlier run in this process ends first, so it isn't counted as foreign.
			if (UiLoop.Context != null) RunUntilIdle();
			UiLoop.EnsureStarted();
			UiLoop.Crash = OnCrash;
			foreignBusy = BusyWorkers();
			UiLoop.Invoke(() => {
				System.Globalization.CultureInfo.CurrentCulture = locale;
				System.Globalization.CultureInfo.CurrentUICulture = locale;
				Device.Reset();
				Device.AppAssembly = appAssembly;
				var main = appAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
					?? throw new HostCommandException("no activity has [Activity(MainLauncher = true)]");
				Device.StartActivity(Device.Application, new Intent(Device.Application, main) { Action = "android.intent.action.MAIN" }, -1, null);
			});
		}

		static void OnCrash(Exception e)
		{
			Device.LastCrash = e.ToString();
			Console.Error.WriteLine("The app crashed (an exception on the UI thread):\n" + e);
			Device.ExitApp("crash: " + e.GetType().FullName + ": " + e.Message);
		}

		/// <summary>Thread-pool threads busy with work that is not the app's (e.g. a test runner's), counted when the app
		/// starts and adjusted when a wait ends.</summary>
		static int foreignBusy;

		/// <summary>Busy thread-pool worker threads, not counting the caller's.</summary>
		static int BusyWorkers()
		{
			ThreadPool.GetAvailableThreads(out int available, out _);
			ThreadPool.GetMaxThreads(out int max, out _);
			return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
		}

		/// <summary>Runs until the app is idle: the UI queue has nothing due within a second, and no thread-pool work
		/// waits or runs (beyond the foreign work counted at the start), for a quiet 250 ms; at most 15 s.</summary>
		public static void RunUntilIdle() => RunUntilIdle(TimeSpan.FromSeconds(15));

		public static void RunUntilIdle(TimeSpan max)
		{
			var sw = Stopwatch.StartNew();
			long quietSince = -1;
			while (sw.Elapsed < max) {
				int busy = BusyWorkers();
				bool quiet = UiLoop.IsQuiet(1000) && ThreadPool.PendingWorkItemCount == 0 && busy <= foreignBusy;
				if (!quiet) quietSince = -1;
				else if (quietSince < 0) quietSince = sw.ElapsedMilliseconds;
				else if (sw.ElapsedMilliseconds - quietSince >= 250) { foreignBusy = busy; return; }
				Thread.Sleep(10);
			}
			// Still busy after the longest wait: what keeps running is taken as not the app's from now on.
			if (UiLoop.IsQuiet(1000) && ThreadPool.PendingWorkItemCount == 0) foreignBusy = BusyWorkers();
		}

		/// <summary>Runs an action on the UI thread and waits for it (for the host program, e.g. to deliver a push).
		/// An exception of the app's code there is a crash, as on the phone.</summary>
		public static void RunOnUiThread(Action action) => UiLoop.Invoke(() => AppCode(action));

		static void AppCode(Action action)
		{
			try { action(); }
			catch (HostCommandException) { throw; }
			catch (ProcessExitException) { }
			catch (Exception e) { OnCrash(e); }
		}

		/// <summary>True when no activity is left and none is about to start (the app has closed or exited).</summary>
		public static bool HasExited => UiLoop.Invoke(() => Device.Activities.Count == 0 && Device.PendingStarts == 0);

		/// <summary>Each time the app's process ended (JavaSystem.Exit, a crash), with the reason.</summary>
		public static IReadOnlyList<string> Exits => UiLoop.Invoke(() => Device.Exits.ToList());
		public static string LastCrash => UiLoop.Invoke(() => Device.LastCrash);
		/// <summary>Every intent the app sent to another app (view a URL, dial, mail, choosers, camera...), oldest first.</summary>
		public static IReadOnlyList<string> OutsideIntents => UiLoop.Invoke(() => Device.OutsideIntents.Select(o => o.Intent.ToString()).ToList());
		public static string TopActivityName => UiLoop.Invoke(() => Device.TopActivity?.GetType().Name);

		public static string Screen() => UiLoop.Invoke(() => ScreenText.Render());

		// ---- the person's actions ----

		/// <summary>Clicks the visible view with that id name, else the one with that text (open dialogs first).</summary>
		public static void Tap(string idOrText) => UiLoop.Invoke(() => {
			var view = ScreenText.Find(idOrText, v => true) ?? throw new HostCommandException("no visible view with id or text '" + idOrText + "'");
			AppCode(() => ScreenText.TapView(view));
		});

		public static void Type(string id, string text) => UiLoop.Invoke(() => {
			var view = ScreenText.Find(id, v => v is EditText) as EditText ?? throw new HostCommandException("no visible text field '" + id + "'");
			if (!view.Enabled) throw new HostCommandException("the field '" + id + "' is disabled");
			AppCode(() => view.Text = text);
		});

		public static void Item(string listId, int position) => UiLoop.Invoke(() => {
			var list = ScreenText.Find(listId, v => v is AdapterView) as AdapterView ?? throw new HostCommandException("no visible list '" + listId + "'");
			bool taken = false;
			AppCode(() => taken = list.HostItemClick(position));
			if (!taken) throw new HostCommandException("row " + position + " takes no click (not enabled, or no ItemClick handler)");
		});

		public static void Back() => UiLoop.Invoke(() => AppCode(() => {
			var other = Device.OutsideIntents.LastOrDefault(o => o.Open);
			if (other != null) {
				// Back leaves the other app; one that was asked for a result answers Canceled.
				other.Open = false;
				if (other.WaitsForResult) {
					other.Answered = true;
					Device.DeliverResult(other.Caller, other.RequestCode, Result.Canceled, null);
				}
				return;
			}
			var dialog = Device.Dialogs.LastOrDefault(d => !d.Hidden);
			if (dialog != null) { dialog.OnBackPressed(); return; }
			var top = Device.TopActivity ?? throw new HostCommandException("no activity is open");
			top.OnBackPressed();
		}));

		/// <summary>Drags a finger across the visible view (leftwards, or rightwards): the touches go to it, and up to its
		/// parents until one takes them, as a pager does; when none does, to what fills it (e.g. a map in a frame).</summary>
		public static void Swipe(string idOrText, bool leftwards) => UiLoop.Invoke(() => {
			var view = ScreenText.Find(idOrText, v => true) ?? throw new HostCommandException("no visible view with id or text '" + idOrText + "'");
			AppCode(() => {
				var chain = new List<View>();
				for (var v = view; v != null; v = v.Parent as View) chain.Add(v);
				foreach (var v in chain.Concat(ScreenText.Walk(view).Skip(1))) {
					float from = v.Width * (leftwards ? 0.9f : 0.1f), to = v.Width * (leftwards ? 0.1f : 0.9f), y = v.Height / 2f;
					if (!v.OnTouchEvent(new MotionEvent(MotionEventActions.Down, from, y))) continue;
					v.OnTouchEvent(new MotionEvent(MotionEventActions.Move, to, y));
					v.OnTouchEvent(new MotionEvent(MotionEventActions.Up, to, y));
					return;
				}
				throw new HostCommandException("nothing there takes a swipe");
			});
		});

		/// <summary>Presses the button with that text on the open dialog (the top one first).</summary>
		public static void Dialog(string buttonText) => UiLoop.Invoke(() => {
			foreach (var d in Enumerable.Reverse(Device.Dialogs).Where(d => !d.Hidden).ToList()) {
				var b = ScreenText.FindIn(d.Window.DecorView, buttonText, v => v is Button || v.HasClickHandler);
				if (b != null) { AppCode(() => ScreenText.TapView(b)); return; }
			}
			throw new HostCommandException(Device.Dialogs.Count == 0 ? "no dialog is open" : "the dialog has no button '" + buttonText + "'");
		});

		/// <summary>The loaded page's script calls name.method(arg) on a JavaScript interface of the visible WebView.
		/// The call runs on a background thread, as the WebView's JavaBridge thread does; returns what it returns.</summary>
		public static string Js(string name, string method, string arg)
		{
			var web = UiLoop.Invoke(() => ScreenText.AllVisible().OfType<Android.Webkit.WebView>().LastOrDefault(w => w.JavascriptInterfaces.ContainsKey(name)))
				?? throw new HostCommandException("no visible page has a JavaScript interface '" + name + "'");
			var obj = web.JavascriptInterfaces[name];
			var m = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == method && x.GetCustomAttribute<Android.Webkit.JavascriptInterfaceAttribute>() != null && x.GetParameters().Length == (arg == null ? 0 : 1))
				?? throw new HostCommandException(name + " has no JavaScript interface method " + method + "(" + (arg == null ? "" : "arg") + ")");
			object result = null;
			var t = new Thread(() => {
				try { result = m.Invoke(obj, arg == null ? null : new object[] { arg }); }
				catch (TargetInvocationException e) when (!(e.InnerException is ProcessExitException)) { UiLoop.Post(() => OnCrash(e.InnerException)); }
				catch (TargetInvocationException) { }
			}) { IsBackground = true, Name = "JavaBridge" };
			t.Start();
			t.Join();
			return result?.ToString();
		}

		/// <summary>Answers the newest outside request that waits for a result (a picture chooser, camera, gallery) with
		/// the file: the camera's output file gets a copy of it; a chooser or gallery gets its Uri.</summary>
		public static void Pick(string file) => UiLoop.Invoke(() => {
			var path = System.IO.Path.GetFullPath(file);
			if (!System.IO.File.Exists(path)) throw new HostCommandException("no file " + path);
			var request = Device.OutsideIntents.LastOrDefault(o => o.WaitsForResult) ?? throw new HostCommandException("nothing waits for a picture");
			request.Answered = true;
			request.Open = false;
			var intent = request.Intent;
			if (intent.Action == Intent.ActionChooser) intent = intent.Extras?.Get(Intent.ExtraIntent) as Intent ?? intent;
			Intent data;
			if (intent.Action == Android.Provider.MediaStore.ActionImageCapture && intent.Extras?.Get(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output) {
				System.IO.File.Copy(path, new Uri(output.ToString()).LocalPath, true);
				data = null;
			} else data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) };
			var caller = request.Caller;
			int code = request.RequestCode;
			UiLoop.Post(() => AppCode(() => Device.DeliverResult(caller, code, Result.Ok, data)));
		});

		/// <summary>Opens the newest notification: sends its PendingIntent (an auto-cancel one goes away).</summary>
		public static void Notification() => UiLoop.Invoke(() => {
			if (Device.Notifications.Count == 0) throw new HostCommandException("no notification");
			var (id, n) = Device.Notifications.Last();
			if (n.AutoCancel) Device.Notifications.RemoveAll(x => x.id == id);
			if (n.ContentIntent == null) return;
			AppCode(() => n.ContentIntent.Send());
		});

		/// <summary>Lets the app run for that long, then until it is idle.</summary>
		public static void Wait(int millis)
		{
			Thread.Sleep(millis);
			RunUntilIdle();
		}
	}
}
