/*
 * Hosts a Google map in a child MapFragment and keeps two pieces of state, the last position and
 * the venue list, which SetCurrentPosition and SetItemList set. The map arrives later through a
 * callback, so while map is null both setters only store their value. The ready callback then
 * moves the camera and draws the markers from what was stored. Marker ids are mapped back to
 * venues so that a tap raises HotspotSelected, and the reload button raises ReloadRequested with
 * the camera's current centre.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;

using HotspotShared;

using Xamarin.Geolocation;

namespace HotspotAndroid
{
    /// <summary>
    /// Map page of the home pager: a marker per venue in its colour; a marker opens the venue and
    /// the reload button searches around the map's centre. Position and venues may arrive before
    /// the map is ready; they are kept and shown once it is.
    /// </summary>
    public class HotspotMapFragment : Fragment
    {
        /// <summary>
        /// Null until the map-ready callback runs; every use of the map either checks for null or
        /// runs from that callback.
        /// </summary>
        private GoogleMap map;
        private Position currentPosition;
        private List<VenueViewModel> items = new List<VenueViewModel> ();
        /// <summary>
        /// Keyed by marker id and rebuilt together with the markers in ShowMarkers, so it holds
        /// only the markers now on the map.
        /// </summary>
        private Dictionary<string, VenueViewModel> venuesByMarker = new Dictionary<string, VenueViewModel> ();

        public event EventHandler<IHotspotDetailsViewModel> HotspotSelected;
        public event EventHandler<Position> ReloadRequested;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.HotspotMapFragment, container, false);
            view.ApplyFontRecursively ();

            // Reset because each new view gets a new MapFragment; until that fragment reports
            // ready, the setters only store their values.
            map = null;
            var mapFragment = new MapFragment ();
            var transaction = ChildFragmentManager.BeginTransaction ();
            transaction.Replace (Resource.Id.hotspotMapContainer, mapFragment);
            transaction.Commit ();
            AndroidUtilities.InvokeWhenMapReady (googleMap => {
                map = googleMap;
                map.MarkerClick += Map_MarkerClick;
                MoveCamera ();
                ShowMarkers ();
            }, mapFragment);

            var reloadButton = view.FindViewById<Button> (Resource.Id.mapReloadButton);
            reloadButton.Click += (sender, e) => {
                if (map == null)
                    return;
                var centre = map.CameraPosition.Target;
                ReloadRequested (this, new Position { Latitude = centre.Latitude, Longitude = centre.Longitude });
            };

            return view;
        }

        public void SetCurrentPosition (Position position)
        {
            // An unchanged position leaves the camera where the person moved it.
            var moved = currentPosition == null || currentPosition.Latitude != position.Latitude || currentPosition.Longitude != position.Longitude;
            currentPosition = position;
            // The first position always counts as a move, because currentPosition starts as null.
            if (map != null && moved)
                MoveCamera ();
        }

        public void SetItemList (List<VenueViewModel> venues)
        {
            items = venues;
            if (map != null)
                ShowMarkers ();
        }

        void MoveCamera ()
        {
            if (currentPosition == null)
                return;
            var latLng = new LatLng (currentPosition.Latitude, currentPosition.Longitude);
            map.MoveCamera (CameraUpdateFactory.NewLatLngZoom (latLng, Constants.MapStartingZoomLevel));
        }

        void ShowMarkers ()
        {
            // Clearing first means that a second call, for example after a new list arrives,
            // replaces the markers instead of adding duplicates.
            map.Clear ();
            venuesByMarker.Clear ();
            foreach (var venue in items)
            {
                var location = venue.Place.Location;
                var markerOptions = new MarkerOptions ()
                    .SetPosition (new LatLng (location.Latitude, location.Longitude))
                    .SetTitle (venue.Place.Name)
                    .SetIcon (BitmapDescriptorFactory.DefaultMarker (venue.ItemColor.Hue ()));
                var marker = map.AddMarker (markerOptions);
                venuesByMarker [marker.Id] = venue;
            }
        }

        void Map_MarkerClick (object sender, GoogleMap.MarkerClickEventArgs e)
        {
            VenueViewModel venue;
            // Handled is true only for markers this fragment added, so a tap on any other marker
            // is left to the map's default handling.
            e.Handled = venuesByMarker.TryGetValue (e.Marker.Id, out venue);
            if (e.Handled)
                HotspotSelected (this, venue);
        }
    }
}
