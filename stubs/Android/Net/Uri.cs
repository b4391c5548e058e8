// Stand-in for Mono.Android's Android.Net.Uri: an immutable URI reference kept as its text.
using System;

namespace Android.Net
{
	public class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string text;
		Uri(string text) { this.text = text; }

		public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

		/// <summary>A file: URI of the file's absolute path, e.g. file:///data/pic.jpg.</summary>
		public static Uri FromFile(Java.IO.File file)
		{
			if (file == null) throw new ArgumentNullException(nameof(file));
			return new Uri("file://" + Encode(file.AbsolutePath, "/"));
		}

		/// <summary>scheme:ssp#fragment with the parts percent-encoded, e.g. mailto:info%40x.example.</summary>
		public static Uri FromParts(string scheme, string ssp, string fragment)
			=> new Uri(scheme + ":" + Encode(ssp, "") + (fragment == null ? "" : "#" + Encode(fragment, "")));

		static string Encode(string s, string allow)
		{
			var sb = new System.Text.StringBuilder();
			foreach (var b in System.Text.Encoding.UTF8.GetBytes(s ?? "")) {
				char c = (char)b;
				if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0 || allow.IndexOf(c) >= 0)) sb.Append(c);
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		public string Scheme { get { int i = text.IndexOf(':'); int s = text.IndexOfAny(new[] { '/', '?', '#' }); return i > 0 && (s < 0 || i < s) ? text.Substring(0, i) : null; } }

		/// <summary>The decoded path: of "file:///a/b.jpg" it is "/a/b.jpg"; an opaque URI (mailto:, tel:) has none.</summary>
		public string Path
		{
			get {
				var rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
				if (Scheme != null && !rest.StartsWith("/")) return null;
				if (rest.StartsWith("//")) { int i = rest.IndexOf('/', 2); rest = i < 0 ? "" : rest.Substring(i); }
				int end = rest.IndexOfAny(new[] { '?', '#' });
				if (end >= 0) rest = rest.Substring(0, end);
				return System.Uri.UnescapeDataString(rest);
			}
		}

		public override string ToString() => text;
		public override bool Equals(object obj) => obj is Uri u && u.text == text;
		public override int GetHashCode() => text.GetHashCode();
	}
}
