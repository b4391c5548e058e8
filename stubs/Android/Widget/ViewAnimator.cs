// Stand-in for Mono.Android's Android.Widget.ViewAnimator (shows its displayed child only) and Scroller.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget
{
	public class ViewAnimator : FrameLayout
	{
		public ViewAnimator(Context context) : base(context) { }
		public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

		int displayed;
		public int DisplayedChild
		{
			get => displayed;
			set => displayed = ChildCount == 0 ? 0 : value >= ChildCount ? 0 : value < 0 ? ChildCount - 1 : value;
		}
		/// <summary>
		/// Empty bodies: Android plays these animations when the displayed child changes.
		/// </summary>
		public void SetInAnimation(Context context, int resourceID) { }
		public void SetOutAnimation(Context context, int resourceID) { }

		public override IEnumerable<View> ScreenChildren
		{
			get { var c = GetChildAt(displayed); return c != null && c.Visibility == ViewStates.Visible ? new[] { c } : Array.Empty<View>(); }
		}
	}

	public class Scroller : Java.Lang.Object
	{
		public Scroller(Context context) { }
		public Scroller(Context context, IInterpolator interpolator) { }
		public Scroller(Context context, IInterpolator interpolator, bool flywheel) { }
		public virtual void StartScroll(int startX, int startY, int dx, int dy) => StartScroll(startX, startY, dx, dy, 250);
		/// <summary>
		/// Empty body: Android starts a scroll of this duration here.
		/// </summary>
		public virtual void StartScroll(int startX, int startY, int dx, int dy, int duration) { }
	}
}
