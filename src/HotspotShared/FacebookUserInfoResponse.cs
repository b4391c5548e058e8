/*
 * Carries the id, name and email fields of a user-info response.
 */
namespace HotspotShared
{
	public class FacebookUserInfoResponse
	{
		public FacebookUserInfoResponse ()
		{
		}

		public string id { get; set; }
		public string name { get; set; }
		public string email { get; set; }
	}
}
