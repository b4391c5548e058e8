// Stand-in for Koush's UrlImageViewHelper (Koush namespace): really fetches the image at a URL (http(s) or
// file), decodes it to a Bitmap, sets it on the ImageView on the UI thread and calls the callback there.
// Fetched files are cached in <data folder>/cache/urlimages and decoded bitmaps are kept in memory.
// A failed fetch leaves the placeholder and throws nothing.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

namespace Koush
{
	public interface IUrlImageViewCallback : IJavaObject
	{
		void OnLoaded (ImageView imageView, Bitmap loadedBitmap, string url, bool loadedFromCache);
	}

	public static class UrlImageViewHelper
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };
		static readonly ConcurrentDictionary<string, Bitmap> loaded = new ConcurrentDictionary<string, Bitmap> ();
		// The URL each view waits for: a view recycled for another URL drops the older answer.
		static readonly ConditionalWeakTable<ImageView, string> pending = new ConditionalWeakTable<ImageView, string> ();

		public static void SetUrlDrawable (this ImageView imageView, string url, Drawable placeholder = null, IUrlImageViewCallback callback = null)
		{
			lock (pending)
				pending.AddOrUpdate (imageView, url ?? "");
			Bitmap bitmap;
			if (!string.IsNullOrEmpty (url) && loaded.TryGetValue (url, out bitmap)) {
				Show (imageView, url, bitmap, callback, true);
				return;
			}
			if (placeholder != null)
				imageView.SetImageDrawable (placeholder);
			if (string.IsNullOrEmpty (url))
				return;
			Task.Run (() => {
				Bitmap fetched;
				try {
					fetched = BitmapFactory.DecodeFile (Fetch (url), null);
				} catch (Exception e) {
					Console.WriteLine ("UrlImageViewHelper: could not load " + url + ": " + e.Message);
					return;
				}
				if (fetched == null)
					return;
				loaded [url] = fetched;
				imageView.Post (() => Show (imageView, url, fetched, callback, false));
			});
		}

		static void Show (ImageView imageView, string url, Bitmap bitmap, IUrlImageViewCallback callback, bool fromCache)
		{
			string wanted;
			lock (pending)
				if (!pending.TryGetValue (imageView, out wanted) || wanted != url)
					return;
			imageView.SetImageDrawable (new BitmapDrawable (imageView.Resources, bitmap));
			if (callback != null)
				callback.OnLoaded (imageView, bitmap, url, fromCache);
		}

		/// <summary>Downloads (or copies) the URL's content into the cache folder and returns the file.</summary>
		static string Fetch (string url)
		{
			var uri = new Uri (url, UriKind.Absolute);
			if (uri.IsFile)
				return uri.LocalPath;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
				throw new NotSupportedException ("unsupported scheme " + uri.Scheme);
			var dir = System.IO.Path.Combine (Hotspot.Libraries.DataFolder.Path, "cache", "urlimages");
			Directory.CreateDirectory (dir);
			var file = System.IO.Path.Combine (dir, Convert.ToHexString (SHA256.HashData (Encoding.UTF8.GetBytes (url))) + ".urlimage");
			var bytes = http.GetByteArrayAsync (uri).GetAwaiter ().GetResult ();
			var temp = file + "." + Guid.NewGuid ().ToString ("N") + ".tmp";
			File.WriteAllBytes (temp, bytes);
			File.Move (temp, file, true);
			return file;
		}
	}
}
