/*
 * Holds the display values for a voucher's redemption status: header, explanation and status text
 * with their colors. IsEvent starts false until a view model sets it.
 */
namespace HotspotShared {
	public class DealRedemptionStatusPresModel {

        public DealRedemptionStatusPresModel()
        {
            this.IsEvent = false;
        }

		public ItemRedemptionViewModelBase.DealRedemptionStatus Status { get; set; }

		public string HeaderLabel { get; set; }

		public string DealExplaination { get; set; }

		public ColorWrapper ExplainationColor { get; set; }

		public string StatusString { get; set; }

		public ColorWrapper StatusColor { get; set; }

        public bool IsEvent { get; set; }
	}
}
