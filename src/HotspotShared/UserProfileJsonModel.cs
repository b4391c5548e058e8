/*
 * JSON shapes for a full user profile and for a friends response. The profile nests the basic user
 * record alongside phone, avatar, reward score and promo code fields. The friends response lists
 * profiles and contacts together with their recent subsets.
 */
using System.Collections.Generic;

namespace HotspotShared
{
	public class UserProfileJsonModel
	{
		public UserProfileJsonModel ()
		{
		}

		public int id { get; set; }
		public UserJsonModel user { get; set; }
		public bool activated { get; set; }
		public string phone_number { get; set; }
		public string normalized_phone { get; set; }
		/// <summary>
		/// Typed as object, so any JSON value for gender, including null, deserializes without a
		/// fixed type.
		/// </summary>
		public object gender { get; set; }
		public string date_updated { get; set; }
		public string token { get; set; }
		public string avatar_url { get; set; }
		public int reward_score { get; set; }
		public string promo_code { get; set; }
	}

	public class FriendsApiJsonModel
	{
		public FriendsApiJsonModel ()
		{
		}

		public List<UserProfileJsonModel> users { get; set; }
		public List<ContactJsonModel> contacts { get; set; }
		public List<ContactJsonModel> contacts_recents { get; set; }
		public List<UserProfileJsonModel> all_profiles { get; set; }
		public List<UserProfileJsonModel> profile_recents { get; set; }
	}
}
