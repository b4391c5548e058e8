// Stand-in for Google Play services' maps binding (Android.Gms.Maps): MapFragment (its view a MapView), GoogleMap,
// GoogleMapOptions, IOnMapReadyCallback, CameraUpdateFactory. The map keeps its markers and camera; on the
// host's screen it is one line with the camera's centre and a line per marker, and a tap on a marker's
// title clicks it; a swipe drags it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback : Android.Runtime.IJavaObject
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public sealed class GoogleMapOptions : Java.Lang.Object
	{
		internal CameraPosition Camera { get; private set; }
		internal bool LiteMode { get; private set; }
		internal bool RotateGestures { get; private set; } = true;
		internal bool ScrollGestures { get; private set; } = true;
		internal bool TiltGestures { get; private set; } = true;
		internal bool ZoomGestures { get; private set; } = true;

		public GoogleMapOptions InvokeCamera(CameraPosition camera) { Camera = camera; return this; }
		public GoogleMapOptions InvokeLiteMode(bool enabled) { LiteMode = enabled; return this; }
		public GoogleMapOptions InvokeRotateGesturesEnabled(bool enabled) { RotateGestures = enabled; return this; }
		public GoogleMapOptions InvokeScrollGesturesEnabled(bool enabled) { ScrollGestures = enabled; return this; }
		public GoogleMapOptions InvokeTiltGesturesEnabled(bool enabled) { TiltGestures = enabled; return this; }
		public GoogleMapOptions InvokeZoomGesturesEnabled(bool enabled) { ZoomGestures = enabled; return this; }
	}

	/// <summary>A change of the camera, made by CameraUpdateFactory.</summary>
	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<CameraPosition, CameraPosition> Apply;
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom, c.Tilt, c.Bearing));
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		public class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
			public bool Handled { get; set; }
			public Marker Marker { get; }
		}

		internal readonly List<Marker> Markers = new List<Marker>();

		internal GoogleMap(GoogleMapOptions options)
		{
			Options = options ?? new GoogleMapOptions();
			CameraPosition = Options.Camera ?? new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		}

		internal GoogleMapOptions Options { get; }
		public CameraPosition CameraPosition { get; private set; }

		public event EventHandler<MarkerClickEventArgs> MarkerClick;

		public Marker AddMarker(MarkerOptions options)
		{
			if (options.Position == null) throw new ArgumentException("no position is set");
			var marker = new Marker(this, options);
			Markers.Add(marker);
			return marker;
		}

		public void Clear() { Markers.Clear(); }

		public void MoveCamera(CameraUpdate update) => CameraPosition = update.Apply(CameraPosition);

		/// <summary>A person's tap on the marker: the app's MarkerClick; unless it handles it, the camera
		/// goes to the marker (the info window, which the app doesn't use, is left out).</summary>
		internal void TapMarker(Marker marker)
		{
			var e = new MarkerClickEventArgs(true, marker);
			var handlers = MarkerClick;
			if (handlers != null) handlers(this, e);
			if (handlers == null || !e.Handled)
				CameraPosition = new CameraPosition(marker.Position, CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing);
		}
	}

	/// <summary>A map in a view. Its GoogleMap exists from the start; GetMapAsync answers on the UI loop.</summary>
	internal sealed class MapView : View
	{
		readonly GoogleMap map;

		public MapView(Context context, GoogleMapOptions options) : base(context) { map = new GoogleMap(options); }

		public void GetMapAsync(IOnMapReadyCallback callback) => UiLoop.Post(() => callback.OnMapReady(map));

		public override string ScreenText
		{
			get {
				var c = map.CameraPosition;
				return string.Format(CultureInfo.InvariantCulture, "map centre {0:0.#####},{1:0.#####} zoom {2:0.#}", c.Target.Latitude, c.Target.Longitude, c.Zoom);
			}
		}

		public override IEnumerable<View> ScreenChildren
		{
			get {
				foreach (var m in map.Markers.ToArray()) yield return new MarkerView(Context, m);
			}
		}

		public override bool OnHostTap() => false;

		float downX;
		/// <summary>A drag moves the map with the finger: the camera goes the other way by as far, at the map's scale.</summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down) downX = e.GetX();
			else if (e.Action == MotionEventActions.Up) {
				var c = map.CameraPosition;
				double degreesPerPixel = 360.0 / (256 * Math.Pow(2, c.Zoom) * Device.Density);
				map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(c.Target.Latitude, c.Target.Longitude - (e.GetX() - downX) * degreesPerPixel), c.Zoom));
			}
			return true;
		}

		/// <summary>A marker's line on the screen: its title; a tap on it clicks the marker.</summary>
		sealed class MarkerView : View
		{
			readonly Marker marker;
			public MarkerView(Context context, Marker marker) : base(context) { this.marker = marker; }
			public override string ScreenText => marker.Title ?? string.Format(CultureInfo.InvariantCulture, "marker at {0:0.#####},{1:0.#####}", marker.Position.Latitude, marker.Position.Longitude);
			public override bool OnHostTap() { marker.Map.TapMarker(marker); return true; }
		}
	}

	/// <summary>A fragment that shows a MapView.</summary>
	public class MapFragment : Android.App.Fragment
	{
		GoogleMapOptions options;
		MapView mapView;
		readonly List<IOnMapReadyCallback> pending = new List<IOnMapReadyCallback>();

		public MapFragment() { }

		public static MapFragment NewInstance(GoogleMapOptions options) => new MapFragment { options = options };

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			mapView = new MapView(inflater.Context, options);
			foreach (var callback in pending) mapView.GetMapAsync(callback);
			pending.Clear();
			return mapView;
		}

		/// <summary>Calls back with the map once the fragment's view exists (on the UI loop).</summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			if (mapView != null) mapView.GetMapAsync(callback);
			else pending.Add(callback);
		}
	}
}
