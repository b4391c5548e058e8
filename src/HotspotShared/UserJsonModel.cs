/*
 * Plain JSON shape of a user: numeric id, username, email and first and last names.
 */
namespace HotspotShared
{
	public class UserJsonModel
	{
		public UserJsonModel ()
		{
		}

		public int id { get; set; }
		public string username { get; set; }
		public string email { get; set; }
		public string first_name { get; set; }
		public string last_name { get; set; }
	}
}
