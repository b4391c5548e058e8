/*
 * Extension methods for views: turning attributed text into Android spans and setting the
 * visibility of text views throughout a view tree.
 */
using Android.Views;
using Android.Widget;
using HotspotShared;
using Android.Util;
using Android.Graphics;
using Android.Text;


namespace HotspotAndroid
{
	public static class MyExtensions
	{
		public static SpannableString ToSpannable(this AttributedText str)
		{
			return AndroidUtilities.GetFormattedText (str);
		}

		public static void ApplyFontRecursively(this View v)
		{
		}

		public static void ApplyFontFace(this TextView tv)
		{
		}

		public static void SetTextViewVisibility(this ViewGroup container, ViewStates vis)
		{
			// Walks the whole tree depth-first; Button and EditText derive from TextView, so they
			// change too, while the layouts themselves keep their visibility.
			for (int i = 0; i < container.ChildCount; i++) {
				View v = container.GetChildAt (i);
				TextView tv = v as TextView;
				if (tv != null) {
					tv.Visibility = vis;
				}
				ViewGroup group = v as ViewGroup;
				if (group != null) {
					group.SetTextViewVisibility (vis);
				}
			}
		}


	}
}
