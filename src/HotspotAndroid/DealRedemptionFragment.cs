/*
 * Page fragment that shows one deal's redemption state, driven by an ItemRedemptionViewModelBase.
 * OnCreateView builds the blurb and card and draws the current status. It then subscribes to
 * follow-state changes on FavoriteFeedViewModel.Instance, to status changes and to
 * payment-authorization requests, and OnDestroyView removes those three handlers again. UpdateView
 * turns the model's status into voucher visibility, labels, colors and icons. A
 * payment-authorization request opens SavePaymentFragment as a modal, and a successful save
 * reloads the deal.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using HotspotShared;
using Android.Graphics;
using Android.Net;
using Xamarin.Facebook.Share.Model;
using Android.Content.PM;

namespace HotspotAndroid
{
	public class DealRedemptionFragment : PageFragmentBase
	{
		private InfoBlurbView blurbView;

		public DealRedemptionFragment (ItemRedemptionViewModelBase viewModel, Context c)
		{
			this.viewModel = viewModel;
            // The handler reads FacebookUrl each time it runs, not when it is set, and passes that
            // URL in an ACTION_VIEW intent to whatever app handles it.
            this.viewModel.DetailsViewModel.ViewOnFacebookHandler = delegate() {
                var uriUrl = viewModel.DetailsViewModel.FacebookUrl;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uriUrl));
                this.Activity.StartActivity(intent);
            };
		}

		public ItemRedemptionViewModelBase viewModel
		{ 
			get;
			private set;
		}

		private InfoBlurbView AddBlurb (LayoutInflater inflater, InfoBlurbPresModel viewData, LinearLayout rootLayout)
		{
            var blurbView = InfoBlurbView.InitView(inflater, viewData, false);
			rootLayout.AddView (blurbView.RootView);
			return blurbView;
		}

		public static string TagName { get { return "DealRedemption"; } }
		public override string GetTag ()
		{
			// Returns the static TagName, so code that uses the constant and code that calls
			// GetTag always agree on the tag.
			return TagName;	
		}

        public override View OnCreateView (LayoutInflater inflater, 
            ViewGroup container, 
            Bundle savedInstanceState)
		{
			// Inflate the layout containing a title and body text.
            var view = inflater.Inflate (Resource.Layout.fragment_deal_redemption, container, false);
            view.ApplyFontRecursively();

			// blurbView must be assigned before the UpdateView call below, because UpdateView
			// calls blurbView.Init first.
			blurbView = new InfoBlurbView ( view.FindViewById<LinearLayout> (Resource.Id.blurbContainer), viewModel.GetInfoBlurb ());
			var cardView = view.FindViewById (Resource.Id.listItemLayout);
			ViewHelpers.SetCardViewData (cardView, viewModel.GetListItemView());
            // These subscriptions last as long as this view; OnDestroyView removes them again.
            followStateChanged = delegate(object sender, FavoriteFeedViewModel.FollowStateChangedEventArgs e) {
                ViewHelpers.SetCardViewData(cardView, viewModel.GetListItemView(), true);
            };
            FavoriteFeedViewModel.Instance.FollowStateChanged += followStateChanged;
			UpdateView (view);


			// Status changes call UpdateView(View), which needs the view to exist, so they are
			// subscribed only after it is built.
			viewModel.StatusChanged += ViewModel_StatusChanged;

			showPaymentAuthorization = delegate(object sender, BeaconJsonModel e) {
				ShowPaymentInfo(e);
			};
			viewModel.ShowPaymentAuthorization += showPaymentAuthorization;

			// Post runs this on the UI thread after OnCreateView has returned and the view is
			// attached. The voucher click hook and the deal reload therefore come after the first
			// UpdateView.
			view.Post(delegate {
				var tv = view.FindViewById(Resource.Id.voucherView);
				tv.Click += VoucherView_Click;
				viewModel.ReloadDeal(true);
			});
            // The cast needs the layout to declare needHelpButton as a ClickableTextView or a
            // subclass. SetColor makes the pressed state DealBlue at half alpha.
            var btn = (ClickableTextView)view.FindViewById(Resource.Id.needHelpButton);
            btn.SetColor(Constants.DealBlue.AndroidColor);
            btn.SetTextSize (ComplexUnitType.Sp, 17);
            btn.SetTypeface(null, TypefaceStyle.Bold);
            btn.Click+= delegate(object sender, EventArgs e) {
                // ACTION_DIAL only opens the dialer with the number filled in. The user still
                // places the call.
                var callIntent = new Intent(Intent.ActionDial);
                callIntent.SetData(Android.Net.Uri.Parse("tel:5555550100"));
                StartActivity(callIntent);
            };
            return view;
		}

		/// <summary>
		/// The delegates are kept in fields so that -= in OnDestroyView removes the same instances.
		/// An inline anonymous delegate could not be unsubscribed.
		/// </summary>
		EventHandler<FavoriteFeedViewModel.FollowStateChangedEventArgs> followStateChanged;
		EventHandler<BeaconJsonModel> showPaymentAuthorization;

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			// Without these removals, the view model and the shared feed model would keep calling
			// into a fragment whose views are gone.
			FavoriteFeedViewModel.Instance.FollowStateChanged -= followStateChanged;
			viewModel.StatusChanged -= ViewModel_StatusChanged;
			viewModel.ShowPaymentAuthorization -= showPaymentAuthorization;
		}

		public void UpdateView (View rootView)
		{
			blurbView.Init (viewModel.GetInfoBlurb ());

			DealRedemptionStatusPresModel statusResult = viewModel.GetStatusView ();

			var voucherView = rootView.FindViewById (Resource.Id.voucherView);

			// This holds the barcode icon chosen by either branch. It is applied to
			// btnBarcodeImage after the branch.
			int typeResourceId = 0;

			// Inactive and Loading hide the voucher entirely and only reset the barcode icon to
			// idle.
			if (viewModel.Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive || viewModel.Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Loading) {
				voucherView.Visibility = ViewStates.Gone;
				typeResourceId = Resource.Drawable.barcode_icon_idle;
			} else {
				voucherView.Visibility = ViewStates.Visible;

				var header = rootView.FindViewById<TextView> (Resource.Id.voucherHeader);
				var explain = rootView.FindViewById<TextView> (Resource.Id.voucherExplaination);
				var type = rootView.FindViewById<TextView> (Resource.Id.voucherType);

				header.Text = statusResult.HeaderLabel;
				explain.Text = statusResult.DealExplaination;
				header.SetTextColor (statusResult.ExplainationColor.AndroidColor);
				explain.SetTextColor (statusResult.ExplainationColor.AndroidColor);
				type.Text = statusResult.StatusString;
				type.SetTextColor (statusResult.StatusColor.AndroidColor);
				int imageResource = 0;
				// Example: Active with IsEvent true gives check_big, and Active with IsEvent false
				// gives barcode_icon_active. Any other status that is neither Inactive nor Loading
				// gets the redeemed timer and check_big_grey.
				if(statusResult.Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Active)
				{
					imageResource = Resource.Drawable.timer_icon;
					typeResourceId = statusResult.IsEvent? Resource.Drawable.check_big: Resource.Drawable.barcode_icon_active;
				} else {
					imageResource = Resource.Drawable.timer_icon_redeemed;
					typeResourceId = Resource.Drawable.check_big_grey;
				}
				var typeImage = rootView.FindViewById<ImageView> (Resource.Id.voucherImage);
				typeImage.SetImageResource (imageResource);

				// SrcAtop paints the status color only over the icon's opaque pixels, so the icon
				// keeps its shape but takes the status color.
				var filter = new PorterDuffColorFilter (statusResult.StatusColor.AndroidColor, PorterDuff.Mode.SrcAtop);
				typeImage.SetColorFilter(filter);
			}

			var barcodeImage = rootView.FindViewById<ImageView> (Resource.Id.btnBarcodeImage);
			barcodeImage.SetImageResource (typeResourceId);
		}

		void ViewModel_StatusChanged (object sender, EventArgs e)
		{
			// View is the fragment's current root view, the one built in OnCreateView.
			UpdateView (View);
		}

		void VoucherView_Click (object sender, EventArgs e)
		{
			viewModel.VoucherView_Clicked ();
		}

		public override NavigationBarPresModel GetNavigationBarView ()
		{
			return viewModel.GetNavigationBar ();
		}

		void ShowPaymentInfo(BeaconJsonModel beacon)
		{
			// A new SavePaymentFragment is made for each request. Its success reloads the deal so
			// the redemption state reflects the newly saved payment.
			var fragment = new SavePaymentFragment (beacon);
			fragment.PaymentAddedSuccessfully += delegate(object sender, EventArgs e2) {
				viewModel.ReloadDeal(true);
			};
			this.OnNavigationRequested (new NavigationRequestEventArgs 
				{
					NavType = NavigationRequestEventArgs.NavigationType.Modal,
					NewFragment = fragment
				});
		}


		public override void RightNavigationButtonClicked ()
		{
			var ft = FragmentManager.BeginTransaction ();

			NeedHelpFragment needHelpDialog = new NeedHelpFragment(viewModel.GetNeedHelpPresModel());
			// Show commits the transaction itself and adds NeedHelpFragment as a dialog.
			needHelpDialog.Show (ft, "dialog_fragment");
		}
	}
}
