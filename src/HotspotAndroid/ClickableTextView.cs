/*
 * Turns a Button into bold text on a transparent background, with one text color when pressed and
 * another otherwise. Every constructor calls the virtual Initialize, so a subclass can restyle the
 * control as soon as it is built.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;
using Android.Runtime;

namespace HotspotAndroid
{
	[Register("com/Hotspot/ClickableTextView")]
	public class ClickableTextView : Button
	{
		public ClickableTextView (Context context)
			: base(context)
		{
			Initialize ();
		}

		public ClickableTextView (Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize ();
		}

		public ClickableTextView (Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize ();
		}

        public void SetColor(Color baseColor)
        {
            Color pressedColor = new Color (baseColor.ToArgb());
            // The pressed color keeps the base RGB but has alpha 128 out of 255, so pressed text
            // shows at about half opacity.
            pressedColor.A = 128;
            SetColors(baseColor, pressedColor);
        }

		public void SetColors (Color normal, Color pressed)
		{
			// Android uses the first state set that matches. The pressed entry must come before
			// the empty set, because the empty set matches every state and serves as the default.
			var colorStateList = new Android.Content.Res.ColorStateList (
				                     new int [] [] {
					new int [] { Android.Resource.Attribute.StatePressed },
					new int [] { }
				},
				new int [] {
					pressed.ToArgb(),
                    normal.ToArgb()
				}
			                     );
			SetTextColor (colorStateList);
		}

		protected virtual void Initialize ()
		{
			SetBackgroundColor (Color.Transparent);
			SetTypeface (null, TypefaceStyle.Bold);
            // Only the bottom gets padding: 2dp, converted to pixels for this screen's density.
            SetPadding(0, 0, 0, AndroidUtilities.DipToPixels(this.Context, 2));
		}
	}
}
