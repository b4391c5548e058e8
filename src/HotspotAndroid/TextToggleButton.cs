/*
 * A ClickableTextView used as a two-state toggle. Setting IsChecked reruns Initialize. That
 * applies the background drawable, then sets a white fill with CheckedTextColor text when checked,
 * or a transparent fill with UnCheckedTextColor text when not.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Runtime;
using HotspotShared;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;

namespace HotspotAndroid
{
    [Register("com/Hotspot/TextToggleButton")]
    public class TextToggleButton : ClickableTextView
    {
        private bool _isChecked;

        public bool IsChecked {
            get { 
                return _isChecked;
            }
            set { 
                // Each assignment, even of the same value, reruns the full styling. Changes to the
                // color fields or BackgroundResource therefore show only at the next IsChecked
                // assignment.
                _isChecked = value;
                Initialize ();
            }
        }

        /// <summary>
        /// C# field initializers run before the base constructor, so Initialize, called from
        /// ClickableTextView's constructor, already sees these values.
        /// </summary>
        public Color CheckedTextColor = Constants.DealGreen.AndroidColor;
        public Color UnCheckedTextColor = Color.White;
        public int BackgroundResource = Resource.Drawable.clear_box_edittext;

        public TextToggleButton(Context context) : base(context) { }
        public TextToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextToggleButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override void Initialize ()
        {
            // The base sets bold and a transparent background. The lines below override both with
            // normal weight and BackgroundResource.
            base.Initialize ();
			SetTextSize (ComplexUnitType.Dip, 12);
			SetTypeface (null, TypefaceStyle.Normal);
			this.SetBackgroundResource (BackgroundResource);
			// The drawable is cast to GradientDrawable so that its fill color can be changed per
			// state.
			var background = this.Background as GradientDrawable;
            if (IsChecked) {
				background.SetColor (Color.White.ToArgb());
				SetTextColor (CheckedTextColor);
			} else {
				background.SetColor (Color.Transparent);
				SetTextColor (UnCheckedTextColor);
			}
			MyExtensions.ApplyFontRecursively (this);
        }
    }
}
