/*
 * Wraps one deal's JSON record as a list item and a details screen, with the deal's place and
 * hours handled by a PlaceViewModel and a DealHoursHelper built once in the constructor. The
 * constructor precomputes a styled uppercase description. IsVisible, NextTimeSpan and availability
 * ask the hours helper against the current clock on every read. GetDetailsView and CheckinForDeal
 * both branch on whether the deal is open right now, and CheckinForDeal runs the server call off
 * the UI thread and reports failures back on it. SetFollowState writes straight into the held
 * JSON, so later views show the new follow state.
 */
using System;
using System.Threading.Tasks;

namespace HotspotShared
{
	public class DealViewModel : HotspotViewModelBase
	{
		DealJsonModel json;
		DealHoursHelper hoursHelper;

		public DealViewModel (DealJsonModel json, Xamarin.Geolocation.Position pos) : base(pos)
		{
			this.json = json;

			Place = new PlaceViewModel (json.place, pos);

			Id = json.id;

			hoursHelper = new DealHoursHelper (json.hours, json.place.name);
			string marketPriceString = "$" + json.item_market_price.ToString ();
			// The market price always gets a dollar sign, while a reward item shows the word free
			// in place of its price.
			string priceString = IsFree ? "free" : "$" + json.item_price.ToString ();

			var desc = string.Format ("{0} for {1} {2}", json.item_name, marketPriceString, priceString);

			// The search for the dollar sign starts after the item name, so a dollar sign inside
			// the name is never taken as the struck-out price. For item Beer at market price 5 and
			// price 3, desc is "Beer for $5 $3", the start is 9 and the end is 11, so the three
			// spans cover 0 to 8 bold, 9 to 11 struck through, and 12 to the end bold.
			int crossedOutStartIdx = desc.IndexOf ("$", json.item_name.Length);
			int crossedOutEndIdx = crossedOutStartIdx + marketPriceString.Length;

			// The indices were computed on desc before uppercasing, so they rely on ToUpper
			// keeping the string's length.
			var text = new AttributedText (desc.ToUpper());
			text.Attributes.Add (new TextAttribute {
				IsBold = true,
				TextColor = Constants.White,
				StartIndex = 0 ,
				EndIndex = crossedOutStartIdx - 1
			});
			text.Attributes.Add (new TextAttribute {
				IsBold = false,
				IsStrikeThrough = true,
				TextColor = Constants.White,
				StartIndex = crossedOutStartIdx, 
				EndIndex = crossedOutEndIdx
			});
			text.Attributes.Add (new TextAttribute {
				IsBold = true,
				TextColor = Constants.White,
				StartIndex = crossedOutEndIdx + 1,
				EndIndex = desc.Length
			});

			Description = text;
		}

		public override string BackendItemType
		{
			get { return Constants.DealViewType; }
		}

		/// <summary>
		/// True only when the next available span begins on today's weekday by the local clock.
		/// </summary>
		public bool IsVisible { get { return NextTimeSpan.StartDay == DateTime.Now.DayOfWeek; }}
		public bool IsFree { get { return json.is_reward_item; }}
		/// <summary>
		/// Recomputed from DateTime.Now on every read, so two reads can differ if a span boundary
		/// passes between them.
		/// </summary>
		public DealTime NextTimeSpan { get { return hoursHelper.NextAvailableTime (DateTime.Now); }}

		public bool IsAvailableAtTime(DateTime time)
		{
			return hoursHelper.IsAvailableAtTime (time);
		}

		/// <summary>
		/// Starts from the base list item and fills in the deal fields; the follow text mirrors
		/// json.is_followed, which SetFollowState updates.
		/// </summary>
		public override HotspotListItemPresModel GetListItemView ()
		{
			var pres = base.GetListItemView ();

			pres.Description = Description;
			pres.BackgroundColor = ItemColor;
			pres.ItemType = HomePageViewModel.CurrentItemType.Deals;
			pres.TimeDescription = string.Empty;
			pres.IsFollowed = json.is_followed;
			pres.FollowButtonText = json.is_followed ? "FOLLOWING" : "FOLLOW";
			pres.DealPlaceId = json.place.id;

			return pres;
		}

