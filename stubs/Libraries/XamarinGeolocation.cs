// Stand-in for Xamarin.Mobile's Xamarin.Geolocation: the device's position comes from env
// HOTSPOT_POSITION "lat,lng" (default 37.7749,-122.4194); the value "none" means no position can be had.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Geolocation
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public enum GeolocationError
	{
		PositionUnavailable
	}

	public class GeolocationException : Exception
	{
		public GeolocationException (GeolocationError error)
			: base ("A geolocation error occured: " + error)
		{
		}
	}

	public class Geolocator
	{
		/// <summary>
		/// The context is ignored in this stub, whereas Xamarin.Mobile uses it to reach the Android
		/// location service.
		/// </summary>
		public Geolocator (Context context)
		{
		}

		/// <summary>
		/// Stored but never read in this stub, unlike Xamarin.Mobile, which uses it when waiting
		/// for a fix.
		/// </summary>
		public double DesiredAccuracy { get; set; }

		public Task<Position> GetPositionAsync (int timeout)
		{
			if (timeout <= 0 && timeout != -1)
				throw new ArgumentOutOfRangeException ("timeout");
			// Past the range check, the timeout is ignored, and the position is read from the
			// environment at once.
			return Task.Run (() => {
				var position = ReadPosition ();
				if (position == null)
					throw new GeolocationException (GeolocationError.PositionUnavailable);
				return position;
			});
		}

		static Position ReadPosition ()
		{
			var value = Environment.GetEnvironmentVariable ("HOTSPOT_POSITION");
			if (string.IsNullOrWhiteSpace (value))
				value = "37.7749,-122.4194";
			var parts = value.Split (',');
			double lat, lng;
			if (parts.Length != 2
				|| !double.TryParse (parts [0].Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
				|| !double.TryParse (parts [1].Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
				return null;
			return new Position { Latitude = lat, Longitude = lng };
		}
	}
}
