/*
 * Base classes for the screen where staff redeem an item. Subclasses load the deal, report its
 * Status and build the status, info and help presentation models. The base supplies the staff
 * confirmation prompt, the navigation bar and two events for views. The generic subclass keeps the
 * details view model it was built with and forwards DetailsViewModel and GetListItemView to it.
 */
using System;
using Xamarin.Geolocation;

namespace HotspotShared
{
	// Base class that handles a single pass at redeeming an item.
	public abstract class ItemRedemptionViewModelBase
	{
		/// <summary>
		/// One-letter status codes shared with subclasses, which compare them against deal state.
		/// </summary>
		protected static readonly string kDealStatusLocked = "L";
		protected static readonly string kDealStatusUnlocked = "U";
		protected static readonly string kDealStatusRedeemed = "R";
		protected static readonly string kDealStatusInterested = "I";
		protected static readonly string kDealStatusNone = "N";

		public enum DealRedemptionStatus { Loading, Inactive, Active, Used};
		public abstract void ReloadDeal(bool checkForAuthorization);

		public abstract DealRedemptionStatus Status { get; }

		public abstract InfoBlurbPresModel GetInfoBlurb();

		public event EventHandler StatusChanged;
		protected void OnStatusChanged()
		{
			// Handlers receive null as the EventArgs, not EventArgs.Empty. With no subscribers,
			// the null-conditional call does nothing.
			StatusChanged?.Invoke(this, null);
		}

		public event EventHandler<BeaconJsonModel> ShowPaymentAuthorization;
		protected void OnPaymentNeeded(BeaconJsonModel beacon)
		{
			// Subclasses raise this with the beacon that needs payment authorization, and the
			// subscribed view decides how to present it.
			ShowPaymentAuthorization?.Invoke(this, beacon);
		}

		public abstract DealRedemptionStatusPresModel GetStatusView();

		public abstract void VoucherView_Clicked();

		protected void PromptToRedeemDeal (string redeemMessage, string usedMessage, Action acceptHandler)
		{
			// Only an Active deal gets the confirmation dialog. Loading and Inactive fall to
			// Debug.Fail, which stops only in debug builds, so in release nothing is shown.
			if (Status == DealRedemptionStatus.Active) {
				Utilities.ShowDialog (redeemMessage,
					"Staff Only",
					"CONFIRM",
					() => { 
						// acceptHandler runs only after CONFIRM; CANCEL runs nothing.
						acceptHandler();
					},
					"CANCEL");
			} else if (Status == DealRedemptionStatus.Used) {
				Utilities.ShowError (usedMessage, "Error");
			} else {
				System.Diagnostics.Debug.Fail ("Bad deal status");
			}
		}

		protected void PromptToRedeemDeal (double itemPrice, string itemName, Action acceptHandler, bool isFree = false)
		{
			string tapText;
			if (isFree) {
				// The price uses default double formatting in the current culture: itemPrice 5.5
				// with itemName "beer" gives "$5.5 for a beer", and 5 gives "$5". isFree changes
				// only who the message says will be charged.
				tapText = string.Format("Tap ‘CONFIRM’ and Hotspot will be charged ${0} for a {1}. Don’t charge the customer for this drink.", itemPrice, itemName);
			} else {
				tapText = string.Format("Tap ‘CONFIRM’ and the customer will be charged ${0} for a {1}. They are paying through the Hotspot app, so don’t charge them for this drink.", itemPrice, itemName);
			}

			string usedText = "This voucher has already been redeemed and can't be reused";
			// Delegates to the status-checking overload, so the same Active/Used rules decide
			// whether the dialog appears.
			PromptToRedeemDeal (tapText, usedText, acceptHandler);
		}

        public abstract NeedHelpDialogPresModel GetNeedHelpPresModel();

		public virtual NavigationBarPresModel GetNavigationBar() {
			var navigationModel = new NavigationBarPresModel {
				IsSegmentSwitcherShowing = false,
				HeaderText = string.Empty,
				LeftButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.Hamburger },
				RightButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.Help },
			};
			return navigationModel;
		}

		public abstract HotspotListItemPresModel GetListItemView();

		public virtual string EventId { get { return string.Empty; } }

		public abstract IHotspotDetailsViewModel DetailsViewModel{ get; }
	}

	// Base class that handles one "session" of viewing a redeemable item (restricted by the base class)
	public abstract class ItemRedemptionViewModelBase<T> : ItemRedemptionViewModelBase where T : IHotspotDetailsViewModel
	{
		protected T detailsModel;

		/// <summary>
		/// The stored details view model backs DetailsViewModel and GetListItemView, so a null
		/// argument makes GetListItemView throw later.
		/// </summary>
		public ItemRedemptionViewModelBase(T detailsViewModel)
		{
			detailsModel = detailsViewModel;
		}

		public override IHotspotDetailsViewModel DetailsViewModel{ get { return detailsModel; } }

		public override HotspotListItemPresModel GetListItemView()
		{
			return detailsModel.GetListItemView();
		}
	}
}
