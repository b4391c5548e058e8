// Stand-in for Mono.Android's Android.Graphics geometry: Rect, RectF and Matrix (values only).
using System;

namespace Android.Graphics
{
	public class Rect : Java.Lang.Object
	{
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public float Width() => Right - Left;
		public float Height() => Bottom - Top;
		public float CenterX() => (Left + Right) * 0.5f;
		public float CenterY() => (Top + Bottom) * 0.5f;
		/// <summary>Moves the sides inwards by dx and dy (outwards when negative).</summary>
		public void Inset(float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
		public void Offset(float dx, float dy) { Left += dx; Top += dy; Right += dx; Bottom += dy; }
	}

	/// <summary>A transform; the stand-in keeps only its rotation, the one part the app sets.</summary>
	public class Matrix : Java.Lang.Object
	{
		internal float Degrees { get; private set; }
		public bool PostRotate(float degrees) { Degrees = (Degrees + degrees) % 360f; return true; }

		/// <summary>The size of the box that holds a width x height rectangle after the transform.</summary>
		internal void MapSize(int width, int height, out int w, out int h)
		{
			double rad = Degrees * Math.PI / 180, c = Math.Abs(Math.Cos(rad)), s = Math.Abs(Math.Sin(rad));
			w = (int)Math.Round(width * c + height * s);
			h = (int)Math.Round(width * s + height * c);
		}
	}
}
