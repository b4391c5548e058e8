/*
 * Describes one text-entry line. A new line is visible, with an empty label, empty starting text
 * and Normal input, while TextHint stays null.
 */
namespace HotspotShared {
	public class LineEditView {
		public enum TextType {
			Normal,
			NoAutoComplete,
			Email,
			Phone
		}

		public LineEditView () {
			this.IsVisible = true;
			this.StartingText = string.Empty;
			this.InputType = TextType.Normal;
			this.Label = string.Empty;
		}

		public bool IsVisible { get; set; }

		public string TextHint { get; set; }

		public string Label { get; set; }

		public string StartingText { get; set; }

		public TextType InputType { get; set; }
	}
}
