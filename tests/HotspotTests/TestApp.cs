// Starts the server replacement once for the test process and drives the app through the host's own commands.
using System.Text.RegularExpressions;
using AndroidHost;
using HotspotServer;
using HotspotShared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HotspotTests;

public static class TestApp
{
	public static readonly ApiServer Server = StartServer();
	static int runs;

	// Seed venue 102 opens two hours after the server starts; a local hour near midday keeps that window within today.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void SetLocalTimeNearMidday()
	{
		var hours = 12 - DateTime.UtcNow.Hour;
		Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours));
		TimeZoneInfo.ClearCachedData();
	}

	static ApiServer StartServer()
	{
		Environment.SetEnvironmentVariable("HOTSPOT_API_URL", null);
		Environment.SetEnvironmentVariable("HOTSPOT_POSITION", null);
		return HostCommands.StartServerIfNeeded();
	}

	/// <summary>A fresh device: new data folder (signed out), a new client as at process start, the launcher activity.</summary>
	public static string Start(string dataDir = null)
	{
		_ = Server;
		Environment.SetEnvironmentVariable("HOTSPOT_DATA_DIR", dataDir ?? NewDataDir());
		HotspotApi.Instance.ResetClient();
		return HostCommands.StartApp();
	}

	public static string NewDataDir() =>
		Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hotspot-tests", Environment.ProcessId + "-" + ++runs)).FullName;

	public static string Run(string command) => HostCommands.Run(command);

	/// <summary>Runs the commands in order and answers the last screen.</summary>
	public static string Run(params string[] commands) => commands.Aggregate("", (_, c) => Run(c));

	static readonly Random random = new();
	public static string NewPhone() => "415" + random.Next(2000000, 9999999);

	/// <summary>Signs up by e-mail with a new phone and the printed code; answers home's screen and the phone.</summary>
	public static (string screen, string phone) SignUp(string promo = "", string name = "Test Person")
	{
		Start();
		var phone = NewPhone();
		Run("tap SIGN UP WITH EMAIL", "type firstTextField " + name, "type thirdTextField " + phone);
		if (promo.Length > 0) Run("type fourthTextField " + promo);
		Run("tap Register");
		Run("type secondTextField " + Server.LastCodeFor(phone), "tap nextButton");
		return (Run("tap LATER"), phone);
	}

	/// <summary>Signs up as SignUp does, on a device whose address book is the JSON given.</summary>
	public static (string screen, string phone) SignUpWithAddressBook(string json, string promo = "")
	{
		var file = Path.Combine(NewDataDir(), "book.json");
		File.WriteAllText(file, json);
		Environment.SetEnvironmentVariable("HOTSPOT_CONTACTS_FILE", file);
		try {
			// A fresh process starts with an unread address book.
			typeof(ContactListViewModel).GetProperty("HasInitialized").SetValue(ContactListViewModel.Instance, false);
			return SignUp(promo);
		} finally {
			Environment.SetEnvironmentVariable("HOTSPOT_CONTACTS_FILE", null);
		}
	}

	public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

	/// <summary>How many handlers the source's event has now.</summary>
	public static int Handlers(object source, string eventName)
	{
		for (var type = source.GetType(); type != null; type = type.BaseType)
			if (type.GetField(eventName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) is { } field)
				return (field.GetValue(source) as Delegate)?.GetInvocationList().Length ?? 0;
		throw new ArgumentException(eventName);
	}

	/// <summary>Runs the commands while the app's server can't be reached (a loopback port that nothing listens on).</summary>
	public static string Offline(params string[] commands) => Elsewhere(null, commands);

	/// <summary>Runs the commands while a proxy before the server answers each request with its own error page.</summary>
	public static string BehindAFailingProxy(params string[] commands) =>
		Elsewhere("HTTP/1.1 502 Bad Gateway\r\nContent-Type: text/html\r\nContent-Length: 24\r\nConnection: close\r\n\r\n<h1>502 Bad Gateway</h1>", commands);

	static string Elsewhere(string answer, string[] commands)
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		if (answer == null) listener.Stop();
		else _ = Task.Run(async () => {
			try {
				while (true) using (var client = await listener.AcceptTcpClientAsync()) {
					var stream = client.GetStream();
					await stream.ReadAsync(new byte[65536]);
					await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes(answer));
				}
			} catch (Exception) { } // stopped
		});
		var url = HotspotApi.Instance.BaseUrl;
		HotspotApi.Instance.SwitchServer("http://127.0.0.1:" + port + "/api/");
		try { return Run(commands); } finally { HotspotApi.Instance.SwitchServer(url); listener.Stop(); }
	}
}
