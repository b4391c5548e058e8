// Stands in for the app's backend server: an HTTP server on 127.0.0.1 that serves the REST API under
// both /api/ and /staging/api/ (one shared state) and the pictures under /media/. Startable in-process
// (ApiServer.Start) or alone: dotnet run --project stubs/ApiServer -- --port 5080
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace HotspotServer;

public sealed class ApiServer
{
	readonly WebApplication app;
	readonly ServerState state;

	/// <summary>"http://127.0.0.1:PORT/"; the app's addresses are BaseUrl + "api/" and BaseUrl + "staging/api/".</summary>
	public string BaseUrl { get; private set; }

	ApiServer(WebApplication app, ServerState state) { this.app = app; this.state = state; }

	/// <summary>Starts on the loopback port (0 = a free one) with the seed beside the assembly; returns once listening.</summary>
	public static ApiServer Start(int port = 0)
	{
		var dir = Path.GetDirectoryName(typeof(ApiServer).Assembly.Location);
		var seed = File.Exists(Path.Combine(AppContext.BaseDirectory, "seed.json")) ? Path.Combine(AppContext.BaseDirectory, "seed.json") : Path.Combine(dir, "seed.json");
		var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = dir });
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
		var server = new ApiServer(builder.Build(), ServerState.Load(seed));
		server.app.Map("/api/{**path}", ctx => server.Handle(ctx, "api"));
		server.app.Map("/staging/api/{**path}", ctx => server.Handle(ctx, "staging"));
		server.app.MapGet("/media/{name}", ctx => server.Media(ctx));
		Task.Run(() => server.app.StartAsync()).GetAwaiter().GetResult();
		var address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		server.BaseUrl = address.TrimEnd('/') + "/";
		return server;
	}

	public void Stop() => Task.Run(async () => { await app.StopAsync(); await app.DisposeAsync(); }).GetAwaiter().GetResult();

	/// <summary>The last activation code "sent by SMS" to a phone (10 digits), or null.</summary>
	public string LastCodeFor(string phone) => Read(s => s.LastCodes.GetValueOrDefault(phone));

	/// <summary>Reads the state under its lock, e.g. Read(s => s.Requests.Any(r => r.Prefix == "staging")).</summary>
	public T Read<T>(Func<ServerState, T> read) { lock (state) return read(state); }

	static readonly JsonSerializerOptions json = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	async Task Handle(HttpContext ctx, string prefix)
	{
		var req = ctx.Request;
		var path = ((string)req.RouteValues["path"] ?? "").Trim('/');
		// One "Token <key>" header; a repeated one (RestSharp joins them: "Token a,Token b") is no valid token.
		var tokens = req.Headers.Authorization.ToString().Split(',').Select(t => t.Trim())
			.Where(t => t.StartsWith("Token ")).Select(t => t[6..].Trim()).ToList();
		var token = tokens.Count == 1 ? tokens[0] : null;
		var call = new Call { S = state, BaseUrl = BaseUrl, Token = token };
		int status = 200;
		object body;
		try {
			await ReadArgs(req, call);
			lock (state) {
				try {
					body = Endpoints.Routes.TryGetValue(req.Method + " " + path, out var route) ? route(call)
						: throw new ApiError(404, $"No endpoint {req.Method} {path}/.");
				} catch (ApiError e) { status = e.Status; body = new { message = e.Message }; }
				state.Requests.Add(new RequestRecord(prefix, req.Method, path, call.UserIdOrNull, req.Headers["Client-Version"].ToString(), status));
			}
		} catch (ApiError e) { status = e.Status; body = new { message = e.Message }; }
		catch (Exception e) {
			Console.Error.WriteLine($"ApiServer: {req.Method} {path}: {e}");
			status = 500; body = new { message = "Server error: " + e.Message };
		}
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = "application/json; charset=utf-8";
		await ctx.Response.WriteAsync(JsonSerializer.Serialize(body, json));
	}

	/// <summary>Query, form (and multipart files) and a JSON object body, all as strings.</summary>
	static async Task ReadArgs(HttpRequest req, Call call)
	{
		void add(string k, string v) { if (v != null) { if (!call.Args.TryGetValue(k, out var l)) call.Args[k] = l = new(); l.Add(v); } }
		foreach (var q in req.Query) foreach (var v in q.Value) add(q.Key, v);
		if (req.HasFormContentType) {
			var form = await req.ReadFormAsync();
			foreach (var f in form) foreach (var v in f.Value) add(f.Key, v);
			foreach (var file in form.Files) {
				using var ms = new MemoryStream();
				await file.CopyToAsync(ms);
				call.Files[file.Name] = (file.FileName, ms.ToArray(), file.ContentType);
			}
		} else if (req.ContentType?.Contains("json") == true) {
			JsonDocument doc;
			try { doc = await JsonDocument.ParseAsync(req.Body); } catch (JsonException) { throw new ApiError(400, "Malformed JSON body."); }
			if (doc.RootElement.ValueKind == JsonValueKind.Object)
				foreach (var p in doc.RootElement.EnumerateObject())
					foreach (var v in p.Value.ValueKind == JsonValueKind.Array ? p.Value.EnumerateArray().ToArray() : new[] { p.Value })
						add(p.Name, v.ValueKind switch {
							JsonValueKind.String => v.GetString(), JsonValueKind.True => "1", JsonValueKind.False => "0",
							JsonValueKind.Null or JsonValueKind.Undefined => null, _ => v.GetRawText() });
		}
	}

	async Task Media(HttpContext ctx)
	{
		(byte[] Bytes, string Type) m;
		bool found;
		lock (state) found = state.Media.TryGetValue((string)ctx.Request.RouteValues["name"], out m);
		if (!found) { ctx.Response.StatusCode = 404; return; }
		ctx.Response.ContentType = m.Type;
		await ctx.Response.Body.WriteAsync(m.Bytes);
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		var i = Array.IndexOf(args, "--port");
		var server = ApiServer.Start(i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : 0);
		Console.WriteLine($"Hotspot API server at {server.BaseUrl} (app addresses: {server.BaseUrl}api/ and {server.BaseUrl}staging/api/). Ctrl+C stops it.");
		var done = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		done.Wait();
		server.Stop();
	}
}