		public override HotspotDetailsPresModel GetDetailsView ()
		{
			var pres = new HotspotDetailsPresModel ();
			string desc, howDetails;
			if (IsFree) {
				desc = string.Format ("You get a {0} for free. {1}", json.item_name, json.additional_info);
				pres.BottomButtonLabel = "USE FREE DRINK HERE";
				// The {0} placeholder in howDetails is filled with the place name when the
				// how-this-works blurb is built below.
				howDetails = "We buy drinks wholesale from {0} to save you money. Tap 'USE FREE DRINK HERE' to get your free drink voucher. To receive drink, just show this voucher to the server."; 
			} else {
				pres.BottomButtonLabel = "CHECK IN AND GET VOUCHER";
				howDetails = "We buy drinks wholesale from {0} to save you money. Tap 'GET THIS DEAL' to get a drink voucher. You'll only be charged once, through the app, when your server taps to redeem.";
				// Names beginning with "any", compared without case, drop the article, so an item
				// named Any Beer reads "You get any beer for $5" rather than "You get a any beer".
				if (json.item_name.StartsWith ("any", StringComparison.OrdinalIgnoreCase)) {
					desc = string.Format ("You get {0} for ${1}. {2}", json.item_name.ToLower (), json.item_price, json.additional_info);
				} else {
					desc = string.Format ("You get a {0} for ${1}. {2}", json.item_name.ToLower (), json.item_price, json.additional_info);
				}
			}

			string timeDesc;
			var timespan = NextTimeSpan;
			// When the deal is open now, only the end time is shown; otherwise the next span's
			// start and end. Both are seconds values turned into times of day by
			// ConvertSecondsToTime.
			if (IsAvailableAtTime(DateTime.Now)) {
				timeDesc = HotspotListItemPresModel.FormatEndsAtString (Utilities.ConvertSecondsToTime(timespan.DayEndTime));
			} else {
				timeDesc = HotspotListItemPresModel.FormatStartEndString (Utilities.ConvertSecondsToTime(timespan.DayStartTime), Utilities.ConvertSecondsToTime(timespan.DayEndTime));
			}

			var deal = new InfoBlurbPresModel {
				Headline = "HOTSPOT SPECIAL",
				SubHeadline = timeDesc,
				Type = InfoBlurbPresModel.InfoType.TheDeal,
				Description = desc
			};
			var howThisWorks = new InfoBlurbPresModel {
				Headline = "HOW THIS WORKS",
				Type = InfoBlurbPresModel.InfoType.HowThisWorks,
				Description = string.Format (howDetails, Place.Name),
				BottomButtonText = "Read FAQ"
			};

			pres.InfoBlurbs.Add (InfoBlurbPresModel.InfoType.TheDeal, deal);
			pres.InfoBlurbs.Add (InfoBlurbPresModel.InfoType.HowThisWorks, howThisWorks);

			pres.IsBottomButtonVisible = true;

			var publicityString = (Publicity == CheckinPublicity.Friends) ? "Friends - I'm down with friends joining" : "Only Me - I want to keep this private";
			// The text up to the dash is bold and the rest plain; the bold span ends at the dash's
			// index and the plain span starts one past it.
			var splitIdx = publicityString.IndexOf("-");
			pres.PublicityDescription = new AttributedText (publicityString) {
				Attributes = new System.Collections.Generic.List<TextAttribute> {
					new TextAttribute {
						StartIndex = 0,
						EndIndex = splitIdx,
						IsBold = true
					},
					new TextAttribute {
						StartIndex = splitIdx + 1,
						EndIndex = publicityString.Length,
						IsBold = false
					}
				}
			};

			return pres;
		}


		public void CheckinForDeal ()
		{
			// The checks run in order: outside the time window the dialog names the next span, and
			// a deal that is no longer active stops the check-in before any network call.
			if (!IsAvailableAtTime (DateTime.Now)) {
				var message = string.Format ("This deal is only available \n{0}", HotspotListItemPresModel.FormatStartEndString(Utilities.ConvertSecondsToTime(NextTimeSpan.DayStartTime), Utilities.ConvertSecondsToTime(NextTimeSpan.DayEndTime)));
				Utilities.ShowDialog(message, "Sorry", "OK");
				return;
			}

			if (!IsDealActive) {
				Utilities.ShowDialog ("You already used Hotspot here today. You can only redeem one Hotspot drink special per venue per day.", "Limit Reached", "OK");
				return;
			}

			// The API call runs on the thread pool, and the continuation is scheduled on the
			// captured synchronization context, so the spinner and error dialog are touched on the
			// UI thread. This method must therefore be called from a thread that has a
			// synchronization context.
			Utilities.ShowSpinner ();
			Task.Run (() => {
				return HotspotApi.Instance.Deal_CheckinForDeal (null);
			}).ContinueWith(t => {
				Utilities.HideSpinner();
				// Result is only read when the task did not fault, since reading it would rethrow.
				if (t.IsFaulted || !t.Result.Success) {
					Utilities.ShowError (t.IsFaulted ? "Something went wrong. Please try again soon." : t.Result.ErrorMessage, "Error");
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
		}

		public string ItemName { get { return json.item_name; } }
		public string FormattedItemPrice { get { return "$" + json.item_price.ToString (); } }
		public string PaymentFormat { get { return string.Format ("{0} for {1}", FormattedItemPrice, json.item_name); } }
		/// <summary>
		/// Reward items are colored green and paid deals blue; GetListItemView uses this color as
		/// the list item background.
		/// </summary>
		public override ColorWrapper ItemColor { get { return IsFree ? Constants.DealGreen : Constants.DealBlue; } }
		public override void SetFollowState(bool isFollowed)
		{
			json.is_followed = isFollowed;
		}
	}
}
