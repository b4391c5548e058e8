/*
 * Wraps one sponsored event record from the server, turns it into card, list-row and details
 * presentation models, and runs the reservation flow. Most members read the json record on demand,
 * while Place, StartTime and EndTime are built once in the constructor. Reserving starts with
 * CheckinForDeal, which refreshes the event on a background task, checks sold-out state and
 * payment on file, then pays and reserves. If no payment is on file it raises PaymentNeeded, and
 * the flow resumes through PaymentAdded. Each outcome comes back as an action run on the caller's
 * synchronization context.
 */
using System;

using Xamarin.Geolocation;
using System.Threading.Tasks;

namespace HotspotShared {
    public class SponsoredEventViewModel : IHotspotItemRetriever, IHotspotDetailsViewModel, INavigationBarViewModel {
        /// <summary>
        /// Public, and reassigned by the reservation steps with the server's latest copy of the
        /// event, so members that read it directly see the refreshed data.
        /// </summary>
        public SponsoredEventJsonModel json;
        public PlaceViewModel Place;

        public SponsoredEventViewModel(SponsoredEventJsonModel json, Position pos) {
            this.json = json;
            // Place, StartTime and EndTime are derived once here and are not rebuilt when json is
            // later replaced.
            this.Place = new PlaceViewModel(json.place, pos);
            StartTime = Utilities.ParseUnixTimeStamp(json.start_time);
            EndTime = Utilities.ParseUnixTimeStamp(json.end_time);
            // The tip starts at zero, so TipAmount and ConfirmationText add nothing until a caller
            // sets a percentage.
            this.TipPercentage = 0;
            if(DataReloadNeeded == null) {
                Console.WriteLine("Referencing events to remove warnings");
            }
        }

        public Action ViewOnYelpHandler { get; set; }

        public Action ReadFAQHandler { get; set; }

        public Action ViewOnFacebookHandler { get; set; }

        public string YelpUrl {
            get {
                return VenueViewModel.FormatYelpUrl(json.place);
            }
        }

        public string FacebookUrl {
            get {
                return json.web_url;
            }
        }

        public int EventId {
            get {
                return json.id;
            }
        }

        public EventCardPresModel GetCardModel() {
            var friendDescription = string.Empty;
            // Social and status messages are uppercased and joined with " | " only when both are
            // present. Either one alone is used as is, and neither gives an empty string.
            if(!String.IsNullOrEmpty(json.social_message)) {
                friendDescription = json.social_message.ToUpper();
            }
            if(!String.IsNullOrEmpty(json.status_message)) {
                if(!String.IsNullOrEmpty(friendDescription)) {
                    friendDescription += " | ";
                }
                friendDescription += json.status_message.ToUpper();
            }

            // Presale counts only when it is active and a presale price exists; in that case the
            // market price is shown struck through before the current price.
            bool presale = (json.presale_active && json.presale_item_price.HasValue);
          
            var marketPrice = presale ? "$" + json.item_price.ToString() : string.Empty;
            var price = "$" + this.CurrentItemPrice.ToString();
            var format = string.Format(presale ? "{0} for {1} {2}" : "{0} for {2}", json.item_name, marketPrice, price);
            // Searching from the end of the item name skips any dollar sign inside the name.
            // Example: item "Beer", market $8 and price $5 give "Beer for $8 $5". startIndex is 9
            // and endIndex is 11, so 0–8 is bold, 9–11 is struck through and 12–14 is bold.
            // Without presale the text is "Beer for $5", marketPrice is empty and the struck range
            // collapses to 9–9.
            var startIndex = format.IndexOf("$", json.item_name.Length);
            var endIndex = startIndex + marketPrice.Length;
            var attTxt = new AttributedText(format.ToUpper());
            attTxt.Attributes.Add(new TextAttribute() {
                IsBold = true, 
                TextColor = Constants.White,
                StartIndex = 0, 
                EndIndex = startIndex - 1
            } );
            attTxt.Attributes.Add(new TextAttribute() {
                IsBold = false, 
                IsStrikeThrough = true,
                TextColor = Constants.White,  
                StartIndex = startIndex, 
                EndIndex = endIndex
            });
            attTxt.Attributes.Add(new TextAttribute() {
                IsBold = true,
                TextColor = Constants.White, 
                StartIndex = endIndex + 1, 
                EndIndex = format.Length
            });

            var cardView = new EventCardPresModel() {
                PlaceName = Place.Name.ToUpper(),
                PriceDescription = attTxt,
                FriendDescription = friendDescription,
                PreSaleVisible = json.presale_active,
                BackgroundUrl = Place.ImageUrl,
                TimeDescription = HotspotListItemPresModel.FormatDateAndDay(StartTime, EndTime).ToUpper()
            };
            return cardView;
        }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        /// <summary>
        /// A ticket counts as reserved whenever the server sent any event status, whatever its
        /// value.
        /// </summary>
        public bool IsReserved {
            get {
                return json.event_status != null;
            }
        }

