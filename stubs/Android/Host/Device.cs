// Part of the stand-in of the Android host: the device's state (the app's resources, the activity stack, dialogs,
// toasts, notifications, outside intents, services) and what Android's system does with intents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android.Host
{
	internal static class Device
	{
		// ---- the app's assembly and resources ----
		static Assembly appAssembly;
		static Type resourceClass;
		static readonly Dictionary<string, Dictionary<string, int>> idsByName = new Dictionary<string, Dictionary<string, int>>();
		static readonly Dictionary<string, Dictionary<int, string>> namesById = new Dictionary<string, Dictionary<int, string>>();

		internal static Assembly AppAssembly
		{
			get {
				if (appAssembly == null)
					appAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetType("HotspotAndroid.Resource") != null);
				return appAssembly;
			}
			set { appAssembly = value; resourceClass = null; idsByName.Clear(); namesById.Clear(); viewTypes = null; }
		}

		static readonly Dictionary<string, string> kindClass = new Dictionary<string, string> {
			["layout"] = "Layout", ["id"] = "Id", ["drawable"] = "Drawable", ["dimen"] = "Dimension", ["menu"] = "Menu",
			["anim"] = "Animation", ["string"] = "String", ["color"] = "Color", ["style"] = "Style", ["mipmap"] = "Mipmap", ["raw"] = "Raw" };

		static void LoadKind(string kind)
		{
			if (idsByName.ContainsKey(kind)) return;
			var byName = new Dictionary<string, int>();
			var byId = new Dictionary<int, string>();
			resourceClass ??= AppAssembly?.GetType("HotspotAndroid.Resource");
			var nested = resourceClass?.GetNestedType(kindClass.TryGetValue(kind, out var c) ? c : kind, BindingFlags.Public | BindingFlags.NonPublic);
			if (nested != null)
				foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
					if (f.FieldType == typeof(int)) {
						int v = (int)f.GetValue(null);
						byName[f.Name] = v;
						byId.TryAdd(v, f.Name);
					}
			idsByName[kind] = byName;
			namesById[kind] = byId;
		}

		internal static int ResourceId(string kind, string name) { LoadKind(kind); return idsByName[kind].TryGetValue(name, out var v) ? v : 0; }
		internal static string ResourceName(string kind, int id) { LoadKind(kind); return namesById[kind].TryGetValue(id, out var n) ? n : null; }

		/// <summary>The id name of a view for the screen ("content" for the framework's content frame).</summary>
		internal static string IdName(int id) => id == -1 || id == 0 ? null : id == Android.Resource.Id.Content ? "content" : ResourceName("id", id);

		/// <summary>"@+id/x", "@id/x", "@layout/x", "@android:id/content" → the id.</summary>
		internal static int ResourceIdFromRef(string reference)
		{
			if (string.IsNullOrEmpty(reference) || reference[0] != '@') throw new ArgumentException("not a resource reference: " + reference);
			var r = reference.Substring(1).TrimStart('+');
			if (r.StartsWith("android:")) {
				var f = typeof(Android.Resource).GetNestedType(r.Substring(8, r.IndexOf('/') - 8) == "id" ? "Id" : "Attribute")?.GetField(ToPascal(r.Substring(r.IndexOf('/') + 1)));
				return f == null ? 0 : (int)f.GetValue(null);
			}
			int slash = r.IndexOf('/');
			int id = ResourceId(r.Substring(0, slash), r.Substring(slash + 1));
			if (id == 0) throw new Android.Content.Res.Resources.NotFoundException("Resource not in the app's Resource class: " + reference);
			return id;
		}
		static string ToPascal(string s) => string.Concat(s.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));

		internal static string ResourcesDir => Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>The XML of a resource file, e.g. ("layout", Resource.Layout.x) → Resources/layout/x.axml.</summary>
		internal static XDocument LoadResourceXml(string kind, int id)
		{
			var name = ResourceName(kind, id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + ")");
			var file = FindResourceFile(kind, name) ?? throw new Android.Content.Res.Resources.NotFoundException("No file for " + kind + "/" + name + " under " + ResourcesDir);
			return XDocument.Load(file);
		}

		/// <summary>The bytes of a resource file (e.g. a drawable's image), or null when there is none.</summary>
		internal static byte[] ReadResourceFile(string kind, int id)
		{
			var name = ResourceName(kind, id);
			var file = name == null ? null : FindResourceFile(kind, name);
			return file == null ? null : File.ReadAllBytes(file);
		}

		internal static string FindResourceFile(string kind, string name)
		{
			// Only the folder named exactly after the kind is searched, so qualified folders such
			// as drawable-hdpi are never looked at, unlike Android, which chooses among them by
			// the device's configuration; the first file whose name without extension matches,
			// ignoring case, is taken.
			var dir = Path.Combine(ResourcesDir, kind);
			if (!Directory.Exists(dir)) return null;
			return Directory.EnumerateFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The resource names of drawables made by Resources.GetDrawable (the screen names images by them).</summary>
		internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Graphics.Drawables.Drawable, string> DrawableNames =
			new System.Runtime.CompilerServices.ConditionalWeakTable<Android.Graphics.Drawables.Drawable, string>();

		/// <summary>The resource name of the image a drawable shows (of a state list: of its first named entry).</summary>
		internal static string DrawableName(Android.Graphics.Drawables.Drawable d)
		{
			if (d == null) return null;
			if (DrawableNames.TryGetValue(d, out var name)) return name;
			if (d is Android.Graphics.Drawables.StateListDrawable)
				if (typeof(Android.Graphics.Drawables.StateListDrawable).GetField("states", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(d)
					is List<KeyValuePair<int[], Android.Graphics.Drawables.Drawable>> states)
					return states.Select(s => DrawableName(s.Value)).FirstOrDefault(n => n != null);
			return null;
		}

		// ---- view classes for layout elements ----
		static Dictionary<string, List<Type>> viewTypes;

		internal static Type ViewTypeForElement(string element)
		{
			if (viewTypes == null) {
				viewTypes = new Dictionary<string, List<Type>>(StringComparer.OrdinalIgnoreCase);
				var mine = typeof(View).Assembly;
				var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && (a == mine || a.GetReferencedAssemblies().Any(n => n.Name == mine.GetName().Name)));
				foreach (var a in assemblies) {
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in types)
						if (typeof(View).IsAssignableFrom(t) && !t.IsAbstract) {
							var keys = new List<string> { t.Name, t.FullName };
							var reg = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
							if (reg != null) keys.Add(reg.Name.Replace('/', '.'));
							foreach (var k in keys) {
								if (!viewTypes.TryGetValue(k, out var list)) viewTypes[k] = list = new List<Type>();
								if (!list.Contains(t)) list.Add(t);
							}
						}
				}
			}
			if (viewTypes.TryGetValue(element, out var found) && found.Count == 1) return found[0];
			if (element.Contains('.')) {
				var simple = element.Substring(element.LastIndexOf('.') + 1);
				if (viewTypes.TryGetValue(simple, out var bySimple)) {
					if (bySimple.Count == 1) return bySimple[0];
					// several classes of that name: the one whose namespace matches the Java package best
					var pkg = element.Substring(0, element.LastIndexOf('.')).Replace(".", "");
					var best = bySimple.FirstOrDefault(t => pkg.EndsWith((t.Namespace ?? "").Replace(".", "").Replace("Xamarin", ""), StringComparison.OrdinalIgnoreCase));
					if (best != null) return best;
				}
			} else if (found != null) {
				var widget = found.FirstOrDefault(t => t.Assembly == typeof(View).Assembly && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit"));
				if (widget != null) return widget;
			}
			throw new InflateException("Error inflating class " + element + ": no such view class");
		}

		// ---- dimensions ----
		internal static float Density => Resources.DisplayMetrics.Density;
		internal static float ParseDimension(string s)
		{
			s = s.Trim();
			if (s.StartsWith("@dimen/")) return Resources.GetDimension(ResourceIdFromRef(s));
			string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			foreach (var u in units)
				if (s.EndsWith(u)) {
					var v = float.Parse(s.Substring(0, s.Length - u.Length), CultureInfo.InvariantCulture);
					switch (u) {
					// Here sp is scaled by Density like dp, unlike Android, which uses the scaled
					// density and so follows the user's font size setting.
					case "dip": case "dp": case "sp": return v * Density;
					// Here pt, in and mm take Density * 160 as the dots per inch, where Android
					// uses the display's xdpi; for example, at density 2, "1in" gives 320 px and
					// "72pt" also gives 320.
					case "pt": return v * Density * 160 / 72f;
					case "in": return v * Density * 160;
					case "mm": return v * Density * 160 / 25.4f;
					default: return v;
					}
				}
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// ---- system objects ----
		internal static Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
		internal static Application Application { get; private set; } = new Application();
		internal static PackageManager PackageManager { get; } = new PackageManager();
		internal static ContentResolver ContentResolver { get; } = new ContentResolver();
		internal static ApplicationInfo AppInfo => new ApplicationInfo { PackageName = PackageName };

		static XDocument manifest;
		internal static XDocument Manifest
		{
			get {
				if (manifest == null) {
					var path = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
					manifest = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("manifest"));
				}
				return manifest;
			}
		}
		internal static string ManifestAttribute(string name) =>
			(string)Manifest.Root.Attribute(XName.Get(name, LayoutInflater.AndroidNs)) ?? (string)Manifest.Root.Attribute(name);
		internal static string PackageName => ManifestAttribute("package") ?? AppAssembly?.GetName().Name;

		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
		internal static Java.Lang.Object GetSystemService(Context context, string name)
		{
			switch (name) {
			case Context.AlarmService: return services.TryGetValue(name, out var a) ? a : services[name] = new AlarmManager();
			case Context.NotificationService: return services.TryGetValue(name, out var n) ? n : services[name] = new NotificationManager();
			case Context.TelephonyService: return services.TryGetValue(name, out var t) ? t : services[name] = new Android.Telephony.TelephonyManager();
			// Any other service name gives null in this stub, unlike Android, which also returns
			// managers for names such as the location or connectivity service.
			default: return null;
			}
		}

		// ---- what the screen shows ----
		internal static readonly List<Activity> Activities = new List<Activity>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly List<(string text, long until)> Toasts = new List<(string, long)>();
		internal static readonly List<(int id, Notification notification)> Notifications = new List<(int, Notification)>();
		internal static readonly List<OutsideIntent> OutsideIntents = new List<OutsideIntent>();
		internal static readonly List<string> Exits = new List<string>();
		internal static string LastCrash;
		static readonly List<(long due, PendingIntent intent)> alarms = new List<(long, PendingIntent)>();
		static readonly Dictionary<Type, Service> runningServices = new Dictionary<Type, Service>();
		internal static int PendingStarts; // activity starts posted but not run yet

		internal sealed class OutsideIntent
		{
			public Intent Intent; public int RequestCode; public object Caller; public Activity From; public bool Answered;
			public bool Open = true; // the other app is on top of ours until Back (or an answer) closes it
			public bool WaitsForResult => RequestCode >= 0 && !Answered;
		}

		internal static Activity TopActivity => Activities.LastOrDefault(a => !a.IsFinishing);

		/// <summary>Forgets everything of an earlier run in this process.</summary>
		internal static void Reset()
		{
			UiLoop.Clear();
			Activities.Clear(); Dialogs.Clear(); Toasts.Clear(); Notifications.Clear(); OutsideIntents.Clear();
			Exits.Clear(); alarms.Clear(); runningServices.Clear(); services.Clear();
			LastCrash = null; PendingStarts = 0; manifest = null;
			Application = new Application();
		}

		internal static void ShowDialog(Dialog d) { Dialogs.Remove(d); Dialogs.Add(d); }
		internal static void RemoveDialog(Dialog d) => Dialogs.Remove(d);
		internal static void ShowToast(string text, int millis) => Toasts.Add((text, UiLoop.Now + millis));
		internal static void Notify(int id, Notification n)
		{
			if (!UiLoop.IsUiThread) { UiLoop.Post(() => Notify(id, n)); return; }
			Notifications.RemoveAll(x => x.id == id);
			Notifications.Add((id, n));
		}

		// ---- activities ----
		static Type AppActivityType(Intent intent)
		{
			var c = intent.Component;
			if (c == null) return null;
			var t = c.Type ?? AppAssembly?.GetType(c.ClassName);
			return t != null && typeof(Activity).IsAssignableFrom(t) ? t : null;
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode, object caller)
		{
			if (!UiLoop.IsUiThread) { UiLoop.Post(() => StartActivity(from, intent, requestCode, caller)); return; }
			var type = AppActivityType(intent);
			var fromActivity = from as Activity ?? (caller as Fragment)?.Activity;
			if (type == null) {
				if (intent.Component != null && typeof(Service).IsAssignableFrom(intent.Component.Type ?? typeof(object)))
					throw new Java.Lang.IllegalArgumentException("not an activity: " + intent.Component.ClassName);
				if (NoMailApp(intent.Action == Intent.ActionChooser ? intent.Extras?.Get(Intent.ExtraIntent) as Intent : intent))
					throw new ActivityNotFoundException("No Activity found to handle " + intent);
				// An intent for another app: recorded for the host, which may answer it (pick).
				OutsideIntents.Add(new OutsideIntent { Intent = intent, RequestCode = requestCode, Caller = caller, From = fromActivity });
				return;
			}
			PendingStarts++;
			UiLoop.Post(() => { PendingStarts--; LaunchActivity(type, intent, requestCode, caller, fromActivity); });
		}

		/// <summary>An e-mail intent when HOTSPOT_MAIL_APP is "none" (the device has no e-mail app).</summary>
		static bool NoMailApp(Intent i) => i != null && System.Environment.GetEnvironmentVariable("HOTSPOT_MAIL_APP") == "none"
			&& ((i.Action == Intent.ActionSend && i.Type == "message/rfc822") || (i.Action == Intent.ActionSendto && i.Data?.Scheme == "mailto"));

		static void LaunchActivity(Type type, Intent intent, int requestCode, object caller, Activity from)
		{
			if ((intent.Flags & ActivityFlags.ClearTop) != 0) {
				var existing = Activities.FindIndex(a => a.GetType() == type && !a.IsFinishing);
				if (existing >= 0) foreach (var a in Activities.Skip(existing).ToList()) FinishNow(a, false);
			}
			if ((intent.Flags & ActivityFlags.ClearTask) != 0) foreach (var a in Activities.ToList()) FinishNow(a, false);
			var previous = TopActivity;
			if (previous != null && previous.Resumed) previous.PerformPause();
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			activity.RequestCodeFromCaller = requestCode;
			activity.Caller = requestCode >= 0 ? caller : null;
			Activities.Add(activity);
			activity.PerformCreate(null);
			if (activity.IsFinishing) return;
			activity.PerformStart();
			activity.PerformResume();
			if (previous != null && !previous.IsFinishing) {
				previous.PerformStop();
				var attr = previous.GetType().GetCustomAttribute<ActivityAttribute>();
				if (attr != null && attr.NoHistory) FinishNow(previous, false);
			}
		}

		internal static void FinishActivity(Activity activity)
		{
			if (activity.IsFinishing) return;
			activity.IsFinishing = true;
			UiLoop.Post(() => FinishNow(activity, true));
		}

		static void FinishNow(Activity activity, bool resumeNext)
		{
			if (!Activities.Contains(activity)) return;
			activity.IsFinishing = true;
			bool wasTop = activity == Activities.Last();
			if (activity.Resumed) activity.PerformPause();
			Activities.Remove(activity);
			foreach (var d in Dialogs.Where(d => d.Context == activity).ToList()) Dialogs.Remove(d);
			if (activity.Created) { activity.PerformStop(); activity.PerformDestroy(); }
			// the result goes to whoever asked
			if (activity.RequestCodeFromCaller >= 0 && activity.Caller != null)
				DeliverResult(activity.Caller, activity.RequestCodeFromCaller, activity.ResultCode, activity.ResultData);
			if (resumeNext && wasTop) {
				var next = TopActivity;
				if (next != null && !next.Resumed) { next.PerformStart(); next.PerformResume(); }
			}
		}

		internal static void DeliverResult(object caller, int requestCode, Result result, Intent data)
		{
			if (caller is Fragment f) { if (f.Activity != null) f.OnActivityResult(requestCode, result, data); }
			else if (caller is Activity a && Activities.Contains(a)) a.PerformActivityResult(requestCode, result, data);
		}

		/// <summary>The app ends as a process end does: no callbacks, every activity and window gone; the message
		/// queue is dropped; the system's alarms stay. Static state is kept (that is the runtime's, not ours).</summary>
		internal static void ExitApp(string reason)
		{
			Exits.Add(reason);
			Activities.Clear();
			Dialogs.Clear();
			PendingStarts = 0;
			runningServices.Clear();
			UiLoop.Clear();
			foreach (var (due, pi) in alarms) ScheduleAlarm(due, pi, false);
		}

		// ---- alarms, services, broadcasts ----
		internal static void SetAlarm(long triggerAtMillisUtc, PendingIntent operation) => ScheduleAlarm(triggerAtMillisUtc, operation, true);
		static void ScheduleAlarm(long due, PendingIntent pi, bool add)
		{
			if (add) alarms.Add((due, pi));
			long delay = Math.Max(0, due - Java.Lang.JavaSystem.CurrentTimeMillis());
			UiLoop.Post(() => {
				if (!alarms.Remove((due, pi))) return;
				pi.Send();
			}, delay);
		}

		internal static ComponentName StartService(Context from, Intent intent)
		{
			var type = intent.Component?.Type;
			if (type == null || !typeof(Service).IsAssignableFrom(type)) return null;
			UiLoop.Post(() => {
				if (!runningServices.TryGetValue(type, out var service)) {
					service = (Service)Activator.CreateInstance(type);
					runningServices[type] = service;
					service.OnCreate();
				}
				service.OnStartCommand(intent, 0, 1);
			});
			return intent.Component;
		}
		internal static void ServiceStopped(Service s)
		{
			if (runningServices.TryGetValue(s.GetType(), out var r) && r == s) { runningServices.Remove(s.GetType()); s.OnDestroy(); }
		}

		internal static void SendBroadcast(Context from, Intent intent)
		{
			if (AppAssembly == null || intent.Action == null) return;
			foreach (var t in AppAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
				if (t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))) {
					var receiver = (BroadcastReceiver)Activator.CreateInstance(t);
					UiLoop.Post(() => receiver.OnReceive(Application, intent));
				}
		}
	}
}
