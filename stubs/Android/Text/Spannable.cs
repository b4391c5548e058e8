// Stand-in for Mono.Android's Android.Text: SpannableString (text with marked-up ranges), span flags and input types.
using System;
using System.Collections.Generic;

namespace Android.Text
{
	public enum SpanTypes { ExclusiveExclusive = 33 }

	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassPhone = 3,
		TextVariationWebEmailAddress = 0xd0,
		TextFlagNoSuggestions = 0x80000,
	}

	/// <summary>Text whose characters are fixed and whose spans (styles over ranges) can be set.</summary>
	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		internal sealed class Span { public Java.Lang.Object What; public int Start, End; public SpanTypes Flags; }

		readonly string text;
		readonly List<Span> spans = new List<Span>();

		public SpannableString(string source) { text = source ?? throw new ArgumentNullException(nameof(source)); }

		/// <summary>Marks start..end with the span; setting a span again moves it.</summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > text.Length || start > end)
				throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
			spans.RemoveAll(s => ReferenceEquals(s.What, what));
			spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
		}

		internal IReadOnlyList<Span> Spans => spans;

		public int Length() => text.Length;
		public override string ToString() => text;
	}
}
