/*
 * Data shapes for the venues endpoint and the event data nested in it. VenuesApiJsonModel is the
 * result of Venues_ListAll. VenueJsonModel extends PlaceJsonModel with deal, happy hour, event and
 * photo data. Sponsored events nest a full venue as their place. The reservation and redemption
 * models each wrap a single sponsored event.
 */
using System.Collections.Generic;

namespace HotspotShared
{
	public class VenuesApiJsonModel
	{
		public VenuesApiJsonModel ()
		{
		}

		/// <summary>
		/// Holds venues with deals, while non_deals holds venues without them. Both use the venue
		/// shape.
		/// </summary>
		public List<VenueJsonModel> deals { get; set;}
		public List<VenueJsonModel> non_deals { get; set;}
		public List<SponsoredEventJsonModel> sponsored_events { get; set; }
		public int number_of_reward_items { get; set; }
	}

	public class VenueJsonModel : PlaceJsonModel {		
		public VenueJsonModel ()
		{
		}
		
		public DealJsonModel deal { get; set;}
		public bool is_followed { get; set; }
		public string place_type { get; set; }
		public string neighborhood { get; set; }
		public HappyHourJsonModel happy_hour { get; set; }
		public List<EventJsonModel> events { get; set; }
		public List<string> photos { get; set; }
		public bool has_pos { get; set; }
	}

	public class EventJsonModel
	{
		public EventJsonModel ()
		{
		}
		
		public int id { get; set; }
		public string title { get; set; }
		public string website { get; set; }
		public double start_time { get; set; }
		public string web_url { get; set; }
		public string deep_link_url { get; set; }
	}

	public class SponsoredEventJsonModel
	{
		public SponsoredEventJsonModel ()
		{
		}
		
		public int id { get; set; }
		public string title { get; set; }
		public string item_name { get; set; }
		public double item_price { get; set; }
		public int capacity { get; set; }
		/// <summary>
		/// A full VenueJsonModel, so the event's place also carries deal and event data.
		/// </summary>
		public VenueJsonModel place { get; set; }
		public string start { get; set; }
		public string end { get; set; }
		public double start_time { get; set; }
		public double end_time { get; set; }
		public string social_message { get; set; }
		public string status_message { get; set; }
		public string description { get; set; }
		public string web_url { get; set; }
		public string deep_link_url { get; set; }
		public EventStatusMessageJsonModel event_status { get; set; }
		public bool is_sold_out { get; set; }
		public string chat_channel_url { get; set; }
		/// <summary>
		/// Nullable, so null means the JSON gave no presale price, which is different from a price
		/// of 0.
		/// </summary>
		public double? presale_item_price { get; set; }
		public bool presale_active { get; set; }
	}

	public class EventStatusMessageJsonModel
	{
		public EventStatusMessageJsonModel ()
		{
		}
		
		public string id { get; set; }
		public string status { get; set; }
	}

	/// <summary>
	/// Returned by both Event_ReserveTicket and Event_RetrieveEvent.
	/// </summary>
	public class EventReservationJsonModel
	{
		public EventReservationJsonModel ()
		{
		}
		
		public SponsoredEventJsonModel sponsored_event { get; set; }
	}

	/// <summary>
	/// Returned by Event_RedeemEvent and has the same shape as the reservation model.
	/// </summary>
	public class EventRedemptionJsonModel
	{
		public EventRedemptionJsonModel()
		{
		}

		public SponsoredEventJsonModel sponsored_event { get; set; }
	}
}
