using System;

using Android.Gms.Maps;

namespace HotspotAndroid
{
    /// <summary>
    /// Map-ready callback that keeps the map and raises MapReady.
    /// </summary>
    public class MyOnMapReady : Java.Lang.Object, IOnMapReadyCallback
    {
        public GoogleMap Map { get; private set; }

        public event EventHandler MapReady;

        public void OnMapReady (GoogleMap googleMap)
        {
            Map = googleMap;
            if (MapReady != null)
                MapReady (this, EventArgs.Empty);
        }
    }
}
