/*
 * Loads the redemption state of one beacon's deal and turns it into what the voucher screen shows.
 * ReloadDeal fetches the beacon model. When asked to check authorization, it chains into
 * CheckForRewardsOrPayment. That step either redeems a reward item or checks for payment on file,
 * and each branch ends in ReloadDeal(false) or OnPaymentNeeded. Status is derived from beaconModel
 * and its first deal status on every read, and the presentation getters and click handling all
 * switch on it. Each API call runs off the calling thread, and its continuation returns to the
 * captured synchronization context to touch the spinner and beaconModel.
 */
using System;
using System.Threading.Tasks;

namespace HotspotShared
{
    /// <summary>
    /// Viewmodel for the voucher view. Handles all business logic for the loading the voucher, paying for the drink,
    /// and redeeming the voucher.
    /// </summary>
    public class DealRedemptionViewModel : ItemRedemptionViewModelBase<VenueViewModel>
    {
        /// <summary>
        /// This is the main data model from the api
        /// </summary>
        private BeaconJsonModel beaconModel;
        /// <summary>
        /// Used only to fetch the deal status in ReloadDeal; once a model is loaded,
        /// CheckForPaymentInfo uses beaconModel.id instead.
        /// </summary>
        private int beaconId;

        /// <summary>
        /// Only stores the arguments and loads nothing, so beaconModel stays null and Status
        /// reports Loading until ReloadDeal succeeds.
        /// </summary>
        public DealRedemptionViewModel(int beaconId, VenueViewModel venueModel) 
            : base (venueModel)
        {
            this.beaconId = beaconId;
        }

