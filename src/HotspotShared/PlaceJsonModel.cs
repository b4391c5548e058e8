/*
 * Data shapes for places, deals, opening hours and happy hours as the deals endpoint returns them
 * in JSON. Property names follow the JSON keys, so renaming one breaks deserialization.
 * DealsApiJsonModel is the top-level result of Deals_ListAll. It groups the deal models by
 * category, and each deal model nests its place and hours.
 */
using System.Collections.Generic;

namespace HotspotShared
{
	/// <summary>
	/// Base for VenueJsonModel, so every field here also appears on each venue.
	/// </summary>
	public class PlaceJsonModel
	{
		public PlaceJsonModel ()
		{
		}

		public int id { get; set; }
		public double latitude { get; set; }
		public double longitude { get; set; }
		public double distance { get; set; }
		public string name { get; set; }
		public string street_address { get; set; }
		public string image_url { get; set; }
		public string large_image_url { get; set; }
		public string foursquare_id { get; set; }
		public string place_description { get; set; }
		public string yelp_id { get; set; }
		public string yelp_rating_image_url { get; set; }
		/// <summary>
		/// Nullable, so a missing or null review count stays null instead of becoming 0.
		/// </summary>
		public int? yelp_review_count { get; set; }
	}
	
	public class HoursJsonModel {
		public HoursJsonModel ()
		{
		}
		
		//Start time, end time, days, event_date
		public double start { get; set; }
		public double end { get; set; }
		public string days { get; set; }
		public string event_date { get; set; }
	}

	public class DealJsonModel {

		public DealJsonModel ()
		{
		}
		
		//Deal descriptions, deal place info, hours
		public int id { get; set; }
		public string deal_description { get; set; }
		public string deal_description_short { get; set; }
		public int invite_requirement { get; set; }
		public string bonus_description { get; set; }
		/// <summary>
		/// Declared as object, so it holds whatever JSON value arrives without any fixed type.
		/// </summary>
		public object bonus_invite_requirement { get; set; }
		public string invite_description { get; set; }
		public string invite_prompt { get; set; }
		public string notification_text { get; set; }
		public PlaceJsonModel place { get; set; }
		public string additional_info { get; set; }
		/// <summary>
		/// Stays null if the response has no hours key.
		/// </summary>
		public List<HoursJsonModel> hours { get; set; }
		public string deal_type { get; set; }
		public bool in_app_payment { get; set; }
		public string item_name { get; set; }
		public double item_price { get; set; }
		public double item_point_cost { get; set; }
		public double item_market_price { get; set; }
		public bool reward_eligibility { get; set; }
		public bool is_reward_item { get; set; }
		public bool is_followed { get; set; }
		public int total_check_ins { get; set; }
	}

	public class HappyHourJsonModel
	{
		public HappyHourJsonModel ()
		{
		}
		
		public int id { get; set; }
		public string description { get; set; }
		public double start { get; set; }
		public double end { get; set; }
		public bool is_followed { get; set; }
	}

	/// <summary>
	/// Any list whose key is missing from the response stays null rather than empty, so callers
	/// need to check for null.
	/// </summary>
	public class DealsApiJsonModel
	{
		public DealsApiJsonModel ()
		{
		}
		
		public List<DealJsonModel> deals { get; set;}
		public List<DealJsonModel> locked_rewards { get; set;}
		public List<DealJsonModel> unlocked_rewards { get; set;}
		public List<HappyHourJsonModel> happy_hours { get; set; }
		public int number_of_reward_items { get; set; }
	}
}
