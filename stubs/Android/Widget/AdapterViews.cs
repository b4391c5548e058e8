// Stand-in for Mono.Android's Android.Widget adapters and adapter views: IListAdapter, BaseAdapter(<T>),
// ArrayAdapter<T>, AdapterView, ListView. A ListView asks its adapter for a row per position on the next turn
// of the UI loop after the adapter is set or its data changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
		int ViewTypeCount { get; }
	}

	public interface IListAdapter : IAdapter
	{
		bool IsEnabled(int position);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		protected BaseAdapter() { }
		/// <summary>
		/// The handle and ownership arguments are ignored here; the binding's constructor wraps
		/// that Java object.
		/// </summary>
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) { }
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int GetItemViewType(int position) => 0;
		public virtual int ViewTypeCount => 1;
		public virtual bool IsEnabled(int position) => true;
		public virtual void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? (this[position] is string s ? new Java.Lang.String(s) : null);
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>Clicks the row at that position: raises ItemClick when the adapter says the row is enabled.</summary>
		public bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		internal abstract IListAdapter ListAdapter { get; }
		internal abstract int PositionOfRow(View row);
		internal abstract View RowAt(int position);
		internal bool HostItemClick(int position)
		{
			var adapter = ListAdapter;
			if (adapter == null || position < 0 || position >= adapter.Count) throw new HostCommandException("no row " + position + " in the list");
			if (!adapter.IsEnabled(position)) return false;
			return PerformItemClick(RowAt(position), position, adapter.GetItemId(position));
		}
	}

	public abstract class AbsListView : AdapterView
	{
		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected AbsListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
		internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height) => new LayoutParams(width, height);

		/// <summary>
		/// Empty body: Android clears the checked state of every item, but this stub keeps no
		/// choices at all.
		/// </summary>
		public void ClearChoices() { }
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		IListAdapter adapter;
		readonly List<(View view, int type)> rows = new List<(View, int)>();
		bool layoutPosted;

		public IListAdapter Adapter
		{
			get => adapter;
			set {
				if (adapter is BaseAdapter old) old.Changed -= RequestRows;
				adapter = value;
				if (adapter is BaseAdapter b) b.Changed += RequestRows;
				foreach (var r in rows) r.view.Parent = null;
				rows.Clear();
				RemoveAllRows();
				RequestRows();
			}
		}
		internal override IListAdapter ListAdapter => adapter;
		public int DividerHeight { get; set; }
		public Android.Graphics.Drawables.Drawable Divider { get; set; }

		void RemoveAllRows() { while (ChildCount > 0) base.RemoveView(GetChildAt(0)); }

		void RequestRows()
		{
			if (layoutPosted) return;
			layoutPosted = true;
			UiLoop.Post(() => { layoutPosted = false; LayoutRows(); });
		}

		/// <summary>One row per position from the adapter, reusing the earlier row view of the same type.</summary>
		void LayoutRows()
		{
			var old = rows.ToList();
			rows.Clear();
			RemoveAllRows();
			if (adapter == null) return;
			int count = adapter.Count;
			// A row view is built for every position at once, where Android's ListView builds only
			// the rows that fit on screen and recycles them as the list scrolls.
			for (int pos = 0; pos < count; pos++) {
				int type = adapter.GetItemViewType(pos);
				View convert = null;
				if (pos < old.Count && old[pos].type == type && old[pos].view != null) { convert = old[pos].view; old[pos] = (null, -1); }
				else {
					int i = old.FindIndex(r => r.view != null && r.type == type);
					if (i >= 0) { convert = old[i].view; old[i] = (null, -1); }
				}
				var row = adapter.GetView(pos, convert, this);
				rows.Add((row, type));
				if (row != null) {
					if (row.Parent is ViewGroup p && p != this) p.RemoveView(row);
					if (row.Parent == null) base.AddView(row, -1);
				}
			}
		}

		internal override int PositionOfRow(View row) => rows.FindIndex(r => r.view == row);
		internal override View RowAt(int position) => position < rows.Count ? rows[position].view : null;

		public override IEnumerable<View> ScreenChildren => rows.Select(r => r.view).Where(v => v != null && v.Visibility == ViewStates.Visible);
	}
}
