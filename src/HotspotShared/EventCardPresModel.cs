/*
 * Carries the text shown on an event card and an optional background image URL. PreSaleVisible
 * starts false, and HasBackgroundUrl is true only when the URL is neither null nor empty.
 */
namespace HotspotShared {
	using System;
	using Xamarin.Geolocation;

	public class EventCardPresModel {

		public EventCardPresModel()
		{
            this.PreSaleVisible = false;
		}

		public AttributedText PriceDescription { get; set; }
		public string PlaceName { get; set; }
		public string TimeDescription { get; set; }
		public string FriendDescription { get; set; }
		public bool PreSaleVisible { get; set; }

		public string BackgroundUrl { get; set; }

		public bool HasBackgroundUrl
		{
			get
			{
				return !String.IsNullOrEmpty(this.BackgroundUrl);
			}
		}
	}
}
