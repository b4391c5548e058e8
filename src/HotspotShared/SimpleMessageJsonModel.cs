/*
 * Wraps a single message string read from a JSON body.
 */
namespace HotspotShared
{
	public class SimpleMessageJsonModel
	{
		public SimpleMessageJsonModel ()
		{
		}

		public string message { get; set; }
	}
}