        public HotspotDetailsPresModel GetDetailsView() {
            var detailsView = new HotspotDetailsPresModel();

            var infoBlurb = new InfoBlurbPresModel() {
                Headline = String.Format("{0} for ${1}", json.item_name, CurrentItemPrice),
                SubHeadline = HotspotListItemPresModel.FormatDateAndDay(StartTime, EndTime).ToUpper(),
                Type = InfoBlurbPresModel.InfoType.EventExplaination,
                Description = json.description,
                BottomButtonClickHandler = this.ViewOnFacebookHandler,
                BottomButtonText = "See in Facebook"
            };

            // Each blurb is stored under its InfoType. The details view is assembled in the order
            // event info, venue, how-this-works, location.
            detailsView.InfoBlurbs[infoBlurb.Type] =infoBlurb;

            var venueBlurb = new YelpBlurbViewData() {
                Headline = Place.Name, 
                Type = InfoBlurbPresModel.InfoType.TheVenue, 
                Description = Place.Description,
                BottomButtonClickHandler = ViewOnYelpHandler
            };

            // The Yelp button text and review details are filled only when the place has a Yelp
            // id; the click handler is attached either way.
            if(!String.IsNullOrEmpty(json.place.yelp_id)) {
                venueBlurb.BottomButtonText = "See in Yelp";
                venueBlurb.YelpDescriptionText = string.Format("{0} reviews on ", json.place.yelp_review_count);
                venueBlurb.YelpStarUrl = json.place.yelp_rating_image_url;
            }

            detailsView.InfoBlurbs.Add(venueBlurb.Type, venueBlurb);

            var learnmoreBlurb = new InfoBlurbPresModel() {
                Headline = "HOW THIS WORKS",
                Type = InfoBlurbPresModel.InfoType.HowThisWorks,
                Description = string.Format("We partner with venues to host events. Space is limited to " +
                    "ensure a great experience, so you must reserve a ticket through the app to get in." +
                    " When you tap 'RESERVE' you'll be charged ${0}", CurrentItemPrice.ToString()),
                BottomButtonText = "Read FAQ",
                BottomButtonClickHandler = this.ReadFAQHandler
            };
            detailsView.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.HowThisWorks, learnmoreBlurb);

            var mapBlurb = new MapBlurbViewData() {
                Headline = "LOCATION",
                Type = InfoBlurbPresModel.InfoType.Directions,
                Description = string.Empty,
                Location = Place.Location,
                Address = Place.Address,
                Color = Constants.HotspotOrange
            };

            detailsView.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.Directions, mapBlurb);

            // The shared venue helper shows the bottom button and sets the publicity text. The
            // label and enabled state are set right after, from IsReserved.
            VenueViewModel.PopulatePublicity(this.Publicity, detailsView);

            if(IsReserved) {
                detailsView.BottomButtonLabel = "RESERVED";
                detailsView.BottomButtonEnabled = false;
            }
            else {
                detailsView.BottomButtonLabel = "RESERVE TICKET";
                detailsView.BottomButtonEnabled = true;
            }

            detailsView.CheckInCheckVisible = false;
            detailsView.CheckInMessage = string.Empty;
            detailsView.CheckInHelpVisible = false;

