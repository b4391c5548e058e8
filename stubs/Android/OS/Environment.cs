// Stand-in for Mono.Android's Android.OS.Environment, Build and the app's data folder (HOTSPOT_DATA_DIR).
using System;
using System.IO;

namespace Android.OS
{
	public static class Environment
	{
		public static string DirectoryPictures => "Pictures";

		/// <summary>The shared storage folder of that type: a folder in the app's data folder (HOTSPOT_DATA_DIR).</summary>
		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			var dir = Path.Combine(DataDir, "external", type);
			Directory.CreateDirectory(dir);
			return new Java.IO.File(dir);
		}

		/// <summary>HOTSPOT_DATA_DIR, default &lt;LocalApplicationData&gt;/HotspotAndroid (read each time).</summary>
		internal static string DataDir
		{
			get {
				var d = System.Environment.GetEnvironmentVariable("HOTSPOT_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "HotspotAndroid");
				Directory.CreateDirectory(d);
				return d;
			}
		}
	}

	public enum BuildVersionCodes { Kitkat = 19, M = 23 }

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}
}
