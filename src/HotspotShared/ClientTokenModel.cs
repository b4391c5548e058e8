/*
 * Carries a single client token string deserialized from a JSON response.
 */
namespace HotspotShared
{
	public class ClientTokenModel
	{
		public ClientTokenModel ()
		{
		}

		public string client_token { get; set; }
	}
}
