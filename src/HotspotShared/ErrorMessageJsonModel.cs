/*
 * Holds the message text of an error payload read from JSON.
 */
namespace HotspotShared
{
	public class ErrorMessageJsonModel
	{
		public ErrorMessageJsonModel ()
		{
		}

		public string message { get; set; }
	}
}
