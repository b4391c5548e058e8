// Stand-in for Mono.Android's Android.Widget.PopupMenu and Android.Views.IMenu/IMenuItem: the items of a menu file
// (Resources/menu/<name>.xml) shown over the screen; tapping one raises MenuItemClick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Views
{
	public interface IMenuItem : Android.Runtime.IJavaObject
	{
		int ItemId { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
	}

	public interface IMenu : Android.Runtime.IJavaObject
	{
		int Size();
		IMenuItem GetItem(int index);
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		public MenuItem(int id, string title) { ItemId = id; Title = title; }
		public int ItemId { get; }
		public string Title { get; }
		public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
	}

	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		public int Size() => Items.Count;
		public IMenuItem GetItem(int index) => Items[index];
	}
}

namespace Android.Widget
{
	public class PopupMenu : Java.Lang.Object
	{
		public class MenuItemClickEventArgs : EventArgs
		{
			public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
			public bool Handled { get; set; }
			public IMenuItem Item { get; }
		}

		readonly Context context;
		readonly Menu menu = new Menu();
		Dialog window;

		/// <summary>
		/// The anchor is ignored; Android places the popup next to the anchor view.
		/// </summary>
		public PopupMenu(Context context, View anchor) { this.context = context; }
		public IMenu Menu => menu;
		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

		public void Inflate(int menuRes)
		{
			var doc = Device.LoadResourceXml("menu", menuRes);
			foreach (var item in doc.Root.Descendants().Where(e => e.Name.LocalName == "item")) {
				var id = (string)item.Attribute(XName.Get("id", LayoutInflater.AndroidNs));
				var title = (string)item.Attribute(XName.Get("title", LayoutInflater.AndroidNs)) ?? "";
				if (title.StartsWith("@string/")) title = Device.Resources.GetString(Device.ResourceIdFromRef(title));
				menu.Items.Add(new MenuItem(id == null ? 0 : Device.ResourceIdFromRef(id), title));
			}
		}

		/// <summary>Shows the items as a list over the screen (a window like a dialog's).</summary>
		public void Show()
		{
			// The items are shown in a dialog window titled "menu", where Android shows them in an
			// untitled popup over the anchor.
			window = new Dialog(context);
			window.SetTitle("menu");
			var list = new LinearLayout(context) { Orientation = Orientation.Vertical };
			foreach (var item in menu.Items) {
				var row = new TextView(context) { Text = item.Title };
				var it = item;
				row.Click += (s, e) => { Dismiss(); MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, it)); };
				list.AddView(row);
			}
			window.SetContentView(list);
			window.Show();
		}

		public void Dismiss() { window?.Dismiss(); window = null; }
	}
}
