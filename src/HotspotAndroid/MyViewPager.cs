/*
 * Pager pieces: a ViewPager that ignores touches and scrolls at a fixed speed, a fragment adapter
 * over a list, and two page transformers. MyViewPager installs a FixedSpeedScroller into the base
 * pager's private scroller field, so every programmatic page change runs for the same duration.
 * The transformers animate each page from the position value the pager passes them.
 */
using System;
using Android.Runtime;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Views.Animations;
using Android.Support.V13.App;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Support.V4.View;

namespace HotspotAndroid
{
	[Register ("com/ViewPager/MyViewPager")]
	public class MyViewPager: Android.Support.V4.View.ViewPager {
		private Scroller _customScroller ;


		public MyViewPager (Context context): base(context) {
			CustomScroller = new FixedSpeedScroller (context);
		}

		public MyViewPager(Context context, IAttributeSet attr) : base(context, attr) {
			CustomScroller = new FixedSpeedScroller (context);

		}

		public Scroller CustomScroller {
			get{return _customScroller;}
			set {
				// ViewPager keeps its scroller in a private Java field, so it is replaced through
				// JNI; a null value is stored only in the C# field, leaving the pager's scroller
				// unchanged.
				IntPtr clazz = JNIEnv.FindClass("android/support/v4/view/ViewPager");
				IntPtr field = JNIEnv.GetFieldID(clazz, "mScroller", "Landroid/widget/Scroller;");
				if(value != null)
					JNIEnv.SetField(Handle, field, value.Handle);
				_customScroller = value;
			}
		}
		/// <summary>
		/// Returning false from both touch methods means swipes are neither intercepted nor acted
		/// on, so pages change only through code.
		/// </summary>
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return false;
		}
		public override bool OnTouchEvent (MotionEvent e)
		{
			return false;
		}
	}

	public class FixedSpeedScroller :Scroller {

		/// <summary>
		/// Duration in milliseconds used for every scroll.
		/// </summary>
		int mDuration = 1200;

		public FixedSpeedScroller(Context context) : base (context){
		}

		public FixedSpeedScroller(Context context, IInterpolator interpolator) : base (context, interpolator){
		}

		public FixedSpeedScroller(Context context, IInterpolator interpolator, bool flywheel): base(context, interpolator, flywheel){
		}

		public override void StartScroll (int startX, int startY, int dx, int dy)
		{
			base.StartScroll(startX, startY, dx, dy, mDuration);
		}

		/// <summary>
		/// The caller's duration is ignored, so even the pager's own timed scrolls take mDuration.
		/// </summary>
		public override void StartScroll (int startX, int startY, int dx, int dy, int duration)
		{
			base.StartScroll(startX, startY, dx, dy, mDuration);
		}

	}


	public class HomePagePagerAdapter : FragmentPagerAdapter {
		/// <summary>
		/// Holds the given list itself, not a copy, so Count and GetItem follow later changes to
		/// it.
		/// </summary>
		private List<Fragment> fragments;

		public HomePagePagerAdapter(FragmentManager fm, List<Fragment> fragments) : base(fm){
			this.fragments = fragments;
		}

		public override int Count {
			get {return fragments.Count;}
		}

		public override Fragment GetItem (int position) {
			return fragments [position];
		}
	}


	public class ZoomOutPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer {
		private static float MIN_SCALE = 0.85f;
		private static float MIN_ALPHA = 0.5f;

		/// <summary>
		/// Pages within one width of the center shrink to no less than 85% and fade to no less than
		/// half opacity. At position 0.1 the scale is 0.9 and alpha is 0.5 + (0.05/0.15)*0.5 ≈
		/// 0.67; from 0.15 outward both stay at their minimums.
		/// </summary>
		public void TransformPage (Android.Views.View view, float position) {
			int pageWidth = view.Width;
			int pageHeight = view.Height;

			if (position < -1) { // [-Infinity,-1)
				// This page is way off-screen to the left.
				view.Alpha = 0;
			} else if (position <= 1) { // [-1,1]
				// Modify the default slide transition to shrink the page as well
				float scaleFactor = Math.Max(MIN_SCALE, 1 - Math.Abs(position));
				float vertMargin = pageHeight * (1 - scaleFactor) / 2;
				float horzMargin = pageWidth * (1 - scaleFactor) / 2;

				if (position < 0) {
					// Shifts the shrunken page back toward the center to offset the gap the
					// scaling leaves.
					view.TranslationX = horzMargin - vertMargin / 2;
				} else {
					view.TranslationX = -horzMargin + vertMargin / 2;
				}
				view.ScaleX = scaleFactor;
				view.ScaleY = scaleFactor;

				view.Alpha = MIN_ALPHA + (scaleFactor - MIN_SCALE) /
					(1 - MIN_SCALE) * (1 - MIN_ALPHA);

			} else { // (1,+Infinity]
				// This page is way off-screen to the right.
				view.Alpha = 0;
			}
		}


	}


	public class FlipPagerAdapter : Java.Lang.Object, ViewPager.IPageTransformer {
		private ViewPager viewPager;

		public FlipPagerAdapter(ViewPager viewPager){
			this.viewPager = viewPager;
		}

		/// <summary>
		/// Keeps each page in the same screen spot and flips it about the Y axis; only a page
		/// within half a width of the center is visible.
		/// </summary>
		public void TransformPage(View page, float position) {
			float percentage = 1 - Math.Abs(position);
			// A large camera distance keeps the 3D rotation from looking stretched near its edges.
			page.SetCameraDistance(12000);
			setVisibility(page, position);
			setTranslation(page);
			setSize(page, position, percentage);
			setRotation(page, position, percentage);
		}

		private void setVisibility(View page, float position) {
			if (position < 0.5 && position > -0.5) {
				page.Visibility =  ViewStates.Visible;
			} else {
				page.Visibility  = ViewStates.Invisible;
			}
		}

		private void setTranslation(View page) {
			int scrollX = viewPager.ScrollX;
			int pageLeft = page.Left;
			// Cancels the pager's horizontal scroll so the page stays in place while it flips.
			int translation = scrollX - pageLeft;
			page.TranslationX = translation;
		}

		private void setSize(View page, float position, float percentage) {
			// For example, at position 0.25 the page is scaled to 0.75; at 0 and 1 it is full
			// size.
			page.ScaleX = (position == 0 || position == 1) ? 1 : percentage;
			page.ScaleY = (position == 0 || position == 1) ? 1 : percentage;
		}

		private void setRotation(View page, float position, float percentage) {
			if (position > 0) {
				// At position 0.25 the percentage is 0.75 and RotationY is -315; at position 0 the
				// else branch gives 360, which looks the same as no rotation.
				page.RotationY = -180 * (percentage + 1);
			} else {
				page.RotationY = 180 *(percentage + 1);
			}
		}
	}
	


}
