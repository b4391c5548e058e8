/*
 * Carries the client token the payment page template writes into its script.
 */
namespace HotspotAndroid
{
	public class PaymentModel
	{
		public string Token { get; set; }
	}
}
