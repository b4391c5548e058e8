/*
 * Fills card layouts from presentation models, with SetCardViewData for list cards and
 * SetSponsoredEventData for event cards. Views are looked up by id on each call and their fields
 * reassigned, so a reused card view shows the new item; in simple mode only the two title lines
 * are set. The follow button gets a listener bound to the card's place id, which toggles following
 * on the shared favorite feed view model.
 */
using Android.Widget;
using HotspotShared;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Koush;
using Xamarin.Contacts;
using Android.Graphics.Drawables.Shapes;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.OS;
using Android.Views.InputMethods;

namespace HotspotAndroid
{
	public static class ViewHelpers
	{		
		public static void SetCardViewData(this View view, HotspotListItemPresModel viewData, bool simple = false)
		{
			
			var lineOneText = view.FindViewById<TextView>(Resource.Id.LineOneTitleText);
			lineOneText.Text = viewData.LineOne;

			var lineTwoText = view.FindViewById<TextView>(Resource.Id.LineTwoTitleText);
			lineTwoText.Text = viewData.LineTwo;

			if (!simple)
			{
				var descriptionText = view.FindViewById<TextView>(Resource.Id.CardDescriptionText);
				// The description and time rows collapse when the model hides them, and their text
				// is set only when they are visible.
				descriptionText.Visibility = viewData.IsDescriptionVisible ? ViewStates.Visible : ViewStates.Gone;
				if (viewData.IsDescriptionVisible) {
					descriptionText.TextFormatted = AndroidUtilities.GetFormattedText (viewData.Description);
					descriptionText.SetBackgroundColor (viewData.BackgroundColor.AndroidColor);
				}
			}

			if (!simple)
			{
				var timesText = view.FindViewById<TextView> (Resource.Id.CardTimeDescriptionText);
				timesText.Visibility = viewData.IsTimeDescriptionVisible ? ViewStates.Visible : ViewStates.Gone;
				if (viewData.IsTimeDescriptionVisible)
					timesText.Text = viewData.TimeDescription;
			}

			if (!simple)
			{
				var imgView = view.FindViewById<ImageView> (Resource.Id.CardBackgroundImage);
				// Light gray shows until the image loads, and stays without a URL, so a recycled
				// card view drops the image it showed before.
				UrlImageViewHelper.SetUrlDrawable (imgView, viewData.BackgroundUrl, new ColorDrawable (Android.Graphics.Color.LightGray));
			}

			if (!simple) {
				var followButton = view.FindViewById<TextToggleButton> (Resource.Id.CardFollowButton);
				followButton.Visibility = (viewData.HideFollowButton) ? ViewStates.Gone : ViewStates.Visible;
				followButton.IsChecked = viewData.IsFollowed;
				followButton.Text = viewData.FollowButtonText;

				// A new listener replaces the old one on each bind, so a recycled card toggles the
				// place it now shows.
				followButton.SetOnClickListener (new FollowButtonClickListener (viewData.DealPlaceId));
			}
		}

		public static void SetSponsoredEventData(this View view, EventCardPresModel viewData)
		{
			var priceText = view.FindViewById<TextView>(Resource.Id.CardPriceText);
			priceText.TextFormatted = AndroidUtilities.GetFormattedText(viewData.PriceDescription);

			var placeNameText = view.FindViewById<TextView>(Resource.Id.CardPlaceNameText);
			placeNameText.Text = viewData.PlaceName;

			var timesText = view.FindViewById<TextView>(Resource.Id.CardTimeDescriptionText);
			timesText.Text = viewData.TimeDescription;

			var friendText = view.FindViewById<TextView>(Resource.Id.CardFriendDescriptionText);
			friendText.Text = viewData.FriendDescription;

			var preSaleImage = view.FindViewById<ImageView> (Resource.Id.CardPreSaleVisible);
			// Invisible rather than Gone, so the card keeps its layout whether or not the pre-sale
			// image shows.
			preSaleImage.Visibility = viewData.PreSaleVisible ? ViewStates.Visible : ViewStates.Invisible;

			// Without a background URL the image view is left untouched.
			if (viewData.HasBackgroundUrl) {
				var imgView = view.FindViewById<ImageView>(Resource.Id.CardBackgroundImage);
				UrlImageViewHelper.SetUrlDrawable (imgView, viewData.BackgroundUrl, new ColorDrawable(Android.Graphics.Color.LightGray));
			}
		}

		/// <summary>
		/// Holds one place id; each click toggles following for it.
		/// </summary>
		class FollowButtonClickListener : Java.Lang.Object, View.IOnClickListener
		{
			int dealPlaceId;

			public FollowButtonClickListener(int dealPlaceId)
			{
				this.dealPlaceId = dealPlaceId;
			}

			public void OnClick (View v)
			{
				FavoriteFeedViewModel.Instance.ToggleFollowingForPlace (dealPlaceId);
			}
		}


	}
}
