// Stand-in for Mono.Android's Android.Content.Res.Resources: drawables, dimensions, strings and colours from the
// app's Resources folder in the output directory.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal Resources() { }

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		/// <summary>A shape XML gives a GradientDrawable of its solid colour; a colour a ColorDrawable; an image a BitmapDrawable.</summary>
		public Drawable GetDrawable(int id)
		{
			var d = LoadDrawable(id);
			Device.DrawableNames.AddOrUpdate(d, Device.ResourceName("drawable", id));
			return d;
		}

		Drawable LoadDrawable(int id)
		{
			var name = Device.ResourceName("drawable", id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
			var file = Device.FindResourceFile("drawable", name);
			if (file == null) throw new NotFoundException("drawable/" + name);
			if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) {
				var root = XDocument.Load(file).Root;
				// Only the shape's solid colour is read; corners, strokes, gradients and padding,
				// which Android draws for a shape drawable, are left out.
				if (root.Name.LocalName == "shape") {
					var g = new GradientDrawable();
					var solid = root.Elements().FirstOrDefault(e => e.Name.LocalName == "solid");
					var color = (string)solid?.Attribute(XName.Get("color", Android.Views.LayoutInflater.AndroidNs));
					if (color != null) g.SetColor(ParseColor(color));
					return g;
				}
				if (root.Name.LocalName == "color") return new ColorDrawable(new Android.Graphics.Color(ParseColor((string)root.Attribute(XName.Get("color", Android.Views.LayoutInflater.AndroidNs)))));
			}
			return new BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeResource(this, id));
		}

		public float GetDimension(int id) => Device.ParseDimension(Value("dimen", "Dimension", id));
		public int GetDimensionPixelSize(int id) => Math.Max((int)Math.Round(GetDimension(id)), GetDimension(id) > 0 ? 1 : 0);
		public string GetString(int id) => Value("string", "String", id).Replace("\\n", "\n").Replace("\\'", "'");

		/// <summary>The value of a values/*.xml entry (&lt;dimen name=..&gt;, &lt;string name=..&gt;).</summary>
		static string Value(string element, string kind, int id)
		{
			var name = Device.ResourceName(element, id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + element + ")");
			// Only the unqualified values folder is searched, and the first file with a matching
			// entry wins. Android instead picks among the values-* folders by the device's
			// configuration.
			var dir = Path.Combine(Device.ResourcesDir, "values");
			if (Directory.Exists(dir))
				foreach (var file in Directory.EnumerateFiles(dir, "*.xml")) {
					var e = XDocument.Load(file).Root.Elements(element).FirstOrDefault(x => (string)x.Attribute("name") == name);
					if (e != null) return e.Value.Trim();
				}
			throw new NotFoundException(element + "/" + name);
		}

		internal static int ParseColor(string s)
		{
			s = s.Trim().TrimStart('#');
			if (s.Length == 3 || s.Length == 4) s = string.Concat(s.Select(c => new string(c, 2)));
			uint v = uint.Parse(s, NumberStyles.HexNumber);
			if (s.Length == 6) v |= 0xFF000000;
			return unchecked((int)v);
		}
	}
}
