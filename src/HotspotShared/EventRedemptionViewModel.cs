/*
 * Drives the redemption screen for a sponsored event voucher from a cached event JSON model.
 * Status is worked out from that model on every read, and GetStatusView, GetInfoBlurb and
 * VoucherView_Clicked branch on it to pick texts and colors and to decide whether a tap may
 * redeem. ReloadDeal and RedeemEvent call the API on a worker thread, then continue on the
 * captured synchronization context to swap in the new JSON and call OnStatusChanged so the UI
 * reads Status again. Both show a spinner before the call and hide it on success and failure.
 */
namespace HotspotShared {
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	
	public class EventRedemptionViewModel : ItemRedemptionViewModelBase<SponsoredEventViewModel> {

		/// <summary>
		/// Source of truth for Status; null means the event has not loaded yet.
		/// </summary>
		SponsoredEventJsonModel eventJsonModel;

		public EventRedemptionViewModel (SponsoredEventViewModel sponsoredEvent) : base (sponsoredEvent) {
			this.eventJsonModel = sponsoredEvent.json;
		}

		public override string EventId
		{
			get {
				return eventJsonModel.id.ToString();
			}
		}


		/// <summary>
		/// The continuation is scheduled with FromCurrentSynchronizationContext, so this must be
		/// called on a thread that has a synchronization context, normally the UI thread. On
		/// failure the old JSON is kept; on success only eventJsonModel is replaced, not
		/// detailsModel.json.
		/// </summary>
		public override void ReloadDeal (bool checkForAuthorization)
		{
			Utilities.ShowSpinner ();

			Task.Run (() => {
				return HotspotApi.Instance.Event_RetrieveEvent (this.detailsModel.EventId);

			}).ContinueWith (t => {
				// Short-circuit order matters: Result is read only when the task did not fault.
				if (t.IsFaulted || !t.Result.Success) {
					Utilities.HideSpinner ();
				} else {
					eventJsonModel = t.Result.Result.sponsored_event;
					OnStatusChanged ();
					Utilities.HideSpinner ();
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Loading and Inactive share a placeholder; Active and Used reuse the event description
		/// but differ in headline and blurb type.
		/// </summary>
		public override InfoBlurbPresModel GetInfoBlurb ()
		{
			switch (Status) {
			case DealRedemptionStatus.Loading:
			case DealRedemptionStatus.Inactive:
				return new InfoBlurbPresModel {
					Description = ".",
					Type = InfoBlurbPresModel.InfoType.YoureAllSet,
					Headline = "LOADING"
				};
			case DealRedemptionStatus.Active:
				return new InfoBlurbPresModel {
					Description = this.detailsModel.json.description,
					Type = InfoBlurbPresModel.InfoType.YoureAllSet,
					Headline = "SHOW TICKET AT DOOR"
				};
			case DealRedemptionStatus.Used:
				return new InfoBlurbPresModel {
					Description = this.detailsModel.json.description,
					Type = InfoBlurbPresModel.InfoType.DontForgetToTip,
					Headline = "DON'T FORGET TO TIP!"
				};
			default:
				return null;
			}
		}

		/// <summary>
		/// Loading and Inactive yield an empty model; the Active and Used cases need eventJsonModel
		/// loaded. Every non-null result is stamped with the current Status and IsEvent true.
		/// </summary>
		public override DealRedemptionStatusPresModel GetStatusView ()
		{

            // Built only once the event JSON is loaded; while it is null the status is Loading.
            var dealNameAndPlace = eventJsonModel == null ? null : eventJsonModel.title.ToUpper() + " @ " + eventJsonModel.place.name.ToUpper();

			DealRedemptionStatusPresModel statusView = null;

			switch (Status) {
			case DealRedemptionStatus.Loading:
			case DealRedemptionStatus.Inactive:
				statusView = new DealRedemptionStatusPresModel ();
				break;
			case DealRedemptionStatus.Active:
				statusView = new DealRedemptionStatusPresModel {
					HeaderLabel = "VOUCHER FOR:",
					ExplainationColor = Constants.White,
					DealExplaination = Utilities.SplitStringInTwoLines(dealNameAndPlace),
					StatusString = "SERVER ONLY: TAP TO REDEEM",
					StatusColor = Constants.White
				};
				break;
			case DealRedemptionStatus.Used:
                    // Unlike the Active text, this uses item_name as given and upper-cases only
                    // the place name.
                    var dealText = string.Format("{0} @ {1}", eventJsonModel.item_name, eventJsonModel.place.name.ToUpper());
					statusView = new DealRedemptionStatusPresModel {
						HeaderLabel = "VOUCHER REDEEMED",
						ExplainationColor = Constants.VoucherGray,
						DealExplaination = Utilities.SplitStringInTwoLines(dealText),
						StatusString = "REDEEMED",
						StatusColor = Constants.HotspotOrange
					};
				break;
			default:
				return null;
			}

			statusView.Status = Status;
			statusView.IsEvent = true;
			return statusView;
		}

		/// <summary>
		/// Sends the event_status id, not the event id. A successful response without a
		/// sponsored_event is shown as "not yet available" instead of an error, and nothing is
		/// changed.
		/// </summary>
		private void RedeemEvent ()
		{
			Utilities.ShowSpinner ();

			Task.Run (() => {
				return HotspotApi.Instance.Event_RedeemEvent (this.eventJsonModel.event_status.id);

			}).ContinueWith (t => {
				Utilities.HideSpinner ();
				if (t.IsFaulted || !t.Result.Success) {
					// A faulted task reports the base exception's message; otherwise the API's own
					// ErrorMessage is shown.
					Utilities.ShowError (t.Exception != null ? t.Exception.GetBaseException ().Message : t.Result.ErrorMessage, "Error");
				} else if(t.Result.Result.sponsored_event ==null)
				{
					Utilities.ShowError("The ticket will be available for staff to tap 30 minutes before the event begins. Only event staff should tap this ticket.", "Ticket Unavailable");
				}
				else {
					// Updates both the cached JSON and detailsModel.json so Status and the details
					// model agree before listeners are notified.
					this.eventJsonModel = this.detailsModel.json = t.Result.Result.sponsored_event;
					OnStatusChanged ();
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		/// <summary>
		/// Only Active or Used vouchers react to a tap; the confirm message and the
		/// already-redeemed text go to PromptToRedeemDeal, and RedeemEvent runs only through its
		/// callback.
		/// </summary>
		public override void VoucherView_Clicked ()
		{
			if (Status == DealRedemptionStatus.Active||Status==DealRedemptionStatus.Used) {
				var message = "Tap ‘CONFIRM’ and the customer will be charged. They are paying through the Hotspot app, so don’t charge them in person.";
								var errorMessage="This voucher has already been redeemed and can't be reused";
				PromptToRedeemDeal (message,errorMessage, () => {
					RedeemEvent ();
				});
						
			}
		}

		/// <summary>
		/// Any status value other than unlocked or redeemed throws instead of mapping to Inactive.
		/// </summary>
		public override DealRedemptionStatus Status
		{
			get {
				if (this.eventJsonModel == null) {
					return DealRedemptionStatus.Loading;
				}

				if (this.eventJsonModel.event_status.status == kDealStatusUnlocked) {
					return DealRedemptionStatus.Active;
				}
                if (this.eventJsonModel.event_status.status == kDealStatusRedeemed)
                {
                    return DealRedemptionStatus.Used;
                }
                

				throw new Exception ("Invalid state encountered");
			}
		}

		public override NeedHelpDialogPresModel GetNeedHelpPresModel ()
		{
			// CallUsPhoneNumber is the formatted text for display; PhoneNumber holds the same
			// digits without punctuation.
			var presModel = new NeedHelpDialogPresModel {
				CallUsHeader = "If you have any problems, call us:",
				CallUsPhoneNumber = "(555) 010-0199",
				PhoneNumber = "5550100199",
				DealId = detailsModel.EventId, 
				ReportIssueText = "Report an issue",
				InfoBlurb = new InfoBlurbPresModel {
					Type = InfoBlurbPresModel.InfoType.NeedHelp,
					Description = string.Format("We buy drinks wholesale from {0} to save you time and money. Present this green voucher to your server - they'll tap it as payment for your drink. You're only charged once through the app. You won't be charged by the bar.", detailsModel.Place.Name),
					Headline = "NEED HELP?"
				}
			};
			return presModel;
		}

		/// <summary>
		/// Reads eventJsonModel.place directly, so this needs the event JSON to be loaded.
		/// </summary>
		public override NavigationBarPresModel GetNavigationBar ()
		{
			var bar = base.GetNavigationBar ();
			bar.HeaderText = eventJsonModel.place.name;
			return bar;
		}



	}
}
