// Stand-in for Mono.Android's Android.Media: ExifInterface (reads a JPEG's orientation tag), Orientation and
// ThumbnailUtils.
using System;
using System.IO;
using Android.Graphics;

namespace Android.Media
{
	public enum Orientation { Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }

	public class ExifInterface : Java.Lang.Object
	{
		readonly int orientation;
		public ExifInterface(string filename) { orientation = ReadOrientation(File.ReadAllBytes(filename)); }

		public int GetAttributeInt(string tag, int defaultValue) => tag == "Orientation" && orientation > 0 ? orientation : defaultValue;

		/// <summary>The Orientation tag (0x0112) of the JPEG's Exif block, or 0.</summary>
		static int ReadOrientation(byte[] d)
		{
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return 0;
			int p = 2;
			while (p + 4 <= d.Length && d[p] == 0xFF) {
				int marker = d[p + 1], len = (d[p + 2] << 8) | d[p + 3];
				if (marker == 0xE1 && p + 10 <= d.Length && d[p + 4] == 'E' && d[p + 5] == 'x' && d[p + 6] == 'i' && d[p + 7] == 'f') {
					int t = p + 10; // TIFF header
					if (t + 8 > d.Length) return 0;
					bool le = d[t] == 'I';
					int U16(int o) => le ? d[o] | (d[o + 1] << 8) : (d[o] << 8) | d[o + 1];
					int U32(int o) => le ? d[o] | (d[o + 1] << 8) | (d[o + 2] << 16) | (d[o + 3] << 24) : (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
					int ifd = t + U32(t + 4);
					if (ifd + 2 > d.Length) return 0;
					int n = U16(ifd);
					for (int i = 0; i < n && ifd + 2 + i * 12 + 12 <= d.Length; i++) {
						int e = ifd + 2 + i * 12;
						if (U16(e) == 0x0112) return U16(e + 8);
					}
					return 0;
				}
				if (marker == 0xDA) break;
				p += 2 + len;
			}
			return 0;
		}
	}

	public static class ThumbnailUtils
	{
		/// <summary>A bitmap of the given size from the middle of the source.</summary>
		public static Bitmap ExtractThumbnail(Bitmap source, int width, int height) => source?.Resized(width, height);
	}
}

// Namespaces the app names in `using` directives but takes no type from.
namespace Android.Locations { internal static class NamespaceMarker { } }
namespace Android.InputMethodServices { internal static class NamespaceMarker { } }
namespace Java.Util { internal static class NamespaceMarker { } }
namespace Java.Text { internal static class NamespaceMarker { } }
