/*
 * Declares the contracts for a hotspot details screen (link handlers, check-in publicity, check-in
 * and payment events, item retrieval) and the presentation model the screen is built from.
 */
namespace HotspotShared {
	using System;
	using System.Collections.Generic;

	public enum CheckinPublicity {
		Friends,
		OnlyMe
	}

	public interface IHotspotDetailsViewModel : IHotspotItemRetriever, INavigationBarViewModel {
		Action ViewOnYelpHandler { get; set; }
		Action ReadFAQHandler { get; set; }
		Action ViewOnFacebookHandler { get; set; }
		string YelpUrl { get; }
		string FacebookUrl { get; }
		CheckinPublicity Publicity { get; set; }

		void NotifyDetailsViewed ();

		event EventHandler<CheckinApiResponse> CheckinSucceeded;

		event EventHandler PaymentNeeded;

		event EventHandler DataReloadNeeded;

		void CheckinForDeal ();
		void PaymentAdded ();
	}

	public class HotspotDetailsPresModel {
		public HotspotDetailsPresModel () {
			// Starts as an empty dictionary keyed by blurb type, so each type appears at most once
			// and callers can add entries without a null check.
			this.InfoBlurbs = new Dictionary<InfoBlurbPresModel.InfoType, InfoBlurbPresModel> ();
            // The bottom button starts hidden but enabled, so showing it only needs
            // IsBottomButtonVisible set.
            this.IsBottomButtonVisible = false;
            this.BottomButtonEnabled = true;
		}

		public Dictionary<InfoBlurbPresModel.InfoType, InfoBlurbPresModel> InfoBlurbs { get; set; }

		public bool IsBottomButtonVisible { get; set; }

		public string BottomButtonLabel { get; set; }


		public bool BottomButtonEnabled { get; set; }


		public bool CheckInCheckVisible { get; set; }

		public string CheckInMessage { get; set; }

		public bool CheckInHelpVisible { get; set; }

		public AttributedText PublicityDescription { get; set; }

	}

	/// <summary>
	/// Lets one source supply both the compact list row and the full details view for the same
	/// item.
	/// </summary>
	public interface IHotspotItemRetriever {
		HotspotListItemPresModel GetListItemView ();

		HotspotDetailsPresModel GetDetailsView ();
	}
}
