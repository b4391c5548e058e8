// Stand-in for Mono.Android's Android.Graphics.Color: a 32-bit ARGB colour value.
namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb)
		{
			A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb;
		}
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
		public static implicit operator int(Color c) => c.ToArgb();

		public static Color Transparent => new Color(0);
		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Gray => new Color(128, 128, 128);
		public static Color LightGray => new Color(211, 211, 211);

		public override bool Equals(object obj) => obj is Color c && c.ToArgb() == ToArgb();
		public override int GetHashCode() => ToArgb();
		public override string ToString() => "#" + ToArgb().ToString("X8");
	}
}
