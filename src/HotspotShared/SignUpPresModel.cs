/*
 * Holds a sign-up form's four text-entry lines, button label and attributed header. The
 * constructor creates no lines, so each must be assigned before use.
 */
namespace HotspotShared {
	public class SignUpPresModel {
		public SignUpPresModel () {
		
		}

		public LineEditView LineOne { get; set; }
		public LineEditView LineTwo { get; set; }
		public LineEditView LineThree { get; set; }
		public LineEditView LineFour { get; set; }

		public string ButtonText { get; set; }

		public AttributedText HeaderText { get; set; }
	}
}
