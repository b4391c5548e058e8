// Stand-in for Mono.Android's Android.Widget text and image widgets: TextView, EditText, Button, ImageView,
// ImageButton, CompoundButton, Switch.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { ApplyText(attrs); }
		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { ApplyText(attrs); }
		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		void ApplyText(IAttributeSet attrs)
		{
			if (!(attrs is LayoutAttributes a)) return;
			if (a.GetText("text") is string t) text = t;
			if (a.GetText("hint") is string h) Hint = h;
		}

		string text = "";
		Java.Lang.ICharSequence formatted;
		public virtual string Text
		{
			get => text;
			set {
				text = value ?? "";
				formatted = null;
			}
		}
		public Java.Lang.ICharSequence TextFormatted
		{
			get => formatted ?? new Java.Lang.String(text);
			set { Text = value?.ToString(); formatted = value; }
		}
		public virtual string Hint { get; set; }

		internal Android.Content.Res.ColorStateList TextColors { get; private set; }
		public void SetTextColor(Android.Graphics.Color color) { TextColors = Android.Content.Res.ColorStateList.ValueOf(color); }
		public void SetTextColor(Android.Content.Res.ColorStateList colors) { TextColors = colors; }
		/// <summary>In sp.</summary>
		public float TextSize { get; set; } = 14f;
		/// <summary>
		/// Any unit other than px is taken as sp unchanged, where Android also converts dip, pt, in
		/// and mm. Android's TextSize getter answers pixels, but this stub answers sp.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size) { TextSize = unit == ComplexUnitType.Px ? size / Android.Host.Device.Density : size; }
		internal Android.Graphics.Typeface Typeface { get; private set; }
		internal Android.Graphics.TypefaceStyle TypefaceStyle { get; private set; }
		public void SetTypeface(Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { Typeface = tf; TypefaceStyle = style; }
		public GravityFlags Gravity { get; set; }
		internal int MaxLines { get; private set; } = int.MaxValue;
		public void SetMaxLines(int maxlines) { MaxLines = maxlines; }
		/// <summary>
		/// This stub sets the layout height, where Android's setHeight fixes the TextView's own
		/// minimum and maximum height and leaves the layout parameters alone.
		/// </summary>
		public void SetHeight(int pixels) { LayoutParameters ??= new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, pixels); LayoutParameters.Height = pixels; }
		public Android.Text.InputTypes InputType { get; set; }


		public override string ScreenText => string.IsNullOrEmpty(Text) ? null : Text;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class CompoundButton : Button
	{
		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is LayoutAttributes a && a.Get("checked") == "true") isChecked = true; }
		public CompoundButton(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		bool isChecked;
		public virtual bool Checked
		{
			get => isChecked;
			set { if (isChecked == value) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
		}
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public virtual void Toggle() => Checked = !Checked;

		/// <summary>A tap toggles the button, then raises Click.</summary>
		public override bool PerformClick()
		{
			// A disabled button does nothing here, but Android's performClick still toggles it and
			// runs the click listener. When enabled, this stub answers true even with no click
			// handler, where Android answers true only when a listener ran.
			if (!Enabled) return false;
			Toggle();
			base.PerformClick();
			return true;
		}
		public override string ScreenText => (Text.Length > 0 ? Text + " " : "") + (Checked ? "[on]" : "[off]");
	}

	public class Switch : CompoundButton
	{
		public Android.Graphics.Drawables.Drawable ThumbDrawable { get; set; }
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Switch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class ImageView : View
	{
		public enum ScaleType { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXy, Matrix }

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { ApplySrc(attrs); }
		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { ApplySrc(attrs); }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		void ApplySrc(IAttributeSet attrs)
		{
			if (attrs is LayoutAttributes a && a.Get("src") is string src && src.StartsWith("@drawable/"))
				ImageResourceId = Android.Host.Device.ResourceIdFromRef(src);
		}

		internal int ImageResourceId;
		public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
		public virtual void SetImageResource(int resId) { ImageResourceId = resId; Drawable = null; }
		public virtual void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Drawable = drawable; ImageResourceId = 0; }
		/// <summary>
		/// Empty body: the scale type is dropped, where Android uses it to scale the drawable.
		/// </summary>
		public void SetScaleType(ScaleType scaleType) { }
		/// <summary>The resource name of the image shown, for the screen (null when not known).</summary>
		internal string ImageName => ImageResourceId != 0 ? Android.Host.Device.ResourceName("drawable", ImageResourceId) : Android.Host.Device.DrawableName(Drawable);
		public Android.Graphics.ColorFilter ColorFilter { get; private set; }
		public void SetColorFilter(Android.Graphics.ColorFilter cf) { ColorFilter = cf; }
		public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode) { ColorFilter = new Android.Graphics.PorterDuffColorFilter(color, mode); }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
