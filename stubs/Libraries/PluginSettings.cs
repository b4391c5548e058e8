// Stand-in for Xam.Plugins.Settings (Plugin.Settings): a real key/value store kept in a JSON file
// (settings.json) in the app's data folder (HOTSPOT_DATA_DIR). Every access reads the file again
// and every write is saved at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Hotspot.Libraries
{
	/// <summary>The app's data folder: env HOTSPOT_DATA_DIR, else LocalApplicationData/HotspotAndroid.</summary>
	static class DataFolder
	{
		public static string Path {
			get {
				var dir = Environment.GetEnvironmentVariable ("HOTSPOT_DATA_DIR");
				if (string.IsNullOrWhiteSpace (dir))
					dir = System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "HotspotAndroid");
				Directory.CreateDirectory (dir);
				return dir;
			}
		}
	}
}

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T> (string key, T defaultValue = default(T));
		bool AddOrUpdateValue<T> (string key, T value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static readonly ISettings current = new FileSettings ();
		public static ISettings Current { get { return current; } }
	}

	class FileSettings : ISettings
	{
		static readonly object gate = new object ();
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		static string FilePath { get { return Path.Combine (Hotspot.Libraries.DataFolder.Path, "settings.json"); } }

		static Dictionary<string, JsonElement> Load (string path)
		{
			if (!File.Exists (path))
				return new Dictionary<string, JsonElement> ();
			return JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (path)) ?? new Dictionary<string, JsonElement> ();
		}

		public T GetValueOrDefault<T> (string key, T defaultValue = default(T))
		{
			lock (gate) {
				JsonElement value;
				if (!Load (FilePath).TryGetValue (key, out value) || value.ValueKind == JsonValueKind.Null)
					return defaultValue;
				return value.Deserialize<T> ();
			}
		}

		public bool AddOrUpdateValue<T> (string key, T value)
		{
			lock (gate) {
				var path = FilePath;
				var values = Load (path);
				// Any T that System.Text.Json can serialize is stored in this stub, whereas the
				// library's Android store takes only a fixed set of simple types, such as strings,
				// bools, numbers, Guid and DateTime, and rejects other types.
				var element = JsonSerializer.SerializeToElement (value, options);
				JsonElement old;
				if (values.TryGetValue (key, out old) && old.GetRawText () == element.GetRawText ())
					return false;
				values [key] = element;
				var temp = path + ".tmp";
				File.WriteAllText (temp, JsonSerializer.Serialize (values, options));
				File.Move (temp, path, true);
				return true;
			}
		}
	}
}
