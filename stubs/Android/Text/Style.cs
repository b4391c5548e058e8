// Stand-in for Mono.Android's Android.Text.Style: the character spans the app sets (colour, bold/normal, strikethrough).
using Android.Graphics;

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
		internal int ForegroundColor { get; }
	}

	public class StyleSpan : CharacterStyle
	{
		public StyleSpan(TypefaceStyle style) { Style = style; }
		internal TypefaceStyle Style { get; }
	}

	public class StrikethroughSpan : CharacterStyle
	{
	}
}
