// Stand-in for Mono.Android's Android.Views.Window (decor view with the content frame) and its enums.
using System;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
	public enum WindowFeatures { NoTitle = 1 }

	[Flags]
	public enum SoftInput { StateHidden = 2 }

	public class Window : Java.Lang.Object
	{
		internal Window(Context context)
		{
			var decor = new FrameLayout(context);
			ContentFrame = new FrameLayout(context) { Id = Android.Resource.Id.Content };
			decor.AddView(ContentFrame);
			DecorView = decor;
		}
		public View DecorView { get; }
		internal ViewGroup ContentFrame { get; }
		internal bool NoTitle;

		public bool RequestFeature(WindowFeatures featureId)
		{
			// Always true here; real Android reports support and throws once content has been
			// added.
			if (featureId == WindowFeatures.NoTitle) NoTitle = true;
			return true;
		}
	}
}

namespace Android
{
	/// <summary>The framework's own resource ids and attributes.</summary>
	public sealed partial class Resource
	{
		public sealed class Id
		{
			public const int Content = 16908290;
		}
		public sealed class Attribute
		{
			public const int StateEnabled = 16842910;
			public const int StateChecked = 16842912;
			public const int StatePressed = 16842919;
		}
	}
}
