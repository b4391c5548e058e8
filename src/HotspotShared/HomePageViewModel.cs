/*
 * Coordinates the home screen: which page (list or map) and item type are current, the deal and
 * happy-hour collections, the filter, and the position used for distances. ReloadData gets a
 * position, fetches venues for it, keeps the raw response and rebuilds the visible lists through
 * ApplyFilterToResults. A filter change reruns that filter on the kept response and raises
 * CurrentViewChanged with FilterChanged set. Follow changes from the shared favorite feed are
 * pushed into matching deals, and both collections then reload their views.
 */
using System;
using System.Collections.Generic;
using Xamarin.Geolocation;
using System.Threading.Tasks;
using System.Linq;
using Android.Content;
using Android.App;

namespace HotspotShared
{
	public class HomePageViewModel : ViewModelBase
	{
		public event EventHandler<ViewChangedEventArgs> CurrentViewChanged;
		public static long ShowMapDetailsAnimationDuration = 400;

		#region View Changed

		public class ViewChangedEventArgs : EventArgs
		{
			public CurrentPage PreviousPage { get; set; }
			public CurrentItemType PreviousType { get; set; }
			public CurrentPage NewPage { get; set; }
			public CurrentItemType NewType { get; set; }
			public bool FilterChanged { get; set; }
			public bool DidPageChange { get { return PreviousPage != NewPage; } }
			public bool DidTypeChange { get { return PreviousType != NewType; } }
			/// <summary>
			/// A filter change alone counts as a change even when the page and type stay the same,
			/// which is how filter updates reach listeners.
			/// </summary>
			public bool DidChange { get { return DidPageChange || DidTypeChange || FilterChanged; } }
		}

		#endregion

		#region Page

		public enum CurrentPage
		{
			Invlaid = 0,
			ListView,
			MapView
		}

		public CurrentPage Page { get; private set; }

		#endregion

		#region Type

		public enum CurrentItemType
		{
			Invalid = 0,
			Deals,
			HappyHours
		}

		public CurrentItemType ItemType { get; private set; }

		#endregion

		public DealCollectionViewModel Deals { get; private set; }
		public HappyHourCollectionViewModel HappyHours {  get; private set; }

		public bool IsCustomPosition { get; private set; }
		/// <summary>
		/// Once this is set, ReloadData uses this position instead of asking the geolocator, and
		/// IsCustomPosition is not reset anywhere after construction.
		/// </summary>
		public void SetCustomPosition(Position p)
		{
			IsCustomPosition = true;
			LastPosition = p;
		}

		public FilterViewModel FilterViewModel {  get; private set; }

		public Position LastPosition { get; private set; }

		private Geolocator locationManager;

		public HomePageViewModel (Geolocator locationManager)
		{
			this.FilterViewModel = new FilterViewModel ();
			// Reruns the filter on the stored response, then re-raises the current page and type
			// with filterChanged true so views refresh without a page switch.
			this.FilterViewModel.FilterChanged += (sender, e) => {
				ApplyFilterToResults();
				SetPageAndType(Page, ItemType, true);
			};
			HappyHours = new HappyHourCollectionViewModel ();
			Deals = new DealCollectionViewModel ();
			Deals.FilterModel = this.FilterViewModel;
			ItemType = CurrentItemType.Invalid;
			Page = CurrentPage.ListView;
			this.locationManager = locationManager;
			// Latitude and longitude start at zero until a position is obtained or set.
			LastPosition = new Position { Latitude = 0, Longitude = 0 };
			IsCustomPosition = false;

			FavoriteFeedViewModel.Instance.LoadingStateChanged += (sender, e) => {
				NavigationHasChanged();
			};

			FavoriteFeedViewModel.Instance.FollowStateChanged += (sender, e) => {
				// Only deals whose place id matches the changed feed item are updated, but both
				// collections reload either way.
				var deals = Deals.Venues.Where(arg => arg.Place.Id == e.DealPlaceId).ToList();
				foreach(var deal in deals) {
					deal.SetFollowState(e.IsFollowed);
				}
				HappyHours.TriggerViewReload();
				Deals.TriggerViewReload();
			};

			// Starts the shared feed load at construction; the feed's loading-state events then
			// call NavigationHasChanged so the navigation bar can update.
			FavoriteFeedViewModel.Instance.ReloadData ();
		}


		#region Collections / Filter

		/// <summary>
		/// Last successful venue response, kept so filter changes can rebuild the lists without a
		/// network call; null until the first load succeeds.
		/// </summary>
		private VenuesApiJsonModel previousVenueRetrieval;

