// Stand-in for the Android support library's Android.Support.V4.View.ViewPager and PagerAdapter, and
// Android.Support.V13.App.FragmentPagerAdapter. The pager makes its pages (current ± OffscreenPageLimit) on the
// next turn of the UI loop after its adapter, data or current item change; the screen shows the current page only.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	[Register("android/support/v4/view/ViewPager")]
	public class ViewPager : ViewGroup
	{
		public interface IPageTransformer : IJavaObject
		{
			void TransformPage(View page, float position);
		}

		public class PageScrolledEventArgs : EventArgs
		{
			public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
			public int Position { get; }
			public float PositionOffset { get; }
			public int PositionOffsetPixels { get; }
		}

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		PagerAdapter adapter;
		int current;
		readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
		bool populatePosted;
		IPageTransformer transformer;

		public event EventHandler<PageScrolledEventArgs> PageScrolled;

		public PagerAdapter Adapter
		{
			get => adapter;
			set {
				if (adapter != null) {
					adapter.Changed -= DataChanged;
					adapter.StartUpdate(this);
					foreach (var kv in items) adapter.DestroyItem(this, kv.Key, kv.Value);
					adapter.FinishUpdate(this);
					items.Clear();
				}
				adapter = value;
				current = 0;
				if (adapter != null) { adapter.Changed += DataChanged; RequestPopulate(); }
			}
		}

		/// <summary>
		/// The getter returns any value set, while the real pager raises values below 1 to 1 when
		/// set; Populate applies that floor itself.
		/// </summary>
		public int OffscreenPageLimit { get; set; } = 1;

		public int CurrentItem { get => current; set => SetCurrentItem(value, false); }

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count <= 0) return;
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			bool changed = item != current;
			current = item;
			RequestPopulate();
			if (changed) {
				// Raised once per change with zero offsets, whether or not smoothScroll is asked
				// for; the real pager reports it repeatedly while scrolling.
				PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
			}
		}

		/// <summary>
		/// reverseDrawingOrder is ignored; the real pager uses it to reverse the drawing order of
		/// pages.
		/// </summary>
		public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer) { this.transformer = transformer; }

		float downX;
		/// <summary>A drag of more than a quarter of the width pages on: leftwards to the next page, rightwards back.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (adapter == null || adapter.Count == 0) return false;
			if (e.Action == MotionEventActions.Down) downX = e.GetX();
			else if (e.Action == MotionEventActions.Up && Math.Abs(e.GetX() - downX) > Width / 4f)
				SetCurrentItem(current + (e.GetX() < downX ? 1 : -1), true);
			return true;
		}

		void DataChanged()
		{
			// Pages whose adapter position is now None go; the count may have changed.
			if (adapter == null) return;
			adapter.StartUpdate(this);
			foreach (var kv in items.ToList())
				if (adapter.GetItemPosition(kv.Value) == PagerAdapter.PositionNone || kv.Key >= adapter.Count) {
					adapter.DestroyItem(this, kv.Key, kv.Value);
					items.Remove(kv.Key);
				}
			adapter.FinishUpdate(this);
			if (current >= adapter.Count) current = Math.Max(0, adapter.Count - 1);
			RequestPopulate();
		}

		void RequestPopulate()
		{
			if (populatePosted) return;
			populatePosted = true;
			UiLoop.Post(() => { populatePosted = false; Populate(); });
		}

		/// <summary>Makes the pages from current - limit to current + limit, drops the others.</summary>
		void Populate()
		{
			if (adapter == null) return;
			int count = adapter.Count;
			int first = Math.Max(0, current - Math.Max(1, OffscreenPageLimit)), last = Math.Min(count - 1, current + Math.Max(1, OffscreenPageLimit));
			adapter.StartUpdate(this);
			foreach (var kv in items.ToList())
				if (kv.Key < first || kv.Key > last) { adapter.DestroyItem(this, kv.Key, kv.Value); items.Remove(kv.Key); }
			for (int i = first; i <= last; i++)
				if (!items.ContainsKey(i)) items[i] = adapter.InstantiateItem(this, i);
			adapter.FinishUpdate(this);
			if (transformer != null)
				foreach (var child in Children.ToList()) {
					var kv = items.FirstOrDefault(e => adapter.IsViewFromObject(child, e.Value));
					if (kv.Value != null) transformer.TransformPage(child, kv.Key - current);
				}
		}

		View CurrentPageView => adapter != null && items.TryGetValue(current, out var o) ? Children.FirstOrDefault(c => adapter.IsViewFromObject(c, o)) : null;

		public override string ScreenText => adapter == null ? null : "page " + (current + 1) + "/" + adapter.Count;
		public override IEnumerable<View> ScreenChildren
		{
			get { var v = CurrentPageView; return v == null ? Array.Empty<View>() : new[] { v }; }
		}
	}

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		protected PagerAdapter() { }
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => InstantiateItem((View)container, position);
		public virtual Java.Lang.Object InstantiateItem(View container, int position) => throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden");
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => DestroyItem((View)container, position, @object);
		public virtual void DestroyItem(View container, int position, Java.Lang.Object @object) => throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden");
		public virtual void StartUpdate(ViewGroup container) { }
		public virtual void FinishUpdate(ViewGroup container) { }
		public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
		public virtual void NotifyDataSetChanged() => Changed?.Invoke();
	}
}

namespace Android.Support.V13.App
{
	using Android.App;
	using Android.Support.V4.View;
	using View = Android.Views.View;

	/// <summary>Each page is a fragment added into the pager through the given fragment manager and kept.</summary>
	public abstract class FragmentPagerAdapter : PagerAdapter
	{
		readonly FragmentManager manager;
		FragmentTransaction transaction;

		protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }

		public abstract Fragment GetItem(int position);
		public virtual long GetItemId(int position) => position;

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			transaction ??= manager.BeginTransaction();
			string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
			var fragment = manager.FindFragmentByTag(name);
			if (fragment != null && fragment.IsDetachedInternal) transaction.Attach(fragment);
			else if (fragment == null) {
				fragment = GetItem(position);
				transaction.Add(container.Id, fragment, name);
			}
			// The support library class also hides the menu and clears the user-visible hint of
			// pages other than the primary one; this stub does neither.
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			transaction ??= manager.BeginTransaction();
			transaction.Detach((Fragment)@object);
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (transaction == null) return;
			transaction.CommitAllowingStateLoss();
			transaction = null;
			manager.ExecutePendingTransactions();
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
	}
}
