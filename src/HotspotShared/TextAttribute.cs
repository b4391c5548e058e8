namespace HotspotShared
{
    public class TextAttribute
    {
        #region Constructor
        /// <summary>
        /// These defaults apply to every new attribute. Start and end indexes default to 0, so
        /// callers must set the range.
        /// </summary>
        public TextAttribute()
        {
            TextColor = Constants.Black;
            IsBold = false;
            IsStrikeThrough = false;
            TextSize = 14f;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the start index.
        /// </summary>
        /// <value>The start index.</value>
        public int StartIndex { get; set; }

        /// <summary>
        /// Gets or sets the end index.
        /// </summary>
        /// <value>The end index.</value>
        public int EndIndex { get; set; }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public ColorWrapper TextColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bold.
        /// </summary>
        /// <value><c>true</c> if this instance is bold; otherwise, <c>false</c>.</value>
        public bool IsBold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is strike through.
        /// </summary>
        /// <value><c>true</c> if this instance is strike through; otherwise, <c>false</c>.</value>
        public bool IsStrikeThrough { get; set; }

        /// <summary>
        /// Gets or sets the size of the text.
        /// </summary>
        /// <value>The size of the text.</value>
        public float TextSize { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Clone this instance, return a copy of this attribute.
        /// </summary>
        /// <returns>The clone.</returns>
        public TextAttribute Clone()
        {
            // This is a shallow copy. TextColor is copied as a reference, so a clone shares the
            // same ColorWrapper instance.
            return new TextAttribute
            {
                StartIndex = this.StartIndex,
                EndIndex = this.EndIndex,
                TextColor = this.TextColor,
                IsBold = this.IsBold,
                IsStrikeThrough = this.IsStrikeThrough,
                TextSize = this.TextSize,
            };
        }
        #endregion
    }
}
