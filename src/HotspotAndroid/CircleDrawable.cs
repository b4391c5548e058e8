/*
 * Wraps a bitmap as a drawable whose Draw fills a circle with the bitmap's pixels, using an
 * anti-aliased paint that carries a clamped bitmap shader; SetAlpha and SetColorFilter act on that
 * same paint.
 */
using System;

using Android.Graphics;
using Android.Graphics.Drawables;

namespace GraphicsUtil
{
    /// <summary>
    /// Draws a bitmap cropped to the largest circle centred in it.
    /// </summary>
    public class CircleDrawable : Drawable
    {
        private Bitmap bitmap;
        private Paint paint;

        public CircleDrawable (Bitmap bitmap)
        {
            this.bitmap = bitmap;
            paint = new Paint (PaintFlags.AntiAlias);
            paint.SetShader (new BitmapShader (bitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
        }

        public override void Draw (Canvas canvas)
        {
            // The circle is sized from the bitmap and not from the drawable's bounds: a 200×120
            // bitmap gives radius 60, centred at (100, 60).
            var radius = Math.Min (bitmap.Width, bitmap.Height) / 2f;
            canvas.DrawCircle (bitmap.Width / 2f, bitmap.Height / 2f, radius, paint);
        }

        public override void SetAlpha (int alpha)
        {
            paint.Alpha = alpha;
        }

        public override void SetColorFilter (ColorFilter colorFilter)
        {
            paint.SetColorFilter (colorFilter);
        }

        public override int Opacity
        {
            get { return (int)Format.Translucent; }
        }
    }
}
