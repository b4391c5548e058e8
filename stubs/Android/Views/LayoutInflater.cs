// Stand-in for Mono.Android's Android.Views.LayoutInflater: builds views from the app's layout files
// (Resources/layout/<name>.axml in the output directory).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		public LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var doc = Device.LoadResourceXml("layout", resource);
			var top = doc.Root;
			if (top.Name.LocalName == "merge") {
				if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(top, root);
				return root;
			}
			var view = CreateView(top, root);
			if (root != null && attachToRoot) { root.AddView(view); return root; }
			return view;
		}

		View CreateView(XElement e, ViewGroup parent)
		{
			if (e.Name.LocalName == "include") {
				var layout = Device.ResourceIdFromRef((string)e.Attribute("layout"));
				var included = Inflate(layout, parent, false);
				var attrs = new LayoutAttributes(e);
				if (attrs.Id != -1) included.Id = attrs.Id;
				if (attrs.Get("visibility") is string vis) included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
				if (attrs.Get("layout_width") != null) included.LayoutParameters = LayoutParamsFor(parent, attrs);
				return included;
			}
			var a = new LayoutAttributes(e);
			var type = Device.ViewTypeForElement(e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName);
			View view;
			var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			try {
				if (ctor != null) view = (View)ctor.Invoke(new object[] { Context, a });
				else {
					// Real Android fails without the (Context, IAttributeSet) constructor; here a
					// Context-only one is used and only the id is applied.
					view = (View)Activator.CreateInstance(type, Context);
					if (a.Id != -1) view.Id = a.Id;
				}
			} catch (TargetInvocationException t) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.InnerException).Throw();
				throw;
			}
			if (parent != null) view.LayoutParameters = LayoutParamsFor(parent, a);
			if (view is ViewGroup group) InflateChildren(e, group);
			return view;
		}

		static ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, LayoutAttributes a)
		{
			// A missing size counts as wrap_content here; real Android throws when layout_width or
			// layout_height is absent.
			int Size(string s) => s == "match_parent" || s == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
				: s == null || s == "wrap_content" ? ViewGroup.LayoutParams.WrapContent : (int)Device.ParseDimension(s);
			var lp = parent.CreateLayoutParams(Size(a.Get("layout_width")), Size(a.Get("layout_height")));
			// Only layout_margin is read; the per-side margin attributes that real Android also
			// reads are ignored.
			if (lp is ViewGroup.MarginLayoutParams m && a.Get("layout_margin") is string margin) {
				int px = (int)Device.ParseDimension(margin);
				m.SetMargins(px, px, px, px);
			}
			return lp;
		}

		void InflateChildren(XElement e, ViewGroup parent)
		{
			foreach (var child in e.Elements()) {
				// Skipped here; real Android gives focus to the parent view.
				if (child.Name.LocalName == "requestFocus") continue;
				parent.AddView(CreateView(child, parent));
			}
		}
	}

	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
	}

	/// <summary>The attributes of one layout element (android:… by local name, others as prefix:name too).</summary>
	internal sealed class LayoutAttributes : Java.Lang.Object, IAttributeSet
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public LayoutAttributes(XElement e)
		{
			foreach (var at in e.Attributes()) {
				if (at.IsNamespaceDeclaration) continue;
				if (at.Name.NamespaceName == LayoutInflater.AndroidNs || at.Name.NamespaceName == "") values[at.Name.LocalName] = at.Value;
				else values.TryAdd(at.Name.LocalName, at.Value);
			}
			Id = values.TryGetValue("id", out var id) ? Device.ResourceIdFromRef(id) : -1;
		}
		public int Id { get; }
		public string Get(string name) => values.TryGetValue(name, out var v) ? v : null;
		/// <summary>A text attribute: @string/x resolved, escapes undone.</summary>
		public string GetText(string name)
		{
			var v = Get(name);
			if (v == null) return null;
			if (v.StartsWith("@string/")) return Device.Resources.GetString(Device.ResourceIdFromRef(v));
			return v.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
		}
	}
}
