// The console host: does Android's part for the app. Starts the server replacement in this
// process unless HOTSPOT_API_URL names a server, starts the app's main launcher activity, prints the screen, then
// runs the commands read from standard input (one a line) until EOF, quit, or the app exits.
using System;

namespace AndroidHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var server = HostCommands.StartServerIfNeeded();
			try {
				if (server != null) Console.WriteLine("(API server replacement at " + server.BaseUrl + ")");
				Console.WriteLine(HostCommands.StartApp());
				bool echo = Console.IsInputRedirected;
				string line;
				while (!HostCommands.AppExited && (line = Console.ReadLine()) != null) {
					if (echo) Console.WriteLine("> " + line);
					string output;
					try { output = HostCommands.Run(line); }
					catch (Exception e) { output = "! the host failed: " + e; }
					if (output == null) break;
					Console.WriteLine(output);
				}
				if (HostCommands.AppExited) Console.WriteLine("(the app has exited)");
				return 0;
			} finally {
				server?.Stop();
			}
		}
	}
}
