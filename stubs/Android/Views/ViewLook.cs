// Stand-in for Mono.Android's Android.Views.View, continued: what the view looks like (size, padding, background,
// alpha, transforms). Values are kept; nothing is drawn. Sizes: an exact layout size, else the parent's for
// match_parent (the screen is 720 × 1280 px), else 0.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Views
{
	public enum OverScrollMode { Always = 0, Never = 2 }

	[Flags]
	public enum GravityFlags { Center = 17 }

	public partial class View
	{
		internal const int ScreenWidth = 720, ScreenHeight = 1280;

		int Size(bool width)
		{
			var lp = LayoutParameters;
			int s = lp == null ? ViewGroup.LayoutParams.MatchParent : width ? lp.Width : lp.Height;
			if (s >= 0) return s;
			if (s == ViewGroup.LayoutParams.MatchParent) return Parent is View p ? (width ? p.Width : p.Height) : (width ? ScreenWidth : ScreenHeight);
			return 0;
		}
		public int Width => Size(true);
		public int Height => Size(false);
		/// <summary>
		/// Both fixed at 0; real views report their laid-out left edge and scroll offset.
		/// </summary>
		public int Left => 0;
		public int ScrollX => 0;

		public float Alpha { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float RotationY { get; set; }
		public void SetCameraDistance(float distance) { }

		internal (int left, int top, int right, int bottom) Padding;
		public virtual void SetPadding(int left, int top, int right, int bottom) { Padding = (left, top, right, bottom); }

		public Drawable Background { get; set; }
		public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Resources.GetDrawable(resid); }

		public bool FocusableInTouchMode { get; set; }
		/// <summary>
		/// Always true; real Android returns whether the view actually took focus.
		/// </summary>
		public bool RequestFocus() => true;
		public bool VerticalScrollBarEnabled { get; set; } = true;
		public OverScrollMode OverScrollMode { get; set; }

		void ApplyLook(LayoutAttributes a)
		{
			var bg = a.Get("background");
			if (bg == null) return;
			if (bg.StartsWith("#")) Background = new ColorDrawable(new Color(Android.Content.Res.Resources.ParseColor(bg)));
			else if (bg.StartsWith("@drawable/")) Background = Resources.GetDrawable(Device.ResourceIdFromRef(bg));
		}
	}
}
