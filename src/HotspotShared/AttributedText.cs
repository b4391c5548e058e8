using System.Collections.Generic;

namespace HotspotShared
{
    /// <summary>
    /// Holds a string plus styled ranges over it. DefaultAttribute covers any text that no entry in
    /// Attributes covers.
    /// </summary>
    public class AttributedText
    {
        public AttributedText(string text) {
            this.Text = text;
            this.DefaultAttribute = new TextAttribute();
            this.Attributes = new List<TextAttribute>();
        }

        #region Properties
        /// <summary>
        /// Gets or sets the default attribute.
        /// </summary>
        /// <value>The default attribute.</value>
        public TextAttribute DefaultAttribute { get; set; }

        /// <summary>
        /// Gets or sets the string.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public List<TextAttribute> Attributes { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a bold half text.
        /// </summary>
        /// <returns>The bold half.</returns>
        /// <param name="text">Text.</param>
        /// <param name="splitIndex">Split index.</param>
        public static AttributedText CreateBoldHalf(string text, int splitIndex, TextAttribute attr) {
            // This modifies the attr passed in by the caller. The first range covers indexes 0 to
            // splitIndex.
            attr.StartIndex = 0;
            attr.EndIndex = splitIndex;

            var clone = attr.Clone();
            // The bold part starts at splitIndex + 1, which skips one character. For example, with
            // "AB CD" and splitIndex 2, the ranges are 0–2 and 3–5.
            clone.StartIndex = splitIndex + 1;
            clone.EndIndex = text.Length;
            clone.IsBold = true;

            return new AttributedText(text) {
                Attributes = new List<TextAttribute>() {
                    attr, clone
                }
            };
        }
        #endregion
    }
}
