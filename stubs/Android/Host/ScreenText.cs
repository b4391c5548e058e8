// Part of the stand-in of the Android host: the screen as short text (one line per visible view, indented by
// depth) and the search for the view the person taps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	internal static class ScreenText
	{
		/// <summary>The roots of what is visible, top-most first: open dialogs, then the action bar, then the activity.</summary>
		static IEnumerable<View> Roots()
		{
			foreach (var d in Enumerable.Reverse(Device.Dialogs).Where(d => !d.Hidden).ToList()) yield return d.Window.DecorView;
			var top = Device.TopActivity;
			if (top == null) yield break;
			var bar = top.ActionBarIfAny?.ShownCustomView;
			if (bar != null) yield return bar;
			yield return top.Window.DecorView;
		}

		internal static IEnumerable<View> AllVisible() => Roots().SelectMany(Walk);

		internal static IEnumerable<View> Walk(View v)
		{
			yield return v;
			foreach (var c in v.ScreenChildren.ToList())
				foreach (var d in Walk(c)) yield return d;
		}

		/// <summary>The visible view with that id name or text, in the topmost dialog when one is open. "list[row]/name" looks only in that row
		/// of the list with id name "list".</summary>
		internal static View Find(string idOrText, Func<View, bool> filter)
		{
			var m = System.Text.RegularExpressions.Regex.Match(idOrText, @"^([^\[\]/ ]+)\[(\d+)\]/(.+)$");
			if (m.Success) {
				var list = Find(m.Groups[1].Value, v => v is AdapterView) as AdapterView;
				var row = list?.RowAt(int.Parse(m.Groups[2].Value));
				return row == null || !list.ScreenChildren.Contains(row) ? null : FindIn(row, m.Groups[3].Value, filter);
			}
			// An open dialog is modal: the person reaches only the topmost one.
			foreach (var root in Roots().Take(Device.Dialogs.Any(d => !d.Hidden) ? 1 : int.MaxValue)) { var v = FindIn(root, idOrText, filter); if (v != null) return v; }
			return null;
		}

		/// <summary>A view with that id name, else with that text (exactly, then ignoring case), in tree order.</summary>
		internal static View FindIn(View root, string idOrText, Func<View, bool> filter)
		{
			var views = Walk(root).Where(filter).ToList();
			return views.FirstOrDefault(v => Device.IdName(v.Id) == idOrText)
				?? views.FirstOrDefault(v => Texts(v).Any(t => t == idOrText))
				?? views.FirstOrDefault(v => string.Equals(Device.IdName(v.Id), idOrText, StringComparison.OrdinalIgnoreCase))
				?? views.FirstOrDefault(v => Texts(v).Any(t => string.Equals(t?.Trim(), idOrText.Trim(), StringComparison.OrdinalIgnoreCase)));
		}

		static IEnumerable<string> Texts(View v)
		{
			if (v is TextView tv) { yield return tv.Text; yield return tv.Hint; }
			if (v is ImageView iv && iv.ImageName != null) { yield return iv.ImageName; yield return "@" + iv.ImageName; }
			yield return v.ScreenText;
		}

		/// <summary>The tap goes to the view, or, when it takes no click, up to the first one that does; a row of a
		/// list gets the list's ItemClick.</summary>
		internal static void TapView(View view)
		{
			for (var v = view; v != null; v = v.Parent as View) {
				if (v.Parent is AdapterView list) {
					if (v.OnHostTap()) return;
					list.HostItemClick(list.PositionOfRow(v));
					return;
				}
				if (v.OnHostTap()) return;
				if (!v.Enabled && (v.Clickable || v.HasClickHandler)) return; // a disabled view takes the tap and does nothing
			}
		}

		internal static string Render()
		{
			var sb = new StringBuilder();
			var top = Device.TopActivity;
			if (top == null) {
				sb.AppendLine(Device.Exits.Count > 0 ? "(the app has exited: " + Device.Exits.Last() + ")" : "(no activity: the app is closed)");
			} else {
				sb.AppendLine("== " + top.GetType().Name + " ==");
				var bar = top.ActionBarIfAny?.ShownCustomView;
				if (bar != null) { sb.AppendLine("[action bar]"); Lines(bar, 1, sb); sb.AppendLine("[content]"); }
				Lines(top.Window.DecorView, 0, sb);
			}
			foreach (var d in Device.Dialogs.Where(d => !d.Hidden).ToList()) {
				sb.AppendLine("[dialog" + (string.IsNullOrEmpty(d.ScreenTitle) ? "" : ": " + d.ScreenTitle) + "]");
				Lines(d.Window.DecorView, 1, sb);
			}
			Device.Toasts.RemoveAll(t => t.until < UiLoop.Now);
			foreach (var t in Device.Toasts) sb.AppendLine("[toast] " + t.text);
			foreach (var (_, n) in Device.Notifications) sb.AppendLine("[notification] " + n.ScreenText);
			foreach (var o in Device.OutsideIntents.Where(o => o.Open))
				sb.AppendLine("[other app] " + o.Intent + (o.WaitsForResult ? "  (waits for an answer: pick <file>, or back)" : "  (back returns)"));
			if (Device.LastCrash != null) sb.AppendLine("[crash] " + Device.LastCrash.Split('\n')[0]);
			return sb.ToString().TrimEnd('\n', '\r');
		}

		/// <summary>Appends the view's lines: its own (when it has an id name or a text; layout containers without an
		/// id name have none and empty ones are left off), then its children one level deeper; list rows as [n].</summary>
		static void Lines(View v, int depth, StringBuilder sb)
		{
			string id = Device.IdName(v.Id);
			if (id == "content") id = null;
			string text = v.ScreenText;
			string image = (v as ImageView)?.ImageName ?? (v is Button && text == null ? Device.DrawableName(v.Background) : null);
			string hint = v is TextView tv && string.IsNullOrEmpty(tv.Text) && !string.IsNullOrEmpty(tv.Hint) ? tv.Hint : null;
			bool ownLine = text != null || id != null || image != null || hint != null;
			int childDepth = ownLine ? depth + 1 : depth;
			var inner = new StringBuilder();
			if (v is AdapterView list) {
				foreach (var row in v.ScreenChildren.ToList()) {
					var rb = new StringBuilder();
					Lines(row, childDepth + 1, rb);
					if (rb.Length == 0) continue;
					var rowLines = rb.ToString().TrimEnd('\n').Split('\n');
					string marker = new string(' ', childDepth * 2) + "[" + list.PositionOfRow(row) + "]";
					if (rowLines.Length == 1) inner.Append(marker).Append(' ').AppendLine(rowLines[0].TrimStart());
					else inner.AppendLine(marker).Append(rb);
				}
			} else
				foreach (var c in v.ScreenChildren.ToList()) Lines(c, childDepth, inner);
			if (ownLine && v is ViewGroup && text == null && inner.Length == 0 && !(v is AdapterView) && !v.HasClickHandler) return;
			if (ownLine) {
				sb.Append(' ', depth * 2).Append(v.GetType().Name);
				if (id != null) sb.Append(" #").Append(id);
				if (image != null) sb.Append(" @").Append(image);
				if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
				if (hint != null) sb.Append(" (hint: ").Append(hint).Append(')');
				if (!v.Enabled) sb.Append(" (disabled)");
				sb.AppendLine();
			}
			sb.Append(inner);
		}
	}
}
