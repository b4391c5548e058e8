/*
 * Holds one flag telling whether the payment modal should be dismissed.
 */
namespace HotspotShared
{
	public class PostPaymentModel
	{
		public PostPaymentModel ()
		{
		}

		public bool dismiss_payment_modal { get; set; }
	}
}