        /// <summary>
        /// With checkForAuthorization false, a successful fetch just raises OnStatusChanged and
        /// hides the spinner. The chained steps call it that way so the reward and payment checks
        /// do not run again in a loop.
        /// </summary>
        public override void ReloadDeal(bool checkForAuthorization)
        {
            Utilities.ShowSpinner(); 

            Task.Run (() => {
                return HotspotApi.Instance.Deal_GetDealStatus(beaconId);
            }).ContinueWith ((t) => {
                // On failure beaconModel keeps its previous value, so Status and the views keep
                // showing the last loaded state.
                if(t.IsFaulted || !t.Result.Success){
                    Utilities.HideSpinner();
                } else {
                    beaconModel = t.Result.Result.beacon;

                    if(checkForAuthorization){
                        // The spinner is left showing here; whichever step ends the chain hides
                        // it.
                        CheckForRewardsOrPayment();
                    } else {
                        OnStatusChanged();
                        Utilities.HideSpinner();
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Redeems a reward only when the server reports at least one reward item and the loaded
        /// deal is reward-eligible; otherwise it falls through to the payment check.
        /// </summary>
        private void CheckForRewardsOrPayment(){
            Utilities.ShowSpinner();
            Task.Run (() => {
                return HotspotApi.Instance.Deal_GetNumberOfRewardsItems();
            }).ContinueWith ((t) => {
                if(t.IsFaulted || !t.Result.Success){
                    Utilities.HideSpinner();
                } else {
                    var countStr = t.Result.Result.number_of_reward_items;

                    // Could be empty
                    int result_count = 0;
                    // For example, "2" with reward_eligibility true redeems a reward, while "0",
                    // an empty string or a non-numeric value leaves result_count at 0 and goes to
                    // CheckForPaymentInfo.
                    if(int.TryParse(countStr, out result_count) && result_count > 0 && beaconModel.deal.reward_eligibility){
                        RedeemRewardsItem();
                    } else {
                        CheckForPaymentInfo();
                    }

                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Redeems against the id of the first deal status. The response body is a bool, and false
        /// is treated like a failed call.
        /// </summary>
        private void RedeemRewardsItem(){
            Utilities.ShowSpinner();
            Task.Run (() => {
                return HotspotApi.Instance.Deal_RedeemRewardsItem(dealStatus.id);
            }).ContinueWith ((t) => {
                if(t.IsFaulted || !t.Result.Success || !t.Result.Result){
                    Utilities.HideSpinner();
                } else {
                    // Reloads without the authorization check so the new payment authorization is
                    // picked up and Status moves on.
                    ReloadDeal(false);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// If the server says the payment modal can be dismissed, the deal is reloaded; otherwise
        /// OnPaymentNeeded receives the current beacon model and the spinner is hidden.
        /// </summary>
        private void CheckForPaymentInfo(){
            Utilities.ShowSpinner();
            Task.Run (() => {
                return HotspotApi.Instance.Deal_CheckPaymentOnFile(beaconModel.id);
            }).ContinueWith ((t) => {
                if(t.IsFaulted || !t.Result.Success){
                    Utilities.HideSpinner();
                } else if(t.Result.Result.dismiss_payment_modal){
                    ReloadDeal(false);
                } else {
                    // Need payment
                    OnPaymentNeeded(beaconModel);
                    Utilities.HideSpinner();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
            
        }

        /// <summary>
        /// Updates the cached deal status in place from the response instead of reloading the whole
        /// beacon.
        /// </summary>
        private void RedeemDeal(){
            Utilities.ShowSpinner();
            Task.Run (() => {
                return HotspotApi.Instance.Deal_RedeemDeal(this.beaconModel.deal.id);
            }).ContinueWith ((t) => {
                Utilities.HideSpinner();
                if(t.IsFaulted || !t.Result.Success){
                } else {
                    // Status compares this value with kDealStatusRedeemed, so a redeemed result
                    // moves the view to Used on the OnStatusChanged that follows.
                    dealStatus.deal_status = t.Result.Result.deal_status;
                    OnStatusChanged();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #region ViewModel
        /// <summary>
        /// Array value 0 is the actual status. But we dont want to expose this to the view. That would mean the view
        /// would have to know how these statuses work, we just expose the state of the view.
        /// </summary>
        /// <value>The deal status.</value>
        private DealStatusJsonModel dealStatus
        {
            // Requires beaconModel to be loaded and to hold at least one deal status; only the
            // first entry is ever read.
            get
            {
                // always going to be 0
                return beaconModel.deal_statuses[0];
            }
        }

        public override ItemRedemptionViewModelBase.DealRedemptionStatus Status
        {
            // The null check must come first, because every later branch reads dealStatus, which
            // dereferences beaconModel.
            get
            {
                // no payment authorization is the only time its inactive
                if (beaconModel == null)
                    return ItemRedemptionViewModelBase.DealRedemptionStatus.Loading;
                else if (dealStatus.payment_authorization == null)
                    return ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive;
                else if (dealStatus.deal_status != ItemRedemptionViewModelBase.kDealStatusRedeemed)
                    return ItemRedemptionViewModelBase.DealRedemptionStatus.Active;
                else
                    return ItemRedemptionViewModelBase.DealRedemptionStatus.Used;
            }
        }

        /// <summary>
        /// Loading and Inactive share the same prompt to add a payment method. Active wording
        /// depends on whether the authorization is a reward, and any other status returns null.
        /// </summary>
        public override InfoBlurbPresModel GetInfoBlurb()
        {
            switch (Status)
            {
                case ItemRedemptionViewModelBase.DealRedemptionStatus.Loading:
                case ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive:
                    {
                        var infoModel = new InfoBlurbPresModel();
                        infoModel.Description  = "Just add a payment method to pay for your drink.\nYou're only charged after you receive it.";
                        infoModel.Type = InfoBlurbPresModel.InfoType.AlmostThere;
                        infoModel.Headline = "ALMOST THERE!";
                        return infoModel;
                    }

                case ItemRedemptionViewModelBase.DealRedemptionStatus.Active:
                    {
                        string description;
                        // A reward authorization gets wording without a price; otherwise the
                        // formatted item price is quoted.
                        if (IsRewardRedemption)
                        {
                            description = "When you order, have your sever tap below to redeem. Hotspot will cover this round";
                        }
                        else
                        {
                            description = string.Format ("When you order, have your server tap below to redeem. You'll pay {0} for your drink through the app.", detailsModel.FormattedItemPrice);
                        }
                        var infoModel = new InfoBlurbPresModel();
                        infoModel.Description  = description;
                        infoModel.Type = InfoBlurbPresModel.InfoType.YoureAllSet;
                        infoModel.Headline = "SHOW VOUCHER TO SERVER";
                        return infoModel;

                    }

                case ItemRedemptionViewModelBase.DealRedemptionStatus.Used:
                    {
                        var infoModel = new InfoBlurbPresModel();
                        infoModel.Description  = string.Format("You just paid {0} for {1}. And don't forget to tip!", detailsModel.FormattedItemPrice, detailsModel.ItemName);
                        infoModel.Type = InfoBlurbPresModel.InfoType.DontForgetToTip;
                        infoModel.Headline = "DON'T FORGET TO TIP!";
                        return infoModel;
                    }

                default:
                    return null;
            }
        }

        public override DealRedemptionStatusPresModel GetStatusView()
        {
            // This is built before the switch, so detailsModel.Place is read for every status,
            // Loading included.
            var simpleDeal = detailsModel.ItemName +  " @ " + detailsModel.Place.Name;

            DealRedemptionStatusPresModel doc = null;
            switch (Status)
            {
                case ItemRedemptionViewModelBase.DealRedemptionStatus.Loading:
                case ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive:
                    {
                        // Loading and Inactive get an empty model whose only field set afterwards
                        // is Status.
                        doc = new DealRedemptionStatusPresModel();
                        break;
                    }

                case ItemRedemptionViewModelBase.DealRedemptionStatus.Active:
                    {
                        doc = new DealRedemptionStatusPresModel();
                        doc.HeaderLabel = "VOUCHER FOR:";
                        doc.ExplainationColor = Constants.VoucherGreen;
                        doc.DealExplaination = Utilities.SplitStringInTwoLines(simpleDeal);
                        doc.StatusString = "SERVER ONLY: TAP TO REDEEM";
                        doc.StatusColor = Constants.VoucherGreen;
                        break;
                    }

                case ItemRedemptionViewModelBase.DealRedemptionStatus.Used:
                    {
                        var redemptionString = string.Format ("PAID {0} FOR {1}", detailsModel.FormattedItemPrice, simpleDeal);
                        doc = new DealRedemptionStatusPresModel();
                        doc.HeaderLabel = "VOUCHER REDEEMED";
                        doc.ExplainationColor = Constants.VoucherGray;
                        doc.DealExplaination = Utilities.SplitStringInTwoLines(redemptionString);
                        doc.StatusString = "REDEEMED";
                        doc.StatusColor = Constants.HotspotOrange;
                        break;
                    }

                default:
                    return null;
            }

            // Status is evaluated again here, so a change to beaconModel between reads would be
            // reflected.
            doc.Status = Status;
            return doc;
        }

        /// <summary>
        /// True only when the first deal status's payment authorization is exactly "REWARD"; the
        /// comparison is case-sensitive.
        /// </summary>
        private bool IsRewardRedemption
        {
            get
            {
                // No auth, not valid
                if(dealStatus == null || dealStatus.payment_authorization == null || dealStatus.payment_authorization != "REWARD")
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Inactive goes straight to payment, Active and Used open the redeem prompt, and a click
        /// while Loading does nothing.
        /// </summary>
        public override void VoucherView_Clicked()
        {
            if (Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Inactive)
            {
                PayForDeal();
            }
            else if(Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Active || Status == ItemRedemptionViewModelBase.DealRedemptionStatus.Used)
            {
                // Passes RedeemDeal as the callback for the prompt, together with the price, the
                // name and the reward flag.
                PromptToRedeemDeal(beaconModel.deal.item_price, beaconModel.deal.item_name, ()=>{
                    RedeemDeal();
                }, IsRewardRedemption);
            }
        }

        public override NeedHelpDialogPresModel GetNeedHelpPresModel()
        {
            // The body names the venue from detailsModel, and the dialog carries the phone number
            // both formatted and as bare digits.
            var bodyText = string.Format("We buy drinks wholesale from {0} to save you time and money. Present this green voucher to your server - they'll tap it as payment for your drink. You're only charged once through the app. You won't be charged by the bar.", detailsModel.Place.Name);

            var doc = new NeedHelpDialogPresModel() 
            {
                CallUsHeader = "If you have any problems, call us:",
                CallUsPhoneNumber = "(555) 555-0100", 
                PhoneNumber = "5555550100", 
                DealId = detailsModel.Id,
                ReportIssueText = "Report an issue",
                InfoBlurb = new InfoBlurbPresModel() 
                {
                    Type = InfoBlurbPresModel.InfoType.NeedHelp,
                    Description = bodyText,
                    Headline = "NEED HELP?"
                }
            };

            return doc;
        }

        void PayForDeal()
        {
            OnPaymentNeeded(beaconModel);
        }

        public override NavigationBarPresModel GetNavigationBar()
        {
            // Keeps whatever the base bar sets and only replaces its header with the venue name.
            var doc = base.GetNavigationBar();
            doc.HeaderText = detailsModel.Place.Name;
            return doc;
        }

        #endregion
    }
}
