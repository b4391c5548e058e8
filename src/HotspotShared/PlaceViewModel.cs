/*
 * Wraps a place's JSON record for display and measures its great-circle distance from the user
 * position given at construction.
 */
using System;
using Xamarin.Geolocation;

namespace HotspotShared
{
	public class PlaceViewModel
	{
		private PlaceJsonModel json;
		private Position userLocation;

		public PlaceViewModel (PlaceJsonModel jsonModel, Position pos)
		{
			json = jsonModel;

			string l1, l2;
			// A one-word name lands in line two with line one empty; longer names are split by
			// word roughly in half.
			Utilities.SplitStringInTwoLines (json.name, out l1, out l2);
			NameLineOne = l1.ToUpper ();
			NameLineTwo = l2.ToUpper ();

			Location = new Xamarin.Geolocation.Position {
				Latitude = jsonModel.latitude,
				Longitude = jsonModel.longitude
			};

			userLocation = pos;
		}

		public int Id { get { return json.id; } }
		public string Name { get { return json.name; } }
		public string NameLineOne { get; private set; }
		public string NameLineTwo { get; private set; }
		public string Description { get { return json.place_description; } }
		/// <summary>
		/// Recomputed on each read, in miles, which is DistanceTo's default unit.
		/// </summary>
		public double DistanceFromUser { get { return DistanceTo(Location, userLocation);} }
		public string Address { get { return json.street_address; } }
		public string ImageUrl { get { return json.image_url; } }
		public string LargeImageUrl { get { return json.large_image_url; } }
		/// <summary>
		/// A missing review count reads as zero.
		/// </summary>
		public int YelpReviewCount { get { return json.yelp_review_count ?? 0; } }
		public Xamarin.Geolocation.Position Location { get; private set; }

		/// <summary>
		/// Uses the spherical law of cosines: the central angle in degrees times 60 nautical miles
		/// per degree times 1.1515 statute miles per nautical mile. Two points one degree of
		/// longitude apart on the equator give 60 × 1.1515 ≈ 69.09 miles, or about 111.2 km with K.
		/// </summary>
		public static double DistanceTo(Position pos1, Position pos2, char unit = 'M') {
			double lat1 = pos1.Latitude;
			double lon1 = pos1.Longitude;
			double lat2 = pos2.Latitude;
			double lon2 = pos2.Longitude;
			double theta = lon1 - lon2;
			double radTheta = Math.PI * theta/180.0;

			double radLat1 = Math.PI * lat1/180.0;
			double radLat2 = Math.PI * lat2/180.0;

			double dist =
				Math.Sin (radLat1) * Math.Sin (radLat2) + Math.Cos (radLat1) * Math.Cos (radLat2) * Math.Cos (radTheta);

			// Rounding can push dist slightly outside [-1, 1] for identical points; it is clamped
			// so that Acos does not return NaN.
			dist = Math.Acos (Math.Max (-1.0, Math.Min (1.0, dist)));
			dist = dist * 180.0 / Math.PI;
			dist = dist * 60 * 1.1515;

			switch (unit) {
			case 'K': //Kilometers
				return dist * 1.609344;

			case 'N': //Nautical Miles 
				return dist * 0.8684;

			case 'M': //Miles
				return dist;

			// Any unit letter other than K, N or M falls back to miles.
			default:
				return dist;
			}
		}
	}
}
