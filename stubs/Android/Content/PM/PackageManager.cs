// Stand-in for Mono.Android's Android.Content.PM: PackageManager (package info from the manifest), PackageInfo,
// ApplicationInfo, ResolveInfo and ScreenOrientation.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Host;

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	[Flags]
	public enum PackageInfoFlags { MatchDefaultOnly = 65536 }

	public class PackageManager : Java.Lang.Object
	{
		internal PackageManager() { }

		/// <summary>versionCode and versionName from Properties/AndroidManifest.xml.</summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Device.PackageName) throw new NameNotFoundException(packageName);
			return new PackageInfo {
				PackageName = packageName,
				VersionCode = int.TryParse(Device.ManifestAttribute("versionCode"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var code) ? code : 0,
				VersionName = Device.ManifestAttribute("versionName"),
			};
		}

		/// <summary>The device has one app for each outside action (a camera, a gallery, a browser...); no camera
		/// app when HOTSPOT_CAMERA_APP is "none".</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
			intent?.Action == Android.Provider.MediaStore.ActionImageCapture && System.Environment.GetEnvironmentVariable("HOTSPOT_CAMERA_APP") == "none"
				? new List<ResolveInfo>() : new List<ResolveInfo> { new ResolveInfo() };

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public int VersionCode { get; set; }
		public string VersionName { get; set; }
	}

	[Flags]
	public enum ApplicationInfoFlags { Debuggable = 2 }

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		/// <summary>A debug build of the app.</summary>
		public ApplicationInfoFlags Flags { get; set; } = ApplicationInfoFlags.Debuggable;
	}

	public class ResolveInfo : Java.Lang.Object { }
}
