/*
 * Binds the favorites feed view model to list rows. The constructor subscribes to the view model's
 * loading event so that each loading change calls NotifyDataSetChanged, and Dispose removes that
 * subscription. Count reports zero while loading, so the list empties during a reload. GetView
 * builds a row's layout once and adds a code-created favorite button in the top-right corner. On
 * every call it then refills the header, source logo, time, text, optional post image and a
 * profile image that a callback redraws as a circle.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using HotspotShared;
using Android.Graphics;
using Android.Graphics.Drawables;
using Koush;
using GraphicsUtil;
namespace HotspotAndroid
{
	public class FavoriteFeedListAdapter : BaseAdapter
	{
		/// <summary>
		/// Fixed id for the button created in code, so that later GetView calls on recycled rows
		/// can find it with FindViewById.
		/// </summary>
		const int FAVORITE_BUTTON_ID = 123456789;

		private FavoriteFeedViewModel viewModel;

		public FavoriteFeedListAdapter (FavoriteFeedViewModel viewModel)
		{
			this.viewModel = viewModel;
			this.viewModel.LoadingStateChanged += ViewModel_LoadingStateChanged;
		}

		void ViewModel_LoadingStateChanged (object sender, EventArgs e)
		{
			NotifyDataSetChanged ();
		}

		protected override void Dispose (bool disposing)
		{
			viewModel.LoadingStateChanged -= ViewModel_LoadingStateChanged;
			base.Dispose (disposing);
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override int Count {
			get {
				// While loading, the list shows no rows even if the view model still holds items.
				return viewModel.IsLoading ? 0 : viewModel.ItemCount;
			}
		}
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			// Only newly inflated rows get the extra button, because a recycled convertView
			// already contains it.
			if (view == null)
			{
				view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.ListItemFavoriteFeedItem, parent, false);
				view.ApplyFontRecursively ();

				var containerLayout = (RelativeLayout)view;
				var xButton = new ImageButton (parent.Context);
				xButton.Id = FAVORITE_BUTTON_ID;
				xButton.SetBackgroundColor (Color.Transparent);

				var stateList = new StateListDrawable ();

				Drawable unpressed = xButton.Resources.GetDrawable (Resource.Drawable.BlueButton);
				unpressed.SetColorFilter (Constants.ExtraLightGray.AndroidColor, PorterDuff.Mode.SrcAtop);

				// Mutate gives the pressed copy its own state, so the lighter filter set next does
				// not also tint the unpressed drawable.
				Drawable pressed = unpressed.GetConstantState ().NewDrawable ().Mutate ();
				pressed.SetColorFilter (new Android.Graphics.Color (240, 240, 240), PorterDuff.Mode.SrcAtop);

				stateList.AddState (new[] { Android.Resource.Attribute.StatePressed }, pressed);
				// An empty state set matches every state, and StateListDrawable uses the first
				// match, so this fallback must come after the pressed entry.
				stateList.AddState (new int[] {  }, unpressed);

				xButton.SetImageDrawable (stateList);

				int xButtonSize = (int)parent.Context.Resources.GetDimension (Resource.Dimension.FavoriteFeedXButtonSize);
				var lp = new RelativeLayout.LayoutParams (xButtonSize, xButtonSize);
				lp.AddRule (LayoutRules.AlignParentRight);
				lp.AddRule (LayoutRules.AlignParentTop);
				// A 5 dp margin, converted to pixels for this device, is applied on all four
				// sides.
				int margin = AndroidUtilities.DipToPixels (view.Context, 5);
				lp.SetMargins (margin, margin, margin, margin);

				containerLayout.AddView (xButton, lp);
			}

			var favoriteButton = view.FindViewById<ImageButton> (FAVORITE_BUTTON_ID);
			var contentHeader = view.FindViewById<TextView>(Resource.Id.FavoriteFeedListItemHeader);
			var postTimeTextView = view.FindViewById<TextView>(Resource.Id.FavoriteFeedListItemPostTime);
			var postContentTextView = view.FindViewById<TextView>(Resource.Id.FavoriteFeedListItemPostContent);
			var profileImageView = view.FindViewById<ImageView> (Resource.Id.FavoriteFeedListItemProfileImage);
			var socialSourceImageView = view.FindViewById<ImageView> (Resource.Id.FavoriteFeedListItemSocialSourceImage);
			var postImageView = view.FindViewById<ImageView>(Resource.Id.FavoriteFeedListItemPostImage);

			var vm = viewModel.ItemAtIndex (position);

			FavoriteFeedItemPresModel presModel = vm.GetPresModel ();

			contentHeader.TextFormatted = presModel.HeaderContent.GetFormattedText ();

			// Rows from the user's own activity show neither a source logo nor a favorite button.
			if (presModel.ItemSource == FavoriteFeedViewModel.Source.UserActivity) {
				socialSourceImageView.Visibility = ViewStates.Gone;
				favoriteButton.Visibility = ViewStates.Gone;
			} else {
				socialSourceImageView.Visibility = ViewStates.Visible;
				favoriteButton.Visibility = ViewStates.Visible;

				// A new listener is set on each bind, replacing the one from the row's earlier
				// item, so a click always toggles following on the item now shown.
				var listener = new XButtonClickListener (vm);
				favoriteButton.SetOnClickListener (listener);
				listener.Clicked += (object sender, FavoriteFeedItemViewModel e) => e.ToggleFollowing ();

				if (presModel.ItemSource == FavoriteFeedViewModel.Source.Facebook) {
					socialSourceImageView.SetImageResource (Resource.Drawable.FacebookLogo);
				} else if (presModel.ItemSource == FavoriteFeedViewModel.Source.Twitter) {
					socialSourceImageView.SetImageResource (Resource.Drawable.TwitterLogo);
				}
			}

			postTimeTextView.Text = presModel.TimeStampDescription;
			postContentTextView.Text = presModel.PostContent;

			if (presModel.HasPostImage)
			{
				postImageView.Visibility = ViewStates.Visible;
				postImageView.SetUrlDrawable (presModel.PostImageUrl, 
					          placeholder: new ColorDrawable (Color.White));
			}
			else
			{
				postImageView.Visibility = ViewStates.Gone;
			}

			// The callback replaces the loaded profile bitmap with a circular drawable.
			var onFinishLoadingHandler = new ImageFinishedLoadingHandler ();
			profileImageView.SetUrlDrawable (presModel.ProfileImageUrl, placeholder: new ColorDrawable (Color.White), callback: onFinishLoadingHandler);
			return view;
		}

		private class ImageFinishedLoadingHandler : Java.Lang.Object, IUrlImageViewCallback
		{
			public void OnLoaded (ImageView p0, Bitmap p1, string p2, bool p3)
			{
				var circularBitmap = new CircleDrawable (p1);
				p0.SetImageDrawable (circularBitmap);
			}
		}

		private class XButtonClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private FavoriteFeedItemViewModel vm;

			public XButtonClickListener(FavoriteFeedItemViewModel vm)
			{
				this.vm = vm;
			}

			public void OnClick (View v)
			{
				// Passes the tapped view and the item this listener was created for to the Clicked
				// subscribers.
				this.Clicked (v, vm);
			}

			public event EventHandler<FavoriteFeedItemViewModel> Clicked;
		}
	}
}
