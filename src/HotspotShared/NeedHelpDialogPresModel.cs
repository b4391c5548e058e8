/*
 * Holds the need-help dialog's content: an info blurb, report-issue text, a call-us header with a
 * display number and a dialable number, and the related deal id.
 */
namespace HotspotShared {
    public class NeedHelpDialogPresModel {

        public NeedHelpDialogPresModel() {
            
        }

        public InfoBlurbPresModel InfoBlurb { get; set; }

        public string ReportIssueText { get; set; }
        public string CallUsHeader { get; set; }
        public string CallUsPhoneNumber { get; set; }
        public string PhoneNumber { get; set; }
        public int DealId { get; set; }

    }
}
