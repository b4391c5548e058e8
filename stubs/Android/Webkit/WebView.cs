// Stand-in for Mono.Android's Android.Webkit: WebView (keeps the page it loaded, its JavaScript interfaces and the
// script the app runs on it; runs no script itself), WebSettings, WebViewClient, WebChromeClient, ConsoleMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public enum CacheModes { Default = -1, NoCache = 2 }

	public class WebSettings : Java.Lang.Object
	{
		internal WebSettings() { }
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public CacheModes CacheMode { get; set; } = CacheModes.Default;
	}

	public interface IValueCallback : IJavaObject
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public class WebView : ViewGroup
	{
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		/// <summary>The HTML given with LoadData/LoadDataWithBaseURL (null when a URL was loaded).</summary>
		public string LoadedData { get; private set; }
		/// <summary>The JavaScript interfaces by name, which the host can call as the page's script would.</summary>
		public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => interfaces;
		/// <summary>Every script the app ran on the page, in order.</summary>
		public IReadOnlyList<string> Scripts => scripts;

		readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
		readonly List<string> scripts = new List<string>();
		WebViewClient client;
		WebChromeClient chrome;

		public void SetWebViewClient(WebViewClient client) { this.client = client; }
		/// <summary>
		/// The chrome client is only stored: Android passes the page's console messages to
		/// OnConsoleMessage, but nothing here ever calls it.
		/// </summary>
		public void SetWebChromeClient(WebChromeClient client) { chrome = client; }
		public void AddJavascriptInterface(Java.Lang.Object @object, string name) { interfaces[name] = @object; }
		/// <summary>
		/// Empty body: unlike Android, which turns on remote debugging of the WebView's pages, this
		/// call does nothing.
		/// </summary>
		public static void SetWebContentsDebuggingEnabled(bool enabled) { }

		public void LoadUrl(string url)
		{
			// A javascript: URL is only recorded in Scripts; Android would run it in the page.
			if (url.StartsWith("javascript:")) { scripts.Add(url.Substring("javascript:".Length)); return; }
			if (client != null && !url.StartsWith("file:") && client.ShouldOverrideUrlLoading(this, url)) return;
			Url = url;
			LoadedData = null;
			PageLoaded(url);
		}

		public void LoadData(string data, string mimeType, string encoding)
		{
			Url = "data:" + mimeType;
			LoadedData = data;
			PageLoaded(Url);
		}

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl ?? "about:blank";
			LoadedData = data;
			PageLoaded(Url);
		}

		/// <summary>The page loads on later turns of the UI loop: OnPageStarted, then OnPageFinished.</summary>
		void PageLoaded(string url)
		{
			UiLoop.Post(() => {
				if (Url != url) return;
				client?.OnPageStarted(this, url, null);
				UiLoop.Post(() => { if (Url == url) client?.OnPageFinished(this, url); });
			});
		}

		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			scripts.Add(script);
			// The callback always gets the string "null", where Android runs the script and passes
			// its result encoded as JSON.
			if (resultCallback != null) UiLoop.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
		}

		public override string ScreenText
		{
			get {
				if (Url == null) return null;
				var s = LoadedData != null ? "page (" + LoadedData.Length + " chars of HTML) at " + Url : Url;
				if (interfaces.Count > 0) s += " js:" + string.Join(",", interfaces.Keys);
				if (scripts.Count > 0) { var last = scripts[scripts.Count - 1]; s += " ran:" + (last.Length > 60 ? last.Substring(0, 60) + "…" : last); }
				return s;
			}
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
	}

	public class ConsoleMessage : Java.Lang.Object
	{
		readonly string message, sourceId;
		readonly int line;
		public ConsoleMessage(string message, string sourceId, int lineNumber) { this.message = message; this.sourceId = sourceId; line = lineNumber; }
		public string Message() => message;
		public string SourceId() => sourceId;
		public int LineNumber() => line;
	}
}
