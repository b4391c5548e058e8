using System;
using System.Linq;
using System.Threading.Tasks;

namespace HotspotShared
{
	/// <summary>
	/// Singleton for the newsfeed of followed places, starting with an empty list so counts work
	/// before any load.
	/// </summary>
	public class FavoriteFeedViewModel : ViewModelBase
	{
		private static readonly FavoriteFeedViewModel instance = new FavoriteFeedViewModel ();

		private FavoriteFeedViewModel ()
		{
			jsonData = new FavoriteFeedApiResponse {
				favorite_feed = new System.Collections.Generic.List<FavoriteFeedItemJsonModel> ()
			};
		}

		public static FavoriteFeedViewModel Instance { get { return FavoriteFeedViewModel.instance; } }

		#region Configuration API model / Source

		/// <summary>
		/// Gets or sets the json data.
		/// </summary>
		/// <value>The json data.</value>
		public FavoriteFeedApiResponse jsonData {
			get { return _jsonData; }
			private set {
				System.Console.WriteLine ("Setting json data. value " + (value == null ? "is" : "is NOT") + " null");
				_jsonData = value;
			}
		}

		private FavoriteFeedApiResponse _jsonData;

		#endregion

		#region ViewModelBase Methods

		public override void ReloadData ()
		{
			// The flag is checked and set on the caller's thread; concurrent callers from other
			// threads are not excluded.
			if (IsLoading) {
				return; // Only one refresh at a time.
			}
			IsLoading = true;
			Task.Run (() => {
				return HotspotApi.Instance.Feed_GetFavoriteFeed ();
			}).ContinueWith ((t) => {
				System.Console.WriteLine ("Received response from Get favorite feed");
				// On failure the previous feed is kept, and the loading flag is still cleared
				// below.
				if (t.IsFaulted || !t.Result.Success) {
					// Something went wrong...
				} else {
					System.Console.WriteLine ("Setting response from favorite feed. Result " + (t.Result.Result == null ? "is" : "is NOT") + " null");
					jsonData = t.Result.Result;
				}
				IsLoading = false;
				// A feed-opened report deferred during the load is sent now so it uses the fresh
				// newest entry.
				if (reportOpenedPending) {
					ReportOpening ();
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		#endregion

		public int ItemCount {
			get {
				return jsonData.favorite_feed.Count;
			}
		}

		public FavoriteFeedItemViewModel ItemAtIndex (int i)
		{
			return new FavoriteFeedItemViewModel (jsonData.favorite_feed [i]);
		}

		#region Favorite feed item read management

		private bool reportOpenedPending;

		/// <summary>
		/// Tell the system that the user has opened the feed so they can see unread posts.
		/// </summary>
		public void ReportFeedOpened ()
		{
			// Deferring while loading lets the read timestamp come from the new feed rather than
			// the stale one.
			if (IsLoading) {
				// We already have a request in-flight.
				reportOpenedPending = true;
				return;
			}
			this.ReportOpening ();
		}

		private void ReportOpening ()
		{
			// Cleared on the caller's thread, so a report deferred meanwhile is not cleared by the task.
			reportOpenedPending = false;
			Task.Run (() => {
				HotspotApi.Instance.Feed_ReportOpening ();
				// The first entry is taken as the newest, so the server must return the feed
				// newest first.
				var newestEntry = jsonData.favorite_feed.FirstOrDefault ();
				if (newestEntry != null) {
					Settings.LastFeedReadTimeStamp = newestEntry.date_created;
				}
			});
		}

		/// <summary>
		/// Gets a value indicating whether the newfeed icon should be shown instead of the normal feed.
		/// </summary>
		/// <value><c>true</c> if showing new feed icon; otherwise, <c>false</c>.</value>
		public bool ShowingNewFeedIcon {
			get {
				var lastRead = Settings.LastFeedReadTimeStamp;
				var newestEntry = jsonData.favorite_feed.FirstOrDefault ();
				if (newestEntry != null) {
					// Unread only when the newest post is later than the last saved read time.
					return newestEntry.date_created > lastRead;
				}
				// No items in the feed. We can count that as read.
				return false;
			}
		}

		#endregion

		public NavigationBarPresModel GetNavigationBar ()
		{
			var pres = new NavigationBarPresModel () {
				IsSegmentSwitcherShowing = false,
				HeaderText = "Newsfeed",
				LeftButton = new NavigationButton { ButtonType = NavigationButton.ButtonEnum.BackArrow }
			};
			return pres;
		}

		#region Follow States

		public void ToggleFollowingForPlace (int dealPlaceId)
		{
			Utilities.ShowSpinner ();
			Task.Run (() => {
				return HotspotApi.Instance.Feed_ToggleFollowingPlace (dealPlaceId);
			}).ContinueWith ((t) => {
				// Reloads the feed whether or not the toggle succeeded.
				Utilities.HideSpinner ();
				this.ReloadData ();
				if (t.IsFaulted || !t.Result.Success) {
					Utilities.ShowError (t.IsFaulted ? "Something went wrong. Please try again soon." : t.Result.ErrorMessage, "Error");
					return;
				}

				// Update the user!
				FollowStateChanged.Invoke (this, new FollowStateChangedEventArgs {
					DealPlaceId = dealPlaceId,
					IsFollowed = t.Result.Result.is_favorited
				});
			}, TaskScheduler.FromCurrentSynchronizationContext ());
		}

		public event EventHandler<FollowStateChangedEventArgs> FollowStateChanged;

		public class FollowStateChangedEventArgs : EventArgs
		{
			public FollowStateChangedEventArgs ()
			{
			}

			public int DealPlaceId { get; set; }

			public bool IsFollowed { get; set; }
		}

		#endregion

		#region Sources

		public enum Source
		{
			UserActivity,
			Facebook,
			Twitter
		}

		#endregion
	}
}
