/*
 * Data shape for a contact record as it is deserialized from JSON.
 */
namespace HotspotShared
{
	public class ContactJsonModel
	{
		public ContactJsonModel ()
		{
		}
		
		public int id { get; set; }
		public string name { get; set; }
		public string phone_number { get; set; }
		public string normalized_phone { get; set; }
	}
}
