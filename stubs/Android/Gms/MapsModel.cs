// Stand-in for Google Play services' maps model types (Android.Gms.Maps.Model): LatLng, CameraPosition,
// MarkerOptions, Marker, BitmapDescriptor and BitmapDescriptorFactory.
using System;

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = Math.Max(-90, Math.Min(90, latitude));
			Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
		}
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() => FormattableString.Invariant($"lat/lng: ({Latitude},{Longitude})");
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target ?? throw new ArgumentNullException(nameof(target));
			Zoom = zoom; Tilt = tilt; Bearing = bearing;
		}
		public LatLng Target { get; }
		public float Zoom { get; }
		public float Tilt { get; }
		public float Bearing { get; }
	}

	/// <summary>A marker's icon: the default pin in a hue (0..360).</summary>
	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		/// <summary>
		/// The descriptor carries only the hue and no image; a Google Maps descriptor stands for a
		/// bitmap.
		/// </summary>
		internal BitmapDescriptor(float hue) { Hue = hue; }
		internal float Hue { get; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor DefaultMarker(float hue)
		{
			if (hue < 0 || hue >= 360) throw new ArgumentException("Hue must be in [0, 360)");
			return new BitmapDescriptor(hue);
		}
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position { get; private set; }
		internal string Title { get; private set; }
		internal BitmapDescriptor Icon { get; private set; }
		internal bool IsFlat { get; private set; }

		public MarkerOptions SetPosition(LatLng latLng) { Position = latLng; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
		public MarkerOptions Flat(bool flat) { IsFlat = flat; return this; }
	}

	public sealed class Marker : Java.Lang.Object
	{
		static int next;

		internal Marker(Android.Gms.Maps.GoogleMap map, MarkerOptions options)
		{
			Map = map;
			Id = "m" + next++;
			Position = options.Position; Title = options.Title; Icon = options.Icon; Flat = options.IsFlat;
		}

		internal Android.Gms.Maps.GoogleMap Map { get; }
		internal BitmapDescriptor Icon { get; }
		internal bool Flat { get; }
		/// <summary>
		/// Position and Title are internal and fixed at creation; on a Google Maps Marker they are
		/// public and can be changed with setters.
		/// </summary>
		internal LatLng Position { get; }
		internal string Title { get; }

		public string Id { get; }
	}
}
