// Stand-in for Mono.Android's Android.Views.ViewGroup and its LayoutParams.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source) { }
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
		}

		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		IViewParent IViewParent.Parent => Parent;
		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public int IndexOfChild(View child) => children.IndexOf(child);
		internal IReadOnlyList<View> Children => children;

		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			// An index past the end appends here; real Android throws IndexOutOfBoundsException
			// for it.
			if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
			child.Parent = this;
		}
		public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, -1); }
		public virtual void AddView(View child, int index, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, index); }
		/// <summary>
		/// Always a plain LayoutParams here, not the parent's own type; real Android starts from
		/// the parent's default parameters.
		/// </summary>
		public virtual void AddView(View child, int width, int height) { child.LayoutParameters = new LayoutParams(width, height); AddView(child, -1); }
		public virtual void RemoveView(View view) { if (children.Remove(view)) view.Parent = null; }
		public virtual void RemoveAllViews() { foreach (var c in children.ToList()) RemoveView(c); }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
		internal virtual LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

		protected internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var c in children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
			return null;
		}

		/// <summary>Fragments' views were put in here: they lie on top of each other and the last one covers the rest.</summary>
		internal bool HostsFragments;

		public override IEnumerable<View> ScreenChildren
		{
			get {
				var visible = children.Where(c => c.Visibility == ViewStates.Visible);
				return HostsFragments ? visible.Reverse().Take(1) : visible;
			}
		}
	}
}