            return detailsView;
        }

        public HotspotListItemPresModel GetListItemView() {
            var rowModel = new HotspotListItemPresModel() {
                LineOne = Place.NameLineOne,
                LineTwo = Place.NameLineTwo,
                BackgroundUrl = Place.ImageUrl,
                BackgroundUrls = this.json.place.photos,
                Location = Place.Location,

                Id = this.json.id.ToString(),
                HideFollowButton = true
            };

            return rowModel;
        }

        public event EventHandler<CheckinApiResponse> CheckinSucceeded;
        public event EventHandler PaymentNeeded;
        public event EventHandler DataReloadNeeded;

        public void NotifyDetailsViewed() {
            
        }

        /// <summary>
        /// Example: presale active with presale price 5 and item price 8 gives 5. Presale inactive,
        /// or no presale price, gives 8.
        /// </summary>
        public double CurrentItemPrice {
            get {
                return json.presale_active && json.presale_item_price.HasValue ? json.presale_item_price.Value : json.item_price;
            }
        }

        public double TipPercentage { get; set; }

        public double TipAmount {
            get {
                // Rounded to cents with Math.Round's default midpoint-to-even rule. Example: price
                // 5 and percentage 0.2 give 1.
                return Math.Round(this.CurrentItemPrice * this.TipPercentage, 2);
            }
        }

        public string ConfirmationText {
            get {
                // The quoted total is the current price plus the rounded tip.
                return String.Format("Add a tip for bar-staff so you don't have to bring cash. " +
                    "You'll be charged {0} when you tap 'CONFIRM'", Utilities.FormatCurrency(this.CurrentItemPrice + this.TipAmount));
            }
        }

        /// <summary>
        /// Each step returns a UI action; the action runs only if the task did not fault, and an
        /// exception shows a generic error.
        /// </summary>
        public void CheckinForDeal() {

            // The spinner is shown on the calling thread before the work starts and hidden in the
            // continuation. FromCurrentSynchronizationContext captures the calling thread's
            // context, so this must be called from a thread that has one, or it throws.
            Utilities.ShowSpinner();
            Task.Run(() => {
                return PostPaymentForEvent();
            }).ContinueWith(t => {
                Utilities.HideSpinner();
                // IsFaulted is checked before Result because reading Result of a faulted task
                // rethrows. A successful task always carries an action to run on the captured
                // context.
                if(!t.IsFaulted) {
                    t.Result();
                } else {
                    Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }

        //Step three in the 3-step process to claiming an event
        public void PaymentAdded() {
            // Runs only the reservation step, skipping the event refresh, the sold-out check and
            // the payment check that CheckinForDeal performs.
            Utilities.ShowSpinner();
            Task.Run(() => {
                return CheckinAfterPaymentConfirmed();
            }).ContinueWith(t => {
                Utilities.HideSpinner();
                if(!t.IsFaulted) {
                    t.Result();
                } else {
                    Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        //Step 2
        private Action PostPaymentForEvent() {
            // The API calls here are synchronous, which is why this runs inside Task.Run. Every
            // outcome is returned as an action instead of touching the UI from the background
            // thread.
            var getEventResp = HotspotApi.Instance.Event_RetrieveEvent(this.json.id);
            if(!getEventResp.Success) {
                return () => {
                    Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                };
            }
            // The refreshed record replaces json, so the sold-out flag and every later read use
            // server data rather than the data the view model was built from.
            json = getEventResp.Result.sponsored_event;

            if(json.is_sold_out) {
                return () => {
                    Utilities.ShowError("This event is sold out. Please check back later or reserve a spot for another event.", "Sold Out");
                };
            }

            var checkResp = HotspotApi.Instance.Event_CheckPaymentOnFile();
            if(!checkResp.Success) {
                return () => {
                    Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                };
            }

            // When the server does not allow the payment prompt to be dismissed, the flow stops
            // and PaymentNeeded is raised on the captured context. PaymentAdded then resumes at
            // the reservation step.
            if(!checkResp.Result.dismiss_payment_modal) {
                return () => {
                    this.PaymentNeeded(this, null);
                };
            }

            var payResp = HotspotApi.Instance.Event_PayForReservation();
            if(!payResp) {
                return () => {
                    Utilities.ShowError("Something went wrong. Please try again soon.", "Error");
                };
            }
            // With payment settled, the reservation step runs on the same background thread, and
            // its action is returned as this step's result.
            return this.CheckinAfterPaymentConfirmed();
        }

        //Step 3
        private Action CheckinAfterPaymentConfirmed() {
            // The Friends flag comes from Publicity and the tip from TipAmount, so both must be
            // set before the flow starts.
            var response = HotspotApi.Instance.Event_ReserveTicket(this.json.id, this.Publicity == CheckinPublicity.Friends, this.TipAmount);
            if(!response.Success) {
                return () => {
                    // Any failed reservation response is reported as a declined card.
                    Utilities.ShowError("This card was declined. Please try again with another payment option.", "Error");
                };
            }
            json = response.Result.sponsored_event;
            return () => {
                Utilities.ShowDialog("On the day of the event, you'll be able to access your ticket.",
                    "Ticket Reserved", "OK", () => {
                        // CheckinSucceeded fires only after the user dismisses the dialog, and
                        // with a null argument.
                        this.CheckinSucceeded(this, null);
                    }, null);
            };
        }

        public CheckinPublicity Publicity { get; set; }

        public NavigationBarPresModel GetNavigationBar() {
            return HotspotViewModelBase.NavBar();
        }
    }
}
