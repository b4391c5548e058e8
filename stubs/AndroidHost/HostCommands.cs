// The host's commands, shared by the console host and the tests: each runs one line against
// the app through the stand-in's host API (Android.Host.AndroidDevice), lets the app run until idle and answers
// the screen.
using System;
using System.Globalization;
using Android.Host;

namespace AndroidHost
{
	public static class HostCommands
	{
		public const string Help =
			"screen | tap <id or text> (or <list id>[<row>]/<id or text>) | swipe <id or text> [right] | type <id> <text> | item <id> <position> | back | " +
			"dialog <button text> | js <name>.<method> [arg] | pick <file> | push <message> | notification | wait <ms> | quit";

		/// <summary>Unless HOTSPOT_API_URL is set, starts the server replacement on a free loopback port and points the
		/// app at it (HOTSPOT_API_URL, HOTSPOT_STAGING_URL). Returns the server, or null when one was named.</summary>
		public static HotspotServer.ApiServer StartServerIfNeeded()
		{
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOTSPOT_API_URL"))) return null;
			var server = HotspotServer.ApiServer.Start();
			Environment.SetEnvironmentVariable("HOTSPOT_API_URL", server.BaseUrl + "api/");
			Environment.SetEnvironmentVariable("HOTSPOT_STAGING_URL", server.BaseUrl + "staging/api/");
			return server;
		}

		/// <summary>Starts the app's main launcher activity (a fresh run of the stand-in), runs until idle, answers the screen.</summary>
		public static string StartApp()
		{
			AndroidDevice.Start(typeof(HotspotAndroid.LaunchActivity).Assembly);
			AndroidDevice.RunUntilIdle();
			return AndroidDevice.Screen();
		}

		/// <summary>True when the app has closed (no activity left) or exited.</summary>
		public static bool AppExited => AndroidDevice.HasExited;

		/// <summary>Runs one command line; answers the screen afterwards (after "! reason" when the command could not be
		/// carried out), or null for quit.</summary>
		public static string Run(string line)
		{
			line = (line ?? "").Trim();
			if (line.Length == 0) return AndroidDevice.Screen();
			int sp = line.IndexOf(' ');
			string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
			string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			string answer = null;
			int exits = AndroidDevice.Exits.Count;
			try {
				switch (cmd) {
				case "quit": case "exit": return null;
				case "screen": break;
				case "tap": AndroidDevice.Tap(Need(rest, "tap <id or text>")); break;
				case "type": {
					Need(rest, "type <id> <text>");
					int s = rest.IndexOf(' ');
					AndroidDevice.Type(s < 0 ? rest : rest.Substring(0, s), s < 0 ? "" : rest.Substring(s + 1));
					break;
				}
				case "item": {
					var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length != 2 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int pos))
						throw new HostCommandException("usage: item <id> <position>");
					AndroidDevice.Item(parts[0], pos);
					break;
				}
				case "swipe": {
					bool right = rest.EndsWith(" right", StringComparison.OrdinalIgnoreCase);
					AndroidDevice.Swipe(Need(right ? rest.Substring(0, rest.Length - 6).Trim() : rest, "swipe <id or text> [right]"), !right);
					break;
				}
				case "back": AndroidDevice.Back(); break;
				case "dialog": AndroidDevice.Dialog(Need(rest, "dialog <button text>")); break;
				case "js": {
					Need(rest, "js <name>.<method> [arg]");
					int s = rest.IndexOf(' ');
					string call = s < 0 ? rest : rest.Substring(0, s);
					int dot = call.LastIndexOf('.');
					if (dot <= 0) throw new HostCommandException("usage: js <name>.<method> [arg]");
					var result = AndroidDevice.Js(call.Substring(0, dot), call.Substring(dot + 1), s < 0 ? null : rest.Substring(s + 1));
					if (result != null) answer = "js returned: " + result;
					break;
				}
				case "pick": AndroidDevice.Pick(Need(rest, "pick <file>")); break;
				case "push": {
					var message = rest;
					AndroidDevice.RunOnUiThread(() => {
						if (!Gcm.Client.GcmClient.DeliverMessage(message)) throw new HostCommandException("the app has not registered for push");
					});
					break;
				}
				case "notification": AndroidDevice.Notification(); break;
				case "wait": {
					if (!int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out int ms) || ms < 0) throw new HostCommandException("usage: wait <ms>");
					AndroidDevice.Wait(ms);
					break;
				}
				case "help": return Help;
				default: throw new HostCommandException("unknown command '" + cmd + "'; commands: " + Help);
				}
			} catch (HostCommandException e) {
				answer = "! " + e.Message;
			}
			AndroidDevice.RunUntilIdle();
			var ended = AndroidDevice.Exits;
			for (int i = exits; i < ended.Count; i++) answer = (answer == null ? "" : answer + "\n") + "(the app's process ended: " + ended[i] + ")";
			var screen = AndroidDevice.Screen();
			return answer == null ? screen : answer + "\n" + screen;
		}

		static string Need(string arg, string usage) => arg.Length > 0 ? arg : throw new HostCommandException("usage: " + usage);
	}
}
