// Stand-in for the Android support library's Android.Support.V4.Widget.DrawerLayout and SwipeRefreshLayout,
// and the Android.Support.V4.Content namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	/// <summary>The first child is the content; the others are drawers, shown over it while open.</summary>
	[Register("android/support/v4/widget/DrawerLayout")]
	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		readonly HashSet<View> open = new HashSet<View>();

		/// <summary>
		/// Drawers are known by child index here; the real DrawerLayout knows them by
		/// layout_gravity.
		/// </summary>
		bool IsDrawer(View v) => IndexOfChild(v) > 0;
		View Drawer(View v) => IsDrawer(v) ? v : throw new Java.Lang.IllegalArgumentException("View " + v + " is not a sliding drawer");

		public void OpenDrawer(View drawerView) => open.Add(Drawer(drawerView));
		public void CloseDrawer(View drawerView) => open.Remove(Drawer(drawerView));
		public bool IsDrawerOpen(View drawer) => open.Contains(drawer);

		public override IEnumerable<View> ScreenChildren =>
			Children.Where((c, i) => c.Visibility == ViewStates.Visible && (i == 0 || open.Contains(c)));
	}

	[Register("android/support/v4/widget/SwipeRefreshLayout")]
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context) { }
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Refreshing { get; set; }
		public event EventHandler Refresh;
		/// <summary>
		/// The colours are ignored; the real layout uses them for its spinner.
		/// </summary>
		public void SetColorSchemeColors(params int[] colors) { }

		public override string ScreenText => Refreshing ? "(refreshing)" : null;
	}
}

namespace Android.Support.V4.Content
{
	internal static class NamespaceMarker { }
}
