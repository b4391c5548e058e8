// Stand-in for Mono.Android's Android.Views.View: the base of every widget (ids, visibility, clicks, tree search,
// posting to the UI thread), plus the host hooks the text screen and the host's taps use.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public interface IViewParent : Android.Runtime.IJavaObject
	{
		IViewParent Parent { get; }
	}

	public partial class View : Java.Lang.Object
	{
		public interface IOnClickListener : Android.Runtime.IJavaObject
		{
			void OnClick(View v);
		}

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { ApplyAttributes(attrs); }
		public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { ApplyAttributes(attrs); }
		protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

		void ApplyAttributes(IAttributeSet attrs)
		{
			if (!(attrs is LayoutAttributes a)) return;
			Id = a.Id;
			var vis = a.Get("visibility");
			if (vis == "gone") visibility = ViewStates.Gone;
			else if (vis == "invisible") visibility = ViewStates.Invisible;
			if (a.Get("enabled") == "false") enabled = false;
			if (a.Get("clickable") == "true") Clickable = true;
			ApplyLook(a);
		}

		public Context Context { get; private set; }
		public Android.Content.Res.Resources Resources => Device.Resources;
		public virtual int Id { get; set; } = -1;
		public IViewParent Parent { get; internal set; }
		public Java.Lang.Object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		ViewStates visibility = ViewStates.Visible;
		public virtual ViewStates Visibility { get => visibility; set => visibility = value; }
		bool enabled = true;
		public virtual bool Enabled { get => enabled; set => enabled = value; }
		public virtual bool Clickable { get; set; }
		public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

		// Clicks
		public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
		EventHandler click;
		IOnClickListener clickListener;
		public void SetOnClickListener(IOnClickListener l) { clickListener = l; if (l != null) Clickable = true; }
		internal bool HasClickHandler => click != null || clickListener != null;
		/// <summary>A disabled view takes no click.</summary>
		public virtual bool PerformClick()
		{
			if (!Enabled) return false;
			if (click == null && clickListener == null) return false;
			click?.Invoke(this, EventArgs.Empty);
			clickListener?.OnClick(this);
			return true;
		}

		// Tree
		public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		protected internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		// UI thread
		public bool Post(Action action) { UiLoop.Post(action); return true; }
		public bool PostDelayed(Action action, long delayMillis) { UiLoop.Post(action, delayMillis); return true; }

		public virtual bool OnTouchEvent(MotionEvent e) => false;
		public virtual void Draw(Android.Graphics.Canvas canvas) { }
		public virtual void Invalidate() { }

		// Host hooks (stand-in only, not Android API), for subclasses anywhere (public virtual):
		//  ScreenText      the text of the view's one line on the host's screen and what `tap <text>` matches (null: none);
		//  ScreenChildren  the views shown under it (ViewGroup: its visible children; a pager: its current page only);
		//  OnHostTap()     the host's tap on this view; true if it was taken (default: PerformClick(), else a touch down
		//                  and up at its centre to OnTouchEvent); an untaken tap goes on to the parent.
		// A view with no id name, no ScreenText and nothing below it is left off the screen.
		public virtual string ScreenText => null;
		public virtual IEnumerable<View> ScreenChildren => Array.Empty<View>();
		public virtual bool OnHostTap()
		{
			if (PerformClick()) return true;
			// a view that handles touches itself gets a touch down and up at its centre
			return OnTouchEvent(new MotionEvent(MotionEventActions.Down, Width / 2f, Height / 2f))
				& OnTouchEvent(new MotionEvent(MotionEventActions.Up, Width / 2f, Height / 2f));
		}
	}
}
