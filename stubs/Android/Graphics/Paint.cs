// Stand-in for Mono.Android's Android.Graphics drawing types: Paint, Canvas, PorterDuff, colour filters, shaders
// and Typeface. They hold their values; nothing is drawn.
using System;

namespace Android.Graphics
{
	[Flags]
	public enum PaintFlags { AntiAlias = 1 }

	/// <summary>Pixel formats, as drawables give their opacity.</summary>
	public enum Format { Opaque = -1, Transparent = -2, Translucent = -3 }

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Typeface : Java.Lang.Object
	{
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			readonly string name;
			Mode(string name) { this.name = name; }
			public static Mode SrcAtop { get; } = new Mode("SRC_ATOP");
			public override string ToString() => name;
		}
	}

	public class Shader : Java.Lang.Object
	{
		public sealed class TileMode : Java.Lang.Object
		{
			readonly string name;
			TileMode(string name) { this.name = name; }
			public static TileMode Clamp { get; } = new TileMode("CLAMP");
			public override string ToString() => name;
		}
	}

	/// <summary>Paints with a bitmap (tiled by the modes beyond its edges).</summary>
	public class BitmapShader : Shader
	{
		public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { Bitmap = bitmap; TileX = tileX; TileY = tileY; }
		internal Bitmap Bitmap { get; }
		internal TileMode TileX { get; }
		internal TileMode TileY { get; }
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
		internal Color Color { get; }
		internal PorterDuff.Mode Mode { get; }
	}

	public class Paint : Java.Lang.Object
	{
		public sealed class Style : Java.Lang.Object
		{
			readonly string name;
			Style(string name) { this.name = name; }
			public static Style Fill { get; } = new Style("FILL");
			public static Style Stroke { get; } = new Style("STROKE");
			public override string ToString() => name;
		}

		public sealed class Align : Java.Lang.Object
		{
			readonly string name;
			Align(string name) { this.name = name; }
			public static Align Left { get; } = new Align("LEFT");
			public static Align Center { get; } = new Align("CENTER");
			public override string ToString() => name;
		}

		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }

		internal PaintFlags Flags { get; }
		internal Style PaintStyle { get; private set; } = Style.Fill;
		internal ColorFilter Filter { get; private set; }
		internal Shader Shader { get; private set; }

		public Color Color { get; set; } = Color.Black;
		/// <summary>The colour's alpha.</summary>
		public int Alpha { get => Color.A; set { var c = Color; c.A = (byte)value; Color = c; } }
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; } = 12f;
		public Align TextAlign { get; set; } = Align.Left;

		public void SetStyle(Style style) { PaintStyle = style; }
		public ColorFilter SetColorFilter(ColorFilter filter) { Filter = filter; return filter; }
		public Shader SetShader(Shader shader) { Shader = shader; return shader; }

		/// <summary>The box of the text from its baseline, measured with a plain font: each character is
		/// 0.55 of the text size wide and capitals are 0.7 of it high.</summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds)
		{
			if (start < 0 || end > text.Length || start > end) throw new ArgumentOutOfRangeException(nameof(start));
			bounds.Left = 0;
			bounds.Right = (int)Math.Ceiling((end - start) * TextSize * 0.55f);
			bounds.Top = end > start ? -(int)Math.Ceiling(TextSize * 0.7f) : 0;
			bounds.Bottom = 0;
		}
	}

	/// <summary>A drawing surface of a given size; calls on it change nothing visible.</summary>
	public class Canvas : Java.Lang.Object
	{
		public int Width { get; internal set; }
		public int Height { get; internal set; }
		public void DrawRect(RectF rect, Paint paint) { }
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
		public void DrawText(string text, float x, float y, Paint paint) { }
	}
}
