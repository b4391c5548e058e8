/*
 * Builds a custom action-bar header with three fading view switchers (left button, middle content,
 * right button) and switches them from a presentation model. The constructor inflates the header
 * and fills each switcher in a fixed order, recording the child index used for each button type.
 * SetCurrentModel later looks those indexes up to choose the shown children. Taps are reported
 * through LeftButtonClicked or RightButtonClicked with the button type, not the view, so the index
 * maps and the child order must stay in step.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using System.Collections.Generic;
using HotspotShared;
using Xamarin.Geolocation;
using System.Linq.Expressions;

namespace HotspotAndroid
{
	public class NavigationView
	{
		private Activity activity;
		private TextView titleView;
		private ViewAnimator leftAnimator;
		private ViewAnimator middleAnimator;
		private ViewAnimator rightAnimator;

		/// <summary>
		/// Maps each left button type to its child index in leftAnimator; SetCurrentModel throws
		/// KeyNotFoundException for any type missing here, so a new button type needs both a view
		/// and an entry.
		/// </summary>
		Dictionary<NavigationButton.ButtonEnum, int> leftButtonIndexes = new Dictionary<NavigationButton.ButtonEnum, int>();
		/// <summary>
		/// NewsFeed and NewsFeedNewItems both raise NewsFeed when tapped but sit at different
		/// indexes (2 and 3), so the model's type alone decides whether the dot is shown.
		/// </summary>
		Dictionary<NavigationButton.ButtonEnum, int> rightButtonIndexes = new Dictionary<NavigationButton.ButtonEnum, int>();

		public NavigationView (Activity activity)
		{
			this.activity = activity;

			LayoutInflater lInflater = LayoutInflater.From(this.activity);
			View headerView = lInflater.Inflate(Resource.Layout.header_view, null);
			this.activity.ActionBar.SetCustomView(headerView, new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			// The animators must be assigned before any AddImageButton or AddViewInLayout call,
			// since those add children to these fields.
			InitAnimator (headerView, Resource.Id.left_button_animator, out leftAnimator);
			InitAnimator (headerView, Resource.Id.middle_button_animator, out middleAnimator);
			InitAnimator (headerView, Resource.Id.right_button_animator, out rightAnimator);

			// Left children are added at indexes 0 to 3 in ascending order; each index equals the
			// current child count, so every insert appends and the recorded index stays accurate,
			// whereas an out-of-order insert would shift earlier children.
			ImageButton hamburger = AddImageButton (Resource.Drawable.hamburger, leftAnimator, 0);
			hamburger.Click += (sender, e) => {
				LeftButtonClicked(this, NavigationButton.ButtonEnum.Hamburger);
			};
			leftButtonIndexes[NavigationButton.ButtonEnum.Hamburger] = 0;

			ImageButton backArrow = AddImageButton (Resource.Drawable.back_arrow, leftAnimator, 1);
			backArrow.Click += (sender, e) => {
				LeftButtonClicked(this, NavigationButton.ButtonEnum.BackArrow);
			};
			leftButtonIndexes[NavigationButton.ButtonEnum.BackArrow] = 1;

			// An empty FrameLayout gives the Empty type a blank slot, so hiding the button means
			// switching to this child.
			AddViewInLayout (true, new FrameLayout(this.activity), 2);
			leftButtonIndexes[NavigationButton.ButtonEnum.Empty] = 2;

			ClickableTextView cancelView = new ClickableTextView (this.activity);
			cancelView.Text = "Cancel";
			cancelView.TextSize = 16;
			var pressedLightGray = Constants.LightGray.AndroidColor;
			// Alpha 128 of 255 makes the pressed color a half-opaque light gray; it is reused as
			// the pressed color for Apply and Help.
			pressedLightGray.A = 128;
			cancelView.SetColors (Constants.LightGray.AndroidColor, pressedLightGray);
			cancelView.Click += (sender, e) => {
				LeftButtonClicked (this, NavigationButton.ButtonEnum.Cancel);
			};
			AddViewInLayout (true, cancelView, 3);	
			leftButtonIndexes[NavigationButton.ButtonEnum.Cancel] = 3;

			SegmentControlView segmentView = new SegmentControlView (this.activity);

			// Middle children are 0 segment control, 1 orange-tinted logo and 2 title text;
			// SetCurrentModel only selects 1 or 2.
			middleAnimator.AddView (segmentView, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			ImageView logoView = new ImageView (this.activity);
			logoView.SetImageResource (Resource.Drawable.hotspot_logo);
			logoView.SetScaleType (ImageView.ScaleType.CenterInside);
			PorterDuffColorFilter orangeFilter = new PorterDuffColorFilter (HotspotShared.Constants.HotspotOrange.AndroidColor, PorterDuff.Mode.SrcAtop);
			logoView.SetColorFilter (orangeFilter);

			middleAnimator.AddView (logoView, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			titleView = new TextView (this.activity);
			titleView.TextSize = 18;
			titleView.Gravity = GravityFlags.Center;
			titleView.SetTextColor (Android.Graphics.Color.Black);

			middleAnimator.AddView (titleView, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			// Right children are appended at 0 to 5 in the same ascending order as the left side.
			AddViewInLayout (false, new FrameLayout(this.activity), 0);
			rightButtonIndexes[NavigationButton.ButtonEnum.Empty] = 0;

			ClickableTextView applyView = new ClickableTextView (this.activity);
			applyView.Text = "APPLY";
			applyView.TextSize = 16;
			applyView.SetColors (HotspotShared.Constants.HotspotOrange.AndroidColor, pressedLightGray);
			applyView.Click += (sender, e) => {
				RightButtonClicked (this, NavigationButton.ButtonEnum.Apply);
			};
			AddViewInLayout (false, applyView, 1);
			rightButtonIndexes[NavigationButton.ButtonEnum.Apply] = 1;

			ImageButton newsFeedButton = AddImageButton (Resource.Drawable.news_feed, rightAnimator, 2);
			newsFeedButton.Click += (sender, e) => {
				RightButtonClicked (this, NavigationButton.ButtonEnum.NewsFeed);
			};
			rightButtonIndexes[NavigationButton.ButtonEnum.NewsFeed] = 2;

			// Not added through AddImageButton, because it is first wrapped with the dot in its
			// own RelativeLayout, which goes in at index 3.
			ImageButton newsFeedNewItemsButton = BuildImageButton (Resource.Drawable.news_feed);
			newsFeedNewItemsButton.Click += (sender, e) => {
				RightButtonClicked (this, NavigationButton.ButtonEnum.NewsFeed);
			};

			RelativeLayout newLayout = new RelativeLayout (this.activity);

			RelativeLayout.LayoutParams buttonLayout = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
			buttonLayout.AddRule (LayoutRules.AlignParentRight);

			newLayout.AddView (newsFeedNewItemsButton, buttonLayout);

			ImageView dotView = new ImageView (this.activity);
			// The dot overlaps the button, so it is made non-clickable and non-focusable in touch
			// mode.
			dotView.FocusableInTouchMode = false;
			dotView.Clickable = false;
			dotView.SetImageResource (Resource.Drawable.active_dot);
			int dotSize = AndroidUtilities.DipToPixels (this.activity, 10);

			RelativeLayout.LayoutParams dotLayout = new RelativeLayout.LayoutParams (dotSize, dotSize);
			dotLayout.AddRule (LayoutRules.AlignParentRight);
			dotLayout.AddRule (LayoutRules.AlignParentBottom);
			// dotSize serves as both the dot's size and its right and bottom margins, so the dot
			// sits one dot-width in from the bottom-right corner.
			dotLayout.RightMargin = dotSize;
			dotLayout.BottomMargin = dotSize;
			newLayout.AddView (dotView, dotLayout);
			AddViewInLayout (false, newLayout, 3);
			rightButtonIndexes[NavigationButton.ButtonEnum.NewsFeedNewItems] = 3;

			ClickableTextView helpView = new ClickableTextView (this.activity);
			helpView.Text = "HELP?";
			helpView.TextSize = 16;
			helpView.SetColors (HotspotShared.Constants.HotspotOrange.AndroidColor, pressedLightGray);
			helpView.Click += (sender, e) => {
				RightButtonClicked (this, NavigationButton.ButtonEnum.Help);
			};
			AddViewInLayout (false, helpView, 4);
			rightButtonIndexes[NavigationButton.ButtonEnum.Help] = 4;

			ClickableTextView doneView = new ClickableTextView (this.activity);
			doneView.Text = "Done";
			doneView.TextSize = 16;
			doneView.SetColors (Constants.LightGray.AndroidColor, Constants.ExtraLightGray.AndroidColor);
			doneView.SetTypeface (null, Android.Graphics.TypefaceStyle.Normal);
			doneView.Click += (sender, e) => {
				RightButtonClicked (this, NavigationButton.ButtonEnum.Done);
			};
			AddViewInLayout (false, doneView, 5);	
			rightButtonIndexes[NavigationButton.ButtonEnum.Done] = 5;
			// Called last so the views added above, inside the header's animators, are included.
			headerView.ApplyFontRecursively();
		}

		/// <summary>
		/// Looks up one animator in the inflated header and gives it the fade-in and fade-out
		/// animations it plays when its displayed child changes.
		/// </summary>
		void InitAnimator(View headerView, int id, out ViewAnimator anim)
		{
			anim = headerView.FindViewById<ViewAnimator> (id);
			anim.SetInAnimation (this.activity, Resource.Animation.fadein);
			anim.SetOutAnimation (this.activity, Resource.Animation.fadeout);
		}

		public event EventHandler<NavigationButton.ButtonEnum> LeftButtonClicked;
		public event EventHandler<NavigationButton.ButtonEnum> RightButtonClicked;

		/// <summary>
		/// Left and right indexes come from the dictionaries, and the middle index from
		/// IsSegmentSwitcherShowing. A null LeftButton or RightButton, or a type not registered for
		/// that side, throws. Example: LeftButton Cancel and RightButton Empty show left child 3
		/// and right child 0.
		/// </summary>
		public void SetCurrentModel(NavigationBarPresModel v)
		{
			int leftIndex = leftButtonIndexes [v.LeftButton.ButtonType];
			SetDisplayedChild (leftAnimator, leftIndex);

			int middleIndex = v.IsSegmentSwitcherShowing ? 1 : 2;
			SetDisplayedChild (middleAnimator, middleIndex);

			titleView.Text = v.HeaderText;

			int rightIndex = rightButtonIndexes [v.RightButton.ButtonType];
			SetDisplayedChild (rightAnimator, rightIndex);
		}


		/// <summary>
		/// Assigns only on change, so re-applying the same model does not restart the switch and
		/// its fade animations.
		/// </summary>
		void SetDisplayedChild(ViewAnimator animator, int index)
		{
			if (animator.DisplayedChild != index) {
				animator.DisplayedChild = index;
			}
		}

		/// <summary>
		/// Any container other than leftAnimator goes to the right side, since only reference
		/// equality with leftAnimator is checked.
		/// </summary>
		ImageButton AddImageButton (int resourceId, ViewAnimator container, int index)
		{
			ImageButton button = BuildImageButton (resourceId);
			AddViewInLayout (container == leftAnimator, button, index);
			return button;
		}

		ImageButton BuildImageButton (int resourceId)
		{
			ImageButton button = new ImageButton (this.activity);
			return AndroidUtilities.BuildImageButton (button, resourceId, Constants.HotspotOrange.AndroidColor, Constants.MiddleGray.AndroidColor);
		}

		/// <summary>
		/// Wraps v in a RelativeLayout that pins it to the left or right edge at wrap-content
		/// width, then inserts that wrapper, sized to fill, into the chosen side's animator at
		/// index.
		/// </summary>
		void AddViewInLayout (bool isLeft, View v, int index)
		{
			RelativeLayout layout = new RelativeLayout (this.activity);
			RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
			layoutParams.AddRule (isLeft ? LayoutRules.AlignParentLeft : LayoutRules.AlignParentRight);

			layout.AddView (v, layoutParams);
			ViewAnimator container = isLeft ? leftAnimator : rightAnimator;
			container.AddView (layout, index, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}
    }
}
