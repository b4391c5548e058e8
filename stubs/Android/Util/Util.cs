// Stand-in for Mono.Android's Android.Util: IAttributeSet, DisplayMetrics, TypedValue and ComplexUnitType.
using System;
using Android.Runtime;

namespace Android.Util
{
	/// <summary>The attributes of a view's layout element (the inflater's implementation holds them).</summary>
	public interface IAttributeSet : IJavaObject
	{
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	/// <summary>The screen's metrics: a phone at density 2 (xhdpi, 320 dpi).</summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			case ComplexUnitType.Px: return value;
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Density * 160f / 72f;
			case ComplexUnitType.In: return value * metrics.Density * 160f;
			case ComplexUnitType.Mm: return value * metrics.Density * 160f / 25.4f;
			default: return 0;
			}
		}
	}
}