		public HotspotCollectionViewModelBase CurrentItemCollection {
			get {
				// Null while ItemType is Invalid, which it is from construction until
				// SetPageAndType picks a type.
				switch (ItemType) {
				case CurrentItemType.HappyHours:
					return HappyHours;
				case CurrentItemType.Deals:
					return Deals;
				default:
					return null;
				}
			}
		}

		public void SetPageAndType (CurrentPage page, CurrentItemType type, bool filterChanged = false)
		{
			// The previous values are captured before the properties are overwritten; reversing
			// that order would make every call look like no change.
			var args = new ViewChangedEventArgs {
				PreviousPage = this.Page,
				PreviousType = this.ItemType,
				NewPage = page,
				NewType = type,
				FilterChanged = filterChanged
			};
			this.Page = page;
			this.ItemType = type;
			// The event is raised only when the page, type or filter changed; setting the same
			// page and type without a filter change raises nothing.
			if (args.DidChange) {
				CurrentViewChanged (this, args);
			}
		}

		private void ApplyFilterToResults() {
			if (previousVenueRetrieval == null) {
				return;
			}

			// Deals are copied into a new list and non-deal venues are appended, so both kinds
			// pass through the same filter; sponsored events are not filtered.
			IEnumerable<VenueJsonModel> jsons = new List<VenueJsonModel>(previousVenueRetrieval.deals);
			jsons = jsons.Concat(previousVenueRetrieval.non_deals);

			Deals.Venues = (from item in jsons select new VenueViewModel(item, this.LastPosition))
				.Where(d => d.IsVisible(this.FilterViewModel.Filter)).ToList();

			Deals.Events = (from item in previousVenueRetrieval.sponsored_events select new SponsoredEventViewModel(item, this.LastPosition)).ToList();
		}

		private class LocationException : Exception
		{
			public LocationException() : base("Error retrieving location, please try again.")
			{
			}
		}

		private void ShowLoadingError (string message)
		{
			// Clears loading first so listeners can drop their indicator before the dialog
			// appears; choosing Reload starts ReloadData again.
			this.IsLoading = false;

			Utilities.ShowDialog (message, "Error", "Reload", () => ReloadData (), "Cancel");
		}

		public override void ReloadData ()
		{
			this.IsLoading = true;
			Task<Position> locationTask = null;

			// A custom position completes at once without the geolocator; otherwise the geolocator
			// is given a 60000 millisecond timeout.
			if (IsCustomPosition) {
				locationTask = Task.FromResult (this.LastPosition);
			} else {
				locationTask = locationManager.GetPositionAsync (60000);
			}

			locationTask.ContinueWith (locationResult => {
				// A failed location lookup is rethrown as LocationException so the next step can
				// tell it apart from an API failure.
				if (locationResult.IsFaulted) {
					throw new LocationException();
				}
				var position = locationResult.Result;
				this.LastPosition = position;
				// This continuation runs on the default scheduler, so the venue request is made
				// off the UI thread.
				return HotspotApi.Instance.Venues_ListAll (position.Latitude, position.Longitude, 1);
			}).ContinueWith (t => {
				if (!t.IsFaulted && t.Result.Success) {
					this.previousVenueRetrieval = t.Result.Result;
					// The free drink count comes from the whole response and is set before any
					// filtering.
					Deals.FreeDrinkCount = previousVenueRetrieval.number_of_reward_items;
					this.ApplyFilterToResults();
				} else {
					// A location failure is rethrown as it is, so its own message reaches the
					// dialog; any other fault or an unsuccessful result becomes a generic load
					// error.
					if (t.Exception != null && t.Exception.GetBaseException().GetType() == typeof(LocationException)) {
						throw t.Exception;
					}
					throw new Exception("Error loading items, please try again.");
				}
				// The results are stored on the UI thread, which reads the lists.
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext ()).ContinueWith (t => {
				// GetBaseException unwraps the nested AggregateExceptions, so the dialog shows
				// either the location message or the generic one; on success IsLoading is just
				// cleared.
				if (t.IsFaulted) {
					ShowLoadingError(t.Exception.GetBaseException().Message);
				} else {
					this.IsLoading = false;
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext ());
		}

		#endregion

		public NavigationBarPresModel GetNavigationBar ()
		{
			// The right button uses the new-items icon while
			// FavoriteFeedViewModel.Instance.ShowingNewFeedIcon is true.
			var pres = new NavigationBarPresModel {
				LeftButton = new NavigationButton {
					ButtonType = NavigationButton.ButtonEnum.Hamburger
				},

				RightButton = new NavigationButton {
					ButtonType = FavoriteFeedViewModel.Instance.ShowingNewFeedIcon ? 
						NavigationButton.ButtonEnum.NewsFeedNewItems :
						NavigationButton.ButtonEnum.NewsFeed
				},

				IsSegmentSwitcherShowing = true
			};

			return pres;
		}
	}
}
