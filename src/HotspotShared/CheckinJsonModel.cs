using System.Collections.Generic;

namespace HotspotShared
{
	public class GuestJsonModel {
		public GuestJsonModel ()
		{
		}
		
		public UserProfileJsonModel profile { get; set; }
		public object contact { get; set; }
		public string status { get; set; }
	}

	public class DealStatusJsonModel {
		public DealStatusJsonModel ()
		{
		}
		
		public int id { get; set; }
		public string deal_status { get; set; }
		public string bonus_status { get; set; }
		public UserJsonModel user { get; set; }
		public object contact { get; set; }
		public double start_time { get; set; }
		public double end_time { get; set; }
		public bool feedback_boolean { get; set; }
		public string payment_authorization { get; set; }
		public object conditional_image_url { get; set; }
	}

	public class BeaconJsonModel {
		public BeaconJsonModel ()
		{
		}
		
		public int id { get; set; }
		public UserProfileJsonModel profile { get; set; }
		public string description { get; set; }
		public string address { get; set; }
		public string time { get; set; }
		public double beacon_time { get; set; }
		public double expiration { get; set; }
		/// <summary>
		/// "private" is a C# keyword; the @ keeps the JSON name "private" for mapping.
		/// </summary>
		public bool @private { get; set; }
		public double latitude { get; set; }
		public double longitude { get; set; }
		public List<GuestJsonModel> guests { get; set; }
		public bool isActivated { get; set; }
		public List<DealStatusJsonModel> deal_statuses { get; set; }
		public DealJsonModel deal { get; set; }
	}
	
	//Sending check-in can return BeaconJsonModel, or it may return an empty list if the user has failed to connect with their friends. The deal will return but with 0 connections
	//If we're really only checking in (no pending or redeeming deals), the body will contain a true boolean, but no beacon
	//We can probably ignore everything but the beacon, as it'll contain all the relevant data
	public class CheckinApiResponse {
		public CheckinApiResponse ()
		{
		}
		
		public BeaconJsonModel beacon { get; set; }
	}

	/// <summary>
	/// For answers where "beacon" is a boolean rather than an object; parsing such an answer as
	/// CheckinApiResponse leaves beacon unset.
	/// </summary>
	public class CheckinApiResponseSimple {
		public CheckinApiResponseSimple()
		{
		}

		public bool beacon { get; set; }
	}
}
