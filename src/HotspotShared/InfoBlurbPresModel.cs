/*
 * Models an information blurb (type, headlines, description and an optional bottom button) with
 * subclasses that add Yelp rating data or map location data.
 */
namespace HotspotShared {
	using System;
	using Xamarin.Geolocation;

	public class InfoBlurbPresModel {



		public enum InfoType {
			/// <summary>
			/// Members number upward from 0 in declaration order, so inserting one shifts the
			/// numeric value of every later member.
			/// </summary>
			TheDeal = 0,
			TheVenue,
			HowThisWorks,
			Directions,
			HappyHour,
			TextFriendsToMeetUp,
			GiveADrinkGetADrink,
			AlmostThere,
			DontForgetToTip,
			YoureAllSet,
			HappyHourExplanation,
			DealExplanation,
			NeedHelp,
			AskPayment,
			ManageFriends,
			EventExplaination
		}

		public InfoBlurbPresModel()
		{
			this.BottomButtonBold = true;
		}

		public InfoType Type { get; set; }

		public string Headline { get; set; }

		public string SubHeadline { get; set; }

		public string Description { get; set; }

		public string BottomButtonText { get; set; }

		/// <summary>
		/// The button shows only when it has both non-empty text and a click handler.
		/// </summary>
		public bool BottomButtonVisible {
			get {
				return !String.IsNullOrEmpty (BottomButtonText) && BottomButtonClickHandler != null;
			}
		}

        public bool BottomButtonBold { get; set; }

		public Action BottomButtonClickHandler { get; set; }

        public bool YelpVisible
        {
            get 
            {
                // Exact type comparison: only YelpBlurbViewData itself counts, not a class derived
                // from it or a plain blurb with Yelp-like text.
                return this.GetType() == typeof(YelpBlurbViewData);
            }
        }
	}

    public class YelpBlurbViewData : InfoBlurbPresModel
    {
        public string YelpStarUrl { get; set; }
        public string YelpDescriptionText { get; set; }
    }

    public class MapBlurbViewData : InfoBlurbPresModel
    {
        public Position Location { get; set; }
        public ColorWrapper Color { get; set; }
        public string Address { get; set; }
    }
}
