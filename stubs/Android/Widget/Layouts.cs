// Stand-in for Mono.Android's Android.Widget layouts: LinearLayout, RelativeLayout, FrameLayout, ScrollView.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
		internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		/// <summary>
		/// Only the orientation attribute is read from the layout; Android also reads others, such
		/// as gravity and weightSum.
		/// </summary>
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is LayoutAttributes a && a.Get("orientation") == "vertical") Orientation = Orientation.Vertical; }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Orientation Orientation { get; set; }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public float Weight { get; set; }
		}
		internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			readonly System.Collections.Generic.Dictionary<LayoutRules, int> rules = new System.Collections.Generic.Dictionary<LayoutRules, int>();
			public void AddRule(LayoutRules verb) => rules[verb] = -1;
			public void AddRule(LayoutRules verb, int anchor) => rules[verb] = anchor;
		}
		internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);
	}

	public enum LayoutRules { AlignLeft = 5, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterHorizontal = 14 }

	/// <summary>
	/// Nothing scrolls here, and more than one child is accepted, where Android's ScrollView throws
	/// when a second direct child is added.
	/// </summary>
	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}
}
