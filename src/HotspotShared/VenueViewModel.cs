/*
 * Wraps one venue record, which may carry a paid or free drink deal, a happy hour, both or
 * neither. It turns the record into list-row and details presentation models, a filter test and a
 * deal check-in. The constructor builds two DealHoursHelper instances, one from the deal's hours
 * and one from the happy hour, and the time-based members ask these helpers about DateTime.Now.
 * Whether a deal exists drives the colour, the backend type, and which blurbs and bottom button
 * appear. Check-in validates the deal's hours and IsDealActive first, then posts to the API on a
 * background task and reports back on the caller's context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Geolocation;

namespace HotspotShared {
    public class VenueViewModel : HotspotViewModelBase, IHotspotDetailsViewModel, IHotspotItemRetriever, INavigationBarViewModel {
        private VenueJsonModel venueModel;
        private DealHoursHelper dealHoursHelper;
        private DealHoursHelper happyHourHoursHelper;

        /// <summary>
        /// Both helpers are always created, with an empty hours list when the venue lacks a deal or
        /// a happy hour, so later calls never meet a null helper.
        /// </summary>
        public VenueViewModel(VenueJsonModel venueModel, Position userPos) : base(userPos) {
            this.venueModel = venueModel;
            this.Place = new PlaceViewModel(venueModel, userPos);
            this.Id = venueModel.id;

            var dealHours = new List<HoursJsonModel>();
            if(HasDeal) {
                dealHours = venueModel.deal.hours;
            }
            this.dealHoursHelper = new DealHoursHelper(dealHours, Place.Name);

            var happyHourHours = new List<HoursJsonModel>();
            if(HasHappyHour) {
                // The happy hour becomes one hours entry made of its start, its end and a fixed
                // days string, so the same helper type can answer its timing questions.
                happyHourHours.Add(new HoursJsonModel() {
                    start = this.venueModel.happy_hour.start,
                    end = this.venueModel.happy_hour.end,
                    days = "11111111"
                });
            }
            this.happyHourHoursHelper = new DealHoursHelper(happyHourHours, Place.Name);

            if(PaymentNeeded == null || DataReloadNeeded == null) {
                Console.WriteLine("Referencing events to remove warnings");
            }
        }

        public void PaymentAdded() {
            
        }

        public override string BackendItemType {
            get {
                // The deal wins: a venue with both a deal and a happy hour reports the deal type.
                return HasDeal ? Constants.DealViewType : Constants.HappyHourViewType;
            }
        }

        /// <summary>
        /// Returns true as soon as one enabled type matches an enabled time slot. Example: Hotspots
        /// and Upcoming on, Now off, and a deal that is closed now but next opens today, so the
        /// second deal branch returns true. If the deal branch does not match, the happy hour is
        /// checked the same way. The result is false only when neither matches.
        /// </summary>
        public bool IsVisible(FilterViewModel.FilterSpecification filter) {
            if(this.HasDeal && filter.HotspotsEnabled) {
                if(this.dealHoursHelper.IsAvailableAtTime(DateTime.Now) && filter.NowEnabled) {
                    return true;
                }
                else if(!this.dealHoursHelper.IsAvailableAtTime(DateTime.Now) && this.IsDealAvailableToday &&
                    filter.UpcomingEnabled) {
                    return true;
                }
            }
            if(this.HasHappyHour && filter.HappyHoursEnabled) {
                if(happyHourHoursHelper.IsAvailableAtTime(DateTime.Now) && filter.NowEnabled) {
                    return true;
                }
                else if(!happyHourHoursHelper.IsAvailableAtTime(DateTime.Now) && this.IsHappyHourAvailableToday &&
                    filter.UpcomingEnabled) {
                    return true;
                }
            }

            return false;
        }

        public override HotspotListItemPresModel GetListItemView() {
            var rowModel = new HotspotListItemPresModel() {
                LineOne = Place.NameLineOne,
                LineTwo = Place.NameLineTwo,
                BackgroundUrl = Place.ImageUrl,
                BackgroundUrls = venueModel.photos,
                Location = Place.Location,

                Id = this.Id.ToString()
            };

            // Happy hour fields are set first, so when a deal also exists the deal block below
            // overwrites the time text and background colour.
            if(HasHappyHour) {
                rowModel.TimeDescription = HotspotListItemPresModel.FormatNeighborhoodAndDistance(venueModel.neighborhood, Place.DistanceFromUser);
                rowModel.BackgroundColor = Constants.HappyHourPurple;
            }

            if(HasDeal) {
                var marketPrice = "$" + venueModel.deal.item_market_price.ToString();
                // A free deal shows "free" in place of the price, so only the market price carries
                // a dollar sign. Example: "Wine for $9 free" gives startIndex 9 and endIndex 11,
                // so 0–8 is bold, 9–11 is struck through and 12–16 is bold.
                var price = IsDealFree ? "free" : "$" + venueModel.deal.item_price.ToString();
                
                var format = string.Format("{0} for {1} {2}", venueModel.deal.item_name, marketPrice, price);
                var startIndex = format.IndexOf("$", venueModel.deal.item_name.Length);
                var endIndex = startIndex + marketPrice.Length;
                var attTxt = new AttributedText(format.ToUpper());
                attTxt.Attributes.Add(new TextAttribute() {
                    IsBold = true, 
                    TextColor=Constants.White,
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
                    TextColor=Constants.White, 
                    StartIndex = endIndex + 1, 
                    EndIndex = format.Length
                });
                rowModel.Description = attTxt;
                rowModel.BackgroundColor = IsDealFree ? Constants.DealGreen : Constants.DealBlue;

                // While the deal is open the row shows when it ends; otherwise it shows the next
                // opening's start and end, each passed through Utilities.ConvertSecondsToTime.
                var dealTime = this.dealHoursHelper.NextAvailableTime(DateTime.Now);
                string timeDesc;
                if (this.dealHoursHelper.IsAvailableAtTime (DateTime.Now)) {
                    timeDesc = HotspotListItemPresModel.FormatEndsAtString (Utilities.ConvertSecondsToTime (dealTime.DayEndTime), 
                                                                           venueModel.neighborhood, Place.DistanceFromUser);

                } else {
                    timeDesc = HotspotListItemPresModel.FormatStartEndString (Utilities.ConvertSecondsToTime (dealTime.DayStartTime),
                                                                              Utilities.ConvertSecondsToTime (dealTime.DayEndTime),
                                                                             venueModel.neighborhood, Place.DistanceFromUser);
                }
                rowModel.TimeDescription = timeDesc;
            }

            // Follow fields are filled for every venue, whether or not it has a deal.
            rowModel.IsFollowed = venueModel.is_followed;
            rowModel.FollowButtonText = venueModel.is_followed ? "FOLLOWING" : "FOLLOW";
            rowModel.DealPlaceId = venueModel.id;

            return rowModel;
        }

        public Action ViewOnYelpHandler { get; set; }

        public Action ReadFAQHandler { get; set; }

        public Action ViewOnFacebookHandler { get; set; }

        /// <summary>
        /// Static, and also called from SponsoredEventViewModel with an event's place. The venue
        /// record itself is passed here as a PlaceJsonModel.
        /// </summary>
        public static string FormatYelpUrl(PlaceJsonModel placeModel) {
            return "http://www.yelp.com/biz/" + placeModel.yelp_id;
        }

        public string FacebookUrl {
            get {
                return string.Empty;
            }
        }

        /// <summary>
        /// Built even when there is no Yelp id; HasYelp decides whether the Yelp button text is
        /// filled.
        /// </summary>
        public string YelpUrl {
            get {
                return VenueViewModel.FormatYelpUrl(this.venueModel);
            }
        }

        public bool HasYelp {
            get {
                return !string.IsNullOrEmpty(this.venueModel.yelp_id);
            }
        }

        public override HotspotDetailsPresModel GetDetailsView() {
            var detailsView = new HotspotDetailsPresModel();

            var venueBlurb = new YelpBlurbViewData() {
                Headline = Place.Name, 
                Type = InfoBlurbPresModel.InfoType.TheVenue, 
                SubHeadline = venueModel.place_type.ToUpper(),
                Description = this.Place.Description,
                BottomButtonClickHandler = ViewOnYelpHandler
            };

            if(this.HasYelp) {
                venueBlurb.BottomButtonText = "See in Yelp";
                venueBlurb.YelpDescriptionText = string.Format("{0} reviews on ", venueModel.yelp_review_count);
                venueBlurb.YelpStarUrl = venueModel.yelp_rating_image_url;
            }

            // Blurbs go in as venue, directions, happy hour, then deal and how-this-works, each
            // keyed by its InfoType.
            detailsView.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.TheVenue, venueBlurb);

            // The directions colour follows ItemColor, which matches the row background for the
            // same venue.
            var mapBlurb = new MapBlurbViewData() {
                Headline = "DIRECTIONS",
                SubHeadline = HotspotListItemPresModel.FormatNeighborhoodAndDistance(venueModel.neighborhood, Place.DistanceFromUser),
                Type = InfoBlurbPresModel.InfoType.Directions,
                Description = string.Empty,
                Location = Place.Location,
                Address = Place.Address,
                Color = this.ItemColor
            };

            detailsView.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.Directions, mapBlurb);

            //Add Happy Hour
            var hhViews = this.GetHappyHourDetailsView();
            foreach(var hhView in hhViews) {
                detailsView.InfoBlurbs.Add(hhView.Key, hhView.Value);    
            }

            //Adds deal only if available
            this.PopulateDealDetailsView(detailsView);

            // Without a deal, the bottom button label, its visibility and the publicity text keep
            // the model's defaults, because only the deal step sets them.
            return detailsView;
        }

        public override void SetFollowState(bool isFollowed) {
            this.venueModel.is_followed = isFollowed;
        }

        /// <summary>
        /// Green for a free deal, blue for a paid one, and purple when there is only a happy hour
        /// or nothing.
        /// </summary>
        public override ColorWrapper ItemColor {
            get {
                if(HasDeal) {
                    return IsDealFree ? Constants.DealGreen : Constants.DealBlue;
                }
                return Constants.HappyHourPurple;
            }
        }

        public bool HasDeal {
            get {
                return (venueModel.deal != null);
            }
        }

        public bool IsDealFree {
            get {
                return HasDeal && venueModel.deal.is_reward_item;
            }
        }

        public int DealId {
            get {
                // -1 marks the absence of a deal, since the id is read from the record only when a
                // deal exists.
                return HasDeal ? venueModel.deal.id : -1;
            }
        }

        public string ItemName {
            get {
                return HasDeal ? venueModel.deal.item_name : string.Empty;
            }
        }

        public string FormattedItemPrice {
            get {
                return HasDeal ? "$" + venueModel.deal.item_price.ToString() : string.Empty;
            }
        }

        public string PaymentFormat {
            get {
                // Example: deal item "Beer" at 5 gives "$5 for Beer"; no deal gives an empty
                // string.
                return HasDeal ? string.Format("{0} for {1}", FormattedItemPrice, venueModel.deal.item_name) : string.Empty;
            }
        }

        public bool IsDealAvailableToday {
            get {
                // True when the next availability the helper reports for now starts on today's
                // weekday.
                return this.dealHoursHelper.NextAvailableTime(DateTime.Now).StartDay == DateTime.Now.DayOfWeek;
            }
        }

        private void PopulateDealDetailsView(HotspotDetailsPresModel view) {
            if (HasDeal) {
                var deal = venueModel.deal;

                string itemDescription;
                string howThisWorksTemplate;
                // Free and paid deals differ in the item sentence, the bottom button label and the
                // how-this-works text. Place.Name fills the {0} in that text later.
                if(this.IsDealFree) {
                    itemDescription = string.Format("You get a {0} for free. {1}", deal.item_name, deal.additional_info);
                    view.BottomButtonLabel = "USE FREE DRINK HERE";

                    howThisWorksTemplate = "We buy drinks wholesale from {0} to save you money. " +
                        "Tap 'USE FREE DRINK HERE' to get your free drink voucher. " +
                        "To receive drink, just show this voucher to the server.";
                } else {
                    view.BottomButtonLabel = "CHECK IN AND GET VOUCHER";

                    howThisWorksTemplate = "We buy drinks wholesale from {0} to save you money. " +
                        "Tap 'GET THIS DEAL' to get a drink voucher. " +
                        "You'll only be charged once, through the app, when your server taps to redeem.";

					// Names starting with "any", in any case, drop the article. Example: "Any
					// Draft" at 5 gives "You get any draft for $5." while "Well Drink" gives "You
					// get a well drink for $5.", each followed by additional_info.
					if(deal.item_name.StartsWith("any", StringComparison.InvariantCultureIgnoreCase)) {
						itemDescription = string.Format("You get {0} for ${1}. {2}", deal.item_name.ToLower(), deal.item_price, deal.additional_info);
					} else {
						itemDescription = string.Format("You get a {0} for ${1}. {2}", deal.item_name.ToLower(), deal.item_price, deal.additional_info);
					}
                }

                string subHeadline;
                var dealTime = this.dealHoursHelper.NextAvailableTime(DateTime.Now);
                // The same rule as the list row applies: the end time while open, otherwise the
                // next start and end, but without neighborhood and distance.
                if(this.dealHoursHelper.IsAvailableAtTime(DateTime.Now)) {
                    subHeadline = HotspotListItemPresModel.FormatEndsAtString(Utilities.ConvertSecondsToTime(dealTime.DayEndTime));
                }
                else {
                    subHeadline = HotspotListItemPresModel.FormatStartEndString(Utilities.ConvertSecondsToTime(dealTime.DayStartTime),
                        Utilities.ConvertSecondsToTime(dealTime.DayEndTime));
                }
                
                var dealBlurb = new InfoBlurbPresModel() {
                    Headline = "HOTSPOT SPECIAL",
                    SubHeadline = subHeadline,
                    Type = InfoBlurbPresModel.InfoType.TheDeal,
                    Description = itemDescription,
                };

                var howThisWorksBlurb = new InfoBlurbPresModel() {
                    Headline = "HOW THIS WORKS",
                    Type = InfoBlurbPresModel.InfoType.HowThisWorks,
                    Description = string.Format(howThisWorksTemplate, Place.Name),
                    BottomButtonText = "Read FAQ",
                    BottomButtonClickHandler = this.ReadFAQHandler
                };

                view.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.TheDeal, dealBlurb);
                view.InfoBlurbs.Add(InfoBlurbPresModel.InfoType.HowThisWorks, howThisWorksBlurb);

                // Deal venues show the check-in count from deal.total_check_ins and hide the help
                // hint.
                view.CheckInCheckVisible = true;
                view.CheckInMessage = string.Format("{0} people have checked-in here", deal.total_check_ins);
                view.CheckInHelpVisible = false;

                // Publicity is set last, so the bottom button becomes visible only when a deal
                // exists.
                PopulatePublicity(Publicity, view);
            }
        }

        public static void PopulatePublicity(CheckinPublicity pub, HotspotDetailsPresModel view) {
            // Shared with SponsoredEventViewModel. It sets only visibility and the publicity text,
            // leaving the label and enabled state to the caller.
            view.IsBottomButtonVisible = true;

            var originalString = pub == CheckinPublicity.Friends ?
                "Friends - I'm down with friends joining" : "Only Me - I want to keep this private";

            // The text is split at its first hyphen, which sits at index 8 in both texts. So 0–8
            // is bold and 9 to the end is regular.
            var splitIndex = originalString.IndexOf("-");
            view.PublicityDescription = new AttributedText(originalString) {
                Attributes = new List<TextAttribute>() {
                    new TextAttribute() {StartIndex = 0, EndIndex = splitIndex, IsBold = true},
                    new TextAttribute() {StartIndex = splitIndex + 1, EndIndex = originalString.Length, IsBold = false}
                }
            };
        }

        public event EventHandler<CheckinApiResponse> CheckinSucceeded;
        public event EventHandler PaymentNeeded;
        public event EventHandler DataReloadNeeded;

        public void CheckinForDeal() {
            // Checks run in order. Outside deal hours, the dialog shows the next window; an
            // inactive deal shows the daily limit; only then does the request go out. Neither
            // dialog reaches the server.
            if(!dealHoursHelper.IsAvailableAtTime(DateTime.Now)) {
                var msg = 
                    string.Format("This deal is only available \n{0}",
                      HotspotListItemPresModel.FormatStartEndString(Utilities.ConvertSecondsToTime(dealHoursHelper.NextAvailableTime(DateTime.Now).DayStartTime),
                                                                    Utilities.ConvertSecondsToTime(dealHoursHelper.NextAvailableTime(DateTime.Now).DayEndTime)));
                Utilities.ShowDialog(msg, "Sorry", "OK", null);
            }
            else if(!this.IsDealActive) {
                Utilities.ShowDialog("You already used Hotspot here today. You can only redeem one Hotspot drink special per venue per day.", 
                    "Limit Reached", "OK", null);
            }
            else {
                Utilities.ShowSpinner();
                // The API call runs off the calling thread. The continuation returns to the
                // caller's synchronization context, so this must be started from a thread that has
                // one.
                Task.Run(() => {
                    return HotspotApi.Instance.Deal_CheckinForDeal(this);
                }).ContinueWith((t) => {
                    Utilities.HideSpinner();
                    // IsFaulted is tested first, so Result is never read from a faulted task. A
                    // failed response shows the server's message, and a fault shows a generic one.
                    if(t.IsFaulted || !t.Result.Success) {
                        Utilities.ShowError(t.IsFaulted ? "Something went wrong. Please try again soon." : t.Result.ErrorMessage, "Error");
                    }
                    else {
                        // On success the handler receives the response's result object. The event
                        // is raised directly, so a handler must be attached.
                        CheckinSucceeded(this, t.Result.Result);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public bool HasHappyHour {
            get {
                // A happy hour without a description counts as none, so it gets no hours entry,
                // list time text, filter match or blurb.
                return (venueModel.happy_hour != null && !String.IsNullOrEmpty(venueModel.happy_hour.description));
            }
        }

        public bool IsHappyHourAvailableToday {
            get {
                return this.happyHourHoursHelper.NextAvailableTime(DateTime.Now).StartDay == DateTime.Now.DayOfWeek;
            }
        }

        /// <summary>
        /// Returns an empty dictionary when there is no happy hour; otherwise it holds one entry
        /// under HappyHour, which GetDetailsView copies into the details view.
        /// </summary>
        private Dictionary<InfoBlurbPresModel.InfoType, InfoBlurbPresModel> GetHappyHourDetailsView() {
            var dict = new Dictionary<InfoBlurbPresModel.InfoType, InfoBlurbPresModel>();
            if(HasHappyHour) {
                string subHeadline;
                var dealTime = this.happyHourHoursHelper.NextAvailableTime(DateTime.Now);
                if(this.happyHourHoursHelper.IsAvailableAtTime(DateTime.Now)) {
                    subHeadline = HotspotListItemPresModel.FormatEndsAtString(Utilities.ConvertSecondsToTime(dealTime.DayEndTime));
                }
                else {
                    subHeadline = HotspotListItemPresModel.FormatStartEndString(Utilities.ConvertSecondsToTime(dealTime.DayStartTime),
                        Utilities.ConvertSecondsToTime(dealTime.DayEndTime));
                }

                var hhBlurb = new InfoBlurbPresModel() {
                    Headline = "HAPPY HOUR",
                    Type = InfoBlurbPresModel.InfoType.HappyHour,
                    Description = this.venueModel.happy_hour.description,
                    SubHeadline = subHeadline
                };

                dict[InfoBlurbPresModel.InfoType.HappyHour] = hhBlurb;
            }
            return dict;
        }

    }
}
