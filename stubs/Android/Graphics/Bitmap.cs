// Stand-in for Mono.Android's Android.Graphics.Bitmap and BitmapFactory. A bitmap keeps its size and the
// encoded bytes it was decoded from (pixels are never decoded); decoding reads the size from the PNG, JPEG
// or GIF header.
using System;
using System.IO;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		public sealed class CompressFormat : Java.Lang.Object
		{
			readonly string name;
			CompressFormat(string name) { this.name = name; }
			public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
			public override string ToString() => name;
		}

		int width, height;
		bool recycled;

		internal Bitmap(int width, int height, byte[] encoded)
		{
			this.width = width; this.height = height; Encoded = encoded;
		}

		/// <summary>The encoded image this bitmap came from (its pixels, as far as the stand-in knows them).</summary>
		internal byte[] Encoded { get; }

		public int Width => Alive().width;
		public int Height => Alive().height;

		Bitmap Alive() => recycled ? throw new InvalidOperationException("Can't call on a recycled bitmap") : this;

		/// <summary>The part (x, y, width, height) of the source, transformed by the matrix.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			source.Alive();
			if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.width || y + height > source.height)
				throw new ArgumentException("the area must lie inside the bitmap and not be empty");
			int w = width, h = height;
			if (m != null) m.MapSize(width, height, out w, out h);
			return new Bitmap(w, h, source.Encoded);
		}

		/// <summary>A copy of another size (ThumbnailUtils and scaling in the stand-in).</summary>
		internal Bitmap Resized(int newWidth, int newHeight) => new Bitmap(newWidth, newHeight, Alive().Encoded);

		/// <summary>Writes the image to the stream: the stand-in writes the encoded bytes it was decoded from.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			Alive();
			if (quality < 0 || quality > 100) throw new ArgumentException("quality must be 0..100");
			if (Encoded == null) return false;
			stream.Write(Encoded, 0, Encoded.Length);
			stream.Flush();
			return true;
		}

		public void Recycle() { recycled = true; }
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			byte[] data;
			try { data = File.ReadAllBytes(pathName); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				Console.Error.WriteLine("BitmapFactory: Unable to decode stream: " + e.Message);
				if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; }
				return null;
			}
			return Decode(data, opts);
		}

		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
			=> Decode(Android.Host.Device.ReadResourceFile("drawable", id), null);

		internal static Bitmap Decode(byte[] data, Options opts)
		{
			int w = -1, h = -1;
			if (data != null) ReadSize(data, out w, out h);
			if (w > 0 && h > 0 && opts != null && !opts.InJustDecodeBounds && opts.InSampleSize > 1) {
				int sample = 1;
				while (sample * 2 <= opts.InSampleSize) sample *= 2;
				w = Math.Max(1, w / sample); h = Math.Max(1, h / sample);
			}
			if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; }
			if (w <= 0 || h <= 0 || (opts != null && opts.InJustDecodeBounds)) return null;
			return new Bitmap(w, h, data);
		}

		/// <summary>The size in a PNG, JPEG or GIF header; -1 if it is none of those.</summary>
		static void ReadSize(byte[] d, out int w, out int h)
		{
			w = h = -1;
			int Be16(int i) => (d[i] << 8) | d[i + 1];
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
				w = (Be16(16) << 16) | Be16(18); h = (Be16(20) << 16) | Be16(22);
			} else if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F') {
				w = d[6] | (d[7] << 8); h = d[8] | (d[9] << 8);
			} else if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
				int i = 2;
				while (i + 3 < d.Length) {
					if (d[i] != 0xFF) { i++; continue; }
					int marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; }
					int len = Be16(i + 2);
					bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (frame && i + 8 < d.Length) { h = Be16(i + 5); w = Be16(i + 7); return; }
					i += 2 + len;
				}
			}
		}
	}
}
