// Stand-in for Mono.Android's Android.Graphics.Drawables (Drawable and the drawables the app and the
// stand-in's resources make: ColorDrawable, GradientDrawable, StateListDrawable, BitmapDrawable) and
// Android.Graphics.Drawables.Shapes. They hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public abstract class ConstantState : Java.Lang.Object
		{
			public abstract Drawable NewDrawable();
		}

		sealed class CopyState : ConstantState
		{
			readonly Drawable source;
			public CopyState(Drawable source) { this.source = source; }
			public override Drawable NewDrawable() => source.Copy();
		}

		protected Drawable() { }

		public abstract void Draw(Canvas canvas);
		public abstract void SetAlpha(int alpha);
		public abstract void SetColorFilter(ColorFilter colorFilter);
		public abstract int Opacity { get; }

		public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) => SetColorFilter(new PorterDuffColorFilter(color, mode));

		/// <summary>A state from which new drawables like this one are made (each a copy of it).</summary>
		public virtual ConstantState GetConstantState() => new CopyState(this);

		/// <summary>Makes this drawable's state its own; copies made by the stand-in share nothing already.</summary>
		public virtual Drawable Mutate() => this;

		/// <summary>A copy of this drawable with the same values.</summary>
		internal virtual Drawable Copy() => (Drawable)MemberwiseClone();
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		internal Color Color { get; private set; }
		internal ColorFilter Filter { get; private set; }
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { var c = Color; c.A = (byte)alpha; Color = c; }
		public override void SetColorFilter(ColorFilter colorFilter) { Filter = colorFilter; }
		public override int Opacity => Color.A == 255 ? (int)Format.Opaque : Color.A == 0 ? (int)Format.Transparent : (int)Format.Translucent;
	}

	/// <summary>A shape with a solid colour (the drawable of a shape XML resource).</summary>
	public class GradientDrawable : Drawable
	{
		public GradientDrawable() { }
		internal int Color { get; private set; }
		internal int Alpha { get; private set; } = 255;
		internal ColorFilter Filter { get; private set; }
		public void SetColor(int argb) { Color = argb; }
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { Alpha = alpha; }
		public override void SetColorFilter(ColorFilter colorFilter) { Filter = colorFilter; }
		public override int Opacity => (int)Format.Translucent;
	}

	/// <summary>Drawables for sets of view states; the first entry whose states all hold is shown.</summary>
	public class StateListDrawable : Drawable
	{
		readonly List<KeyValuePair<int[], Drawable>> states = new List<KeyValuePair<int[], Drawable>>();
		public StateListDrawable() { }

		public void AddState(int[] stateSet, Drawable drawable)
		{
			if (drawable != null) states.Add(new KeyValuePair<int[], Drawable>((int[])stateSet.Clone(), drawable));
		}

		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { foreach (var s in states) s.Value.SetAlpha(alpha); }
		public override void SetColorFilter(ColorFilter colorFilter) { foreach (var s in states) s.Value.SetColorFilter(colorFilter); }
		public override int Opacity => (int)Format.Translucent;
	}

	/// <summary>A bitmap as a drawable (the drawable of an image resource).</summary>
	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		internal int Alpha { get; private set; } = 255;
		internal ColorFilter Filter { get; private set; }
		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { Alpha = alpha; }
		public override void SetColorFilter(ColorFilter colorFilter) { Filter = colorFilter; }
		public override int Opacity => (int)Format.Translucent;
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	/// <summary>The base of drawable shapes; the app only imports this namespace.</summary>
	public abstract class Shape : Java.Lang.Object
	{
	}
}
