/*
 * JSON shapes for reward-related responses: a promo code with prepared email and SMS texts, the
 * reward item count as a string, a deal redemption's current and previous status with a message,
 * and a payment check's dismiss flag.
 */
namespace HotspotShared
{
	public class PromoCodeJsonModel
	{
		public PromoCodeJsonModel ()
		{
		}

		public string promo_code { get; set; }
		public string email_subject { get; set; }
		public string email_body { get; set; }
		public string sms_message { get; set; }
	}

	public class NumberOfRewardsJsonModel
	{
		public NumberOfRewardsJsonModel ()
		{
		}

		public string number_of_reward_items { get; set; }
	}

	public class DealRedemptionJsonModel
	{
		public DealRedemptionJsonModel ()
		{
		}

		public string deal_status { get; set; }
		public string previous_deal_status { get; set; }
		public string message { get; set; }
	}

	public class CheckPaymentJsonModel
	{
		public CheckPaymentJsonModel ()
		{
		}

		public bool dismiss_payment_modal { get; set; }
	}
}
